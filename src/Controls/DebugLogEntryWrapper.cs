/*
 * Supplies a log row that needs no LogEntry. Each property returns a constant, an environment
 * value, the current time or a lazily made random message, and the type is always Critical.
 */
using System;
using Starcounter.LogViewer.Logs;
using Sc.Tools.Logging;
using System.Diagnostics;

namespace Starcounter.LogViewer.Controls
{    
    public class DebugLogEntryWrapper : LogEntryWrapper
    {        
        private string _message;

        static Random r = new Random();

        /// <summary>
        /// Passes null to the base. The base constructor calls GetShortMessage virtually, before
        /// this class's body runs, and the override returns Message instead of touching the null
        /// entry.
        /// </summary>
        public DebugLogEntryWrapper() : base(null) { }

        private string InitMessage()
        {
            // Builds 1 to 19 copies of one character. Next excludes its upper bound, so the
            // character runs from 'A' to the one after 'Z'; for pad 4 and 'C' the message is
            // "CCCC".
            var pad = r.Next(1, 20);
            var c = (char) r.Next('A', 'Z' + 2);
            return "".PadLeft(pad, c);
        }

        protected override string GetShortMessage(LogEntry logEntry)
        {
            return Message;
        }

        public override long ActivityID
        {
            get { return 1; }
        }

        public override string Category
        {
            get
            {
                return "Debug";
            }
        }

        public override System.DateTime DateTime      
        {
            get
            {
                // A new value on every read, although LogEntryWrapper's list keeps the first value
                // it reads.
                return System.DateTime.Now;
            }
        }

        public override LogEntry LogEntry
        {
            get
            {
                return null;
            }
        }
        
        public override string MachineName 
        {
            get { return System.Environment.MachineName; }
        }

        public override string Message 
        {
            get
            {
                if (null == _message)
                    _message = InitMessage();
                return _message;
            }
        }

        public override string ServerName
        {
            get
            {
                return MachineName; 
            }
        }

        public override string Source 
        {
            get
            {
                return "Source";
            }
        }

        public override EntryType Type
        {
            get
            {
                return EntryType.Critical;
            }
        }

        public override string UserName 
        {
            get
            {
                return System.Environment.UserName;
            }
        }
    }
}
