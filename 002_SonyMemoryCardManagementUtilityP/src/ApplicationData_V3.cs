/*
 * Keeps a card description like the later application data record, but without the RAID string and
 * without explicit constructors, so instances start empty and are filled by setters or by Merge.
 * Length-checked setters throw FormatException for an over-long name, comment, model name, date or
 * free column. Merge overlays non-null and non-zero values from a newer instance and leaves the
 * rest unchanged. Free columns sit in a private sixteen-slot array behind index-checked accessors,
 * with properties for the first three.
 */
using System;

namespace Sony.MemoryCardManagementUtility.PSZ.DataManagement
{
    public class ApplicationData_V3
    {
        /// <summary>
        /// Of these constants, this class reads only the name, comment, model name, date and free
        /// column maxima.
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
        public const int ApplicationDataCapacityMax = 16;
        public const int ApplicationDataFreeColumnMax = 32;

        public const int LineSize = 912;

        /// <summary>
        /// There are sixteen slots, but only 0 to 2 have properties, and Merge copies just those
        /// three.
        /// </summary>
        private string[] _FreeColumns = new string[16];


        /// <summary>
        /// Null strings and zero detail values mean not supplied and keep what is stored, so no
        /// field can be cleared this way. The null tests also keep the length-checked setters from
        /// reading Length on null. Example: a stored Name "A" with NewData.Name null stays "A".
        /// </summary>
        public void Merge(ApplicationData_V3 NewData)
        {
            if (NewData.Name != null)
                Name = NewData.Name;
            if (NewData.Comment != null)
                Comment = NewData.Comment;
            // Series is merged like the others, but its setter checks no length.
            if (NewData.Series != null)
                Series = NewData.Series;
            if (NewData.ModelName != null)
                ModelName = NewData.ModelName;
            if (NewData.LifetimeStatus != null)
                LifetimeStatus = NewData.LifetimeStatus;
            if (NewData.LastUpdated!= null)
                LastUpdated = NewData.LastUpdated;
            // Zero is the not-supplied marker for the detail values, so a real 0 cannot be merged
            // in.
            if (NewData.LastUpdatedDetail != 0)
                LastUpdatedDetail = NewData.LastUpdatedDetail;
            if (NewData.RegisteredDate!= null)
                RegisteredDate = NewData.RegisteredDate;
            if (NewData.RegisteredDateDetail != 0)
                RegisteredDateDetail = NewData.RegisteredDateDetail;
            if (NewData.FreeColumn0 != null)
                FreeColumn0 = NewData.FreeColumn0;
            if (NewData.FreeColumn1 != null)
                FreeColumn1 = NewData.FreeColumn1;
            if (NewData.FreeColumn2 != null)
                FreeColumn2 = NewData.FreeColumn2;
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
                // Up to 32 characters pass; a longer name throws FormatException before the field
                // changes.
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
                // 256 characters is the longest comment accepted.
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
                // Model names are limited to 12 characters; a longer one throws and the stored
                // name is kept.
                if (value.Length > ApplicationDataModelNameMax)
                    throw new FormatException();
                _ModelName = value;
            }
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

        public void SetFreeColumn(int index, string value)
        {
            // The length is checked before the index, and the value must be non-null since its
            // Length is read.
            if (value.Length > ApplicationDataFreeColumnMax)
                throw new FormatException();
            if (index < 0 || index > _FreeColumns.Length)
                throw new FormatException();
            _FreeColumns[index] = value;
        }

        public string GetFreeColumn(int index)
        {
            // Returns null for a slot that was never set.
            if (index < 0 || index > _FreeColumns.Length)
                throw new FormatException();
            return _FreeColumns[index];
        }

        /// <summary>
        /// Get/Set the |Memory Card FreeColumn index 0.
        /// </summary>
        public string FreeColumn0
        {
            // Shares slot 0 with GetFreeColumn(0), so both return the same value.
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
        /// These values have no checks and are stored exactly as given; Merge skips a zero detail
        /// value.
        /// </summary>
        public string LifetimeStatus { get; set; }
        public long LastUpdatedDetail { get; set; }
        public long RegisteredDateDetail { get; set; }

    }
}
