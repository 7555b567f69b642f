/*
 * Pairs one kind of export column with the title to show for it. Every member except Empty carries
 * a Display attribute with a Name string. The constructor takes the title separately, so the
 * stored title need not match that attribute.
 */
using System.ComponentModel.DataAnnotations;

namespace Sony.MemoryCardManagementUtility.PSZ.DataManagement
{
  /// <summary>
  /// エクスポートデータ　カラム定義
  /// </summary>
  public class ExportDataColumn
  {

    /// <summary>
    /// カラムの種類
    /// </summary>
    public enum ColumnTypes
    {
      [Display(Name = "ExportMediaListMediaNameOldver4_0")]
      MediaName,

    [Display(Name = "ExportMediaListSeriesV4_0_2")]
      Series,

    [Display(Name = "ExportMediaListModelName")]
      ModelName,

      [Display(Name = "ExportMediaListRaidModeV4_0_2")]
      RaidMode,

      [Display(Name = "ExportMediaListStatus")]
      DiskState,

      [Display(Name = "ExportMediaListLastDate")]
      LastUpdate,

      [Display(Name = "ExportMediaListFree")]
      FreeColumns,

      [Display(Name = "ExportMediaListComment")]
      Comment,

      /// <summary>
      /// A blank column.
      /// </summary>
      Empty
    };

    /// <summary>
    /// カラムの内容
    /// </summary>
    public ColumnTypes ColumnType { get; set; }

    /// <summary>
    /// カラムのタイトル
    /// </summary>
    public string ColumnName { get; set; }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="type">カラムの種類</param>
    /// <param name="title">カラムのタイトル</param>
    public ExportDataColumn(ColumnTypes type, string title)
    {
      // Both values are stored as given, with no check, so a null or empty title is kept as is.
      ColumnType = type;
      ColumnName = title;
    }
  }
}
