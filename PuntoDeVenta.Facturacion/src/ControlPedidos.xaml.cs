/*
 * Code-behind for an orders screen. It lists received orders filtered by date range, number and a
 * chosen client, and lists deleted orders in a second grid. From the first grid it deletes,
 * prints, shows, imports or converts orders, each through popups. The client filter lives in
 * _clienteSeleccionado: the client search popup sets it, and emptying the search box clears it.
 * The import and convert popups re-run the received-order search when they raise DebeCerrar.
 * Printing turns the order's products into a DataTable, wraps it in a Report, saves it as HTML in
 * the temp folder and sends it to the printer.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Modelo;
using ElleVex.Modelo.Entities;
using ElleVex.Modelo.Entities.ValueObjects;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows;
using PuntoDeVenta;
using Wpf.Library;

namespace PuntoDeVenta
{
    public partial class ControlPedidos : IPopupChild, IPopupChildClose
    {
        #region Atributos

        /// <summary>
        /// Used as the title of every message box, the DataTable name, the report title and part of
        /// the temporary file name.
        /// </summary>
        private const string ApplicationName = "Remito";

        /// <summary>
        /// Client used as the search filter, where null means no client filter.
        /// ControlBuscadorClientes_DebeCerrar sets it, and txtBusqueda_LostFocus clears it only
        /// when the search box is left empty.
        /// </summary>
        private Cliente _clienteSeleccionado;
        private List<ProductoPedidoVO> _productosPedido = new List<ProductoPedidoVO>();
        private OrquestadorProductos _productos;
        private OrquestadorPedidos _orquestadorPedidos;
        private OrquestadorClientes _orquestadorClientes;

        #endregion

        #region Constructores

        public ControlPedidos()
        {
            InitializeComponent();
            // A failure while creating an orquestador is reported through Util.HandleException
            // instead of being thrown, so the control is still built.
            try
            {
                _productos = new OrquestadorProductos();
                _orquestadorPedidos = new OrquestadorPedidos();
                _orquestadorClientes = new OrquestadorClientes();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }


        /// <summary>
        /// Runs the deleted-orders search, the same as btnBuscarPedidosBorrados_Click.
        /// </summary>
        private void btnAgregar_Click(object sender, RoutedEventArgs e)
        {
            BuscarPedidosBorrados();
        }

        private void btnBuscarPlaceHolder_Click(object sender, RoutedEventArgs e)
        {
            BuscarPedidos();
        }

        #endregion

        #region IPopupChild Members

        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        #endregion

        private void DgResultadosBusqueda_SeleccionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void DgPedidosBorrados_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Only re-runs the received-order search with the current filters. Deleting an order
        /// happens in btnEliminarItem_Click.
        /// </summary>
        private void btnEliminarPedido_Click(object sender, RoutedEventArgs e)
        {
            BuscarPedidos();
        }

        /// <summary>
        /// Deletes the selected order after the user confirms, then searches again so the grid no
        /// longer shows it. A null cast means nothing usable is selected.
        /// </summary>
        private void btnEliminarItem_Click(object sender, RoutedEventArgs e)
        {
            var pedido = dgPedidos.SelectedValue as PedidoVO;
            if (pedido == null)
            {
                Util.ShowWarning(ApplicationName, "Seleccione un pedido.");
                return;
            }
            if (Util.ShowQuestion(ApplicationName, "Realmente desea Eliminar el pedido?", null))
            {
                _orquestadorPedidos.EliminarPedido(pedido.idPedido);
                Util.ShowInfo(ApplicationName, "Pedido eliminado correctamente.");
                BuscarPedidos();
            }
        }

        /// <summary>
        /// Prints the dispatch note of the selected order. Any exception raised while printing ends
        /// in the same warning about choosing an order number.
        /// </summary>
        private void btnEditarpedido_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var pedido = dgPedidos.SelectedValue as PedidoVO;
                if (pedido == null)
                {
                    Util.ShowWarning(ApplicationName, "Debe seleccionar un pedido.");
                    return;
                }
                ImprimirRemito(pedido.idPedido);
            }
            catch
            {
                Util.ShowWarning(ApplicationName, "Debe seleccionar el nro. de pedido");
            }
        }

        /// <summary>
        /// Opens the import popup without blocking. Its DebeCerrar event refreshes the order list
        /// when it closes.
        /// </summary>
        private void btnImportarPedidos_Click(object sender, RoutedEventArgs e)
        {
            var importacionPedidos = new ControlImportacionPedidos();
            importacionPedidos.DebeCerrar += ControlImportacionPedidos_DebeCerrar;
            var popup = Util.CrearPopup("Importacion de pedidos", 640, 240, importacionPedidos, false, false);
            popup.Show();
        }

        /// <summary>
        /// An empty selection is thrown as an ApplicationException, so it goes to
        /// Util.HandleException along with other errors. The detail popup is modal.
        /// </summary>
        private void btnVerPedido_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dgPedidos.SelectedItem == null)
                {
                    throw new ApplicationException("Por favor, seleccione el pedido que desea ver");
                }
                var selectedItem = dgPedidos.SelectedItem as PedidoVO;
                var control = new ControlDetallePedido(selectedItem.idPedido);
                var popup = Util.CrearPopup("Detalle Pedido", 800, 350, control, false, false);
                popup.ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Handles DebeCerrar for both the import and the invoice-conversion popups. It ignores the
        /// event value and searches again with the filters currently on screen.
        /// </summary>
        private void ControlImportacionPedidos_DebeCerrar(object sender, GenericEventArgs<bool> e)
        {
            BuscarPedidos();
        }

        /// <summary>
        /// Maps each Pedido to a PedidoVO for the grid. The client name costs one ObtenerCliente
        /// call per order that has an idCliente, and orders without one get an empty name. For
        /// example, three orders of which two have clients make two lookups.
        /// </summary>
        private IEnumerable<PedidoVO> ArmarListaVisualizacion(IEnumerable<Pedido> pedidos)
        {
            var listaSalida = new List<PedidoVO>();
            foreach (var p in pedidos)
            {
                listaSalida.Add(new PedidoVO
                                    {
                                        idPedido = p.id,
                                        numero = p.numero,
                                        fecha = p.fecha,
                                        cliente = p.idCliente != null ? _orquestadorClientes.ObtenerCliente(p.idCliente.Value).Valores.razonSocial : string.Empty
                                    });
            }
            return listaSalida;
        }


        /// <summary>
        /// An empty date box widens the range to DateTime.MinValue or DateTime.MaxValue, so with
        /// both boxes empty no date limit applies. Non-empty text is read with DateTime.Parse in
        /// the current culture, and the client filter comes from _clienteSeleccionado.
        /// </summary>
        private void BuscarPedidos()
        {
            var filtro = new PedidoVO
                             {
                                 fechaDesde = string.IsNullOrEmpty(dateDesde.Text) ? DateTime.MinValue : DateTime.Parse(dateDesde.Text),
                                 fechaHasta = string.IsNullOrEmpty(dateHasta.Text) ? DateTime.MaxValue : DateTime.Parse(dateHasta.Text),
                                 numero = txtNumero.Text,
                                 idCliente = _clienteSeleccionado == null ? (int?)null : _clienteSeleccionado.id
                             };
            var pedidos = _orquestadorPedidos.ObtenerPedidosRecibidosByFiltros(filtro);
            dgPedidos.ItemsSource = ArmarListaVisualizacion(pedidos);
        }

        /// <summary>
        /// Fires on every KeyDown, so each key press opens the modal client search. The search uses
        /// the box's text as it is before that key is applied.
        /// </summary>
        private void txtBusqueda_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                var clientesPopup = new ControlBuscadorClientes(txtBusqueda.Text);
                CrearPopup(clientesPopup);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void txtBusqueda_KeyUp(object sender, KeyEventArgs e)
        {
        }

        private void btnBuscar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var clientesPopup = new ControlBuscadorClientes(txtBusqueda.Text);
                CrearPopup(clientesPopup);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// The clienteHallado handler is attached before ShowDialog so a chosen client reaches this
        /// control. Focus and Buscar(true) run before the dialog blocks, so the popup opens with
        /// results already found for the starting text.
        /// </summary>
        private void CrearPopup(ControlBuscadorClientes controlBuscadorClientes)
        {
            var popup = Util.CrearPopup("Buscador Clientes", 580, 410, controlBuscadorClientes, false, false);
            controlBuscadorClientes.clienteHallado += ControlBuscadorClientes_DebeCerrar;
            UpdateLayout();
            controlBuscadorClientes.textoBuscar.Focus();
            controlBuscadorClientes.Buscar(true);
            popup.ShowDialog();
        }

        /// <summary>
        /// Stores the chosen client as the search filter and shows its razonSocial in the search
        /// box. A failure here, such as a null client, is reported instead of thrown.
        /// </summary>
        private void ControlBuscadorClientes_DebeCerrar(object sender, GenericEventArgs<Cliente> e)
        {
            try
            {
                _clienteSeleccionado = e.Valor;
                txtBusqueda.Text = _clienteSeleccionado.razonSocial;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Leaving the box empty removes the client filter. Any other text keeps whichever client
        /// was chosen last.
        /// </summary>
        private void txtBusqueda_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtBusqueda.Text))
            {
                _clienteSeleccionado = null;
            }
        }

        private void dgPedidos_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void dgResultadosBusqueda_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void btnBuscarPedidosBorrados_Click(object sender, RoutedEventArgs e)
        {
            BuscarPedidosBorrados();
        }

        /// <summary>
        /// Uses the same empty-date rules as BuscarPedidos but has no client filter. The results
        /// are bound directly, without mapping them to PedidoVO.
        /// </summary>
        private void BuscarPedidosBorrados()
        {
            var filtro = new PedidoVO
                             {
                                 fechaDesde = string.IsNullOrEmpty(txtFechaDesdebBorrados.Text) ? DateTime.MinValue : DateTime.Parse(txtFechaDesdebBorrados.Text),
                                 fechaHasta = string.IsNullOrEmpty(txtFechaHastaBorrados.Text) ? DateTime.MaxValue : DateTime.Parse(txtFechaHastaBorrados.Text),
                                 numero = txtNumeroPedidoBorrados.Text
                             };
            var pedidos = _orquestadorPedidos.ObtenerPedidosBorradosByFiltros(filtro);
            dgPedidosBorrados.ItemsSource = pedidos;
        }

        /// <summary>
        /// Builds the data, then the report, then the HTML file, then prints it, in that order. It
        /// returns early without printing when the order has no products. The timestamp in the file
        /// name goes down to the second, so prints made in different seconds get separate files in
        /// the temp folder.
        /// </summary>
        private void ImprimirRemito(int idPedido)
        {
            var ds = new DataSet();
            var dataTableRemito = DataTableRemito(idPedido);
            if (dataTableRemito == null)
            {
                return;
            }
            ds.Tables.Add(dataTableRemito);
            var rutaReporte = Path.Combine(Path.GetTempPath(), string.Format("Remito_{0}_-_{1}.html", ApplicationName, DateTime.Now.ToString("ddMMyyyyhhmmss")));
            var report = GenerarReporte(ds);
            report.SaveReport(rutaReporte);
            ImpresionHelper.ImprimirHTMLToPrinter(rutaReporte);
        }

        /// <summary>
        /// Makes three string columns and fills one row per product, with each value converted to
        /// its column's string type. It returns null when the order has no products, which tells
        /// ImprimirRemito to stop.
        /// </summary>
        private DataTable DataTableRemito(int idPedido)
        {
            var DataTable = new DataTable(ApplicationName);
            DataTable.Columns.Add("CodigoPromocion", typeof(string));
            DataTable.Columns.Add("Descripcion", typeof(string));
            DataTable.Columns.Add("Cantidad", typeof(string));
            var productos = _orquestadorPedidos.ProductosPorPedido(idPedido);
            if (productos.Any() == false)
            {
                return null;
            }
            foreach (var producto in productos.ToList())
            {
                DataTable.Rows.Add(producto.CodigoProducto, producto.NombreProducto, producto.Cantidad);
            }
            return DataTable;
        }

        /// <summary>
        /// Adds one report Field per column of the first table, using the column name as both
        /// arguments, and then sets the whole DataSet as the report's source.
        /// </summary>
        private Report GenerarReporte(DataSet ds)
        {
            var report = new Report { ReportTitle = ApplicationName };
            foreach (DataColumn column in ds.Tables[0].Columns)
            {
                var field = new Field(column.ColumnName, column.ColumnName);
                report.ReportFields.Add(field);
            }
            report.ReportSource = ds;
            return report;
        }

        /// <summary>
        /// Checks that an order is selected and that PuedePedidoSerFacturado allows it. A false
        /// result is shown as "already invoiced". The conversion popup does not block, and its
        /// DebeCerrar refreshes the order list.
        /// </summary>
        private void btnConvertirAFactura_Click(object sender, RoutedEventArgs e)
        {
            var pedido = dgPedidos.SelectedValue as PedidoVO;
            if (pedido == null)
            {
                Util.ShowWarning(ApplicationName, "Debe seleccionar un pedido");
                return;
            }
            if (_orquestadorPedidos.PuedePedidoSerFacturado(pedido.idPedido) == false)
            {
                Util.ShowWarning(ApplicationName, "El pedido ya fue facturado.");
                return;
            }
            var convertirPedidoFactura = new ControlConvertirPedidoFactura(pedido.idPedido);
            convertirPedidoFactura.DebeCerrar += ControlImportacionPedidos_DebeCerrar;
            var popup = Util.CrearPopup("Convertir Pedido a Factura", 780, 600, convertirPedidoFactura, false, false);
            popup.Show();
        }

        private void dgPedidosBorrados_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
