/*
 * Builds one display row of the media list from a MediaInfo. It turns dates into text, looks up as
 * many as three backup locations through DataManagementLib, and copies over the free columns and
 * the comment. The editable fields (name, the three free columns and the comment) raise
 * PropertyChanged, so a bound list view refreshes when they change. The other fields are plain
 * auto-properties set once in the constructor. The second constructor also keeps an earlier name
 * in BeforeMediaName.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Sony.MemoryCardManagementUtility.SxS.DataManagement;
using Sony.MemoryCardManagementUtility.SxS.Library;
using Sony.MemoryCardManagementUtility.SxS.Main;


namespace Sony.MemoryCardManagementUtility.SxS.Library
{
    //MediaListの一行
    //メディアの情報情報を引数に繰り上げる
    //メディアリストの行
    public class MediaDataRow : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when a handler is attached, and the name passed must match the
        /// property name exactly for a binding to pick up the change.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Never assigned, so it keeps the default value 0, and a LastBackupedDetail of 0 is
        /// treated as no backup and shown as "-".
        /// </summary>
        private long LONG_NONE_LAST_BACKUP_DATE;
        public string MediaName
        {
            get { return this.mediaName; }
            set { this.mediaName = value;
                this.OnPropertyChanged("MediaName");
            }
        }
        public string ModelName {set;get;}
        public string Series { set; get; }
        public string RewritingLife { set; get; }
        public string LastUpdate { set; get; }
        public string LastBackUp { set; get; }
        public string BackUpLocation1 { set; get; }
        public string BackUpLocation2 { set; get; }
        public string BackUpLocation3 { set; get; }
        public string FreeColumn1
        {
            get { return this.freeColumn1; }
            set { this.freeColumn1 = value;
                this.OnPropertyChanged("FreeColumn1");
            }
        }
        public string FreeColumn2
        {
            get { return this.freeColumn2; }
            set { this.freeColumn2 = value;
                this.OnPropertyChanged("FreeColumn2");
            }
        }
        public string FreeColumn3
        {
            get { return this.freeColumn3; }
            set { this.freeColumn3 = value;
                this.OnPropertyChanged("FreeColumn3");
            }
        }
        public string Comment
        {
            get { return this.comment; }
            set { this.comment =value;
                this.OnPropertyChanged("Comment");
            }
        }
        public string SerialNumber { set; get; }
        public string BeforeMediaName { set; get; }
        /// <summary>
        /// An empty list sets all three locations to "-". A non-empty list is read at indices 0, 1
        /// and 2, so it must hold at least three entries, and each empty string becomes "-". For
        /// example, {"D:\bk", "", ""} gives "D:\bk", "-", "-".
        /// </summary>
        public void SetBackupLocationFromPathList(List<string> PathList)
        {
            if (PathList.Count == 0)
            {
                this.BackUpLocation1 = "-";
                this.BackUpLocation2 = "-";
                this.BackUpLocation3 = "-";
                return;
            }

            BackUpLocation1 = PathList[0] != string.Empty ? PathList[0] : "-";
            BackUpLocation2 = PathList[1] != string.Empty ? PathList[1] : "-";
            BackUpLocation3 = PathList[2] != string.Empty ? PathList[2] : "-";

        }
        private string mediaName;
        private string freeColumn1;
        private string freeColumn2;
        private string freeColumn3;
        private string comment;

        public MediaDataRow(MediaInfo info)
        {
            
            // Assigning through the notifying setters raises PropertyChanged here as well, but no
            // handler can be attached while the object is still being constructed.
            this.MediaName = info.Data.Name;
            this.ModelName = info.Data.ModelName;
            this.Series = info.Data.Series;
            this.RewritingLife = info.Data.LifetimeStatus;
            this.LastUpdate = Sony.MemoryCardManagementUtility.SxS.Main.Main.SatelliteMessage.GetDateString(info.Data.LastUpdatedDetail);
            // This check comes before formatting, so a 0 value is never turned into a date string.
            if (info.Data.LastBackupedDetail == LONG_NONE_LAST_BACKUP_DATE)
            {
                this.LastBackUp = "-";
            }
            else
            {
                this.LastBackUp = Sony.MemoryCardManagementUtility.SxS.Main.Main.SatelliteMessage.GetDateString(info.Data.LastBackupedDetail);
            }
            ushort ArchiveFileID = 0;
            // SearchEx fills ArchiveFileID by reference when the serial number is found. If it is
            // not found, the three BackUpLocation properties stay null rather than "-".
            if (DataManagement.DataManagementLib.SearchEx(info.Info.SerialNumberEx, ref ArchiveFileID))
            {
                List<string> Pathlist = new List<string>();
                DataManagementLib.ReadArchivePath(ArchiveFileID, ref Pathlist);
                SetBackupLocationFromPathList(Pathlist);
            }



            // Source columns are numbered from 0 and row columns from 1, so FreeColumn0 goes into
            // FreeColumn1, FreeColumn1 into FreeColumn2, and FreeColumn2 into FreeColumn3.
            this.FreeColumn1 = info.Data.FreeColumn0;
            this.FreeColumn2 = info.Data.FreeColumn1;
            this.FreeColumn3 = info.Data.FreeColumn2;
            this.Comment = info.Data.Comment;
            this.SerialNumber = info.Info.SerialNumberEx;
        }
        public MediaDataRow(MediaInfo info, string BeforeName) : this(info)
        {
            // Runs after the chained constructor has filled every other field, so this only adds
            // the earlier name.
            this.BeforeMediaName = BeforeName;
        }
    }
}
