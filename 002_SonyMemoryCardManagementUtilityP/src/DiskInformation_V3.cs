using System;

namespace Sony.MemoryCardManagementUtility.PSZ.DataManagement
{
  /// <summary>
  /// ディスク（ストレージ）に登録する情報。
  ///  一件のディスク情報を格納する。
  /// </summary>
  public class DiskInformation_V3
  {
    /// <summary>
    /// ディスクに登録する情報
    /// </summary>
    public ApplicationData_V3 Data;

    /// <summary>
    /// ディスク（ストレージ）から読み取った値
    /// </summary>
    public ATAInformation_V3 Info;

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
    /// </summary>
    public const int LineSize = 1014;

    /// <summary>
    /// フォーマットが変更したときにインクリメントする。
    /// 仕様上は０ｘＦＦまで可能である。
    /// </summary>
    public const int MediaInfoFileVersion = 1;

    /// <summary>
    /// The old layout's expected file size. It is kept next to the current layout's size so both
    /// can be told apart.
    /// </summary>
    public const int MediaInfoFileSize = 4375095;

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
    public DiskInformation_V3()
    {
      // Both parts are created up front, so Merge and field access on a new object never meet a
      // null part.
      Data = new ApplicationData_V3();
      Info = new ATAInformation_V3();
    }

    /// <summary>
    /// 読み書き可能な値を置き換える。
    /// 読み込み専用の値は残す。
    /// </summary>
    /// <param name="NewData"></param>
    public void Merge(DiskInformation_V3 NewData)
    {
      // Data is merged before Info. A null NewData throws before anything is changed.
      Data.Merge(NewData.Data);
      Info.Merge(NewData.Info);
    }
  }

}
