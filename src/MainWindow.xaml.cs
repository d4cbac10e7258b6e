/*
 * Opens the viewer on one log file: a LogWatcher started for that file becomes the log table's
 * data context, the table receives the file's current size, and the table's commands become the
 * window's buttons and key bindings. Closing the window stops the watcher.
 */
using System;
using System.IO;
using System.Windows;
using Starcounter.LogViewer.Logs;

namespace Starcounter.LogViewer
{
    public partial class MainWindow : Window
    {
        private readonly LogWatcher m_watcher;

        public MainWindow(string logFile)
        {
            InitializeComponent();
            var file = new FileInfo(logFile);
            m_watcher = LogWatcher.StartWatcher(file);
            LogTable.DataContext = m_watcher;
            // FileInfo.Length throws for a file that does not exist, so a missing log file starts
            // with size 0.
            LogTable.FileSize = file.Exists ? file.Length : 0;
            CommandButtons.ItemsSource = LogTable.Commands;
            foreach (var command in LogTable.Commands)
                InputBindings.Add(command.HotkeyInfo);
        }

        // The watcher's reader thread is a foreground thread that would keep the process alive.
        private void OnClosed(object sender, EventArgs e)
        {
            m_watcher.Stop();
        }
    }
}
