// Stand-in for RapidMinds' SpeedGrid, which no registry serves: a WPF ListView with a GridView that shows a column
// for each IColumn added to Columns; its cells show text and are never edited.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Data;
using RapidMinds.Controls.Wpf.Columns;

namespace RapidMinds.Controls.Wpf
{
    public class SpeedGrid : ListView
    {
        private readonly GridView m_view = new GridView();

        public SpeedGrid()
        {
            View = m_view;
            Columns = new ObservableCollection<IColumn>();
            Columns.CollectionChanged += OnColumnsChanged;
        }

        public ObservableCollection<IColumn> Columns { get; private set; }

        public bool AutoGenerateColumns { get; set; }

        private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            m_view.Columns.Clear();
            foreach (var column in Columns)
            {
                m_view.Columns.Add(new GridViewColumn
                {
                    Header = column.Header,
                    Width = column.Width,
                    DisplayMemberBinding = new Binding(column.PropertyName)
                });
            }
        }
    }
}
