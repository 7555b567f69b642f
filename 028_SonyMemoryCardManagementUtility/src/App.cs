using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using System.Windows;
using Sony.MemoryCardManagementUtility.Common;

namespace Sony.MemoryCardManagementUtility
{
    /// <summary>
    /// The program's start. Reads a DB backup/restore job when MenuItemController relaunched this
    /// process, hands a second start over to the running instance, and shows MainWindow.
    /// </summary>
    public class App : Application
    {
        public enum ProcessKind
        {
            Normal,
            DBBackup,
            DBRestore,
        }

        /// <summary>
        /// The job this process runs before the window loads, and its zip (backup) or extracted
        /// folder (restore).
        /// </summary>
        public ProcessKind Kind { get; set; } = ProcessKind.Normal;
        public string Path { get; set; }
        public bool? DbTransportResult { get; set; }

        /// <summary>
        /// Pipe over which the old process hands its job to the relaunched one.
        /// </summary>
        public string PipeName
        {
            get { return System.Windows.Forms.Application.ProductName + ".DBTransport"; }
        }

        /// <summary>
        /// Started with /Show: a resident instance shows its window.
        /// </summary>
        public static bool IsStartUp { get; private set; }

        /// <summary>
        /// Held for the process's life; a second start finds it taken.
        /// </summary>
        private static Mutex runningMutex;

        private const int PipeConnectTimeout = 1000;
        private const int ParentExitTimeout = 60000;

        public static string GetKindString(ProcessKind kind)
        {
            return kind.ToString();
        }

        [STAThread]
        public static void Main()
        {
            App app = new App();
            app.ShutdownMode = ShutdownMode.OnMainWindowClose;
            app.Run();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The settings name the plug-in dlls relative to the exe folder.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            IsStartUp = e.Args.Any(arg => string.Equals(arg, "/Show", StringComparison.OrdinalIgnoreCase));
            if (IsStartUp)
            {
                ReadDBTransportRequest();
            }

            bool createdNew;
            runningMutex = new Mutex(true, System.Windows.Forms.Application.ProductName, out createdNew);
            if (!createdNew)
            {
                CallRunningInstance();
                Shutdown();
                return;
            }

            SxSMessageBox.Initilize();
            SxSErrorMessageBox.Initialize();

            // Loaded needs a shown window; it shows minimized until InitializeApplicationSetting
            // decides between normal and resident mode.
            MainWindow window = new MainWindow();
            this.MainWindow = window;
            window.WindowState = WindowState.Minimized;
            window.Show();
        }

        /// <summary>
        /// Reads the three lines MenuItemController.StartProcessForDB writes (its process id, the
        /// kind, the path) and waits for that process to exit. A /Show start without a waiting
        /// pipe is a normal start.
        /// </summary>
        private void ReadDBTransportRequest()
        {
            try
            {
                using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.In))
                {
                    pipe.Connect(PipeConnectTimeout);
                    using (StreamReader reader = new StreamReader(pipe))
                    {
                        int processId = int.Parse(reader.ReadLine());
                        ProcessKind kind = (ProcessKind)Enum.Parse(typeof(ProcessKind), reader.ReadLine());
                        string path = reader.ReadLine();
                        try
                        {
                            Process.GetProcessById(processId).WaitForExit(ParentExitTimeout);
                        }
                        catch (ArgumentException)
                        {
                            // Already exited.
                        }
                        this.Kind = kind;
                        this.Path = path;
                    }
                }
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine(ex.ToString(), ex.GetType().ToString());
            }
        }

        /// <summary>
        /// Asks the running instance, over the IPC channel its MainWindow publishes, to show itself.
        /// </summary>
        private static void CallRunningInstance()
        {
            try
            {
                ChannelServices.RegisterChannel(new IpcClientChannel(), false);
                MultipleRunController running = (MultipleRunController)Activator.GetObject(typeof(MultipleRunController),
                    "ipc://" + System.Windows.Forms.Application.ProductName + "/" + Sony.MemoryCardManagementUtility.Properties.Settings.Default.ObjectURI);
                running.CallClient();
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine(ex.ToString(), ex.GetType().ToString());
            }
        }
    }
}
