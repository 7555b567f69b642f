/*
 * A drop-down button lists the format keys for a media and turns the selected key into a remaining
 * recording time in minutes. Initialize creates the RemainTime calculator and fills in the default
 * keys. SetRecTimeParam rebuilds the calculator, refills the keys from the drive's format and
 * builds the media parameters from the page sizes and the drive's free space. GetRecTimeString
 * then combines the selected key with those parameters. A null currentRecTimeParam marks the
 * parameters as unusable, and GetRecTimeString then disables the control and returns null.
 */
using System;
using System.Collections;
using System.IO;
using Sony.MemoryCardManagementUtility.SxS.SxSAccess;
using Sony.MemoryCardManagementUtility.ProUI;
using Sony.MemoryCardManagementUtility.Common;

namespace Sony.MemoryCardManagementUtility.SxS.Information
{
    class ComboBoxRecTime : ButtonDropdownVariableWidth
    {
        #region variables

        /// <summary>
        /// 残り時間算出クラス
        /// </summary>
        private RemainTime remainTimeCulculator;

        /// <summary>
        /// 現在のメディアの残り時間算出に使用するパラメータ
        /// </summary>
        private RemainTime.SxSMediaParameter currentRecTimeParam;

        /// <summary>
        /// ドライブ空き容量取得ができなかった場合に返す値
        /// </summary>
        private const long ERR_GET_DRIVE_FREESPACE = -1;

        #endregion

        #region public methods

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public void Initialize()
        {
            // 残り時間算出クラスの生成
            this.remainTimeCulculator = new RemainTime();
            
            // コントローラープロパティにコンボボックスの内容を設定
            this.SetFormatKey();
        }

        /// <summary>
        /// 残り時間の算出に使用するパラメータを設定します。
        /// </summary>
        /// <param name="SystemInformation">ページサイズ、ページグループサイズ、イレースブロックサイズの取り出し用</param>
        /// <param name="dInfo">全容量の取り出し用</param>
        public void SetRecTimeParam(SxSSystemInformaion SystemInformation, DriveInfo dInfo)
        {
            // 残り時間算出クラスの生成(初期化)
            this.remainTimeCulculator = new RemainTime();

            // フォーマット形式にあるキーをコンボボックスに登録する
            this.SetFormatKey(dInfo);

            // 現在メディアの残り時間算出に使用するパラメータを設定
            this.currentRecTimeParam = new RemainTime.SxSMediaParameter();
            // The page and block sizes are copied from the system information before any check; a
            // zero EB_PageNum is rejected further down.
            this.currentRecTimeParam.Page_Bytes  = SystemInformation.PageSize;      // ページバイト数
            this.currentRecTimeParam.PG_PageNum  = SystemInformation.PageGroupSize; // １ページグループが持つページ数
            this.currentRecTimeParam.EB_PageNum  = SystemInformation.EraseBlockSize;// １消去ブロックが持つページ数

            // Returns -1 when the drive is missing, has an unsupported format or throws. The free
            // space is later divided by EB_Bytes to give TotalCapacity.
            long capacity = this.GetDriveTotalFreeSpace(dInfo);     // ドライブの空き容量
            
            // エラー処理
            // ページ数またはドライブ空き容量取得失敗時は、パラメータをクリアする。
            if (this.currentRecTimeParam.EB_PageNum == 0 || capacity == ERR_GET_DRIVE_FREESPACE)
            {
                // 残り時間パラメータのクリア
                this.currentRecTimeParam = null;

                // The item list was already refreshed above, so the keys stay visible while
                // GetRecTimeString reports nothing.
                return;
            }

            //消去ブロック数の算出
            //消去ブロック数 = ドライブの誇示用量 / (ページバイト数 * 消去ブロック数)
            this.currentRecTimeParam.TotalCapacity = capacity / this.currentRecTimeParam.EB_Bytes;
        }

        /// <summary>
        /// 残り時間の文字列を取得します
        /// </summary>
        /// <returns>残り時間の文字列</returns>
        public string GetRecTimeString()
        {
            // パラメータが設定されていない場合や、
            // コンボボックスの内容からメディアの情報が選択されていなかったら何もしない
            if (this.currentRecTimeParam == null || this.SelectedItem == null)
            {
                // The control is disabled whenever no time can be computed.
                this.IsEnabled = false;
                // Callers get null rather than text in this case.
                return null;
            }

            // The control is enabled again on every call where both the parameters and a selection
            // exist.
            this.IsEnabled = true;

            // 選択されている記録レートから残り時間を算出し、分に換算する
            string selectedFormatKey = this.SelectedItem.ToString();
            // The time is computed from the selected key text and the current parameters; if Calc
            // returns 12.5, the result is "12.5min", with the decimal separator taken from the
            // current culture.
            double remainTime = remainTimeCulculator.Calc(selectedFormatKey, this.currentRecTimeParam);

            // 文字列に変換して返す
            return remainTime.ToString() + "min";             
        }

        #endregion

        #region privatemethods

        /// <summary>
        /// ドライブの全容量(TotalFreeSpace)を取得します。
        /// </summary>
        /// <param name="dInfo">ドライブの情報を持ったDrieInfoクラス</param>
        /// <returns>取得できたらドライブ空き容量。取得失敗時は、ERR_GET_DRIVE_FREESPACE</returns>
        /// <returns>ドライブ未認識（理解できない形式・認識できない形式)やハードウェアエラーの場合は、ERR_GET_DRIVE_FREESPACE</returns>
        private long GetDriveTotalFreeSpace(DriveInfo dInfo)
        {
            // ドライブの空き容量を取得
            if (dInfo == null)
            {
                // A missing DriveInfo is treated like a failed read.
                return ERR_GET_DRIVE_FREESPACE;
            }

            // Any exception from the format check or the free-space read is caught here, and the
            // method falls through to the error value.
            try
            {
                // ドライブが未フォーマットの場合もあるので判定する
                if (DriveFormatType.IsSupported(dInfo))
                {
                    // DriveInfo.TotalFreeSpace is the drive's whole free space, without per-user
                    // quotas.
                    return dInfo.TotalFreeSpace;
                }
            }
            catch (Exception) 
            {
            }

            // Reached for an unsupported format or after a caught exception.
            return ERR_GET_DRIVE_FREESPACE;
        }        

        /// <summary>
        /// メディアのフォーマットからコンボボックスの候補を作成します
        /// </summary>
        /// <param name="dInfo">メディア情報（ドライブフォーマット・ボリューム名など）</param>
        private void SetFormatKey(DriveInfo dInfo)
        {
            // A null DriveInfo, as passed by the parameterless overload, takes the default key
            // list. In every branch the first item is then selected.
            if (this.remainTimeCulculator != null && dInfo != null)
            {
                // Reading DriveFormat can throw, for example when the drive is not ready; the
                // catch then falls back to the default keys from GetFormatKeys(null).
                try
                {
                    //-- ドライブフォーマットが取得できる場合は、その属性情報から
                    //-- 扱えるビットレートのリストを取得して、表示をアップデートする
                    //--
                    this.ItemsSource =
                        (IEnumerable)(this.remainTimeCulculator.GetFormatKeys(dInfo.DriveFormat));
                }
                catch (Exception)
                {
                    //-- エラーが確定してるが、デフォルトでセットする。
                    //--
                    this.ItemsSource =
                        (IEnumerable)(this.remainTimeCulculator.GetFormatKeys(null));
                }
            }
            else
            {
                //-- ドライブの取得ができなかったら、デフォルトの属性情報を使用する。
                //--
                this.ItemsSource =
                    (IEnumerable)(this.remainTimeCulculator.GetFormatKeys(null));
            }

            //-- 変更した際には、変更値を0インデックスで初期化して終了する
            //--
            this.SelectedIndex = 0;
        }

        /// <summary>
        /// メディアのフォーマットからコンボボックスの候補を作成します
        /// </summary>
        private void SetFormatKey()
        {
            // Used by Initialize to fill in the default keys before any drive is known.
            this.SetFormatKey(null);
        }

        #endregion
    }
}
