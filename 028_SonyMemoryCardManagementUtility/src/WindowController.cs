using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Sony.MemoryCardManagementUtility.Common;

namespace Sony.MemoryCardManagementUtility
{
    /// <summary>
    /// Shows and hides the main window for the tray icon, the resident close and a second start.
    /// </summary>
    public static class WindowController
    {
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_TOOLWINDOW = 0x00000080;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        private static MainWindow mainWindow;

        /// <summary>
        /// The placement saved at the last close is restored the first time the window shows.
        /// </summary>
        private static bool isPlacementLoaded;

        public static void Initialize(MainWindow window)
        {
            mainWindow = window;
        }

        /// <summary>
        /// A shown window is hidden; a hidden or minimized one is shown and activated. Calls from
        /// other threads (the IPC call of a second start) run on the window's thread.
        /// </summary>
        public static void ChangeWindowVisible()
        {
            if (!mainWindow.Dispatcher.CheckAccess())
            {
                mainWindow.Dispatcher.Invoke(new Action(ChangeWindowVisible));
                return;
            }

            if (mainWindow.IsVisible && mainWindow.WindowState != WindowState.Minimized)
            {
                mainWindow.Hide();
                return;
            }

            mainWindow.Show();
            if (!isPlacementLoaded)
            {
                isPlacementLoaded = true;
                WINDOWPLACEMENT? placement = WindowSettingLib.LoadWindowPlacement();
                if (placement.HasValue)
                {
                    WindowSettingLib.SetWindowPlacement(mainWindow, placement.Value);
                }
            }
            if (mainWindow.WindowState == WindowState.Minimized)
            {
                mainWindow.WindowState = WindowState.Normal;
            }
            mainWindow.Activate();
        }

        /// <summary>
        /// A maximized window stops at the work area, above the task bar.
        /// </summary>
        public static void SetWindowMaxHeight()
        {
            mainWindow.MaxHeight = SystemParameters.WorkArea.Height;
        }

        /// <summary>
        /// Resident start: the window leaves the task switcher and stays hidden until the tray
        /// icon shows it.
        /// </summary>
        public static void HideTaskSwitcher()
        {
            IntPtr handle = new WindowInteropHelper(mainWindow).Handle;
            SetWindowLong(handle, GWL_EXSTYLE, GetWindowLong(handle, GWL_EXSTYLE) | WS_EX_TOOLWINDOW);
            mainWindow.Hide();
        }
    }
}
