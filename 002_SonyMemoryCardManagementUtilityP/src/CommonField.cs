using System;

namespace Sony.MemoryCardManagementUtility.PSZ.DataManagement
{
    /// <summary>
    /// Define the data structure of Common field.
    /// </summary>
    public class CommonField
    {
        #region Constant definition
        /// <summary>
        /// Each free column name is limited to 16 characters, checked only when non-null.
        /// </summary>
        public const int FreeColumnNameMaxLength = 16;
        public const int ColumnSeparatorLength = 3;

        /// <summary>
        /// Three free column names are kept, matching the three FreeColumn properties of the
        /// application records.
        /// </summary>
        public const int LineSize = 105;

        public const int FreeColumnsMaxCount = 3;
        #endregion
        #region Free space definition
        #region Instance
        /// <summary>
        /// Instance
        /// </summary>
        private string[] _FreeColumnNames = new string[FreeColumnsMaxCount];
        #endregion
        #endregion

        /// <summary>
        /// constructor
        /// </summary>
        public CommonField()
        {
            // Goes through the setter, which accepts null, so all three names start as "not
            // supplied".
            FreeColumnName0 = null;
            FreeColumnName1 = null;
            FreeColumnName2 = null;
        }

        public string GetData()
        {
            // Null names are written as empty strings, and StringsToCSVRow quotes them, so a
            // missing name reads back as "" rather than null.
            return CSVUtil.StringsToCSVRow(
                (FreeColumnName0 ?? ""),
                (FreeColumnName1 ?? ""),
                (FreeColumnName2 ?? ""));
        }

        /// <summary>
        /// CSV data set.
        /// </summary>
        /// <param name="CsvData">CSV data</param>
        /// <returns>true : Settings completion , false : Setting failure</returns>
        public bool SetData(string CsvData)
        {
            // An empty line gives an empty array, and fewer than three fields makes the reads
            // below throw IndexOutOfRangeException; extra fields are ignored. The method never
            // returns false, and a name over 16 characters throws FormatException.
            string[] _values = CSVUtil.CSVRowToStrings(CsvData);

            int index = 0;

            FreeColumnName0 = _values[index++];
            FreeColumnName1 = _values[index++];
            FreeColumnName2 = _values[index++];

            return true;
        }

        /// <summary>
        /// Merge two data.
        /// </summary>
        public bool Merge(CommonField NewData)
        {
            // Null means "not supplied" and keeps the current name; an empty string does
            // overwrite. Always returns true.
            if (NewData.FreeColumnName0 != null)
                FreeColumnName0 = NewData.FreeColumnName0;
            if (NewData.FreeColumnName1 != null)
                FreeColumnName1 = NewData.FreeColumnName1;
            if (NewData.FreeColumnName2 != null)
                FreeColumnName2 = NewData.FreeColumnName2;
            return true;
        }

        #region Field of the class
        #region Free column
        public string GetFreeColumnName(int index)
        {
            // No range check; an index outside 0 to 2 throws IndexOutOfRangeException.
            return _FreeColumnNames[index];
        }
        public void SetFreeColumnName(int index, string value)
        {
            // The memory card name of the check.
            // If you are not a null and the string is longer than FreeColumnNameMaxLength;
            if (value != null && value.Length > FreeColumnNameMaxLength)
            {
                throw new FormatException();
            }

            // Save.
            _FreeColumnNames[index] = value;
        }
        /// <summary>
        /// private member.
        /// Get/Set the free space column name 0.
        /// </summary>
        public string FreeColumnName0
        {
            get { return GetFreeColumnName(0); }
            set { SetFreeColumnName(0, value); }
        }
        public string FreeColumnName1
        {
            get { return GetFreeColumnName(1); }
            set { SetFreeColumnName(1, value); }
        }
        public string FreeColumnName2
        {
            get { return GetFreeColumnName(2); }
            set { SetFreeColumnName(2, value); }
        }
        #endregion
        #endregion
    }
}
