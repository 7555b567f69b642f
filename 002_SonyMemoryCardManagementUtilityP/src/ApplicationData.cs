/*
 * Keeps the user-facing description of one card: name, comment, series, model, dates, free
 * columns, lifetime status and a RAID string. Several string setters throw FormatException when a
 * value is longer than its matching Max constant, so the name, comment, model name, dates and free
 * columns never hold an over-long value. Merge overlays non-null and non-zero values from a newer
 * instance. The copying constructor duplicates another instance and chooses whether to carry its
 * RAID value over. Free columns live in a private array reached through index-checked accessors
 * and three numbered properties.
 */
using System;

namespace Sony.MemoryCardManagementUtility.PSZ.DataManagement
{
    /// <summary>
    /// Define the data structure of Application Data.
    /// </summary>
    public class ApplicationData
    {
        #region Constant definition
        /// <summary>
        /// Of these constants, the setters in this class read only the name, comment, model name,
        /// date and free column maxima.
        /// </summary>
        public const int CSVSeparateWidth = 3;

        public const int ApplicationDataNameMax = 32;
        public const int ApplicationDataCommentMax = 256;
        public const int ApplicationDataSeriesMax = 8;
        public const int ApplicationDataModelNameMax = 12;
        public const int ApplicationDataLastUpdatedMax = 20;
        public const int LastUpdatedDetailMax = 16;
        public const int ApplicationDataRegisteredDateMax = 20;
        public const int RegisteredDateDetailMax = 16;
        public const int ApplicationDataFreeColumnMax = 32;
        public const int ApplicationDataaLifetimeSignalMax = 8;
        public const int ApplicationDataRAIDMax = 5;

        public const int LineSize = 912;
        #endregion

        /// <summary>
        /// There are sixteen slots, but the properties reach only indexes 0 to 2; other indexes are
        /// reached only through SetFreeColumn and GetFreeColumn.
        /// </summary>
        private string[] _FreeColumns = new string[16];

        public ApplicationData() { }
        /// <summary>
        /// Each copy passes through the same setters as any assignment, so values taken from
        /// another ApplicationData already meet the length limits. Free columns beyond index 2 are
        /// not copied. With Ver4 false the RAID value becomes "-" whatever info holds; with Ver4
        /// true it is copied as is, null included.
        /// </summary>
        public ApplicationData(ApplicationData info, Boolean Ver4)
        {
            Name = info.Name;
            Comment = info.Comment;
            FreeColumn0 = info.FreeColumn0;
            FreeColumn1 = info.FreeColumn1;
            FreeColumn2 = info.FreeColumn2;
            Series = info.Series;
            ModelName = info.ModelName;
            LastUpdated = info.LastUpdated;
            LastUpdatedDetail = info.LastUpdatedDetail;
            RegisteredDate = info.RegisteredDate;
            RegisteredDateDetail = info.RegisteredDateDetail;
            LifetimeStatus = info.LifetimeStatus;
            if (Ver4)
            {
                ApplicationDataRAID = info.ApplicationDataRAID;
            }
            else
            {
                ApplicationDataRAID = "-";
            }
        }

        /// <summary>
        /// Merge two data.
        /// </summary>
        public void Merge(ApplicationData NewData)
        {
            // Null strings and zero detail values count as not supplied and keep the current
            // value, so Merge cannot clear a field. The null tests also matter because the
            // length-checked setters read value.Length.
            if (NewData.Name != null)
                Name = NewData.Name;
            if (NewData.Comment != null)
                Comment = NewData.Comment;
            if (NewData.Series != null)
                Series = NewData.Series;
            if (NewData.ModelName != null)
                ModelName = NewData.ModelName;
            if (NewData.LifetimeStatus != null)
                LifetimeStatus = NewData.LifetimeStatus;
            if (NewData.LastUpdated != null)
                LastUpdated = NewData.LastUpdated;
            // Example: a current LastUpdatedDetail of 42 with NewData 0 leaves 42, while NewData
            // 99 makes it 99.
            if (NewData.LastUpdatedDetail != 0)
                LastUpdatedDetail = NewData.LastUpdatedDetail;
            if (NewData.RegisteredDate != null)
                RegisteredDate = NewData.RegisteredDate;
            if (NewData.RegisteredDateDetail != 0)
                RegisteredDateDetail = NewData.RegisteredDateDetail;
            if (NewData.FreeColumn0 != null)
                FreeColumn0 = NewData.FreeColumn0;
            if (NewData.FreeColumn1 != null)
                FreeColumn1 = NewData.FreeColumn1;
            if (NewData.FreeColumn2 != null)
                FreeColumn2 = NewData.FreeColumn2;
            // Unlike the copying constructor, Merge takes the RAID value whenever it is non-null,
            // with no version switch.
            if (NewData.ApplicationDataRAID != null)
                ApplicationDataRAID = NewData.ApplicationDataRAID;
        }


        /// <summary>
        /// Get/Set the |Memory Card Title.
        /// </summary>
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set
            {
                // A name of exactly 32 characters is accepted. One of 33 throws FormatException
                // and leaves the old name in place.
                if (value.Length > ApplicationDataNameMax)
                    throw new FormatException();
                _Name = value;
            }
        }

        /// <summary>
        /// Get/Set the |Memory Card Comment.
        /// </summary>
        private string _Comment;
        public string Comment
        {
            get { return _Comment; }
            set
            {
                if (value.Length > ApplicationDataCommentMax)
                    throw new FormatException();
                _Comment = value;
            }
        }

        /// <summary>
        /// Get/Set the |Memory Card Series.
        /// </summary>
        private string _Series;
        public string Series
        {
            get { return _Series; }
            set
            {
                // Any string, including null, is stored as given.
                _Series = value;
            }
        }

        /// <summary>
        /// Get/Set the |Memory Card ModelName.
        /// </summary>
        private string _ModelName;
        public string ModelName
        {
            get { return _ModelName; }
            set
            {
                if (value.Length > ApplicationDataModelNameMax)
                    throw new FormatException();
                _ModelName = value;
            }
        }

        public void SetFreeColumn(int index, string value)
        {
            // The length is checked before the index, so an over-long value throws even for a
            // valid index. The value must be non-null because its Length is read.
            if (value.Length > ApplicationDataFreeColumnMax)
                throw new FormatException();
            if (index < 0 || index > _FreeColumns.Length)
                throw new FormatException();
            _FreeColumns[index] = value;
        }

        public string GetFreeColumn(int index)
        {
            if (index < 0 || index > _FreeColumns.Length)
                throw new FormatException();
            return _FreeColumns[index];
        }

        /// <summary>
        /// Get/Set the |Memory Card LastUpdated.
        /// </summary>
        private string _LastUpdated;
        public string LastUpdated
        {
            get { return _LastUpdated; }
            set
            {
                // The limit counts characters only; no date format is checked.
                if (value.Length > ApplicationDataLastUpdatedMax)
                    throw new FormatException();
                _LastUpdated = value;
            }
        }

        /// <summary>
        /// Get/Set the |Memory Card RegisteredDate.
        /// </summary>
        private string _RegisteredDate;
        public string RegisteredDate
        {
            get { return _RegisteredDate; }
            set
            {
                if (value.Length > ApplicationDataRegisteredDateMax)
                    throw new FormatException();
                _RegisteredDate = value;
            }
        }

        /// <summary>
        /// Get/Set the |Memory Card FreeColumn index 0.
        /// </summary>
        public string FreeColumn0
        {
            // Reads slot 0 of the shared array, so FreeColumn0 and GetFreeColumn(0) always return
            // the same value.
            get { return GetFreeColumn(0); }
            set { SetFreeColumn(0, value); }
        }

        /// <summary>
        /// Get/Set the |Memory Card FreeColumn index 1.
        /// </summary>
        public string FreeColumn1
        {
            get { return GetFreeColumn(1); }
            set { SetFreeColumn(1, value); }
        }

        /// <summary>
        /// Get/Set the |Memory Card FreeColumn index 2.
        /// </summary>
        public string FreeColumn2
        {
            get { return GetFreeColumn(2); }
            set { SetFreeColumn(2, value); }
        }


        /// <summary>
        /// Get/Set the |Memory Card LifetimeStatus.
        /// </summary>
        public string LifetimeStatus { get; set; }

        /// <summary>
        /// Get/Set the LastUpdatedDetail.
        /// </summary>
        public long LastUpdatedDetail { get; set; }
        /// <summary>
        /// Get/Set the RegisteredDateDetail.
        /// </summary>
        public long RegisteredDateDetail { get; set; }
        /// <summary>
        /// Not length-checked; the copying constructor sets it to "-" when Ver4 is false.
        /// </summary>
        public string ApplicationDataRAID { get; set; }

    }
}
