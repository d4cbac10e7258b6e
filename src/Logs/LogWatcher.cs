/*
 * LogWatcher runs a background thread that pulls entries from a LogReader over the log file's
 * directory and passes each one to its LogRepository. The repository wraps each entry and inserts
 * it on the dispatcher thread it captured when it was built, so the observable collection changes
 * only on that thread. Restart stops the thread and reader, clears the collection, and starts
 * again with a new date range. Stop closes the reader, which makes the thread's loop end.
 */
using System;
using Sc.Tools.Logging;
using System.Threading;
using System.Windows.Threading;
using Starcounter.LogViewer.Logs;
using System.IO;
using System.Collections.ObjectModel;

namespace Starcounter.LogViewer.Logs
{
    public class LogRepository
    {
        private readonly ObservableCollection<LogEntryWrapper> _logEntries;
        private readonly Dispatcher _dispatcher;
        private bool enabled;

        public LogRepository()
        {
            this._logEntries = new ObservableCollection<LogEntryWrapper>();
            // Captures the dispatcher of the constructing thread, the one that calls
            // LogWatcher.StartWatcher; every later change to the collection is marshalled to it.
            this._dispatcher = Dispatcher.CurrentDispatcher;
            this.Enabled = true;
        }

        public ObservableCollection<LogEntryWrapper> LogEntries
        {
            get { return this._logEntries; }
        }

        internal bool Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }

        internal LogEntryWrapper AddLogEntry(LogEntry logEntry)
        {
            LogEntryWrapper logWrapper = null;
            // While disabled, entries are dropped and null is returned.
            if (this.Enabled)
            {
                logWrapper = new LogEntryWrapper(logEntry);

                try
                {
                    // Invoke blocks the reader thread until the insert is done; inserting at index
                    // 0 puts the most recently read entry at the top.
                    this._dispatcher.Invoke(() =>
                    {
                        // Insert at the correct location
                        _logEntries.Insert(0, logWrapper);
                    });
                }
                catch (Exception)
                {
                    // Just ignore, it could be an erroneous situation
                }
            }
            // The wrapper is returned even when the insert threw and was ignored.
            return logWrapper;
        }

        internal void Clear()
        {
            this._dispatcher.Invoke(() =>
            {
                this._logEntries.Clear();
            });
        }
    }

    public class LogWatcher
    {
        private readonly LogRepository _repository;
        /// <summary>
        /// Only its directory is used: the reader reads the log files of the whole directory, not
        /// just this one.
        /// </summary>
        internal readonly FileInfo LogFile;

        private LogReader _logReader;
        private Thread _logThread;

        public LogRepository Repository
        {
            get { return this._repository; }
        }

        internal static LogWatcher StartWatcher(FileInfo logFile)
        {
            LogFilter filter = new LogFilter();
            // Entries stamped before the moment of starting are skipped, so only new entries show
            // up.
            filter.FromDateTime = DateTime.Now;
            filter.ToDateTime = DateTime.MaxValue;
            LogWatcher watcher = new LogWatcher(logFile);
            watcher.StartLogging(filter);
            return watcher;
        }

        internal void Restart(DateTime fromDate, DateTime toDate)
        {
            // The old thread is stopped before the clear, so no old entry can be added after the
            // collection is emptied.
            this.Stop();
            LogFilter filter = new LogFilter();
            filter.FromDateTime = fromDate;
            filter.ToDateTime = toDate;
            this._repository.Clear();
            this.StartLogging(filter);
        }

        private LogWatcher(FileInfo logFile)
        {
            this.LogFile = logFile;
            this._repository = new LogRepository();
        }

        /// <summary>
        /// The reader gets a 1024 * 1024 = 1,048,576-byte buffer and is opened before the thread
        /// starts.
        /// </summary>
        private void StartLogging(LogFilter filter)
        {
            // Stop any old log service
            this.Stop();

            // Create the new reader and start the reader-thread
            this._logReader = new LogReader(LogFile.Directory.FullName, filter, 1024 * 1024);
            this._logReader.Open();
            
            this._logThread = new Thread(this.ThreadProc);
            // ThreadProc unpacks the array in this order; the thread keeps its own reader
            // reference, so Stop setting _logReader to null does not affect it.
            this._logThread.Start(new object[]{this._logReader, this, this._repository});
        }

        private void ThreadProc(object arg)
        {
            object[] args = (object[])arg;
            LogReader logReader = (LogReader)args[0];
            LogWatcher watcher = (LogWatcher)args[1];
            LogRepository repository = (LogRepository)args[2];
            LogEntry logEntry;
            // Poll and wait for changes in the log and update the log-entries
            while (true)
            {
                logEntry = null;

                try {
                    // Passing true makes Read block while waiting for new lines; any exception
                    // leaves logEntry null, which ends the thread at the check below.
                    logEntry = logReader.Read(true);
                } catch(Exception) {
                    // Just ignore. If this happens, the log might need a manual resync
                    // to see the missed log entries
                }
                
                // Read returns null once the reader is closed, so Stop ends this loop.
                if (logEntry == null)
                    return;

                repository.AddLogEntry(logEntry);
            }
        }
        internal void Stop()
        {
            if (this._logThread != null && this._logThread.IsAlive)
            {
                // Interrupt wakes the thread from a wait with a ThreadInterruptedException, which
                // the catch in ThreadProc swallows before the thread returns.
                this._logThread.Interrupt();
                this._logThread.Abort();
            }
            // Errors from Close are ignored; in that case _logReader stays set. Calling Stop again
            // is fine because of the null and IsAlive checks.
            try
            {
                if (this._logReader != null)
                {
                    this._logReader.Close();
                    this._logReader = null;
                }
            }
            catch { };
        }
    }
}
