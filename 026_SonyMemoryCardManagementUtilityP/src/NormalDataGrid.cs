/*
 * DataGrid subclass whose static constructor overrides DefaultStyleKey, so WPF applies the style
 * keyed by this type.
 */
using System.Windows;
using System.Windows.Controls;


namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class NormalDataGrid : DataGrid
    {
        static NormalDataGrid()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NormalDataGrid), new FrameworkPropertyMetadata(typeof(NormalDataGrid)));
        }
    }
}
