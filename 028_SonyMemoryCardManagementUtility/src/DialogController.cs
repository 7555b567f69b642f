/*
 * Shows event dialogs on the host window's thread and holds the lock and result slot that
 * EventMessgaQueue.HandleMediaEventMessage uses. Initialize must run before ShowDialog, or
 * hostWindow is null.
 */
using System;
using System.Windows;

namespace Sony.MemoryCardManagementUtility
{
    public static class DialogController
    {
        static MainWindow hostWindow;

        public static object DialogShowLock = new object();

        /// <summary>
        /// ShowDialog does not set this; HandleMediaEventMessage reads it after the dialog closes
        /// and keeps the event only when it is true.
        /// </summary>
        public static bool? Result { get; set; }

        public static void Initialize(MainWindow window)
        {
            hostWindow = window;
        }

        public static void ShowDialog(BaseMediaEventArgs e)
        {
            if (hostWindow.CheckAccess())
            {
                Window d = e.ShowDialog;

                //Windowのタスクバー表示が可能かどうか
                if (hostWindow.ShowInTaskbar == false)
                {
                    // When the host is hidden from the taskbar, the dialog centers on screen;
                    // otherwise it centers on the host, which is activated first.
                    d.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
                else
                {
                    d.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                    hostWindow.Activate();//これをやらないと表示がおかしくなる
                }

                try
                {
                    // Any exception from showing is discarded, and Result is left unchanged.
                    d.ShowDialog();
                }
                catch (System.Exception)
                {
                }
            }
            else
            {
                // From another thread the method re-enters itself on the host's dispatcher; Invoke
                // blocks until the modal dialog closes.
                hostWindow.Dispatcher.Invoke(new Action(() =>
                {
                    ShowDialog(e);
                }));
            }
        }
    }
}
