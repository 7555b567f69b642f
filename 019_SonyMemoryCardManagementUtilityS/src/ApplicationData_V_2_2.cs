/*
 * Holds the application-side record for one card in the 2.2 layout. Every string setter throws
 * FormatException when a value is longer than its Max constant. Because each setter reads
 * value.Length, assigning null throws NullReferenceException, so a field can only be null by never
 * being set. Merge folds a newer record into this one field by field through the same setters, and
 * treats null strings and zero Detail values as "not supplied". The three free-text columns live
 * in a sixteen-slot array reached through SetFreeColumn and GetFreeColumn, which the FreeColumn0–2
 * properties wrap.
 */
using System;

namespace Sony.MemoryCardManagementUtility.SxS.DataManagement
{
    /// <summary>
    /// Version 2.2 Product
    /// アプリケーション側で利用するカードの情報
    /// </summary>
    public class ApplicationData_V_2_2
    {
        /// <summary>
        /// CSVファイルに出力する時の区切り文字サイズ
        /// </summary>
        public const int CSVSeparateWidth = 3;
        /// <summary>
        /// アプリケーションデータ用 カード名前の長さ
        /// </summary>
        public const int ApplicationDataNameMax = 32;
        /// <summary>
        /// アプリケーションデータ用 コメントの長さ
        /// </summary>
        public const int ApplicationDataCommentMax = 256;
        /// <summary>
        /// アプリケーションデータ用 シリーズの長さ
        /// </summary>
        public const int ApplicationDataSeriesMax = 8;
        /// <summary>
        /// アプリケーションデータ用 カードモデル情報の長さ
        /// </summary>
        public const int ApplicationDataModelNameMax = 12;
        /// <summary>
        /// アプリケーションデータ用 カードライフタイム存在を表示する文字列長さ
        /// </summary>
        public const int ApplicationDataLifetimeStatusMax = 4;
        /// <summary>
        /// アプリケーションデータ用 最新更新日の長さ
        /// </summary>
        public const int ApplicationDataLastUpdatedMax = 20;
        /// <summary>
        /// アプリケーションデータ用 最新更新日(精密)の長さ
        /// </summary>
        public const int LastUpdatedDetailMax = 16;
        /// <summary>
        /// アプリケーションデータ用 フォーマット日の長さ
        /// </summary>
        public const int ApplicationDataRegisteredDateMax = 20;
        /// <summary>
        /// アプリケーションデータ用 フォーマット日(精密)の長さ
        /// </summary>
        public const int RegisteredDateDetailMax = 16;
        /// <summary>
        /// アプリケーションデータ用 カード容量の長さ
        /// </summary>
        public const int ApplicationDataCapacityMax = 16;
        /// <summary>
        /// アプリケーションデータ用 バックアップ日の長さ
        /// </summary>
        public const int ApplicationDataLastBackupedMax = 20;
        /// <summary>
        /// アプリケーションデータ用 最新バックアップ日(精密)の長さ
        /// </summary>
        public const int LastBackupedDetailMax = 16;
        /// <summary>
        /// アプリケーションデータ用 フリーの文字列長さ
        /// </summary>
        public const int ApplicationDataFreeColumnMax = 32;

        /// <summary>
        /// カードファイル一行の大きさ
        /// </summary>
        public const int LineSize = 961;

        /// <summary>
        /// 新しい情報でマージ
        /// </summary>
        /// <param name="NewData"></param>
        public void Merge(ApplicationData_V_2_2 NewData)
        {
            // A string is taken only when NewData's value is non-null, so a partly filled NewData,
            // such as one whose Comment was never set, updates only the fields it carries. Each
            // value goes through this object's setter and is length-checked again. No setter can
            // throw here, because NewData's values already passed the same limits, so the merge
            // always completes in full.
            if (NewData.Name != null)
            {
                Name = NewData.Name;
            }
            if (NewData.Comment != null)
            {
                Comment = NewData.Comment;
            }
            if (NewData.Series != null)
            {
                Series = NewData.Series;
            }
            if (NewData.ModelName != null)
            {
                ModelName = NewData.ModelName;
            }
            if (NewData.LifetimeStatus != null)
            {
                LifetimeStatus = NewData.LifetimeStatus;
            }
            if (NewData.LastUpdated != null)
            {
                LastUpdated = NewData.LastUpdated;
            }
            // Detail values are longs with no null state, so zero stands for "not supplied". With
            // 0x1A on NewData and 0x10 here the result is 0x1A, but with 0 on NewData it stays
            // 0x10. A merge can therefore never reset a Detail value to 0.
            if (NewData.LastUpdatedDetail != 0)
            {
                LastUpdatedDetail = NewData.LastUpdatedDetail;
            }
            if (NewData.RegisteredDate != null)
            {
                RegisteredDate = NewData.RegisteredDate;
            }
            if (NewData.RegisteredDateDetail != 0)
            {
                RegisteredDateDetail = NewData.RegisteredDateDetail;
            }
            if (NewData.Capacity != null)
            {
                Capacity = NewData.Capacity;
            }
            if (NewData.LastBackuped != null)
            {
                LastBackuped = NewData.LastBackuped;
            }
            if (NewData.LastBackupedDetail != 0)
            {
                LastBackupedDetail = NewData.LastBackupedDetail;
            }
            // FreeColumn0–2 read through GetFreeColumn, which returns null for a slot never set,
            // so NewData's unset free columns are skipped like the other strings.
            if (NewData.FreeColumn0 != null)
            {
                FreeColumn0 = NewData.FreeColumn0;
            }
            if (NewData.FreeColumn1 != null)
            {
                FreeColumn1 = NewData.FreeColumn1;
            }
            if (NewData.FreeColumn2 != null)
            {
                FreeColumn2 = NewData.FreeColumn2;
            }
        }

        /// <summary>
        /// Name フィールド
        /// </summary>
        private string _Name;
        /// <summary>
        /// カード名前 32文字以下
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }
            // Length is counted in UTF-16 chars against ApplicationDataNameMax (32). A 32-char
            // name is stored; a 33-char one throws FormatException and the old value stays. The
            // other string setters below follow this pattern with their own Max constant.
            set
            {
                // String Length Limit
                if (value.Length > ApplicationDataNameMax)
                {
                    throw new FormatException();
                }
                _Name = value;
            }
        }
        /// <summary>
        /// Commnet フィールド
        /// </summary>
        private string _Comment;
        /// <summary>
        /// カードコメント 256文字以下
        /// </summary>
        public string Comment
        {
            get
            {
                return _Comment;
            }
            // Comment allows up to 256 chars (ApplicationDataCommentMax), the largest limit in
            // this record.
            set
            {
                // String Length Limit
                if (value.Length > ApplicationDataCommentMax)
                {
                    throw new FormatException();
                }
                _Comment = value;
            }
        }
        /// <summary>
        /// Series フィールド
        /// </summary>
        private string _Series;
        /// <summary>
        /// カードシリーズ名 8文字以下
        /// </summary>
        public string Series
        {
            get
            {
                return _Series;
            }
            set
            {
                // String Length Limit
                if (value.Length > ApplicationDataSeriesMax)
                {
                    throw new FormatException();
                }
                _Series = value;
            }
        }
        /// <summary>
        /// ModelName フィールド
        /// </summary>
        private string _ModelName;
        /// <summary>
        /// カードモデル型番 12文字以下
        /// </summary>
        public string ModelName
        {
            get
            {
                return _ModelName;
            }
            set
            {
                // String Length Limit
                if (value.Length > ApplicationDataModelNameMax)
                {
                    throw new FormatException();
                }
                _ModelName = value;
            }
        }

        /// <summary>
        /// LifetimeStatus フィールド
        /// </summary>
        private string _LifetimeStatus;
        /// <summary>
        /// カードライフタイム存在を表示する文字列 4文字以下
        /// </summary>
        public string LifetimeStatus
        {
            get
            {
                return _LifetimeStatus;
            }
            // LifetimeStatus is limited to 4 chars here, while the 4.2 record allows 7.
            set
            {
                // String Length Limit
                if (value.Length > ApplicationDataLifetimeStatusMax)
                {
                    throw new FormatException();
                }
                _LifetimeStatus = value;
            }
        }

        /// <summary>
        /// LastUpdated フィールド
        /// </summary>
        private string _LastUpdated;
        /// <summary>
        /// カード最新更新日 yyyy-MM-ddThh:mm:ss 20文字
        /// </summary>
        public string LastUpdated
        {
            get
            {
                return _LastUpdated;
            }
            // Only the length is checked against 20 (ApplicationDataLastUpdatedMax). The text is
            // not parsed as a date, so any string of 20 chars or fewer is accepted.
            set
            {
                // String Length Limit
                if (value.Length > ApplicationDataLastUpdatedMax)
                {
                    throw new FormatException();
                }
                _LastUpdated = value;
            }
        }
        /// <summary>
        /// カード最新更新日精密 xxxxxxxxxxxxxxxx 16文字
        /// </summary>
        public Int64 LastUpdatedDetail { get; set; }

        /// <summary>
        /// RegisteredDate フィールド
        /// </summary>
        private string _RegisteredDate;
        /// <summary>
        /// カード作成（初期化）日 yyyy-MM-ddThh:mm:ss 20文字
        /// </summary>
        public string RegisteredDate
        {
            get
            {
                return _RegisteredDate;
            }
            set
            {
                // String Length Limit
                if (value.Length > ApplicationDataRegisteredDateMax)
                {
                    throw new FormatException();
                }
                _RegisteredDate = value;
            }
        }
        /// <summary>
        /// カード作成精密 xxxxxxxxxxxxxxxx 16文字
        /// </summary>
        public Int64 RegisteredDateDetail { get; set; }

        /// <summary>
        /// LastBackuped フィールド
        /// </summary>
        private string _LastBackuped;
        /// <summary>
        /// カード最新バックアップ日 yyyy-MM-ddThh:mm:ss 20文字
        /// </summary>
        [Obsolete("use LastBackupedDetail")]
        public string LastBackuped
        {
            get
            {
                return _LastBackuped;
            }
            // LastBackuped is still stored and merged alongside LastBackupedDetail, under the same
            // 20-char length rule as the other date strings.
            set
            {
                // String Length Limit
                if (value.Length > ApplicationDataLastBackupedMax)
                {
                    throw new FormatException();
                }
                _LastBackuped = value;
            }
        }
        /// <summary>
        /// カード最新バックアップ日精密 xxxxxxxxxxxxxxxx 16文字 obsoleteは使用しないでください
        /// </summary>
        public Int64 LastBackupedDetail { get; set; }

        /// <summary>
        /// Capacity フィールド
        /// </summary>
        private string _Capacity;
        /// <summary>
        /// カード容量 16文字以下
        /// </summary>
        public string Capacity
        {
            get
            {
                return _Capacity;
            }
            set
            {
                // String Length Limit
                if (value.Length > ApplicationDataCapacityMax)
                {
                    throw new FormatException();
                }
                _Capacity = value;
            }
        }
        /// <summary>
        /// フリー文字列用フィールド
        /// </summary>
        private string[] _FreeColumns = new string[ApplicationDataFreeColumnMax/sizeof(char)];
        /// <summary>
        /// フリー文字列 32文字
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        public void SetFreeColumn(int index, string value)
        {
            // String Length Limit
            if (value.Length > ApplicationDataFreeColumnMax)
            {
                throw new FormatException();
            }
            // The array holds ApplicationDataFreeColumnMax / sizeof(char) = 32 / 2 = 16 slots, so
            // valid indexes are 0 to 15, and only 0, 1 and 2 have properties. A bad index is
            // reported as FormatException rather than IndexOutOfRangeException. The length check
            // runs first, so a null value throws NullReferenceException even when the index is
            // also out of range.
            if (index < 0 || index >= _FreeColumns.Length)
            {
                throw new FormatException();
            }
            _FreeColumns[index] = value;
        }
        /// <summary>
        /// フリー文字列 32文字
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string GetFreeColumn(int index)
        {
            // Returns the stored string as is, which is null for any slot not yet set. Indexes
            // outside 0–15 throw FormatException.
            if (index < 0 || index >= _FreeColumns.Length)
            {
                throw new FormatException();
            }
            return _FreeColumns[index];
        }
        /// <summary>
        /// フリー文字列プロパティ
        /// </summary>
        public string FreeColumn0
        {
            get
            {
                // FreeColumn0 is a fixed view of slot 0, as FreeColumn1 and FreeColumn2 are of
                // slots 1 and 2. They share the limit and exceptions of SetFreeColumn and
                // GetFreeColumn.
                return GetFreeColumn(0);
            }
            set
            {
                SetFreeColumn(0, value);
            }
        }
        /// <summary>
        /// フリー文字列プロパティ
        /// </summary>
        public string FreeColumn1
        {
            get
            {
                return GetFreeColumn(1);
            }
            set
            {
                SetFreeColumn(1, value);
            }
        }
        /// <summary>
        /// フリー文字列プロパティ
        /// </summary>
        public string FreeColumn2
        {
            get
            {
                return GetFreeColumn(2);
            }
            set
            {
                SetFreeColumn(2, value);
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ApplicationData_V_2_2()
        {
            // Only LastBackupedDetail is assigned, and to 0, which Merge reads as "not supplied".
            // Every string field and free-column slot starts as null, and the other Detail values
            // start at 0.
            LastBackupedDetail = 0;
        }
    }
}
