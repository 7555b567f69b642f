/*
 * Serves as a container that places any UserControl given to Add into its main grid.
 */
using System.Windows;
using System.Windows.Controls;

namespace Sony.MemoryCardManagementUtility.SxS.Main
{
    /// <summary>
    /// MultiPainBasePanel.xaml の相互作用ロジック
    /// </summary>
    public partial class MultiPainBasePanel : UserControl
    {
        public MultiPainBasePanel()
        {
            InitializeComponent();
            
        }

        //追加
        public void Add(UserControl newControl)
        {
            this.MainGrid.Children.Add(newControl);
        }
    }
}
