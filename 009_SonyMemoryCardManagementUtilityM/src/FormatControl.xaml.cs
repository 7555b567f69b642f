/*
 * Provides a user control for choosing full or quick format for the selected drive and starting
 * it. The constructor fills the shared MessageTable from satellite resources and copies those
 * strings into the labels. It then builds functionData and calls ChangeDrive with an empty name.
 * UpdateControl and ChangeDrive set the current drive, restore the last chosen mode from the
 * FormatType setting and enable the controls. The Start button passes the drive list entry and the
 * chosen mode to FormatHelper, which confirms the format and runs it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.Lib.Progress;
using Sony.MemoryCardManagementUtility.MSZ.Main;
using Sony.MemoryCardManagementUtility.ProUI;

using MessageTable = Sony.MemoryCardManagementUtility.MSZ.Format.MessageTable;

namespace Sony.MemoryCardManagementUtility.MSZ.Format
{
    /// <summary>
    /// FormatControl.xaml の相互作用ロジック
    /// </summary>
    public partial class Format : UserControl, IFunctions
    {
        /// <summary>
        /// Assigned from outside; buttonStart_Click reads it through getDriveListItem, so it must
        /// be set before Start is pressed.
        /// </summary>
        public FunctionData functionData { get; set; }
        public DriveList driveList { get; set; }
        /// <summary>
        /// Holds the normalized drive name; an empty value means no drive is selected and the
        /// controls are disabled.
        /// </summary>
        private string drive = "";

        /// <summary>
        /// Reads MessageTable, so it only gets localized text when setMessageTable has already run,
        /// as the constructor arranges.
        /// </summary>
        private void setFunctionData()
        {
            functionData = new FunctionData();
            functionData.title = MessageTable.Button;
            functionData.description = MessageTable.Description;
        }

        public void UpdateControl(string drive)
        {
            ChangeDrive(drive);
        }

        public Format()
        {
            InitializeComponent();
            // Must come before setTextFromMessageTable and setFunctionData, because both read the
            // MessageTable strings filled here.
            setMessageTable();
            setTextFromMessageTable();
            setFunctionData();
            ChangeDrive("");
        }

        private void setMessageTable()
        {
            // Every MessageTable string is replaced with the localized text looked up by its key,
            // overwriting the initial values in MessageTable.
            var LibAccessor = new SatelliteLibrary(SatelliteResource.MSSatelliteResource.ResourceManager, null);
            MessageTable.Button = LibAccessor.GetMessage("NormalMsg_02_0004_0000");
            MessageTable.Title = LibAccessor.GetMessage("NormalMsg_02_0004_0001");
            MessageTable.FullFormatTitle = LibAccessor.GetMessage("NormalMsg_02_0004_0003");
            MessageTable.QuickFormatTitle = LibAccessor.GetMessage("NormalMsg_02_0004_0005");
            MessageTable.FullFormatUsage = LibAccessor.GetMessage("NormalMsg_02_0004_0004");
            MessageTable.QuickFormatUsage = LibAccessor.GetMessage("NormalMsg_02_0004_0006");
            MessageTable.Start = LibAccessor.GetMessage("NormalMsg_02_FFFF_000D");
            MessageTable.ProgressMessage = LibAccessor.GetMessage("NormalMsg_02_FFFF_0012");
            MessageTable.FailedMessage = LibAccessor.GetMessage("ErrorMsg_02_0004_0002");
            MessageTable.SuccessedMessage = LibAccessor.GetMessage("NormalMsg_02_0004_000C");
            MessageTable.ConfirmTopMessage = LibAccessor.GetMessage("NormalMsg_02_0004_0008");
            // The confirmation body is two messages joined by a newline, so the dialog shows them
            // on separate lines.
            MessageTable.ConfirmMainMessage
                = LibAccessor.GetMessage("NormalMsg_02_0004_0009") + "\n"
                + LibAccessor.GetMessage("NormalMsg_02_0004_000A");
            MessageTable.Yes = LibAccessor.GetMessage("NormalMsg_02_FFFF_0010");
            MessageTable.No = LibAccessor.GetMessage("NormalMsg_02_FFFF_0011");
            MessageTable.Cancel = LibAccessor.GetMessage("NormalMsg_00_0000_000A");
            MessageTable.CancelMessage = LibAccessor.GetMessage("ErrorMsg_02_0004_0001");
        }

        private void setTextFromMessageTable()
        {
            this.labelFullFormat.Content = MessageTable.FullFormatTitle;
            this.labelQuickFormat.Content = MessageTable.QuickFormatTitle;
            this.labelFullFormatText.Content = MessageTable.FullFormatUsage;
            this.labelQuickFormatText.Content = MessageTable.QuickFormatUsage;
            this.buttonStart.Content = MessageTable.Start;
        }

        /// <summary>
        /// Normalizes the name first; an empty result disables the radio buttons and Start, and it
        /// leaves the current mode selection untouched.
        /// </summary>
        public void ChangeDrive(string drive)
        {
            this.drive = DriveName.Normalize(drive);

            if (this.drive == "")
            {
                enableControls(false);
                return;
            }

            // A stored FormatType of 0, which is also the default when nothing is saved, selects
            // full format; any other value selects quick. FormatHelper.Run writes 0 or 1 here.
            if (0 == SettingManager.GetValueDefault(Registry.FormatType, 0))
            {
                this.radioFullFormat.IsChecked = true;
            }
            else
            {
                this.radioQuickFormat.IsChecked = true;
            }

            enableControls(true);
        }

        private void enableControls(bool isEnable)
        {
            foreach (Control uc in new Control[]
                {
                    this.radioFullFormat,
                    this.radioQuickFormat,
                    this.buttonStart
                })
            {
                uc.IsEnabled = isEnable;
            }
        }

        /// <summary>
        /// Looks the entry up under the name prefixed with \\.\, so a normalized name of E: would
        /// be looked up as \\.\E:.
        /// </summary>
        private DriveListItem getDriveListItem()
            => this.driveList.GetDriveListItem(@"\\.\" + this.drive);

        private void buttonStart_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable; GetValueOrDefault turns null into false, which means quick
            // format.
            FormatHelper f = new FormatHelper(getDriveListItem(), this.radioFullFormat.IsChecked.GetValueOrDefault());
            f.Run();
        }
    }
}
