/*
 * Contract for starting a process on a log file.
 */
using System;
using System.Diagnostics;

namespace Starcounter.LogViewer.Logs
{
    public interface ILogService
    {
        Process Start(String filename);
    }
}
