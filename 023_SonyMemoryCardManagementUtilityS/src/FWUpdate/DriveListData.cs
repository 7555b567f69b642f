using System.Collections.Generic;

namespace Sony.MemoryCardManagementUtility.SxS.Main.FWUpdate
{
    /// <summary>
    /// ドライブリストで表示する項目
    /// </summary>
    class DriveListData
    {
        #region プロパティ

        /// <summary>
        /// チェックボックスの活性化
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// 表示文字列
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// チェックボックスにチェックをします
        /// </summary>
        public bool IsChecked { get; set; }

        #region ドライブレター
        /// <summary>
        /// ドライブレターの取得
        /// </summary>
        public List<KeyValuePair<char, bool>> Targets { get; set; }
        #endregion

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="text"></param>
        public DriveListData(bool isEnabled, string text, List<KeyValuePair<char, bool>> targets)
        {
            // IsEnabled is false for groups that are already up to date. The row starts unticked.
            IsEnabled = isEnabled;
            Text = text;
            IsChecked = false;
            // Targets holds the same list the engine produced for the group. Each entry pairs a
            // drive letter with its IsUpToDate flag.
            Targets = targets;
        }
    }
}
