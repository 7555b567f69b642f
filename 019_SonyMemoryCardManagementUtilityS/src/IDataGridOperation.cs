using System;
using System.Collections.Generic;

namespace Sony.MemoryCardManagementUtility.SxS.DataManagement
{
	/// <summary>
	/// ファイルからデータを取得
	/// </summary>
	public interface IDataGridOperation
	{
		/// <summary>
		/// 新しいカードを追加
		/// </summary>
		/// <param name="mediaInfo"></param>
		void Add(MediaInfo mediaInfo);

		/// <summary>
		/// 最新情報で更新
		/// </summary>
		/// <param name="mediaInfo"></param>
		void Update(MediaInfo mediaInfo);

		/// <summary>
		/// バックアップオリジナル情報更新
		/// </summary>
		/// <param name="SerialNumber"></param>
		/// <param name="PathList"></param>
		void UpdateBackUpLocation(String SerialNumber, List<String> PathList);

		/// <summary>
		/// 対象情報削除
		/// </summary>
		/// <param name="SerialNumber"></param>
		void Delete(String SerialNumber);
	}


}
