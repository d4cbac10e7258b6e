// Stand-in for Starcounter's Sc.Tools.Logging, which no registry serves. It reads the *.log files of a directory in
// name order; each line is one entry of nine tab-separated fields (date and time in ISO 8601, type, activity id,
// machine, server, source, category, user, message with \n for a line break), as README.md shows.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Sc.Tools.Logging
{
    public class LogReader
    {
        private const int WaitMilliseconds = 200;

        private readonly string m_directoryPath;
        private readonly LogFilter m_filter;
        private readonly int m_bufferSize;
        private readonly object m_lock = new object();
        private readonly StringBuilder m_line = new StringBuilder();
        private string m_fileName;
        private StreamReader m_reader;
        private bool m_closed;

        public LogReader(string directoryPath, LogFilter filter, int bufferSize)
        {
            m_directoryPath = directoryPath;
            m_filter = filter;
            m_bufferSize = bufferSize;
        }

        public void Open()
        {
            OpenNextFile();
        }

        // Returns the next entry within the filter's dates. At the end of the log it returns null, or, when asked to
        // wait, waits for lines appended to the files or for new files until Close is called.
        public LogEntry Read(bool wait)
        {
            while (true)
            {
                lock (m_lock)
                {
                    if (m_closed)
                        return null;
                    string line;
                    while ((line = ReadLine(wait)) != null)
                    {
                        if (line.Length == 0)
                            continue;
                        var entry = Parse(line);
                        if (entry.DateTime >= m_filter.FromDateTime && entry.DateTime <= m_filter.ToDateTime)
                            return entry;
                    }
                    if (!wait)
                        return null;
                }
                Thread.Sleep(WaitMilliseconds);
            }
        }

        public void Close()
        {
            lock (m_lock)
            {
                m_closed = true;
                if (m_reader != null)
                    m_reader.Dispose();
                m_reader = null;
            }
        }

        private string ReadLine(bool wait)
        {
            while (true)
            {
                int c = m_reader == null ? -1 : m_reader.Read();
                if (c == '\n')
                    return TakeLine();
                if (c != -1)
                {
                    m_line.Append((char)c);
                    continue;
                }
                // At the end of a file a line that is not ended yet waits for its writer, unless a newer file follows.
                bool opened = OpenNextFile();
                if (m_line.Length > 0 && (opened || !wait))
                    return TakeLine();
                if (!opened)
                    return null;
            }
        }

        private string TakeLine()
        {
            var line = m_line.ToString().TrimEnd('\r');
            m_line.Clear();
            return line;
        }

        private bool OpenNextFile()
        {
            var next = Directory.GetFiles(m_directoryPath, "*.log")
                .Where(f => m_fileName == null || String.CompareOrdinal(f, m_fileName) > 0)
                .OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault();
            if (next == null)
                return false;
            if (m_reader != null)
                m_reader.Dispose();
            m_fileName = next;
            m_reader = new StreamReader(new FileStream(next, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, m_bufferSize));
            return true;
        }

        private static LogEntry Parse(string line)
        {
            var fields = line.Split('\t');
            if (fields.Length != 9)
                throw new FormatException("A log line holds nine tab-separated fields: " + line);
            return new LogEntry
            {
                DateTime = DateTime.Parse(fields[0], CultureInfo.InvariantCulture),
                Type = (EntryType)Enum.Parse(typeof(EntryType), fields[1]),
                ActivityID = Int64.Parse(fields[2], CultureInfo.InvariantCulture),
                MachineName = fields[3],
                ServerName = fields[4],
                Source = fields[5],
                Category = fields[6],
                UserName = fields[7],
                Message = fields[8].Replace("\\n", "\r\n")
            };
        }
    }
}
