/*
 * Holds the application-side card record for the 4.2 layout, with the same fields, setters and
 * Merge rules as the 2.2 record. The only limit that differs is LifetimeStatus, which may hold 7
 * chars instead of 4; LineSize differs by the same 3 (964 against 961). A second constructor
 * builds a 4.2 record from a 2.2 one by copying each field through the 4.2 setters and replacing
 * LifetimeStatus with "-". String setters throw FormatException on over-long values and
 * NullReferenceException on null.
 */
using System;

namespace Sony.MemoryCardManagementUtility.SxS.DataManagement
{
    /// <summary>
    /// Version 4.2 Product
    /// アプリケーション側で利用するカードの情報
    /// </summary>
    public class ApplicationData_V_4_2
    {
        /// <summary>
        /// Only LastBackupedDetail is set, to 0. Strings and free-column slots start null and the
        /// other Detail values start at 0, all of which Merge treats as empty.
        /// </summary>
        public ApplicationData_V_4_2()
        {
            LastBackupedDetail = 0;
        }
        /// <summary>
        /// Copies every field of a 2.2 record through the 4.2 setters, so each value is
        /// length-checked again. Every 4.2 limit is equal to or larger than its 2.2 limit, so any
        /// value info accepted also passes here. Every string property of info, including
        /// FreeColumn0–2, must be non-null. A null one reaches value.Length in a setter and the
        /// constructor throws NullReferenceException, so an unfilled 2.2 record cannot be
        /// converted.
        /// </summary>
        public ApplicationData_V_4_2(ApplicationData_V_2_2 info)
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
            // The 2.2 status is discarded and "-" is stored instead; that is 1 char, within the
            // 7-char limit. Every converted record therefore starts with the same status text,
            // whatever info held.
            LifetimeStatus = "-";
            ModelName = info.ModelName;
            Name = info.Name;
            RegisteredDate = info.RegisteredDate;
            RegisteredDateDetail = info.RegisteredDateDetail;
            Series = info.Series;
        }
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
        public const int ApplicationDataLifetimeStatusMax = 7;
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
        public const int LineSize = 964;
        /// <summary>
        /// Name フィールド
        /// </summary>
        private string _Name;
        /// <summary>
        /// Comment フィールド
        /// </summary>
        private string _Comment;
        /// <summary>
        /// Series フィールド
        /// </summary>
        private string _Series;
        /// <summary>
        /// ModelName フィールド
        /// </summary>
        private string _ModelName;
        /// <summary>
        /// LifetimeStatus フィールド
        /// </summary>
        private string _LifetimeStatus;
        /// <summary>
        /// LastUpdated フィールド
        /// </summary>
        private string _LastUpdated;
        /// <summary>
        /// RegisteredDate フィールド
        /// </summary>
        private string _RegisteredDate;
        /// <summary>
        /// LastBackuped フィールド
        /// </summary>
        private string _LastBackuped;
        /// <summary>
        /// Capacity フィールド
        /// </summary>
        private string _Capacity;

        /// <summary>
        /// 新しい情報でマージ
        /// </summary>
        /// <param name="NewData"></param>
        public void Merge(ApplicationData_V_4_2 NewData)
        {
            // A string is taken only when NewData's value is non-null, and each value goes through
            // this object's setter. NewData is also a 4.2 record with the same limits, so its
            // values already passed these checks and the merge completes in full.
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
            // Detail values are longs, so 0 means "not supplied". NewData.LastUpdatedDetail = 0
            // leaves the current value, while 0x2F replaces it. RegisteredDateDetail and
            // LastBackupedDetail below work the same way, so none of them can be reset to 0 by a
            // merge.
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
            // FreeColumn0–2 read through GetFreeColumn and are null for slots NewData never set,
            // so those slots are skipped as well.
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
        /// カード名前 32文字以下
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }
            // A name of up to 32 chars (ApplicationDataNameMax) is stored; 33 or more throws
            // FormatException and leaves the old value in place. Length counts UTF-16 chars, not
            // bytes. The other string setters here follow this pattern with their own Max
            // constant.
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
        /// カードコメント 256文字以下
        /// </summary>
        public string Comment
        {
            get
            {
                return _Comment;
            }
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
        /// カードライフタイム存在を表示する文字列 7文字以下
        /// </summary>
        public string LifetimeStatus
        {
            get
            {
                return _LifetimeStatus;
            }
            // ApplicationDataLifetimeStatusMax is 7 here. The "-" from the conversion constructor
            // or any 7-char value is stored, while an 8-char value throws FormatException.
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
        /// カード最新更新日 yyyy-MM-ddThh:mm:ss 20文字
        /// </summary>
        public string LastUpdated
        {
            get
            {
                return _LastUpdated;
            }
            // Only the length is checked against 20 (ApplicationDataLastUpdatedMax), and the text
            // is not parsed as a date. RegisteredDate and LastBackuped follow the same 20-char
            // rule.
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
        public long LastUpdatedDetail { get; set; }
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
        public long RegisteredDateDetail { get; set; }
        /// <summary>
        /// カード最新バックアップ日 yyyy-MM-ddThh:mm:ss 20文字
        /// </summary>
        [System.Obsolete("use LastBackupedDetail")]
        public string LastBackuped
        {
            get
            {
                return _LastBackuped;
            }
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
        public long LastBackupedDetail { get; set; }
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
        /// 32 / sizeof(char) = 16 slots, the same count as the 2.2 record, since 32 equals
        /// ApplicationDataFreeColumnMax. Valid indexes are 0 to 15, and only 0–2 have properties.
        /// </summary>
        private string[] _FreeColumns = new string[32 / sizeof(char)];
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
            // This index check runs after the length check, so a null value throws
            // NullReferenceException even when the index is also bad. An index outside 0–15 throws
            // FormatException.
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
            // Returns null for a slot never set; out-of-range indexes throw FormatException.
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
                // FreeColumn0–2 are fixed views of slots 0, 1 and 2 and inherit the limit and
                // exceptions of SetFreeColumn and GetFreeColumn.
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
    }
}
