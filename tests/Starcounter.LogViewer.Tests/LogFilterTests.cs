/*
 * Checks the row filter of the log table. An indexer by EntryType hides or shows all entries of
 * one type. MessageFilter is matched without regard to case. IsVisible takes any object. The alias
 * picks this LogFilter over the Sc.Tools.Logging class of the same name, since both using
 * directives would bring it in.
 */
using Sc.Tools.Logging;
using Starcounter.LogViewer.Logs;
using Xunit;
using LogFilter = Starcounter.LogViewer.Controls.LogFilter;

namespace Starcounter.LogViewer.Tests
{
    // The filter behind the table's type check boxes and its message filter.
    public class LogFilterTests
    {
        private static LogEntryWrapper Wrap(EntryType type, string message)
        {
            return new LogEntryWrapper(new LogEntry { Type = type, Message = message });
        }

        [Fact]
        public void HiddenTypeHidesItsEntriesUntilShownAgain()
        {
            var filter = new LogFilter();
            var error = Wrap(EntryType.Error, "disk full");
            var notice = Wrap(EntryType.Notice, "started");

            // Hiding Error leaves Notice entries untouched.
            filter[EntryType.Error] = false;
            Assert.False(filter.IsVisible(error));
            Assert.True(filter.IsVisible(notice));

            filter[EntryType.Error] = true;
            Assert.True(filter.IsVisible(error));
        }

        [Fact]
        public void MessageFilterMatchesCaseInsensitively()
        {
            var filter = new LogFilter { MessageFilter = "DISK" };

            Assert.True(filter.IsVisible(Wrap(EntryType.Error, "the disk is full")));
            Assert.False(filter.IsVisible(Wrap(EntryType.Error, "started")));
        }

        [Fact]
        public void ItemThatIsNotALogEntryStaysVisible()
        {
            var filter = new LogFilter { MessageFilter = "disk" };

            // An item that is not a wrapper stays visible even while a message filter is set.
            Assert.True(filter.IsVisible("not an entry"));
        }
    }
}
