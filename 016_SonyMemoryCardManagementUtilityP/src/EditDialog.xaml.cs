/*
 * A WPF dialog that edits one stored media record's name, comment and up to three free-column
 * values. A constructor loads the record, either as passed in or by searching for its name and
 * reading it through DataManagementLib, then fills the fixed controls. On Loaded it fetches the
 * localized strings, labels the controls and appends the free-column rows and then the comment
 * rows to InfoGrid. OK works in two stages driven by confirmationViewFlg. The first press
 * validates the input and switches to a read-only confirmation view. The second press writes the
 * edits back with DataManagementLib.Update and raises the edit event. Cancel steps back from
 * confirmation or closes the dialog.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sony.MemoryCardManagementUtility.PSZ.DataManagement;
using Sony.MemoryCardManagementUtility.ProUI;
using static Sony.MemoryCardManagementUtility.PSZ.Main.Main;


namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
	/// <summary>
	/// EditDialog.xaml の相互作用ロジック
	/// </summary>
	public partial class EditDialog : Window
	{
		/// <summary>
		/// Height of the comment label row and of each free-column text-box row.
		/// </summary>
		private const double DEF_ROW_HEIGHT = 28;
		/// <summary>
		/// Height of each free-column label row and of each free-column text box, so a 24-pixel box
		/// sits inside a 28-pixel row.
		/// </summary>
		private const double DEF_CONTROL_HEIGHT = 24;
		private const double DEF_LABEL_ROW_HEIGHT = 24;
		private const int FREECOLUMN_VAL_MAXLENGTH = 16;

		/// <summary>
		/// Height of the row that holds the comment text box.
		/// </summary>
		private const double ROW_HEIGTH_COMMENT = 75;

		/// <summary>
		/// Every control added from code spans three grid columns.
		/// </summary>
		private const int COLUMN_SPAN = 3;

		/// <summary>メディア情報編集画面表示用コメント欄</summary>
		private System.Windows.Controls.Label labelComment;
		/// <summary>
		/// The record being edited. Its Data is overwritten with the entered values on the second
		/// OK press, just before Update.
		/// </summary>
		private DiskInformation currentDiskInformation;
		/// <summary>
		/// Created here rather than in XAML, so SetControlContent can fill it before
		/// SetCommentControls places it in the grid on Loaded.
		/// </summary>
		private TextBoxComment textBoxComment = new TextBoxComment();
		/// <summary>
		/// Free-column text boxes keyed by column number 0 to 2. SetControls fills it, and IsValid,
		/// ChangeConfirmationView and CheckFreeColumnInputResult read it.
		/// </summary>
		private Dictionary<byte, TextBoxFreeColumn> tboxDictonary = new Dictionary<byte, TextBoxFreeColumn>();

		#region satellitemessage

		/// <summary>
		/// メディア情報編集画面のタイトル 
		/// </summary>
		private string DIALOG_TITLE_EDIT_REGIST_INFO;

		/// <summary>
		/// 編集確認メッセージ
		/// </summary>
		private string CONFIRM_MSG_EDIT_REGIST_INFO;

		/// <summary>
		/// メディア情報編集完了
		/// </summary>
		private string MSG_FINISH_EDIT_REGIST_INFO;

		/// <summary>
		/// エラーメッセージ：メディア名重複エラー
		/// </summary>
		private string ERR_MSG_DUPLEX_MEDIA_NAME;

		/// <summary>
		/// エラーメッセージ：メディア名Lengthオーバーエラー
		/// </summary>
		private string ERR_MSG_LIMIT_OVER_MEDIA_NAME;

		/// <summary>
		/// エラーメッセージ：コメントLengthオーバーエラー
		/// </summary>
		private string ERR_MSG_LIMIT_OVER_COMMENT;

		/// <summary>
		/// エラーメッセージ：メディア情報編集処理失敗 
		/// </summary>
		private string ERR_MSG_FAIL_TO_EDIT;

		/// <summary>
		/// エラーメッセージ：非対応メディア
		/// </summary>
		private string STR_NO_SUPPORT;

		/// <summary>
		/// メディア名
		/// </summary>
		private string LABEL_TITLE_MEDIANAME;

		/// <summary>
		/// シリーズ
		/// </summary>
		private string LABEL_TITLE_SERIES;

		/// <summary>
		/// 機種名
		/// </summary>
		private string LABEL_TITLE_MODELNAME;

		/// <summary>
		/// 最終更新日時
		/// </summary>
		private string LABEL_TITLE_LASTESTMEDIA_INFO;

		/// <summary>
		/// 更新日時
		/// </summary>
		private string LABEL_TITLE_LASTUPDATE;

		/// <summary>
		/// 登録日時
		/// </summary>
		private string LABEL_TITLE_REGISTERED_DATE;

		/// <summary>
		/// コメント
		/// </summary>
		private string LABEL_TITLE_COMMENT;

		/// <summary>
		/// 情報編集画面 OKボタン
		/// </summary>
		private string BUTTON_CONTENT_OK;

		/// <summary>
		/// 情報編集画面 中断ボタン
		/// </summary>
		private string BUTTON_CONTENT_CANCEL;

		/// <summary>
		/// エラーメッセージ：文字列長オーバー
		/// </summary>
		private string ERRMSG_OVER_STR_LENGTH;

		/// <summary>
		/// アプリケーション名
		/// </summary>
		private string APPLICATION_TITLE;

		#endregion satellitemessage

		/// <summary>
		/// 確認画面表示フラグ
		/// </summary>
		private bool confirmationViewFlg;

		#region コンストラクタ

		/// <summary>
		/// Takes a record that was already read, so no search takes place.
		/// </summary>
		public EditDialog( DiskInformation information )
		{
			InitializeComponent();

			this.Initialize( information );

			// Owner must be set on the main window's dispatcher thread, so the assignment is
			// marshalled with Invoke when this code runs on another thread.
			if (System.Windows.Application.Current.MainWindow.Dispatcher.CheckAccess())
			{
				this.Owner = System.Windows.Application.Current.MainWindow;
			}
			else
			{
				System.Windows.Application.Current.MainWindow.Dispatcher.Invoke(() =>
				{
					this.Owner = System.Windows.Application.Current.MainWindow;
				});
			}

		}

		/// <summary>
		/// Looks the record up by media name. The owner is set the same way as in the other
		/// constructor.
		/// </summary>
		public EditDialog( string mediaName )
		{
			InitializeComponent();

			this.Initialize( mediaName );

			if (System.Windows.Application.Current.MainWindow.Dispatcher.CheckAccess())
			{
				this.Owner = System.Windows.Application.Current.MainWindow;
			}
			else
			{
				System.Windows.Application.Current.MainWindow.Dispatcher.Invoke(() =>
				{
					this.Owner = System.Windows.Application.Current.MainWindow;
				});
			}
		}

		#endregion

		/// <summary>
		/// SatelliteMessageの取得
		/// </summary>
		private void GetSatteliteMessage()
		{
			// These fields must be filled before SetControlText and IsValid read them, which is
			// why EditDlg_Loaded calls this first.
			DIALOG_TITLE_EDIT_REGIST_INFO = SatelliteMessage.GetMessage( "NormalMsg_01_0000_0004" );
			ERR_MSG_DUPLEX_MEDIA_NAME = SatelliteMessage.GetMessage( "ErrorMsg_01_0000_0001" );
			ERR_MSG_LIMIT_OVER_MEDIA_NAME = SatelliteMessage.GetMessage( "ErrorMsg_01_0000_0002" );
			ERR_MSG_LIMIT_OVER_COMMENT = SatelliteMessage.GetMessage( "ErrorMsg_01_0000_0003" );
			CONFIRM_MSG_EDIT_REGIST_INFO = SatelliteMessage.GetMessage( "NormalMsg_01_0000_0010" );
			ERR_MSG_FAIL_TO_EDIT = SatelliteMessage.GetMessage( "ErrorMsg_01_0000_0005" );
			MSG_FINISH_EDIT_REGIST_INFO = SatelliteMessage.GetMessage( "NormalMsg_01_0000_0011" );
			STR_NO_SUPPORT = SatelliteMessage.GetMessage( "NormalMsg_01_FFFF_0000" );
			LABEL_TITLE_MEDIANAME = SatelliteMessage.GetMessage( "NormalMsg_01_FFFF_0001" );
			LABEL_TITLE_SERIES = SatelliteMessage.GetMessage( "NormalMsg_01_FFFF_0002" );
			LABEL_TITLE_MODELNAME = SatelliteMessage.GetMessage( "NormalMsg_01_FFFF_0003" );
			LABEL_TITLE_LASTESTMEDIA_INFO = SatelliteMessage.GetMessage( "NormalMsg_01_FFFF_0005" );
			LABEL_TITLE_LASTUPDATE = SatelliteMessage.GetMessage( "NormalMsg_01_FFFF_0006" );
			LABEL_TITLE_REGISTERED_DATE = SatelliteMessage.GetMessage( "NormalMsg_01_FFFF_0007" );
			LABEL_TITLE_COMMENT = SatelliteMessage.GetMessage( "NormalMsg_01_FFFF_0009" );
			BUTTON_CONTENT_OK = SatelliteMessage.GetMessage( "NormalMsg_00_0000_0009" );
			BUTTON_CONTENT_CANCEL = SatelliteMessage.GetMessage( "NormalMsg_00_0000_000A" );
			APPLICATION_TITLE = SatelliteMessage.GetMessage( "NormalMsg_00_0000_0000" );
			ERRMSG_OVER_STR_LENGTH = SatelliteMessage.GetMessage( "ErrorMsg_01_0100_0000" );
		}


		/// <summary>
		/// 各コントロールに文字列を代入
		/// </summary>
		private void SetControlText()
		{
			this.labelMediaName.Content = LABEL_TITLE_MEDIANAME;
			this.labelModelName.Content = LABEL_TITLE_MODELNAME;
			this.labelRegistereddate.Content = LABEL_TITLE_REGISTERED_DATE;
			this.labelSeries.Content = LABEL_TITLE_SERIES;
			this.labelLastestDiskInfo.Content = LABEL_TITLE_LASTESTMEDIA_INFO;
			// The comment label is created here rather than in XAML. SetCommentControls adds it to
			// the grid, so this must run first.
			this.labelComment = CreateLabel( LABEL_TITLE_COMMENT );

			this.labelConfirmText.Text = CONFIRM_MSG_EDIT_REGIST_INFO;
			this.Title = DIALOG_TITLE_EDIT_REGIST_INFO;

			this.buttonOK.Content = BUTTON_CONTENT_OK;
			this.buttonCancel.Content = BUTTON_CONTENT_CANCEL;


		}

		/// <summary>
		/// メディア選択の情報を取得して初期化処理を行う
		/// </summary>
		private void Initialize( string mediaName )
		{
			// If the search or the read fails, the controls are left unfilled.
			if ( this.SetCurrentMediaInformation( mediaName ) )
			{
				this.SetControlContent();
			}
		}

		/// <summary>
		/// Uses the given record as is; no lookup happens.
		/// </summary>
		private void Initialize(DiskInformation information)
		{
			currentDiskInformation = information;

			this.SetControlContent();
		}

		/// <summary>
		/// 各コントロールに値を代入
		/// </summary>
		private void SetControlContent()
		{
			// Requires currentDiskInformation to be set. The model, series and date values are
			// only shown as labels and cannot be edited.
			this.textBoxMediaName.Text = currentDiskInformation.Data.Name;
			this.textBoxMediaName.IsInput = true;
			this.labelModelNameValue.Content = currentDiskInformation.Data.ModelName;
			this.labelSeriesValue.Content = currentDiskInformation.Data.Series;
			// Both timestamps are formatted through SatelliteMessage.GetDateString.
			this.labelRegistereddateValue.Content = SatelliteMessage.GetDateString( currentDiskInformation.Data.RegisteredDateDetail );
			this.labelLastestDiskInfoValue.Content = SatelliteMessage.GetDateString( currentDiskInformation.Data.LastUpdatedDetail );

			this.textBoxComment.Text = currentDiskInformation.Data.Comment;
			this.textBoxComment.IsInput = true;
		}

		/// <summary>
		/// 入力されている値の検証
		/// </summary>
		/// <returns></returns>
		private bool IsValid()
		{
			// Checks run in order: name, then comment, then each free column. The first failure
			// shows its message and error code and returns false, so later checks are skipped.
			if ( textBoxMediaName.IsValid == false )
			{
				// メディア名バリデーションエラー時エラー出力
				SxSErrorMessageBox.Show( DIALOG_TITLE_EDIT_REGIST_INFO, string.Format( ERR_MSG_LIMIT_OVER_MEDIA_NAME, 32 ), "0002" );

				return false;
			}


			if ( textBoxComment.IsValid == false )
			{
				// コメントバリデーションエラー時エラー出力
				SxSErrorMessageBox.Show( DIALOG_TITLE_EDIT_REGIST_INFO, string.Format( ERR_MSG_LIMIT_OVER_COMMENT, 256 ), "0003" );

				return false;
			}

			if ( tboxDictonary != null && tboxDictonary.Values.Count != 0 )
			{
				foreach ( var item in tboxDictonary.Values )
				{
					// Tag holds the column header set in SetControls. A null Tag is replaced so
					// that Tag.ToString() below cannot throw.
					if ( item.Tag == null )
					{
						item.Tag = string.Empty;
					}

					// The message is formatted with the failing column's header and 32.
					if ( item.IsValid == false )
					{
						// フリーカラム値 文字列長エラー
						string message = string.Format(
							ERRMSG_OVER_STR_LENGTH,
							item.Tag.ToString(),
							32 );
						
						SxSErrorMessageBox.Show( DIALOG_TITLE_EDIT_REGIST_INFO, message, "0007" );
						return false;
					}
				}
			}

			return true;
		}


		/// <summary>
		/// 現在編集中のメディア情報を取得、確認する
		/// </summary>
		/// <returns></returns>
		private bool SetCurrentMediaInformation( string mediaName )
		{
			// Search fills index, which Read then uses. The result is true only if both calls
			// succeed.
			ushort index = 0;

			if ( DataManagementLib.Search( mediaName, ref index ) == false )
			{
				return false;
			}

			return DataManagementLib.Read( index, ref currentDiskInformation );
		}


		/// <summary>
		/// 各テキストボックスを活性/ 非活性へ変換する
		/// 確認画面表示時の文字メッセージ制御
		/// Information画像の表示非表示制御
		/// </summary>
		private void ChangeConfirmationView()
		{
			// Every editable box follows confirmationViewFlg: read-only and not focusable in the
			// confirmation view, editable otherwise. The confirm text and information image are
			// visible only in that view; Hidden keeps their layout space.
			this.textBoxMediaName.IsReadOnly = confirmationViewFlg == true ? true : false;
			this.textBoxMediaName.Focusable = !this.textBoxMediaName.IsReadOnly;

			this.textBoxComment.IsReadOnly = this.textBoxMediaName.IsReadOnly;
			this.textBoxComment.Focusable = this.textBoxMediaName.Focusable;

			foreach ( var item in tboxDictonary.Values )
			{
				item.IsReadOnly = this.textBoxMediaName.IsReadOnly;
				item.Focusable = this.textBoxMediaName.Focusable;
			}

			this.labelConfirmText.Visibility = this.textBoxMediaName.IsReadOnly == true ? Visibility.Visible : Visibility.Hidden;
			this.InformationImage.Visibility = this.labelConfirmText.Visibility;

		}


		/// <summary>
		/// OKボタン押下時の動作
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonOK_Click( object sender, RoutedEventArgs e )
		{
			// Validation runs on both the first and the second press.
			if ( IsValid() == false )
			{
				return;
			}

			ushort index = 0;

			// First press. An unchanged name goes straight to confirmation. A changed name that
			// Search finds is a duplicate error unless PSZDataManagement.IsNewRegist(index) is
			// true, in which case confirmation is shown.
			if ( confirmationViewFlg == false )
			{

				// 現在と同じメディア名の場合、確認画面より入力待ち
				if ( currentDiskInformation.Data.Name == textBoxMediaName.Text )
				{
					confirmationViewFlg = true;
					ChangeConfirmationView();
				}
				else
				{
                    // 元のメディア名でなかった場合、登録されている他のメディア名かどうかを取得
					if ( DataManagementLib.Search( textBoxMediaName.Text, ref index ) == true )
					{
						// 登録されている情報レジストリ中のメディア名の場合はメディア名重複エラー
						if ( PSZDataManagement.IsNewRegist( index ) == false )
						{
							SxSErrorMessageBox.Show( DIALOG_TITLE_EDIT_REGIST_INFO, ERR_MSG_DUPLEX_MEDIA_NAME, "0001" );
						}
						else
						{
                            // 上記以外の場合は確認画面を表示
							confirmationViewFlg = true;
							ChangeConfirmationView();
						}
					}
				}
			}
			else
			{
				// Second press. EditDlg_Closing is unhooked so that it cannot overwrite the
				// DialogResult set below with false when the window closes.
				this.Closing -= EditDlg_Closing;
				// The old name is kept because the record is located by it after Name is
				// overwritten, and the edit event reports both names.
				string oldMediaName = currentDiskInformation.Data.Name;

				// 情報を更新する為の値をセットする
				currentDiskInformation.Data.Name = textBoxMediaName.Text;
				currentDiskInformation.Data.Comment = textBoxComment.Text;

				// Copies the free-column text boxes into Data before the update.
				CheckFreeColumnInputResult();

				// If the record can no longer be found under its old name, an error is shown and
				// the dialog ends with DialogResult false.
				if (DataManagementLib.Search(oldMediaName, ref index) == false)
				{
					SxSDebugLog.WriteLine( this.ToString() + "buttonOK_Click] Fail to get target index." );
					SxSDebugLog.WriteLine( currentDiskInformation.ToString() );

					SxSErrorMessageBox.Show( DIALOG_TITLE_EDIT_REGIST_INFO, ERR_MSG_FAIL_TO_EDIT, "0005" );
					DialogResult = false;
					return;
				}
				// 値の更新を行う
				if (DataManagementLib.Update( index, currentDiskInformation) == true)
				{

					// On success, the completion message is shown, the old and new names are
					// raised as an edit event, and DialogResult true ends the dialog.
					SxSMessageBox.Show( DIALOG_TITLE_EDIT_REGIST_INFO, MSG_FINISH_EDIT_REGIST_INFO, SxSMessageBox.SxSMessageBoxButton.OK, SxSMessageBox.SxSMessageIcon.Information );

					Main.RaiseEditMediaInformationEvent( oldMediaName, currentDiskInformation.Data.Name );
					DialogResult = true;
				}
				else
				{
					// If the update fails, the failure is logged, two error boxes are shown, and
					// the application shuts down.
					SxSDebugLog.WriteLine( this.ToString() + "buttonOK_Click] Fail to Update result of edit." );
					SxSDebugLog.WriteLine( currentDiskInformation.ToString() );

					SxSErrorMessageBox.Show( DIALOG_TITLE_EDIT_REGIST_INFO, ERR_MSG_FAIL_TO_EDIT, "0005" );
					SxSErrorMessageBox.Show( APPLICATION_TITLE, string.Empty, "9999" );
					((App)System.Windows.Application.Current).Shutdown();
				}
			}
		}


		/// <summary>
		/// Cancelボタン押下時動作
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonCancel_Click( object sender, RoutedEventArgs e )
		{

			// In the confirmation view, Cancel only returns to the editable view and leaves the
			// dialog open.
			if ( confirmationViewFlg == true )
			{
				confirmationViewFlg = false;
				ChangeConfirmationView();
				return;
			}

			// Unhooked for the same reason as in OK, then the window is closed.
			this.Closing -= EditDlg_Closing;
			this.Close();
		}

		private void EditDlg_Loaded( object sender, RoutedEventArgs e )
		{
			// Unhooked so that setup runs only once. Order matters: messages before texts;
			// SetControlText creates labelComment before SetCommentControls uses it; free-column
			// rows come before the comment rows, so the comment sits last.
			this.Loaded -= EditDlg_Loaded;
			this.GetSatteliteMessage();
			this.SetControlText();
			this.SetFreeColumnControls();
			this.SetCommentControls();

		}

		/// <summary>
		/// Any close that did not unhook this handler, such as the window's close button, ends the
		/// dialog with DialogResult false.
		/// </summary>
		private void EditDlg_Closing( object sender, CancelEventArgs e )
		{
			DialogResult = false;
		}

		private void SetCommentControls()
		{
			// Appends two rows: a 28-pixel label row and a 75-pixel text-box row. After each Add,
			// Count - 1 is the new row's index, so a grid with N rows puts the label at N and the
			// box at N + 1.
			RowDefinition rd = new RowDefinition();
			rd.Height = new GridLength( DEF_ROW_HEIGHT, GridUnitType.Pixel );

			this.InfoGrid.RowDefinitions.Add( rd );
			this.SetGridLoacation( this.labelComment, this.InfoGrid.RowDefinitions.Count - 1, 0, COLUMN_SPAN );

			rd = new RowDefinition();
			rd.Height = new GridLength( ROW_HEIGTH_COMMENT, GridUnitType.Pixel );
			this.InfoGrid.RowDefinitions.Add( rd );

			this.SetGridLoacation( this.textBoxComment, this.InfoGrid.RowDefinitions.Count - 1, 0, COLUMN_SPAN );

			this.InfoGrid.Children.Add( labelComment );
			this.InfoGrid.Children.Add( this.textBoxComment );

		}

		/// <summary>
		/// Textboxに入力された値を確認
		/// </summary>
		private void CheckFreeColumnInputResult()
		{
			CommonField commonFieldData = null;
			DataManagementLib.ReadCommonField( ref commonFieldData );

			// Only columns that got a text box, meaning their header name was non-empty, are
			// copied. The other free columns keep their stored values.
			if ( tboxDictonary.ContainsKey( 0 ) )
			{
				currentDiskInformation.Data.FreeColumn0 = tboxDictonary[0].Text;
			}
			if ( tboxDictonary.ContainsKey( 1 ) )
			{
				currentDiskInformation.Data.FreeColumn1 = tboxDictonary[1].Text;
			}
			if ( tboxDictonary.ContainsKey( 2 ) )
			{
				currentDiskInformation.Data.FreeColumn2 = tboxDictonary[2].Text;
			}
		}

		/// <summary>
		/// フリーカラムの表示
		/// </summary>
		private void SetFreeColumnControls()
		{
			// A free column gets controls only when its header name in the common field is not
			// empty. Columns are added in order 0, 1, 2, so their rows stack in that order.
			CommonField commonFieldData = null;
			DataManagementLib.ReadCommonField( ref commonFieldData );

			if ( commonFieldData.FreeColumnName0 != string.Empty )
			{
				SetControls( commonFieldData.FreeColumnName0, currentDiskInformation.Data.FreeColumn0, 0 );
			}

			if ( commonFieldData.FreeColumnName1 != string.Empty )
			{
				SetControls( commonFieldData.FreeColumnName1, currentDiskInformation.Data.FreeColumn1, 1 );
			}

			if ( commonFieldData.FreeColumnName2 != string.Empty )
			{
				SetControls( commonFieldData.FreeColumnName2, currentDiskInformation.Data.FreeColumn2, 2 );
			}
		}

		/// <summary>
		/// 引数の値を表示
		/// </summary>
		/// <param name="labelHeader"></param>
		/// <param name="textboxValue"></param>
		/// <param name="FreeColumnNum"></param>
		private void SetControls( string labelHeader, string textboxValue, byte FreeColumnNum )
		{
			// Each column appends a 24-pixel label row and a 28-pixel text-box row, with both
			// controls spanning three columns.
			RowDefinition rd = new RowDefinition();
			rd.Height = new GridLength( DEF_CONTROL_HEIGHT, GridUnitType.Pixel );

			this.InfoGrid.RowDefinitions.Add( rd );
			Label label = CreateLabel( labelHeader );
			this.SetGridLoacation( label, this.InfoGrid.RowDefinitions.Count - 1, 0, COLUMN_SPAN );

			rd = new RowDefinition();
			rd.Height = new GridLength( DEF_ROW_HEIGHT, GridUnitType.Pixel );
			this.InfoGrid.RowDefinitions.Add( rd );

			TextBoxFreeColumn tbox = CreateTextBox( textboxValue, this.InfoGrid.RowDefinitions.Count - 1, 0 );
			tbox.IsInput = true;
			// The header stored in Tag is what IsValid puts into its length error message.
			tbox.Tag = labelHeader;

			this.InfoGrid.Children.Add( label );
			this.InfoGrid.Children.Add( tbox );
			// Dictionary.Add throws on a duplicate key. SetFreeColumnControls passes each column
			// number once.
			this.tboxDictonary.Add( FreeColumnNum, tbox );
		}




		/// <summary>
		/// コントロールを表示する位置を設定
		/// </summary>
		/// <param name="ctrl"></param>
		/// <param name="SetRowIndex"></param>
		/// <param name="SetColIndex"></param>
		
		private void SetGridLoacation(Control ctrl, int SetRowIndex, int SetColIndex)
		{
			// Sets the grid row and column without touching the column span.
			Grid.SetColumn(ctrl, SetColIndex);
			Grid.SetRow(ctrl, SetRowIndex);
		}
		
		/// <summary>
		/// コントロールをSetRowIndexとSetColIndex同士で結合する
		/// </summary>
		/// <param name="ctrl"></param>
		/// <param name="SetRowIndex"></param>
		/// <param name="SetColIndex"></param>
		/// <param name="SetColSpan"></param>
		private void SetGridLoacation(Control ctrl, int SetRowIndex, int SetColIndex, int SetColSpan)
		{
			// Same as the overload above, plus a column span.
			Grid.SetColumn(ctrl, SetColIndex);
			Grid.SetRow(ctrl, SetRowIndex);
			Grid.SetColumnSpan(ctrl, SetColSpan);
		}

		/// <summary>
		/// 文字を入れたLabelの取得
		/// </summary>
		/// <param name="Text"></param>
		/// <returns></returns>
		private Label CreateLabel(string Text)
		{
			// Labels are 24 pixels high, top-left aligned, with grey 12-point text.
			return new Label()
			{
				Content = Text,
				VerticalAlignment = VerticalAlignment.Top,
				HorizontalAlignment= HorizontalAlignment.Left,
				Height = DEF_LABEL_ROW_HEIGHT,
				Foreground = new SolidColorBrush( Color.FromRgb(129, 129, 129)),
				FontSize = 12, 
				HorizontalContentAlignment = HorizontalAlignment.Left, 
				VerticalContentAlignment = VerticalAlignment.Center
			};
		}

		/// <summary>
		/// Places the label in a single grid cell through the three-argument SetGridLoacation.
		/// </summary>
		private Label CreateLabel(string Text, int SetRowIndex, int SetColIndex)
		{
			Label l = CreateLabel(Text);

			SetGridLoacation(l, SetRowIndex, SetColIndex);

			return l;
		}

		/// <summary>
		/// 文字を入れたTexxtboxの取得
		/// </summary>
		/// <param name="Text"></param>
		/// <returns></returns>
		private TextBoxFreeColumn CreateTextBox( string Text , int SetRowIndex, int SetColIndex)
		{
			// The box wraps its text, stretches horizontally and spans three columns.
			TextBoxFreeColumn l = new TextBoxFreeColumn()
			{
				VerticalAlignment = VerticalAlignment.Top,
				HorizontalAlignment = HorizontalAlignment.Stretch,
				VerticalContentAlignment = VerticalAlignment.Center,
				HorizontalContentAlignment = HorizontalAlignment.Left,
				Height = DEF_CONTROL_HEIGHT,
				FontSize = 12, 
				TextWrapping = TextWrapping.Wrap,
				Text = Text
			};

			SetGridLoacation(l, SetRowIndex, SetColIndex, COLUMN_SPAN);

			return l;
		}
	}
}
