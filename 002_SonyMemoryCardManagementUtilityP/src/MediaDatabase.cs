/*
 * Holds one disk's record: values the user registers plus values read from the storage, converted
 * to and from a single comma-separated row. GetData writes 13 application fields, then 13 fields
 * for each of two drives, with numbers as lowercase hex and a trailing delimiter. SetData reads
 * those 39 positions back in the same order. SetData_V3 reads an older 21-field row that has no
 * RAID field and no readings for a second drive. The identify classes check vendor and product
 * strings against fixed PSZ values and fetch the series name from the satellite resource.
 */
using System;
using System.Xml.Serialization;

namespace Sony.MemoryCardManagementUtility.PSZ.DataManagement
{
  /// <summary>
  /// ディスク（ストレージ）に登録する情報。
  ///  一件のディスク情報を格納する。
  ///  ver3.0以降は、各プラットフォーム共通でバイナリ形式。
  /// 
  ///  旧バージョンの保存形式に合わせる。
  ///  CS=CSV Serialized(CSVデータのシリアライズ）
  /// </summary>
  public class DiskInformation
  {
    /// <summary>
    /// ディスクに登録する情報
    /// </summary>
    public ApplicationData Data;

    /// <summary>
    /// ディスク（ストレージ）から読み取った値
    /// </summary>
    public ATAInformation Info;

    /// <summary>
    /// CSV形式でデータ保存に使用する区切り文字
    /// </summary>
    const char CSVdelimiter = ',';

    /// <summary>
    /// BOM(Byte Order Mark)領域のバイト数
    /// </summary>
    public const int BomCode = 4;

    /// <summary>
    /// 文字列を読み書きするデータ領域の文字数（Null文字を含む）
    ///  UTF32の４バイトを最大にする必要がある場合は、装置と端末間のシリアル通信時のBufferSize変更が必要
    /// </summary>
    public const int CharCodeMax = 4;


    /// <summary>
    /// CR+LFは２文字
    /// </summary>
    public const int CR_LF = 2;

    /// <summary>
    /// 1行の最大文字数
    /// Old(3.3) 743
    /// Old(4.0) 778
    /// メディア情報ファイルバージョン02 1014
    /// メディア情報ファイルバージョン03 1405
    /// </summary>
    public const int LineSize = 1405;

    /// <summary>
    /// フォーマットが変更したときにインクリメントする。
    /// 仕様上は０ｘＦＦまで可能である。
    /// メディア情報ファイルバージョン01は廃止された。
    /// しかし正しく使っていないので、区別はつかない。
    /// V400の場合はバージョンが2で、V400.1の場合はバージョンが3。
    /// V400.1ではv400データの前に2バイトのデータが入る。
    /// </summary>
    public const int MediaInfoFileVersionV4_0_0 = 2;
    public const int MediaInfoFileVersion = 3;
    public const int MediaInfoFileSize = 5763640;

    /// <summary>
    /// ファイルの最小サイズ
    /// </summary>
    public const int MediaInfoMinimumFileSize = 8;

    /// <summary>
    /// ファイルバージョンを表す文字列の最大文字数
    /// </summary>
    public const int FileVersionCharCount = 32;

    /// <summary>
    /// メディア情報ファイルバージョンのサイズ
    /// </summary>
    public const int FileVersionByteCount = 128;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public DiskInformation()
    {
      // Both parts start out empty so that SetData, SetData_V3 and Merge can assign into them
      // directly; none of those methods creates Data or Info itself.
      Data = new ApplicationData();
      Info = new ATAInformation();
    }

    /// <summary>
    /// コンストラクタ コピー
    /// </summary>
    /// <param name="info"></param>
        /// <param name="Ver4"></param>
        public DiskInformation(DiskInformation info, bool Ver4)
    {
      // Ver4 is passed only to the ApplicationData copy, and the ATAInformation copy takes just
      // the source info; a null info throws NullReferenceException here.
      Data = new ApplicationData(info.Data, Ver4);
      Info = new ATAInformation(info.Info);
    }

    /// <summary>
    /// 情報をCSV形式の文字列にして返す。
    /// 行の最後に改行コードは入らない。
    /// </summary>
    /// <returns></returns>
    public string GetData()
    {
        // 行の最後に csvdelimiter を足す。
         return CSVUtil.StringsToCSVRow(new string[]
         {
            Data.Name,
            Data.Comment,
            Data.FreeColumn0,
            Data.FreeColumn1,
            Data.FreeColumn2,
            Data.Series,
            Data.ModelName,
            Data.LastUpdated,
            Data.LastUpdatedDetail.ToString("x"),
            Data.RegisteredDate,
            Data.RegisteredDateDetail.ToString("x"),
            Data.LifetimeStatus,
            Data.ApplicationDataRAID,
            Info.SerialNumberEx_1,
            Info.AssemblyDate_1,
            Info.ModelName_1,
            Info.AlternativeRate_1.ToString("x"),
            Info.GsenseErrorRate_1.HasValue ? Info.GsenseErrorRate_1.Value.ToString("x") : string.Empty,
            Info.UnsafeShutdownCount_1.HasValue ? Info.UnsafeShutdownCount_1.Value.ToString("x") : string.Empty,
            Info.GsenseErrorRate_1_old.HasValue ? Info.GsenseErrorRate_1_old.Value.ToString("x") : string.Empty,
            Info.UnsafeShutdownCount_1_old.HasValue ? Info.UnsafeShutdownCount_1_old.Value.ToString("x") : string.Empty,
            Info.pid_1,
            Info.totalsector_1.ToString("x"),
            Info.sectorsize_1.ToString("x"),
            Info.vid_1,
            Info.DiskModelName_1,
            Info.SerialNumberEx_2,
            Info.AssemblyDate_2,
            Info.ModelName_2,
            Info.AlternativeRate_2.ToString("x"),
            Info.GsenseErrorRate_2.HasValue ? Info.GsenseErrorRate_2.Value.ToString("x") : string.Empty,
            Info.UnsafeShutdownCount_2.HasValue ? Info.UnsafeShutdownCount_2.Value.ToString("x") : string.Empty,
            Info.GsenseErrorRate_2_old.HasValue ? Info.GsenseErrorRate_2_old.Value.ToString("x") : string.Empty,
            Info.UnsafeShutdownCount_2_old.HasValue ? Info.UnsafeShutdownCount_2_old.Value.ToString("x") : string.Empty,
            Info.pid_2,
            Info.totalsector_2.ToString("x"),
            Info.sectorsize_2.ToString("x"),
            Info.vid_2,
            Info.DiskModelName_2
        }) + CSVdelimiter;
    }

    /// <summary>
    /// 指定したCSV形式のデータを格納する。
    /// </summary>
    /// <param name="CsvData"></param>
    /// <returns></returns>
    public bool SetData(String CsvData)
    {
      // Fields are taken by position alone, so this order must match GetData exactly: items 0 to
      // 12 are application values and 13 to 25 are drive 1. A row with fewer items throws
      // IndexOutOfRangeException partway through, and the fields assigned before that point stay
      // overwritten; items past the 39th are ignored.
      String[] item = CSVUtil.CSVRowToStrings(CsvData);
      Int32 index = 0;

      Data.Name = item[index++];
      Data.Comment = item[index++];
      Data.FreeColumn0 = item[index++];
      Data.FreeColumn1 = item[index++];
      Data.FreeColumn2 = item[index++];
      Data.Series = item[index++];
      Data.ModelName = item[index++];
      Data.LastUpdated = item[index++];
      // The hex parse mirrors ToString("x") in GetData, so a value written as "1f" reads back as
      // 31; an empty or non-hex field throws FormatException.
      Data.LastUpdatedDetail = Int64.Parse(item[index++], System.Globalization.NumberStyles.HexNumber);
      Data.RegisteredDate = item[index++];
      Data.RegisteredDateDetail = Int64.Parse(item[index++], System.Globalization.NumberStyles.HexNumber);
      Data.LifetimeStatus = item[index++];
      Data.ApplicationDataRAID =  item[index++];
      Info.SerialNumberEx_1 = item[index++];
      Info.AssemblyDate_1 = item[index++];
      Info.ModelName_1 = item[index++];
      // The byte range applies here: "ff" gives 255, while a field such as "100" (256) throws
      // OverflowException.
      Info.AlternativeRate_1 = Byte.Parse(item[index++], System.Globalization.NumberStyles.HexNumber);
      // The nullable readings come back as null when the field is empty, as GetData writes for a
      // reading with no value; otherwise the row must hold hex digits in these fields.
      Info.GsenseErrorRate_1 = ParseNullableHex(item[index++]);
      Info.UnsafeShutdownCount_1 = ParseNullableHex(item[index++]);
      Info.GsenseErrorRate_1_old = ParseNullableHex(item[index++]);
      Info.UnsafeShutdownCount_1_old = ParseNullableHex(item[index++]);
      Info.pid_1 = item[index++];
      // The types match how GetData formats these fields. A sector size of 512 is stored as "200"
      // and parsed back to 512, and a negative Int32 such as -1, written as "ffffffff", also
      // parses back to -1.
      Info.totalsector_1 = UInt64.Parse(item[index++], System.Globalization.NumberStyles.HexNumber);
      Info.sectorsize_1 = Int32.Parse(item[index++], System.Globalization.NumberStyles.HexNumber);
      Info.vid_1 = item[index++];
      Info.DiskModelName_1 = item[index++];

      // Drive 2 starts at index 26 and uses the same 13-field layout as drive 1, ending at index
      // 38.
      Info.SerialNumberEx_2 = item[index++];
      Info.AssemblyDate_2 = item[index++];
      Info.ModelName_2 = item[index++];
      Info.AlternativeRate_2 = Byte.Parse(item[index++], System.Globalization.NumberStyles.HexNumber);
      Info.GsenseErrorRate_2 = ParseNullableHex(item[index++]);
      Info.UnsafeShutdownCount_2 = ParseNullableHex(item[index++]);

      Info.GsenseErrorRate_2_old = ParseNullableHex(item[index++]);
      Info.UnsafeShutdownCount_2_old = ParseNullableHex(item[index++]);

      Info.pid_2 = item[index++];
      Info.totalsector_2 = UInt64.Parse(item[index++], System.Globalization.NumberStyles.HexNumber);
      Info.sectorsize_2 = Int32.Parse(item[index++], System.Globalization.NumberStyles.HexNumber);
      Info.vid_2 = item[index++];
      Info.DiskModelName_2 = item[index++];
      // Returns true whenever it completes; bad input comes out as an exception, never as false.
      return true;
    }

    /// <summary>
    /// Turns one optional hex field into UInt64?. Null or empty text gives no value; any other text
    /// must be hex that fits UInt64, or Parse throws, e.g. "2a" gives 42.
    /// </summary>
    private static UInt64? ParseNullableHex(String value)
    {
      if (String.IsNullOrEmpty(value))
      {
        return null;
      }
      return UInt64.Parse(value, System.Globalization.NumberStyles.HexNumber);
    }
     /// <summary>
    /// 指定したCSV形式のデータを格納する。
    /// </summary>
    /// <param name="CsvData"></param>
    /// <returns></returns>
    public bool SetData_V3(String CsvData)
    {
        // Reads the older layout of 12 application values and 9 drive 1 values. Every field this
        // layout lacks is reset below, so values from an earlier load into the same object do not
        // survive.
        String[] item = CSVUtil.CSVRowToStrings(CsvData);
        Int32 index = 0;
        Data.Name = item[index++];
        Data.Comment = item[index++];
        Data.FreeColumn0 = item[index++];
        Data.FreeColumn1 = item[index++];
        Data.FreeColumn2 = item[index++];
        Data.Series = item[index++];
        Data.ModelName = item[index++];
        Data.LastUpdated = item[index++];
        Data.LastUpdatedDetail = Int64.Parse(item[index++], System.Globalization.NumberStyles.HexNumber);
        Data.RegisteredDate = item[index++];
        Data.RegisteredDateDetail = Int64.Parse(item[index++], System.Globalization.NumberStyles.HexNumber);
        Data.LifetimeStatus = item[index++];
        // The older row has no RAID field, so index is not advanced; the next item read, drive 1's
        // serial number, is at index 12.
        Data.ApplicationDataRAID = string.Empty;
        Info.SerialNumberEx_1 = item[index++];
        Info.AssemblyDate_1 = item[index++];
        Info.ModelName_1 = item[index++];
        Info.AlternativeRate_1 = Byte.Parse(item[index++], System.Globalization.NumberStyles.HexNumber);
        // These readings are set to zero, a present value, not left without one, so a later
        // GetData writes them as "0" instead of as empty fields.
        Info.GsenseErrorRate_1 = 0;
        Info.UnsafeShutdownCount_1 = 0;
        Info.GsenseErrorRate_1_old = 0;
        Info.UnsafeShutdownCount_1_old = 0;
        // In this layout pid_1 follows AlternativeRate_1 directly, at index 16, and
        // DiskModelName_1 is the last item read, at index 20.
        Info.pid_1 =  item [index++];

        Info.totalsector_1 = UInt64.Parse(item[index++], System.Globalization.NumberStyles.HexNumber);
        Info.sectorsize_1 = Int32.Parse(item[index++], System.Globalization.NumberStyles.HexNumber);

        Info.vid_1 = item[index++];
        Info.DiskModelName_1 = item[index++];

        // The older row carries no drive 2 fields, so every drive 2 value is cleared to an empty
        // string or zero.
        Info.SerialNumberEx_2 = string.Empty;
        Info.AssemblyDate_2 = string.Empty;
        Info.ModelName_2 = string.Empty;
        Info.AlternativeRate_2 = 0;
        Info.GsenseErrorRate_2 = 0;
        Info.UnsafeShutdownCount_2 = 0;

        Info.GsenseErrorRate_2_old =0;
        Info.UnsafeShutdownCount_2_old = 0;

        Info.pid_2 = string.Empty;
        Info.totalsector_2 = 0;
        Info.sectorsize_2 = 0;
        Info.vid_2 = string.Empty;
        Info.DiskModelName_2 = string.Empty;
      return true;
    }

    /// <summary>
    /// 読み書き可能な値を置き換える。
    /// 読み込み専用の値は残す。
    /// </summary>
    /// <param name="NewData"></param>
    public void Merge(DiskInformation NewData)
    {
      // Each part is merged in place into the objects this record already holds.
      // ApplicationData.Merge and ATAInformation.Merge decide which values are replaced, and a
      // null NewData throws here.
      Data.Merge(NewData.Data);
      Info.Merge(NewData.Info);
    }
  }

  /// <summary>
  /// ストレージ識別成功事例（※ 制限あり）
  /// </summary>
  internal class StorageIdentifyLimited
  {

    /// <summary>
    /// PSZ DVR ベンダーID
    /// </summary>
    public const String VendorID = "Sony";

    /// <summary>
    /// PSZ SDD 製品ID１
    /// </summary>
    public const String ProductID_1 = "PSZ-S";

    /// <summary>
    /// PSZ HDD 製品ID１
    /// </summary>
    public const String ProductID_2 = "PSZ-H";

    /// <summary>
    /// PSZ SDD 製品ID1 for BC
    /// </summary>
    public const String ProductID_3 = "PSZ-SB";

    /// <summary>
    /// PSZ HDD 製品ID1 for BC
    /// </summary>
    public const String ProductID_4 = "PSZ-HB";

    /// <summary>
    /// IsPSZ accepts these two IDs in the same way as the four above.
    /// </summary>
    public const String ProductID_5 = "PSZ-HC";
    public const String ProductID_6 = "PSZ-SC";

  }

  /// <summary>
  /// メディア（ストレージ）識別成功事例
  /// </summary>
  internal class MediaIdentifyLimited : StorageIdentifyLimited
  {
    /// <summary>
    /// This field is created once, when the class is first used, and every caller shares it;
    /// GetSeriesNameForPSZ gets its text through it.
    /// </summary>
    public static Sony.MemoryCardManagementUtility.Common.SatelliteLibrary SatelliteMessage =
          new Common.SatelliteLibrary(SatelliteResource.PSZSatelliteResource.ResourceManager);

    /// <summary>
    /// PSZ識別
    /// </summary>
    /// <param name="vendorID">ベンダーID</param>
    /// <param name="productID">プロダクトID</param>
    /// <returns>true:成功</returns>
    public static Boolean IsPSZ(String vendorID, String productID)
    {
      Boolean Ret = false;

      // String == compares by ordinal and is case-sensitive, so a null or differently cased vendor
      // ID gives false, and the product ID is checked only after the vendor matches.
      if (VendorID == vendorID)
      {
        // Any one of the six product ID constants inherited from StorageIdentifyLimited is enough.
        if ((ProductID_1 == productID) ||
             (ProductID_2 == productID) || 
             (ProductID_3 == productID)||
             (ProductID_4 == productID) ||
             (ProductID_5 == productID) ||
             (ProductID_6 == productID))
        {
          Ret = true;
        }
      }
      return Ret;
    }

    /// <summary>
    /// ディスク装置呼称の取得
    /// </summary>
    public static String GetSeriesNameForPSZ()
    {
      // The key is passed to SatelliteLibrary.GetMessage unchanged, and whatever it returns is the
      // series name.
      return SatelliteMessage.GetMessage("NormalMsg_01_0000_0053");
    }

  }

}
