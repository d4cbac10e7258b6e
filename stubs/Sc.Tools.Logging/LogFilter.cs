// Stand-in for Starcounter's Sc.Tools.Logging, which no registry serves: the time span that LogReader returns entries of.
using System;

namespace Sc.Tools.Logging
{
    public class LogFilter
    {
        public DateTime FromDateTime { get; set; }
        public DateTime ToDateTime { get; set; }
    }
}
