/*
 * Hosts a log grid and offers refresh, start/pause, clear, copy and find-next commands over a
 * LogWatcher taken from DataContext, plus filtering by entry type and by message text. Each
 * command runs its handler on the thread pool. Handlers that need UI state first hop to the UI
 * scheduler through GetDataContext, then act on the watcher or its Repository off the UI thread.
 * Filtering keeps its state in a LogFilter whose IsVisible becomes the grid's item filter.
 * Find-next keeps the last hit in _currentMatchingItem until the search text changes, and derived
 * tables supply the grid, text boxes, scrolling and match wrappers by overriding the virtual
 * hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Starcounter.LogViewer.Logs;
using Sc.Tools.Logging;
using System.Windows.Controls.Primitives;
using System.Threading.Tasks;
using System.Threading;
using Heads.WPF.Commons;
using System.Windows.Input;

namespace Starcounter.LogViewer.Controls
{
    /// <summary>
    /// Implements ICommandProvider by exposing, through Commands, the six commands built in the
    /// constructor.
    /// </summary>
    public class BaseLogTable : Grid, ICommandProvider
    {

        /// <summary>
        /// Base for the table's commands: each keeps its owning table and is built with the owner's
        /// UI scheduler.
        /// </summary>
        public abstract class LogTableCommand : CommandTask
        {
            protected readonly BaseLogTable m_owner;
            /// <summary>
            /// Called on a thread-pool thread (see DoExecute), so implementations cannot touch WPF
            /// elements directly.
            /// </summary>
            protected abstract void OnInvoke();

            public LogTableCommand(BaseLogTable owner)
                : base(new CommandGroup(), owner.m_uiScheduler, null, null)
            {
                m_owner = owner;
            }

            /// <summary>
            /// Default position 0; overrides give Refresh 0, Start and Pause 1, Clear 2 and Copy 3,
            /// while FindNext keeps the default 0.
            /// </summary>
            public virtual int Index
            {
                get { return 0; }
            }

            /// <summary>
            /// Sealed, so derived commands customise only OnInvoke.
            /// </summary>
            sealed protected override Task DoExecute(object parameter)
            {
                // Starts OnInvoke on the thread pool with Task.Factory.StartNew; child tasks that
                // OnInvoke starts with AttachedToParent, as GetDataContext does, keep the returned
                // task from completing until they finish.
                return Task.Factory.StartNew(OnInvoke, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
            }


        }


        /// <summary>
        /// Restarts the watcher over the FromDate to ToDate range; bound to F5.
        /// </summary>
        class RefreshCommand : LogTableCommand
        {
            public RefreshCommand(BaseLogTable owner) : base(owner) { }

            public override int Index
            {
                get
                {
                    return 0;
                }
            }
            public override string Header
            {
                get
                {
                    return RefreshStr;
                }
            }

            public override HotkeyHelper HotkeyInfo
            {
                get
                {
                    return new HotkeyHelper(this, Key.F5);
                }
            }

            protected override void OnInvoke()
            {
                m_owner.OnRefresh();
            }
        }

        /// <summary>
        /// Shown while capture runs; F7 disables the repository and swaps this button for
        /// StartCommand.
        /// </summary>
        class PauseCommand : LogTableCommand
        {
            /// <summary>
            /// Internal so ShowStart can flip it; the Visibility override reads it.
            /// </summary>
            internal Visibility m_visibility;

            public PauseCommand(BaseLogTable owner) : base(owner)
            {
                m_visibility = Visibility.Visible;
            }

            public override int Index
            {
                get
                {
                    return 1;
                }
            }
            public override Visibility Visibility
            {
                get
                {
                    return m_visibility;
                }
            }
            public override string Header
            {
                get
                {
                    return PauseStr;
                }
            }

            public override HotkeyHelper HotkeyInfo
            {
                get
                {
                    return new HotkeyHelper(this, Key.F7);
                }
            }

            protected override void OnInvoke()
            {
                m_owner.OnPause();
            }
        }

        /// <summary>
        /// Collapsed at first because the table starts in the running state; F6 re-enables the
        /// repository.
        /// </summary>
        class StartCommand : LogTableCommand
        {
            internal Visibility m_visibility;
            public StartCommand(BaseLogTable owner) : base(owner)
            {
                m_visibility = Visibility.Collapsed;
            }

            public override int Index
            {
                get
                {
                    return 1;
                }
            }
            public override Visibility Visibility
            {
                get
                {
                    return m_visibility;
                }
            }
            public override string Header
            {
                get
                {
                    return StartStr;
                }
            }
            public override HotkeyHelper HotkeyInfo
            {
                get
                {
                    return new HotkeyHelper(this, Key.F6);
                }
            }

            protected override void OnInvoke()
            {
                m_owner.OnStart();
            }
        }

        /// <summary>
        /// F8 empties the watcher's repository.
        /// </summary>
        class ClearCommand : LogTableCommand
        {
            public ClearCommand(BaseLogTable owner) : base(owner) { }

            public override int Index
            {
                get
                {
                    return 2;
                }
            }
            public override string Header
            {
                get
                {
                    return ClearStr;
                }
            }
            public override HotkeyHelper HotkeyInfo
            {
                get
                {
                    return new HotkeyHelper(this, Key.F8);
                }
            }

            protected override void OnInvoke()
            {
                m_owner.OnClearLogs();
            }
        }

        /// <summary>
        /// F9 copies the selected entry's full text. OnCopySelected is handed to the inherited
        /// UITask instead of being called directly like the Refresh, Pause, Start and Clear
        /// handlers.
        /// </summary>
        class CopySelectedCommand : LogTableCommand
        {
            public CopySelectedCommand(BaseLogTable owner)
                : base(owner)
            {
            }

            public override int Index
            {
                get
                {
                    return 3;
                }
            }

            public override string Header
            {
                get
                {
                    return CopySelectedStr;
                }
            }

            public override HotkeyHelper HotkeyInfo
            {
                get
                {
                    return new HotkeyHelper(this, Key.F9);
                }
            }

            protected override void OnInvoke()
            {
                UITask(m_owner.OnCopySelected);
            }
        }

        /// <summary>
        /// F3 runs the next search; it keeps the default Index 0.
        /// </summary>
        class FindNextCommand : LogTableCommand
        {
            public FindNextCommand(BaseLogTable owner) : base(owner) { }

            public override string Header
            {
                get
                {
                    return FindNextStr;
                }
            }

            public override HotkeyHelper HotkeyInfo
            {
                get
                {
                return new HotkeyHelper(this, Key.F3);
                }
            }

            protected override void OnInvoke()
            {
                UITask(m_owner.OnFindNext);
            }
        }

        private const string RefreshStr = "Refresh";
        private const string ClearStr = "Clear";
        private const string StartStr = "Start";
        private const string PauseStr = "Pause";
        private const string CopySelectedStr = "Copy";
        private const string FindNextStr = "FindNextCommand";

        /// <summary>
        /// The (long) cast is required: DependencyProperty.Register throws when the default value's
        /// type differs from the property type.
        /// </summary>
        public static readonly DependencyProperty FileSizeProperty = DependencyProperty.Register("FileSize", typeof(long), typeof(BaseLogTable), new UIPropertyMetadata((long)0));
        /// <summary>
        /// DateTime.Now is evaluated once, when the static field is initialised, so every table's
        /// default FromDate is that same moment.
        /// </summary>
        public static readonly DependencyProperty FromDateProperty = DependencyProperty.Register("FromDate", typeof(DateTime), typeof(BaseLogTable), new UIPropertyMetadata(DateTime.Now));
        /// <summary>
        /// With ToDate at DateTime.MaxValue the default range has no upper bound.
        /// </summary>
        public static readonly DependencyProperty ToDateProperty = DependencyProperty.Register("ToDate", typeof(DateTime), typeof(BaseLogTable), new UIPropertyMetadata(DateTime.MaxValue));

        private readonly HashSet<EntryType> _hiddenCategories;
        private readonly LogFilter _filter;
        /// <summary>
        /// Wrapper of the last find-next hit, produced by GetItemWrapper; null makes the next
        /// search start at row 0.
        /// </summary>
        private object _currentMatchingItem;

        private readonly TaskScheduler m_uiScheduler;

        private readonly RefreshCommand m_refreshCmd;
        private readonly ClearCommand m_clearCmd;
        private readonly PauseCommand m_pauseCmd;
        private readonly StartCommand m_startCmd;
        private readonly FindNextCommand m_findNextCmd;
        private readonly CopySelectedCommand m_copy;
        /// <summary>
        /// The order in which Commands enumerates the commands; it differs from their Index values.
        /// </summary>
        private readonly IBaseCommand[] m_commands;

        public long FileSize
        {
            get { return (long)GetValue(FileSizeProperty); }
            set { SetValue(FileSizeProperty, value); }
        }

        public DateTime FromDate
        {
            get { return (DateTime)GetValue(FromDateProperty); }
            set { SetValue(FromDateProperty, value); }
        }

        public DateTime ToDate
        {
            get { return (DateTime)GetValue(ToDateProperty); }
            set { SetValue(ToDateProperty, value); }
        }

        public BaseLogTable()
        {
            // Captures the constructing thread's context, so the table must be created on the UI
            // thread. It is assigned before the commands because each command's constructor reads
            // it.
            m_uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            _filter = new LogFilter();
            _hiddenCategories = new HashSet<EntryType>();

            m_refreshCmd = new RefreshCommand(this);
            m_clearCmd = new ClearCommand(this);
            m_pauseCmd = new PauseCommand(this);
            m_startCmd = new StartCommand(this);
            m_findNextCmd = new FindNextCommand(this);
            m_copy = new CopySelectedCommand(this);

            m_commands = new IBaseCommand[] { m_refreshCmd, m_startCmd, m_pauseCmd, m_clearCmd , m_copy, m_findNextCmd };
        }

        /// <summary>
        /// Reads DataContext and the date range on the UI thread, then calls Restart from the
        /// thread pool; both tasks attach to the running command task.
        /// </summary>
        private void OnRefresh()
        {
            GetDataContext().
                ContinueWith(t =>
                {
                    // t.Result rethrows a failure from GetDataContext, such as a DataContext that
                    // is not a LogWatcher, wrapped in an AggregateException.
                    var contextTup = t.Result;
                    var viewer = contextTup.Item1;
                    var from   = contextTup.Item2;
                    var to     = contextTup.Item3;
                    viewer.Restart(from, to);

                }, CancellationToken.None, TaskContinuationOptions.AttachedToParent, TaskScheduler.Default);
        }

        /// <summary>
        /// DataContext and dependency properties belong to the UI thread, so the tuple is built by
        /// a task on m_uiScheduler and callers continue from it elsewhere.
        /// </summary>
        private Task<Tuple<LogWatcher,DateTime,DateTime>> GetDataContext()
        {
            return Task.Factory.StartNew(() => Tuple.Create((LogWatcher)DataContext,FromDate,ToDate), CancellationToken.None, TaskCreationOptions.AttachedToParent, m_uiScheduler);
        }

        /// <summary>
        /// Checked shows the box's entry type and unchecked hides it, then the grid filter is
        /// reapplied. IsChecked.Value throws if the box is in the indeterminate state.
        /// </summary>
        protected void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var cb = (CheckBox)sender;
            var type = GetEntryType(cb);
            _filter[type] = cb.IsChecked.Value;
            RefreshItems();
            e.Handled = true;
        }

        private void RefreshItems()
        {
            // Does nothing when GetGrid returns null. The first call installs _filter.IsVisible;
            // later calls keep whatever filter the items already carry.
            var grid = GetGrid();
            if (null != grid)
            {
                var items = grid.Items;
                var filter = items.Filter;
                if (filter == null)
                    filter = _filter.IsVisible;
                items.Filter = null; // Force CollectionChanged. Is there a better way?
                items.Filter = filter;
            }
        }

        /// <summary>
        /// The base throws, so derived tables must override it: RefreshItems, OnCopySelected and
        /// OnFindNext all call it.
        /// </summary>
        protected virtual Selector GetGrid()
        {
            throw new NotImplementedException();
        }

        private EntryType GetEntryType(CheckBox cb)
        {
            // Drops the last three characters of the box name and parses the rest. A box named
            // CriticalCbx maps to EntryType.Critical, and a name with no matching member makes
            // Enum.Parse throw.
            string typeName = cb.Name.Substring(0, cb.Name.Length - 3);
            return (EntryType)Enum.Parse(typeof(EntryType), typeName);
        }

        /// <summary>
        /// Enables the repository once the data context arrives, but flips the buttons straight
        /// away without waiting for that task; the Boolean returned by the continuation is not
        /// read.
        /// </summary>
        private void OnStart()
        {
            GetDataContext().ContinueWith<bool>(t =>
            {
                return t.Result.Item1.Repository.Enabled = true;
            });
            ShowStart(false);
        }

        private void OnPause()
        {
            // Mirror of OnStart: it disables the repository and shows Start in Pause's place.
            GetDataContext().ContinueWith<bool>(t =>
            {
                return t.Result.Item1.Repository.Enabled = false;
            });
            ShowStart(true);
        }

        // Start and Pause share one place (Index 1): only the one that can be taken is shown.
        private void ShowStart(bool paused)
        {
            m_startCmd.m_visibility = paused ? Visibility.Visible : Visibility.Collapsed;
            m_pauseCmd.m_visibility = paused ? Visibility.Collapsed : Visibility.Visible;
            // Raising the change for the overridden Visibility property makes bound items reread
            // m_visibility.
            m_startCmd.OnPropertyChanged("Visibility");
            m_pauseCmd.OnPropertyChanged("Visibility");
        }

        private void OnClearLogs()
        {
            // The repository is cleared on a continuation of the UI-thread read, not on the UI
            // thread.
            GetDataContext().ContinueWith(t =>
            {
                t.Result.Item1.Repository.Clear();
            });
        }

        private void OnCopySelected()
        {
            // With nothing selected nothing is copied; a selected item that is not a
            // LogEntryWrapper throws on the cast.
            LogEntryWrapper item = (LogEntryWrapper)GetGrid().SelectedItem;
            if (null != item)
                Clipboard.SetText(item.ToString());
        }

        /// <summary>
        /// Opens the entry's full text in a LogViewerForm placed 100 pixels right of and below the
        /// main window, capped 150 pixels short of the primary screen's size. The event is marked
        /// handled even when nothing is selected.
        /// </summary>
        protected void OnGridMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var grid = (Selector)sender;
            var item = (LogEntryWrapper)grid.SelectedItem;
            if (null != item)
            {
                var win = new LogViewerForm(item.ToString());
                win.Left = Application.Current.MainWindow.Left + 100;
                win.Top = Application.Current.MainWindow.Top + 100;
                win.MaxHeight = SystemParameters.PrimaryScreenHeight - 150;
                win.MaxWidth = SystemParameters.PrimaryScreenWidth - 150;
                win.Show();
            }
            e.Handled = true;
        }

        protected void OnFilter(object sender, RoutedEventArgs e)
        {
            // Empty filter text leaves only the type check in LogFilter.IsVisible.
            _filter.MessageFilter = GetFilterText();
            RefreshItems();
            e.Handled = true;

        }

        /// <summary>
        /// Searches forward from the row after the last hit for a Message containing the find text,
        /// ignoring case under the current culture, and selects the first hit. It does not wrap:
        /// with hits at rows 3 and 7, calls select 3, then 7, then change nothing until
        /// OnFindTextChanged clears the last hit.
        /// </summary>
        private void OnFindNext()
        {
            var str = GetFindText();
            if (!String.IsNullOrEmpty(str))
            {
                LogEntryWrapper newMatchingEntry = null;
                int matchingItemIndex = 0;
                var grid = GetGrid();
                
                var start = 0;
                if (_currentMatchingItem != null)
                {
                    // If the previous hit cannot be located, the exception is swallowed and the
                    // search starts again at row 0.
                    try
                    {
                        start = GetIndexFromWrapper(_currentMatchingItem) + 1;
                    }
                    catch (Exception) { }


                }

                for (var i = start; i < grid.Items.Count; i++)
                {
                    var currentLogEntry = (LogEntryWrapper)grid.Items[i];
                    if (-1 != currentLogEntry.Message.IndexOf(str, StringComparison.CurrentCultureIgnoreCase))
                    {
                        matchingItemIndex = i;
                        newMatchingEntry = currentLogEntry;
                        // The wrapper is stored instead of the row number; the next call looks up
                        // its current row through GetIndexFromWrapper.
                        _currentMatchingItem = GetItemWrapper(currentLogEntry);
                        break;
                    }
                }

                if (newMatchingEntry != null)
                    grid.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() => 
                    {
                        ScrollGrid(newMatchingEntry);
                        grid.SelectedIndex = matchingItemIndex;
                    }));
            }
       }

       /// <summary>
       /// These five hooks throw in the base class. OnFindNext catches only the exception from
       /// GetIndexFromWrapper, and then searches from row 0.
       /// </summary>
       protected virtual object GetItemWrapper(LogEntryWrapper item)
       {
           throw new NotImplementedException();
       }

       protected virtual int GetIndexFromWrapper(object wrapper)
       {
           throw new NotImplementedException();
       }

        protected virtual string GetFindText()
        {
            throw new NotImplementedException();
        }

        protected virtual string GetFilterText()
        {
            throw new NotImplementedException();
        }

        protected virtual void ScrollGrid(LogEntryWrapper newMatchingEntry)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Any edit of the find text drops the last hit, so the next find-next starts again at the
        /// first row.
        /// </summary>
        protected void OnFindTextChanged(object sender, TextChangedEventArgs e)
        {
            _currentMatchingItem = null;
            e.Handled = true;
        }

        public IEnumerable<IBaseCommand> Commands
        {
            // Returns the array itself.
            get { return m_commands; }
        }
    }

    /// <summary>
    /// Holds the rules the grid filter applies: a set of hidden entry types and an optional message
    /// substring.
    /// </summary>
    public class LogFilter
    {
        private readonly HashSet<EntryType> _disabledTypes;

        public LogFilter()
        {
            _disabledTypes = new HashSet<EntryType>();
        }

        /// <summary>
        /// True means the type is shown. Setting true removes it from the hidden set and false adds
        /// it; repeating either is harmless, as the set ignores duplicates.
        /// </summary>
        public bool this[EntryType type]
        {
            get { return !_disabledTypes.Contains(type); }
            set
            {
                if (value)
                    _disabledTypes.Remove(type);
                else
                    _disabledTypes.Add(type);
            }
        }

        public string MessageFilter { get; set; }

        /// <summary>
        /// Items that are not LogEntryWrapper are always shown. A wrapper is shown when its type is
        /// not hidden and, if MessageFilter is non-empty, its Message contains that text ignoring
        /// case. With the filter "disk", a Critical entry "Disk full" shows unless Critical is
        /// hidden.
        /// </summary>
        internal bool IsVisible(object entry)
        {
            var ret = false;
            var logEntryWrapper = entry as LogEntryWrapper;
            if (null != logEntryWrapper)
            {
                if (!_disabledTypes.Contains(logEntryWrapper.Type))
                {
                    ret = true;
                    if (!String.IsNullOrEmpty(MessageFilter))
                        ret = -1 != logEntryWrapper.Message.IndexOf(MessageFilter, StringComparison.CurrentCultureIgnoreCase);
                }
            }
            else
                ret  = true;

            return ret;
        }
    }
}
