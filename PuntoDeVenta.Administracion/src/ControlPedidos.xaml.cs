/*
 * Manages purchase orders in two tabs: placed orders, searched by date range, number and supplier,
 * and deleted orders, searched by date range and number. Placed orders come from
 * OrquestadorPedidos as entities and are turned into PedidoVO rows carrying the supplier name
 * before they are bound to OrdersGrid, while deleted orders are bound as raw entities. The
 * supplier filter is shared state: the supplier search popup sets proveedorSeleccionado through
 * its callback, emptying the supplier box clears it, and BuscarPedidos reads it. The selected
 * placed order can be deleted, printed as an HTML report, exported to an Excel sheet or opened in
 * a detail popup.
 */
namespace PuntoDeVenta {
    using BaseLibrary;
    using Wpf.Library;
    using ElleVex.Entities;
    using ElleVex.Modelo;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    
    
    /// <summary>
    /// Lógica de interacción para ControlPedidos.xaml
    /// </summary>
    public sealed partial class ControlPedidos : System.Windows.Controls.UserControl, Wpf.Library.IPopupChild, Wpf.Library.IPopupChildClose
    {
        
        private Proveedor proveedor;
        
        private Proveedor proveedorSeleccionado;
        
        private Cliente cliente;
        
        private List<ElleVex.Modelo.Entities.ValueObjects.ProductoPedidoVO> productosPedido = new List<ElleVex.Modelo.Entities.ValueObjects.ProductoPedidoVO>();
        
        private OrquestadorProductos orquestadorProductos;
        
        private OrquestadorPedidos orquestadorPedidos;
        
        private OrquestadorProveedores orquestadorProveedores;
        
        private OrquestadorClientes orquestadorClientes;

        public ControlPedidos()
        {
            this.Inicializar();
        }

        public event System.EventHandler<GenericEventArgs<bool>> DebeCerrar;

        private void Inicializar()
        {
            // InitializeComponent sits outside the try, so a XAML load failure propagates to the
            // caller. If any orchestrator constructor throws, the error is shown and the
            // orchestrators after it stay null.
            this.InitializeComponent();
            try
            {
                this.orquestadorProductos = new OrquestadorProductos();
                this.orquestadorPedidos = new OrquestadorPedidos();
                this.orquestadorProveedores = new OrquestadorProveedores();
                this.orquestadorClientes = new OrquestadorClientes();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void tbcPedidosBorrados_Selected(object sender, RoutedEventArgs e)
        {
            // Selecting the deleted-orders tab reloads every deleted order without applying the
            // filter boxes; the filtered list comes from the search button instead.
            this.CargarPedidosBorrados();
        }

        private void tbiRealizados_Selected(object sender, RoutedEventArgs e)
        {
            this.BuscarPedidos();
        }

        private void Grp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void FechaHasta_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        
        private void Buscar_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.BuscarPedidos();
        }
        
        private void Importar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ControlCrearPedido item = new ControlCrearPedido();
                // Subscribed before ShowDialog so that the list refreshes, picking up the new
                // order, when the creation control signals it should close.
                item.DebeCerrar += Crear_DebeCerrar;
                Popup pop = Util.CrearPopup("Nuevo pedido de importación", Util.PopupMaxWidth, Util.PopupMaxHeight, item);
                pop.ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
        
        private void Crear_DebeCerrar(object sender, GenericEventArgs<bool> e)
        {
            this.BuscarPedidos();
        }
        
        private void Eliminar_Click(object sender, RoutedEventArgs e)
        {
            // Only a PedidoVO selection counts; with no selection a warning is shown and the
            // method stops before asking anything.
            ElleVex.Modelo.Entities.ValueObjects.PedidoVO item = this.OrdersGrid.SelectedValue as ElleVex.Modelo.Entities.ValueObjects.PedidoVO;
            if (item == null)
            {
                Util.ShowWarning("Pedidos", "Seleccione un pedido primero");
                return;
            }
            // The order is deleted only when ShowQuestion returns true, and deletion errors are
            // not caught here.
            bool cancelar = Util.ShowQuestion("Pedidos", "¿Desea eliminar el pedido seleccionado?", null);
            if (cancelar)
            {
                this.orquestadorPedidos.EliminarPedido(item.idPedido);
                Util.ShowInfo("Pedidos", "Pedido eliminado correctamente");
                this.BuscarPedidos();
            }
        }
        
        private void Exportar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ElleVex.Modelo.Entities.ValueObjects.PedidoVO item = this.OrdersGrid.SelectedValue as ElleVex.Modelo.Entities.ValueObjects.PedidoVO;
                if (item == null)
                {
                    Util.ShowWarning("Pedidos", "Seleccione un pedido primero");
                    return;
                }
                // Prints the selected order through ImprimirPedido, passing its supplier name for
                // the report title. Any failure, including one while printing, shows a single
                // generic warning without details.
                this.ImprimirPedido(item.idPedido, item.proveedor);
            }
            catch
            {
                Util.ShowWarning("Pedidos", "Error exportando pedido");
            }
        }
        
        private void NotasPedido_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ElleVex.Modelo.Entities.ValueObjects.PedidoVO pedido = this.OrdersGrid.SelectedValue as ElleVex.Modelo.Entities.ValueObjects.PedidoVO;
                if (pedido == null)
                {
                    Util.ShowWarning("Pedidos", "Seleccione un pedido primero");
                    return;
                }
                IEnumerable<ElleVex.Modelo.Entities.PedidoProductoVO> productosPedidos = this.orquestadorPedidos.ProductosPorPedido(pedido.idPedido);
                // Row 1 holds the headers, so products start at row 2; for example, the third
                // product is written to A4, B4 and C4.
                int indice = 2;
                // The default file name combines the order number with today's date as
                // day-month-year. The user can change it in the dialog, and cancelling writes
                // nothing.
                string filename = string.Format("Pedido_{0}_{1}.xlsx", pedido.numero, System.DateTime.Now.ToString("dd-MM-yyyy"));
                Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
                dialog.Filter = "Archivo Excel (*.xlsx) | *.xlsx";
                dialog.FileName = filename;
                // ShowDialog returns a nullable bool, and only an explicit true, meaning a file
                // was chosen, lets the export continue.
                bool? result = dialog.ShowDialog();
                if (result == true)
                {
                    using (SpreadsheetLight.SLDocument sl = new SpreadsheetLight.SLDocument())
                    {
                        sl.SetCellValue("A1", "Código Externo");
                        sl.SetCellValue("B1", "Descripción");
                        sl.SetCellValue("C1", "Cantidad");
                        foreach (ElleVex.Modelo.Entities.PedidoProductoVO productosPedido in productosPedidos)
                        {
                            sl.SetCellValue(string.Format("A{0}", indice), productosPedido.CodigoProducto);
                            sl.SetCellValue(string.Format("B{0}", indice), productosPedido.NombreProducto);
                            sl.SetCellValue(string.Format("C{0}", indice), productosPedido.Cantidad);
                            indice++;
                        }

                        // The workbook is saved directly to the path the user picked.
                        sl.SaveAs(dialog.FileName);
                        Util.ShowInfo("Pedidos", "Los datos se exportaron correctamente");
                    }
                }
            }
            catch
            {
                Util.ShowWarning("Pedidos", "Error exportando pedido");
            }
        }
        
        private void DetallePedido_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty selection is turned into an exception so that HandleException shows the
                // message to the user.
                if (this.OrdersGrid.SelectedItem == null)
                {
                    throw new ApplicationException("Seleccione un pedido primero");
                }
                ElleVex.Modelo.Entities.ValueObjects.PedidoVO selectedPedido = this.OrdersGrid.SelectedItem as ElleVex.Modelo.Entities.ValueObjects.PedidoVO;
                ControlDetallePedido win = new ControlDetallePedido(selectedPedido.idPedido);
                Popup pop = Util.CrearPopup("Detalle de pedido", 800, 350, win);
                pop.ShowDialog();
            }
            catch (Exception ex)
            {

                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Skips a null list and null entries and returns an empty list rather than null. Each
        /// order with a supplier id triggers one ObtenerProveedor lookup to fill the supplier name,
        /// and orders without one get an empty name.
        /// </summary>
        private IEnumerable<ElleVex.Modelo.Entities.ValueObjects.PedidoVO> ConvertirPedidos(IEnumerable<ElleVex.Modelo.Entities.Pedido> pedidos)
        {
            List<ElleVex.Modelo.Entities.ValueObjects.PedidoVO> result = new List<ElleVex.Modelo.Entities.ValueObjects.PedidoVO>();
            if (pedidos != null)
            {
                foreach (ElleVex.Modelo.Entities.Pedido pedido in pedidos)
                {
                    if (pedido != null)
                    {
                        result.Add(new ElleVex.Modelo.Entities.ValueObjects.PedidoVO()
                        {
                            idPedido = pedido.id,
                            numero = pedido.numero,
                            fecha = pedido.fecha,
                            proveedor = (pedido.idProveedor == null ? string.Empty : this.orquestadorProveedores.ObtenerProveedor(pedido.idProveedor.Value).Valores.nombre)
                        });
                    }
                }
            }
            return result;
        }

        private void BuscarPedidos()
        {
            try
            {
                // Empty date boxes widen the range to DateTime.MinValue or DateTime.MaxValue, so
                // with only the end date set the search covers everything up to that date. Text is
                // parsed with the current culture; unparseable text throws into the catch, which
                // only logs, leaving the grid with its previous results.
                ElleVex.Modelo.Entities.ValueObjects.PedidoVO filtro = new ElleVex.Modelo.Entities.ValueObjects.PedidoVO()
                {
                    fechaDesde = ((string.IsNullOrEmpty(this.FromDatePicker.Text) ? System.DateTime.MinValue : System.DateTime.Parse(this.FromDatePicker.Text))),
                    fechaHasta = ((string.IsNullOrEmpty(this.ToDatePicker.Text) ? System.DateTime.MaxValue : System.DateTime.Parse(this.ToDatePicker.Text))),
                    numero = this.OrderNumberTextBox.Text,
                    idProveedor = ((this.proveedorSeleccionado == null) ? default(int?) : this.proveedorSeleccionado.id)
                };
                // Results come back as entities and are converted first, so the grid binds
                // PedidoVO rows that carry supplier names.
                IEnumerable<ElleVex.Modelo.Entities.ValueObjects.PedidoVO> pedidos = this.ConvertirPedidos(this.orquestadorPedidos.ObtenerPedidosRealizadosByFiltros(filtro));
                this.OrdersGrid.ItemsSource = pedidos;
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        private void txtProducto_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Any key pressed in the supplier box opens the search popup, seeded with the
                // box's current text.
                ControlBuscadorProveedores WD = new ControlBuscadorProveedores(this.SupplierSearchTextBox.Text);
                this.MostrarBuscadorProveedores(WD);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
        
        private void MostrarBuscadorProveedores(ControlBuscadorProveedores WD)
        {
            // The popup is created, the selection callback attached, the layout updated, and focus
            // and an initial search done, all before ShowDialog, because ShowDialog blocks until
            // the popup closes.
            Popup pop = Util.CrearPopup("Buscar proveedores", 580, 410, WD, false, false);
            WD.SubscribeProveedorSelected(new System.EventHandler<GenericEventArgs<ElleVex.Entities.Proveedor>>(Proveedor_Seleccionado));
            this.UpdateLayout();
            WD.textBoxSearch.Focus();
            WD.Search(true);
            pop.ShowDialog();
        }
        
        private void Proveedor_Seleccionado(object sender, GenericEventArgs<Proveedor> e)
        {
            try
            {
                // Keeps the whole supplier so that BuscarPedidos can filter by its id, and shows
                // its name in the box.
                this.proveedorSeleccionado = e.Valor;
                this.SupplierSearchTextBox.Text = this.proveedorSeleccionado.nombre;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnCliente_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }
        
        private void BuscarProveedor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ControlBuscadorProveedores WD = new ControlBuscadorProveedores(this.SupplierSearchTextBox.Text);
                this.MostrarBuscadorProveedores(WD);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
        
        private void Proveedor_LostFocus(object sender, RoutedEventArgs e)
        {
            // Clearing the box is the only way to drop the supplier filter; editing the text
            // without emptying it keeps the earlier selection.
            if (string.IsNullOrEmpty(this.SupplierSearchTextBox.Text))
            {
                this.proveedorSeleccionado = null;
            }
        }

        private void FechaDesdeBorrados_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void FechaHastaBorrados_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void CargarPedidosBorrados()
        {
            IEnumerable<ElleVex.Modelo.Entities.Pedido> pedidos = this.orquestadorPedidos.ObtenerPedidosBorrados();
            // Binds Pedido entities directly, unlike the placed-orders grid, which gets PedidoVO
            // rows.
            this.DeletedOrdersGrid.ItemsSource = pedidos;
        }
        
        private void btnBuscar_Borrados_Click(object sender, RoutedEventArgs e)
        {
            this.BuscarPedidosBorrados();
        }

        private void BuscarPedidosBorrados()
        {
            // Same open-ended date handling as BuscarPedidos, but with no supplier filter and no
            // try/catch, so a parse or query exception leaves both this method and the click
            // handler.
            ElleVex.Modelo.Entities.ValueObjects.PedidoVO filtros = new ElleVex.Modelo.Entities.ValueObjects.PedidoVO()
            {
                fechaDesde = ((string.IsNullOrEmpty(this.DeletedFromDatePicker.Text) ? System.DateTime.MinValue : System.DateTime.Parse(this.DeletedFromDatePicker.Text))),
                fechaHasta = ((string.IsNullOrEmpty(this.DeletedToDatePicker.Text) ? System.DateTime.MaxValue : System.DateTime.Parse(this.DeletedToDatePicker.Text))),
                numero = this.DeletedNumberTextBox.Text
            };
            IEnumerable<ElleVex.Modelo.Entities.Pedido> pedidos = this.orquestadorPedidos.ObtenerPedidosBorradosByFiltros(filtros);
            this.DeletedOrdersGrid.ItemsSource = pedidos;
        }
        
        private void ImprimirPedido(int id, string nombre)
        {
            // The order table goes into a DataSet because CrearReporte reads its columns from the
            // first table.
            DataSet ds = new DataSet();
            DataTable dt = this.CrearTablaPedido(id);
            if (dt == null)
            {
                return;
            }
            ds.Tables.Add(dt);
            // The report file goes to the temp folder under a name stamped with the current date
            // and time, and is then handed to ImpresionHelper for printing.
            string path = Path.Combine(Path.GetTempPath(), string.Format("{0}_{1}.html", "Pedidos", System.DateTime.Now.ToString("dd-MM-yyyy_hh-mm-ss")));
            Report report = this.CrearReporte(ds, nombre);
            // The report must be saved before printing because the printer helper receives the
            // file path, not the report.
            report.SaveReport(path);
            ImpresionHelper.ImprimirHTMLToPrinter(path);
        }

        private DataTable CrearTablaPedido(int id)
        {
            DataTable dtTable = new DataTable("Pedidos");
            dtTable.Columns.Add("Número Código", typeof(string));
            dtTable.Columns.Add("Descripción", typeof(string));
            dtTable.Columns.Add("Cantidad", typeof(string));
            IEnumerable<ElleVex.Modelo.Entities.PedidoProductoVO> pedidos = this.orquestadorPedidos.ProductosPorPedido(id);
            if(!pedidos.Any())
            {
                return new DataTable();
            }
            // Each product becomes one row in column order: product code, name, quantity.
            foreach(ElleVex.Modelo.Entities.PedidoProductoVO p in pedidos)
            {
                dtTable.Rows.Add(new object[] {
                    p.CodigoProducto,
                    p.NombreProducto,
                    p.Cantidad});
            }
            return dtTable;
        }
        
        private Report CrearReporte(DataSet ds, string nombre)
        {
            Report report = new Report();
            // The title combines the current branch name with the name passed in, which the print
            // path fills with the order's supplier name.
            report.ReportTitle = string.Format("{0} - Pedido {1}", ElleVex.Modelo.Sucursales.ObtenerSucursalActualNombre(), nombre);
            // Reads Tables[0], so the dataset must already hold the order table. Each column
            // becomes a report field, with the column name used for both Field arguments.
            foreach (DataColumn column in ds.Tables[0].Columns)
            {
                Field field = new Field(column.ColumnName, column.ColumnName);
                report.ReportFields.Add(field);
            }
            report.ReportSource = ds;
            return report;
        }

        private void Pedidos_loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from focusing the supplier box on load is swallowed.
                this.SupplierSearchTextBox.Focus();
            }
            catch
            {

            }
        }
    }
}
