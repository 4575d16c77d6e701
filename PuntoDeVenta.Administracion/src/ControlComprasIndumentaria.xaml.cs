/*
 * Builds a clothing purchase on screen and enters it as one supplier invoice. Looking up a code
 * fills _items, which the grid binds to and edits. The total label is recomputed after each add,
 * remove or cell edit. Entering keeps only the rows with a quantity, sets each row's total, asks
 * whether sale prices should follow, and passes the invoice to OrquestadorCompra. It then raises
 * DebeCerrar so the host closes the popup.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Purchases for clothing: an article is added with all its sizes and colours (the child
    /// products), the quantity and cost of each is filled in, and the invoice is entered with
    /// OrquestadorCompra, which records the purchases and raises the stock.
    /// </summary>
    public sealed partial class ControlComprasIndumentaria : UserControl, IPopupChild, IPopupChildClose
    {
        private readonly ObservableCollection<IngresoProductoVO> _items = new ObservableCollection<IngresoProductoVO>();

        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        public ControlComprasIndumentaria()
        {
            InitializeComponent();
            try
            {
                // Suppliers with id 0 are dropped from the choices, so that entry can't become the
                // invoice's supplier.
                ProveedorComboBox.ItemsSource = new OrquestadorProveedores().ListarProveedoresComboOrderRazonSocial().Valores.Where(p => p.id != 0).ToList();
                FechaDatePicker.SelectedDate = DateTime.Today;
                ItemsGrid.ItemsSource = _items;
                ActualizarTotal();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// An empty code does nothing, and a failed lookup leaves the code in the box. Parents are
        /// skipped and a product already listed is not added again, so scanning the same article
        /// twice only adds the sizes or colours that are new to the list.
        /// </summary>
        private void AgregarArticulo()
        {
            string codigo = CodigoTextBox.Text.Trim();
            if (codigo.Length == 0)
                return;
            var res = new OrquestadorProductos().ObtenerProductoConHijos(codigo);
            if (!Util.EvaluarResultadoOperacionSinOk(res, "No se encontraron productos."))
                return;
            foreach (Producto producto in res.Valores)
            {
                if (producto.esProductoPadre || _items.Any(i => i.Producto.id == producto.id))
                    continue;
                // A product without an average cost starts at a price of 0, and every row starts
                // at quantity 0, so nothing counts in the total until the user fills it in.
                _items.Add(new IngresoProductoVO
                {
                    Producto = producto,
                    Cantidad = 0,
                    PrecioUnitario = producto.costoPromedio ?? 0
                });
            }
            CodigoTextBox.Clear();
            ActualizarTotal();
        }

        /// <summary>
        /// Sums quantity times unit price over every row. For example, 3 at 12.50 plus 2 at 8.00
        /// gives 53.50, and rows at quantity 0 add nothing.
        /// </summary>
        private decimal Total()
        {
            return _items.Sum(i => i.Cantidad * i.PrecioUnitario);
        }

        private void ActualizarTotal()
        {
            // Shows two decimals with the current culture's separator, so 53.5 shows as "Total:
            // 53.50".
            TotalText.Text = string.Format("Total: {0:0.00}", Total());
        }

        private void Agregar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AgregarArticulo();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void CodigoTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e))
                    AgregarArticulo();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// With no row selected, this only refreshes the total.
        /// </summary>
        private void Quitar_Click(object sender, RoutedEventArgs e)
        {
            IngresoProductoVO item = ItemsGrid.SelectedItem as IngresoProductoVO;
            if (item != null)
                _items.Remove(item);
            ActualizarTotal();
        }

        private void ItemsGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // The grid commits the edited value to the row only after this event, so the total is
            // recomputed later through the dispatcher. Called directly, it would still see the old
            // value.
            Dispatcher.BeginInvoke(new Action(ActualizarTotal));
        }

        private void Ingresar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Proveedor proveedor = ProveedorComboBox.SelectedItem as Proveedor;
                // Rows left at quantity 0 stay out of the invoice.
                var comprados = _items.Where(i => i.Cantidad > 0).ToList();
                if (proveedor == null || comprados.Count == 0)
                {
                    Util.ShowWarning("Compras", "Elija el proveedor e ingrese la cantidad comprada de al menos un talle o color.");
                    return;
                }
                // Row totals are taken from the final quantity and price just before entering, so
                // all earlier grid edits are reflected.
                foreach (IngresoProductoVO item in comprados)
                    item.Total = item.Cantidad * item.PrecioUnitario;

                // The invoice total sums every row, but rows at quantity 0 add nothing, so it
                // equals the sum of the rows sent. With no date picked, the purchase is dated
                // today.
                FacturaCompraVO factura = new FacturaCompraVO
                {
                    Proveedor = proveedor,
                    NumeroFactura = NumeroFacturaTextBox.Text.Trim(),
                    FechaCompra = FechaDatePicker.SelectedDate ?? DateTime.Today,
                    Total = Total(),
                    Productos = comprados
                };
                // Either answer still enters the purchase. The answer only goes to
                // IngresarFacturaCompra as its last argument.
                bool actualizarPreciosVenta = Util.ShowQuestion("ACTUALIZAR PRECIOS", "¿Desea Actualizar los Precios de Venta de los Productos en base al Incremento Porcentual?");
                new OrquestadorCompra().IngresarFacturaCompra(factura, null, actualizarPreciosVenta);

                Util.ShowInfo("Compras", "La compra se ingresó correctamente.");
                // Closing is asked for only after a successful entry. On an exception the popup
                // stays open with the list as it was.
                if (DebeCerrar != null)
                    DebeCerrar(this, new GenericEventArgs<bool>(true));
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
    }
}
