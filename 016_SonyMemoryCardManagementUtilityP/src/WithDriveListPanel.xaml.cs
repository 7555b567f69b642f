/*
 * Panel that puts the given list control in row 0, column 0 of LayoutRoot and stacks later
 * controls in functionLayoutStackPanel.
 */
using System.Windows;
using System.Windows.Controls;

namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
    public partial class WithDriveListPanel : UserControl
    {
        public WithDriveListPanel( UserControl list)
        {
            InitializeComponent();
            Grid.SetRow(list, 0);
            Grid.SetColumn(list, 0);
            this.LayoutRoot.Children.Add(list);
        }

        #region Public Method
        public void Add(UserControl newControl)
        {
            this.functionLayoutStackPanel.Children.Add(newControl);
        }
        #endregion Public Method
    }
}
