/*
 * Shows a media status at one of three levels: one icon, a status word and a message, under a
 * title. The control starts hidden and becomes visible on each write to Status, which picks the
 * icon and both texts; Clear hides it again. Both texts are read at that moment from the static
 * StatusMessages properties, which every instance shares. Fill those properties before setting
 * Status, or the texts stay null.
 */
using System.Windows;
using System.Windows.Controls;

namespace Sony.MemoryCardManagementUtility.SxS.Information
{
    /// <summary>
    /// StatusSignal.xaml の相互作用ロジック
    /// </summary>
    public partial class StatusSignal : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Red and Yellow are matched explicitly; Green and any other value fall through to the
        /// normal display.
        /// </summary>
        public enum ShowStatus
        {
            Green,
            Yellow,
            Red
        }

        public StatusSignal()
        {
            InitializeComponent();
            // Hidden rather than Collapsed, so the control keeps its layout space while nothing is
            // shown.
            SetVisibility(Visibility.Hidden);
        }

        /// <summary>
        /// Write-only: the current status is not kept, and every assignment redraws the control,
        /// even when the value is unchanged.
        /// </summary>
        public ShowStatus Status
        {
            set 
            {
                Set(value);
            }
        }

        /// <summary>
        /// set signal's status with message
        /// </summary>
        /// <param name="status">show status</param>
        private void Set(ShowStatus status)
        {
            // SetVisibility makes all three icons visible, so each branch below must hide the two
            // icons it does not use. Keep this call first.
            SetVisibility(Visibility.Visible);
            if (status == ShowStatus.Red)
            {
                this.textStatusMessage.Text = StatusMessages.MSG_LIFETIME_OVER_LIMIT;
                this.labelStatus.Content = StatusMessages.MSG_MEDIA_STATUS_BAD;
                this.imageError.Visibility = Visibility.Visible;
                this.imageWarning.Visibility = Visibility.Hidden;
                this.imageNormal.Visibility = Visibility.Hidden;
            }
            else if (status == ShowStatus.Yellow)
            {
                this.textStatusMessage.Text = StatusMessages.MSG_LIFETIME_OVER_WARNING;
                this.labelStatus.Content = StatusMessages.MSG_MEDIA_STATUS_WARNING;
                this.imageError.Visibility = Visibility.Hidden;
                this.imageWarning.Visibility = Visibility.Visible;
                this.imageNormal.Visibility = Visibility.Hidden;
            }
            else
            {
                this.textStatusMessage.Text = StatusMessages.MSG_LIFETIEM_NORMAL;
                this.labelStatus.Content = StatusMessages.MSG_MEDIA_STATUS_GOOD;
                this.imageError.Visibility = Visibility.Hidden;
                this.imageWarning.Visibility = Visibility.Hidden;
                this.imageNormal.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// set signal's title
        /// </summary>
        public string labelContentTilte
        {
            get
            {
                // Throws NullReferenceException when the title's Content is null.
                return this.labelTitle.Content.ToString();
            }

            set
            {
                this.labelTitle.Content = value;
            }
        }

        private void SetVisibility(Visibility value)
        {
            // Covers the control and each of its children, so the constructor and Clear hide
            // everything, and Set starts from a fully visible state.
            this.Visibility = value;
            this.labelTitle.Visibility = value;
            this.imageError.Visibility = value;
            this.imageWarning.Visibility = value;
            this.imageNormal.Visibility = value;
            this.textStatusMessage.Visibility = value;
            this.labelStatus.Visibility = value;
        }


        /// <summary>
        /// clear signal's status
        /// </summary>
        public void Clear()
        {
            // The title and texts are kept; the next Status assignment shows them again with fresh
            // text.
            SetVisibility(Visibility.Hidden);
        }

        /// <summary>
        /// メッセージ情報
        /// </summary>
        public static class StatusMessages
        {
            /// <summary>
            /// ライフタイムの値が許容範囲外
            /// </summary>
            public static string MSG_LIFETIME_OVER_LIMIT
            {
                // These properties are static, so values set once apply to every StatusSignal
                // instance. A change takes effect only on the next Status assignment, not on a
                // signal already shown.
                get;set;
            }

            /// <summary>
            /// ライフタイムの値が問題あり
            /// </summary>
            public static string MSG_LIFETIME_OVER_WARNING
            {
                get; set;
            }

            /// <summary>
            /// ライフタイムの値が通常
            /// </summary>
            public static string MSG_LIFETIEM_NORMAL
            {
                get; set;
            }

            /// <summary>
            /// ライフタイムの値により表示される『BAD』
            /// </summary>
            public static string MSG_MEDIA_STATUS_BAD
            {
                get; set;
            }

            /// <summary>
            /// ライフタイムの値により警告発生時表示される『WARNING』
            /// </summary>
            public static string MSG_MEDIA_STATUS_WARNING
            {
                get; set;
            }

            /// <summary>
            /// ライフタイムの値により通常時に表示される『GOOD』
            /// </summary>
            public static string MSG_MEDIA_STATUS_GOOD
            {
                get; set;
            }
        }
    }
}
