// Stand-in for DevExpress WPF layout control (DevExpress.Xpf.LayoutControl), not the vendor's code:
// written from the callers in 010_ValtaNixUI, which show the device tiles through ItemsSource and
// ItemTemplate and walk ItemsSource for range selection.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.LayoutControl
{
    /// <summary>
    /// An items control that lays its items out in a wrap panel, left to right, then on the next row.
    /// </summary>
    public class FlowLayoutControl : ItemsControl
    {
        static FlowLayoutControl()
        {
            var panel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
            panel.Seal();
            ItemsPanelProperty.OverrideMetadata(typeof(FlowLayoutControl), new FrameworkPropertyMetadata(panel));
        }
    }
}
