/*
 * Models one media record that is stored as a single CSV line, split into application data,
 * manufacturing information, vendor spec and a register. GetData writes their 28 fields in a fixed
 * order, and SetData reads them back by position. Constructors taking MediaInfo_V_2_2 and
 * MediaInfo_V_4_2 lift older records into this form. Merge passes each part its counterpart from a
 * newer record, and each part copies only fields holding a non-default value, so absent data never
 * wipes stored data. ApplicationData's setters enforce maximum string lengths by throwing
 * FormatException.
 */
using Sony.MemoryCardManagementUtility.SxS.DataManagement;
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace Sony.MemoryCardManagementUtility.SxS.DataManagement
{

    /// <summary>
    /// Base for the record versions: each subclass overrides _LineSize with its own line length and
    /// SetData with its CSV parser, while the base returns 0 and false.
    /// </summary>
    public class MeidaInfoBase : IMediaInfoBase
    {
        public const char CSVdelimiter = ',';   //!< CSVセパレータ

        public const int BomCode = 4;
        public const int CharCodeMax = 4;
        public const int CR_LF = 2;

        //メディア情報ファイルのバージョン格納領域サイズ
        public const int FileVersionCharCount = 32;
        //メディア情報ファイルのバージョン
        public const int FileVersionByteCount = FileVersionCharCount * CharCodeMax;

        public virtual int _LineSize
        {
            get
            {
                return 0;
            }
        }

        public MeidaInfoBase() { }

        public virtual bool SetData(string CsvData)
        {
            return false;
        }
    }







    /// <summary>
    /// Current record version, MediaInfoFileVersion 5.
    /// </summary>
    public class MediaInfo : MeidaInfoBase
    {

        public ApplicationData Data;                //!< アプリケーション情報
        public SxSSystemInformation Info;           //!< 製造時情報
        public SxSVenderSpec Spec;                  //!< ベンダー仕様情報
        public SxSRegister Register;                //!< レジスター

        public const int LineSize = 1128;

        public const int MediaInfoFileVersion = 5;                                      //メディア情報ファイルのバージョン
        public const int MediaInfoFileSize_V2_2 = 4571704;
        public const int MediaInfoFileSize_V4_2 = 4596280;
        public const int MediaInfoFileSize_V4_3 = 4629048;
        public const int MediaInfoFileSize = 55542328;     //メディア情報ファイルサイズ
        public const int MediaInfoMinimumFileSize = 8;               //メディア情報ファイルの最小サイズ


        public override int _LineSize
        {
            get
            {
                return LineSize;
            }
        }

        public MediaInfo() : base()
        {
            Data = new ApplicationData();
            Info = new SxSSystemInformation();
            Spec = new SxSVenderSpec();
            Register = new SxSRegister();

        }

        /// <summary>
        /// Converts a 2.2 record: application data, system information and vendor spec are copied
        /// into new objects, while the register is not taken from the source and starts with
        /// ExpireBit 0.
        /// </summary>
        public MediaInfo(MediaInfo_V_2_2 info)
        {
            Data = new ApplicationData(info.Data);
            Info = new SxSSystemInformation(info.Info);
            Spec = new SxSVenderSpec(info.Spec);
            Register = new SxSRegister();
        }

        /// <summary>
        /// Unlike the 2.2 conversion, Info, Spec and Register are the source's own objects, not
        /// copies, so later changes through either record, Merge included, show in both; only Data
        /// is rebuilt.
        /// </summary>
        public MediaInfo(MediaInfo_V_4_2 info)
        {
            Data = new ApplicationData(info.Data);
            Info = info.Info;
            Spec = info.Spec;
            Register = info.Register;
        }


        /// <summary>
        /// The first five free-text fields go through CSVUtil.StringsToCSVRow, and the other 23
        /// values are appended after bare commas. Numbers are lower-case hex without a prefix, so
        /// SerialNumber 0x1A2B becomes "1a2b"; ExpireBit is the exception and is written in
        /// decimal. Series is padded with spaces to 16 characters. A negative Detail value is
        /// written as two's complement, -1 as "ffffffffffffffff", which Int64.Parse with HexNumber
        /// reads back as -1.
        /// </summary>
        public string GetData()
        {
            return CSVUtil.StringsToCSVRow(new string[] { Data.Name, Data.Comment, Data.FreeColumn0, Data.FreeColumn1, Data.FreeColumn2 })
                + CSVdelimiter + Data.Series.PadRight(16)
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
        /// Reads fields by position in the order GetData writes them. A line with fewer than 28
        /// items throws IndexOutOfRangeException, an over-long text field throws FormatException
        /// from its setter, and bad hex throws FormatException from Parse. Fields assigned before
        /// the failure keep their new values. Returns true on success.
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
            // Removes GetData's padding, so "ABC" followed by 13 spaces reads back as "ABC";
            // trailing spaces that belonged to the value are removed too.
            Data.Series = items[Index++].TrimEnd(' ');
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
            // ExpireBit is the one field GetData writes in decimal.
            Register.ExpireBit = byte.Parse(items[Index++]);

            return true;
        }

        /// <summary>
        /// Merges each part field by field under that part's own rules; NewData and each of its
        /// parts must be non-null.
        /// </summary>
        public void Merge(MediaInfo NewData)
        {

            Data.Merge(NewData.Data);
            Info.Merge(NewData.Info);
            Spec.Merge(NewData.Spec);
            Register.Merge(NewData.Register);

        }

    }

    /// <summary>
    /// Application-level fields of a record. Each string setter throws FormatException above its
    /// ...Max length and needs a non-null value, since it reads value.Length.
    /// </summary>
    public class ApplicationData
    {
        public const int CSVSeparateWidth = 3;

        //! アプリケーションデータ メディア名最大サイズ
        public const int ApplicationDataNameMax = 32;
        //! アプリケーションデータ 備考最大サイズ
        public const int ApplicationDataCommentMax = 256;
        //! アプリケーションデータ シリーズ名最大サイズ
        public const int ApplicationDataSeriesMax = 16;
        //! アプリケーションデータ モデル名最大サイズ
        public const int ApplicationDataModelNameMax = 12;
        //! アプリケーションデータ メディア状態最大サイズ
        public const int ApplicationDataLifetimeStatusMax = 7;
        //! アプリケーションデータ 最終更新日時最大サイズ
        public const int ApplicationDataLastUpdatedMax = 20;
        //! アプリケーションデータ 最終更新日時 詳細情報最大サイズ
        public const int LastUpdatedDetailMax = 16;
        //! アプリケーションデータ 登録日時最大サイズ
        public const int ApplicationDataRegisteredDateMax = 20;
        //! アプリケーションデータ 登録日時 詳細情報最大サイズ
        public const int RegisteredDateDetailMax = 16;
        //! アプリケーションデータ 総容量最大サイズ
        public const int ApplicationDataCapacityMax = 16;
        //! アプリケーションデータ 最終バックアップ時刻最大サイズ
        public const int ApplicationDataLastBackupedMax = 20;
        //! アプリケーションデータ 最終バックアップ時刻 詳細情報最大サイズ
        public const int LastBackupedDetailMax = 16;
        //! アプリケーションデータ フリーカラム最大サイズ
        public const int ApplicationDataFreeColumnMax = 32;

        public const int LineSize = 972;
        private string _Name;
        //! メディア名
        public string Name
        {
            get => _Name;
            // A 33-character name throws; 32 characters are accepted.
            set
            {
                if (value.Length > ApplicationDataNameMax)
                {
                    throw new FormatException();
                }
                _Name = value;
            }
        }
        private string _Comment;
        public string Comment
        {
            get => _Comment;
            set
            {
                if (value.Length > ApplicationDataCommentMax)
                {
                    throw new FormatException();
                }
                _Comment = value;
            }
        }
        private string _Series;
        //! シリーズ
        public string Series
        {
            get => _Series;
            set
            {
                if (value.Length > ApplicationDataSeriesMax)
                {
                    throw new FormatException();
                }
                _Series = value;
            }
        }
        private string _ModelName;
        //! モデル名
        public string ModelName
        {
            get => _ModelName;
            set
            {
                if (value.Length > ApplicationDataModelNameMax)
                {
                    throw new FormatException();
                }
                _ModelName = value;
            }
        }
        private string _LifetimeStatus;
        //! メディア状態
        public string LifetimeStatus
        {
            get => _LifetimeStatus;
            set
            {
                if (value.Length > ApplicationDataLifetimeStatusMax)
                {
                    throw new FormatException();
                }
                _LifetimeStatus = value;
            }
        }
        private string _LastUpdated;
        //! 最終更新日時
        public string LastUpdated
        {
            get => _LastUpdated;
            set
            {
                if (value.Length > ApplicationDataLastUpdatedMax)
                {
                    throw new FormatException();
                }
                _LastUpdated = value;
            }
        }
        private string _RegisteredDate;
        //! 登録日時
        public string RegisteredDate
        {
            get => _RegisteredDate;
            set
            {
                if (value.Length > ApplicationDataRegisteredDateMax)
                {
                    throw new FormatException();
                }
                _RegisteredDate = value;
            }
        }

        /// <summary>
        /// Marked obsolete in favour of LastBackupedDetail, but GetData, SetData, the conversions
        /// and Merge still carry it.
        /// </summary>
        private string _LastBackuped;
        //! 最終バックアップ日時
        [Obsolete("use LastBackupedDetail")]
        public string LastBackuped
        {
            get => _LastBackuped;
            set
            {
                if (value.Length > ApplicationDataLastBackupedMax)
                {
                    throw new FormatException();
                }
                _LastBackuped = value;
            }
        }

        private string _Capacity;
        //! 総容量
        public string Capacity
        {
            get => _Capacity;
            set
            {
                if (value.Length > ApplicationDataCapacityMax)
                {
                    throw new FormatException();
                }
                _Capacity = value;
            }
        }

        /// <summary>
        /// Sixteen slots, all null until set; only slots 0 to 2 can be reached through the
        /// FreeColumn properties and the CSV line.
        /// </summary>
        private string[] _FreeColumns = new string[16];
        //! フリーカラム
        public void SetFreeColumn(int index, string value)
        {
            // The length is checked before the index, so an over-long value fails even when the
            // index is also bad.
            if (value.Length > ApplicationDataFreeColumnMax)
            {
                throw new FormatException();
            }
            if (index < 0 || _FreeColumns.Length < index)
            {
                throw new FormatException();
            }
            _FreeColumns[index] = value;
        }

        //! 指定したフリーデータの内容を取得する
        /*!
         *  @param index 参照するフリーカラムID
         *  @return フリーカラムの値
         *  @throws 指定できないフリーカラムIDが指定された時
         */
        public string GetFreeColumn(int index)
        {
            // A negative index throws FormatException; an unset slot returns null.
            if (index < 0 || _FreeColumns.Length < index)
            {
                throw new FormatException();
            }
            return _FreeColumns[index];
        }

        /// <summary>
        /// Fixed aliases for slots 0 to 2, the only free columns written to the CSV line.
        /// </summary>
        public string FreeColumn0 { get => GetFreeColumn(0); set { SetFreeColumn(0, value); } }
        public string FreeColumn1 { get => GetFreeColumn(1); set { SetFreeColumn(1, value); } }
        public string FreeColumn2 { get => GetFreeColumn(2); set { SetFreeColumn(2, value); } }

        public long LastUpdatedDetail { get; set; }
        public long RegisteredDateDetail { get; set; }
        public long LastBackupedDetail { get; set; }

        public ApplicationData() : base()
        {
            LastBackupedDetail = 0;
        }

        /// <summary>
        /// Copies through the validating setters, so an over-long source value throws here;
        /// LifetimeStatus is not read from the source and is set to "-".
        /// </summary>
        public ApplicationData(ApplicationData_V_2_2 info)
        {
            Capacity = info.Capacity;
            Comment = info.Comment;
            FreeColumn0 = info.FreeColumn0;
            FreeColumn1 = info.FreeColumn1;
            FreeColumn2 = info.FreeColumn2;
            LastBackuped = info.LastBackuped;
            LastBackupedDetail = info.LastBackupedDetail;
            LastUpdated = info.LastUpdated;
            LastUpdatedDetail = info.LastUpdatedDetail;
            LifetimeStatus = "-";
            ModelName = info.ModelName;
            Name = info.Name;
            RegisteredDate = info.RegisteredDate;
            RegisteredDateDetail = info.RegisteredDateDetail;
            Series = info.Series;

        }

        /// <summary>
        /// Field-by-field copy of the 4.2 application data through the validating setters,
        /// LifetimeStatus included.
        /// </summary>
        public ApplicationData(ApplicationData_V_4_2 info)
        {
            Name = info.Name;
            Comment = info.Comment;
            Series = info.Series;
            ModelName = info.ModelName;
            LifetimeStatus = info.LifetimeStatus;
            LastUpdated = info.LastUpdated;
            LastUpdatedDetail = info.LastUpdatedDetail;
            RegisteredDate = info.RegisteredDate;
            RegisteredDateDetail = info.RegisteredDateDetail;
            Capacity = info.Capacity;
            LastBackuped = info.LastBackuped;
            LastBackupedDetail = info.LastBackupedDetail;
            FreeColumn0 = info.FreeColumn0;
            FreeColumn1 = info.FreeColumn1;
            FreeColumn2 = info.FreeColumn2;
        }


        /// <summary>
        /// Strings count as absent only when null, so an empty string does overwrite; the long
        /// Detail values count as absent at 0, so Merge can never reset one to 0. Because null
        /// strings are skipped, the setters' Length checks never receive null here.
        /// </summary>
        public void Merge(ApplicationData NewData)
        {
            // NULLの場合はマージしない
            // 不正な値と解釈して更新しない
            if (NewData.Name != default) { Name = NewData.Name; }
            if (NewData.Comment != default) { Comment = NewData.Comment; }
            if (NewData.Series != default) { Series = NewData.Series; }
            if (NewData.ModelName != default) { ModelName = NewData.ModelName; }
            if (NewData.LifetimeStatus != default) { LifetimeStatus = NewData.LifetimeStatus; }

            if (NewData.LastUpdated != default) { LastUpdated = NewData.LastUpdated; }
            if (NewData.LastUpdatedDetail != 0) { LastUpdatedDetail = NewData.LastUpdatedDetail; }

            if (NewData.RegisteredDate != default) { RegisteredDate = NewData.RegisteredDate; }
            if (NewData.RegisteredDateDetail != 0) { RegisteredDateDetail = NewData.RegisteredDateDetail; }

            if (NewData.Capacity != default) { Capacity = NewData.Capacity; }

            if (NewData.LastBackuped != default) { LastBackuped = NewData.LastBackuped; }
            if (NewData.LastBackupedDetail != 0) { LastBackupedDetail = NewData.LastBackupedDetail; }

            if (NewData.FreeColumn0 != default) { FreeColumn0 = NewData.FreeColumn0; }
            if (NewData.FreeColumn1 != default) { FreeColumn1 = NewData.FreeColumn1; }
            if (NewData.FreeColumn2 != default) { FreeColumn2 = NewData.FreeColumn2; }
        }

    }

    /// <summary>
    /// Manufacturing information; the StringLength attributes are only read by validators that
    /// honour them, and the auto-property setters accept any length.
    /// </summary>
    public class SxSSystemInformation
    {
        public const int SerialNumberMax = 16;                                      //!< システム情報領域 シリアルナンバー文字列最大サイズ
        public const int AssemblyDateMax = 12;                                      //!< システム情報領域 アセンブリー日時文字列最大サイズ
        public const int ModelNameMax = 64;                                         //!< システム情報領域 モデル名文字列最大サイズ
        public const int AlternativeRateMax = 2;                                    //!< システム情報領域 交替率文字列最大サイズ
        public const int LifetimeStatusMax = 4;                                     //!< システム情報領域 使用情報文字列最大サイズ

        public const int LineSize = 103;

        public ulong SerialNumber { get; set; }
        [StringLength(AssemblyDateMax)]
        public string AssemblyDate { get; set; }
        [StringLength(ModelNameMax)]
        public string ModelName { get; set; }
        public byte AlternativeRate { get; set; }
        public ushort LifetimeStatus { get; set; }

        /// <summary>
        /// Joins the serial, as 16 upper-case zero-padded hex digits, with the assembly date;
        /// serial 0x1A2B gives "0000000000001A2B" followed by AssemblyDate.
        /// </summary>
        public string SerialNumberEx
        {
            get
            {
                return SerialNumber.ToString("X16") + AssemblyDate;
            }
        }

        public SxSSystemInformation() { }
        /// <summary>
        /// Copies each field into the new instance.
        /// </summary>
        public SxSSystemInformation(SxSSystemInformation info)
        {
            AlternativeRate = info.AlternativeRate;
            AssemblyDate = info.AssemblyDate;
            LifetimeStatus = info.LifetimeStatus;
			ModelName = info.ModelName;
            SerialNumber = info.SerialNumber;
        }
		
        public void Merge(SxSSystemInformation NewData)
        {
            // デフォルト値の場合はマージしない
            // 不正な値と解釈して更新しない
            if (NewData.SerialNumber != 0) { SerialNumber = NewData.SerialNumber; }
            // Numeric fields are skipped at zero, while strings are skipped only when null, so an
            // empty AssemblyDate or ModelName does overwrite.
            if (NewData.AssemblyDate != default) { AssemblyDate = NewData.AssemblyDate; }
            if (NewData.ModelName != default) { ModelName = NewData.ModelName; }
            if (NewData.AlternativeRate != 0) { AlternativeRate = NewData.AlternativeRate; }
            if (NewData.LifetimeStatus != 0) { LifetimeStatus = NewData.LifetimeStatus; }
        }
    }

    /// <summary>
    /// Vendor values held as unsigned integers; the ...Max constants equal the hex digit counts of
    /// their types, 4 for the ushort fields and 8 for the uint fields.
    /// </summary>
    public class SxSVenderSpec
    {
        //! ベンダー仕様領域 ファームウェアバージョン項目文字列最大サイズ
        public const int FirmwareVersionMax = 4;
        //! ベンダー仕様領域 メーカー情報項目文字列最大サイズ
        public const int MakerInfoMax = 4;
        //! ベンダー仕様領域 セル情報項目文字列最大サイズ
        public const int CellInfoMax = 4;
        //! ベンダー仕様領域 プロセス項目文字列最大サイズ
        public const int ProcessInfoMax = 8;
        //! ベンダー仕様領域 デバイスID項目文字列最大サイズ
        public const int DeviceIDMax = 8;
        //! ベンダー仕様領域 サブシステムID項目文字列最大サイズ
        public const int SubsystemIDMax = 8;
        //! ベンダー仕様領域 寿命情報項目文字列最大サイズ
        public const int LifetimeInformationMax = 8;
        public const int LineSize = 51;

        public ushort FirmwareVersion { get; set; }
        public ushort MakerInfo { get; set; }
        public ushort CellInfo { get; set; }
        public uint ProcessInfo { get; set; }
        public uint DeviceID { get; set; }
        public uint SubsystemID { get; set; }
        public uint LifetimeInformation { get; set; }

        public SxSVenderSpec() { }
        public SxSVenderSpec(SxSVenderSpec info)
        {
            CellInfo = info.CellInfo;
            DeviceID = info.DeviceID;
            FirmwareVersion = info.FirmwareVersion;
            LifetimeInformation = info.LifetimeInformation;
            MakerInfo = info.MakerInfo;
            ProcessInfo = info.ProcessInfo;
            SubsystemID = info.SubsystemID;
        }

        public void Merge(SxSVenderSpec NewData)
        {
            // デフォルト値の場合はマージしない
            // 不正な値と解釈して更新しない
            if (NewData.FirmwareVersion != 0) { FirmwareVersion = NewData.FirmwareVersion; }
            // Zero counts as absent for every field here, so no field can be merged back to 0.
            if (NewData.MakerInfo != 0) { MakerInfo = NewData.MakerInfo; }
            if (NewData.CellInfo != 0) { CellInfo = NewData.CellInfo; }
            if (NewData.ProcessInfo != 0) { ProcessInfo = NewData.ProcessInfo; }
            if (NewData.DeviceID != 0) { DeviceID = NewData.DeviceID; }
            if (NewData.SubsystemID != 0) { SubsystemID = NewData.SubsystemID; }
            if (NewData.LifetimeInformation != 0) { LifetimeInformation = NewData.LifetimeInformation; }
        }
    }

    /// <summary>
    /// One register byte, ExpireBit, which the CSV line carries in decimal.
    /// </summary>
    public class SxSRegister
    {
        //! レジスター 一旦EOLマークを転記した回数文字列最大サイズ
        public const int ExpireBitMax = 2;
        public const int LineSize = 3;

        public byte ExpireBit { get; set; }

        public SxSRegister() : base()
        {
            ExpireBit = 0;
        }
        /// <summary>
        /// Only a value with its top bit set is taken: 0x80 or 0xFF replace the stored byte, while
        /// 0x00 to 0x7F leave it unchanged, so a merge can never replace a stored value with one
        /// below 0x80.
        /// </summary>
        public void Merge(SxSRegister NewData)
        {
            // デフォルト値の場合はマージしない
            // 不正な値と解釈して更新しない
            if ((NewData.ExpireBit & 0x80) != 0) { ExpireBit = NewData.ExpireBit; }
        }
    }
}
