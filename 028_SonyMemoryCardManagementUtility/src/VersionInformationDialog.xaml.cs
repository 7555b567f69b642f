using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Reflection;
using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.SatelliteResource;


namespace Sony.MemoryCardManagementUtility
{
    /// <summary>
    /// バージョン情報取得ダイアログ
    /// </summary>
    public partial class VersionInformationDialog : Window
    {
        #region メッセージ

        //ダイアログタイトル
        private string DIALOG_TITLE;
        //バージョン情報ラベル
        private string LABEL_FILE_VERSION;
        //OKボタン
        private string BUTTON_OK;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public VersionInformationDialog()
        {
            InitializeComponent();

            // The main window is a DispatcherObject, so it is touched only on its own thread; when
            // the constructor runs elsewhere, Invoke runs the assignment there and blocks until it
            // finishes.
            if (Application.Current.MainWindow.Dispatcher.CheckAccess())
                this.Owner = Application.Current.MainWindow;
            else
            {
                Application.Current.MainWindow.Dispatcher.Invoke(
                    (Action)(() => {
                        this.Owner = Application.Current.MainWindow;
                    }));
            }
            // The drive-check lock is set here and cleared only when Closed fires, so it stays set
            // from construction until the window closes.
            MainWindow.DriveCheckState.Locked = true;
            this.Closed += (e, ar) =>
            {
                MainWindow.DriveCheckState.Locked = false;
            };
            // Messages load in the constructor so the fields are filled before Window_Loaded
            // applies them.
            this.GetSatteliteMessage();
        }

        #endregion

        #region メソッド

        #region サテライトメッセージ取得

        /// <summary>
        /// サテライトメッセージ取得メソッド
        /// </summary>
        private void GetSatteliteMessage()
        {
            //サテライトライブラリ
            SatelliteLibrary resourceManager = new SatelliteLibrary(SxSMmSatelliteResource.ResourceManager, null);

            //ダイアログタイトル
            DIALOG_TITLE = resourceManager.GetMessage("NormalMsg_00_0000_0007");
            //バージョン情報
            LABEL_FILE_VERSION = resourceManager.GetMessage("NormalMsg_00_0000_000B");
            //OKボタン
            BUTTON_OK = resourceManager.GetMessage("NormalMsg_00_0000_0009");

            resourceManager = null;
        }

        #endregion

        #region コントロール設定

        /// <summary>
        /// コントロール設定
        /// </summary>
        private void SetControlContext()
        {
            //ダイアログタイトル
            this.DataContext = DIALOG_TITLE;

            //OKボタン
            this.buttonLeft.Content = BUTTON_OK;
        }

        #endregion

        #region バージョン情報を設定

        /// <summary>
        /// バージョン情報を設定
        /// </summary>
        private void SetVersionInformaiotn()
        {
            // A dash stays as the shown name if the product attribute can't be read.
            string applicationName = "-";
            try
            {
                AssemblyProductAttribute assemblyProductAttr = (AssemblyProductAttribute)Attribute.GetCustomAttribute(
                    Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute));
                // GetCustomAttribute returns null when the attribute is absent, so this
                // dereference throws and the catch keeps the dash.
                applicationName = assemblyProductAttr.Product;
            }
            catch (Exception) 
            {
                SxSDebugLog.WriteLine(this.ToString() + "] Fait to get ApplicationName.");
            }

            //アプリケーション情報
            labelValueApplicationName.Content = applicationName; 

            //ファイルバージョン
            Assembly thisExe;
            thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            AssemblyName assemblyName = thisExe.GetName();
            System.Version ver = thisExe.GetName().Version;
            labelValueFileVersion.Content = string.Format(LABEL_FILE_VERSION + "  {0}", ver.ToString());

            //著作権情報
            //アセンブリを取得
            Assembly entryAssembly = System.Reflection.Assembly.GetEntryAssembly();
            //AssemblyCopyright属性を取り出す
            string copyright = "-";
            try 
            {
                object[] atts = entryAssembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                if (atts != null && atts.Length > 0)
                {
                    copyright = ((AssemblyCopyrightAttribute)(atts[0])).Copyright;
                }
            }
            catch (Exception) 
            {
                SxSDebugLog.WriteLine(this.ToString() + "] Fait to get Copyright.");
            }
            labelValueCopyRight.Content = copyright;
        }
		
		#endregion

        #region イベント

        #region OKボタン(buttonLeft)クリックイベント

        /// <summary>
        /// OKボタン(buttonLeft)クリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonLeft_Click(object sender, RoutedEventArgs e)
        {
            // Closing raises Closed, which clears the drive-check lock.
            this.Close();
        }

        #endregion

        #region Window_Loaded

        /// <summary>
        /// イベント：Window_Loaded
        /// </summary>
        /// <param name="sender">イベントの発信元</param>
        /// <param name="e">イベントデータ</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //コントロール設定
            this.SetControlContext();
            //バージョン情報を設定
            this.SetVersionInformaiotn();
        }

        #endregion

        /// <summary>
        /// マウスドラッグ移動
        /// </summary>
        /// <param name="sender">イベントの発信元</param>
        /// <param name="e">イベントデータ</param>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held, which this handler ensures, and returns once
            // the drag ends.
            this.DragMove();
        }

        #endregion

        #endregion

    }
}
