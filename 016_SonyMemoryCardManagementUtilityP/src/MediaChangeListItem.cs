/*
 * Represents one entry of the media list. It keeps the raw left and right drive strings in a
 * ViewParam and builds a combined, comma-joined Drive key from them, which MediaChangeListBox uses
 * for sorting, matching and removal. Only Name raises change notification, so renames done by
 * MediaChangeListBox.Update refresh bound text. ToString and DriveletterConverter both render the
 * drives in parentheses.
 */
using System;
using System.ComponentModel;

namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
    /// <summary>
    /// メディア変更リストの項目データクラス
    /// </summary>
    public class MediaChangeListItem : INotifyPropertyChanged
    {
        #region Event(NOTICE)
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises nothing when there are no subscribers.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        #region Variable
        private String _name;
        #endregion

        #region Property
        /// <summary>
        /// 変更先のドライブ名を取得
        /// </summary>
        public string Drive
        {
            get;
            set;
        }

        /// <summary>
        /// ドロップダウンリスト表示情報の取得
        /// </summary>
        public ViewParam ViewParamObj
        {
            get;
            private set;
        }

        /// <summary>
        /// 項目名を取得する
        /// </summary>
        public String Name
        {
            get { return this._name; }
            set 
            {
                this._name = value; 
                // Name is the only property that notifies; changes to Drive or ViewParamObj are
                // not announced to bindings.
                OnPropertyChanged("Name");
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// 新しい項目を作成する
        /// </summary>
        /// <param name="driveL">メディアリスト変更に対してのドライブ名(左)</param>
        /// <param name="driveR">メディアリスト変更に対してのドライブ名(右)</param>
        /// <param name="name">メディアリスト変更に対して表示されたい項目名</param>
        public MediaChangeListItem(string driveL, string driveR, String name)
        {
            this.ViewParamObj = new ViewParam(driveL, driveR);
            // Worked example: "\\.\E:" and "\\.\F:" give "\\.\E:,\\.\F:". An empty right side
            // gives just the left value, and an empty left side gives the right value with no
            // leading comma.
            this.Drive = this.ViewParamObj.DriveL +
                     (this.ViewParamObj.DriveR == string.Empty ? string.Empty : (this.ViewParamObj.DriveL == string.Empty ? "" : ",") + this.ViewParamObj.DriveR);
            
            this.Name = name;
        }

        /// <summary>
        /// One drive only (the SxS media list).
        /// </summary>
        public MediaChangeListItem(string drive, String name)
            : this(drive, string.Empty, name)
        {
        }

        /// <summary>
        /// XAMLのインスタンス用コンストラクタ
        /// </summary>
        public MediaChangeListItem()
        {
            // Only ViewParamObj is set here, so Drive and Name stay null.
            this.ViewParamObj = new ViewParam("", "");
        }

        #endregion

        #region Method
        /// <summary>
        /// 文字列を取得する
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string driveL = this.ViewParamObj.DriveL.Replace(@"\\.\", "");
            string driveR = this.ViewParamObj.DriveR.Replace(@"\\.\", "");

            if (driveR == string.Empty)
            {
                // For example, Name "Card" with DriveL "\\.\E:" gives "(E:)Card", and adding
                // DriveR "\\.\F:" gives "(E:)(F:)Card". Physical-drive entries are not filtered
                // here, unlike in DriveletterConverter.
                return string.Format("({1}){0}", this.Name, driveL);

            }
            else
            {
                return string.Format("({1})({2}){0}", this.Name, driveL, driveR);
            }

        }
        #endregion

        /// <summary>
        /// Holds the unprocessed drive strings that DriveletterConverter formats; both default to
        /// empty.
        /// </summary>
        public class ViewParam
        {
            public ViewParam(string driveL = "", string driveR = "")
            {
                this.DriveL = driveL;
                this.DriveR = driveR;
            }

            public string DriveL { get; set; }

            public string DriveR { get; set; }

        }
    }
}
