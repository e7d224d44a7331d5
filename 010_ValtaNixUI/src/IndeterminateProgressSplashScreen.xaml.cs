/*
 * Splash window whose progress bar shows either a value or an indeterminate animation.
 * CloseSplashScreen does not close the window at once: it starts the board storyboard resource,
 * and the window closes only when that storyboard completes.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using DevExpress.Xpf.Core;


namespace ValtaNix.UI {
    public partial class IndeterminateProgressSplashScreen : Window, ISplashScreen {
        private Storyboard board;

        public IndeterminateProgressSplashScreen() {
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
            // The handler is detached before closing so that a later run of the storyboard cannot
            // call Close again.
            board.Completed -= OnAnimationCompleted;
            this.Close();
        }

    }

}
