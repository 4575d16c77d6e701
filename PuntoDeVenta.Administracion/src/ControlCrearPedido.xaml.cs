/*
 * Builds a purchase order for a supplier, which can then be saved and optionally printed. The
 * supplier and products are picked through search popups, or products are typed by code, and each
 * pick becomes a row in the in-memory list `productos`. That list is rebound to the grid, and the
 * total label is recomputed after every change. On save, the order is validated, converted into a
 * header and detail lines, stored through OrquestadorPedidos, and the form is cleared. Clearing a
 * saved order also commits the order number and loads the next one, and printing rebuilds the
 * lines from the stored order to produce an HTML report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVex.Entities;
using ElleVex.Modelo;
using static ElleVex.Modelo.Cache;
using ElleVex.Modelo.Entities;
using ElleVex.Modelo.Entities.ValueObjects;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BaseLibrary;
using Wpf.Library;
using System.IO;
using ImpresionHelper = PuntoDeVenta.ImpresionHelper;
using Report = Wpf.Library.Report;

namespace PuntoDeVenta
{
    /// <summary>
    /// Lógica de interacción para ControlCrearPedido.xaml
    /// </summary>
    public sealed partial class ControlCrearPedido : UserControl, IPopupChild, IPopupChildClose
    {
        /// <summary>
        /// Set only by the supplier search callback and reset to null by LimpiarTodo; ValidarPedido
        /// refuses to save while it is null.
        /// </summary>
        private Proveedor proveedorSeleccionado;

        private OrquestadorProductos ordenadorProd;
        private OrquestadorPedidos ordenador;
        private OrquestadorProveedores ordProv;
        private OrquestadorClientes ordCli;

        private EventHandler<GenericEventArgs<bool>> deboCerrar;

        /// <summary>
        /// Rows of the order being built and the grid's ItemsSource. It is replaced rather than
        /// cleared on removal and reset, so every change must be followed by ActualizarListaPedidos
        /// to rebind the grid.
        /// </summary>
        private List<ProductoPedidoVO> productos = new List<ProductoPedidoVO>();

        /// <summary>
        /// The order number is fetched here so the form opens with the next number. Any failure
        /// during setup is handed to Util.HandleException instead of propagating out of the
        /// constructor.
        /// </summary>
        public ControlCrearPedido()
        {
            InitializeComponent();
            try
            {
                ordenadorProd = new OrquestadorProductos();
                ordenador = new OrquestadorPedidos();
                ordProv = new OrquestadorProveedores();
                ordCli = new OrquestadorClientes();

                ObtenerProxNroPedido();

                Unloaded += ControlCrearPedido_Unloaded;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Raises DebeCerrar with true whenever the control is unloaded, so subscribers learn the
        /// popup hosting it is going away.
        /// </summary>
        private void ControlCrearPedido_Unloaded(object sender, RoutedEventArgs e)
        {
            if (deboCerrar != null)
            {
                deboCerrar(this, new GenericEventArgs<bool>(true));
            }
        }

        /// <summary>
        /// Custom accessors serialize subscription changes on the instance lock; the private
        /// delegate field is what the Unloaded handler invokes.
        /// </summary>
        public event System.EventHandler<GenericEventArgs<bool>> DebeCerrar
        {
            add { lock (this){deboCerrar += value; } }
            remove { lock (this){deboCerrar -= value;} }
        }

        private void TextoProveedor_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void TextoProveedor_KeyUp(object sender, KeyEventArgs e)
        {
        }

        private void Buscar_Proveedor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SeleccionarProveedor();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void TextoNumero_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void TextoNumero_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TextoNumero_KeyUp(object sender, KeyEventArgs e)
        {
        }

        private void TextoCantidad_KeyUp(object sender, KeyEventArgs e)
        {
        }

        private void TextoCantidad_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void BuscarProducto_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SeleccionarProducto();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
        /// <summary>
        /// An empty code opens the search popup. A code that matches exactly one product, which is
        /// not a parent product, is added straight away. Zero matches, several matches or a parent
        /// product all fall through to the search popup.
        /// </summary>
        private void SeleccionarProducto()
        {
            string codigo = txtProductCode.Text.Trim();
            if (codigo.Length == 0)
            {
                MostrarBuscadorProductos(codigo);
                return;
            }
            IEnumerable<Producto> productos = ordenadorProd.ObtenerProductosCodigo(codigo);
            if (productos.Count() == 1 && !productos.FirstOrDefault().esProductoPadre)
            {
                SetProduct(productos.FirstOrDefault());
                return;
            }
            MostrarBuscadorProductos(codigo);
        }
        private void MostrarBuscadorProductos(string codigo)
        {
            ControlBuscadorProductos control = new ControlBuscadorProductos(true, string.Empty, null, null);
            MostrarBuscadorProductos(control);
        }
        /// <summary>
        /// The selection handler is attached before ShowDialog because ShowDialog blocks until the
        /// popup closes, and the choice arrives through that event while the popup is still open.
        /// </summary>
        private void MostrarBuscadorProductos(ControlBuscadorProductos buscador)
        {
            Popup win = Util.CrearPopup(global::StringTable.Lookup(-210823357), Util.PopupMaxWidth, Util.PopupMaxHeight, buscador, false, false);
            buscador.AddProductoChosen(new EventHandler<GenericEventArgs<Producto>>(Buscador_AlSeleccionarProducto));
            this.UpdateLayout();
            buscador.BuscarTextBox.Focus();
            win.ShowDialog();
        }
        private void Buscador_AlSeleccionarProducto(object sender, GenericEventArgs<Producto> e)
        {
            SetProduct(e.Valor);
        }
        /// <summary>
        /// Fills in the code and a default quantity when the quantity box is empty, then passes 0
        /// so AgregarProducto reads the quantity from the text box instead of forcing one unit.
        /// </summary>
        public void SetProduct(Producto producto)
        {
            txtProductCode.Text = producto.codigo;
            if (txtQuantity.Text.Length == 0)
            {
                txtQuantity.Text = global::StringTable.Lookup(-210818115);
            }
            AgregarProducto(producto, 0);
        }

        /// <summary>
        /// The quantity argument is a mode switch: 1 adds a single unit, as AddProducts does, and
        /// any other value takes the quantity from txtQuantity. A product without a price is
        /// rejected with a warning, and a typed quantity of zero or less raises an exception that
        /// the catch below reports. For example, a typed quantity of 3 at price 10 adds a row with
        /// total 30.
        /// </summary>
        private void AgregarProducto(Producto producto, int cantidad)
        {
            try
            {
                if (!producto.precio.HasValue)
                {
                    Util.ShowWarning(global::StringTable.Lookup(-210792567), string.Format(global::StringTable.Lookup(-210792546), producto.descripcion));
                    return;
                }
                if (cantidad != 1)
                {
                    if (Util.Parse(txtQuantity.Text) <= decimal.Zero)
                    {
                        throw new ApplicationException(global::StringTable.Lookup(-210823329));
                    }
                    // The text is parsed again here after the check; both parses read the same
                    // unchanged text.
                    productos.Add(ConvertirVO(producto, Util.Parse(txtQuantity.Text)));
                }
                else
                {
                    productos.Add(ConvertirVO(producto, 1));
                }

                ActualizarListaPedidos();
                ActualizarTotalPedidos();
                LimpiarJustoPedido();
                txtProductCode.Focus();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
        /// <summary>
        /// Reads precio.Value unguarded, so callers must have checked HasValue first, as
        /// AgregarProducto does. The row total is quantity times unit price, kept as a decimal.
        /// </summary>
        private ProductoPedidoVO ConvertirVO(Producto producto, decimal cantidad)
        {
            return new ProductoPedidoVO
            {
                producto = producto,
                Cantidad = cantidad,
                NombreProducto = producto.NombreCompleto,
                DescripcionProducto = producto.descripcion,
                PrecioUnitario = producto.precio.Value,
                PrecioTotal = (cantidad * producto.precio.Value)
            };
        }

        private void LimpiarJustoPedido()
        {
            txtProductCode.Clear();
            txtQuantity.Clear();
        }

        /// <summary>
        /// The List does not raise change notifications, so the source is set to null and back to
        /// force the grid to rebuild its rows.
        /// </summary>
        private void ActualizarListaPedidos()
        {
            gridProducts.ItemsSource = null;
            gridProducts.ItemsSource = productos;
        }

        private void ActualizarTotalPedidos()
        {
            // The total is the sum of the row totals held in memory, e.g. rows of 30 and 12.5 show
            // 42.5 in the format from the string table.
            lblTotal.Text = productos.Sum(x => x.PrecioTotal).ToString(global::StringTable.Lookup(-210825671));
        }

        private void textCodigoProd_KeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Enter in the code box runs the same lookup as the search button.
        /// </summary>
        private void textCodigoProd_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                try
                {
                    SeleccionarProducto();
                }
                catch (Exception ex)
                {
                    Util.HandleException(ex);
                }
            }
        }

        /// <summary>
        /// Double-clicking a row asks for a new quantity. A value of zero or less is refused, and
        /// otherwise the row's quantity and total are updated in place and the grid is rebound.
        /// ShowDialog returns a nullable bool, and Value reads it directly.
        /// </summary>
        private void listProductos_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ProductoPedidoVO itemSeleccionado = gridProducts.SelectedItem as ProductoPedidoVO;
            if (itemSeleccionado == null) return;

            var inputCantidad = new InputWindow(global::StringTable.Lookup(-210792496), global::StringTable.Lookup(-210792469), null, false);
            if (inputCantidad.ShowDialog().Value)
            {
                decimal nuevaCantidad = Util.Parse(inputCantidad.GetInputField());
                if (nuevaCantidad <= 0)
                {
                    Util.ShowWarning(global::StringTable.Lookup(-210802593), global::StringTable.Lookup(-210794479));
                    return;
                }
                itemSeleccionado.Cantidad = nuevaCantidad;
                itemSeleccionado.PrecioTotal = nuevaCantidad * itemSeleccionado.PrecioUnitario;
                ActualizarListaPedidos();
                ActualizarTotalPedidos();
                txtProductCode.Focus();
            }
        }

        private void BtnGuardaryNuevo_Click(object sender, RoutedEventArgs e)
        {
            CrearPedido(true);
        }

        private void btnNuevo_Click(object sender, RoutedEventArgs e)
        {
            CrearPedido(false);
        }

        private void btnDescartar_Click(object sender, RoutedEventArgs e)
        {
            if (Util.ShowQuestion(global::StringTable.Lookup(-210802200), global::StringTable.Lookup(-210794438), null))
            {
                LimpiarTodo(null);
            }
        }

        /// <summary>
        /// The selected row is removed by reference by building a new list without it, which also
        /// replaces the `productos` instance.
        /// </summary>
        private void btnEliminarProducto_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (gridProducts.SelectedItems.Count == 0)
                {
                    Util.ShowWarning(global::StringTable.Lookup(-210802200), global::StringTable.Lookup(-210794389));
                    return;
                }
                var itemSeleccionado = gridProducts.SelectedItem as ProductoPedidoVO;
                if (itemSeleccionado == null) return;
                productos = productos.Where(p => p != itemSeleccionado).ToList();
                ActualizarListaPedidos();
                ActualizarTotalPedidos();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void SeleccionarProveedor()
        {
            ControlBuscadorProveedores control = new ControlBuscadorProveedores(txtSupplierName.Text);
            MostrarBuscadorProveedor(control);
        }

        /// <summary>
        /// The popup gets a fixed size of 580 by 410. Search(true) runs an initial search before
        /// the dialog opens, and the selection handler is attached first because ShowDialog blocks.
        /// </summary>
        private void MostrarBuscadorProveedor(ControlBuscadorProveedores buscador
            )
        {
            var win = Wpf.Library.Util.CrearPopup(global::StringTable.Lookup(-210826997), 580, 410, buscador, false, false);
            buscador.SubscribeProveedorSelected(new EventHandler<GenericEventArgs<Proveedor>>(Buscador_ProveedorBuscado));
            this.UpdateLayout();
            buscador.textBoxSearch.Focus();
            buscador.Search(true);
            win.ShowDialog();
        }

        private void Buscador_ProveedorBuscado(object sender, GenericEventArgs<Proveedor> e)
        {
            try
            {
                proveedorSeleccionado = e.Valor;
                txtSupplierName.Text = proveedorSeleccionado.nombre;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Every validation failure has already shown its warning, so this returns quietly. The
        /// header total is the sum of the detail line totals built by ObtenerDetallePedido, not the
        /// value shown in the total label.
        /// </summary>
        private void CrearPedido(bool imprimir)
        {
            if (!ValidarPedido()) return;
            IEnumerable<PedidoDetalle> detalles = ObtenerDetallePedido();
            Pedido pedido = new Pedido()
                {
                    idProveedor = proveedorSeleccionado.id,
                    numero = ObtenerNroPedido(),
                    fecha = DateTime.Now,
                    emitido = true,
                    total = detalles.Sum(d => d.total)
                };
            Pedido res = ordenador.AgregarPedido(pedido, detalles);
            // The supplier name is captured before LimpiarTodo, because clearing sets
            // proveedorSeleccionado to null and printing still needs the name.
            string nombreProveedor = proveedorSeleccionado.nombre;
            // Passing the order makes LimpiarTodo commit the current number before loading the
            // next one.
            LimpiarTodo(pedido);

            Util.ShowInfo(global::StringTable.Lookup(-210794330), global::StringTable.Lookup(-210794312));

            if (imprimir)
            {
                // Printing uses the id returned by AgregarPedido, so the report is built from the
                // stored order rather than the form.
                ImprimirPedido(res.id, nombreProveedor);
            }
        }

        /// <summary>
        /// Sends the number currently in the text box to the orchestrator, which happens only after
        /// a successful save.
        /// </summary>
        private void ActualizarNroPedido()
        {
            ordenador.ActualizarNroPedido(txtOrderNumber.Text);
        }

        private void ObtenerProxNroPedido()
        {
            txtOrderNumber.Text = ordenador.ObtenerNroPedido();
        }

        /// <summary>
        /// Combines the branch number from Configuraciones with the typed number when a branch is
        /// configured; otherwise only the typed number is formatted.
        /// </summary>
        private string ObtenerNroPedido()
        {
            string nroSucursal = Configuraciones.nroSucursal;
            string numeroPedido = txtOrderNumber.Text;
            if (string.IsNullOrEmpty(nroSucursal))
            {
                return string.Format(global::StringTable.Lookup(-210794268), numeroPedido);
            }
            return string.Format(global::StringTable.Lookup(-210794251), nroSucursal, numeroPedido);
        }

        /// <summary>
        /// Produces one detail per in-memory row, in grid order, each linked to its product id.
        /// </summary>
        private IEnumerable<PedidoDetalle> ObtenerDetallePedido()
        {
            List<PedidoDetalle> res = new List<PedidoDetalle>();
            foreach (var o in productos)
            {
                res.Add(new PedidoDetalle
                    {
                        cantidad = (int)o.Cantidad,
                        idProducto = o.producto.id,
                        precio = o.PrecioUnitario,
                        // The stored quantity is whole units, so the line total is taken from it.
                        total = (int)o.Cantidad * o.PrecioUnitario
                    });
            }
            return res;
        }
        /// <summary>
        /// Checks run in order and stop at the first failure, each with its own warning: supplier
        /// chosen, number present, number numeric, number fits an int, and at least one row in the
        /// grid. Leading zeros are trimmed only for the numeric check, so "0007" is checked as "7",
        /// and the full text must still parse as an Int32.
        /// </summary>
        private bool ValidarPedido()
        {
            if (proveedorSeleccionado == null)
            {
                Util.ShowWarning(global::StringTable.Lookup(-210794226), global::StringTable.Lookup(-210794200));
                return false;
            }
            if (string.IsNullOrEmpty(txtOrderNumber.Text))
            {
                Util.ShowWarning(global::StringTable.Lookup(-210794226), global::StringTable.Lookup(-210794153));
                return false;
            }
            if (!Util.EsEntero(txtOrderNumber.Text.TrimStart(new char[] { '0' })))
            {
                Util.ShowWarning(global::StringTable.Lookup(-210794226), global::StringTable.Lookup(-210794112));
                return false;
            }
            int res = 0;
            if (!Int32.TryParse(txtOrderNumber.Text, out res))
            {
                Util.ShowWarning(global::StringTable.Lookup(-210794226), global::StringTable.Lookup(-210794059));
                return false;
            }
            if (gridProducts.ItemsSource == null || gridProducts.Items.Count == 0)
            {
                Util.ShowWarning(global::StringTable.Lookup(-210794226), global::StringTable.Lookup(-210794011));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resets supplier, rows, inputs, total and grid. Only a saved order, passed as non-null,
        /// commits its number; discarding passes null, so the next number fetched stays the same.
        /// </summary>
        private void LimpiarTodo(Pedido pedido)
        {
            proveedorSeleccionado = null;
            productos = new List<ProductoPedidoVO>();
            txtSupplierName.Clear();
            txtProductCode.Clear();
            txtQuantity.Clear();
            lblTotal.Text = string.Empty;
            gridProducts.ItemsSource = null;
            gridProducts.Items.Refresh();
            if (pedido != null)
            {
                ActualizarNroPedido();
            }
            ObtenerProxNroPedido();
        }

        /// <summary>
        /// F12 opens the product search, F4 saves and prints, and F5 saves without printing.
        /// SystemKey is checked too, because a key processed as a system key, such as with Alt
        /// held, reports its value there instead of in Key.
        /// </summary>
        private void ControlCrearPedido_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F12 || e.SystemKey == Key.F12)
            {
                MostrarBuscadorProductos(txtProductCode.Text.Trim());
            }
            if (e.Key == Key.F4 || e.SystemKey == Key.F4)
            {
                CrearPedido(true);
            }
            if (e.Key == Key.F5 || e.SystemKey == Key.F5)
            {
                CrearPedido(false);
            }
        }
        /// <summary>
        /// Focus starts on the supplier box, and any failure to focus is ignored.
        /// </summary>
        private void ControlCrearPedido_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                txtSupplierName.Focus();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Saves the report as a timestamped file in the temp folder, then sends that file to the
        /// printer as HTML.
        /// </summary>
        private void ImprimirPedido(int pedido, string nombreProv)
        {
            DataSet ds = new DataSet();
            var tabla = ObtenerPedido(pedido);
            if (tabla == null) return;
            ds.Tables.Add(tabla);
            string pathReporte = Path.Combine(Path.GetTempPath(), string.Format(global::StringTable.Lookup(-210825872), global::StringTable.Lookup(-210802200), DateTime.Now.ToString(global::StringTable.Lookup(-210793965))));
            Report r = ArmarReporte(ds, nombreProv);
            r.SaveReport(pathReporte);
            ImpresionHelper.ImprimirHTMLToPrinter(pathReporte);
        }

        /// <summary>
        /// Builds a table with three text columns — code, name and quantity — filled from the
        /// stored order's products. When the order has no products, it returns a new empty table
        /// with no columns.
        /// </summary>
        private System.Data.DataTable ObtenerPedido(int pedido)
        {
            DataTable tabla = new DataTable(global::StringTable.Lookup(-210802200));
            tabla.Columns.Add(global::StringTable.Lookup(-210793942), typeof(string));
            tabla.Columns.Add(global::StringTable.Lookup(-210814266), typeof(string));
            tabla.Columns.Add(global::StringTable.Lookup(-210802593), typeof(string));
            var lista = ordenador.ProductosPorPedido(pedido);
            if (!lista.Any()) return new DataTable();
            foreach (var o in lista)
            {
                tabla.Rows.Add(o.CodigoProducto, o.NombreProducto, o.Cantidad);
            }
            return tabla;
        }

        /// <summary>
        /// The title combines the current branch name with the supplier name, and each table column
        /// becomes a report field named after itself.
        /// </summary>
        private Report ArmarReporte(DataSet ds, string nombreProveedor)
        {
            Report info = new Report();
            info.ReportTitle = string.Format(global::StringTable.Lookup(-210793929), ElleVex.Modelo.Sucursales.ObtenerSucursalActualNombre(), nombreProveedor);
            foreach (DataColumn column in ds.Tables[0].Columns)
            {
                Field f = new Field(column.ColumnName, column.ColumnName);
                info.ReportFields.Add(f);
            }
            info.ReportSource = ds;
            return info;
        }

        /// <summary>
        /// Adds each given product with a quantity of one, without reading the quantity box. Each
        /// product goes through the same price check, grid refresh and input clearing as a manual
        /// add.
        /// </summary>
        public void AddProducts(IEnumerable<Producto> productos)
        {
            foreach (var p in productos)
            {
                AgregarProducto(p, 1);
            }
        }
    }
}
