using System;

namespace Sony.MemoryCardManagementUtility.SxS.DataManagement
{
    /// <summary>
    /// MeidaInfo格納先定義
    /// </summary>
    public interface IMediaInfoBase
    {
        /// <summary>
        /// データを格納
        /// </summary>
        /// <param name="CsvData"></param>
        /// <returns></returns>
        bool SetData(String CsvData);
    }
}
