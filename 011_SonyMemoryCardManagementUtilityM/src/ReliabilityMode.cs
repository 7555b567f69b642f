/*
 * Lets the user view and change the reliability mode of the card in the selected drive with three
 * radio buttons and an apply button. ReliabilityMode loads localized strings into the static
 * MessageTable. On each drive change it reads the card's current mode from the drive list and
 * shows it in the radios. Apply hands the drive item and the chosen mode to
 * ReliabilityModeControlHelper, which asks for confirmation, runs the change with progress
 * reporting and rechecks all media. Once loaded, the control hooks several main-window and
 * application events, so leaving with an unapplied choice first asks whether to apply it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using Sony.MemoryCardManagementUtility.Lib.Progress;
using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.MSZ.MSZAccess;
using Sony.MemoryCardManagementUtility.MSZ.Main;
using Sony.MemoryCardManagementUtility.MSZ.SatelliteResource;
using Sony.MemoryCardManagementUtility.ProUI;

namespace Sony.MemoryCardManagementUtility.MSZ.ReliabilityMode
{
  /// <summary>
  /// ReliabilityModeControl.xaml の相互作用ロジック
  /// </summary>
  public partial class ReliabilityMode : UserControl, IFunctions
  {
    /// <summary>
    /// Normalized drive name set by ChangeDrive. When it is empty, getDriveListItem returns null
    /// without touching driveList.
    /// </summary>
    private string drive;          // Drive name(drive)

    // プロパティ
    public FunctionData functionData { get; set; }

    /// <summary>
    /// Read only for a non-empty drive, so it can still be unset while the constructor calls
    /// ChangeDrive with an empty name.
    /// </summary>
    public DriveList driveList { get; set; }

    // Function List(紹介文) に関する内容設定処理
    private void setFunctionData()
    {
      // Reads MessageTable, so it has to run after setMessageTable has replaced the placeholder
      // button text.
      functionData = new FunctionData();
      functionData.title = MessageTable.Button;
      functionData.description = MessageTable.Description;
    }

    // ドライブ選択による表示更新処理
    public void UpdateControl(string drive)
    {
      ChangeDrive(drive);
    }

    // constractor
    public ReliabilityMode()
    {
      // The order matters: the named controls must exist before setTextFromMessageTable fills
      // them. The empty drive in the last call clears the radios and disables every control until
      // a drive is chosen.
      this.InitializeComponent();

      setMessageTable();
      setTextFromMessageTable();
      setFunctionData();
      ChangeDrive("");
    }

    // create message table
    private void setMessageTable()
    {
      // Overwrites the static MessageTable placeholders. Because the table is static, the strings
      // are shared by every instance and by ReliabilityModeControlHelper.
      SatelliteLibrary satelliteLibrary = new SatelliteLibrary(MSSatelliteResource.ResourceManager);

      MessageTable.Button = satelliteLibrary.GetMessage("NormalMsg_02_0002_0001");

      MessageTable.Title = satelliteLibrary.GetMessage("NormalMsg_02_0002_0000");

      // Mode Title
      MessageTable.StandardTitle = satelliteLibrary.GetMessage("NormalMsg_02_FFFF_0007");
      MessageTable.MirroringTitle = satelliteLibrary.GetMessage("NormalMsg_02_FFFF_0008");
      MessageTable.HighSpeedTitle = satelliteLibrary.GetMessage("NormalMsg_02_FFFF_0009");

      // Mode Text
      MessageTable.StandardText = satelliteLibrary.GetMessage("NormalMsg_02_0002_0006");
      MessageTable.MirroringText = satelliteLibrary.GetMessage("NormalMsg_02_0002_0007");
      MessageTable.HighSpeedText = satelliteLibrary.GetMessage("NormalMsg_02_0002_0008");
      MessageTable.WarningText = satelliteLibrary.GetMessage("NormalMsg_02_0002_000A");

      // Button Text
      MessageTable.ApplyText = satelliteLibrary.GetMessage("NormalMsg_02_FFFF_000E");

      // Confirm Message
      MessageTable.ConfirmMessageMain = satelliteLibrary.GetMessage("NormalMsg_02_0002_000F");
      MessageTable.ConfirmMessageSub = satelliteLibrary.GetMessage("NormalMsg_02_0002_0010");
      // Some entries join two messages with blank lines or a newline to form one dialog body.
      MessageTable.ConfirmMessageSubXCHG = satelliteLibrary.GetMessage("NormalMsg_02_0002_0012") + "\n\n" + satelliteLibrary.GetMessage("NormalMsg_02_0002_0013");

      // Success, Failure Message
      MessageTable.SuccessMessage = satelliteLibrary.GetMessage("NormalMsg_02_0002_0011") + "\n" + satelliteLibrary.GetMessage("NormalMsg_02_0002_0018"); ;
      MessageTable.FailureMessage = satelliteLibrary.GetMessage("ErrorMsg_02_0002_0000");

      // Progress Message
      MessageTable.ProgressMessage = satelliteLibrary.GetMessage("NormalMsg_02_0002_0016");

      // Confirm Again Message
      MessageTable.ConfirmAgainMessageMain = satelliteLibrary.GetMessage("NormalMsg_02_0002_0014");
      MessageTable.ConfirmAgainMessageSub = satelliteLibrary.GetMessage("NormalMsg_02_0002_0015") + "\n\n" + satelliteLibrary.GetMessage("NormalMsg_02_0002_0010");

      // Confirm Message
      MessageTable.ConfirmForgetToApplyMessage = satelliteLibrary.GetMessage("NormalMsg_02_0002_0017");

      // yes/no
      MessageTable.YES = satelliteLibrary.GetMessage("NormalMsg_02_FFFF_0010");
      MessageTable.NO = satelliteLibrary.GetMessage("NormalMsg_02_FFFF_0011");
    }

    private void setTextFromMessageTable()
    {
      labelStandard.Content = MessageTable.StandardTitle;
      labelMirror.Content = MessageTable.MirroringTitle;
      labelHighSpeed.Content = MessageTable.HighSpeedTitle;
      textStandardText.Text = MessageTable.StandardText;
      textMirrorText.Text = MessageTable.MirroringText;
      textHighSpeedText.Text = MessageTable.HighSpeedText;
      labelWarning.Content = MessageTable.WarningText;
      buttonStart.Content = MessageTable.ApplyText;
    }

    /// <summary>
    /// Every drive switch rereads the card's mode and discards any radio choice not yet applied.
    /// </summary>
    public void ChangeDrive(string drive)
    {
      this.drive = DriveName.Normalize(drive);
      showInformation();
    }

    private bool isShowableMedia()
    {
      // True only when a drive list item exists for the current drive and reports a known mode.
      return getOriginalMode() != MSZAccess.ReliabilityMode.UNKNOWN;
    }

    private void showInformation()
    {
      // Any failure while reading the mode is logged and leaves the controls disabled instead of
      // reaching the caller.
      try
      {
        setModeToGUI(getOriginalMode());
        enableControls(this.isShowableMedia());
      }
      catch (Exception exp)
      {
        SxSDebugLog.WriteLine(exp.ToString(), exp.GetType().ToString());
        enableControls(false);
      }
    }

    private void setModeToGUI(MSZAccess.ReliabilityMode mode)
    {
      switch (mode)
      {
        case MSZAccess.ReliabilityMode.STANDARD: radioStandard.IsChecked = true; break;
        case MSZAccess.ReliabilityMode.MIRROR: radioMirror.IsChecked = true; break;
        case MSZAccess.ReliabilityMode.HIGHSPEED: radioHighSpeed.IsChecked = true; break;
        // With all three radios cleared, getModeFromGUI also returns UNKNOWN, so
        // isLeavingEventRequired sees no pending change.
        case MSZAccess.ReliabilityMode.UNKNOWN:
          radioStandard.IsChecked = false;
          radioMirror.IsChecked = false;
          radioHighSpeed.IsChecked = false;
          break;
      }
    }

    private MSZAccess.ReliabilityMode getModeFromGUI()
    {
      // IsChecked is bool?, so comparing with true treats null as unchecked. When none is checked,
      // the result is UNKNOWN.
      if (radioStandard.IsChecked == true)
      {
        return MSZAccess.ReliabilityMode.STANDARD;
      }
      else if (radioMirror.IsChecked == true)
      {
        return MSZAccess.ReliabilityMode.MIRROR;
      }
      else if (radioHighSpeed.IsChecked == true)
      {
        return MSZAccess.ReliabilityMode.HIGHSPEED;
      }
      else
      {
        return MSZAccess.ReliabilityMode.UNKNOWN;
      }
    }

    private void enableControls(bool isEnable)
    {
      foreach (Control control in new Control[] { radioHighSpeed, radioMirror, radioStandard, buttonStart })
      {
        control.IsEnabled = isEnable;
      }

      // The radios become usable, but Apply stays off until selectedModeChanged sees a choice that
      // differs from the card's mode.
      if (isEnable == true)
      {
        buttonStart.IsEnabled = false;
      }
    }

    private void buttonStart_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // The helper throws for a missing drive item or an UNKNOWN mode. Those errors, like any
        // raised during the change, end in the failure message box.
        ReliabilityModeControlHelper helper = new ReliabilityModeControlHelper(getDriveListItem(), getModeFromGUI());
        helper.Run();
      }
      catch (Exception exp)
      {
        SxSDebugLog.WriteLine(exp.ToString(), exp.GetType().ToString());
        SxSErrorMessageBox.Show(MessageTable.Title, MessageTable.FailureMessage, ErrorCode.Failure);
      }

      // Runs whether the change succeeded, failed or was cancelled, so the radios show the card's
      // mode again and Apply is disabled.
      this.showInformation();
    }

    private void selectedModeChanged(object sender, RoutedEventArgs e)
    {
      // Example: with the card in MIRROR, picking STANDARD enables Apply, and picking MIRROR again
      // disables it.
      buttonStart.IsEnabled = (getModeFromGUI() != getOriginalMode());
    }

    private MainWindow getMainWindow()
    {
      return (MainWindow)Application.Current.MainWindow;
    }

    private DriveListItem getDriveListItem()
    {
      if (drive == null || drive == "")
      {
        return null;
      }

      // The list is keyed by device path, so the normalized drive name is prefixed with \\.\
      // before the lookup.
      return driveList.GetDriveListItem(@"\\.\" + drive);
    }

    private MSZAccess.ReliabilityMode getOriginalMode()
    {
      DriveListItem targetDrive = getDriveListItem();

      if (targetDrive != null)
      {
        return targetDrive.ReliabilityMode;
      }

      return MSZAccess.ReliabilityMode.UNKNOWN;
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      // Unsubscribing first means the handlers below are attached once, even if Loaded is raised
      // again.
      this.Loaded -= this.UserControl_Loaded;

      MainWindow mainWindow = getMainWindow();
      // Each of the seven handlers goes through leavingEvent, so the user can apply or drop a
      // pending choice before the tab, window, view or drive selection changes.
      mainWindow.OnTabSelectingChange += (object s, CurrentChangingEventArgs ae) =>
      {
        if (!leavingEvent())
        {
          ae.Cancel = true;
        }
      };
      mainWindow.OnWindowClosing += (object s, CancelEventArgs ae) =>
      {
        if (!leavingEvent())
        {
          ae.Cancel = true;
        }
      };
      mainWindow.OnWindowMinimize += (object s, CancelEventArgs ae) =>
      {
        if (!leavingEvent())
        {
          ae.Cancel = true;
        }
      };
      mainWindow.OnSettingDialogOpen += (object s, System.ComponentModel.CancelEventArgs ae) =>
      {
        if (!leavingEvent())
        {
          ae.Cancel = true;
        }
      };
      Main.Main.OnApplicationShutdown += (object s, System.Windows.SessionEndingCancelEventArgs ae) =>
      {
        if (!leavingEvent())
        {
          ae.Cancel = true;
        }
      };
      Main.Main.OnFunctionViewChanging += (object s, System.ComponentModel.CancelEventArgs ae) =>
      {
        if (!leavingEvent())
        {
          ae.Cancel = true;
        }
      };
      Main.Main.OnDriveListSelectChanging += (object s, System.ComponentModel.CancelEventArgs ae) =>
      {
        if (!leavingEvent())
        {
          ae.Cancel = true;
        }
      };
    }

    private bool isLeavingEventRequired()
    {
      try
      {
        // Requires the control to be visible, a drive to be set and the radio choice to differ
        // from the card's mode.
        return this.IsVisible && drive != "" && getOriginalMode() != getModeFromGUI();
      }
      catch (Exception exp)
      {
        SxSDebugLog.WriteLine(exp.ToString());
        // After a failure the radios are cleared, so the same check does not prompt again.
        setModeToGUI(MSZAccess.ReliabilityMode.UNKNOWN);
        return false;
      }
    }

    private bool leavingEvent()
    {
      try
      {
        if (isLeavingEventRequired())
        {
          // A true result runs the same path as the Start button, including its confirmations;
          // any other result puts the radio buttons back to the card's current mode.
          if (SxSMessageBox.Show(
          MessageTable.Title, null,
          MessageTable.ConfirmForgetToApplyMessage,
          SxSMessageBox.SxSMessageBoxButton.OKCancel,
          SxSMessageBox.SxSMessageIcon.Information,
          MessageTable.YES, MessageTable.NO) == (true))
          {
            buttonStart_Click(null, null);
          }
          else
          {
            setModeToGUI(getOriginalMode());
          }
        }
      }
      catch (Exception exp)
      {
        SxSDebugLog.WriteLine(exp.ToString(), exp.GetType().ToString());
      }

      // Returns true in every path, once any apply or revert has finished.
      return true;
    }
  }

  // error code
  static class ErrorCode
  {
    // エラーコード
    public static string Failure = "5200"; // エラー時
  }

  /// <summary>
  /// Placeholder defaults, replaced by setMessageTable whenever a ReliabilityMode control is
  /// constructed.
  /// </summary>
  static class MessageTable
  {
    public static string Button = "***button";

    // Function Description(Function List 内の説明)
    public static string Description = "***description";

    // Satellite 表示内容
    // Title など
    public static string Title = "***title";

    // Mode Title
    public static string StandardTitle = "***standard";
    public static string MirroringTitle = "***mirror";
    public static string HighSpeedTitle = "***high";

    // Mode Text
    public static string StandardText = "***standardtext";
    public static string MirroringText = "***mirrortext";
    public static string HighSpeedText = "***durabilitytext";
    public static string WarningText = "***warn";

    // Button Text
    public static string ApplyText = "***apply";

    // Confirm Message
    public static string ConfirmMessageMain = "***confirmmain";
    public static string ConfirmMessageSub = "***confirmsub";
    public static string ConfirmMessageSubXCHG = "***changetoXCHG";

    // Success, Failure Message
    public static string SuccessMessage = "***success";
    public static string FailureMessage = "***failure";

    // Progress Message
    public static string ProgressMessage = "***working";

    // Confirm Again Message
    public static string ConfirmAgainMessageMain = "***deleteok?";
    public static string ConfirmForgetToApplyMessage = "***apply?";

    public static string ConfirmAgainMessageSub = "***deleted";
    public static string YES = "***yes";
    public static string NO = "***no";
  }

  /// <summary>
  /// Carries one drive item and one target mode through confirmation, the mode change with progress
  /// reporting, and the media recheck. Each Apply creates a new instance.
  /// </summary>
  class ReliabilityModeControlHelper
  {
    private DriveListItem drive;
    private MSZAccess.ReliabilityMode newMode;

    /// <summary>
    /// Returns null for UNKNOWN, but Run rejects that mode before this string is used.
    /// </summary>
    private string getModeString()
    {
      string modeString = null;

      switch (newMode)
      {
        case MSZAccess.ReliabilityMode.STANDARD: modeString = MessageTable.StandardTitle;
          break;
        case MSZAccess.ReliabilityMode.MIRROR: modeString = MessageTable.MirroringTitle;
          break;
        case MSZAccess.ReliabilityMode.HIGHSPEED: modeString = MessageTable.HighSpeedTitle;
          break;
      }

      return modeString;
    }

    private long getMediaCapacity()
    {
      return drive.Capacity;
    }

    private bool isMediaTypeChange()
    {
      // 32L << 30 is 34,359,738,368 bytes (32 GiB). Example: a 64 GiB card moving to STANDARD
      // counts as a media-type change, while a 32 GiB card or a move to MIRROR does not.
      return (getMediaCapacity() > (32L << 30)) && (newMode == MSZAccess.ReliabilityMode.STANDARD);
    }

    private string getConfirmMessageSub()
    {
      if (isMediaTypeChange())
      {
        return MessageTable.ConfirmMessageSubXCHG;
      }
      else
      {
        return MessageTable.ConfirmMessageSub;
      }
    }

    /// <summary>
    /// Returns null when DriveInfo cannot be built from the drive name, so a failed refresh does
    /// not undo a completed mode change.
    /// </summary>
    private DriveInfo getDriveInfo()
    {
      try
      {
        return new DriveInfo(DriveName.ToDriveInfoStyle(drive.Drive));
      }
      catch (Exception)
      {
        return null;
      }
    }

    public ReliabilityModeControlHelper(DriveListItem drive, MSZAccess.ReliabilityMode newMode)
    {
      this.drive = drive;
      this.newMode = newMode;
    }

    public void Run()
    {
      if (drive == null)
      {
        throw new ArgumentNullException();
      }

      if (newMode == MSZAccess.ReliabilityMode.UNKNOWN)
      {
        throw new ArgumentException();
      }

      bool? result = SxSMessageBox.Show(MessageTable.Title, string.Format(MessageTable.ConfirmMessageMain, getModeString()), getConfirmMessageSub(),
        SxSMessageBox.SxSMessageBoxButton.OKCancel,
        SxSMessageBox.SxSMessageIcon.Information);
      // GetValueOrDefault turns a null result into false, the same as Cancel, so anything other
      // than OK stops here.
      if (result.GetValueOrDefault() == false)
      {
        return;
      }

      // A media-type change needs a second confirmation before any work starts.
      if (isMediaTypeChange() == true)
      {
        result = SxSMessageBox.Show(MessageTable.Title, MessageTable.ConfirmAgainMessageMain, MessageTable.ConfirmAgainMessageSub,
          SxSMessageBox.SxSMessageBoxButton.OKCancel,
          SxSMessageBox.SxSMessageIcon.Information);
        if (result.GetValueOrDefault() == false)
        {
          return;
        }
      }

      ProgressiveWork work = new ProgressiveWork();
      work.ProgressText = MessageTable.ProgressMessage;
      work.TitleText = MessageTable.Title;

      try
      {
        // changeReliabilityMode is handed to ProgressiveWork together with the progress and title
        // texts set above.
        work.Run(changeReliabilityMode, null);
      }
      finally
      {
        // Placed in finally, so all media are rechecked even when the work throws.
        AbstractDriveCheck.ReCheckAllMedia();
      }
    }

    private ProgressiveWork.ExecuteResult changeReliabilityMode(ProgressiveWork.ProgressCallback callback)
    {
      bool isFailure = false;
      ProgressiveWork.ExecuteResult progressiveResult = new ProgressiveWork.ExecuteResult();
      MediaInformation mediaInformation = new MediaInformation();
      try
      {
        DateTime start = DateTime.Now;
        // Set for the whole change and cleared in finally, whatever the outcome.
        DriveChecker.Locked = true;
        isFailure = (drive.ChangeReliabilityMode(newMode,
          delegate(uint percent)
          {
            // Reports progress against a fixed maximum of 100, passing the drive's percent
            // unchanged.
            callback.Invoke(100, (int)percent, null);
            return true;
          },
          mediaInformation) == false);
        DateTime end = DateTime.Now;
        // Elapsed time is logged only when the PerformanceDebugMode setting is on. A missing value
        // counts as false.
        if (SettingManager.GetValueDefault(Registry.PerformanceDebugMode, false) == true)
        {
          string message = string.Format("execution time : {0}ms", (end - start).TotalMilliseconds);
          SxSDebugLog.WriteLine(message, message);
        }
      }
      catch (Exception exp)
      {
        SxSDebugLog.WriteLine(exp.ToString());
        isFailure = true;
      }
      finally
      {
        DriveChecker.Locked = false;
      }

      if (isFailure == true)
      {
        // A false return from ChangeReliabilityMode or any exception lands here. Failure results
        // carry the 5200 code, while success sets no code.
        progressiveResult.Type = ProgressiveWork.ExecuteResultType.Fail;
        progressiveResult.Message = MessageTable.FailureMessage;
        progressiveResult.Code = ErrorCode.Failure;
      }
      else
      {
        // Only on success does the drive item receive the media information filled in by the call
        // and a fresh DriveInfo. On failure both are left as they were.
        drive.MediaInformationInstance = mediaInformation;
        drive.DriveInfoInstance = getDriveInfo();
        progressiveResult.Type = ProgressiveWork.ExecuteResultType.Success;
        progressiveResult.Message = MessageTable.SuccessMessage;
      }

      return progressiveResult;
    }
  }
}
