/*
 * Builds the WPF menu items for the media main menu. There is a Maintenance submenu with one
 * firmware update entry per adapter model, a rewriting life caution settings entry, a CSV export
 * entry and an entry that starts the reader display program. The constructor loads all localized
 * strings into fields first, and each Create method reads them when it builds its item, so the
 * factory must be constructed before any item is made. Each click handler opens a modal window
 * owned by the main window, runs the normal CSV export, or starts the viewer process. Exceptions
 * inside the dialog handlers are caught and dropped, so a failed dialog shows nothing.
 */
using System;
using System.Windows;
using Sony.MemoryCardManagementUtility.SxS.Main.Properties;
using Sony.MemoryCardManagementUtility.SxS.DataManagement;
using Sony.MemoryCardManagementUtility.SxS.Main.FWUpdate;

namespace Sony.MemoryCardManagementUtility.SxS.Main
{
    class MediaMainMenuItemFactory
    {
        /// <summary>
        /// The header strings are filled in once by GetSatteliteMessage. A menu item copies the
        /// value at the moment it is created, so items built earlier keep their text.
        /// </summary>
        String MENUITEM_MAINTENANCE;                    // S:NormalMsg_01_0000_0014 - Maintenance
        String MENUITEM_FW_UPDATE_SBAC_US10;            // S:NormalMsg_01_0000_0015 - Update SBAC-US10
        String MENUITEM_FW_UPDATE_SBAC_US20;            // S:NormalMsg_01_0000_0034 - Update SBAC-US20
        String MENUITEM_SETTING_LIFETIME_WARNING_NUM;   // S:NormalMsg_01_0000_0013 - Settings
        String MENUITEM_EXPORT_LIST;                    // S:NormalMsg_01_0000_0012 - Export Media List
        String MENUITEM_BOOT_CARDREADER_VIEWER;         // S:NormalMsg_01_0000_0038 - Boot SxS Reader/Writer Display
        /// <summary>
        /// This is the name of the file to start rather than a menu header;
        /// BootCardReaderViewerCore passes it to Process.Start.
        /// </summary>
        String MENUITEM_CARDREADER_VIEWER_FILE_NAME;    // S:NormalMsg_01_0000_004B - SXSReaderDisplay.exe
        String MENUITEM_FW_UPDATE_SBAC_US30;            // S:NormalMsg_01_0000_003A - Update SBAC-US30
        String MENUITEM_FW_UPDATE_SBAC_UT100;           // S:NormalMsg_01_0000_003F - Update SBAC-UT100

        ///<summary>
        /// メッセージ格納
        ///</summary>
        private void GetSatteliteMessage()
        {
            MENUITEM_MAINTENANCE                    = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0014");        // S:NormalMsg_01_0000_0014 - Maintenance
            MENUITEM_FW_UPDATE_SBAC_US10            = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0015");        // S:NormalMsg_01_0000_0015 - Update SBAC-US10
            MENUITEM_FW_UPDATE_SBAC_US20            = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0034");        // S:NormalMsg_01_0000_0034 - Update SBAC-US20
            MENUITEM_SETTING_LIFETIME_WARNING_NUM   = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0013");        // S:NormalMsg_01_0000_0013 - Settings
            MENUITEM_EXPORT_LIST                    = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0012");        // S:NormalMsg_01_0000_0012 - Export Media List
            MENUITEM_BOOT_CARDREADER_VIEWER         = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0038");        // S:NormalMsg_01_0000_0038 - Boot SxS Reader/Writer Display
            MENUITEM_CARDREADER_VIEWER_FILE_NAME    = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_004B");        // S:NormalMsg_01_0000_004B - SXSReaderDisplay.exe
            MENUITEM_FW_UPDATE_SBAC_US30            = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_003A");        // S:NormalMsg_01_0000_003A - Update SBAC-US30
            MENUITEM_FW_UPDATE_SBAC_UT100           = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_003F");        // S:NormalMsg_01_0000_003F - Update SBAC-UT100
        }

        ///<summary>
        /// コンストラクタ
        ///</summary>
        public MediaMainMenuItemFactory()
        {
            // The strings must be loaded before any Create method runs; otherwise every Header
            // would be null.
            GetSatteliteMessage();
        }

        /// <summary>
        /// FirmwareUpdateのMenuItem(Maintenanceの下の項目)を入手する
        /// </summary>
        /// <returns>MenuItem(Maintenanceの下の項目)</returns>
        public MemoryCardManagementUtility.ProUI.NormalMenuItem CreateFWUpdateMenuItem()
        {
            // The parent item has no click handler; it only holds the four update entries.
            MemoryCardManagementUtility.ProUI.NormalMenuItem Parent = new MemoryCardManagementUtility.ProUI.NormalMenuItem()
            {
                Header = MENUITEM_MAINTENANCE
            };

            // This local variable has the same name as the field, so the initializer needs "this."
            // to read the header string; the plain name refers to the new menu item.
            MemoryCardManagementUtility.ProUI.NormalMenuItem MENUITEM_FW_UPDATE_SBAC_US10 = new MemoryCardManagementUtility.ProUI.NormalMenuItem()
            {
                Header = this.MENUITEM_FW_UPDATE_SBAC_US10
            };

            // A new FWUpdate window is created on each click for the SBAC_US10 device. It is owned
            // by the main window and shown modally. Any exception is dropped, so the click then
            // does nothing visible.
            MENUITEM_FW_UPDATE_SBAC_US10.Click += delegate(object sender, RoutedEventArgs e)
            {
                try
                {
                    FWUpdate.FWUpdate dialog = new FWUpdate.FWUpdate(FWUpdate.FWUpdaterEngine.UpdateDevice.SBAC_US10);
                    // CheckAccess is true when this code runs on the application dispatcher's
                    // thread, where Owner can be set directly. Otherwise the assignment is sent to
                    // the main window's dispatcher.
                    if (Application.Current.Dispatcher.CheckAccess())
                    {
                        dialog.Owner = Application.Current.MainWindow;
                    }
                    else
                    {
                        // Dispatcher.Invoke is synchronous, so Owner is set before ShowDialog runs
                        // on the next line.
                        Application.Current.MainWindow.Dispatcher.Invoke(new Action(() =>
                        {
                            dialog.Owner = Application.Current.MainWindow;
                        }));
                    }
                    // ShowDialog blocks until the update window closes.
                    dialog.ShowDialog();
                }
                catch (Exception)
                {
                }
            };

            // The order of the Add calls sets the menu order: US10, US20, US30, then UT100.
            Parent.Items.Add(MENUITEM_FW_UPDATE_SBAC_US10);

            MemoryCardManagementUtility.ProUI.NormalMenuItem MENUITEM_FW_UPDATE_SBAC_US20 = new MemoryCardManagementUtility.ProUI.NormalMenuItem()
            {
                Header = this.MENUITEM_FW_UPDATE_SBAC_US20
            };

            // Same pattern as the US10 entry, but the window is opened for the SBAC_US20 device.
            MENUITEM_FW_UPDATE_SBAC_US20.Click += delegate(object sender, RoutedEventArgs e)
            {
                try
                {
                    FWUpdate.FWUpdate dialog = new FWUpdate.FWUpdate(FWUpdate.FWUpdaterEngine.UpdateDevice.SBAC_US20);
                    if (Application.Current.Dispatcher.CheckAccess())
                    {
                        dialog.Owner = Application.Current.MainWindow;
                    }
                    else
                    {
                        Application.Current.MainWindow.Dispatcher.Invoke(new Action(() =>
                        {
                            dialog.Owner = Application.Current.MainWindow;
                        }));
                    }
                    dialog.ShowDialog();
                }
                catch (Exception)
                {
                }
            };

            Parent.Items.Add(MENUITEM_FW_UPDATE_SBAC_US20);

            MemoryCardManagementUtility.ProUI.NormalMenuItem MENUITEM_FW_UPDATE_SBAC_US30 = new MemoryCardManagementUtility.ProUI.NormalMenuItem()
            {
                Header = this.MENUITEM_FW_UPDATE_SBAC_US30
            };

            // Same pattern, for the SBAC_US30 device.
            MENUITEM_FW_UPDATE_SBAC_US30.Click += delegate(object sender, RoutedEventArgs e)
            {
                try
                {
                    FWUpdate.FWUpdate dialog = new FWUpdate.FWUpdate(FWUpdate.FWUpdaterEngine.UpdateDevice.SBAC_US30);
                    if (Application.Current.Dispatcher.CheckAccess())
                    {
                        dialog.Owner = Application.Current.MainWindow;
                    }
                    else
                    {
                        Application.Current.MainWindow.Dispatcher.Invoke(new Action(() =>
                        {
                            dialog.Owner = Application.Current.MainWindow;
                        }));
                    }
                    dialog.ShowDialog();
                }
                catch (Exception)
                {
                }
            };

            Parent.Items.Add(MENUITEM_FW_UPDATE_SBAC_US30);

            MemoryCardManagementUtility.ProUI.NormalMenuItem MENUITEM_FW_UPDATE_SBAC_UT100 = new MemoryCardManagementUtility.ProUI.NormalMenuItem()
            {
                Header = this.MENUITEM_FW_UPDATE_SBAC_UT100
            };

            // Same pattern, for the SBAC_UT100 device.
            MENUITEM_FW_UPDATE_SBAC_UT100.Click += delegate(object sender, RoutedEventArgs e)
            {
                try
                {
                    FWUpdate.FWUpdate dialog = new FWUpdate.FWUpdate(FWUpdate.FWUpdaterEngine.UpdateDevice.SBAC_UT100);
                    if (Application.Current.Dispatcher.CheckAccess())
                    {
                        dialog.Owner = Application.Current.MainWindow;
                    }
                    else
                    {
                        Application.Current.MainWindow.Dispatcher.Invoke(new Action(() =>
                        {
                            dialog.Owner = Application.Current.MainWindow;
                        }));
                    }
                    dialog.ShowDialog();
                }
                catch (Exception)
                {
                }
            };

            Parent.Items.Add(MENUITEM_FW_UPDATE_SBAC_UT100);

            // The caller receives the parent with its four children already attached and places it
            // in the menu.
            return Parent;
        }

        /// <summary>
        /// RewritingLifeCaution設定画面MenuItemを生成する
        /// </summary>
        /// <returns>RewritingLifeCaution設定画面MenuItem</returns>
        public MemoryCardManagementUtility.ProUI.NormalMenuItem CreateRewritingLifeCautionConfigWindowMenuItem()
        {
            MemoryCardManagementUtility.ProUI.NormalMenuItem Setting = new MemoryCardManagementUtility.ProUI.NormalMenuItem()
            {
                Header = this.MENUITEM_SETTING_LIFETIME_WARNING_NUM
            };

            // Opens the rewriting life caution settings window modally, using the same owner and
            // exception handling as the firmware update entries.
            Setting.Click += delegate(object sender, RoutedEventArgs e)
            {
                try
                {
                    RewritingLifeCautionConfigWindow dialog = new RewritingLifeCautionConfigWindow();
                    if (Application.Current.Dispatcher.CheckAccess())
                    {
                        dialog.Owner = Application.Current.MainWindow;
                    }
                    else
                    {
                        Application.Current.MainWindow.Dispatcher.Invoke(new Action(() =>
                        {
                            dialog.Owner = Application.Current.MainWindow;
                        }));
                    }
                    dialog.ShowDialog();
                }
                catch (Exception)
                {
                }
            };

            return Setting;
        }

        /// <summary>
        /// Export(CSV)のMenuItemを生成する
        /// </summary>
        /// <returns>Export(CSV)のMenuItem</returns>
        public MemoryCardManagementUtility.ProUI.NormalMenuItem CreateExportCSVMenuItem()
        {
            MemoryCardManagementUtility.ProUI.NormalMenuItem Export = new MemoryCardManagementUtility.ProUI.NormalMenuItem()
            {
                Header = this.MENUITEM_EXPORT_LIST
            };

            // Runs a normal list export. ExportCSV shows its own success and error boxes, so its
            // return value is not used here.
            Export.Click += delegate(object sender, RoutedEventArgs e)
            {
                MediaInfoExport.ExportCSV();
            };

            return Export;
        }

        ///<summary>
        /// Cardreader viewerを起動するメニューを作成する
        ///</summary>
        ///<returns>メニュー</returns>
        public MemoryCardManagementUtility.ProUI.NormalMenuItem BootCardReaderViewer()
        {
            MemoryCardManagementUtility.ProUI.NormalMenuItem bootCardReaderViewerMenuItem = new MemoryCardManagementUtility.ProUI.NormalMenuItem()
            {
                Header = this.MENUITEM_BOOT_CARDREADER_VIEWER
            };
            // The handler calls the instance method, so the delegate keeps this factory alive for
            // as long as the menu item exists.
            bootCardReaderViewerMenuItem.Click += delegate (object sender, RoutedEventArgs e)
            {
                this.BootCardReaderViewerCore();
            };
            return bootCardReaderViewerMenuItem;
        }

        ///<summary>
        /// カードリーダービュアを起動するメソッド
        ///</summary>
        private void BootCardReaderViewerCore()
        {
            try
            {
                // The localized file name is passed as it is. If the program cannot be started,
                // the exception goes to the catch below and the user sees no message.
                System.Diagnostics.Process.Start(this.MENUITEM_CARDREADER_VIEWER_FILE_NAME);
            }
            catch (Exception e)
            {
                // The full log includes the exception details; the user log gets only the short
                // fixed text.
                string log = "SxS Reader/Writer Display boot error." + e.ToString();
                string userLog = "SxS Reader/Writer Display boot error.";
                SxSDebugLog.WriteLine(log, userLog);
                return;
            }
        }
    }
}
