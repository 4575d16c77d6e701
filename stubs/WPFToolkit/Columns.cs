// Stand-in for the WPF Toolkit's DataGrid columns and DatePicker (Microsoft.Windows.Controls): the
// framework's controls of the same names.
namespace Microsoft.Windows.Controls
{
    public class DataGridTextColumn : System.Windows.Controls.DataGridTextColumn
    {
    }

    public class DataGridTemplateColumn : System.Windows.Controls.DataGridTemplateColumn
    {
    }

    public class DataGridCheckBoxColumn : System.Windows.Controls.DataGridCheckBoxColumn
    {
    }

    public class DataGridHyperlinkColumn : System.Windows.Controls.DataGridHyperlinkColumn
    {
    }

    public class DatePicker : System.Windows.Controls.DatePicker
    {
    }
}
