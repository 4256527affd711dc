// Stand-in for the VirtualizingWrapPanel package, which is not served here: its GridView, a
// ListView whose items wrap into rows, without the package's virtualization.
using System.Windows;
using System.Windows.Controls;

namespace WpfToolkit.Controls
{
    public class GridView : ListView
    {
        public GridView()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
            ScrollViewer.SetHorizontalScrollBarVisibility(this, ScrollBarVisibility.Disabled);
        }
    }
}
