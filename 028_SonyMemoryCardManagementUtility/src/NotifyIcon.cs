/*
 * Manages one tray icon shared by all instances through static fields, with an exit menu and a
 * double-click that restores or hides the main window. Show builds the icon on the first call: it
 * reads the exit caption from the satellite resources, loads the embedded icon, attaches the
 * double-click handler and the menu, then makes the icon visible. The static add and remove
 * helpers detach the tray's menu and double-click while other code runs closing logic, and
 * NotifyIconLockObject does this for the span of a using block. Dispose hides and releases the
 * icon and clears the field, so a later Show builds a new one.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using System.Reflection;
using System.Resources;
using Sony.MemoryCardManagementUtility.Common;

namespace Sony.MemoryCardManagementUtility
{
    /// <summary>
    /// タスクトレイでモニタするプロセスを表すクラス。
    /// </summary>
    public class NotifyIcon
    {
        /// <summary>
        /// Static, so every instance and the static helpers act on the same tray icon and menu.
        /// </summary>
        private static System.Windows.Forms.NotifyIcon notifyIcon;
        private static ContextMenu exitMenuItem;

        private string MENUITEM_EXIT;

        #region プロパティ

        /// <summary>
        /// Returns the shared icon, which is null before the first Show and after Dispose.
        /// </summary>
        public System.Windows.Forms.NotifyIcon Instance
        {
            get
            {
                return notifyIcon;
            }
            private set { }
        }

        #endregion プロパティ



        public void ChangeVisible()
        {
            if (notifyIcon != null) notifyIcon.Visible = true;
        }

        public void ChangeInvisible()
        {
            if (notifyIcon != null) notifyIcon.Visible = false;
        }

        private void GetSatteliteMessage()
        {
            SatelliteLibrary sl = new SatelliteLibrary(SatelliteResource.SxSMmSatelliteResource.ResourceManager, null);
            MENUITEM_EXIT = sl.GetMessage("NormalMsg_00_0000_0005");
        }

        /// <summary>
        /// タスクトレイアイコンを表示する。
        /// </summary>
        public void Show()
        {
            // Only the first call builds the icon; later calls do nothing, even when
            // ChangeInvisible has hidden it.
            if (notifyIcon == null)
            {
                InitializeNotifyIcon();
            }
        }

        /// <summary>
        /// タスクトレイアイコンのイベント、アイコンから参照ファイルなどを登録
        /// </summary>
        private void InitializeNotifyIcon()
        {
            // Assigned first because the helpers called below check this static field for null.
            notifyIcon = new System.Windows.Forms.NotifyIcon();

            //メッセージの取得
            GetSatteliteMessage();

            // If the icon resource cannot be loaded, the error is logged and setup goes on, so the
            // menu and double-click still work on an icon without an image.
            try
            {

                //アイコン読み込み
                Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                notifyIcon.Icon =
                    new System.Drawing.Icon(assembly.GetManifestResourceStream("Sony.MemoryCardManagementUtility.Resources.Icon.NotifyIconMemoryMediaUtility.ico"));
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine("[ShowNotifyIcon] Fail to show NotifyIcon", e.GetType().ToString());
            }

            //activate event
            AddDoubleClick();


            MenuItem menuItemExit = new MenuItem();
            menuItemExit.Text = MENUITEM_EXIT;
            menuItemExit.Click += new EventHandler(MenuItemExit_Click);

            exitMenuItem =
                new ContextMenu(new MenuItem[] { menuItemExit });

            AddContextMenu();

            //アイコン表示
            notifyIcon.Visible = true;
            
        }


        #region イベント制御

        /// <summary>
        /// イベントの追加
        /// </summary>
        internal static void AddContextMenu()
        {
            // Does nothing before Show or after Dispose.
            if(notifyIcon != null)
            notifyIcon.ContextMenu = exitMenuItem;
        }

        /// <summary>
        /// イベントの除外
        /// </summary>
        internal static void RemoveContextMenu()
        {
            if(notifyIcon!=null)
            notifyIcon.ContextMenu = null;
        }

        /// <summary>
        /// WindowのNotifyIcon方式への切り替えイベントの追加
        /// </summary>
        internal static void AddDoubleClick()
        {
            //アイコンをダブルクリックした時、アプリウィンドウを戻す
            if (notifyIcon != null)
            {
                //必ず除外してから追加していれておく
                notifyIcon.DoubleClick -= new EventHandler(notifyIcon_DoubleClick);
                // Delegates for the same static method compare equal, so removing first keeps one
                // subscription; two calls in a row still run the handler once per double-click.
                notifyIcon.DoubleClick += new EventHandler(notifyIcon_DoubleClick);
            }

        }
        /// <summary>
        /// WindowのNotifyIcon方式への切り替えイベントの除外
        /// </summary>
        internal static void RemoveDoubleClick()
        {
            if(notifyIcon != null)
            notifyIcon.DoubleClick -= new EventHandler(notifyIcon_DoubleClick);
        }



        /// <summary>
        /// イベントを一括で除外する
        /// 常駐中にNotifyIcon系操作を行う際に使用
        /// </summary>
        public static void RemoveAllEvent()
        {
            if (notifyIcon != null)
            {
                RemoveContextMenu();
                RemoveDoubleClick();
            }
        }


        #endregion イベント制御

        #region イベント

        /// <summary>
        /// アイコンのダブルクリック時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void notifyIcon_DoubleClick(object sender, EventArgs e)
        {

            // If the main window is minimized or is not a MainWindow, no closing logic runs, ce
            // stays uncancelled and the visibility toggle always happens.
            System.ComponentModel.CancelEventArgs ce = new CancelEventArgs();
            ce.Cancel = false;

            MainWindow win = (System.Windows.Application.Current.MainWindow as MainWindow);

            if (win != null && win.WindowState != System.Windows.WindowState.Minimized)
            {
                //クローズイベントを除外
                win.RemoveWindowClosingEvent();
                // Tray events are detached while the closing logic runs and attached again when
                // the lock object is disposed.
                using (new NotifyIconLockObject())
                {
                    //クローズイベント発行
                    win.RaiseOnWindowClosingEvent(new Object(), ce);
                }
            }

            //canceのみ見ているのは最小化以外の場合どのみちShowしてるため
            if (!ce.Cancel)
            {
                //最小化として表示が切り替わる
                WindowController.ChangeWindowVisible();
            }

            //消してたイベントを戻す
            if (win != null)
                win.AddWindowClosingEvent();
        }

        /// <summary>
        /// ContextMenuのExitボタンのイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItemExit_Click(object sender, EventArgs e)
        {

            //イベントを全て除外
            RemoveAllEvent();


            //終了イベント発行
            MainWindow win = (System.Windows.Application.Current.MainWindow as MainWindow);
            // After the RemoveAllEvent call above, a missing or non-MainWindow main window leaves
            // the tray with no menu and no double-click.
            if (win != null)
            {

                //クローズイベントを除外
                win.RemoveWindowClosingEvent();

                CancelEventArgs ce = new CancelEventArgs();
                // Shutdown happens only if the closing logic did not cancel; otherwise the tray
                // events and the closing event are attached again.
                win.RaiseOnWindowClosingEvent(this, ce);

                if (!ce.Cancel)
                {
                    (System.Windows.Application.Current as App).Shutdown();
                }
                else
                {
                    AddContextMenu();
                    AddDoubleClick();
                    win.AddWindowClosingEvent();
                }

            }
        }

        #endregion イベント
        #region リソース解放

        /// <summary>
        /// リソースを解放する
        /// </summary>
        public void Dispose()
        {
            // Safe to call repeatedly only in the sense that the null check skips an already
            // released icon.
            Finalyze();
        }

        /// <summary>
        /// リソースを解放する
        /// </summary>
        private void Finalyze()
        {
            // TrayIconのリソースを解放する
            if (notifyIcon != null)
            {
                // TrayIconを非表示にする
                notifyIcon.Visible = false;
                // Hidden before disposal so the icon leaves the tray at once, then the field is
                // cleared so Show can build a new one.
                notifyIcon.Dispose();
                notifyIcon = null;
            }
        }

        #endregion リソース解放
    }

    /// <summary>
    /// クローズ時以外にNIを所有解除したい場合に使用
    /// </summary>
    public class NotifyIconLockObject : IDisposable
    {
        /// <summary>
        /// Detaches the tray menu and double-click on construction and attaches both on Dispose,
        /// whatever their state was before; intended for a using block.
        /// </summary>
        public NotifyIconLockObject()
        {
            NotifyIcon.RemoveAllEvent();
        }
        public void Dispose()
        {

            NotifyIcon.AddContextMenu();
            NotifyIcon.AddDoubleClick();
        }
    }
}
