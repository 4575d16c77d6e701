using System.Data;
using System.Windows.Controls;

namespace PuntoDeVenta
{
    /// <summary>
    /// The preview that ControlReportes feeds in headless mode: it shows the report's first table
    /// in a read-only grid.
    /// </summary>
    public class ReportPreview : ContentControl
    {
        public ReportPreview()
        {
            ReportDocument = new ReportPreviewDocument(this);
        }

        public ReportPreviewDocument ReportDocument { get; private set; }
    }

    public class ReportPreviewDocument
    {
        private readonly ReportPreview preview;

        internal ReportPreviewDocument(ReportPreview preview)
        {
            this.preview = preview;
        }

        public void SetDataSource(DataSet dataSource)
        {
            preview.Content = new DataGrid { IsReadOnly = true, ItemsSource = dataSource.Tables[0].DefaultView };
        }
    }
}
