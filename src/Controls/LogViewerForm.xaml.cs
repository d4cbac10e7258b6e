/*
 * Shows one log entry's text in a window that closes on a bare Escape or on its close button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Win32 = Microsoft.Win32;
using Sc.Tools.Logging;

namespace Starcounter.LogViewer.Controls
{
    public partial class LogViewerForm : Window
    {
        public LogViewerForm()
        {
            InitializeComponent();
            PreviewKeyDown += new KeyEventHandler(LogViewerForm_PreviewKeyDown);
        }

        /// <summary>
        /// Replaces whatever the XAML placed in TextContent with a single run of the given text.
        /// </summary>
        public LogViewerForm(string text)
            : this()
        {
            TextContent.Inlines.Clear();
            TextContent.Inlines.Add(new Run(text));
        }

        void LogViewerForm_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Escape with no modifier held closes the window; otherwise the key passes on.
            if (e.Key == Key.Escape && Keyboard.Modifiers == ModifierKeys.None)
            {
                // Invoke from the window's own thread runs Close synchronously.
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => Close()));
                e.Handled = true;
            }
        }
        
        private void OnCloseClicked(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => Close()));
        }
    }
}
