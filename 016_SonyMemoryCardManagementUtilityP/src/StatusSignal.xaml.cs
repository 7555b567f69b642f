/*
 * User control that shows a media health indicator. Assigning Status fills the status text and
 * label from the static StatusMessages strings and shows exactly one of the error, warning and
 * normal images. The strings are shared by every instance and are read at the moment Status is
 * assigned, so they must be set beforehand; changing them later does not update a control already
 * shown. The two extra message lines get the same texts whatever the status.
 */
using System.Windows;
using System.Windows.Controls;

namespace Sony.MemoryCardManagementUtility.PSZ.UI
{
    /// <summary>
    /// StatusSignal.xaml の相互作用ロジック
    /// </summary>
    public partial class StatusSignal : UserControl
    {
        public StatusSignal()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Write-only; each assignment re-applies the whole display, so setting the same value
        /// twice is harmless.
        /// </summary>
        public ShowStatus Status
        {
            set { Set(value); }
        }

        private void Set(ShowStatus status)
        {
            this.Visibility = Visibility.Visible; ;
            switch (status)
            {
                case ShowStatus.Red:
                    {
                        this.textStatusMessage.Text = StatusMessages.MSG_LIFETIME_OVER_LIMIT;
                        this.labelStatus.Content = StatusMessages.MSG_MEDIA_STATUS_BAD;
                        this.imageError.Visibility = Visibility.Visible;
                        this.imageWarning.Visibility = Visibility.Hidden;
                        this.imageNormal.Visibility = Visibility.Hidden;
                        break;
                    }
                case ShowStatus.Yellow:
                    {
                        this.textStatusMessage.Text = StatusMessages.MSG_LIFETIME_OVER_WARNING;
                        this.labelStatus.Content = StatusMessages.MSG_MEDIA_STATUS_WARNING;
                        this.imageError.Visibility = Visibility.Hidden;
                        this.imageWarning.Visibility = Visibility.Visible;
                        this.imageNormal.Visibility = Visibility.Hidden;
                        break;
                    }
                case ShowStatus.Green:
                // Green and any value outside the enum, such as a cast integer, take the normal
                // branch.
                default:
                    {
                        this.textStatusMessage.Text = StatusMessages.MSG_LIFETIEM_NORMAL;
                        this.labelStatus.Content = StatusMessages.MSG_MEDIA_STATUS_GOOD;
                        this.imageError.Visibility = Visibility.Hidden;
                        this.imageWarning.Visibility = Visibility.Hidden;
                        this.imageNormal.Visibility = Visibility.Visible;
                        break;
                    }
            }
            this.textMessage1.Text = StatusMessages.MSG_G_SENSE;
            this.textMessage2.Text = StatusMessages.MSG_UNSAFE_SHUTDOWN;
            this.Visibility = Visibility.Visible;
        }



        public string labelContentTilte
        {
            // Throws NullReferenceException if Content is null.
            get { return this.labelTitle.Content.ToString(); }
            set { this.labelTitle.Content = value; }
        }


        /// <summary>
        /// Static, so one set of texts serves all StatusSignal instances.
        /// </summary>
        public static class StatusMessages
        {
            public static string MSG_LIFETIME_OVER_LIMIT { get; set; }
            public static string MSG_LIFETIME_OVER_WARNING { get; set; }
            public static string MSG_LIFETIEM_NORMAL { get; set; }
            public static string MSG_MEDIA_STATUS_BAD { get; set; }
            public static string MSG_MEDIA_STATUS_WARNING { get; set; }
            public static string MSG_MEDIA_STATUS_GOOD { get; set; }
            public static string MSG_UNSAFE_SHUTDOWN { get; set; }
            public static string MSG_G_SENSE { get; set; }
        }

        /// <summary>
        /// Underlying values are Green 0, Yellow 1, Red 2; only Yellow and Red have their own
        /// branch in Set.
        /// </summary>
        public enum ShowStatus
        {
            Green,
            Yellow,
            Red
        };
    }
}
