using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace AlarmeMesh
{
    /// <summary>
    /// Shown while the network is downloaded. The caller blocks the UI thread during the download
    /// and resets the wait cursor afterwards.
    /// </summary>
    public partial class Loading : Window
    {
        public Loading()
        {
            InitializeComponent();
            Mouse.OverrideCursor = Cursors.Wait;
        }

        /// <summary>Shows the window and lets it draw before the caller blocks.</summary>
        public new void Show()
        {
            base.Show();
            Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { }));
        }
    }
}
