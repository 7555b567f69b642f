using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Management;
using Sony.MemoryCardManagementUtility.Common;

namespace Sony.MemoryCardManagementUtility
{
    /// <summary>
    /// DriveCheckクラスのインタフェースとなるクラス.
    /// </summary>
    public abstract class AbstractDriveCheck
    {
        /// <summary>
        /// 処理を行う優先順位をいれとく変数.
        /// </summary>
        public enum Priority
        {
            /// <summary>
            /// 一番最初に通知する必要があるもの
            /// </summary>
            High = 75,
            /// <summary>
            /// 通常のハンドラなどはこれで
            /// </summary>
            Normal = 50,
            /// <summary>
            /// 割と適当
            /// </summary>
            Low = 25,
            /// <summary>
            /// SxS cards are told apart first; portable storage takes what is left.
            /// </summary>
            SXS_MEDIA = High,
            PSZ = Low,
        }

        /// <summary>
        /// チェッククラスの優先順位
        /// </summary>
        public Priority State;

        /// <summary>
        /// インスタンスを作成した順番に管理
        /// </summary>
        public static List<AbstractDriveCheck> InstanceList = new List<AbstractDriveCheck>();

        /// <summary>
        /// チェック用メソッド.
        /// </summary>
        /// <param name="Drive">ドライブ文字列</param>
        /// <param name="e">変更イベントの引数</param>
        public abstract void Check(string Drive, DriveCheckArgs e);

        /// <summary>
        /// ハンドラの再チェック用メソッド.
        /// </summary>
        public abstract void ReCheck();

        /// <summary>
        /// 物理メディア確認格納メソッド
        /// </summary>
        /// <param name="Drives">格納する物理メディアの名前</param>
        /// <param name="e">変更イベントの引数</param>
        public virtual void CheckPhysic(List<string> Drives, DriveCheckArgs e) { this.CheckPhysicNext(Drives, e); }

        /// <summary>
        /// 次に情報を回すメソッド
        /// </summary>
        /// <param name="Drive">ドライブ文字列</param>
        /// <param name="e">変更イベントの引数</param>
        public void CheckNext(string Drive, DriveCheckArgs e)
        {
            // Each check forwards to the next instance in creation order; the last instance ends
            // the chain.
            if (InstanceList.Count() - 1 != InstanceList.IndexOf(this))
            {
                // IndexOf gives -1 for an instance not in the list, so the call goes to the first
                // entry instead.
                InstanceList[InstanceList.IndexOf(this) + 1].Check(Drive, e);
            }
        }

        /// <summary>
        /// 格納している物理メディアの名前を次のチェッククラスに順繰りに渡すメソッド
        /// </summary>
        /// <param name="Drives">格納する物理メディアの名前</param>
        /// <param name="e">変更イベントの引数</param>
        public void CheckPhysicNext(List<string> Drives, DriveCheckArgs e)
        {
            // It follows the same chain rule as CheckNext; a CheckPhysic override that does not
            // call this stops the chain there.
            if (InstanceList.Count() - 1 != InstanceList.IndexOf(this))
            {
                InstanceList[InstanceList.IndexOf(this) + 1].CheckPhysic(Drives, e);
            }
        }
        /// <summary>
        /// ハンドラの再チェック用メソッド.
        /// </summary>
        public static void ReCheckAllMedia()
        {
            // Every instance is asked to re-check in list order, whatever its Priority.
            foreach (var Check in InstanceList)
            {
                Check.ReCheck();
            }
        }
    }
}
