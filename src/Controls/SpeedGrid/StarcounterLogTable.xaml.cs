/*
 * Code-behind for a log table that hands its base class, BaseLogTable, the grid, the find and
 * filter text, and item-to-index lookups, all read from controls declared in the XAML. The grid
 * rows are the LogEntryWrapper items themselves, so the wrapper and index overrides work directly
 * on the grid's item collection. On the grid's first Loaded event, nine read-only columns are
 * built by hand.
 */
using RapidMinds.Controls.Wpf;
using RapidMinds.Controls.Wpf.Columns;
using Starcounter.LogViewer.Logs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Starcounter.LogViewer.Controls.Speed
{
    /// <summary>
    /// Interaction logic for StarcounterLogTable.xaml
    /// </summary>
    public partial class StarcounterLogTable : BaseLogTable
    {
        public StarcounterLogTable()
            : base()
        {
            // Creates the XAML-declared controls, DataGrid_Standard, MessageFind and
            // MessageFilter, which every override below reads, so it must run before any of them
            // is called.
            InitializeComponent();
        }

        protected override Selector GetGrid()
        {
            return DataGrid_Standard;
        }

        /// <summary>
        /// Moves the current item of the grid's item view to the matching entry; the entry is the
        /// wrapper itself, as GetItemWrapper shows.
        /// </summary>
        protected override void ScrollGrid(LogEntryWrapper newMatchingEntry)
        {
            this.DataGrid_Standard.Items.MoveCurrentTo(newMatchingEntry);
        }

        private void DataGrid_Standard_Loaded(object sender, RoutedEventArgs e)
        {
            SpeedGrid grid = (SpeedGrid)sender;
            // Loaded can fire again when the control re-enters the visual tree, and this check
            // keeps a second event from adding the nine columns twice.
            if (grid.Columns.Count == 0)
            {
                // Automatic columns are switched off so that only the columns listed below appear.
                grid.AutoGenerateColumns = false;
                // Each PropertyName names a property of the bound LogEntryWrapper items; the
                // widths run from 75 for Type to 400 for ShortMessage.
                IEnumerable<IColumn> cols = new ObservableCollection<IColumn>()
                {
                    new TextBoxColumn() { Width=75, Header = "Type", PropertyName = "Type", IsReadOnly = true },
                    new DateTimeColumn() { Width=100, Header = "DateTime", PropertyName="DateTime", IsReadOnly = true},
                    new TextBoxColumn() { Width=400, Header = "ShortMessage", PropertyName="ShortMessage", IsReadOnly = true},
                    new TextBoxColumn() { Width=100,  Header = "ActivityID", PropertyName="ActivityID", IsReadOnly = true},
                    new TextBoxColumn() { Width=100, Header="MachineName", PropertyName="MachineName", IsReadOnly = true},
                    new TextBoxColumn() { Width=150, Header="ServerName", PropertyName="ServerName", IsReadOnly = true},
                    new TextBoxColumn() { Width=120, Header="Source", PropertyName = "Source", IsReadOnly=true},
                    new TextBoxColumn() { Width=120, Header="Category", PropertyName = "Category", IsReadOnly=true},
                    new TextBoxColumn() { Width=100, Header="UserName", PropertyName="UserName", IsReadOnly = true}
                };

                foreach (IColumn c in cols)
                    grid.Columns.Add(c);
            }
        }
        protected override string GetFindText()
        {
            return MessageFind.Text;
        }

        protected override string GetFilterText()
        {
            return MessageFilter.Text;
        }

        /// <summary>
        /// Items need no wrapping here because the grid holds the LogEntryWrapper objects directly.
        /// </summary>
        protected override object GetItemWrapper(LogEntryWrapper item)
        {
            return item;
        }

        /// <summary>
        /// ItemCollection.IndexOf returns -1 when the wrapper is not among the grid's items.
        /// </summary>
        protected override int GetIndexFromWrapper(object wrapper)
        {
            return this.DataGrid_Standard.Items.IndexOf(wrapper);
        }
    }
}
