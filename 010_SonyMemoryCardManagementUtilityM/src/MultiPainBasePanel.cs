using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Sony.MemoryCardManagementUtility.ProUI;

namespace Sony.MemoryCardManagementUtility.MSZ.Main
{
    /// <summary>
    /// Two-pane tab: the media list and the functions with ids below IdFuctionBorderNum on the
    /// left; on the right a button per other function, which shows that function's view.
    /// </summary>
    public class MultiPainBasePanel : UserControl
    {
        private StackPanel leftPanel = new StackPanel() { Margin = new Thickness(0, 0, 8, 0) };
        private StackPanel buttonPanel = new StackPanel() { Orientation = Orientation.Horizontal };
        private ContentControl functionView = new ContentControl();
        private List<UserControl> functions = new List<UserControl>();

        public MultiPainBasePanel()
        {
            DockPanel rightPanel = new DockPanel();
            DockPanel.SetDock(this.buttonPanel, Dock.Top);
            rightPanel.Children.Add(this.buttonPanel);
            rightPanel.Children.Add(this.functionView);

            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            Grid.SetColumn(rightPanel, 1);
            grid.Children.Add(this.leftPanel);
            grid.Children.Add(rightPanel);
            this.Content = grid;
        }

        public void SetTabItem(TabItem page, SortedDictionary<int, UserControl> items, MediaChangeListBox listBox)
        {
            // The list box has one parent: a later tab takes it from an earlier one.
            Panel oldParent = listBox.Parent as Panel;
            // A WPF element has one logical parent, so the list box must leave the earlier panel
            // before Add.
            if (oldParent != null)
                oldParent.Children.Remove(listBox);
            this.leftPanel.Children.Add(listBox);

            // SortedDictionary gives ascending ids. The right-hand buttons and their indexes
            // therefore follow id order.
            foreach (KeyValuePair<int, UserControl> item in items)
            {
                // Functions below the border id sit on the left, under the list box.
                if (item.Key < Properties.Settings.Default.IdFuctionBorderNum)
                    this.leftPanel.Children.Add(item.Value);
                else
                    addFunction(item.Value);
            }
            page.Content = this;

            try
            {
                int lastSelected = MSSettingManager.GetLastSelectedFunctionIndex();
                // A saved index beyond the present functions, for example after a function was
                // dropped, falls back to the first.
                showFunctionView(lastSelected < this.functions.Count ? lastSelected : 0);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine(ex.ToString(), ex.GetType().ToString());
                showFunctionView(0);
            }
        }

        private void addFunction(UserControl control)
        {
            // The captured index is the position in functions. It is both what the button shows
            // and the value saved as the last selection.
            int index = this.functions.Count;
            this.functions.Add(control);
            IFunctions func = control as IFunctions;
            // A control that is not IFunctions gets a button with no title.
            Button button = new ButtonNormalNormalH26VariableWidth() { Content = func != null ? func.functionData.title : string.Empty, Margin = new Thickness(0, 0, 4, 4) };
            button.Click += (sender, e) =>
            {
                CancelEventArgs ce = new CancelEventArgs();
                Main.RaiseOnFunctionViewChanging(this, ce);
                // When a handler refuses, neither the view nor the saved index changes.
                if (!ce.Cancel)
                {
                    showFunctionView(index);
                    MSSettingManager.SetLastSelectedFunctionIndex(index);
                }
            };
            this.buttonPanel.Children.Add(button);
        }

        private void showFunctionView(int index)
        {
            // Out-of-range indexes, for example with no right-hand functions, leave the view as it
            // is.
            if (index >= 0 && index < this.functions.Count)
                this.functionView.Content = this.functions[index];
        }
    }
}
