/*
 * Shows a modal message dialog whose button layout and icon come from the SxSMessageBox enums,
 * with an optional top message, custom button captions and text brushes. Every other constructor
 * chains down to the four-argument one, which loads the XAML, stores the title, message, button
 * and icon, and makes the main window the owner. The owner-taking overloads then either replace
 * that owner or switch to screen-centered startup. Nothing reaches the controls until
 * Window_Loaded runs SetContent, SetButton and SetIcon in that order. The left or single OK button
 * yields true and the right or cancel button yields false.
 */
using System;

using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Sony.MemoryCardManagementUtility
{
    /// <summary>
    /// CustomMessageBox.xaml の相互作用ロジック
    /// </summary>
    public partial class CustomMessageBox : Window
    {

        /// <summary>
        /// Shared captions used whenever no per-dialog caption is passed; they stay String.Empty
        /// until assigned, which SxSMessageBox.Initilize does.
        /// </summary>
        private static string _OKButtonContent = String.Empty;

        private static string _CancelButtonContent = String.Empty;

        public static string OKButtonContent
        {
            get { return CustomMessageBox._OKButtonContent; }
            set { CustomMessageBox._OKButtonContent = value; }
        }

        public static string CancelButtonContent
        {
            get { return CustomMessageBox._CancelButtonContent; }
            set { CustomMessageBox._CancelButtonContent = value; }
        }

        private string _title;
        private string _message;
        private System.Windows.Media.Brush _messageBrush;
        
        private SxSMessageBox.SxSMessageBoxButton _button;
        private SxSMessageBox.SxSMessageIcon _icon;

        /// <summary>
        /// Null means use the default: the shared captions for the buttons, a collapsed top
        /// message, or the XAML foreground for the brushes.
        /// </summary>
        private string _leftButtonContent;
        private string _rightButtonContent;
        private string _topMessage;
        private System.Windows.Media.Brush _topMessageBrush;

        private const int COLUMN_INDEX_ICON_AREA = 0;

        public CustomMessageBox(string Title, string Message, SxSMessageBox.SxSMessageBoxButton Button, SxSMessageBox.SxSMessageIcon Icon)
        {

            InitializeComponent();

            _title = Title;
            _message = Message;
            _button = Button;
            _icon = Icon;

            // The main window is checked through its own dispatcher; from another thread the owner
            // assignment runs synchronously there through Invoke.
            if (Application.Current.MainWindow.Dispatcher.CheckAccess())
            {
                SetWindowOwner();
            }
            else
            {
                Application.Current.MainWindow.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            SetWindowOwner();
                        }
                    )
                );
            }
        }

        /// <summary>
        /// WindowのOwnerを設定する
        /// </summary>
        private void SetWindowOwner()
        {
            // A failure to set the owner is only logged, so construction goes on.
            try
            {
                Owner = Application.Current.MainWindow;
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(this.ToString() + "] Fail to set owner.");
                SxSDebugLog.WriteLine(e.ToString());
            }
        }
        /// <summary>
        /// WindowのOwnerを設定する
        /// </summary>
        /// <param name="owner">WindowのOwnerとなるWindow</param>
        private void SetWindowOwner(Window owner)
        {
            try
            {
                Owner = owner;
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(this.ToString() + "] Fail to set owner.");
                SxSDebugLog.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// 所有ウィンドウを設定するCustomMessageBoxインスタンス生成
        /// </summary>
        /// <param name="owner">所有ウィンドウ</param>
        /// <param name="Title">ウィンドウタイトル</param>
        /// <param name="Message"></param>
        /// <param name="Button"></param>
        /// <param name="Icon"></param>
        public CustomMessageBox(Window owner, string Title, string Message, SxSMessageBox.SxSMessageBoxButton Button, SxSMessageBox.SxSMessageIcon Icon)
            : this(Title, Message, Button, Icon)
        {
            // The chained constructor has already made the main window the owner. A null owner
            // therefore keeps that owner and only switches to screen-centered startup; otherwise
            // the given window replaces it.
            if (owner == null)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                return;
            }

            SetWindowOwner(owner);
        }
        
        /// <summary>
        /// パラメータで渡された情報を元に、メッセージを表示し、ボタンの表示を行う。
        /// </summary>
        /// <param name="Title"></param>
        /// <param name="TopMessage"></param>
        /// <param name="Message"></param>
        /// <param name="Button"></param>
        /// <param name="Icon"></param>
        /// <param name="LeftButtonContent"></param>
        /// <param name="RightButtonContent"></param>
        /// <param name="TopMessageBrush"></param>
        /// <param name="MessageBrush"></param>
        public CustomMessageBox(string Title, string TopMessage, string Message, SxSMessageBox.SxSMessageBoxButton Button, SxSMessageBox.SxSMessageIcon Icon,
                                string LeftButtonContent=null, string RightButtonContent=null, System.Windows.Media.Brush TopMessageBrush=null,
                                System.Windows.Media.Brush MessageBrush = null)
            : this(Title, Message, Button, Icon)
        {
                // Only stored here, after the chained constructor has loaded the XAML; SetContent
                // reads them when the window loads.
                _leftButtonContent = LeftButtonContent;
                _rightButtonContent = RightButtonContent;
                _topMessage = TopMessage;
                _topMessageBrush = TopMessageBrush;
                _messageBrush = MessageBrush;
         
        }

        /// <summary>
        /// パラメータで渡された情報を元に、メッセージを表示し、ボタンの表示を行う。尚、所有ウィンドウを指定出来るコンストラクタ
        /// </summary>
        /// <param name="Owner"></param>
        /// <param name="Message"></param>
        /// <param name="Button"></param>
        /// <param name="Icon"></param>
        /// <param name="Title"></param>
        /// <param name="TopMessage"></param>
        /// <param name="LeftButtonMessage"></param>
        /// <param name="RightButtonMessage"></param>
        /// <param name="TopMessageBrush"></param>
        /// <param name="MessageBrush"></param>
        public CustomMessageBox(Window Owner,string Title, string TopMessage ,string Message, SxSMessageBox.SxSMessageBoxButton Button, SxSMessageBox.SxSMessageIcon Icon, 
                                string LeftButtonMessage = null, string RightButtonMessage = null, System.Windows.Media.Brush TopMessageBrush = null, 
                                System.Windows.Media.Brush MessageBrush = null)
            : this(Title, TopMessage, Message, Button, Icon, LeftButtonMessage, RightButtonMessage, TopMessageBrush, MessageBrush)
        {
                // Reaches the same owner handling as the shorter overload: null keeps the main
                // window as owner but centers on screen.
                if (Owner == null)
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    return;
                }

                SetWindowOwner(Owner);
        }

        #region コントロールイベント
        /// <summary>
        /// 左ボタン押下イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonLeft_Click(object sender, RoutedEventArgs e)
        {
            //クローズイベントの除外
            Closing -= new CancelEventHandler(Window_Closing);

            //OKの場合は true、CANCEL の場合は false と判定
            DialogResult = true;
        }

        /// <summary>
        /// 右ボタン押下イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonRight_Click(object sender, RoutedEventArgs e)
        {
            //クローズイベントの除外
            Closing -= new CancelEventHandler(Window_Closing);

            //OKの場合は true、CANCEL の場合は false と判定
            DialogResult = false;
        }
        #endregion コントロールイベント

        #region ウィンドウイベント
        /// <summary>
        /// Runs once because it unhooks itself. SetContent must come before SetButton, because the
        /// CANCEL case copies the right button caption that SetContent assigns.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= Window_Loaded;

            SetContent();
            SetButton();
            SetIcon();
        }

        /// <summary>
        /// Handles any close not started by a button handler, since both handlers detach it first
        /// so it cannot replace the result they set.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            //×ボタン押下や、システムボタンのCloseにてウインドウが閉じられた場合はCANCEL移動と判定
            DialogResult = false;

        }

        #endregion
        #region 汎用メソッド

        /// <summary>
        /// メッセージ、ボタンなどを設定する
        /// </summary>
        private void SetContent()
        {
            #region メッセージ


            
            Title = _title;

            textDescription.Text = _message;

            // A brush is applied only when one was passed; otherwise the text keeps the foreground
            // from the XAML.
            SetMessageBrush(textDescription,_messageBrush);

            // Only null hides the top line: Collapsed removes it from layout, while an empty
            // string still keeps the TextBlock visible.
            if (_topMessage != null)
            {
                textTopDescription.Text = _topMessage;
                SetMessageBrush(textTopDescription, _topMessageBrush);
            }
            else
            {
                textTopDescription.Visibility = Visibility.Collapsed;
            }

            #endregion メッセージ

            #region ボタン

            //左ボタンの表示内容を決める
            singleButton.Content = (_leftButtonContent != null ? _leftButtonContent : CustomMessageBox._OKButtonContent);
            // The left button of the pair mirrors the single button; for example,
            // LeftButtonContent "Retry" appears on both, and null falls back to the shared OK
            // caption.
            buttonLeft.Content = singleButton.Content;
            //右ボタンの表示内容を決める
            buttonRight.Content = (_rightButtonContent != null ? _rightButtonContent : CustomMessageBox._CancelButtonContent);

            #endregion ボタン

        }

        /// <summary>
        /// ボタン設定処理
        /// </summary>
        private void SetButton()
        {
            // NONE hides the button pair and lets a left click anywhere on the window close it
            // with true. OK and CANCEL swap the pair for the single button wired to the matching
            // handler. Any other value, such as BOTH, leaves the grids and handlers as the XAML
            // defines them.
            if (_button == SxSMessageBox.SxSMessageBoxButton.NONE)
            {//ボタンを表示しない場合
                bothButtonGrid.Visibility = Visibility.Collapsed;
                // MouseButtonEventArgs derives from RoutedEventArgs, so buttonLeft_Click fits this
                // delegate type.
                this.MouseLeftButtonDown += new MouseButtonEventHandler(buttonLeft_Click);
            }
            else if (_button == SxSMessageBox.SxSMessageBoxButton.OK)
            {
                bothButtonGrid.Visibility = Visibility.Collapsed;
                singleButtonGrid.Visibility = Visibility.Visible;
                singleButton.Click += new RoutedEventHandler(buttonLeft_Click);
            }
            else if (_button == SxSMessageBox.SxSMessageBoxButton.CANCEL)
            {
                bothButtonGrid.Visibility = Visibility.Collapsed;
                singleButtonGrid.Visibility = Visibility.Visible;
                // A lone CANCEL button shows the right caption from SetContent and returns false.
                singleButton.Content = buttonRight.Content;
                singleButton.Click += new RoutedEventHandler(buttonRight_Click);
            }

        }

        /// <summary>
        /// アイコン設定処理
        /// </summary>
        private void SetIcon()
        {
            //アイコン非表示の場合
            if (_icon == SxSMessageBox.SxSMessageIcon.NONE)
            {
                // NONE also shrinks the icon column to zero pixels so the text takes its width.
                // ERROR and WARNING each show one image and hide the other. The enum aliases share
                // these three values, so for example Information behaves as NONE.
                errorIconImage.Visibility = Visibility.Hidden;
                cautionIconImage.Visibility = Visibility.Hidden;
                ImageColumn.Width = new GridLength(0, GridUnitType.Pixel);
            }
            else if (_icon == SxSMessageBox.SxSMessageIcon.ERROR)
            {
                errorIconImage.Visibility = Visibility.Visible;
                cautionIconImage.Visibility = Visibility.Hidden;
            }
            else if (_icon == SxSMessageBox.SxSMessageIcon.WARNING)
            {
                errorIconImage.Visibility = Visibility.Hidden;
                cautionIconImage.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// メッセージの色を設定する
        /// </summary>
        /// <param name="tblock"></param>
        /// <param name="brush"></param>
        void SetMessageBrush(TextBlock tblock,Brush brush)
        {
            // A null brush leaves the TextBlock's current foreground untouched.
            if ((tblock.Text != null) && (brush != null))
            {
                tblock.Foreground = brush;
            }
        }
        #endregion


    }
}
