/*
 * Version 4 of the media record, kept so older CSV lines can be read and converted to MediaInfo.
 * It writes and reads the same 28 fields in the same order as the current version, but it uses
 * ApplicationData_V_4_2 for its application part, and Series is neither padded nor trimmed. Merge
 * hands each part its counterpart from NewData.
 */
using System;
using System.Globalization;

namespace Sony.MemoryCardManagementUtility.SxS.DataManagement
{
    public class MediaInfo_V_4_2 : MeidaInfoBase
    {

        public ApplicationData_V_4_2 Data;                //!< アプリケーション情報
        
        public SxSSystemInformation Info;           //!< 製造時情報
        public SxSVenderSpec Spec;                  //!< ベンダー仕様情報
        public SxSRegister Register;                //!< レジスター

        public const int LineSize = 1120;

        public const int MediaInfoFileVersion = 4;                                      //メディア情報ファイルのバージョン
        public const int MediaInfoFileSize = 4596280;     //メディア情報ファイルサイズ
        public const int MediaInfoMinimumFileSize = 8;               //メディア情報ファイルの最小サイズ



        public override int _LineSize
        {
            get
            {
                return LineSize;
            }
        }

        public MediaInfo_V_4_2() : base()
        {
            Data = new ApplicationData_V_4_2();
            Info = new SxSSystemInformation();
            Spec = new SxSVenderSpec();
            Register = new SxSRegister();

        }

        /// <summary>
        /// Upgrades a 2.2 record: the application data is converted, system information and vendor
        /// spec are copied into new objects, and the register starts fresh with ExpireBit 0.
        /// </summary>
        public MediaInfo_V_4_2(MediaInfo_V_2_2 info)
        {
            Data = new ApplicationData_V_4_2(info.Data);
            Info = new SxSSystemInformation(info.Info);
            Spec = new SxSVenderSpec(info.Spec);
            Register = new SxSRegister();
        }


        /// <summary>
        /// Same field order and formatting as MediaInfo.GetData, lower-case hex with ExpireBit in
        /// decimal, except that Series is written as stored, without padding to 16 characters.
        /// </summary>
        public string GetData()
        {
            return CSVUtil.StringsToCSVRow(new string[] { Data.Name, Data.Comment, Data.FreeColumn0, Data.FreeColumn1, Data.FreeColumn2 })
            + CSVdelimiter + Data.Series
                + CSVdelimiter + Data.ModelName
                + CSVdelimiter + Data.Capacity
                + CSVdelimiter + Data.LifetimeStatus
                + CSVdelimiter + Data.LastUpdated
                + CSVdelimiter + Data.LastUpdatedDetail.ToString("x")
                + CSVdelimiter + Data.RegisteredDate
                + CSVdelimiter + Data.RegisteredDateDetail.ToString("x")
                + CSVdelimiter + Data.LastBackuped
                + CSVdelimiter + Data.LastBackupedDetail.ToString("x")
                + CSVdelimiter + Info.SerialNumber.ToString("x")
                + CSVdelimiter + Info.AssemblyDate
                + CSVdelimiter + Info.ModelName
                + CSVdelimiter + Info.AlternativeRate.ToString("x")
                + CSVdelimiter + Info.LifetimeStatus.ToString("x")
                + CSVdelimiter + Spec.FirmwareVersion.ToString("x")
                + CSVdelimiter + Spec.MakerInfo.ToString("x")
                + CSVdelimiter + Spec.CellInfo.ToString("x")
                + CSVdelimiter + Spec.ProcessInfo.ToString("x")
                + CSVdelimiter + Spec.DeviceID.ToString("x")
                + CSVdelimiter + Spec.SubsystemID.ToString("x")
                + CSVdelimiter + Spec.LifetimeInformation.ToString("x")
                + CSVdelimiter + Register.ExpireBit.ToString();
        }





        /// <summary>
        /// Reads items by position in GetData's order; fewer than 28 items throws
        /// IndexOutOfRangeException and bad hex throws FormatException, with earlier fields already
        /// assigned.
        /// </summary>
        public override bool SetData(string CsvData)
        {
            string[] items = CSVUtil.CSVRowToStrings(CsvData);
            int Index = 0;

            Data.Name = items[Index++];
            Data.Comment = items[Index++];
            Data.FreeColumn0 = items[Index++];
            Data.FreeColumn1 = items[Index++];
            Data.FreeColumn2 = items[Index++];
            // No TrimEnd here, unlike MediaInfo.SetData, matching the unpadded Series that this
            // GetData writes.
            Data.Series = items[Index++];
            Data.ModelName = items[Index++];
            Data.Capacity = items[Index++];
            Data.LifetimeStatus = items[Index++];
            Data.LastUpdated = items[Index++];
            Data.LastUpdatedDetail = Int64.Parse(items[Index++], NumberStyles.HexNumber);
            Data.RegisteredDate = items[Index++];
            Data.RegisteredDateDetail = Int64.Parse(items[Index++], NumberStyles.HexNumber);
            Data.LastBackuped = items[Index++];
            Data.LastBackupedDetail = Int64.Parse(items[Index++], NumberStyles.HexNumber);
            Info.SerialNumber = UInt64.Parse(items[Index++], NumberStyles.HexNumber);
            Info.AssemblyDate = items[Index++];
            Info.ModelName = items[Index++];
            Info.AlternativeRate = byte.Parse(items[Index++], NumberStyles.HexNumber);
            Info.LifetimeStatus = ushort.Parse(items[Index++], NumberStyles.HexNumber);
            Spec.FirmwareVersion = ushort.Parse(items[Index++], NumberStyles.HexNumber);
            Spec.MakerInfo = ushort.Parse(items[Index++], NumberStyles.HexNumber);
            Spec.CellInfo = ushort.Parse(items[Index++], NumberStyles.HexNumber);
            Spec.ProcessInfo = uint.Parse(items[Index++], NumberStyles.HexNumber);
            Spec.DeviceID = uint.Parse(items[Index++], NumberStyles.HexNumber);
            Spec.SubsystemID = uint.Parse(items[Index++], NumberStyles.HexNumber);
            Spec.LifetimeInformation = uint.Parse(items[Index++], NumberStyles.HexNumber);
            // ExpireBit is the one field written in decimal.
            Register.ExpireBit = byte.Parse(items[Index++]);

            return true;
        }

        /// <summary>
        /// Info, Spec and Register follow the zero- or null-skipping rules of their own Merge
        /// methods; Data follows ApplicationData_V_4_2's.
        /// </summary>
        public void Merge(MediaInfo_V_4_2 NewData)
        {
            Data.Merge(NewData.Data); 
            Info.Merge(NewData.Info);
            Spec.Merge(NewData.Spec);
            Register.Merge(NewData.Register);
        }


    }

}
