/*
 * Wraps a LogEntry for display, forwarding its fields through virtual properties and also exposing
 * them as a read-only list of strings, one per Columns member in declaration order. The list is
 * built once, under a lock, on first use and then reused. ToString renders the full multi-line
 * record that the log table copies to the clipboard and shows on double-click.
 */
using System;
using System.Collections;
using System.Threading;
using Sc.Tools.Logging;

namespace Starcounter.LogViewer.Logs
{
    public class LogEntryWrapper : IList
    {
        private const string IsVisibleStr = "IsVisible";

        /// <summary>
        /// Order matches the list built in AssureValueList, so (int)Columns.Message indexes the
        /// message text; reordering one without the other misaligns the columns.
        /// </summary>
        public enum Columns
        {
            ActivityID,
            Category,
            DateTime,
            MachineName,
            Message,
            ServerName,
            ShortMessage,
            Type,
            UserName,
            Source
        }

        private LogEntry _logEntry;
        private string _shortflatMessage;
        private ArrayList _valuesAsList;

        public LogEntryWrapper(LogEntry logEntry)
        {
            _logEntry = logEntry;
            // A virtual call from the constructor: with a null entry the base GetShortMessage
            // throws unless a subclass overrides it.
            _shortflatMessage = GetShortMessage(logEntry);
        }

        protected virtual string GetShortMessage(LogEntry logEntry)
        {
            // Only CRLF pairs become spaces, so a lone newline stays. The text is then cut to at
            // most 100 characters: a 250-character message keeps its first 100, and a 40-character
            // one stays whole.
            var longMessage = logEntry.Message.Replace("\r\n", " ");
            var length = longMessage.Length;
            var shortLength = length < 100 ?
                                           length : 100;
            return longMessage.Substring(0, shortLength);
        }        

        public virtual LogEntry LogEntry { get { return _logEntry; } }        
        public virtual EntryType Type { get { return _logEntry.Type; } }
        public virtual DateTime DateTime { get { return _logEntry.DateTime; } }
        public virtual long ActivityID { get { return _logEntry.ActivityID; } }
        public virtual String MachineName { get { return _logEntry.MachineName; } }
        public virtual String ServerName { get { return _logEntry.ServerName; } }
        public virtual String Source { get { return _logEntry.Source; } }
        public virtual String Category { get { return _logEntry.Category; } }
        public virtual String UserName { get { return _logEntry.UserName; } }
        public virtual String Message { get { return _logEntry.Message; } }
        public virtual string ShortMessage { get { return _shortflatMessage; } }

        public bool IsVisible { get; set; }

        /// <summary>
        /// Sealed, so every subclass prints the same layout; ServerName and ShortMessage are left
        /// out.
        /// </summary>
        public sealed override string ToString()
        {
            return String.Format("ActivityID: {0}\r\nCategory: {1}\r\nDateTime: {2}\r\nMachineName: {3}\r\nSource: {4}\r\nType: {5}\r\nUserName: {6}\r\nMessage:\r\n{7}\r\n",
                ActivityID, Category, DateTime, MachineName, Source, Type, UserName, Message);
        }

        /// <summary>
        /// Values are captured when the list is built, so later reads return the same strings even
        /// if a property changes, as DateTime does in DebugLogEntryWrapper. Nulls become empty
        /// strings, and DateTime uses the current culture's "G" form.
        /// </summary>
        private IList AssureValueList()
        {            
            if (_valuesAsList == null)
            {
                // Locks on the wrapped entry, or on the wrapper itself when there is none.
                var lockable = (object)_logEntry ?? this;
                bool lockTaken = false;
                try
                {                    
                    // lockTaken lets the finally block release the monitor only if Enter acquired
                    // it.
                    Monitor.Enter(lockable, ref lockTaken);

                    // Rechecked inside the lock, so threads that raced past the first test build
                    // the list only once.
                    if (_valuesAsList == null)
                    {
                        _valuesAsList = new ArrayList()
                        {
                            ActivityID.ToString(),                        
                            (Category ?? String.Empty),
                            DateTime.ToString("G"),
                            (MachineName ?? String.Empty),
                            (Message ?? String.Empty),
                            (ServerName ?? String.Empty),
                            (ShortMessage ?? String.Empty),
                            Type.ToString(),
                            (UserName ?? String.Empty),
                            (Source ?? String.Empty)
                        };

                    }
                }
                finally
                {                    
                    if (lockTaken)
                        Monitor.Exit(lockable);
                }
            }

            return _valuesAsList;
        }

        #region IList
        /// <summary>
        /// The list is fixed-size and read-only; every mutating member here throws
        /// NotImplementedException.
        /// </summary>
        public int Add(object value)
        {
            throw new NotImplementedException();
        }

        public void Clear()
        {
            throw new NotImplementedException();
        }

        public bool Contains(object value)
        {
            return AssureValueList().Contains(value);
        }

        public int IndexOf(object value)
        {
            return AssureValueList().IndexOf(value);
        }

        public void Insert(int index, object value)
        {
            throw new NotImplementedException();
        }

        public bool IsFixedSize
        {
            get { return true; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public void Remove(object value)
        {
            throw new NotImplementedException();
        }

        public void RemoveAt(int index)
        {
            throw new NotImplementedException();
        }

        public object this[int index]
        {
            get
            {
                return AssureValueList()[index];
            }
            set
            {
                throw new NotImplementedException();
            }
        }
        #endregion

        #region ICollection

        public void CopyTo(Array array, int index)
        {
            throw new NotImplementedException();
        }

        public int Count
        {
            // Always 10, one per Columns member.
            get { return AssureValueList().Count; }
        }

        public bool IsSynchronized
        {
            // Reports the inner ArrayList's values, not the lock AssureValueList uses.
            get { return AssureValueList().IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return AssureValueList().SyncRoot; }
        }

        #endregion

        #region IEnumerable
        public IEnumerator GetEnumerator()
        {
            return AssureValueList().GetEnumerator();
        }


        #endregion

    }
}
