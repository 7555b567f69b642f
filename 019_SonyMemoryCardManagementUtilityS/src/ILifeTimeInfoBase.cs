using System;
using System.Data;

namespace Sony.MemoryCardManagementUtility.SxS.DataManagement
{
    /// <summary>
    /// Lifetime格納先定義
    /// </summary>
    public interface ILifeTimeInfoBase
    {
        /// <summary>
        /// 外部ファイルデータをテーブルに変換
        /// </summary>
        /// <param name="Data">ファイルデータ</param>
        /// <param name="Ver">ファイルバージョン</param>
        /// <returns>true:OK/false:NG</returns>
        bool SetData(Byte[] Data, int Ver = 0);

        /// <summary>
        /// テーブルを返す
        /// </summary>
        /// <param name="Table"></param>
        /// <returns></returns>
        bool GetDataTable(ref DataTable Table);
    }
}
