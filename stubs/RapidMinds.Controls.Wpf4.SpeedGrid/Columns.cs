// Stand-in for RapidMinds' SpeedGrid, which no registry serves: the columns that SpeedGrid shows.
namespace RapidMinds.Controls.Wpf.Columns
{
    public interface IColumn
    {
        double Width { get; set; }
        string Header { get; set; }
        string PropertyName { get; set; }
        bool IsReadOnly { get; set; }
    }

    public class TextBoxColumn : IColumn
    {
        public double Width { get; set; }
        public string Header { get; set; }
        public string PropertyName { get; set; }
        public bool IsReadOnly { get; set; }
    }

    public class DateTimeColumn : TextBoxColumn
    {
    }
}
