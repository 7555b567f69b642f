/*
 * Code-behind for a title bar control whose Title property reads and writes the content of its
 * labelTitle label.
 */
using System.Windows;
using System.Windows.Controls;

namespace PortableStorageFormatter
{
    /// <summary>
    /// DialogTitleBar.xaml の相互作用ロジック
    /// </summary>
    public partial class DialogTitleBar : UserControl
    {
        public string Title
        {
            get
            {
                // Returns the ToString form of the label's Content, so Content must be non-null
                // when read.
                return this.labelTitle.Content.ToString();
            }
            set
            {
                this.labelTitle.Content = value;
            }
        }

        public DialogTitleBar()
        {
            InitializeComponent();
        }

        private void MainView_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
