using System.Windows;

namespace Setup
{
    /// <summary>
    /// Splash shown while the main window is hidden and the first scan of installations and services runs.
    /// </summary>
    public partial class Loading : Window
    {
        public Loading()
        {
            InitializeComponent();
        }
    }
}
