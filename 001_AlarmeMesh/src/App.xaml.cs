using System;
using System.Windows;
using Common.Logs;

namespace AlarmeMesh
{
    /// <summary>
    /// Starts MainWindow. MainWindow creates its Login window in a field initializer, before its own
    /// constructor, and hides it (and closes the Loading window) while the main window is still being
    /// built: the application shuts down only when asked (MainWindow.Window_Closed, a cancelled login,
    /// a version mismatch).
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            MainWindow window;
            try
            {
                window = new MainWindow();
            }
            catch (Exception ex)
            {
                AppEventSource.Log.InitializationError("Error creating the main window " + ex.Message);
                Shutdown();
                return;
            }

            // InitializeComponent runs only after a successful login and mesh load
            if (!window.IsInitialized)
            {
                Shutdown();
                return;
            }
            MainWindow = window;
            window.Show();
        }
    }
}
