/*
 * Code-behind for a message dialog window whose only logic closes it when the OK button is
 * clicked.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;

namespace ValtaNix.UI {
	/// <summary>
	/// Interaction logic for MessageWindow.xaml
	/// </summary>
    public partial class MessageWindow : DXWindow {

        public MessageWindow() {
            InitializeComponent();
        }

        void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
