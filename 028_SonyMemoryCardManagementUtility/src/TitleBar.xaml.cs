/*
 * Code-behind for a window title bar control: Title reads and writes a label's content, Activated
 * and DeActivated swap an active grid and an inactive grid, Window_StateChanged shows either the
 * maximize or the restore button, and the public events pass handler registration straight to the
 * buttons' Click events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Sony.MemoryCardManagementUtility
{
    /// <summary>
    /// TitleBar.xaml の相互作用ロジック
    /// </summary>
    public partial class TitleBar : UserControl
    {
        public string Title
        {
            get
            {
                // Returns the ToString form of the label's Content, so Content must be non-null
                // when the title is read.
                return this.labelTitle.Content.ToString();
            }
            set
            {
                this.labelTitle.Content = value;
            }
        }

        public TitleBar()
        {
            InitializeComponent();
        }

        #region Event handlers

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MaximizeButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void RestoreButton_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Public with the EventHandler signature, so it can be attached to a window's Activated
        /// event; afterwards exactly one of the two grids is visible.
        /// </summary>
        public void Activated(object sender, EventArgs e)
        {
            this.ActiveGrid.Visibility = Visibility.Visible;
            this.DeactiveGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Reverses Activated, leaving only DeactiveGrid visible.
        /// </summary>
        public void DeActivated(object sender, EventArgs e)
        {
            this.ActiveGrid.Visibility = Visibility.Collapsed;
            this.DeactiveGrid.Visibility = Visibility.Visible;
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Reads the application's main window rather than sender, so the buttons follow that
            // window's state.
            Window mainWindow = Application.Current.MainWindow;
            if (mainWindow.WindowState == System.Windows.WindowState.Maximized)
            {
                this.RestoreButton.Visibility = System.Windows.Visibility.Visible;
                this.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (mainWindow.WindowState == System.Windows.WindowState.Normal)
            {
                this.RestoreButton.Visibility = System.Windows.Visibility.Collapsed;
                this.MaximizeButton.Visibility = System.Windows.Visibility.Visible;
            }
        }

        #endregion

        #region Event

        /// <summary>
        /// The add and remove accessors subscribe directly to CloseButtonActive.Click, so handlers
        /// receive that button's click with no code in this class in between.
        /// </summary>
        public event System.Windows.RoutedEventHandler CloseButton_ClickEventHandeler
        {
            add { this.CloseButtonActive.Click += value; }
            remove { this.CloseButtonActive.Click -= value; }
        }

        public event System.Windows.RoutedEventHandler MinimizeButton_ClickEventHandeler
        {
            add { this.MinimizeButton.Click += value; }
            remove { this.MinimizeButton.Click -= value; }
        }

        public event System.Windows.RoutedEventHandler MaximizeButton_ClickEventHandeler
        {
            add { this.MaximizeButton.Click += value; }
            remove { this.MaximizeButton.Click -= value; }
        }

        public event System.Windows.RoutedEventHandler RestoreButton_ClickEventHandeler
        {
            add { this.RestoreButton.Click += value; }
            remove { this.RestoreButton.Click -= value; }
        }

        #endregion
    }
}
