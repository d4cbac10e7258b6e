// Stand-in for Starcounter's Sc.Tools.Logging, which no registry serves: one entry of the log.
using System;

namespace Sc.Tools.Logging
{
    public class LogEntry
    {
        public EntryType Type { get; set; }
        public DateTime DateTime { get; set; }
        public long ActivityID { get; set; }
        public string MachineName { get; set; }
        public string ServerName { get; set; }
        public string Source { get; set; }
        public string Category { get; set; }
        public string UserName { get; set; }
        public string Message { get; set; }
    }
}
