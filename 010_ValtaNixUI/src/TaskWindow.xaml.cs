using System.Windows;
using DevExpress.Xpf.Core;

namespace ValtaNix.UI
{
    /// <summary>
    /// Interaction logic for TaskWindow.xaml: a message with up to three command buttons. The ID of
    /// the clicked button is kept in SelectedButtonID; closing the window otherwise leaves None.
    /// </summary>
    public partial class TaskWindow : DXWindow
    {
        public TaskWindow()
        {
            InitializeComponent();
            this.SelectedButtonID = TaskWindowCommonButtonID.None;
        }

        public TaskWindowCommonButtonID Command1ID { get; set; }

        public TaskWindowCommonButtonID Command2ID { get; set; }

        public TaskWindowCommonButtonID Command3ID { get; set; }

        /// <summary>
        /// Gets the ID of the command button the user clicked.
        /// </summary>
        public TaskWindowCommonButtonID SelectedButtonID { get; private set; }

        private void OnCommandButtonClick(object sender, RoutedEventArgs e)
        {
            if (sender == this.CommandButton1)
            {
                this.SelectedButtonID = this.Command1ID;
            }
            else if (sender == this.CommandButton2)
            {
                this.SelectedButtonID = this.Command2ID;
            }
            else
            {
                this.SelectedButtonID = this.Command3ID;
            }

            Close();
        }
    }
}
