/*
 * Checks LogEntryWrapper, which turns a LogEntry into text. ShortMessage gives the message as one
 * line of at most 100 characters. The indexer and Count give each field as a string, indexed by a
 * Columns value. A DebugLogEntryWrapper built without an entry still gives values. ToString gives
 * one line per field, with the message last. Entry builds one fully filled entry that all the
 * tests share, and only its message changes.
 */
using System;
using System.Collections.Generic;
using Sc.Tools.Logging;
using Starcounter.LogViewer.Controls;
using Starcounter.LogViewer.Logs;
using Xunit;

namespace Starcounter.LogViewer.Tests
{
    // The wrapper behind the grid's rows, the Copy command and the detail window.
    public class LogEntryWrapperTests
    {
        /// <summary>
        /// Expected date texts are built from this same value with the current culture, so the
        /// tests hold whatever culture they run under.
        /// </summary>
        private static readonly DateTime When = new DateTime(2026, 12, 11, 9, 30, 0);

        private static LogEntry Entry(string message)
        {
            return new LogEntry
            {
                Type = EntryType.Warning,
                DateTime = When,
                ActivityID = 42,
                MachineName = "host",
                ServerName = "server",
                Source = "Kernel",
                Category = "Db",
                UserName = "admin",
                Message = message
            };
        }

        [Fact]
        public void ShortMessageIsOneLineOfAtMostHundredCharacters()
        {
            // The CR LF pair becomes a single space, not two.
            Assert.Equal("first second", new LogEntryWrapper(Entry("first\r\nsecond")).ShortMessage);

            // With CR LF collapsed, this message is 13 + 200 = 213 characters on one line. The cap
            // must cut it to exactly 100 and keep its start, so 13 characters of words and 87 x's
            // remain.
            var longMessage = new LogEntryWrapper(Entry("first\r\nsecond " + new string('x', 200))).ShortMessage;
            Assert.Equal(100, longMessage.Length);
            Assert.StartsWith("first second x", longMessage);
        }

        [Fact]
        public void ValuesStandInTheOrderOfColumns()
        {
            var wrapper = new LogEntryWrapper(Entry("started"));
            // Keying by column ties each expected text to its index through (int)column, so the
            // check does not depend on the order of the enum members.
            var expected = new Dictionary<LogEntryWrapper.Columns, string>
            {
                { LogEntryWrapper.Columns.ActivityID, "42" },
                { LogEntryWrapper.Columns.Category, "Db" },
                { LogEntryWrapper.Columns.DateTime, When.ToString("G") },
                { LogEntryWrapper.Columns.MachineName, "host" },
                { LogEntryWrapper.Columns.Message, "started" },
                { LogEntryWrapper.Columns.ServerName, "server" },
                { LogEntryWrapper.Columns.ShortMessage, "started" },
                { LogEntryWrapper.Columns.Type, "Warning" },
                { LogEntryWrapper.Columns.UserName, "admin" },
                { LogEntryWrapper.Columns.Source, "Kernel" }
            };

            // Ten values and no more, one for each column listed.
            Assert.Equal(expected.Count, wrapper.Count);
            foreach (var pair in expected)
                Assert.Equal(pair.Value, wrapper[(int)pair.Key]);

            // A null field gives an empty string, not null.
            var entry = Entry("started");
            entry.UserName = null;
            Assert.Equal(String.Empty, new LogEntryWrapper(entry)[(int)LogEntryWrapper.Columns.UserName]);
        }

        [Fact]
        public void DebugEntryWithoutLogEntryListsItsValues()
        {
            // Even without a LogEntry this wrapper gives a value for all ten columns.
            var wrapper = new DebugLogEntryWrapper();

            Assert.Equal(10, wrapper.Count);
            Assert.Equal("Critical", wrapper[(int)LogEntryWrapper.Columns.Type]);
        }

        [Fact]
        public void ToStringHoldsEveryFieldItShows()
        {
            // The message keeps its line breaks here, unlike ShortMessage.
            var text = new LogEntryWrapper(Entry("first\r\nsecond")).ToString();

            Assert.Contains("ActivityID: 42\r\n", text);
            Assert.Contains("Category: Db\r\n", text);
            // Concatenation uses When's default ToString, not the "G" format the indexer is
            // checked against.
            Assert.Contains("DateTime: " + When + "\r\n", text);
            Assert.Contains("MachineName: host\r\n", text);
            Assert.Contains("Source: Kernel\r\n", text);
            Assert.Contains("Type: Warning\r\n", text);
            Assert.Contains("UserName: admin\r\n", text);
            Assert.EndsWith("Message:\r\nfirst\r\nsecond\r\n", text);
        }
    }
}
