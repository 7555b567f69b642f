/*
 * Keeps a card's daily lifetime history in a DataTable and converts it to and from a fixed-size
 * byte image. SetData picks a record layout by version, clears the table and decodes records in
 * order until one lacks the marker bit. AddData and UpdateLastData edit the table in place, and
 * GetDataString encodes the rows back into the 12-byte layout that SetData reads when Ver is 0.
 * The table is the only shared state; it is capped at RowMax rows, so an encoded image never needs
 * more than DataSize bytes.
 */
using System;
using System.Data;

namespace Sony.MemoryCardManagementUtility.SxS.DataManagement
{
    /// <summary>
    /// Default behaviour: SetData reports failure and GetDataTable reports success but leaves the
    /// caller's table untouched, so only an overriding subclass produces data.
    /// </summary>
    public class LifeTimeInfoBase : ILifeTimeInfoBase
    {
        public const int FileVersionByteCount = 128;
        /// <summary>
        /// The smallest acceptable file holds just the version header of FileVersionByteCount
        /// bytes.
        /// </summary>
        public const int LifetimeInfoMinimumFileSize = FileVersionByteCount;

        /// <summary>
        /// Row cap used by AddData; 4000 rows of 12 bytes give exactly the 48,000 bytes of
        /// LifeTimeInfo.DataSize.
        /// </summary>
        protected const int RowMax = 4000;

        public LifeTimeInfoBase() { }

        public virtual bool SetData(byte[] Data, int Ver = 0)
        {
            return false;
        }
        public virtual bool GetDataTable(ref DataTable Table)
        {
            return true;
        }

    }

    /// <summary>
    /// Daily lifetime records, one row per date, with a 16-bit LifeTime1, a 32-bit LifeTime2 and
    /// byte-sized AlternativeRate and ExpireBit.
    /// </summary>
    public class LifeTimeInfo : LifeTimeInfoBase
    {
        private const string TableName = "LifeTimeTable";
        private const string ColumnDate = "Date";
        private const string ColumnLifeTime1 = "LifeTime1";
        private const string ColumnLifeTime2 = "LifeTime2";
        private const string ColumnAlternativeRate = "AlternativeRate";
        private const string ColumnExpireBit = "ExpireBit";

        /// <summary>
        /// Column positions used when reading and writing rows; they must match the order of
        /// Columns.Add in the constructor.
        /// </summary>
        private const int ColumnIndexDate = 0;
        private const int ColumnIndexLifeTime1 = 1;
        private const int ColumnIndexLifeTime2 = 2;
        private const int ColumnIndexAlternativeRate = 3;
        private const int ColumnIndexExpireBit = 4;

        /// <summary>
        /// Size of the record block SetData_Ver3 accepts: 4000 records of DailyDataSize bytes.
        /// </summary>
        public const int DataSize = 48 * 1000;
        public const int LifetimeInfoFileVersion = 3;
        public const int LifetimeInfoFileSize = LifetimeInfoMinimumFileSize + DataSize * 1024;

        private const int ColumnDateSize = 4;
        private const int ColumnLifeTime1Size = 2;
        private const int ColumnLifeTime2Size = 4;
        private const int ColumnAlternativeRateSize = 1;
        private const int ColumnExpireBitSize = 1;
        /// <summary>
        /// Bytes per record in the current layout: 4 for the date, 2 for LifeTime1, 4 for
        /// LifeTime2, 1 for the rate and 1 for the expire byte, matching the size constants above.
        /// </summary>
        private const int DailyDataSize = 12;

        private DataTable LifeTimeDataTable = null;

        public LifeTimeInfo() : base()
        {
            LifeTimeDataTable = new DataTable(TableName);

            // These column types fix the boxed types stored in each row; GetDataString unboxes
            // with exactly these types, so changing a type here means changing its cast there.
            LifeTimeDataTable.Columns.Add(ColumnDate, Type.GetType("System.DateTime"));
            LifeTimeDataTable.Columns.Add(ColumnLifeTime1, Type.GetType("System.UInt16"));
            LifeTimeDataTable.Columns.Add(ColumnLifeTime2, Type.GetType("System.UInt32"));
            LifeTimeDataTable.Columns.Add(ColumnAlternativeRate, Type.GetType("System.Byte"));
            LifeTimeDataTable.Columns.Add(ColumnExpireBit, Type.GetType("System.Byte"));
        }

        public override bool SetData(byte[] Data, int Ver = 0)
        {
            bool Ret = true;

            // Ver 0 selects the current 12-byte layout; any other value, not only 1 or 2, selects
            // the 11-byte layout.
            if (Ver == 0)
            {
                Ret = SetData_Ver3(Data);
            }
            else
            {
                Ret = SetData_Ver1And2(Data);
            }
            return Ret;
        }

        private bool SetData_Ver3(byte[] Data)
        {
            bool Ret = true;
            ushort LifeTime1 = 0;
            uint LifeTime2 = 0;
            byte AlternativeRate = 0;
            byte ExpireBit = 0;
            int Year = 0;
            int Month = 0;
            int Day = 0;
            DateTime d;

            // Any other length is ignored: the table keeps its old rows and the method still
            // returns true.
            if (Data.Length == DataSize)
            {
                // Clearing first makes a load replace the existing history rather than append to
                // it.
                LifeTimeDataTable.Clear();

                for (int i = 0; i < Data.Length; i += DailyDataSize)
                {
                    // The top bit of a record's first byte marks it as used; the first record
                    // without it ends the data, so unused trailing space must be zero.
                    if ((Data[i] & 0x80) == 0)
                    {
                        break;
                    }

                    // Year is 15 bits, big-endian, under the marker bit; bytes 0x87 0xE4 give
                    // (0x07 << 8) + 0xE4 = 2020.
                    Year = ((Data[i] & 0x7F) << 8) + Data[i + 1];
                    Month = Data[i + 2];
                    Day = Data[i + 3];

                    // An invalid month or day in the image makes the DateTime constructor throw
                    // ArgumentOutOfRangeException, leaving the table partly filled.
                    d = new DateTime(Year, Month, Day);
                    LifeTime1 = (ushort)((Data[i + 4] << 8) + Data[i + 5]);
                    // LifeTime2 is read big-endian; bytes 00 01 02 03 give 0x00010203.
                    LifeTime2 = ((uint)Data[i + 6] << 24) + ((uint)Data[i + 7] << 16) + ((uint)Data[i + 8] << 8) + (((uint)Data[i + 9] << 0));
                    AlternativeRate = Data[i + 10];
                    ExpireBit = Data[i + 11];
                    AddData(d, LifeTime1, LifeTime2, AlternativeRate,ExpireBit);
                }
            }

            return Ret;
        }

        private bool SetData_Ver1And2(byte[] Data)
        {
            bool Ret = true;
            ushort LifeTime1 = 0;
            uint LifeTime2 = 0;
            byte AlternativeRate = 0;
            byte ExpireBit = 0;
            int Year = 0;
            int Month = 0;
            int Day = 0;
            DateTime d;

            // Older layout: 4000 records of 11 bytes, holding the same fields without the expire
            // byte.
            if (Data.Length == 44 * 1000)
            {
                LifeTimeDataTable.Clear();

                for (int i = 0; i < Data.Length; i += 11)
                {
                    if ((Data[i] & 0x80) == 0)
                    {
                        break;
                    }

                    Year = ((Data[i] & 0x7F) << 8) + Data[i + 1];
                    Month = Data[i + 2];
                    Day = Data[i + 3];

                    d = new DateTime(Year, Month, Day);
                    LifeTime1 = (ushort)((Data[i + 4] << 8) + Data[i + 5]);
                    LifeTime2 = ((uint)Data[i + 6] << 24) + ((uint)Data[i + 7] << 16) + ((uint)Data[i + 8] << 8) + (((uint)Data[i + 9] << 0));
                    AlternativeRate = Data[i + 10];
                    // The 11-byte layout has no expire byte, so every record loaded from it gets
                    // 0xFF.
                    ExpireBit = 0xFF;
                    AddData(d, LifeTime1, LifeTime2, AlternativeRate, ExpireBit);
                }
            }

            return Ret;
        }

        public override bool GetDataTable(ref DataTable Table)
        {
            // Hands out a copy, so callers can edit it without changing this object's history.
            Table = LifeTimeDataTable.Copy();
            return true;
        }

        /// <summary>
        /// Encodes the rows into the caller's buffer in the layout SetData_Ver3 reads; the buffer
        /// needs 12 bytes per row, so a buffer of DataSize bytes holds a full table.
        /// </summary>
        public bool GetDataString(byte[] data)
        {
            bool Ret = true;
            ushort LifeTime1 = 0;
            uint LifeTime2 = 0;
            byte AlternativeRate = 0;
            byte ExpireBit = 0;
            int Year = 0;
            int Month = 0;
            int Day = 0;
            DateTime d;
            int Row = 0;
            int Col = 0;

            // Zeroing the whole buffer first leaves every slot after the last row without the
            // marker bit, which is what stops SetData_Ver3.
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = 0;
            }

            Row = 0;
            Col = 0;
            while (Row < LifeTimeDataTable.Rows.Count)
            {
                d = (DateTime)LifeTimeDataTable.Rows[Row][ColumnIndexDate];
                Year = d.Year;
                Month = d.Month;
                Day = d.Day;
                LifeTime1 = (ushort)LifeTimeDataTable.Rows[Row][ColumnIndexLifeTime1];
                LifeTime2 = (uint)LifeTimeDataTable.Rows[Row][ColumnIndexLifeTime2];
                AlternativeRate = (byte)LifeTimeDataTable.Rows[Row][ColumnIndexAlternativeRate];
                ExpireBit = (byte)LifeTimeDataTable.Rows[Row][ColumnIndexExpireBit];

                // Puts the marker bit over the high 7 bits of the year; 2020 (0x07E4) is written
                // as 0x87, then 0xE4.
                data[Col + 0] = (byte)((((Year & 0xFF00) >> 8) & 0x7F) + 0x80);
                data[Col + 1] = (byte)((Year & 0x00FF) >> 0);
                data[Col + 2] = (byte)Month;
                data[Col + 3] = (byte)Day;
                data[Col + 4] = (byte)((LifeTime1 & 0xFF00) >> 8);
                data[Col + 5] = (byte)((LifeTime1 & 0x00FF) >> 0);
                data[Col + 6] = (byte)((LifeTime2 & 0xFF000000) >> 24);
                data[Col + 7] = (byte)((LifeTime2 & 0x00FF0000) >> 16);
                data[Col + 8] = (byte)((LifeTime2 & 0x0000FF00) >> 8);
                data[Col + 9] = (byte)((LifeTime2 & 0x000000FF) >> 0);
                data[Col + 10] = (byte)(AlternativeRate);
                data[Col + 11] = (byte)(ExpireBit);
                Row += 1;
                Col += DailyDataSize;
            }

            return Ret;
        }

        /// <summary>
        /// True only when the newest row's date equals Date exactly, time of day included; rows
        /// decoded by SetData carry midnight. An empty table gives false.
        /// </summary>
        public bool Updated(DateTime Date)
        {
            bool Ret = false;

            if (LifeTimeDataTable.Rows.Count > 0)
            {
                if ((DateTime)LifeTimeDataTable.Rows[LifeTimeDataTable.Rows.Count - 1][ColumnIndexDate] == Date)
                {
                    Ret = true;
                }
            }
            return Ret;
        }

        public void AddData(DateTime Date, ushort LifeTime1, uint LifeTime2, byte AlternativeRate, byte ExpireBit)
        {
            // Drops the oldest row when the table is full, so it stays at RowMax rows and its
            // encoding fits in DataSize.
            if (LifeTimeDataTable.Rows.Count >= RowMax)
            {
                LifeTimeDataTable.Rows.RemoveAt(0);
            }

            DataRow Row = LifeTimeDataTable.NewRow();
            Row[ColumnIndexDate] = Date;
            Row[ColumnIndexLifeTime1] = LifeTime1;
            Row[ColumnIndexLifeTime2] = LifeTime2;
            Row[ColumnIndexAlternativeRate] = AlternativeRate;
            Row[ColumnIndexExpireBit] = ExpireBit;

            LifeTimeDataTable.Rows.Add(Row);
        }

        /// <summary>
        /// Overwrites every column of the newest row; the table must hold at least one row, or
        /// indexing with Count - 1 throws.
        /// </summary>
        public void UpdateLastData(DateTime Date, ushort LifeTime1, uint LifeTime2, byte AlternativeRate, byte ExpireBit)
        {
            LifeTimeDataTable.Rows[LifeTimeDataTable.Rows.Count - 1][ColumnIndexDate] = Date;
            LifeTimeDataTable.Rows[LifeTimeDataTable.Rows.Count - 1][ColumnIndexLifeTime1] = LifeTime1;
            LifeTimeDataTable.Rows[LifeTimeDataTable.Rows.Count - 1][ColumnIndexLifeTime2] = LifeTime2;
            LifeTimeDataTable.Rows[LifeTimeDataTable.Rows.Count - 1][ColumnIndexAlternativeRate] = AlternativeRate;
            LifeTimeDataTable.Rows[LifeTimeDataTable.Rows.Count - 1][ColumnIndexExpireBit] = ExpireBit;
        }
    }
}
