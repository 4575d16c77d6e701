/*
 * Shows the products of one order in a grid so the user can pick which ones to invoice, optionally
 * replace a row's product with one from the catalogue, and then open the invoicing control with
 * the picked quantities. The constructor loads the rows through OrquestadorPedidos into
 * _productosPedido, which stays the grid's source. The product search popup writes its choice back
 * into the row held in _productoGrilla, so a row must be selected before the search opens. On
 * confirm, checked rows are summed per IdProductoFacturar into _pedidoPrefactura, which is handed
 * to ControlFacturacion in a modal window, while DebeCerrar asks the hosting popup to close.
 */
namespace PuntoDeVenta
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Windows.Controls;
    using BaseLibrary;
    using Wpf.Library;
    using ElleVex.Entities;
    using ElleVex.Entities.ValueObjects;
    using ElleVex.Modelo;
    using ElleVex.Modelo.Entities.ValueObjects;

    /// <summary>
    /// UserControl de conversión de Pedido a Factura
    /// </summary>
    public sealed partial class ControlConvertirPedidoFactura : UserControl, IPopupChild, IPopupChildClose
    {
        OrquestadorPedidos _orquestadorPedidos;
        OrquestadorProductos _orquestadorProductos;
        /// <summary>
        /// Rows of the order, bound as the grid's ItemsSource, so grid edits and the code below act
        /// on the same row objects.
        /// </summary>
        IEnumerable<ProductoPedidoFacturaVO> _productosPedido;
        /// <summary>
        /// Maps the product to invoice to its total quantity; created once with the control and
        /// passed whole to ControlFacturacion.
        /// </summary>
        PedidoPreFacturaVO _pedidoPrefactura = new PedidoPreFacturaVO();
        /// <summary>
        /// Row selected in the grid before the product search opens; EstablecerProductoSeleccionado
        /// writes the chosen product into it.
        /// </summary>
        ProductoPedidoFacturaVO _productoGrilla;

        /// <summary>
        /// Evento que indica si el sistema está listo para cerrar el control
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        /// <summary>
        /// Order matters: Init creates the orchestrators that Establecer_Grilla calls to load the
        /// rows.
        /// </summary>
        public ControlConvertirPedidoFactura(int idPedido)
        {
            Init();
            Establecer_Grilla(idPedido);
        }

        /// <summary>
        /// Se en carga de iniciar todas las variables de este control.
        /// </summary>
        private void Init()
        {
            InitializeComponent();
            try
            {
                _orquestadorPedidos = new OrquestadorPedidos();
                _orquestadorProductos = new OrquestadorProductos();
                _productosPedido = new List<ProductoPedidoFacturaVO>();
            }
            catch (Exception exception)
            {
                Util.HandleException(exception);
            }
        }

        /// <summary>
        /// Obtiene los productos del pedido y establece el datagrid
        /// </summary>
        /// <param name="idPedido"></param>
        private void Establecer_Grilla(int idPedido)
        {
            _productosPedido = _orquestadorPedidos.ObtenerProductosDePedidoParaFacturacion(idPedido);

            // With no rows a warning is shown and the grid is left without a source, so nothing
            // can be selected or checked afterwards.
            if (!_productosPedido.Any())
            {
                Util.ShowWarning(Properties.Resources.CONTROLCONVERTIRPEDIDOFACTURA_STR4, Properties.Resources.CONTROLCONVERTIRPEDIDOFACTURA_STR5);
                return;
            }

            dgProductosParaFacturar.ItemsSource = _productosPedido;
            // Refresh makes the grid re-read every row's values.
            dgProductosParaFacturar.Items.Refresh();
        }

        /// <summary>
        /// Evento que se ejecuta luego de editar un celda de la grilla
        /// </summary>
        private void dgProductosParaFacturar_OnCellEditEnding(object sender, Microsoft.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            try
            {
                if (e.Column.Header == null) return;

                ((APDataGrid)sender).ItemContainerGenerator.ItemFromContainer(e.Row);

                // Only the column whose header text is "Cantidad" is checked; an empty cell is
                // accepted, while text that Util.EsDecimal rejects shows a warning, is cleared and
                // the edit is cancelled so the value is not committed.
                if (e.Column.Header.ToString() == "Cantidad")
                {
                    string celdaText = ((TextBox)e.EditingElement).Text;

                    if (!string.IsNullOrEmpty(celdaText))
                    {
                        if (!Util.EsDecimal(celdaText))
                        {
                            Util.ShowWarning(Properties.Resources.CONTROLCOMPRAS_STR5, Properties.Resources.CONTROLCONVERTIRPEDIDOFACTURA_STR6);
                            ((TextBox)e.EditingElement).Text = string.Empty;
                            dgProductosParaFacturar.CancelEdit();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors here are only logged, not shown, so editing can continue.
                exception.LogException();
            }
        }

        /// <summary>
        /// Evento que ocurre al querer editar una celda de la grilla
        /// </summary>
        private void dgProductosParaFacturar_BeginningEdit(object sender, Microsoft.Windows.Controls.DataGridBeginningEditEventArgs e)
        {
        }

        /// <summary>
        /// Evento que ocurre para hacer el checkeo de los items
        /// de la grilla
        /// </summary>
        private void checkAll_Click(object sender, RoutedEventArgs e)
        {
            // Closing is requested first; the summing loop and the modal invoicing window below
            // still run within this handler.
            if (DebeCerrar != null)
            {
                DebeCerrar(this, new GenericEventArgs<bool>(true));
            }

            foreach (ProductoPedidoFacturaVO productoPedidoFactura in _productosPedido)
            {
                if (productoPedidoFactura.Checkeado)
                {
                    // Checked rows that share a target product add up: rows of 2 and 3 for
                    // IdProductoFacturar 7 leave one entry, 7 → 5.
                    if (_pedidoPrefactura.Productos.ContainsKey(productoPedidoFactura.IdProductoFacturar))
                    {
                        _pedidoPrefactura.Productos[productoPedidoFactura.IdProductoFacturar] += productoPedidoFactura.Cantidad;
                    }
                    else
                    {
                        _pedidoPrefactura.Productos.Add(productoPedidoFactura.IdProductoFacturar, productoPedidoFactura.Cantidad);
                    }
                }
            }

            // With no rows nothing is invoiced and no window opens; otherwise the order and client
            // come from the first row, which the Any check keeps non-null.
            if (!_productosPedido.Any()) return;

            _pedidoPrefactura.IdPedido = _productosPedido.FirstOrDefault().idPedido;
            _pedidoPrefactura.IdCliente = _productosPedido.FirstOrDefault().IdCliente;

            Window ventana = Util.CrearPopup(Properties.Resources.CONVERTIRPEDIDOFACTURA_STR1, Util.PopupMaxWidth, Util.WindowMaxHeight, new ControlFacturacion(_pedidoPrefactura), false, false);
            // ShowDialog blocks until the invoicing window is closed.
            ventana.ShowDialog();
        }

        /// <summary>
        /// Evento para cancelar la operación
        /// </summary>
        private void cancelar_Click(object sender, RoutedEventArgs e)
        {
            if (DebeCerrar != null)
            {
                DebeCerrar(this, new GenericEventArgs<bool>(true));
            }   
        }

        private void MostrarProductos_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A missing selection is raised as an ApplicationException so that the shared
                // catch shows its message through Util.HandleException.
                if (dgProductosParaFacturar.SelectedItem == null)
                {
                    throw new ApplicationException(Properties.Resources.CONTROLCONVERTIRPEDIDOFACTURA_STR7);
                }

                _productoGrilla = dgProductosParaFacturar.SelectedItem as ProductoPedidoFacturaVO;

                MostrarControlBuscadorDeProductos();
            }
            catch (Exception exception)
            {
                Util.HandleException(exception);
            }
        }

        /// <summary>
        /// Permite la apertura del control de busqueda de productos.
        /// </summary>
        private void MostrarControlBuscadorDeProductos()
        {
            var ControlBuscadorProductos = new ControlBuscadorProductos(true);

            MostrarControlBuscadorDeProductos(ControlBuscadorProductos);
        }

        private void MostrarControlBuscadorDeProductos(ControlBuscadorProductos ControlBuscadorProductos)
        {
            Popup unPopup = Util.CrearPopup(Properties.Resources.CONVERTIRPEDIDOFACTURA_STR2, Util.PopupMaxWidth, Util.PopupMaxHeight, ControlBuscadorProductos, false, false);

            // The handler must be attached before ShowDialog, which blocks until the popup closes;
            // UpdateLayout runs first so the search box can take keyboard focus.
            ControlBuscadorProductos.AddProductoChosen(SeleccionProducto);

            this.UpdateLayout();
            ControlBuscadorProductos.BuscarTextBox.Focus();
            unPopup.ShowDialog();
        }

        private void SeleccionProducto(object sender, GenericEventArgs<ElleVex.Entities.Producto> e)
        {
            // A product already set as IdProductoFacturar on any row, the selected one included,
            // is refused with a warning, so two rows cannot be pointed at the same product this
            // way.
            if (_productosPedido.Where(x => x.IdProductoFacturar == e.Valor.id).Any())
            {
                Util.ShowWarning(Properties.Resources.CONTROLCONVERTIRPEDIDOFACTURA_STR4, Properties.Resources.CONTROLCONVERTIRPEDIDOFACTURA_STR13);
            }
            else
            {
                EstablecerProductoSeleccionado(e.Valor);
            }
        }

        /// <summary>
        /// Writes the chosen product's id and description into _productoGrilla, then finds the rows
        /// with the same Id, marks them checked so checkAll_Click includes them and sets their
        /// state text. The grid is rebound and refreshed to show the change. Needs _productoGrilla
        /// to have been set by MostrarProductos_Click.
        /// </summary>
        public void EstablecerProductoSeleccionado(ElleVex.Entities.Producto producto)
        {
            _productoGrilla.IdProductoFacturar = producto.id;
            _productoGrilla.NombreProductoPedido = producto.descripcion;
            _productoGrilla.NombreProductoFacturar = producto.descripcion;

            foreach(var productoPedidoFacturaVO in _productosPedido)
            {
                if(productoPedidoFacturaVO.Id == _productoGrilla.Id)
                {
                    productoPedidoFacturaVO.IdProductoFacturar = producto.id;
                    productoPedidoFacturaVO.Checkeado = true;
                    productoPedidoFacturaVO.Estado = Properties.Resources.CONTROLCONVERTIRPEDIDOFACTURA_STR14;
                }
            }

            dgProductosParaFacturar.ItemsSource = _productosPedido;
            dgProductosParaFacturar.Items.Refresh();
        }
    }
}
