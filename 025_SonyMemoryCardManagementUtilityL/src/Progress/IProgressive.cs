using System;

namespace Sony.MemoryCardManagementUtility.Lib.Progress
{
	/// <summary>
	/// 文字列のメッセージでタスクの経過を通知するためのコールバック
	/// </summary>
	/// <param name="message">経過のメッセージ文字列</param>
	public delegate void OnProgressCallBack(string message);

	/// <summary>
	/// プログレス終了時に呼び出されるコールバックデリゲート
	/// </summary>
	/// <param name="message"></param>
	public delegate void OnFinishCallBack(string message);

	/// <summary>
	/// プログレス中に発生したエラーを受け取るためのコールバック
	/// </summary>
	/// <param name="message">エラーのメッセージ文字列</param>
	/// <param name="errorcode">エラーコード</param>
	public delegate void OnErrorCallBack(string message, string errorcode);

	/// <summary>
	/// プログレスクラスで「キャンセル」ができるインタフェース
	/// </summary>
	public interface ICancelable
    {
		/// <summary>
		/// 実行しているプログレスをキャンセルする（ワーカスレッドから呼ぶ事を基本とする）
		/// </summary>
		void Cancel();
    }

    /// <summary>
    /// ProgressBarForm用のキャンセル可能なプログレスのインタフェース
    /// </summary>
    public interface IProgressive : ICancelable
	{
		/// <summary>
		/// 実行するバックグラウンドタスクの総バイト数を返すメソッド
		/// </summary>
		/// <returns>総バイト数を返す</returns>
		long GetTotalTaskSize();
		/// <summary>
		/// バックグラウンドタスク実行メソッド
		/// </summary>
		void Run();

		/// <summary>
		/// 経過を通知するためのコールバック
		/// </summary>
		OnProgressCallBack OnProgress { get; set; }
		/// <summary>
		/// プログレス終了時に実行されるコールバック
		/// </summary>
		OnFinishCallBack OnFinish { get; set; }
		/// <summary>
		/// プログレス中に発生したエラーに受け取るためのコールバック
		/// </summary>
		OnErrorCallBack OnError { get; set; }
	}
}
