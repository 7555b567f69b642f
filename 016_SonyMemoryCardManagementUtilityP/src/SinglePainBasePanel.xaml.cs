/*
 * Container panel that stacks each added control in LayoutRootStackPanel.
 */
using System.Windows.Controls;

namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
    public partial class SinglePainBasePanel : UserControl
    {
        #region Public Method
        public SinglePainBasePanel()
        {
            InitializeComponent();
        }

        public void Add(UserControl newControl)
        {
            this.LayoutRootStackPanel.Children.Add(newControl);
        }
        #endregion Public Method
    }
}
