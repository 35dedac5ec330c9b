using System.Windows;

namespace Setup
{
    /// <summary>
    /// Starts the installer's main window (its constructor shows the Loading window until the first scan ends).
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new MainWindow().Show();
        }
    }
}
