/*
 * Shows a media lifetime status as one of three levels, each with its own icon, message and status
 * label. The control starts fully hidden. Assigning Status makes every part visible and then
 * leaves only the matching icon shown, with texts taken from the static StatusMessages properties
 * at that moment. Clear hides everything again, and the title label is set separately through
 * labelContentTilte.
 */
using System.Windows;
using System.Windows.Controls;

namespace Sony.MemoryCardManagementUtility.SxS.Library
{
    /// <summary>
    /// StatusSignal.xaml の相互作用ロジック
    /// </summary>
    public partial class StatusSignal : UserControl
    {
        public StatusSignal()
        {
            this.InitializeComponent();
            SetVisibility(Visibility.Hidden);
        }

        /// <summary>
        /// This property is write-only, and each assignment redraws the control through Set, even
        /// when the level has not changed.
        /// </summary>
        public ShowStatus Status
        {
            set
            {
                this.Set(value);
            }
        }

        public enum ShowStatus
        {
            Green,
            Yellow,
            Red
        }

        /// <summary>
        /// SetVisibility first shows all three icons, so each branch must hide the two that do not
        /// belong. Red and Yellow are matched explicitly, and every other value, Green included,
        /// takes the normal branch.
        /// </summary>
        private void Set(ShowStatus status)
        {
            SetVisibility(Visibility.Visible);
            if (status.Equals(ShowStatus.Red))
            {
                this.textStatusMessage.Text = StatusMessages.MSG_LIFETIME_OVER_LIMIT;
                this.labelStatus.Content = StatusMessages.MSG_MEDIA_STATUS_BAD;
                this.imageError.Visibility = Visibility.Visible;
                this.imageWarning.Visibility = Visibility.Hidden;
                this.imageNormal.Visibility = Visibility.Hidden;
            }
            else if (status.Equals(ShowStatus.Yellow))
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

        public string labelContentTilte
        {
            get
            {
                // Returns the title label's content as text through ToString.
                return labelTitle.Content.ToString();
            }
            set
            {
                this.labelTitle.Content = value;
            }
        }

        /// <summary>
        /// Applies one visibility to the control and each of its child elements together, which is
        /// why Set has to hide the unused icons again afterwards.
        /// </summary>
        private void SetVisibility(Visibility value)
        {
            this.Visibility = value;
            this.labelTitle.Visibility = value;
            this.imageError.Visibility = value;
            this.imageWarning.Visibility = value;
            this.imageNormal.Visibility = value;
            this.textStatusMessage.Visibility = value;
            this.labelStatus.Visibility = value;
        }

        public void Clear()
        {
            this.SetVisibility(Visibility.Hidden);
        }

        /// <summary>
        /// Static texts shared by every StatusSignal and assigned from outside. Set copies whatever
        /// they hold when Status is assigned, so changing them later does not update a control that
        /// is already showing.
        /// </summary>
        public static class StatusMessages
        {
            /// <summary>ライフ情報に表示するメッセージ(推奨値を超えている)</summary>
            public static string MSG_LIFETIME_OVER_LIMIT { get; set; }

            /// <summary>ライフ情報に表示するメッセージ(警告値を超えている)</summary>
            public static string MSG_LIFETIME_OVER_WARNING { get; set; }

            /// <summary>ライフ情報に表示するメッセージ(正常値を超えている)</summary>
            public static string MSG_LIFETIEM_NORMAL { get; set; }

            /// <summary>ライフ情報に表示するメッセージ(使用しない方がよい)</summary>
            public static string MSG_MEDIA_STATUS_BAD { get; set; }

            /// <summary>ライフ情報に表示するメッセージ(おすすめしない)</summary>
            public static string MSG_MEDIA_STATUS_WARNING { get; set; }

            /// <summary>ライフ情報に表示するメッセージ(良い)</summary>
            public static string MSG_MEDIA_STATUS_GOOD { get; set; }
        }
    }
}
