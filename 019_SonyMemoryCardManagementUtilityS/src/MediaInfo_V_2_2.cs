/*
 * Bundles the three parts of one card entry: the application record (Data), the card's system
 * information (Info) and the vendor data (Spec). It turns them into one 27-field CSV line and
 * back. GetData writes the fields in a fixed order with numbers as lowercase hex, and SetData
 * reads them back by position in that same order, so the two lists must change together. Merge
 * passes a newer entry to each part's own Merge.
 */
using System;

namespace Sony.MemoryCardManagementUtility.SxS.DataManagement
{
    /// <summary>
    /// Version 2.2 Product
    /// </summary>
    public class MediaInfo_V_2_2 : MeidaInfoBase
    {
        /// <summary>
        /// アプリケーション側で利用するカードの情報
        /// </summary>
        public ApplicationData_V_2_2 Data;
        /// <summary>
        /// カードから取得できる情報
        /// </summary>
        public SxSSystemInformation Info;
        /// <summary>
        /// カメラに表示する名前と格納するシリアル番号情報 (要移行)
        /// </summary>
        public SxSVenderSpec Spec;
        /// <summary>
        /// カードファイル一行の大きさ
        /// </summary>
        public new const int LineSize = 1114;
        /// <summary>
        /// バージョン３
        /// </summary>
        public new const int MediaInfoFileVersion = 3;
        /// <summary>
        /// バージョン３ファイル最大サイズ
        /// </summary>
        public new const int MediaInfoFileSize = 4571704;
        /// <summary>
        /// カードファイル一行の大きさ
        /// </summary>
        public override int _LineSize { get { return LineSize; } }
        /// <summary>
        /// カードファイルの最小サイズ
        /// </summary>
        public new const int MediaInfoMinimumFileSize = 8;

        /// <summary>
        /// Constructor
        /// </summary>
        public MediaInfo_V_2_2()
        {
            // All three parts start empty, so Data's strings stay null until SetData or Merge
            // fills them.
            Data = new ApplicationData_V_2_2();
            Info = new SxSSystemInformation();
            Spec = new SxSVenderSpec();
        }
        /// <summary>
        /// GetData
        /// </summary>
        /// <returns></returns>
        public string GetData()
        {
            // The five free-text fields go through CSVUtil.StringsToCSVRow, and the other 22 are
            // joined with plain commas. Numbers use ToString("x"), lowercase hex with no prefix,
            // so a SerialNumber of 255 becomes "ff". A negative Detail value is written in its
            // 16-digit two's-complement form.
            return CSVUtil.StringsToCSVRow(
                                new string[]{
                                Data.Name, 
                                Data.Comment, 
                                Data.FreeColumn0,
                                Data.FreeColumn1,
                                Data.FreeColumn2}) +
                                "," +
                                Data.Series + "," +
                                Data.ModelName + "," +
                                Data.Capacity + "," +
                                Data.LifetimeStatus + "," +
                                Data.LastUpdated + "," +
                                Data.LastUpdatedDetail.ToString("x") + "," +
                                Data.RegisteredDate + "," +
                                Data.RegisteredDateDetail.ToString("x") + "," +
                                Data.LastBackuped + "," +
                                Data.LastBackupedDetail.ToString("x") + "," +
                                Info.SerialNumber.ToString("x") + "," +
                                Info.AssemblyDate + "," +
                                Info.ModelName + "," +
                                Info.AlternativeRate.ToString("x") + "," +
                                Info.LifetimeStatus.ToString("x") + "," +
                                Spec.FirmwareVersion.ToString("x") + "," +
                                Spec.MakerInfo.ToString("x") + "," +
                                Spec.CellInfo.ToString("x") + "," +
                                Spec.ProcessInfo.ToString("x") + "," +
                                Spec.DeviceID.ToString("x") + "," +
                                Spec.SubsystemID.ToString("x") + "," +
                                Spec.LifetimeInformation.ToString("x")
            ;
        }
        /// <summary>
        /// SetData
        /// </summary>
        /// <param name="CsvData"></param>
        /// <returns></returns>
        public override bool SetData(string CsvData)
        {
            // Parts are read by position: 15 Data values, then 5 Info values, then 7 Spec values.
            // A row with fewer than 27 parts throws IndexOutOfRangeException, and fields assigned
            // before that point keep their new values.
            string[] CsvPart = CSVUtil.CSVRowToStrings(CsvData);
            int CsvPartIndex = 0;

            Data.Name = CsvPart[CsvPartIndex++];
            Data.Comment = CsvPart[CsvPartIndex++];
            Data.FreeColumn0 = CsvPart[CsvPartIndex++];
            Data.FreeColumn1 = CsvPart[CsvPartIndex++];
            Data.FreeColumn2 = CsvPart[CsvPartIndex++];
            Data.Series = CsvPart[CsvPartIndex++];
            Data.ModelName = CsvPart[CsvPartIndex++];
            Data.Capacity = CsvPart[CsvPartIndex++];
            Data.LifetimeStatus = CsvPart[CsvPartIndex++];
            Data.LastUpdated = CsvPart[CsvPartIndex++];
            // HexNumber parsing accepts the 16-digit form GetData writes for negative values, so
            // Detail values round-trip. Bad hex or an empty part throws FormatException.
            Data.LastUpdatedDetail = Int64.Parse(CsvPart[CsvPartIndex++], System.Globalization.NumberStyles.HexNumber);
            Data.RegisteredDate = CsvPart[CsvPartIndex++];
            Data.RegisteredDateDetail = Int64.Parse(CsvPart[CsvPartIndex++], System.Globalization.NumberStyles.HexNumber);
            Data.LastBackuped = CsvPart[CsvPartIndex++];
            Data.LastBackupedDetail = Int64.Parse(CsvPart[CsvPartIndex++], System.Globalization.NumberStyles.HexNumber);

            // Info and Spec numbers are parsed as hex into unsigned types. A value too large for
            // its type, such as "100" for the byte AlternativeRate, throws OverflowException.
            Info.SerialNumber = UInt64.Parse(CsvPart[CsvPartIndex++], System.Globalization.NumberStyles.HexNumber);
            Info.AssemblyDate = CsvPart[CsvPartIndex++];
            Info.ModelName = CsvPart[CsvPartIndex++];
            Info.AlternativeRate = byte.Parse(CsvPart[CsvPartIndex++], System.Globalization.NumberStyles.HexNumber);
            Info.LifetimeStatus = UInt16.Parse(CsvPart[CsvPartIndex++], System.Globalization.NumberStyles.HexNumber);

            Spec.FirmwareVersion = UInt16.Parse(CsvPart[CsvPartIndex++], System.Globalization.NumberStyles.HexNumber);
            Spec.MakerInfo = UInt16.Parse(CsvPart[CsvPartIndex++], System.Globalization.NumberStyles.HexNumber);
            Spec.CellInfo = UInt16.Parse(CsvPart[CsvPartIndex++], System.Globalization.NumberStyles.HexNumber);
            Spec.ProcessInfo = UInt32.Parse(CsvPart[CsvPartIndex++], System.Globalization.NumberStyles.HexNumber);
            Spec.DeviceID = UInt32.Parse(CsvPart[CsvPartIndex++], System.Globalization.NumberStyles.HexNumber);
            Spec.SubsystemID = UInt32.Parse(CsvPart[CsvPartIndex++], System.Globalization.NumberStyles.HexNumber);
            Spec.LifetimeInformation = UInt32.Parse(CsvPart[CsvPartIndex++], System.Globalization.NumberStyles.HexNumber);
            // Returns true whenever parsing completes; every failure surfaces as an exception,
            // never as false.
            return true;
        }
        /// <summary>
        /// 新しい情報でマージ
        /// </summary>
        /// <param name="NewData"></param>
        public void Merge(MediaInfo_V_2_2 NewData)
        {
            // Each part applies its own merge rules; for Data, null strings and zero Detail values
            // in NewData are skipped.
            Data.Merge(NewData.Data);
            Info.Merge(NewData.Info);
            Spec.Merge(NewData.Spec);
        }
    }
}
