/*
 * A WPF control that records a customer's partial payment (a seña) against a list of products and
 * can turn it into a saved or printed invoice. It runs either standalone, with a new invoice of
 * the country's default type, or on an existing invoice whose lines fill the grid. Adding a
 * product writes both a grid row in productosSenia and a detail line in factura, so the two lists
 * move together. Facturar and Guardar both run Validar, then CalcularImportesSenia, then
 * CrearSenia, which stores the seña, saves the invoice with its payment and links the two. After
 * success, Limpiar builds a fresh invoice.
 */
using BaseLibrary;
using ElleVex.Modelo;
using ElleVex.Facturacion;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Wpf.Library;

namespace PuntoDeVenta
{
    public sealed partial class ControlSenia : UserControl, IPopupChild, IPopupChildClose
    {
        /// <summary>
        /// Created in Inicializar and used to build invoices, detail lines and payment types. The
        /// standalone constructor needs it before calling CrearFactura.
        /// </summary>
        private OrquestadorFacturacion orquestadorFacturacion;
        private OrquestadorProductos orquestadorProductos;
        private OrquestadorSenia orquestadorSenia;
        /// <summary>
        /// The same list instance is the grid's ItemsSource and becomes the seña's products in
        /// CrearSenia. It is null until the first product is added and again after Limpiar.
        /// </summary>
        private IList<ElleVex.Entities.ValueObjects.SeniaProductoVO> productosSenia;
        /// <summary>
        /// The invoice being built. CalcularImportesSenia, CrearSenia and the print and CAE steps
        /// all read it, and Limpiar replaces it.
        /// </summary>
        private ElleVex.Entities.ValueObjects.FacturaVO factura;
        private ElleVex.Entities.Cliente clienteSeleccionado;
        private ElleVex.Entities.Producto productoSeleccionado;
        /// <summary>
        /// True only when the control was built on an existing invoice. It makes CrearSenia raise
        /// MontoIngresado, and Limpiar clears it.
        /// </summary>
        private bool desdeFactura;
        /// <summary>
        /// Toggled by cmbTipoPago_KeyUp. The first Enter opens the drop-down and the second moves
        /// on to the duration box.
        /// </summary>
        private bool abrirDesplegable = true;
        private string codigoPais = string.Empty;
        /// <summary>
        /// Fixed when the control is built. Every due date counts days from this value, even if the
        /// form stays open past midnight.
        /// </summary>
        private DateTime fechaActual = DateTime.Now.Date;
        /// <summary>
        /// Set by edits to client, amount, voucher number and duration, and cleared by Limpiar. It
        /// is public, so the host can read it.
        /// </summary>
        public bool HayCambios;

        /// <summary>
        /// Relays the list chosen in the seña search popup, unchanged, to whoever hosts this
        /// control.
        /// </summary>
        public event EventHandler<GenericEventArgs<List<ElleVex.Entities.ValueObjects.SeniaVO>>> NuevaSenia;

        /// <summary>
        /// Raised with true after a seña is created, but only when desdeFactura is set.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> MontoIngresado;

        /// <summary>
        /// Raised after Facturar or Guardar succeeds, once the form has been cleared.
        /// </summary>
        public event EventHandler SeniaConFacturaEmitida;

        /// <summary>
        /// Forwarded from the seña search popup. It always carries true, whatever value the popup
        /// sent.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        /// <summary>
        /// Standalone mode. Inicializar must run first because it creates orquestadorFacturacion.
        /// CargarConfiguracion must run after factura is assigned because it calls SetearIVAs on
        /// it.
        /// </summary>
        public ControlSenia()
        {
            this.Inicializar();
            // The country default comes back as a string and is parsed as a TipoFacturaEnum name
            // or number. An unknown value makes Enum.Parse throw, and the constructor fails.
            string pais = OrquestadorRegionalizacion.ObtenerFacturaDefaultByPais();
            this.factura = this.orquestadorFacturacion.CrearFactura((int)Enum.Parse(typeof(ElleVex.Entities.TipoFacturaEnum), pais));
            this.factura.Detalles = new List<ElleVex.Entities.ValueObjects.FacturaDetalleVO>();
            this.CargarConfiguracion();
            this.MostrarBotonBuscarSenias(false);
        }

        /// <summary>
        /// Invoice mode. The given invoice is adopted as it is, and the button for looking up
        /// existing señas is shown only in this mode.
        /// </summary>
        public ControlSenia(ElleVex.Entities.ValueObjects.FacturaVO vo)
        {
            this.Inicializar();
            this.CargarFactura(vo);
            this.CargarConfiguracion();
            this.MostrarBotonBuscarSenias(true);
        }

        private void MostrarBotonBuscarSenias(bool visible)
        {
            // Hidden, unlike Collapsed, keeps the button's layout space, so the form does not
            // shift between the two modes.
            this.btnBuscarSenias.Visibility = visible ? Visibility.Visible : Visibility.Hidden;
        }

        private void Inicializar()
        {
            // This must come first, because every later step here touches named controls.
            this.InitializeComponent();
            this.orquestadorFacturacion = new OrquestadorFacturacion();
            this.orquestadorProductos = new OrquestadorProductos();
            this.orquestadorSenia = new OrquestadorSenia();
            // Selecting index 0 inside this call already fires cmbTipoPago_SelectionChanged. The
            // explicit MostrarFilaTarjeta(0) below then sets the card row to a known state.
            this.CargarTiposPago();
            this.CargarListasPrecios();
            this.LimpiarTotales();
            this.MostrarFilaTarjeta(0);
            this.txtEncabezado.Text = m.gi();
            this.Unloaded += ControlSenia_Unloaded;
        }

        private void ControlSenia_Unloaded(object sender, RoutedEventArgs e)
        {
            // Marks the Unloaded event handled. Nothing else is done on unload.
            e.Handled = true;
        }

        private void LimpiarTotales()
        {
            // All four total boxes get the same text. MostrarTotales later overwrites them with
            // figures from factura.
            this.txtSubtotal.Text = p.hu(1172093772);
            this.txtIva21.Text = p.hu(1172093772);
            this.txtIva105.Text = p.hu(1172093772);
            this.txtTotal.Text = p.hu(1172093772);
        }

        private void CargarTiposPago()
        {
            // The Senia payment type is filtered out, so a seña cannot be paid with another seña.
            this.cmbTipoPago.ItemsSource = this.orquestadorFacturacion.ObtenerTiposPago().Valores
                .Where(k => k.id != (int)ElleVex.Entities.TipoPagoEnum.Senia)
                .ToList();

            this.cmbTipoPago.SelectedIndex = 0;
        }

        private void CargarListasPrecios()
        {
            var listas = new OrquestadorListaPrecios().ObtenerListasPrecios().Valores;
            // A placeholder list is put first, with only nombre set. Its id stays at the default,
            // and AgregarProductoSenia's id > 0 test treats it as "no list", so the product's own
            // price is used.
            listas.Insert(0, new ElleVex.Entities.ListaPrecios { nombre = p.hu(1172079191) });
            this.cmbListaPrecios.ItemsSource = listas;
            this.cmbListaPrecios.SelectedIndex = 0;
        }

        /// <summary>
        /// Adopts an existing invoice: the client is selected (which may change idTipoFactura),
        /// then each detail goes into the grid. Lines go only to the grid, because the invoice
        /// already holds them in Detalles.
        /// </summary>
        private void CargarFactura(ElleVex.Entities.ValueObjects.FacturaVO vo)
        {
            try
            {
                this.desdeFactura = true;
                this.factura = vo;
                if (this.factura.Detalles == null)
                {
                    this.factura.Detalles = new List<ElleVex.Entities.ValueObjects.FacturaDetalleVO>();
                }
                // This runs before the lines are added. AsignarClienteAFactura may set
                // idTipoFactura, which GetPrecioFromLista receives as vo.idTipoFactura.
                this.SeleccionarCliente(vo.Cliente);
                if (vo.Detalles == null) return;

                foreach (var detalle in vo.Detalles)
                {
                    // Each line has its own try, so a line with a zero quantity or other failure
                    // is reported and the remaining lines are still loaded.
                    try
                    {
                        // The quantity is cast to int, so any fraction is dropped: 2.5 becomes 2,
                        // and 0.5 becomes 0, which AgregarProductoSenia then refuses.
                        this.AgregarProductoSenia(vo, detalle.Producto, (int)detalle.cantidad);
                    }
                    catch (Exception ex)
                    {
                        Util.HandleException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void CargarConfiguracion()
        {
            this.codigoPais = Cache.Configuraciones.pais;
            // SetearIVAs needs factura to be set, which is why both constructors call this method
            // last.
            factura.SetearIVAs();
        }

        private void btnBuscarProducto_Click(object sender, RoutedEventArgs e)
        {
            this.BuscarProducto();
        }

        private void btnQuitarProducto_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The grid row is removed from productosSenia, and every invoice detail whose
                // Producto matches it is removed from factura, so the two lists stay in step.
                var selectedItem = dgProductos.SelectedItem as ElleVex.Entities.ValueObjects.SeniaProductoVO;
                if (selectedItem == null)
                {
                    Util.ShowWarning(p.hu(1172110470), p.hu(1172100762));
                    return;
                }

                if (this.productosSenia == null || !this.productosSenia.Any()) return;

                this.productosSenia.Remove(selectedItem);
                // ToList takes a snapshot first. Removing from Detalles while enumerating it
                // directly would throw InvalidOperationException.
                foreach (var detalle in this.factura.Detalles.Where(d => d.Producto == selectedItem.Producto).ToList())
                {
                    this.factura.Detalles.Remove(detalle);
                }
                // The list raises no change notifications, so the grid is unbound and rebound to
                // redraw after the removal.
                this.dgProductos.ItemsSource = null;
                this.dgProductos.ItemsSource = this.productosSenia;
                this.Recalcular();
                this.MostrarTotales();
            }
            catch (Exception ex)
            {
                BaseUtil.LogText(p.hu(1172100778), false);
                Util.HandleException(ex);
            }
        }

        private void BuscadorProductos_ProductoSeleccionado(object sender, GenericEventArgs<ElleVex.Entities.Producto> e)
        {
            this.AgregarProducto(e.Valor);
        }

        /// <summary>
        /// Public entry point, also used by the product search popup and by
        /// BuscarProductoPorCodigo. It adds the grid row first, then the invoice detail, then
        /// refreshes totals and clears the product inputs.
        /// </summary>
        public void AgregarProducto(ElleVex.Entities.Producto producto)
        {
            try
            {
                this.productoSeleccionado = producto;
                this.txtProducto.Text = producto.codigo;
                // An empty quantity is replaced by a default text before parsing. A non-integer
                // quantity makes int.Parse throw, and the catch below shows the error.
                if (this.txtCantidad.Text.Length == 0)
                {
                    this.txtCantidad.Text = p.hu(1172082491);
                }
                // If this throws (quantity of zero or less), the invoice detail below is never
                // added, so the lists stay aligned. A product with no price is refused by both
                // helpers, each showing its own warning, and neither list gains a row.
                this.AgregarProductoSenia(factura, productoSeleccionado, int.Parse(this.txtCantidad.Text));
                this.AgregarDetalleFactura(productoSeleccionado, int.Parse(this.txtCantidad.Text));
                this.Recalcular();
                this.MostrarTotales();
                this.LimpiarProducto();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Merges the product into the grid list or appends a new row. The unit price comes from
        /// the product or, when a real price list is selected, from GetPrecioFromLista for the
        /// invoice's type.
        /// </summary>
        private void AgregarProductoSenia(ElleVex.Entities.ValueObjects.FacturaVO vo, ElleVex.Entities.Producto producto, int cantidad)
        {
            try
            {
                if (!producto.precio.HasValue)
                {
                    Util.ShowWarning(p.hu(1172110470), p.hu(1172086650));
                    return;
                }

                // A quantity of zero or less throws. The catch at the end of this method restores
                // the grid and passes the error on to the caller.
                if (cantidad <= 0)
                {
                    throw new ApplicationException(p.hu(1172082483));
                }

                // Takes the grid's current source as the working list, so productosSenia and the
                // grid share one instance. An empty grid starts a new list.
                this.productosSenia = this.dgProductos.ItemsSource == null ? new List<ElleVex.Entities.ValueObjects.SeniaProductoVO>() : this.dgProductos.ItemsSource as List<ElleVex.Entities.ValueObjects.SeniaProductoVO>;
                // Unbinding while the list changes makes the later reassignment redraw the grid.
                this.dgProductos.ItemsSource = null;

                // An existing row keeps its first unit price. Adding 3 to a row of 2 at 150 gives
                // quantity 5 and a total of 750, whatever list is now selected.
                var existingItem = this.productosSenia.Where(i => i.Producto == producto).FirstOrDefault();
                if (existingItem != null)
                {
                    existingItem.Cantidad += cantidad;
                    existingItem.PrecioTotal = existingItem.Cantidad * existingItem.PrecioUnitario;
                }
                else
                {
                    var newItem = new ElleVex.Entities.ValueObjects.SeniaProductoVO
                    {
                        Producto = producto,
                        Cantidad = cantidad,
                        PrecioUnitario = producto.precio ?? 0,
                        PrecioTotal = cantidad * (producto.precio ?? 0),
                        IdListaPrecio = cmbListaPrecios.SelectedItem != null ? (cmbListaPrecios.SelectedItem as ElleVex.Entities.ListaPrecios).id : (int?)null
                    };

                    var listaPrecios = cmbListaPrecios.SelectedItem as ElleVex.Entities.ListaPrecios;
                    // Only a real list (id > 0) changes the price. For example, 2 units with a
                    // list price of 80 give PrecioTotal 160 instead of 2 × producto.precio.
                    if (listaPrecios != null && listaPrecios.id > 0)
                    {
                        newItem.PrecioUnitario = new OrquestadorFacturacion().GetPrecioFromLista(listaPrecios, producto, vo.idTipoFactura);
                        newItem.PrecioTotal = cantidad * newItem.PrecioUnitario;
                    }

                    productosSenia.Add(newItem);
                }

                this.dgProductos.ItemsSource = this.productosSenia;
            }
            catch (Exception)
            {
                // Rebinds before rethrowing so the grid is not left empty. The caller sees the
                // exception.
                this.dgProductos.ItemsSource = this.productosSenia;
                throw;
            }
        }

        /// <summary>
        /// Adds the invoice detail line for a product just put in the grid, with the selected price
        /// list and the product's VAT rate. Errors are shown here and not passed up.
        /// </summary>
        private void AgregarDetalleFactura(ElleVex.Entities.Producto producto, int cantidad)
        {
            try
            {
                if (!producto.precio.HasValue)
                {
                    Util.ShowWarning(p.hu(1172086604), p.hu(1172086650));
                    return;
                }
                // The description comes from a format template with the product description filled
                // in. The same text is passed both as the description and as the last string
                // argument.
                var desc = string.Format(p.hu(1172100735), producto.descripcion);
                var listaPrecios = cmbListaPrecios.SelectedItem as ElleVex.Entities.ListaPrecios;
                orquestadorFacturacion.CrearFacturaDetalle(cantidad, desc, factura, producto.codigo, (decimal)producto.precio, producto, false, desc, listaPrecios, producto.iva);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void LimpiarProducto()
        {
            this.txtProducto.Text = string.Empty;
            this.txtCantidad.Text = string.Empty;
        }

        private void txtMonto_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Two rejections: text that is not a number, or a number below zero. An empty box
                // passes without warning and without recalculating.
                if ((!string.IsNullOrEmpty(this.txtMonto.Text) && !Util.EsDecimal(this.txtMonto.Text)) ||
                    (Util.EsDecimal(this.txtMonto.Text) && Util.Parse(this.txtMonto.Text) < 0))
                {
                    Util.ShowWarning(p.hu(1172110470), p.hu(1172083189));
                    this.txtMonto.Text = string.Empty;
                    return;
                }
                if (!string.IsNullOrEmpty(this.txtMonto.Text) && Util.EsDecimal(this.txtMonto.Text))
                {
                    // Recalcular works only on the invoice lines. The amount typed here is applied
                    // later, by CalcularImportesSenia.
                    this.Recalcular();
                    this.MostrarTotales();
                    this.HayCambios = true;
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogText(p.hu(1172100712), false);
                Util.HandleException(ex);
            }
        }

        private void Recalcular()
        {
            try
            {
                // Errors while recalculating are logged and shown, not passed up, so callers go on
                // to MostrarTotales with whatever values factura holds.
                this.factura.Recalcular();
            }
            catch (Exception ex)
            {
                BaseUtil.LogText(p.hu(1172100614), false);
                Util.HandleException(ex);
            }
        }

        private void BuscarProducto()
        {
            try
            {
                // The search popup opens with the typed code.
                var ctrlFiltroProductos = new ControlBuscadorProductos(true, txtProducto.Text.Trim());
                var popup = Util.CrearPopup(p.hu(1172082455), Util.PopupMaxWidth, Util.PopupMaxHeight, ctrlFiltroProductos, false, false);
                ctrlFiltroProductos.AddProductoChosen(BuscadorProductos_ProductoSeleccionado);

                // Layout is updated before Focus, so the search box can take focus. ShowDialog
                // then blocks until the popup closes, and any chosen product has already gone
                // through AgregarProducto.
                this.UpdateLayout();
                ctrlFiltroProductos.BuscarTextBox.Focus();

                popup.ShowDialog();
            }
            catch (Exception ex)
            {
                BaseUtil.LogText(p.hu(1172101087), false);
                Util.HandleException(ex);
            }
        }

        private void btnGuardar_Click(object sender, RoutedEventArgs e)
        {
            this.Guardar();
        }

        private void btnFacturar_Click(object sender, RoutedEventArgs e)
        {
            this.Facturar();
        }

        /// <summary>
        /// Issues the invoice for the seña. The steps are: validate, resolve the invoice type,
        /// spread the amount over the lines, get a CAE when required, take the next number from the
        /// fiscal or the regular counter, create the seña, then print and clear.
        /// </summary>
        private void Facturar()
        {
            try
            {
                var strDescError = this.Validar();
                if (!string.IsNullOrEmpty(strDescError))
                {
                    Util.ShowWarning(p.hu(1172110470), strDescError);
                    return;
                }

                var orqueFact = new OrquestadorFacturacion();
                // SingleOrDefault gives null when no type has this id. Then CalcularImportesSenia
                // fails on TipoFactura.id, and the outer catch reports it.
                var tipoFactura = orqueFact.ObtenerTiposFactura().Valores
                    .Where(t => t.id == factura.idTipoFactura)
                    .SingleOrDefault();

                this.factura.TipoFactura = tipoFactura;

                bool lblnFacturaElectronica = !string.IsNullOrEmpty(Cache.Configuraciones.FacturaElectronica) && Cache.Configuraciones.FacturaElectronica.ToLower() == p.hu(1172081769);

                // The amounts must be in place before the CAE is requested, because ObtenerCAE
                // sends factura as it stands.
                this.CalcularImportesSenia();

                // When the fiscal printer setting matches this text, no CAE is requested.
                // Otherwise a failed CAE request stops the whole operation before any number or
                // seña is created. The ToLower call throws if the setting is null.
                if (Cache.Configuraciones.ImpresoraFiscal.ToLower() == p.hu(1172081769))
                {
                    this.factura.origen = p.hu(1172086236);
                }
                else
                {
                    this.factura.origen = p.hu(1172081030);
                    if (lblnFacturaElectronica && !Util.EvaluarResultadoOperacionSinOk(this.ObtenerCAE(), p.hu(1172086225)))
                    {
                        return;
                    }
                }

                var strNroFact = string.Empty;

                // ImprimeFiscal reads the same setting through bool.TryParse, and picks which
                // counter gives the invoice number.
                if (this.ImprimeFiscal())
                {
                    strNroFact = orqueFact.ObtenerNroFacturaImpresoraFiscal(tipoFactura.codigo.ToString());
                }
                else
                {
                    strNroFact = orqueFact.ObtenerNroFactura(tipoFactura.codigo.ToString());
                }

                var senia = this.CrearSenia(strNroFact);
                if (senia != null)
                {
                    this.Imprimir(senia);
                    this.Limpiar();
                    if (this.SeniaConFacturaEmitida != null)
                        this.SeniaConFacturaEmitida(this, new EventArgs());
                }
                else
                {
                    Util.ShowWarning(p.hu(1172110470), p.hu(1172101115));
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogText(p.hu(1172101014), false);
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Spreads the seña amount over the invoice lines in proportion to their value, then sets
        /// the invoice's base, VAT and totals. TipoFactura must already be set.
        /// </summary>
        private void CalcularImportesSenia()
        {
            // Discount lines and lines without a product take no share of the amount.
            var orqExacFactDetaVo = this.factura.Detalles.Where(k => !k.EsDescuento && k.Producto != null && k.idProducto > 0);
            var comandBruto = orqExacFactDetaVo.Sum(k => k.cantidad * k.precio);
            var precioSenia = Util.Parse(this.txtMonto.Text);

            foreach (var factDet in orqExacFactDetaVo)
            {
                // Example: lines of 2×100 and 1×300 give a gross of 500, and a seña of 250 splits
                // 0.4 and 0.6. That is 100 over 2 units, so 50 each, and 150 for the single unit.
                // Type id 1 then divides each unit share by 1.21, so 50 becomes about 41.32.
                var comandPorcentaje = (factDet.cantidad * factDet.precio) / (decimal)comandBruto;
                if (this.factura.TipoFactura.id == 1)// SI ES FACTURA A
                {
                    factDet.precioSenia = (((precioSenia * (decimal)comandPorcentaje) / factDet.cantidad) / (decimal)1.21);
                }
                else
                {
                    factDet.precioSenia = (precioSenia * (decimal)comandPorcentaje) / factDet.cantidad;
                }
            }

            var decIvaDefault = Cache.IvaDefault;
            var iva = decIvaDefault / 100;
            var unoMasIva = 1 + iva;


            if (this.factura.EsFacturaResponsable())
            {
                // Example with IvaDefault 21: a seña of 242 gives a base and subtotal of 200. The
                // regional call then sets the VAT amounts, and the total adds importeIVA slots 1
                // and 2 to the subtotal.
                this.factura.baseIVA[2] = BaseUtil.Round(precioSenia / unoMasIva);
                this.factura.subtotal = BaseUtil.Round(precioSenia / unoMasIva);
                OrquestadorRegionalizacion.SetearImporteIVAEnSeniaByPais(factura, decIvaDefault, precioSenia);

                this.factura.total = BaseUtil.Round(factura.importeIVA[2] + factura.importeIVA[1] + factura.subtotal);
            }
            else
            {
                // This branch always uses 21%: 121 gives a base of 100 and VAT of 21, while the
                // subtotal and total stay at the full 121.
                this.factura.baseIVA[2] = precioSenia / (decimal)1.21;
                this.factura.importeIVA[2] = (precioSenia / (decimal)1.21) * (decimal)0.21;
                this.factura.subtotal = precioSenia;
                this.factura.total = precioSenia;
            }
        }

        /// <summary>
        /// Saves the seña and its invoice without printing or a CAE. The number comes from the
        /// regular counter with an empty type code, and is stored back only after CrearSenia
        /// succeeds.
        /// </summary>
        private void Guardar()
        {
            try
            {
                var strDescError = this.Validar();
                if (!string.IsNullOrEmpty(strDescError))
                {
                    Util.ShowWarning(p.hu(1172110470), strDescError);
                    return;
                }

                var orqueFact = new OrquestadorFacturacion();
                var tipoFactura = orqueFact.ObtenerTiposFactura().Valores
                    .Where(t => t.id == this.factura.idTipoFactura)
                    .SingleOrDefault();

                this.factura.TipoFactura = tipoFactura;
                this.factura.origen = p.hu(1172081041);
                this.CalcularImportesSenia();

                var strNroFact = orqueFact.ObtenerNroFactura(string.Empty);
                var blnHanAgregadoFacturaExitosamente = (this.CrearSenia(strNroFact)) != null;

                if (blnHanAgregadoFacturaExitosamente)
                {
                    orqueFact.GuardarUltimoNroFactura(strNroFact, string.Empty);
                    this.Limpiar();
                    if (this.SeniaConFacturaEmitida != null)
                        this.SeniaConFacturaEmitida(this, new EventArgs());
                }
                else
                {
                    Util.ShowWarning(p.hu(1172110470), p.hu(1172101115));
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogText(p.hu(1172101034), false);
                Util.HandleException(ex);
            }
        }

        private bool ImprimeFiscal()
        {
            // False when the setting is missing or not a boolean text. bool.TryParse ignores
            // letter case, so "True" and "true" both count.
            bool.TryParse(Cache.Configuraciones.ImpresoraFiscal, out var blnImprimirFiscal);
            return blnImprimirFiscal;
        }

        /// <summary>
        /// Prints factura, not the senia argument. The last used number is stored before
        /// printing, against the same counter that produced it, since the stored invoice already
        /// took it; a fiscal print then stores the number the printer gave.
        /// </summary>
        private void Imprimir(ElleVex.Entities.Senia senia)
        {
            try
            {
                var OrquestadorImpresion = new OrquestadorFacturacion();
                if (this.ImprimeFiscal())
                {
                    OrquestadorImpresion.GuardarUltimoNroFacturaImpresoraFiscal(factura.numero, factura.TipoFactura.codigo);
                    OrquestadorImpresion.ImprimirFiscal(factura);
                }
                else
                {
                    OrquestadorImpresion.GuardarUltimoNroFactura(factura.numero, factura.TipoFactura.codigo);
                    ImpresionHelper.ImprimirSeniaTelerik(factura);
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogText(p.hu(1172100934), false);
                Util.HandleException(ex);
            }
        }

        #region Senia
        /// <summary>
        /// Builds the seña from the form and saves it. If that succeeds, it saves the invoice under
        /// the given number and links the two. It returns null on a failed result or any exception,
        /// and both callers show a warning for that.
        /// </summary>
        private ElleVex.Entities.Senia CrearSenia(string strNroFact)
        {
            try
            {
                var senia = new ElleVex.Entities.ValueObjects.SeniaVO
                {
                    idCliente = this.clienteSeleccionado.id,
                    idTipoPago = (cmbTipoPago.SelectedItem as ElleVex.Entities.TipoPago).id,
                    monto = Util.Parse(this.txtMonto.Text),
                    productos = this.productosSenia,
                    esVigente = true,
                    fecha = DateTime.Now,
                    NumeroComprobante = this.txtNumeroComprobante.Text,
                    Duracion = (int)Util.Parse(this.txtDuracion.Text)
                };
                var resultadoOperacionConSenia = this.orquestadorSenia.CrearSenia(senia);
                // On a failed result, no invoice is created and no number is used.
                if (resultadoOperacionConSenia.HuboError)
                {
                    Util.EvaluarResultadoOperacion(resultadoOperacionConSenia, p.hu(1172110470));
                    return null;
                }
                // Any exception while saving the invoice lands in the catch below after the seña
                // already exists. The method then returns null.
                var idFactura = AgregarFacturaAVenta(resultadoOperacionConSenia.Valores, senia, strNroFact);
                this.AsociarFacturaASenia(resultadoOperacionConSenia.Valores.id, idFactura);
                // A successful result is evaluated after the invoice and link steps have run.
                Util.EvaluarResultadoOperacion(resultadoOperacionConSenia, p.hu(1172110470));
                if (this.desdeFactura && this.MontoIngresado != null)
                    this.MontoIngresado(this, new GenericEventArgs<bool>(true));

                return resultadoOperacionConSenia.Valores;
            }
            catch (Exception ex)
            {
                BaseUtil.LogText(p.hu(1172100967), false);
                Util.HandleException(ex);
            }
            return null;
        }

        /// <summary>
        /// Requests a CAE for factura only where the region uses electronic invoicing, and writes
        /// the CAE, its due date and the QR data into factura. Elsewhere it returns success without
        /// touching the invoice.
        /// </summary>
        private ResultadoOperacion ObtenerCAE()
        {
            if (OrquestadorRegionalizacion.FacturaElectronica())
            {
                // An invalid token is only logged, and the request still goes ahead.
                if (!PedidoToken.ValidarToken()) BaseUtil.LogText(p.hu(1172086162), true);
                if (string.IsNullOrEmpty(Cache.Configuraciones.cuit) || string.IsNullOrEmpty(Cache.Configuraciones.PuntoDeVenta))
                {
                    Util.ShowWarning(p.hu(1172086225), p.hu(1172086178));
                    return new ResultadoOperacion(true, p.hu(1172086178), new ApplicationException(p.hu(1172086178)));
                }
                try
                {
                    var orquAfip = new AltaFacturaElectronica();
                    // Characters matching the configured text are stripped from the cuit before
                    // long.Parse. Any other non-digit makes the parse throw, which the catch below
                    // turns into an error result.
                    var resp = orquAfip.SolicitarCAE(PedidoToken.FEToken(), PedidoToken.FESign(), long.Parse(Cache.Configuraciones.cuit.Replace(p.hu(1172086136), string.Empty)),
                        int.Parse(Cache.Configuraciones.PuntoDeVenta), this.factura, out var QrString, out var Base64SVG, 1, null, null, null);

                    // A null response leaves factura without a CAE, yet the method still returns
                    // success.
                    if (resp != null)
                    {
                        this.factura.CAE = resp.CAE;
                        this.factura.CAEVto = resp.CAEFchVto;
                        this.factura.QR = QrString;
                        this.factura.QRBase64SVG = Base64SVG;
                    }
                }
                catch (Exception errorCAE)
                {
                    BaseUtil.LogException(errorCAE);
                    return new ResultadoOperacion(true, p.hu(1172086128) + errorCAE.Message, errorCAE);
                }
            }
            return new ResultadoOperacion(p.hu(1172086034));
        }

        /// <summary>
        /// Saves factura as the invoice of the seña, with one payment line for the seña's payment
        /// type and amount, then registers the payments under the new invoice id. It has no catch
        /// of its own, so errors go to CrearSenia.
        /// </summary>
        private int AgregarFacturaAVenta(ElleVex.Entities.Senia senia, ElleVex.Entities.ValueObjects.SeniaVO seniaVO, string strNroFact)
        {
            var iva = Cache.IvaDefault;
            factura.numero = strNroFact;
            // The line amounts are zeroed before saving. Quantities, prices and precioSenia stay
            // as set.
            LimpiarValuesFacturaDetalle();
            factura.Pagos = new List<ElleVex.Entities.ValueObjects.PagoVO> { new ElleVex.Entities.ValueObjects.PagoVO { IdTipoPago = seniaVO.idTipoPago, Importe = seniaVO.monto } };
            var result = orquestadorFacturacion.AgregarFacturaDesdeSenia(factura, iva, factura.TipoFactura, Cache.Configuraciones.nroSucursal, senia, seniaVO);
            var opePago = new OrquestadorPagos();
            opePago.RegistrarPagosDesdeFactura(factura, result.Id, null, true);
            return result.Id;
        }

        private void LimpiarValuesFacturaDetalle()
        {
            if (factura.Detalles == null) return;

            foreach (var facturaDetalle in factura.Detalles)
            {
                facturaDetalle.total = 0;
                facturaDetalle.importeIva = 0;
                facturaDetalle.subTotal = 0;
                facturaDetalle.totalConDtos = 0;
            }
        }

        /// <summary>
        /// Writes the invoice id into the stored seña and into the cash movement object for it.
        /// Errors are logged and shown but not rethrown, so CrearSenia still returns the seña.
        /// </summary>
        private void AsociarFacturaASenia(int seniaId, int facturaId)
        {
            try
            {
                var senia = this.orquestadorSenia.ObtenerSeniaById(seniaId);
                senia.idFactura = facturaId;
                new OrquestadorCaja().ObtenerMovimientoSenia(seniaId).idFactura = facturaId;
                this.orquestadorSenia.ActualizarSenia(senia);
            }
            catch (Exception ex)
            {
                BaseUtil.LogText(p.hu(1172100871), false);
                Util.HandleException(ex);
            }
        }

        private void btnBuscarSenias_Click(object sender, RoutedEventArgs e)
        {
            this.BuscarSenias();
        }

        private void BuscarSenias()
        {
            try
            {
                // The popup receives the current invoice. Its two events are forwarded through
                // this control's NuevaSenia and DebeCerrar.
                var ctrlLista = new ControlBuscadorSenias(this.factura);
                ctrlLista.SenialeseleccionadaClickeada += this.BuscadorSenias_SeniaSeleccionada;
                ctrlLista.DebeCerrar += this.BuscadorSenias_DebeCerrar;
                var popup = Util.CrearPopup(p.hu(1172100896), 940, 430, ctrlLista, false, false);
                this.UpdateLayout();

                popup.ShowDialog();
            }
            catch (Exception ex)
            {
                BaseUtil.LogText(p.hu(1172100296), false);
                Util.HandleException(ex);
            }
        }

        private void BuscadorSenias_DebeCerrar(object sender, GenericEventArgs<bool> arg)
        {
            if (this.DebeCerrar != null)
                this.DebeCerrar(this, new GenericEventArgs<bool>(true));
        }

        private void BuscadorSenias_SeniaSeleccionada(object sender, GenericEventArgs<List<ElleVex.Entities.ValueObjects.SeniaVO>> arg)
        {
            if (this.NuevaSenia != null)
                this.NuevaSenia(this, new GenericEventArgs<List<ElleVex.Entities.ValueObjects.SeniaVO>>(arg.Valor));
        }
        #endregion

        private void btnBuscarCliente_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Passing true skips the direct lookup in BuscarCliente and always opens the
                // search popup.
                var ctrlFiltroBusqCliente = new ControlBuscadorClientes(this.txtCliente.Text);
                BuscarCliente(ctrlFiltroBusqCliente, true);
            }
            catch (Exception ex)
            {
                BaseUtil.LogText(p.hu(1172100251), false);
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// From the keyboard with text typed, it searches first. No match offers to create a
        /// final-consumer client from the text, and exactly one match is selected straight away.
        /// Any other case opens the popup with the text prefilled.
        /// </summary>
        private void BuscarCliente(ControlBuscadorClientes controlFiltroBusqCliente, bool calledByButtonClick)
        {

            if (!calledByButtonClick && !(this.txtCliente.Text.Trim().Length == 0))
            {
                var resultadoOperacionClientes = new OrquestadorClientes().ObtenerClientes(this.txtCliente.Text.Trim());
                if (!resultadoOperacionClientes.HuboError)
                {
                    if (resultadoOperacionClientes.Valores.Count == 0)
                    {
                        if (Util.ShowQuestion(p.hu(1172089513), string.Format(p.hu(1172100269), this.txtCliente.Text)))
                        {
                            var oCondicionesFiscales = ElleVex.Entities.GlobalEntities.Modelo.CondicionFiscal;
                            var oCondicionFiscal = oCondicionesFiscales.Where(condF => condF.id == (int)ElleVex.Entities.CondicionFiscalEnum.ConsumidorFinal).FirstOrDefault();
                            // The new client uses the typed text as both name and business name,
                            // with a fixed cuit text and the current user's id.
                            var xCliente = new ElleVex.Entities.Cliente
                            {
                                nombre = this.txtCliente.Text,
                                razonSocial = this.txtCliente.Text,
                                cuit = p.hu(1172100124),
                                idUsuario = Global.Usuario.id,
                                CondicionFiscal = oCondicionFiscal
                            };
                            var resultClienteProv = new OrquestadorClientes().Guardar(xCliente);
                            if (!resultClienteProv.HuboError)
                            {
                                this.SeleccionarCliente(xCliente);
                                return;
                            }
                        }
                    }
                    else if (resultadoOperacionClientes.Valores.Count == 1)
                    {
                        this.SeleccionarCliente(resultadoOperacionClientes.Valores[0]);
                        return;
                    }
                }
            }

            var popRazonSocialCliente = Util.CrearPopup(p.hu(1172089125), 730, 450, controlFiltroBusqCliente, false, false);
            // Both popup events select the chosen client. Buscar(true) runs the search before the
            // modal popup is shown.
            controlFiltroBusqCliente.ObjetoSeleccionado += BuscadorClientes_ClienteSeleccionado;
            controlFiltroBusqCliente.clienteHallado += BuscadorClientes_ClienteSeleccionadoClickeado;

            this.UpdateLayout();
            controlFiltroBusqCliente.textoBuscar.Focus();
            controlFiltroBusqCliente.Buscar(true);
            popRazonSocialCliente.ShowDialog();
        }

        private void BuscadorClientes_ClienteSeleccionadoClickeado(object sender, GenericEventArgs<ElleVex.Entities.Cliente> e)
        {
            this.SeleccionarCliente(e.Valor);
        }

        private void BuscadorClientes_ClienteSeleccionado(object sender, GenericEventArgs<ElleVex.Entities.Cliente> e)
        {
            this.SeleccionarCliente(e.Valor);
        }

        private void SeleccionarCliente(ElleVex.Entities.Cliente cliente)
        {
            // A null client is ignored, so a popup closed without a choice leaves the current
            // client in place.
            if (cliente == null) return;

            this.clienteSeleccionado = cliente;
            this.txtCliente.Text = cliente.razonSocial;
            this.HayCambios = true;
            this.AsignarClienteAFactura();

            this.UpdateLayout();

            this.cmbTipoPago.Focus();
        }

        private ElleVex.Entities.CondicionFiscalEnum ObtenerCondicionFiscal()
        {
            return (ElleVex.Entities.CondicionFiscalEnum)Enum.Parse(typeof(ElleVex.Entities.CondicionFiscalEnum), Cache.Configuraciones.condicionFiscal);
        }

        /// <summary>
        /// Attaches the client to the invoice. Where the region requires it, the invoice type is
        /// then chosen from the store's fiscal condition and the client's.
        /// </summary>
        private void AsignarClienteAFactura()
        {
            factura.Cliente = this.clienteSeleccionado;
            factura.idCliente = this.clienteSeleccionado.id;

            // This parses the store's fiscal condition before the region check, so an unparsable
            // setting throws even where no evaluation follows.
            var condicionFiscalEnum = this.ObtenerCondicionFiscal();

            if (!OrquestadorRegionalizacion.RequiereEvaluacionTipoFacturaByPais())
            {
                return;
            }

            switch (condicionFiscalEnum)
            {
                case ElleVex.Entities.CondicionFiscalEnum.Responsable:
                    // A Responsable store gives type A to a Responsable client and B to anyone
                    // else. A Monotributista store always gives C. Any other condition leaves the
                    // type unchanged.
                    this.factura.idTipoFactura = factura.Cliente.CondicionFiscal.id == (int)ElleVex.Entities.CondicionFiscalEnum.Responsable ?
                                        (int)ElleVex.Entities.TipoFacturaEnum.A :
                                        (int)ElleVex.Entities.TipoFacturaEnum.B;
                    break;

                case ElleVex.Entities.CondicionFiscalEnum.Monotributista:
                    this.factura.idTipoFactura = (int)ElleVex.Entities.TipoFacturaEnum.C;
                    break;
            }
        }

        private void cmbTipoPago_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Compares the position plus one with the Credito enum value, so the card row shows
            // only for the item at that position in the filtered list.
            if ((cmbTipoPago.SelectedIndex + 1) == (int)ElleVex.Entities.TipoPagoEnum.Credito)
            {
                MostrarFilaTarjeta(38);
            }
            else
            {
                MostrarFilaTarjeta(0);
            }
        }

        private void CantidadIngresada(object sender, GenericEventArgs<string> e)
        {
            // A non-integer value resets the quantity to the same default text that
            // AgregarProducto uses.
            if (int.TryParse(e.Valor, out var result))
            {
                this.txtCantidad.Text = result.ToString();
            }
            else
            {
                this.txtCantidad.Text = p.hu(1172082491);
            }
        }

        /// <summary>
        /// Resets the form for the next deposit. The new invoice gets the country default type and
        /// SetearIVAs, as the standalone constructor applies.
        /// </summary>
        private void Limpiar()
        {
            this.clienteSeleccionado = null;
            this.productosSenia = null;
            string pais = OrquestadorRegionalizacion.ObtenerFacturaDefaultByPais();
            this.factura = this.orquestadorFacturacion.CrearFactura((int)Enum.Parse(typeof(ElleVex.Entities.TipoFacturaEnum), pais));
            this.factura.Detalles = new List<ElleVex.Entities.ValueObjects.FacturaDetalleVO>();
            this.factura.SetearIVAs();
            txtCliente.Text = string.Empty;
            txtMonto.Text = string.Empty;
            txtProducto.Text = string.Empty;
            txtCantidad.Text = string.Empty;
            txtDuracion.Text = string.Empty;
            txtFechaVencimiento.Text = string.Empty;
            this.dgProductos.ItemsSource = null;
            this.dgProductos.Items.Refresh();
            // With this cleared, a later seña from the same form no longer raises MontoIngresado.
            desdeFactura = false;
            MostrarFilaTarjeta(0);
            this.LimpiarTotales();
            this.HayCambios = false;
        }

        private void CalcularFechaVencimiento()
        {
            try
            {
                // The duration is a number of days added to fechaActual. A fractional value such
                // as 1.5 adds 36 hours, and only the resulting date is shown. A parse failure or a
                // date out of range clears the field with a warning.
                txtFechaVencimiento.Text = this.fechaActual.AddDays((double)Util.Parse(txtDuracion.Text)).ToShortDateString();
            }
            catch (Exception)
            {
                Util.ShowWarning(p.hu(1172110470), p.hu(1172100109));
                txtFechaVencimiento.Text = string.Empty;
            }
        }

        private void MostrarTotales()
        {
            this.txtIva105.Text = factura.importeIVA[1].ToString(p.hu(1172092589));
            this.txtIva21.Text = factura.importeIVA[2].ToString(p.hu(1172092589));
            this.txtSubtotal.Text = factura.subtotal.ToString(p.hu(1172092589));
            // The shown total includes ImporteRecargo, while the subtotal and VAT boxes show
            // factura's values directly.
            this.txtTotal.Text = (factura.total + factura.ImporteRecargo).ToString(p.hu(1172092589));
        }

        /// <summary>
        /// Returns the first problem found, as an item text, and moves focus to the field involved.
        /// The checks run in order: client, amount, products, then the amount ceiling. An empty
        /// string means the form is valid.
        /// </summary>
        private string Validar()
        {
            if (this.clienteSeleccionado == null)
            {
                txtCliente.Focus();
                return Util.Item(p.hu(1172100554));
            }
            if (string.IsNullOrEmpty(this.txtMonto.Text))
            {
                txtMonto.Focus();
                return Util.Item(p.hu(1172100580));
            }
            if (productosSenia == null || !productosSenia.Any())
            {
                txtProducto.Focus();
                return Util.Item(p.hu(1172100484));
            }
            // The ceiling is the sum of the grid's PrecioTotal values. With rows of 300 and 200, a
            // seña of 500 passes and 600 is refused. A non-decimal amount skips this check.
            var totalFacturaEnSenias = productosSenia.Sum(k => k.PrecioTotal);
            if (Util.EsDecimal(txtMonto.Text))
            {
                if (Util.Parse(txtMonto.Text) > totalFacturaEnSenias)
                {
                    var descError = string.Format(p.hu(1172100440), totalFacturaEnSenias);
                    txtMonto.Focus();
                    return Util.Item(descError);
                }
            }
            return string.Empty;
        }

        private void MostrarFilaTarjeta(int alto)
        {
            // Row 2 of grdDatos holds the card fields. A height of 0 closes the row and hides its
            // label.
            this.grdDatos.RowDefinitions.ElementAt(2).Height = new GridLength(alto);
            this.lblTarjeta.Visibility = alto == 0 ? Visibility.Hidden : Visibility.Visible;
        }

        #region SHORTCUTS

        private void ControlSenia_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // SystemKey is checked as well, so F12 is caught when the key arrives as a system key,
            // for example with Alt held. The three checks are independent if statements.
            if (e.Key == System.Windows.Input.Key.F12 || e.SystemKey == System.Windows.Input.Key.F12)
            {
                this.BuscarProducto();
            }
            if (e.Key == System.Windows.Input.Key.F4)
            {
                this.Facturar();
            }
            if (e.Key == System.Windows.Input.Key.F5)
            {
                this.Guardar();
            }
        }

        private void txtDuracion_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (Util.Enter(e) || e.Key == System.Windows.Input.Key.Up)
            {
                this.UpdateLayout();
                txtMonto.Focus();
            }
        }

        private void txtCliente_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Enter and F11 take the keyboard path of BuscarCliente. Back or Delete clears the
                // whole client and resets both combos, not just one character.
                if (Util.Enter(e) || e.Key == System.Windows.Input.Key.F11)
                {
                    var ctrlFiltroBusqCliente = new ControlBuscadorClientes(txtCliente.Text);
                    BuscarCliente(ctrlFiltroBusqCliente, false);
                }
                else if (e.Key == System.Windows.Input.Key.Back || e.Key == System.Windows.Input.Key.Delete)
                {
                    this.clienteSeleccionado = null;
                    this.txtCliente.Clear();
                    this.cmbListaPrecios.SelectedIndex = 0;
                    this.cmbTipoPago.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void txtCliente_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void cmbTipoPago_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                this.UpdateLayout();

                // The first Enter opens the drop-down. The next Enter moves focus to the duration
                // box and re-arms the toggle.
                if (this.abrirDesplegable == true)
                {
                    this.cmbTipoPago.IsDropDownOpen = true;
                    this.abrirDesplegable = false;
                    return;
                }

                this.txtDuracion.Focus();
                this.abrirDesplegable = true;
            }
        }

        private void txtNumeroComprobante_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (Util.Enter(e) || e.Key == System.Windows.Input.Key.Down)
            {
                this.UpdateLayout();
                txtDuracion.Focus();
            }
        }

        private void txtFechaVencimiento_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (Util.Enter(e) || e.Key == System.Windows.Input.Key.Down)
            {
                this.UpdateLayout();
                txtMonto.Focus();
            }
        }

        private void txtMonto_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e) || e.Key == System.Windows.Input.Key.Up)
                {
                    this.UpdateLayout();
                    this.txtProducto.Focus();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void txtProducto_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                try
                {
                    BuscarProductoPorCodigo();
                }
                catch (Exception ex)
                {
                    Util.HandleException(ex);
                }
            }
        }

        private void BuscarProductoPorCodigo(string txtChanged = null)
        {
            var textBoxProducto = this.txtProducto.Text.Trim();
            // An empty code opens the search popup. So does a code that matches nothing or matches
            // a parent product, with the code prefilled. Only a single concrete product is added
            // directly.
            if (textBoxProducto.Length == 0)
            {
                this.BuscarProducto();
                return;
            }

            var productoEncontrado = this.orquestadorProductos.ObtenerProducto(textBoxProducto);
            if (productoEncontrado.Valores == null || productoEncontrado.Valores.esProductoPadre)
            {
                this.BuscarProducto();
                return;
            }

            AgregarProducto(productoEncontrado.Valores);
        }

        private void btnBuscarProducto_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                this.UpdateLayout();
                this.btnFacturar.Focus();
            }
        }

        private void txtProducto_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void txtCantidad_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void txtCantidad_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void cmbListaPrecios_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void cmbListaPrecios_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void txtCantidad_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // A non-integer quantity is cleared with a warning, so AgregarProducto then uses its
            // default.
            if (!Util.EsEntero(this.txtCantidad.Text))
            {
                Util.ShowWarning(p.hu(1172110470), p.hu(1172099798));
                this.txtCantidad.Clear();
            }
        }

        private void ControlSenia_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Any exception from setting the initial focus is ignored.
                this.txtCliente.Focus();
            }
            catch
            { }
        }

        private void txtNumeroComprobante_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.txtNumeroComprobante.Text))
            {
                this.HayCambios = true;
            }
        }

        private void txtDuracion_LostFocus(object sender, RoutedEventArgs e)
        {
            // The same rule as the amount box: non-numeric or negative text is cleared with a
            // warning, and empty text passes silently.
            if (!string.IsNullOrEmpty(this.txtDuracion.Text) && !Util.EsDecimal(this.txtDuracion.Text) ||
                Util.EsDecimal(this.txtDuracion.Text) && Util.Parse(this.txtDuracion.Text) < 0)
            {
                Util.ShowWarning(p.hu(1172110470), p.hu(1172083189));
                this.txtDuracion.Text = string.Empty;
                return;
            }

            if (!string.IsNullOrEmpty(this.txtDuracion.Text) && Util.EsDecimal(this.txtDuracion.Text))
            {
                this.CalcularFechaVencimiento();
                this.HayCambios = true;
            }
        }

        private void dgProductos_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (this.dgProductos.Items.Count == 0 || !Util.DobleClick(e)) return;

                ElleVex.Entities.ValueObjects.SeniaProductoVO vo = this.dgProductos.SelectedItem as ElleVex.Entities.ValueObjects.SeniaProductoVO;
                string strHeader = this.dgProductos.CurrentCell.Column.Header.ToString().ToLower();

                // Price editing needs both the configuration switch and a double-click in the
                // column whose header, in lower case, matches the expected text.
                if (Cache.Configuraciones.CambioPrecioFacturacion && strHeader == p.hu(1172111049))
                {
                    var inputWindow = new InputWindow(p.hu(1172084849), p.hu(1172084762));
                    if ((bool)inputWindow.ShowDialog())
                    {
                        decimal decimalvalue = Util.Parse(inputWindow.GetInputField());

                        // A price of zero or less is refused and nothing changes.
                        if (decimalvalue <= 0)
                        {
                            Util.ShowWarning(p.hu(1172084796), p.hu(1172084785));
                            return;
                        }

                        // Only the grid row's prices change, which also moves the ceiling in
                        // Validar. The invoice detail lines are not touched here, so Recalcular
                        // works on them as they were.
                        vo.PrecioUnitario = decimalvalue;
                        vo.PrecioTotal = vo.Cantidad * decimalvalue;

                        this.dgProductos.ItemsSource = null;
                        this.dgProductos.ItemsSource = this.productosSenia;
                        Recalcular();
                        MostrarTotales();
                        this.UpdateLayout();
                        txtProducto.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        #endregion

    }
}
