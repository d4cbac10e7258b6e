using System.Windows;

namespace Starcounter.LogViewer
{
    public partial class App : Application
    {
        // The main window is created here, with the dispatcher running, as BaseLogTable takes the UI scheduler from it.
        private void OnStartup(object sender, StartupEventArgs e)
        {
            // With no log file named, a usage message is shown and the app shuts down before any
            // window is created.
            if (e.Args.Length == 0)
            {
                MessageBox.Show("Usage: Starcounter.LogViewer.exe <log file>\r\nThe folder of the log file is watched.", "Starcounter.LogViewer");
                Shutdown();
                return;
            }
            MainWindow = new MainWindow(e.Args[0]);
            MainWindow.Show();
        }
    }
}
