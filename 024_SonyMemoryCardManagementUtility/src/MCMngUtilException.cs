/*
 * Exception type for the utility. Besides the standard constructors it offers ToReleaseString, a
 * summary built only from runtime type names with no message text.
 */
using System;

namespace Sony.MemoryCardManagementUtility
{
    /// <summary>
    /// メモリーカード管理ユーティリティ用Exceptionクラス
    /// </summary>
    public class MCMngUtilException : Exception
    {
        /// <summary>
        /// デフォルトコンストラクタ（インターフェース上必要）
        /// </summary>
        public MCMngUtilException()
            : base()
        {
        }

        /// <summary>
        /// メッセージを指定する
        /// </summary>
        /// <param name="message">発生原因を示すメッセージ</param>
        public MCMngUtilException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// メッセージおよび内部クラスを指定する
        /// </summary>
        /// <param name="message">発生原因を示すメッセージ</param>
        /// <param name="inner">内部クラス</param>
        public MCMngUtilException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// リリース時のメッセージを取得する
        /// 隠蔽したい時はオーバーライドしてください
        /// </summary>
        /// <returns>リリース時のメッセージ</returns>
        public virtual string ToReleaseString()
        {
            // GetType returns the runtime type, so a subclass reports its own name.
            if (this.InnerException == null) return this.GetType().Name;

            if (this.InnerException is MCMngUtilException)
            {
                MCMngUtilException ex = this.InnerException as MCMngUtilException;
                // Inner exceptions of this family are handled recursively, for example
                // "MCMngUtilException [MCMngUtilException [IOException]]".
                return string.Format("{0} [{1}]", this.GetType().Name, ex.ToReleaseString());
            }
            else
            {
                // The recursion ends at the first inner exception outside this family, which shows
                // only its type name, for example "MCMngUtilException [IOException]".
                return string.Format("{0} [{1}]", this.GetType().Name, this.InnerException.GetType().Name);
            }
        }
    }

}
