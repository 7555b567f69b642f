namespace Sony.MemoryCardManagementUtility.SxS.DataManagement
{
    /// <summary>
    /// One column of an export report: which card field it carries and the heading shown for it.
    /// </summary>
    public class ExportDataColumn
    {
        public enum ColumnTypes
        {
            //
            // 概要:
            //     メディア名
            MediaName,
            //
            // 概要:
            //     モデル名
            ModelName,
            //
            // 概要:
            //     シリーズ
            Series,
            //
            // 概要:
            //     総容量
            Capacity,
            //
            // 概要:
            //     書きかえ可能回数寿命
            RewritingLife,
            //
            // 概要:
            //     最終更新日時
            LastUpdate,
            //
            // 概要:
            //     最終バックアップ日時
            LastBackUp,
            //
            // 概要:
            //     最終バックアップパス
            BackUpPath,
            //
            // 概要:
            //     フリーカラム
            FreeColumns,
            //
            // 概要:
            //     備考
            Comment,
            // Names the callers use for the same columns: free columns titled from the common
            // field, and the comment that always ends the row.
            LastBackuped = LastBackUp,
            OnlyName = FreeColumns,
            BoundToEND = Comment
        }

        public ColumnTypes ColumnType { get; set; }
        public string ColumnName { get; set; }

        /// <summary>
        /// The title is stored as given; nothing here checks it against the column type.
        /// </summary>
        public ExportDataColumn(ColumnTypes type, string title)
        {
            ColumnType = type;
            ColumnName = title;
        }


    }



}
