using Sony.MemoryCardManagementUtility.PSZ.DataManagement;

namespace Sony.MemoryCardManagementUtility.PSZ.Library
{
    /// <summary>
    /// One row of the registered-media grid, built from a PSZ database record.
    /// </summary>
    public class MediaDataRow
    {
        public string MediaName { get; set; }
        public string ModelName { get; set; }
        public string Series { get; set; }
        public string RaidMode { get; set; }
        /// <summary>Status text, as RowForeColorConverter reads it.</summary>
        public string DiskState { get; set; }
        /// <summary>Date text of the last update, formed when the grid shows it.</summary>
        public string LastUpdate
        {
            get { return PSZ.Main.Main.SatelliteMessage.GetDateString(this.lastUpdatedDetail); }
        }
        public string FreeColumn1 { get; set; }
        public string FreeColumn2 { get; set; }
        public string FreeColumn3 { get; set; }
        public string Comment { get; set; }
        /// <summary>First serial of the card, the key DeleteEx and the selection use.</summary>
        public string SerialNumber { get; set; }
        /// <summary>Name before an edit, the key of UpdateMediaDataRow.</summary>
        public string BeforeMediaName { get; set; }

        private long lastUpdatedDetail;

        public MediaDataRow(DiskInformation info)
        {
            this.MediaName = info.Data.Name;
            this.ModelName = info.Data.ModelName;
            this.Series = info.Data.Series;
            this.RaidMode = info.Data.ApplicationDataRAID;
            this.DiskState = info.Data.LifetimeStatus;
            this.lastUpdatedDetail = info.Data.LastUpdatedDetail;
            // Data columns 0 to 2 fill row columns 1 to 3.
            this.FreeColumn1 = info.Data.FreeColumn0;
            this.FreeColumn2 = info.Data.FreeColumn1;
            this.FreeColumn3 = info.Data.FreeColumn2;
            this.Comment = info.Data.Comment;
            this.SerialNumber = info.Info.SerialNumberEx_1;
        }

        public MediaDataRow(DiskInformation info, string BeforeName) : this(info)
        {
            this.BeforeMediaName = BeforeName;
        }
    }
}
