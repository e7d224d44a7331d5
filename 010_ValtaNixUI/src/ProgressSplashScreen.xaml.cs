/*
 * Splash window with a progress bar that can show a value or switch to indeterminate mode. Calling
 * CloseSplashScreen starts the board storyboard from the resources, and the window closes itself
 * once that storyboard completes.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using DevExpress.Xpf.Core;


namespace ValtaNix.UI {
    public partial class ProgressSplashScreen : Window, ISplashScreen {
        private Storyboard board;

        public ProgressSplashScreen() {
            InitializeComponent();
            board = (Storyboard)FindResource("board");
            board.Completed += OnAnimationCompleted;
        }
        public void Progress(double value) {
            progressBar.Value = value;
        }

        public void CloseSplashScreen() {
            board.Begin(this);
        }

        public void SetProgressState(bool isIndeterminate)
        {
            progressBar.IsIndeterminate = isIndeterminate;
        }
        
        void OnAnimationCompleted(object sender, EventArgs e) {
            // Detaching first keeps a later completion of the same storyboard from reaching this
            // window again.
            board.Completed -= OnAnimationCompleted;
            this.Close();
        }

    }

}
