using System.Collections.Generic;
using System.Windows.Controls;

namespace Sony.MemoryCardManagementUtility.MSZ.Main
{
    /// <summary>One-pane tab: the functions in one cell.</summary>
    public class SinglePainBasePanel : UserControl
    {
        private Grid layoutRoot = new Grid();

        public SinglePainBasePanel()
        {
            this.Content = this.layoutRoot;
        }

        public void SetTabItem(TabItem page, SortedDictionary<int, UserControl> items)
        {
            // Every control goes into the one cell in ascending id order, so later ones are drawn
            // over earlier ones.
            foreach (UserControl item in items.Values)
            {
                this.layoutRoot.Children.Add(item);
            }
            page.Content = this;
        }
    }
}
