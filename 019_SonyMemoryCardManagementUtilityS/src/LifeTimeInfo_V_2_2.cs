/*
 * Keeps a card's daily lifetime history in a four-column DataTable and converts it to and from a
 * 44000-byte block of 11-byte big-endian records. SetData clears the table and decodes records
 * from the start until the first one whose leading byte lacks the 0x80 flag, adding each through
 * AddData. GetDataString writes the rows back in that layout into a zero-filled buffer, so the
 * zeros after the last row read back as the end marker. AddData drops the oldest row once RowMax
 * rows are held, keeping the newest row last.
 */
using System;
using System.Data;

namespace Sony.MemoryCardManagementUtility.SxS.DataManagement
{
    /// <summary>
    /// Version 2.2 Product
    /// </summary>
    public class LifeTimeInfo_V_2_2 : LifeTimeInfoBase
    {
        /// <summary>
        /// フィールド名
        /// </summary>
        private const string TableName = "LifeTimeTable";
        /// <summary>
        /// 日付
        /// </summary>
        private const string ColumnDate = "Date";
        /// <summary>
        /// NG数
        /// </summary>
        private const string ColumnLifeTime1 = "LifeTime1";
        /// <summary>
        /// ECCHUB
        /// </summary>
        private const string ColumnLifeTime2 = "LifeTime2";
        /// <summary>
        /// 交替率
        /// </summary>
        private const string ColumnAlternativeRate = "AlternativeRate";

        /// <summary>
        /// These are the column positions GetDataString reads. AddData, UpdateLastData and Updated
        /// use the same positions as literals 0–3, and all must match the order of the Columns.Add
        /// calls in the constructor.
        /// </summary>
        private const int ColumnIndexDate = 0;
        private const int ColumnIndexLifeTime1 = 1;
        private const int ColumnIndexLifeTime2 = 2;
        private const int ColumnIndexAlternativeRate = 3;

        /// <summary>
        /// One record is date 4 + LifeTime1 2 + LifeTime2 4 + rate 1 = 11 bytes. DataSize 44000
        /// therefore holds exactly 4000 records, so every record SetData reads lies inside the
        /// array.
        /// </summary>
        private const int ColumnDateSize = 4;
        private const int ColumnLifeTime1Size = 2;
        private const int ColumnLifeTime2Size = 4;
        private const int ColumnAlternativeRateSize = 1;
        private const int DailyDataSize =
            ColumnDateSize +
            ColumnLifeTime1Size +
            ColumnLifeTime2Size +
            ColumnAlternativeRateSize;
        /// <summary>
        /// データサイズ
        /// </summary>
        public new const int DataSize = 44000;
        /// <summary>
        /// バージョン２
        /// </summary>
        public const int LifetimeInfoFileVersion = 2;
        /// <summary>
        /// バージョン２時のサイズ
        /// </summary>
        public new const int LifetimeInfoFileSize = 45056128;

        /// <summary>
        /// テーブル
        /// </summary>
        private DataTable LifeTimeDataTable;
        /// <summary>
        /// constructor
        /// </summary>
        public LifeTimeInfo_V_2_2()
        {
            // カラム名追加
            LifeTimeDataTable = new DataTable(TableName);
            // Cells are coerced to these column types, and GetDataString unboxes them with exact
            // casts to DateTime, UInt16, UInt32 and Byte. Changing a column type would make those
            // casts throw InvalidCastException.
            LifeTimeDataTable.Columns.Add(ColumnDate, Type.GetType("System.DateTime"));
            LifeTimeDataTable.Columns.Add(ColumnLifeTime1, Type.GetType("System.UInt16"));
            LifeTimeDataTable.Columns.Add(ColumnLifeTime2, Type.GetType("System.UInt32"));
            LifeTimeDataTable.Columns.Add(ColumnAlternativeRate, Type.GetType("System.Byte"));
        }
        /// <summary>
        /// データセット
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="Ver"></param>
        /// <returns></returns>
        public override bool SetData(byte[] Data, int Ver = 0)
        {
            bool ret = true;
            UInt16 LifeTime1;
            UInt32 LifeTime2;
            byte AlternativeRate;
            int DataUnitIndex;
            int Year = 0;
            int Month = 0;
            int Day = 0;
            //ファイルサイズチェック
            if (Data.Length == DataSize)
            {
                // Reached only when Data is exactly DataSize bytes. Any other length leaves the
                // table unchanged, and the method still returns true.
                LifeTimeDataTable.Clear();
                for (DataUnitIndex = 0; DataUnitIndex < Data.Length; DataUnitIndex += DailyDataSize)
                {
                    //空行チェック
                    if ((Data[DataUnitIndex] & 0x80) == 0x00)
                    {
                        // The first record without the 0x80 flag ends decoding, so no record after
                        // it is read, even if it is flagged.
                        break;
                    }
                    // Year takes the low 7 bits of byte 0 as its high part and byte 1 as its low
                    // part. new DateTime throws ArgumentOutOfRangeException for an impossible
                    // date, such as month 0.
                    Year = ((Data[DataUnitIndex] & 0x7F) << 8);
                    Year += Data[DataUnitIndex + 1];
                    Month = Data[DataUnitIndex + 2];
                    Day = Data[DataUnitIndex + 3];
                    DateTime Date = new DateTime(Year, Month, Day);

                    // Values are big-endian: bytes 0x01 0x2C give LifeTime1 = (0x01 << 8) + 0x2C =
                    // 300. LifeTime2 is built the same way from four bytes.
                    LifeTime1 = (UInt16)((Data[DataUnitIndex + 4] << 8) + Data[DataUnitIndex + 5]);
                    LifeTime2 = ((UInt32)Data[DataUnitIndex + 6] << 24) + ((UInt32)Data[DataUnitIndex + 7] << 16)
                                + ((UInt32)Data[DataUnitIndex + 8] << 8) + Data[DataUnitIndex + 9];
                    AlternativeRate = Data[DataUnitIndex + 10];
                    // Loading through AddData applies the RowMax cap, so if more records are
                    // flagged than RowMax, only the newest RowMax are kept.
                    AddData(Date, LifeTime1, LifeTime2, AlternativeRate);
                }
            }
            return ret;
        }
        /// <summary>
        /// テーブル取得
        /// </summary>
        /// <param name="Table"></param>
        /// <returns></returns>
        public override bool GetDataTable(ref DataTable Table)
        {
            // Hands out a copy, so the caller can change it without touching this object's rows.
            Table = LifeTimeDataTable.Copy();
            return true;
        }
        /// <summary>
        /// 文字列取得
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool GetDataString(byte[] data)
        {
            bool ret = true;
            UInt16 LifeTime1;
            UInt32 LifeTime2;
            byte AlternativeRate;
            int year = 0;
            int month = 0;
            int day = 0;
            DateTime datetime;
            //配列初期化
            for (int i = 0; i < data.Length; i++)
            {
                // Zero-filling leaves every byte after the last written record without the 0x80
                // flag, which SetData reads as the end.
                data[i] = 0;
            }
            int row_index;
            int file_index = 0;
            // data must hold at least Rows.Count × 11 bytes, or the writes below run past its end
            // and throw IndexOutOfRangeException.
            for (row_index = 0; row_index < LifeTimeDataTable.Rows.Count; row_index++)
            {
                datetime = (DateTime)LifeTimeDataTable.Rows[row_index][ColumnIndexDate];
                year = datetime.Year;
                month = datetime.Month;
                day = datetime.Day;
                LifeTime1 = (UInt16)LifeTimeDataTable.Rows[row_index][ColumnIndexLifeTime1];
                LifeTime2 = (UInt32)LifeTimeDataTable.Rows[row_index][ColumnIndexLifeTime2];
                AlternativeRate = (byte)LifeTimeDataTable.Rows[row_index][ColumnIndexAlternativeRate];
                //配列に保存
                data[file_index] = (byte)(((year & 0xFF00) >> 8) + 0x80);
                // The 0x80 added to the high year byte is the flag SetData tests, and it leaves
                // the year intact up to 0x7FFF.
                data[file_index + 1] = (byte)(year & 0x00FF);
                data[file_index + 2] = (byte)(month);
                data[file_index + 3] = (byte)(day);
                data[file_index + 4] = (byte)((LifeTime1 & 0xFF00) >> 8);
                data[file_index + 5] = (byte)(LifeTime1 & 0x00FF);
                data[file_index + 6] = (byte)((LifeTime2 & 0xFF000000) >> 24);
                data[file_index + 7] = (byte)((LifeTime2 & 0x00FF0000) >> 16);
                data[file_index + 8] = (byte)((LifeTime2 & 0x0000FF00) >> 8);
                data[file_index + 9] = (byte)(LifeTime2 & 0x000000FF);
                data[file_index + 10] = (byte)(AlternativeRate);
                file_index += DailyDataSize;
            }
            return ret;
        }
        /// <summary>
        /// 当日分のライフタイム情報を新規に取得したかどうか
        /// </summary>
        /// <param name="Date">今日の日付</param>
        /// <returns></returns>
        public bool Updated(DateTime Date)
        {
            bool ret = false;
            // An empty table gives false. DateTime == also compares the time of day, so rows
            // loaded by SetData (at midnight) match only a Date with no time part.
            if (LifeTimeDataTable.Rows.Count != 0)
            {
                if ((DateTime)LifeTimeDataTable.Rows[LifeTimeDataTable.Rows.Count-1][0] == Date)
                {
                    ret = true;
                }
            }
            return ret;
        }
        /// <summary>
        /// 新たにライフタイム情報を追加
        /// </summary>
        /// <param name="Date"></param>
        /// <param name="LifeTime1"></param>
        /// <param name="LifeTime2"></param>
        /// <param name="AlternativeRate"></param>
        public void AddData(DateTime Date, UInt16 LifeTime1, UInt32 LifeTime2, byte AlternativeRate)
        {
            // RowMax comes from LifeTimeInfoBase. Removing index 0 first keeps the count at RowMax
            // with the newest row last, which Updated and UpdateLastData read.
            if (LifeTimeDataTable.Rows.Count >= RowMax)
            {
                LifeTimeDataTable.Rows.RemoveAt(0);
            }
            DataRow dataRow = LifeTimeDataTable.NewRow();
            dataRow[0] = Date;
            dataRow[1] = LifeTime1;
            dataRow[2] = LifeTime2;
            dataRow[3] = AlternativeRate;
            LifeTimeDataTable.Rows.Add(dataRow);
        }
        /// <summary>
        /// ライフタイム最終更新情報を更新
        /// </summary>
        /// <param name="Date"></param>
        /// <param name="LifeTime1"></param>
        /// <param name="LifeTime2"></param>
        /// <param name="AlternativeRate"></param>
        public void UpdateLastData(DateTime Date, UInt16 LifeTime1, UInt32 LifeTime2, byte AlternativeRate)
        {
            // Overwrites the newest row in place without adding one. The table needs at least one
            // row, or index Count - 1 = -1 throws.
            LifeTimeDataTable.Rows[LifeTimeDataTable.Rows.Count - 1][0] = Date;
            LifeTimeDataTable.Rows[LifeTimeDataTable.Rows.Count - 1][1] = LifeTime1;
            LifeTimeDataTable.Rows[LifeTimeDataTable.Rows.Count - 1][2] = LifeTime2;
            LifeTimeDataTable.Rows[LifeTimeDataTable.Rows.Count - 1][3] = AlternativeRate;
        }
    }
}
