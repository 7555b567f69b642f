/*
 * Saves and restores a WPF window's Win32 placement through the XML settings root. The first two
 * public methods read or apply the placement using the window's native handle. SaveWindowPlacement
 * writes each WINDOWPLACEMENT field as its own int key under one subpath. LoadWindowPlacement
 * reads all of them back and builds a struct only when every key is present. The three structs
 * repeat the Win32 field order so they can be passed by ref to user32.
 */
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Windows;

namespace Sony.MemoryCardManagementUtility.Common
{
    
    /// <summary>
    /// The fields are laid out in order as four ints, matching the Win32 RECT passed inside
    /// WINDOWPLACEMENT.
    /// </summary>
    [System.Serializable()]
    public struct RECT
    {
        public int Left;       // x position of upper-left corner
        public int Top;        // y position of upper-left corner
        public int Right;      // x position of lower-right corner
        public int Bottom;     // y position of lower-right corner
        public RECT(int left, int top, int right, int bottom)
        {
            this.Left   = left;
            this.Top    = top;
            this.Right  = right;
            this.Bottom = bottom;
        }
    }

    [System.Serializable()]
    public struct POINT
    {
        public int X;
        public int Y;
        public POINT(int x, int y)
        {
            this.X = x;
            this.Y = y;
        }
    }

    [System.Serializable()]
    public struct WINDOWPLACEMENT
    {
        /// <summary>
        /// Win32 reads this as the size of the structure in bytes. It is stored and restored like
        /// any other field.
        /// </summary>
        public int length;
        public int flags;
        public int showCmd;
        public POINT minPosition;
        public POINT maxPosition;
        public RECT normalPosition;
    }

    public class WindowSettingLib
    {
        [DllImport("user32.dll")]
        private static extern bool SetWindowPlacement(
                        System.IntPtr hWnd,
                        [In] ref WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll")]
        private static extern bool GetWindowPlacement(
                        System.IntPtr hWnd,
                        out WINDOWPLACEMENT lpwndpl);

        /// <summary>
        /// The keys are built once, from the XML root as it stands when this class's static fields
        /// are initialized. That happens no later than the first read of any of them.
        /// </summary>
        private class DisplayRegistrykey
        {
            public DisplayRegistrykey()
            { }
            static SettingPath root = SettingManager.XMLFileLocalMachineRootPath.SubPath("Dispalay");
            public static SettingKey<int> Length = root.SubKey<int>("length");
            public static SettingKey<int> Flags = root.SubKey<int>("flags");
            public static SettingKey<int> ShowCmd = root.SubKey<int>("showCmd");
            /// <summary>
            /// With two names, the first is a subpath under the display root and the second is the
            /// value inside it.
            /// </summary>
            public static SettingKey<int> MinPosition_X = root.SubKey<int>("minPosition", "x");
            public static SettingKey<int> MinPosition_Y = root.SubKey<int>("minPosition", "y");
            public static SettingKey<int> MaxPosition_X = root.SubKey<int>("maxPosition", "x");
            public static SettingKey<int> MaxPosition_Y = root.SubKey<int>("maxPosition", "y");
            public static SettingKey<int> NormalPositionL = root.SubKey<int>("normalPosition", "Left");
            public static SettingKey<int> NormalPositionT = root.SubKey<int>("normalPosition", "Top");
            public static SettingKey<int> NormalPositionR = root.SubKey<int>("normalPosition", "Right");
            public static SettingKey<int> NormalPositionB = root.SubKey<int>("normalPosition", "Bottom");
         }

        /// <summary>
        /// These are the Win32 showCmd values for a normal window and for a minimized one.
        /// </summary>
        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINIMIZED = 2;

        /// <summary>
        /// The user32 return value is ignored and any exception is swallowed, so a failed restore
        /// leaves the window where it is. WindowInteropHelper.Handle is zero until the window's
        /// native handle exists.
        /// </summary>
        public static void SetWindowPlacement(Window window, WINDOWPLACEMENT palacement)
        {
            try
            {
                SetWindowPlacement(new WindowInteropHelper(window).Handle, ref palacement);
            }
            catch { }

        }

        /// <summary>
        /// Nothing is caught and the user32 return value is ignored, so if the call fails the
        /// caller gets the struct as the call left it.
        /// </summary>
        public static WINDOWPLACEMENT GetWindowPlacement(Window window)
        {
            System.IntPtr hwnd = new WindowInteropHelper(window).Handle;
            WINDOWPLACEMENT wp = new WINDOWPLACEMENT();
            GetWindowPlacement(hwnd, out wp);
            return wp;
        }

        /// <summary>
        /// Each value is a separate locked write. An exception stops the remaining writes, but the
        /// earlier ones stay stored, and LoadWindowPlacement then sees missing keys.
        /// </summary>
        public static void SaveWindowPlacement(WINDOWPLACEMENT palacement)
        {
            try
            {
                SettingManager.SetValue(DisplayRegistrykey.Length, palacement.length);
                SettingManager.SetValue(DisplayRegistrykey.Flags, palacement.flags);
                SettingManager.SetValue(DisplayRegistrykey.ShowCmd, palacement.showCmd);
                SettingManager.SetValue(DisplayRegistrykey.MinPosition_X, palacement.minPosition.X);
                SettingManager.SetValue(DisplayRegistrykey.MinPosition_Y, palacement.minPosition.Y);
                SettingManager.SetValue(DisplayRegistrykey.MaxPosition_X, palacement.maxPosition.X);
                SettingManager.SetValue(DisplayRegistrykey.MaxPosition_Y, palacement.maxPosition.Y);
                SettingManager.SetValue(DisplayRegistrykey.NormalPositionL, palacement.normalPosition.Left);
                SettingManager.SetValue(DisplayRegistrykey.NormalPositionT, palacement.normalPosition.Top);
                SettingManager.SetValue(DisplayRegistrykey.NormalPositionR, palacement.normalPosition.Right);
                SettingManager.SetValue(DisplayRegistrykey.NormalPositionB, palacement.normalPosition.Bottom);
            }
            catch { }

        }
        /// <summary>
        /// Returns null if any stored value is missing or any read throws, so the caller can keep
        /// the window's default placement.
        /// </summary>
        public static WINDOWPLACEMENT? LoadWindowPlacement()
        {
            WINDOWPLACEMENT? palacement = null;
            try
            {
                int? length = SettingManager.GetValue(DisplayRegistrykey.Length);
                int? flags = SettingManager.GetValue(DisplayRegistrykey.Flags);
                int? showCmd = SettingManager.GetValue(DisplayRegistrykey.ShowCmd);
                int? minPosition_X = SettingManager.GetValue(DisplayRegistrykey.MinPosition_X);
                int? minPosition_Y = SettingManager.GetValue(DisplayRegistrykey.MinPosition_Y);
                int? maxPosition_X = SettingManager.GetValue(DisplayRegistrykey.MaxPosition_X);
                int? maxPosition_Y = SettingManager.GetValue(DisplayRegistrykey.MaxPosition_Y);
                int? normalPositionL = SettingManager.GetValue(DisplayRegistrykey.NormalPositionL);
                int? normalPositionT = SettingManager.GetValue(DisplayRegistrykey.NormalPositionT);
                int? normalPositionR = SettingManager.GetValue(DisplayRegistrykey.NormalPositionR);
                int? normalPositionB = SettingManager.GetValue(DisplayRegistrykey.NormalPositionB);

                // All eleven values are required. A partly saved placement is never applied.
                if (length is not null &&
                    flags is not null &&
                    showCmd is not null &&
                    minPosition_X is not null &&
                    minPosition_Y is not null &&
                    maxPosition_X is not null &&
                    maxPosition_Y is not null &&
                    normalPositionL is not null &&
                    normalPositionT is not null &&
                    normalPositionR is not null &&
                    normalPositionB is not null) {
                    WINDOWPLACEMENT o = new WINDOWPLACEMENT();
                    o.length = length.Value;
                    o.flags = flags.Value;
                    o.showCmd = showCmd.Value;
                    o.minPosition.X = minPosition_X.Value;
                    o.minPosition.Y = minPosition_Y.Value;
                    o.maxPosition.X = maxPosition_X.Value;
                    o.maxPosition.Y = maxPosition_Y.Value;
                    o.normalPosition.Left = normalPositionL.Value;
                    o.normalPosition.Top = normalPositionT.Value;
                    o.normalPosition.Right = normalPositionR.Value;
                    o.normalPosition.Bottom = normalPositionB.Value;
                    palacement = o;
                }
            }
            catch { palacement = null; }
            return palacement;
        }
    }
}
