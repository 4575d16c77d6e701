namespace Wpf.Library
{
    /// <summary>
    /// Grilla de las pantallas: la DataGrid del toolkit, con sus filas y eventos de edición.
    /// </summary>
    public class APDataGrid : Microsoft.Windows.Controls.DataGrid
    {
    }
}
