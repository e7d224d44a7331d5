// Stand-in for DevExpress WPF docking (DevExpress.Xpf.Docking), not the vendor's code: written from
// the callers in 010_ValtaNixUI, which nest DocumentPanels in a DocumentGroup in a LayoutGroup in a
// DockLayoutManager and save and restore the layout through a stream. Here a DocumentGroup is a tab
// control and each DocumentPanel a tab, so the panels stay in the logical tree: they take the
// window's DataContext (or their own) and ElementName bindings reach across the whole window. The
// saved layout is the selected tab of each document group, as XML.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Xml;
using System.Xml.Linq;

namespace DevExpress.Xpf.Docking
{
    /// <summary>
    /// Hosts the layout root and saves or restores the layout.
    /// </summary>
    [ContentProperty("LayoutRoot")]
    public class DockLayoutManager : ContentControl
    {
        public LayoutGroup LayoutRoot
        {
            get { return this.Content as LayoutGroup; }
            set { this.Content = value; }
        }

        /// <summary>
        /// Writes the layout at the stream's position as UTF-8 XML without a byte order mark; the
        /// stream stays open.
        /// </summary>
        public void SaveLayoutToStream(Stream stream)
        {
            var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), CloseOutput = false, Indent = true };
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartElement("DockLayout");
                foreach (DocumentGroup group in this.DocumentGroups())
                {
                    writer.WriteStartElement("DocumentGroup");
                    writer.WriteAttributeString("Name", group.Name);
                    writer.WriteAttributeString("SelectedIndex", group.SelectedIndex.ToString(CultureInfo.InvariantCulture));
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Reads a layout written by SaveLayoutToStream; groups are matched in order. Malformed XML
        /// throws an XmlException.
        /// </summary>
        public void RestoreLayoutFromStream(Stream stream)
        {
            List<DocumentGroup> groups = this.DocumentGroups().ToList();
            int i = 0;
            foreach (XElement element in XDocument.Load(stream).Root.Elements("DocumentGroup"))
            {
                int index;
                if (i < groups.Count && int.TryParse((string)element.Attribute("SelectedIndex"), NumberStyles.Integer, CultureInfo.InvariantCulture, out index)
                    && index >= 0 && index < groups[i].Items.Count)
                {
                    groups[i].SelectedIndex = index;
                }

                i++;
            }
        }

        private IEnumerable<DocumentGroup> DocumentGroups()
        {
            var pending = new Stack<object>();
            pending.Push(this.LayoutRoot);
            while (pending.Count > 0)
            {
                object item = pending.Pop();
                if (item is DocumentGroup)
                {
                    yield return (DocumentGroup)item;
                }
                else if (item is LayoutGroup)
                {
                    foreach (object child in ((LayoutGroup)item).Items.Cast<object>().Reverse())
                    {
                        pending.Push(child);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows its items side by side, each filling an equal share.
    /// </summary>
    public class LayoutGroup : ItemsControl
    {
        static LayoutGroup()
        {
            var grid = new FrameworkElementFactory(typeof(UniformGrid));
            grid.SetValue(UniformGrid.RowsProperty, 1);
            var panel = new ItemsPanelTemplate(grid);
            panel.Seal();
            ItemsPanelProperty.OverrideMetadata(typeof(LayoutGroup), new FrameworkPropertyMetadata(panel));
        }
    }

    /// <summary>
    /// Shows its DocumentPanels as tabs.
    /// </summary>
    public class DocumentGroup : TabControl
    {
    }

    /// <summary>
    /// A tab whose header is Caption.
    /// </summary>
    public class DocumentPanel : TabItem
    {
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(object), typeof(DocumentPanel),
                new PropertyMetadata(null, (d, e) => ((DocumentPanel)d).Header = e.NewValue));

        public object Caption
        {
            get { return this.GetValue(CaptionProperty); }
            set { this.SetValue(CaptionProperty, value); }
        }
    }
}
