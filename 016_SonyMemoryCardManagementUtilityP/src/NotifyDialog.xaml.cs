/*
 * Shows a modal message window with text, optional caution and error icons, and either one button
 * or a pair of buttons, owned by the application's main window when that can be set. Closing
 * through the left button with a follow-up window given makes the close handlers possibly call
 * WindowController.ChangeWindowVisible. It then shows that follow-up window modally and stores its
 * result in DialogController.Result. The right button stores false instead.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Security;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using Sony.MemoryCardManagementUtility.ProUI;
using static Sony.MemoryCardManagementUtility.PSZ.Main.Main;

namespace Sony.MemoryCardManagementUtility.PSZ.Main;

public partial class NotifyDialog : Window, IComponentConnector
{
	/// <summary>
	/// Follow-up window shown modally after this one closes through the left button; it stays null
	/// for the constructors that take none.
	/// </summary>
	private Window nextDialog;

	private const int COLUMN_INDEX_ICON_AREA = 0;

	/// <summary>
	/// Set before Close so the close handlers can tell the left-button path apart. It is reset only
	/// after the follow-up dialog's ShowDialog returns without throwing.
	/// </summary>
	private bool buttonLeftClicked;

	private void CommonInitialize(string ShowText)
	{
		InitializeComponent();
		textDescription.Text = ShowText;
		try
		{
			// Owner is set on the main window's dispatcher thread; Invoke blocks until that thread
			// has done it.
			if (System.Windows.Application.Current.MainWindow.Dispatcher.CheckAccess())
			{
				base.Owner = System.Windows.Application.Current.MainWindow;
			}
			else
			{
				System.Windows.Application.Current.MainWindow.Dispatcher.Invoke((Action)delegate
				{
					base.Owner = System.Windows.Application.Current.MainWindow;
				});
			}
		}
		catch (Exception)
		{
			SxSDebugLog.WriteLine(ToString() + "] Fail to set owner window.");
			// On failure the dialog has no owner and is centred on screen; the close handlers
			// check Owner for null.
			base.Owner = null;
			base.WindowStartupLocation = WindowStartupLocation.CenterScreen;
		}
		base.Title = SatelliteMessage.GetMessage("NormalMsg_00_0000_0000");
		singleButton.Content = SatelliteMessage.GetMessage("NormalMsg_00_0000_0009");
		// Both layouts show the same caption for their left or only button.
		buttonOk.Content = singleButton.Content;
		buttonCancel.Content = SatelliteMessage.GetMessage("NormalMsg_00_0000_000A");
	}

	public NotifyDialog(string ShowText, Window NextDialog)
	{
		CommonInitialize(ShowText);
		nextDialog = NextDialog;
		CheckToShowIcon(ShowCautionIcon: false, ShowErrorIcon: false);
	}

	public NotifyDialog(string ShowText, Window NextDialog, bool ShowCautionIcon, bool ShowErrorIcon)
	{
		CommonInitialize(ShowText);
		nextDialog = NextDialog;
		CheckToShowIcon(ShowCautionIcon, ShowErrorIcon);
	}

	/// <summary>
	/// Without a follow-up window only the single button is shown, and the close handlers never
	/// open another dialog.
	/// </summary>
	public NotifyDialog(string ShowText)
	{
		CommonInitialize(ShowText);
		bothButtonGrid.Visibility = Visibility.Collapsed;
		singleButtonGrid.Visibility = Visibility.Visible;
		CheckToShowIcon(ShowCautionIcon: false, ShowErrorIcon: false);
	}

	public NotifyDialog(string ShowText, bool ShowCautionIcon, bool ShowErrorIcon)
	{
		CommonInitialize(ShowText);
		bothButtonGrid.Visibility = Visibility.Collapsed;
		singleButtonGrid.Visibility = Visibility.Visible;
		CheckToShowIcon(ShowCautionIcon, ShowErrorIcon);
	}

	private void CheckToShowIcon(bool ShowCautionIcon, bool ShowErrorIcon)
	{
		if (ShowCautionIcon)
		{
			cautionIconImage.Visibility = Visibility.Visible;
		}
		if (ShowErrorIcon)
		{
			errorIconImage.Visibility = Visibility.Visible;
		}
		if (!ShowCautionIcon && !ShowErrorIcon)
		{
			// With neither icon, the icon column shrinks to zero pixels so the text takes its
			// width.
			MainGrid.ColumnDefinitions[COLUMN_INDEX_ICON_AREA].Width = new GridLength(0.0, GridUnitType.Pixel);
		}
	}

	private void SystemEvents_UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
	{
		if (e.Category == UserPreferenceCategory.Desktop)
		{
			int width = Screen.PrimaryScreen.WorkingArea.Width;
			int height = Screen.PrimaryScreen.WorkingArea.Height;
			// Moves the window to the bottom-right corner of the primary screen's working area
			// when desktop settings change. Width and height are truncated to whole pixels.
			base.Left = width - (int)base.Width;
			base.Top = height - (int)base.Height;
		}
	}

	private void NotifyDlg_Closing(object sender, CancelEventArgs e)
	{
		if (buttonLeftClicked && nextDialog != null && base.Owner != null && !base.Owner.ShowInTaskbar)
		{
			WindowController.ChangeWindowVisible();
		}
	}

	private void NotifyDlg_Closed(object sender, EventArgs e)
	{
		if (buttonLeftClicked && nextDialog != null)
		{
			// The owner's ShowInTaskbar is read only when an owner exists; Owner is null when
			// setting it failed in CommonInitialize.
			if (base.Owner != null && !base.Owner.ShowInTaskbar)
			{
				WindowController.ChangeWindowVisible();
			}
			try
			{
				// The follow-up dialog's result replaces this dialog's outcome. An exception from
				// ShowDialog is swallowed and leaves buttonLeftClicked set.
				DialogController.Result = nextDialog.ShowDialog();
				buttonLeftClicked = false;
			}
			catch (Exception)
			{
			}
		}
	}

	private void buttonRight_Click(object sender, RoutedEventArgs e)
	{
		// Records the time of the cancel in DriveChecker before reporting false.
		DriveChecker.LastSerNoEx_Time = DateTime.Now;
		string text = $": buttonRight_Click]登録確認ダイアログでキャンセルした。";
		SxSDebugLog.WriteLine(ToString() + text, null);
		DialogController.Result = false;
		Close();
	}

	private void buttonLeft_Click(object sender, RoutedEventArgs e)
	{
		buttonLeftClicked = true;
		Close();
	}
}
