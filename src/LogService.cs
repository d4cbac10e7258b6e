/*
 * Starts a new, windowless process of the assembly that holds this class and passes the given
 * filename as its command line.
 */
using System;
using System.Diagnostics;
using System.IO;
using Starcounter.LogViewer.Logs;

namespace Starcounter.LogViewer
{
    public class LogService : ILogService
    {
        public Process Start(string filename)
        {
            // The path of the running assembly's own file, so the program launches another copy of
            // itself.
            String location = this.GetType().Assembly.Location;
			FileInfo fi = new FileInfo(location);
            return LogService.ExecuteProcess(fi, filename);
        }

        internal static Process ExecuteProcess(FileInfo fi, string args)
        {
            Process process = null;
            // When the file is missing, no process starts and null is returned, so callers must
            // check for null.
            if (fi.Exists)
            {
                process = new Process();
                process.StartInfo.WorkingDirectory = fi.Directory.FullName;
                process.StartInfo.FileName = fi.FullName;
                // An empty or null argument leaves Arguments at its default.
                if (!string.IsNullOrEmpty(args))
				    process.StartInfo.Arguments = args;
                
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                // Lets the caller subscribe to the Exited event of the returned process.
                process.EnableRaisingEvents = true;
                process.Start();
            }
            return process;
        }
    }
}
