/*
 * Holds two small records that are stored as CSV rows. ArchiveInfo keeps a list of up to three
 * archive paths, and CommonField keeps three optional free-column names. Each class has a SetData
 * that parses or checks incoming data, and a getter that turns the stored values back into a
 * quoted CSV row through CSVUtil. ArchiveInfo copies lists on the way in and out, so callers never
 * share its internal list. CommonField routes every name through one indexed setter that enforces
 * the length limit, and its Merge copies in only the non-null names of another instance.
 */
using System.Collections.Generic;
using System.Linq;

namespace Sony.MemoryCardManagementUtility.SxS.DataManagement
{
    public class ArchiveInfo
    {
        // アーカイブパスリストに関連する定数
        public const int PathlengthMax = 255;                                   // アーカイブパスリストの一要素の最大長
        public const int PathListMax = 3;                                       // アーカイブパスリストのリスト要素数

        // ArchiveInfoData
        private const int CSVSeparateWidth = 3;                                 // CSVの項目区切り幅

        public const int LineSize = 1538;                                       // ArchiveInfo.dat 固定長列1行の長さ

        // SettingDataInfo_dat
        public const int NumberOfElement       = 3;                             // SettingData.dat 固定長列の数

        // FixedLentghFile
        public const int BomCode = 0x04;                                        // Byte Order Mark
        public const int CharCodeMax = 0x04;                                    // X.K文字コードランレングス
        public const int CR_LF = 2;                                             // (CR + LF)

        public const char CSVdelimiter = ',';                                   // CSVの項目区切り文字
      
        private List<string> ArchivePathList;                                   // アーカイブパスリスト

        public const int FileVersionCharCount = 32;                             // ファイルバージョンの規定文字数
        /// <summary>
        /// With 32 characters this is 128, which also serves as the minimum file size below.
        /// </summary>
        public const int FileVersionByteCount = FileVersionCharCount * 4;       // ファイルバージョンの規定文字数をX.Kでエンコードした場合の文字数
        public const int ArchiveInfoFileVersion = 2;                            // ArchiveInfoファイルバージョン
        public const int ArchiveInfoFileSize = 75694212;                        // ArchiveInfoファイルの想定サイズ
        public const int ArchiveInfoMinimumFileSize = FileVersionByteCount;     // ArchiveInfoファイルの最小サイズ

        /// <summary>
        /// Accepts the list only if it has at most PathListMax (3) entries and no entry is longer
        /// than PathlengthMax (255) characters. On rejection it returns false and leaves the stored
        /// list as it was. An empty list is accepted.
        /// </summary>
        public bool SetData(List<string> PathList)
        {
            bool Ret = true;

            if (PathList.Count <= PathListMax)
            {
                foreach (string path in PathList)
                {
                    if (path.Length > PathlengthMax)
                    {
                        Ret = false;
                        break;
                    }
                }

                if (Ret)
                {
                    // Copies the caller's list so that later changes to it do not reach the stored
                    // paths.
                    ArchivePathList = new List<string>(PathList);
                }
            }
            else
            {
                Ret = false;
            }

            return Ret;
        }

        /// <summary>
        /// Trims trailing whitespace and parses one CSV row into paths. A row with four fields
        /// returns false and keeps the old list, while an empty row gives an empty list.
        /// </summary>
        public bool SetData(string Path)
        {
            bool Ret = true;
            Path = Path.TrimEnd();

            var Datalist = CSVUtil.CSVRowToStrings(Path);

            if (Datalist.Count() <= PathListMax)
            {
                ArchivePathList = new List<string>(Datalist);
            }
            else
            {
                Ret = false;
            }

            return Ret;
        }

        public List<string> GetDataList()
        {
            // Returns a copy. The list starts out null, so a successful SetData has to come first.
            return new List<string>(ArchivePathList);
        }
        public string GetDataString()
        {
            string path = string.Empty;

            // Before any data is set, the result is an empty string rather than a row.
            if ( ArchivePathList != null)
            {
                path = CSVUtil.StringsToCSVRow(ArchivePathList);
            }

            return path;
        }
    }

    public class CommonField
    {
        // フリー項目：名称 最大長
        public const int FreeColumnNameMaxLength = 16;

        // カラム区切り文字数（CSVデリミタ数）
        public const int ColumnSeparatorLength = 3;

        // 行長
        public const int LineSize = 105;

        // フリー項目の個数
        public const int FreeColumnsMaxCount = 3;
        private string[] _FreeColumnNames = new string[FreeColumnsMaxCount];

        public CommonField()
        {
            FreeColumnName0 = null;
            FreeColumnName1 = null;
            FreeColumnName2 = null;
        }

        /// <summary>
        /// Null names are written as empty quoted fields, so the names A, null and B give
        /// "A","","B".
        /// </summary>
        public string GetData()
        {
            string CsvData = CSVUtil.StringsToCSVRow(
                FreeColumnName0 ?? string.Empty,                                // null値時は空文字
                FreeColumnName1 ?? string.Empty,
                FreeColumnName2 ?? string.Empty
            );

            return CsvData;
        }
        /// <summary>
        /// Expects a row with at least three fields and takes the first three in order; any further
        /// fields are ignored. Names read back from empty fields are empty strings, not null, and
        /// each name still passes the length check in SetFreeColumnName.
        /// </summary>
        public bool SetData(string CsvData)
        {
            bool Ret = true;
            var FreeName = CSVUtil.CSVRowToStrings(CsvData);

            int dataIndex = 0;

            FreeColumnName0 = FreeName[dataIndex++];
            FreeColumnName1 = FreeName[dataIndex++];
            FreeColumnName2 = FreeName[dataIndex++];

            return Ret;
        }

        // == メソッド == //
        // NewData：マージする値
        public bool Merge(CommonField NewData)
        {
            bool Ret = true;

            if (NewData.FreeColumnName0 != null)
            {
                FreeColumnName0 = NewData.FreeColumnName0;
            }
            if (NewData.FreeColumnName1 != null)
            {
                FreeColumnName1 = NewData.FreeColumnName1;
            }
            if (NewData.FreeColumnName2 != null)
            {
                FreeColumnName2 = NewData.FreeColumnName2;
            }

            return Ret;
        }

        public string GetFreeColumnName(int index)
        {
            return _FreeColumnNames[index];
        }

        /// <summary>
        /// Names longer than FreeColumnNameMaxLength (16) raise FormatException, while null is
        /// allowed. The index must be 0 to 2, within the array.
        /// </summary>
        public void SetFreeColumnName(int index,string value)
        {
            if(value != null && (value.Length > FreeColumnNameMaxLength))
            {
                throw new System.FormatException();
            }

            _FreeColumnNames[index] = value;
        }

        public string FreeColumnName0
        {
            get => GetFreeColumnName(0);
            set => SetFreeColumnName(0,value);
        }

        public string FreeColumnName1
        {
            get => GetFreeColumnName(1);
            set => SetFreeColumnName(1,value);
        }

        public string FreeColumnName2
        {
            get => GetFreeColumnName(2);
            set => SetFreeColumnName(2,value);
        }
    }
}
