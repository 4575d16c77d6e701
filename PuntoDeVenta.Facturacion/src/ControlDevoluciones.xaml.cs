/*
 * Runs a WPF screen that handles a product return together with an exchange: one list builds a
 * credit note (NCC or NCA, chosen by the configured fiscal condition) and the other builds a
 * replacement invoice (C or A). Products come in by code or through a search popup, and each
 * added, edited or removed line recomputes that side's totals and rebinds its grid. Devolver,
 * reached from buttons or F4/F5, validates both sides, fills payments from the two totals and asks
 * for confirmation. It then saves the credit note first and the exchange invoice second, along
 * with its receipt, payments and remito, optionally requesting an electronic CAE and printing.
 * Last, it reports the balance and resets both sides. The two FacturaVO fields are shared by every
 * handler and are replaced rather than emptied on reset, and a chosen client is copied into both
 * of them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using BaseLibrary;
using Wpf.Library;
using System.Linq;
using static ElleVex.Modelo.Cache;
using PuntoDeVenta.AFIP.wsfe1;
using ElleVex.Facturacion;

namespace PuntoDeVenta
{
    /// <summary>
    /// Lógica de interacción para ControlDevoluciones.xaml
    /// </summary>
    public sealed partial class ControlDevoluciones : UserControl, IPopupChild, IPopupVideo
    {
        #region VARIABLES
        /// <summary>
        /// Credit note being built. Its lines feed dgListadoProductosDevolucion, and
        /// ReiniciarFacturaDevolucion replaces the whole object with a new one.
        /// </summary>
        private FacturaVO _facturaDevolucion;
        /// <summary>
        /// Product most recently picked for the return side. SetProductoDevolucion assigns it
        /// immediately before AgregarProductoListadoDevolucion reads its price and IVA.
        /// </summary>
        private Producto _productoSeleccionadoDevolucion;
        /// <summary>
        /// NCC when the fiscal condition is Monotributista, otherwise NCA. It is set again by every
        /// call to InicializarFacturaDevolucion.
        /// </summary>
        private TipoFacturaEnum _tipoFacturaDevolucion;
        /// <summary>
        /// Id of the last saved document. Both AgregarFacturaDevolucion and AgregarFacturaCambio
        /// write it, so after a complete Devolver it holds the exchange invoice's id.
        /// </summary>
        private int _idUltimaFacturaDevolucion;

        /// <summary>
        /// Exchange invoice being built. Its lines feed dgListadoProductosCambio, and it carries
        /// the payments that Devolver and FacturarRealizar assemble.
        /// </summary>
        private FacturaVO _facturaCambio;
        /// <summary>
        /// Product most recently picked for the exchange side. ReiniciarCantidadesPrecios sets it
        /// back to null after each line is added.
        /// </summary>
        private Producto _productoSeleccionadoCambio;
        /// <summary>
        /// C when the fiscal condition is Monotributista, otherwise A, mirroring the credit note's
        /// choice.
        /// </summary>
        private TipoFacturaEnum _tipoFacturaCambio;

        private Usuario _usuario;
        /// <summary>
        /// Client chosen through the search popup. Devolver requires it when the return is worth
        /// more than the exchange, FacturarRealizar uses it to allow current-account payment, and
        /// ReiniciarFacturaCambio clears it.
        /// </summary>
        private Cliente _cliente;
        private OrquestadorProductos _orquestadorProductos;
        private OrquestadorFacturacion _orquestadorFacturacion;
        /// <summary>
        /// Branch number read once at start-up and passed to every AgregarFactura call.
        /// </summary>
        private string _nroSucursal;
        /// <summary>
        /// Parsed once from the ImpresoraFiscal setting. It picks origen "3" over "1" when saving
        /// and sends printing to ImprimirFiscal on a separate thread.
        /// </summary>
        private Boolean EsEmpresaFiscal;
        /// <summary>
        /// Rounded copies of both totals captured by Devolver. GetInfoValoresDelCobro and
        /// GenerarPagoSegunDiferenciaEnComprobantes read them, and the reset methods set them back
        /// to zero.
        /// </summary>
        private decimal _totalDev = 0;
        private decimal _totalCam = 0;
        /// <summary>
        /// Chooses which document GetCae and targetProduccion_SolicitudCAEOk act on: true means the
        /// credit note, false the exchange invoice. It must be set before GetCae is called.
        /// </summary>
        private bool _caeParaDevolucion;
        #endregion

        #region CONSTRUCTORES
        public ControlDevoluciones()
        {
            this.IniciarComponente();
        }

        /// <summary>
        /// InitializeComponent runs outside the try, so a XAML failure propagates to the caller.
        /// Any later failure is reported through HandleException and leaves set only the fields
        /// assigned before it failed.
        /// </summary>
        void IniciarComponente()
        {
            this.InitializeComponent();

            try
            {
                _usuario = Global.Usuario;
                _orquestadorFacturacion = new OrquestadorFacturacion();
                _orquestadorProductos = new OrquestadorProductos();
                _nroSucursal = Configuraciones.nroSucursal;
                // Boolean.Parse accepts only "true" or "false", ignoring case and surrounding
                // spaces. Any other text, or null, throws and ends the set-up here, before either
                // invoice exists.
                EsEmpresaFiscal = Boolean.Parse(Configuraciones.ImpresoraFiscal);

                // Both Inicializar methods need _orquestadorFacturacion from above and read
                // condicionFiscal. InicializarUI comes last because it only fills the combos and
                // sets focus.
                this.InicializarFacturaCambio();
                this.InicializarFacturaDevolucion();
                this.InicializarUI();
            }
            catch (Exception ex) { ex.HandleException(); }
        }

        #endregion

        #region FACTURA DEVOLUCION (NOTA CREDITO)

        /// <summary>
        /// Picks the credit-note type from the fiscal condition, asks the orquestador for a new
        /// invoice of that type, attaches its TipoFactura record and flags it as a credit note.
        /// </summary>
        private void InicializarFacturaDevolucion()
        {
            _tipoFacturaDevolucion = (this.GetCondicionFiscal() == CondicionFiscalEnum.Monotributista) ?
                TipoFacturaEnum.NCC : TipoFacturaEnum.NCA;
            // The enum's GetHashCode value is what the orquestador receives as the numeric type
            // id, both here and in ObtenerTipoFactura.
            _facturaDevolucion = _orquestadorFacturacion.CrearFactura(_tipoFacturaDevolucion.GetHashCode());
            _facturaDevolucion.TipoFactura = _orquestadorFacturacion.ObtenerTipoFactura(_tipoFacturaDevolucion.GetHashCode()).Valores;
            _facturaDevolucion.esNotaDeCredito = true;
        }

        #endregion

        #region FACTURA DEVOLUCION (CAMBIO)

        /// <summary>
        /// Same steps as the credit note, using the invoice types C or A, and without the
        /// credit-note flag.
        /// </summary>
        private void InicializarFacturaCambio()
        {
            _tipoFacturaCambio = (this.GetCondicionFiscal() == CondicionFiscalEnum.Monotributista) ? TipoFacturaEnum.C :
                TipoFacturaEnum.A;
            _facturaCambio = _orquestadorFacturacion.CrearFactura(_tipoFacturaCambio.GetHashCode());
            _facturaCambio.TipoFactura = _orquestadorFacturacion.ObtenerTipoFactura(_tipoFacturaCambio.GetHashCode()).Valores;
        }

        #endregion

        /// <summary>
        /// Fills each price-list combo from a separate ObtenerListasPrecios call, so each combo
        /// gets its own list. Each list has a "-Cualquiera-" placeholder at index 0 that only sets
        /// nombre. If the configured main list id fails int.Parse, the exception skips everything
        /// after it, including the return combo.
        /// </summary>
        private void InicializarUI()
        {
            try
            {
                txtCodigoDevolucion.Focus();
                List<ListaPrecios> listasPrecios = new OrquestadorListaPrecios().ObtenerListasPrecios().Valores;
                listasPrecios.Insert(0, new ListaPrecios() { nombre = "-Cualquiera-" });
                cbxListaPreciosCambio.ItemsSource = listasPrecios;
                // Index 0 selects the placeholder, so a combo shows "-Cualquiera-" whenever no
                // main list is configured.
                cbxListaPreciosCambio.SelectedIndex = 0;

                if (!string.IsNullOrEmpty(Configuraciones.idListaPreciosPrincipal))
                {
                    cbxListaPreciosCambio.SelectedValue = int.Parse(Configuraciones.idListaPreciosPrincipal);
                }

                List<ListaPrecios> listasPreciosDevolucion = new OrquestadorListaPrecios().ObtenerListasPrecios().Valores;
                listasPreciosDevolucion.Insert(0, new ListaPrecios() { nombre = "-Cualquiera-" });
                cbxListaPreciosDevolucion.ItemsSource = listasPreciosDevolucion;
                cbxListaPreciosDevolucion.SelectedIndex = 0;

                if (!string.IsNullOrEmpty(Configuraciones.idListaPreciosPrincipal))
                {
                    cbxListaPreciosDevolucion.SelectedValue = int.Parse(Configuraciones.idListaPreciosPrincipal);
                }
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
        }

        /// <summary>
        /// Enum.Parse is case-sensitive here. It throws for an empty or unmatched name, while a
        /// numeric string parses to that numeric value. Every caller therefore depends on
        /// condicionFiscal holding a valid enum name.
        /// </summary>
        private CondicionFiscalEnum GetCondicionFiscal()
        {
            return (CondicionFiscalEnum)Enum.Parse(typeof(CondicionFiscalEnum), Configuraciones.condicionFiscal);
        }

        #region METODOS PARA AGREGAR PRODUCTO AL LISTADO
        /// <summary>
        /// Agregar producto al listado de devolucion
        /// </summary>
        private void AgregarProductoListadoDevolucion()
        {
            // Expects _productoSeleccionadoDevolucion to have been set by SetProductoDevolucion.
            // With no price, it warns and adds nothing, leaving the typed code and quantity in
            // place.
            try
            {
                if (!_productoSeleccionadoDevolucion.precio.HasValue)
                {
                    Util.ShowWarning("Artículo sin precio", "Debe definir un precio para el artículo en cuestión.");
                    return;
                }
                if (!_productoSeleccionadoDevolucion.iva.HasValue)
                {
                    // A missing IVA is filled with the cached default and saved through
                    // GlobalEntities, so the stored product changes, not only this line.
                    _productoSeleccionadoDevolucion.iva = Cache.IvaDefault;
                    GlobalEntities.SaveChanges();
                }
                ListaPrecios listaPrecios = cbxListaPreciosDevolucion.SelectedItem as ListaPrecios;
                // The quantity comes from Util.Parse on the text box, and the selected price list
                // is passed even when it is the "-Cualquiera-" placeholder. The new line goes into
                // _facturaDevolucion, which the recalculation below then totals.
                _orquestadorFacturacion.CrearFacturaDetalle(Util.Parse(txtCantidadDevolucion.Text), _productoSeleccionadoDevolucion.descripcion, _facturaDevolucion,
                    txtCodigoDevolucion.Text.Trim(), _productoSeleccionadoDevolucion.precio.Value, _productoSeleccionadoDevolucion, false, _productoSeleccionadoDevolucion.descripcion, listaPrecios,
                    _productoSeleccionadoDevolucion.iva);

                this.RecalcularTotalDevolucion();
                // Clears the code and quantity boxes on both sides, not only on the return side.
                this.ReiniciarCantidadesPrecios();
                txtCodigoDevolucion.Focus();
            }
            catch (Exception ex) { ex.HandleException(); }
        }

        /// <summary>
        /// Agregar producto al listado de cambio
        /// </summary>
        private void AgregarProductoListadoCambio()
        {
            try
            {
                if (!_productoSeleccionadoCambio.precio.HasValue)
                {
                    Util.ShowWarning("Artículo sin precio", "Debe definir un precio para el artículo en cuestión.");
                    return;
                }
                if (!_productoSeleccionadoCambio.iva.HasValue)
                {
                    _productoSeleccionadoCambio.iva = Cache.IvaDefault;
                    GlobalEntities.SaveChanges();
                }
                ListaPrecios listaPrecios = cbxListaPreciosCambio.SelectedItem as ListaPrecios;

                _orquestadorFacturacion.CrearFacturaDetalle(Util.Parse(txtCantidadCambio.Text), _productoSeleccionadoCambio.descripcion, _facturaCambio,
                txtCodigoCambio.Text.Trim(), _productoSeleccionadoCambio.precio.Value, _productoSeleccionadoCambio, false, _productoSeleccionadoCambio.descripcion, listaPrecios,
                _productoSeleccionadoCambio.iva);

                this.RecalcularTotalCambio();
                this.ReiniciarCantidadesPrecios();
                txtCodigoCambio.Focus();
            }
            catch (Exception ex) { ex.HandleException(); }
        }

        #endregion

        #region METODOS PARA ELIMINAR PRODUCTO DE LISTADO
        /// <summary>
        /// A "Crédito a favor" line cannot be removed here. Removing any other line also discards
        /// every payment detail of the exchange invoice, so payments entered earlier must be
        /// entered again.
        /// </summary>
        private void EliminarProductoListadoCambio(FacturaDetalleVO producto)
        {
            try
            {
                if (producto.nombreProducto == "Crédito a favor")
                {
                    Util.ShowWarning("ATENCIÓN", "Para devoluciones con Crédito a favor es necesario realizar una Nota de Crédito.");
                    return;
                }
                _facturaCambio.EliminarDetalleFactura(producto);
                _facturaCambio.EliminarDetallesDePago();

                this.RecalcularTotalCambio();
            }
            catch (Exception ex) { ex.HandleException(); }
        }

        /// <summary>
        /// Same as the exchange removal but with no "Crédito a favor" check. Every payment on the
        /// credit note is discarded along with the line.
        /// </summary>
        private void EliminarProductoListadoDevolucion(FacturaDetalleVO producto)
        {
            try
            {
                _facturaDevolucion.EliminarDetalleFactura(producto);
                _facturaDevolucion.EliminarDetallesDePago();

                this.RecalcularTotalDevolucion();
            }
            catch (Exception ex) { ex.HandleException(); }
        }

        /// <summary>
        /// Calcular total facturacion de cambio
        /// </summary>
        private void RecalcularTotalCambio()
        {
            // Recalcular runs first so the total reflects the current lines. Responsible invoices
            // (EsFacturaResponsable) list lines with discounts through the A variant and the rest
            // through BC. Setting ItemsSource to null first forces the grid to rebind even when
            // the same list comes back.
            _facturaCambio.Recalcular();
            List<FacturaDetalleVO> facturaCambioDetalles;
            if (_facturaCambio.EsFacturaResponsable())
            {
                facturaCambioDetalles = _facturaCambio.ObtenerDetallesYDescuentosA();
            }
            else
            {
                facturaCambioDetalles = _facturaCambio.ObtenerDetallesYDescuentosBC();
            }
            this.dgListadoProductosCambio.ItemsSource = null;
            this.dgListadoProductosCambio.ItemsSource = facturaCambioDetalles;
            // C2 formats the total as currency in the current culture with two decimals.
            this.txtTotalCambio.Text = _facturaCambio.total.ToString("C2");
        }

        /// <summary>
        /// Calcular total facturacion de devolución
        /// </summary>
        private void RecalcularTotalDevolucion()
        {
            // Clears the grid before recalculating, then binds the A or BC line list exactly as
            // the exchange side does.
            this.dgListadoProductosDevolucion.ItemsSource = null;
            _facturaDevolucion.Recalcular();
            List<FacturaDetalleVO> facturaDevolucionDetalles;
            if (_facturaDevolucion.EsFacturaResponsable())
            {
                facturaDevolucionDetalles = _facturaDevolucion.ObtenerDetallesYDescuentosA();
            }
            else
            {
                facturaDevolucionDetalles = _facturaDevolucion.ObtenerDetallesYDescuentosBC();
            }
            this.dgListadoProductosDevolucion.ItemsSource = facturaDevolucionDetalles;
            this.txtTotalDevolucion.Text = _facturaDevolucion.total.ToString("C2");
        }
        #endregion

        #region METODOS PARA TRAER PRODUCTO AL CODIGO EN PANTALLA PRINCIPAL
        /// <summary>
        /// Obtener el producto segun el código/barras
        /// </summary>
        private void TraerProductoPorCodigoCambio()
        {
            // An empty code opens the search with no filter. A code that finds a product which is
            // not a parent product adds it at once. An unknown code or a parent product opens the
            // search prefiltered with the typed text.
            string codigo = this.txtCodigoCambio.Text.Trim();

            if (codigo.Length > 0)
            {
                ResultadoOperacionGenerica<Producto> resultado = _orquestadorProductos.ObtenerProducto(codigo);
                if (resultado.Valores == null || resultado.Valores.esProductoPadre)
                {
                    this.TraerProductoPorNombreCambio(codigo);
                }
                else
                {
                    this.SetProductoCambio(resultado.Valores);
                }
            }
            else
            {
                this.TraerProductoPorNombreCambio(codigo);
            }
        }

        /// <summary>
        /// Obtener el producto segun el nombre buscandolo en la base
        /// </summary>
        private void TraerProductoPorNombreCambio(string patron)
        {
            // Builds a product search control seeded with the given text and hands it to the popup
            // overload below.
            ControlBuscadorProductos buscadorProductos = new ControlBuscadorProductos(true, patron);
            this.TraerProductoPorNombreCambio(buscadorProductos);
        }

        /// <summary>
        /// Obtener el producto segun el nombre buscandolo en la base
        /// </summary>
        private void TraerProductoPorNombreCambio(ControlBuscadorProductos buscadorProductos)
        {
            // The chosen-product handler is attached before ShowDialog because ShowDialog blocks
            // until the popup closes. UpdateLayout runs before Focus so the search box already has
            // a layout when it receives focus.
            Popup popup = Util.CrearPopup("Seleccione un producto", Util.PopupMaxWidth, Util.PopupMaxHeight, buscadorProductos, false);
            buscadorProductos.AddProductoChosen(TraerProductoPorNombreCambio_Aceptar);
            this.UpdateLayout();
            buscadorProductos.BuscarTextBox.Focus();
            popup.ShowDialog();
        }

        private void TraerProductoPorNombreCambio_Aceptar(object sender, GenericEventArgs<Producto> e)
        {
            SetProductoCambio(e.Valor);
        }

        /// <summary>
        /// Selecting a product adds it immediately. An empty quantity, or an "Articulo Varios"
        /// product, sets the quantity to 1, as the sale screen does.
        /// </summary>
        public void SetProductoCambio(Producto p)
        {
            _productoSeleccionadoCambio = p;
            if (txtCantidadCambio.Text.Length == 0 || _productoSeleccionadoCambio.descripcion == "Articulo Varios")
            {
                txtCantidadCambio.Text = "1";
            }
            // Replacing the typed text with the product's own code makes CrearFacturaDetalle
            // receive the real code even when the product was found by name.
            txtCodigoCambio.Text = p.codigo;

            this.AgregarProductoListadoCambio();
        }

        /// <summary>
        /// Obtener el producto segun el código/barras
        /// </summary>
        private void TraerProductoPorCodigoDevolucion()
        {
            // Same lookup rules as the exchange side, applied to the return code box.
            string codigo = this.txtCodigoDevolucion.Text.Trim();

            if (codigo.Length > 0)
            {
                ResultadoOperacionGenerica<Producto> resultado = _orquestadorProductos.ObtenerProducto(codigo);
                if (resultado.Valores == null || resultado.Valores.esProductoPadre)
                {
                    this.TraerProductoPorNombreDevolucion(codigo);
                }
                else
                {
                    this.SetProductoDevolucion(resultado.Valores);
                }
            }
            else
            {
                this.TraerProductoPorNombreDevolucion(codigo);
            }
        }

        /// <summary>
        /// Obtener el producto segun el nombre buscandolo en la base
        /// </summary>
        private void TraerProductoPorNombreDevolucion(string patron)
        {
            ControlBuscadorProductos buscadorProductos = new ControlBuscadorProductos(true, patron);
            this.TraerProductoPorNombreDevolucion(buscadorProductos);
        }

        /// <summary>
        /// Obtener el producto segun el nombre buscandolo en la base
        /// </summary>
        private void TraerProductoPorNombreDevolucion(ControlBuscadorProductos buscadorProductos)
        {
            Popup popup = Util.CrearPopup("Seleccione un producto", Util.PopupMaxWidth, Util.PopupMaxHeight, buscadorProductos, false);
            buscadorProductos.AddProductoChosen(TraerProductoPorNombreDevolucion_Aceptar);
            this.UpdateLayout();
            buscadorProductos.BuscarTextBox.Focus();
            popup.ShowDialog();
        }

        private void TraerProductoPorNombreDevolucion_Aceptar(object sender, GenericEventArgs<Producto> e)
        {
            SetProductoDevolucion(e.Valor);
        }

        /// <summary>
        /// A return product is added the moment it is chosen. An empty quantity, or the "Articulo
        /// Varios" product, sets the quantity to 1. For example, a typed quantity of 3 is kept for
        /// a normal product but becomes 1 for "Articulo Varios".
        /// </summary>
        public void SetProductoDevolucion(Producto p)
        {
            _productoSeleccionadoDevolucion = p;
            if (txtCantidadDevolucion.Text.Length == 0 || _productoSeleccionadoDevolucion.descripcion == "Articulo Varios")
            {
                txtCantidadDevolucion.Text = "1";
            }
            txtCodigoDevolucion.Text = p.codigo;

            this.AgregarProductoListadoDevolucion();
        }

        #endregion

        #region FACTURACION
        /// <summary>
        /// Verificar si los campos necesarios poseen algun valor.
        /// </summary>
        /// <returns></returns>
        private String VerificarCapturaDevolucion()
        {
            String sMensajeError = string.Empty;
            if (!new OrquestadorCaja().EstaCajaAbierta())
            {
                return "No se puede facturar por que la caja está cerrada.";
            }
            if (txtCodigoDevolucion.Text.Trim().Length == 0)
                sMensajeError += Util.Item("No existe artículo para agregar. \n");
            decimal cantidad;
            if (!decimal.TryParse(txtCantidadDevolucion.Text, out cantidad))
                sMensajeError += Util.Item("La cantidad no es un número. \n");

            return sMensajeError;
        }

        /// <summary>
        /// Realiza la acción de generar la factura o devolucion, limpia todo de la anterior
        /// y vuelve a inicializar la de cola.
        /// </summary>
        /// <returns></returns>
        private Boolean AgregarFacturaDevolucion(Boolean imprimir)
        {
            try
            {
                // Enum.GetName turns the credit note's type id back into its enum name, for
                // example "NCA". That name is the key used for both number lookups below.
                String nroFactura = Enum.GetName(typeof(TipoFacturaEnum), _facturaDevolucion.idTipoFactura);

                // Only for a fiscal printer of the brand that ImpresoraCondicion checks. The last
                // fiscal number is stored as the original comprobante before the save.
                if (ImpresoraCondicion())
                {
                    _facturaDevolucion.ComprobanteOriginalImpresoraFiscal = _orquestadorFacturacion.ObtenerUltimoNroFacturaImpresoraFiscal(nroFactura);
                }

                // The number fetched here is provisional: once the save returns, it is replaced by
                // resultado.Sid.
                _facturaDevolucion.numero = _orquestadorFacturacion.ObtenerNroFactura(nroFactura);

                ResultadoOperacion resultado = null;
                resultado = AgregarFacturaDevolucionDatabase(resultado, imprimir);

                _facturaDevolucion.numero = resultado.Sid;
                // A failed evaluation returns false before any printing, and Devolver then resets
                // only the credit-note side.
                if (!Util.EvaluarResultadoOperacionSinOk(resultado, "Factura Nota de Credito"))
                {
                    return false;
                }
                // The credit note is printed before the success notice, whereas the exchange
                // invoice shows its notice first.
                this.Imprimir(imprimir, false);

                _idUltimaFacturaDevolucion = resultado.Id;
                Notify.ShowInfo("Nota de Credito", resultado.Mensaje);
                return true;
            }
            catch (Exception ex)
            {
                ex.HandleException();
                return false;
            }
        }

        /// <summary>
        /// Uses the TipoFactura codigo as the numbering key, not an enum name. The result is
        /// returned even on failure so that Devolver can test HuboError. If the database step
        /// throws, the assignment below never completes and null is returned.
        /// </summary>
        private ResultadoOperacion AgregarFacturaCambio(Boolean imprimir)
        {
            ResultadoOperacion resultado = null;
            try
            {
                String nroFactura = _facturaCambio.TipoFactura.codigo;
                _facturaCambio.numero = _orquestadorFacturacion.ObtenerNroFactura(nroFactura);

                resultado = AgregarFacturaCambioDatabase(resultado, imprimir);

                _facturaCambio.numero = resultado.Sid;
                if (!Util.EvaluarResultadoOperacionSinOk(resultado, "Factura Nota de Credito"))
                {
                    return resultado;
                }
                _idUltimaFacturaDevolucion = resultado.Id;
                Notify.ShowInfo("Factura de Cambio", resultado.Mensaje);
                this.Imprimir(imprimir, true);
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
            return resultado;
        }

        /// <summary>
        /// True only when the fiscal printer flag parses as true and the configured brand, in
        /// lowercase, equals the literal below. Boolean.Parse throws on any other flag text.
        /// </summary>
        private Boolean ImpresoraCondicion()
        {
            return Boolean.Parse(Configuraciones.ImpresoraFiscal) && Configuraciones.ImpresoraFiscalMarca.ToLower() == "hasar";
        }

        /// <summary>
        /// Opcion de imprimir la devolucion o no
        /// </summary>
        private void Imprimir(Boolean vistaPrevia, Boolean esDeCambio)
        {
            FacturaVO facturaVO = esDeCambio ? _facturaCambio : _facturaDevolucion;

            if (vistaPrevia)
            {
                if (EsEmpresaFiscal)
                {
                    // Thread defaults to a foreground thread, so fiscal printing continues even if
                    // the screen is closed. Its exceptions are only logged inside ImprimirFiscal.
                    Thread t = new Thread(ImprimirFiscal);
                    t.Start(facturaVO);
                }
                else
                {
                    this.Imprimir(false, facturaVO);
                }
            }
            else
            {
                // ImprimirDevolucionF5 is read only when ImprimirConF5 is false, and Boolean.Parse
                // throws if it holds text other than true or false.
                if (Configuraciones.ImprimirConF5 || (!string.IsNullOrEmpty(Configuraciones.ImprimirDevolucionF5) && Boolean.Parse(Configuraciones.ImprimirDevolucionF5)))
                {
                    if (Util.ShowQuestion("Imprimir", "¿Está seguro que desea imprimir la devolucion?"))
                    {
                        facturaVO.ImpresionF5 = true;
                        this.Imprimir(false, facturaVO);
                    }
                }
            }
        }

        /// <summary>
        /// Sets origen from the print flag and the fiscal setting: "3" for fiscal, "1" for printed
        /// non-fiscal and "9" for not printed. Only the printed non-fiscal path with
        /// FacturaElectronica set to "true" asks for a CAE, and a failed CAE returns before
        /// anything is saved.
        /// </summary>
        private ResultadoOperacion AgregarFacturaDevolucionDatabase(ResultadoOperacion resultado, bool imprimir)
        {
            _facturaCambio.DebeImprimir = imprimir;
            if (imprimir)
            {
                if (EsEmpresaFiscal)
                {
                    _facturaDevolucion.origen = "3";
                }
                else
                {
                    _facturaDevolucion.origen = "1";
                    if (!string.IsNullOrEmpty(Configuraciones.FacturaElectronica) && Configuraciones.FacturaElectronica.ToLower() == "true")
                    {
                        // Directs GetCae at the credit note. The exchange save later sets this
                        // flag to false before its own request.
                        _caeParaDevolucion = true;
                        ResultadoOperacion resultadoFacturaElectronica = GetCae();
                        if (!Util.EvaluarResultadoOperacionSinOk(resultadoFacturaElectronica, "Factura electrónica"))
                        {
                            return resultadoFacturaElectronica;
                        }
                    }
                }
            }
            else
            {
                _facturaDevolucion.origen = "9";
            }
            
            // Computed from the credit note's own lines right before saving. See
            // VerificarFacturaSaldarTieneCreditosAFavor for the rule.
            _facturaDevolucion.EsNCAFavor = VerificarFacturaSaldarTieneCreditosAFavor();
            _facturaDevolucion.TextoAdicional = "No Válido como factura";
            resultado = _orquestadorFacturacion.AgregarFactura(_facturaDevolucion, _facturaDevolucion.TipoFactura, _nroSucursal);

            // The electronic record is stored only after the save, and only when a CAE was actually
            // received. When GetCae skips the request, CAE stays empty and nothing is stored.
            if (imprimir && !string.IsNullOrEmpty(Configuraciones.FacturaElectronica) && Configuraciones.FacturaElectronica.ToLower() == "true" && !string.IsNullOrEmpty(_facturaDevolucion.CAE))
            {
                AltaFacturaElectronica.GuardarCAE(_facturaDevolucion);
            }
            return resultado;
        }

        /// <summary>
        /// Follows the same origen and CAE rules as the credit note. After a successful save it
        /// stores the CAE, creates a receipt for the invoice id and registers the payments against
        /// that receipt, which is why the receipt must exist first.
        /// </summary>
        private ResultadoOperacion AgregarFacturaCambioDatabase(ResultadoOperacion resultado, bool imprimir)
        {
            _facturaCambio.DebeImprimir = imprimir;
            Recibo recibo;
            if (imprimir)
            {
                if (EsEmpresaFiscal)
                {
                    _facturaCambio.origen = "3";
                }
                else
                {
                    _facturaCambio.origen = "1";
                    if (!string.IsNullOrEmpty(Configuraciones.FacturaElectronica) && Configuraciones.FacturaElectronica.ToLower() == "true")
                    {
                        _caeParaDevolucion = false;
                        ResultadoOperacion resultadoFacturaElectronica = GetCae();
                        if (!Util.EvaluarResultadoOperacionSinOk(resultadoFacturaElectronica, "Factura electrónica"))
                        {
                            return resultadoFacturaElectronica;
                        }
                    }
                }
            }
            else
            {
                _facturaCambio.origen = "9";
            }

            _facturaCambio.TextoAdicional = "No Válido como factura";
            resultado = _orquestadorFacturacion.AgregarFactura(_facturaCambio, _facturaCambio.TipoFactura, _nroSucursal);

            if (!Util.EvaluarResultadoOperacionSinOk(resultado, "Agregar factura"))
            {
                // Throwing here skips the CAE, receipt and payment steps. Control goes to the
                // catch in AgregarFacturaCambio, which hands null back to Devolver.
                throw resultado.Excepcion;
            }

            if (imprimir && !string.IsNullOrEmpty(Configuraciones.FacturaElectronica) && Configuraciones.FacturaElectronica.ToLower() == "true" && !string.IsNullOrEmpty(_facturaCambio.CAE))
            {
                AltaFacturaElectronica.GuardarCAE(_facturaCambio);
            }

            recibo = AgregarPago(resultado, imprimir, _facturaCambio.TipoFactura);
            RegistrarPagosDesdeFactura(resultado, recibo);

            return resultado;
        }

        /// <summary>
        /// When regionalization says there is no electronic invoicing, it returns a success result
        /// without touching the document. An invalid token is only logged and the request still
        /// goes ahead. A missing CUIT or point of sale warns and returns a result carrying an
        /// ApplicationException.
        /// </summary>
        private ResultadoOperacion GetCae()
        {
            FacturaVO targetFactura = _caeParaDevolucion ? _facturaDevolucion : _facturaCambio;
            if (OrquestadorRegionalizacion.FacturaElectronica())
            {
                if (!PedidoToken.ValidarToken())
                {
                    BaseUtil.LogText("No hay conexión con AFIP. Se omitirán algunas funcionalidades de la factura electrónica.", true);
                }
                if (string.IsNullOrEmpty(Configuraciones.cuit) || string.IsNullOrEmpty(Configuraciones.PuntoDeVenta))
                {
                    Util.ShowWarning("Factura electrónica",
                        "No se encontró el CUIT o Punto de Venta, para continuar con la factura digital es necesario completar estos datos en los parámetros de configuración.");
                    return new ResultadoOperacion(true, "No se encontró el CUIT o Punto de Venta, para continuar con la factura digital es necesario completar estos datos en los parámetros de configuración.", new ApplicationException("No se encontró el CUIT o Punto de Venta, para continuar con la factura digital es necesario completar estos datos en los parámetros de configuración."));
                }

                try
                {
                    AltaFacturaElectronica connector = new AltaFacturaElectronica();
                    string codigoQR, codigoQRBase64;
                    // Dashes are stripped from the CUIT before long.Parse, and the point of sale
                    // must be numeric. A parse failure is caught below and reported as a CAE
                    // error.
                    FECAEDetResponse resultado = connector.SolicitarCAE(PedidoToken.FEToken(), PedidoToken.FESign(), long.Parse(Configuraciones.cuit.Replace("-", string.Empty)), int.Parse(Configuraciones.PuntoDeVenta),
                                                                      targetFactura, out codigoQR, out codigoQRBase64, 1, null, null, null);
                    // A null response leaves CAE empty yet still reaches the success result, so
                    // the save continues and no CAE is stored afterwards.
                    if (resultado != null)
                    {
                        targetFactura.CAE = resultado.CAE;
                        targetFactura.CAEVto = resultado.CAEFchVto;
                        targetFactura.QR = codigoQR;
                        targetFactura.QRBase64SVG = codigoQRBase64;
                    }
                }
                catch (Exception ex)
                {
                    return new ResultadoOperacion(true, "Error generando el CAE: " + ex.Message, ex);
                }
            }
            return new ResultadoOperacion("CAE obtenido correctamente");
        }

        /// <summary>
        /// Overwrites the targeted document's number with the comprobante number derived from the
        /// point of sale and the number carried in the event.
        /// </summary>
        private void targetProduccion_SolicitudCAEOk(object sender, GenericEventArgs<int> e)
        {
            FacturaVO targetFactura = _caeParaDevolucion ? _facturaDevolucion : _facturaCambio;
            targetFactura.numero = OrquestadorFacturacion.ObtenerNroComprobanteSegunAFIP(int.Parse(Configuraciones.PuntoDeVenta), e.Valor);
        }

        /// <summary>
        /// Builds the remito from the exchange invoice and its saved id, passing the
        /// RemitoDescuentaStock setting. Devolver calls it on every successful exchange, whether or
        /// not a ticket is printed.
        /// </summary>
        private ResultadoOperacionGenerica<Remito> AgregarRemito_New(ResultadoOperacion resultado, bool imprimir, TipoFactura tf)
        {
            ResultadoOperacionGenerica<Remito> resultadoRemito = new OrquestadorRemitos().GenerarRemitoDesdeFactura(_facturaCambio, resultado.Id, Configuraciones.RemitoDescuentaStock);

            return resultadoRemito;
        }

        /// <summary>
        /// Generates the receipt for the exchange invoice's saved id and returns only its Valores,
        /// which RegistrarPagosDesdeFactura then receives.
        /// </summary>
        private Recibo AgregarPago(ResultadoOperacion resultado, bool imprimir, TipoFactura tipoFactura)
        {
            return new OrquestadorRecibos().GenerarReciboDesdeFactura(_facturaCambio, resultado.Id).Valores;
        }

        private void RegistrarPagosDesdeFactura(ResultadoOperacion resultado, Recibo recibo)
        {
            new OrquestadorPagos().RegistrarPagosDesdeFactura(_facturaCambio, resultado.Id, recibo, true);
        }

        /// <summary>
        /// Validacion para realizar el alta.
        /// </summary>
        /// <returns></returns>
        private Boolean ValidarParaAltaCambioDevolucion()
        {
            if (_facturaCambio.Detalles == null || _facturaCambio.Detalles.Count == 0 || _facturaDevolucion.Detalles == null || _facturaDevolucion.Detalles.Count == 0)
            {
                Util.ShowWarning("Alta devolución", "Ningún producto a facturar.");
                return false;
            }
            bool cajaAbierta = new OrquestadorCaja().EstaCajaAbierta();
            if (!cajaAbierta)
            {
                Util.ShowInfo("Caja cerrada", "No se puede facturar ya que esta cerrada la caja.");
                return false;
            }

            if (_facturaCambio.Pagos.Any() && _facturaCambio.TotalPagos < Math.Round(_facturaCambio.total, 2))
            {
                Util.ShowWarning(Traductor.Traducir("Ventas.AltaFacturacion_Fallida"), Traductor.Traducir("Ventas.AltaFacturacion_ImporteFacturacionDistintoAImporteCobros"));
                return false;
            }

            if (!_facturaCambio.Pagos.Any())
            {
                // Exchange 150 and return 100 give a flagged payment of 100 plus a second payment
                // of 50. Exchange 80 and return 100 give one flagged payment of 80. The payment
                // type is current account only if the client chose it, otherwise cash.
                if (_facturaCambio.total > _facturaDevolucion.total)
                {
                    _facturaCambio.Pagos.Add(
                    new PagoVO()
                    {
                        IdTipoPago = (_facturaCambio.TipoPagoClienteSeleccionado == TipoPagoEnum.CtaCte.GetHashCode()) ? TipoPagoEnum.CtaCte.GetHashCode() : TipoPagoEnum.Efectivo.GetHashCode(),
                        Importe = _facturaDevolucion.total,
                        EsDTOPorNC = true
                    }
                 );
                    _facturaCambio.Pagos.Add(
                        new PagoVO()
                        {
                            IdTipoPago = (_facturaCambio.TipoPagoClienteSeleccionado == TipoPagoEnum.CtaCte.GetHashCode()) ? TipoPagoEnum.CtaCte.GetHashCode() : TipoPagoEnum.Efectivo.GetHashCode(),
                            Importe = BaseUtil.Round2((_facturaCambio.total - _facturaDevolucion.total))
                        }
                     );
                }
                else
                {
                    _facturaCambio.Pagos.Add(
                           new PagoVO()
                           {
                               IdTipoPago = (_facturaCambio.TipoPagoClienteSeleccionado == TipoPagoEnum.CtaCte.GetHashCode()) ? TipoPagoEnum.CtaCte.GetHashCode() : TipoPagoEnum.Efectivo.GetHashCode(),
                               Importe = _facturaCambio.total,
                               EsDTOPorNC = true
                           }
                    );
                }
            }
            return true;
        }

        /// <summary>
        /// Verifica si devolucion tiene productos con cantidad negativa
        /// </summary>
        /// <returns></returns>
        private Boolean EsDevolucionValida()
        {
            // True when at least one credit-note line has a negative quantity. Zero-quantity lines
            // count for neither case.
            return _facturaDevolucion.Detalles.Where(x => x.cantidad < 0).Count() > 0 ? true : false;
        }

        /// <summary>
        /// Verifica si la devolución genera un crédito a favor del cliente
        /// </summary>
        /// <returns></returns>
        private Boolean VerificarFacturaSaldarTieneCreditosAFavor()
        {
            // Sums line totals separately for positive and negative quantities. Lines of +2
            // totalling 200 and -1 totalling -50 give 200 > 50, so the result is true. With no
            // negative line the result is false whatever the totals are.
            decimal devolucion = _facturaDevolucion.Detalles.Where(x => x.cantidad > 0).Sum(x => x.total);
            decimal cambio = _facturaDevolucion.Detalles.Where(x => x.cantidad < 0).Sum(x => x.total);

            return EsDevolucionValida() && Math.Abs(devolucion) > Math.Abs(cambio);
        }

        /// <summary>
        /// Imprime la factura recibida en la impresora fiscal
        /// </summary>
        /// <param name="obj"></param>
        private void ImprimirFiscal(object obj)
        {
            // Runs on the thread started by Imprimir. It uses its own OrquestadorFacturacion
            // instead of the control's, and it can only log errors because nothing is shown from
            // this thread.
            try
            {
                FacturaVO factura = (FacturaVO)obj;

                OrquestadorFacturacion orquestador = new OrquestadorFacturacion();
                orquestador.ImprimirFiscal(factura);
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Fixed key returned through IPopupVideo.
        /// </summary>
        public string NombreVideo
        {
            get { return "FACTURACION_DEVOLUCIONES"; }
        }

        /// <summary>
        /// Método para imprimir la devolución o cambio de producto
        /// </summary>
        /// <param name="vistaPrevia"></param>
        private void Imprimir(Boolean vistaPrevia, FacturaVO factura)
        {
            // The first parameter is not read. Both documents get their comprobante descriptions
            // every time, then only the given document is sent to the report helper on a new
            // thread.
            Thread threadTelerik = new Thread(new ParameterizedThreadStart(ImpresionHelper.ImprimirReporteTelerik));

            _facturaCambio.DescripcionTipoComprobante = "ORIGINAL";
            _facturaDevolucion.DescripcionTipoComprobante = "No Válido como factura";

            threadTelerik.Start(factura);
        }


        /// <summary>
        /// Reiniciar la factura cambio.
        /// </summary>
        private void ReiniciarFacturaCambio()
        {
            // Clears the exchange grid, quantity, CUIT box and client, then builds a fresh
            // invoice. The bare FacturaVO created here is immediately replaced by
            // InicializarFacturaCambio.
            this.dgListadoProductosCambio.ItemsSource = null;
            txtCantidadCambio.Clear();
            txtCodigoCambio.Focus();
            _facturaCambio = new FacturaVO();
            txtCuit.Clear();
            _cliente = null;
            InicializarFacturaCambio();
            _totalCam = 0;
        }

        /// <summary>
        /// Reiniciar la factura de devolución.
        /// </summary>
        private void ReiniciarFacturaDevolucion()
        {
            // The new credit note has no client. Devolver's first failure path attaches the client
            // again after calling this.
            dgListadoProductosDevolucion.ItemsSource = null;
            txtCantidadDevolucion.Clear();
            txtCodigoDevolucion.Focus();
            _facturaDevolucion = new FacturaVO();
            InicializarFacturaDevolucion();
            _totalDev = 0;
        }

        /// <summary>
        /// Limpiar los campos de captura.
        /// </summary>
        private void ReiniciarCantidadesPrecios()
        {
            // Only the exchange-side selected product is set back to null here. The return-side
            // product stays until the next choice.
            txtCantidadDevolucion.Clear();
            txtCantidadCambio.Clear();

            txtCodigoDevolucion.Clear();
            txtCodigoCambio.Clear();
            _productoSeleccionadoCambio = null;
        }

        /// <summary>
        /// Runs when a client is loaded. If the exchange invoice has lines, it shows the notice and
        /// replaces the exchange lines, discounts, payments and surcharge lines with empty lists.
        /// The credit note is not touched.
        /// </summary>
        private void OpcionLimpiarListadoDeProductosDevolucionCambio()
        {
            if (_facturaCambio != null && _facturaCambio.Detalles != null && _facturaCambio.Detalles.Any())
            {
                Util.ShowInfo("Alta devolución", "Se limpiará el listado de productos de la devolución");
                _facturaCambio.Detalles = new List<FacturaDetalleVO>();
                _facturaCambio.Descuentos = new List<DescuentoVO>();
                _facturaCambio.Pagos = new List<PagoVO>();
                _facturaCambio.RecargosFacturaDetalle = new List<FacturaDetalleVO>();
                RefrescarDataGridProductosCambio();
            }
        }

        /// <summary>
        /// Unbinds the exchange grid. txtTotalCambio keeps its previous text until the next
        /// recalculation.
        /// </summary>
        private void RefrescarDataGridProductosCambio()
        {
            dgListadoProductosCambio.ItemsSource = null;
            dgListadoProductosCambio.Items.Refresh();
        }

        /// <summary>
        /// Ver manejo de descuentos / bonificaciones por devolucion
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btDescuentoYBonificacionDevoluciones_Click(object sender, RoutedEventArgs e)
        {
            VerDescuentoYBonificacionDevoluciones();
        }

        /// <summary>
        /// Ver manejo de descuentos / bonificaciones por devolucion
        /// </summary>
        private void VerDescuentoYBonificacionDevoluciones()
        {
            try
            {
                List<FacturaDetalleVO> facturaDetalleVO = this.dgListadoProductosDevolucion.ItemsSource as List<FacturaDetalleVO>;
                if (facturaDetalleVO == null || facturaDetalleVO.Count == 0)
                {
                    Util.ShowWarning("Descuentos", "No hay productos cargados");
                    return;
                }
                this.VerDescuentoYBonificacionDevoluciones(null);
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
        }

        /// <summary>
        /// A line with a non-empty UniqueDescuento is itself a discount and cannot be edited. The
        /// popup works on _facturaDevolucion directly, and the totals are recalculated after it
        /// closes whether or not anything changed.
        /// </summary>
        private void VerDescuentoYBonificacionDevoluciones(FacturaDetalleVO facturaDetalleVO)
        {
            if (facturaDetalleVO != null && facturaDetalleVO.UniqueDescuento != Guid.Empty)
            {
                Util.ShowWarning("Descuentos", "No puede modificarse un descuento");
                return;
            }
            Popup popup = Util.CrearPopup("Descuentos", 740, 490, new ControlDescuentos(_facturaDevolucion, facturaDetalleVO));
            popup.ShowDialog();
            this.RecalcularTotalDevolucion();
            this.UpdateLayout();
            txtCodigoDevolucion.Focus();
        }

        /// <summary>
        /// Modificar un producto listado 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btModificarProductoDevoluciones_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.dgListadoProductosDevolucion.SelectedItem != null)
                {
                    FacturaDetalleVO facturaDetalleVO = this.dgListadoProductosDevolucion.SelectedItem as FacturaDetalleVO;
                    if (facturaDetalleVO.nombreProducto == "Crédito a favor")
                    {
                        Util.ShowWarning("Modificar Producto", "No se puede editar este producto");
                        return;
                    }

                    VerDescuentoYBonificacionDevoluciones(facturaDetalleVO);
                }
                else
                {
                    Util.ShowWarning("Modificar producto", "Seleccione un producto para modificar");
                }
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
        }

        private void btDescuentoYBonificacion_Click(object sender, RoutedEventArgs e)
        {
            VerDescuentoYBonificacionCambio();
        }

        /// <summary>
        /// Exchange-side version of VerDescuentoYBonificacionDevoluciones: it requires a bound,
        /// non-empty exchange grid and opens the popup for the whole invoice.
        /// </summary>
        private void VerDescuentoYBonificacionCambio()
        {
            try
            {
                List<FacturaDetalleVO> facturaDetalleVO = this.dgListadoProductosCambio.ItemsSource as List<FacturaDetalleVO>;
                if (facturaDetalleVO == null || facturaDetalleVO.Count == 0)
                {
                    Util.ShowWarning("Descuentos", "No hay productos cargados");
                    return;
                }
                this.VerDescuentoYBonificacionCambio(null);
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
        }

        /// <summary>
        /// Same discount-line rule as the return side. The popup edits _facturaCambio in place and
        /// the exchange totals are recalculated when it closes.
        /// </summary>
        private void VerDescuentoYBonificacionCambio(FacturaDetalleVO facturaDetalleVO)
        {
            if (facturaDetalleVO != null && facturaDetalleVO.UniqueDescuento != Guid.Empty)
            {
                Util.ShowWarning("Descuentos", "No puede modificarse un descuento");
                return;
            }
            Popup popup = Util.CrearPopup("Descuentos", 740, 490, new ControlDescuentos(_facturaCambio, facturaDetalleVO));
            popup.ShowDialog();
            this.RecalcularTotalCambio();
            this.UpdateLayout();
            txtCodigoCambio.Focus();
        }

        /// <summary>
        /// Sends the selected exchange line to the discount popup, except the "Crédito a favor"
        /// line.
        /// </summary>
        private void OpcionModificarProductoListado(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.dgListadoProductosCambio.SelectedItem != null)
                {
                    FacturaDetalleVO facturaDetalleVO = this.dgListadoProductosCambio.SelectedItem as FacturaDetalleVO;
                    if (facturaDetalleVO.nombreProducto == "Crédito a favor")
                    {
                        Util.ShowWarning("Modificar Producto", "No se puede editar este producto");
                        return;
                    }

                    VerDescuentoYBonificacionCambio(facturaDetalleVO);
                }
                else
                {
                    Util.ShowWarning("Modificar producto", "Seleccione un producto para modificar");
                }
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
        }

        private void btnFacturarRealizar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.FacturarRealizar();
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
        }

        /// <summary>
        /// Requires a bound, non-empty exchange grid. Current-account payment is allowed only with
        /// a client. When the return is worth less, for example 100 against 150, the payment popup
        /// also receives the return total of 100.
        /// </summary>
        private void FacturarRealizar()
        {

            List<FacturaDetalleVO> facturaDetalleVO = this.dgListadoProductosCambio.ItemsSource as List<FacturaDetalleVO>;
            if (facturaDetalleVO == null || facturaDetalleVO.Count == 0)
            {
                Util.ShowWarning("Atención", "No hay ningún producto agregado para facturar");
                return;
            }

            _facturaCambio.PuedePagarCuentaCorriente = _cliente != null;

            Popup popup;
            if (_facturaDevolucion.total < _facturaCambio.total)
            {
                popup = Util.CrearPopup("Detalle de pago", 800, 640, new ControlDetallesPagoDevolucion(_facturaCambio, _facturaDevolucion.total));
                popup.ShowDialog();
            }
            else
            {
                popup = Util.CrearPopup("Detalle de pago", 800, 640, new ControlDetallesPagoDevolucion(_facturaCambio));
                popup.ShowDialog();
            }

            // Recalculating after the popup shows any change the popup made to the exchange
            // invoice.
            RecalcularTotalCambio();
            this.UpdateLayout();
        }

        private void btnTraerProductoPorCodigoCambio_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.TraerProductoPorCodigoCambio();
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
        }

        private void btnTraerProductoPorCodigoDevolucion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.TraerProductoPorCodigoDevolucion();
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
        }

        private void btnClonarDevoluciones_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only shows the message from Mensajes. Nothing is cloned or saved.
                Util.ShowInfo("Clonar devolucion", Mensajes.ClonarDevolucion());
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
        }

        private void btnImprimirDevoluciones_Click(object sender, RoutedEventArgs e)
        {
            // Saves and prints the exchange invoice by itself, without Devolver's validation, the
            // credit note or the reset.
            this.AgregarFacturaCambio(true);
        }
        #endregion

        #region CAPTURA DE EVENTOS
        /// <summary>
        /// Ignores an empty grid and anything other than a double click, and refuses discount rows
        /// and the "Crédito a favor" line. The clicked column's header, in lowercase, picks the
        /// prompt: a price prompt for the "precio" column when CambioPrecioFacturacion is on, or
        /// for any cell of "Articulo Varios", and a quantity prompt otherwise.
        /// </summary>
        private void dgListadoProductosCambio_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (this.dgListadoProductosCambio.Items.Count == 0 || !Util.DobleClick(e))
                    return;

                FacturaDetalleVO facturaDetalleVO = this.dgListadoProductosCambio.SelectedItem as FacturaDetalleVO;
                if (facturaDetalleVO.EsDescuento)
                {
                    Util.ShowWarning("Modificar cantidad", "No se puede modificar un item de Descuento o Recargo");
                    return;
                }
                if (facturaDetalleVO.nombreProducto == "Crédito a favor")
                {
                    Util.ShowWarning("Modificar Producto", "No se puede editar este producto");
                    return;
                }
                String name = ((sender as Microsoft.Windows.Controls.DataGrid).CurrentCell.Column.Header).ToString().ToLower();
                if ((Configuraciones.CambioPrecioFacturacion && name == "precio") || facturaDetalleVO.Producto.descripcion == "Articulo Varios")
                {
                    InputWindow inputWindow = new InputWindow("Precio", "Ingrese el precio del producto", null, false);
                    if (inputWindow.ShowDialog().Value)
                    {
                        // A price of 0 or less is rejected. For "Articulo Varios" the quantity is
                        // forced to 1 before the price is set with the product's IVA, then the
                        // line and the whole invoice are recalculated.
                        decimal precio = Util.Parse(inputWindow.GetInputField());
                        if (precio <= 0)
                        {
                            Util.ShowWarning("Modificar precio", "El precio a ingresar debe ser mayor a cero");
                            return;
                        }
                        if (facturaDetalleVO.Producto.descripcion == "Articulo Varios")
                        {
                            facturaDetalleVO.cantidad = 1;
                        }
                        facturaDetalleVO.SetPrecio(precio, facturaDetalleVO.Producto.iva);
                        _orquestadorFacturacion.ActualizarTotal(facturaDetalleVO);
                        RecalcularTotalCambio();
                        this.UpdateLayout();
                        this.txtCodigoCambio.Focus();
                    }
                    return;
                }

                // A cancelled prompt changes nothing. A quantity of 0 or less is rejected,
                // otherwise the line total and then the invoice are recalculated.
                InputWindow inputWindowCantidad = new InputWindow("Cantidad", "Ingrese la cantidad del producto", null, false);
                if (inputWindowCantidad.ShowDialog().Value)
                {
                    decimal cantidad = Util.Parse(inputWindowCantidad.GetInputField());
                    if (cantidad <= 0)
                    {
                        Util.ShowWarning("Modificar cantidad", "La cantidad a ingresar debe ser mayor a cero");
                        return;
                    }
                    facturaDetalleVO.cantidad = cantidad;
                    _orquestadorFacturacion.ActualizarTotal(facturaDetalleVO);
                    RecalcularTotalCambio();
                    this.UpdateLayout();
                    this.txtCodigoCambio.Focus();
                }
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
        }

        private void mnEliminarProductoListadoCambio_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // One selected row asks for confirmation and removes it, and a No answer leaves
                // everything as it was. Several rows are copied into a separate list first,
                // because each removal rebinds the grid and changes SelectedItems. A "Crédito a
                // favor" row among them is warned about and skipped.
                if ((dgListadoProductosCambio.SelectedItems.Count) == 0)
                {
                    Util.ShowWarning("Eliminar producto", @"Debe seleccionar un producto antes de eliminar");
                    return;
                }
                else if ((dgListadoProductosCambio.SelectedItems.Count) == 1
                    && Util.ShowQuestion("Eliminar producto", "¿Está seguro que desea eliminar el producto seleccionado?"))
                {
                    EliminarProductoListadoCambio(dgListadoProductosCambio.SelectedItem as FacturaDetalleVO);
                }
                else if ((dgListadoProductosCambio.SelectedItems.Count) > 1
                && Util.ShowQuestion("Eliminar producto", "¿Está seguro que desea eliminar los productos seleccionados?"))
                {
                    List<FacturaDetalleVO> listaEliminar = new List<FacturaDetalleVO>();
                    foreach (var item in dgListadoProductosCambio.SelectedItems)
                    {
                        listaEliminar.Add(item as FacturaDetalleVO);
                    }

                    foreach (var detalle in listaEliminar)
                    {
                        EliminarProductoListadoCambio(detalle);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
        }

        private void mnEliminarProductoListadoDevolucion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same selection rules as the exchange removal. There is no "Crédito a favor"
                // check on the return side.
                if ((dgListadoProductosDevolucion.SelectedItems.Count) == 0)
                {
                    Util.ShowWarning("Eliminar producto", @"Debe seleccionar un producto antes de eliminar");
                    return;
                }
                else if ((dgListadoProductosDevolucion.SelectedItems.Count) == 1
                    && Util.ShowQuestion("Eliminar producto", "¿Está seguro que desea eliminar el producto seleccionado?"))
                {
                    EliminarProductoListadoDevolucion(dgListadoProductosDevolucion.SelectedItem as FacturaDetalleVO);
                }
                else if ((dgListadoProductosDevolucion.SelectedItems.Count) > 1
                && Util.ShowQuestion("Eliminar producto", "¿Está seguro que desea eliminar los productos seleccionados?"))
                {
                    List<FacturaDetalleVO> listaEliminar = new List<FacturaDetalleVO>();
                    foreach (var item in dgListadoProductosDevolucion.SelectedItems)
                    {
                        listaEliminar.Add(item as FacturaDetalleVO);
                    }

                    foreach (var detalle in listaEliminar)
                    {
                        EliminarProductoListadoDevolucion(detalle);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
        }

        #region CAPTURA DE EVENTOS DE TECLADO
        /// <summary>
        /// Evento que captura las teclas que se deseen capturar en la siguiente transaccion
        /// Las teclas que se deseen capturar directamente en la pantalla no es necesario ir por este lado
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtCodigoDevolucion_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter or F12 looks the code up. F7 is also checked as SystemKey, which is where WPF
            // reports it when it arrives as a system key, for example with Alt held.
            if (Util.Enter(e) || e.Key == Key.F12)
            {
                try
                {
                    this.TraerProductoPorCodigoDevolucion();
                }
                catch (Exception ex)
                {
                    ex.HandleException();
                }
            }
            else if (e.Key == Key.F7 || e.SystemKey == Key.F7)
            {
                this.VerDescuentoYBonificacionDevoluciones();
            }
        }

        private void txtCodigoDevolucion_KeyUp(object sender, KeyEventArgs e)
        {

        }

        private void txtCantidadDevolucion_KeyDown(object sender, KeyEventArgs e)
        {
            // On Tab, an empty or numeric quantity moves focus to the code box. An invalid
            // quantity keeps focus. Tab is always marked handled, so normal tab navigation never
            // runs from here.
            if (e.Key == Key.Tab)
            {
                decimal cantidad;
                if (txtCantidadDevolucion.Text.Trim().Length == 0 || decimal.TryParse(txtCantidadDevolucion.Text, out cantidad))
                {
                    this.UpdateLayout();
                    txtCodigoDevolucion.Focus();
                }
                e.Handled = true;
            }
        }

        private void txtCantidadDevolucion_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter or Tab with a numeric quantity returns focus to the code box. Otherwise F12
            // opens the product search using the code box text, and F7 opens discounts.
            if (Util.Enter(e, txtCantidadDevolucion) || e.Key == Key.Tab)
            {
                decimal cantidad;
                if (decimal.TryParse(txtCantidadDevolucion.Text, out cantidad))
                {
                    txtCodigoDevolucion.Focus();
                    return;
                }
            }

            if (e.Key == Key.F12)
            {
                TraerProductoPorNombreDevolucion(txtCodigoDevolucion.Text.Trim());
            }
            else if (e.Key == Key.F7 || e.SystemKey == Key.F7)
            {
                this.VerDescuentoYBonificacionDevoluciones();
            }
        }

        private void txtCodigoCambio_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter or F12 looks the code up. On this side F7 is handled in KeyUp instead.
            if (Util.Enter(e) || e.Key == Key.F12)
            {
                try
                {
                    this.TraerProductoPorCodigoCambio();
                }
                catch (Exception ex)
                {
                    ex.HandleException();
                }
            }
        }

        private void txtCodigoCambio_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F7 || e.SystemKey == Key.F7)
            {
                this.VerDescuentoYBonificacionCambio();
            }
        }

        private void txtCantidadCambio_KeyUp(object sender, KeyEventArgs e)
        {
            // Mirrors the return quantity KeyUp for the exchange side.
            if (Util.Enter(e, txtCantidadCambio) || e.Key == Key.Tab)
            {
                decimal cantidad;
                if (decimal.TryParse(txtCantidadCambio.Text, out cantidad))
                {
                    txtCodigoCambio.Focus();
                    return;
                }
            }

            if (e.Key == Key.F12)
            {
                TraerProductoPorNombreCambio(txtCodigoCambio.Text.Trim());
            }
            else if (e.Key == Key.F7 || e.SystemKey == Key.F7)
            {
                this.VerDescuentoYBonificacionCambio();
            }
        }

        private void txtCantidadCambio_KeyDown(object sender, KeyEventArgs e)
        {
            // Mirrors the return quantity Tab handling: focus moves only for an empty or numeric
            // value, and Tab is always consumed.
            if (e.Key == Key.Tab)
            {
                decimal cantidad;
                if (txtCantidadCambio.Text.Trim().Length == 0 || decimal.TryParse(txtCantidadCambio.Text, out cantidad))
                {
                    this.UpdateLayout();
                    txtCodigoCambio.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Modificar el precio del producto seleccionado en la devolución
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtIPrecioDevoluciones_PreviewTextChanged(object sender, GenericEventArgs<String> e)
        {
            try
            {
                // Parses the typed price with decimal.TryParse in the current culture and sets it
                // on the selected return line with an IVA argument of 0. After updating the line
                // total, it refreshes the exchange side's totals and grid.
                if (dgListadoProductosDevolucion.SelectedItem != null)
                {
                    FacturaDetalleVO fv = dgListadoProductosDevolucion.SelectedItem as FacturaDetalleVO;
                    decimal precio;
                    if (decimal.TryParse(e.Valor, out precio))
                    {
                        fv.SetPrecio(precio, 0);
                        _orquestadorFacturacion.ActualizarTotal(fv);
                        RecalcularTotalCambio();
                    }
                    else
                    {
                        Util.ShowWarning("Modificar precio", string.Format("No se puede ingresar el valor: {0}", e.Valor));
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
        }
        #endregion

        private void ControlDevoluciones_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void btnDevolver_Click(object sender, RoutedEventArgs e)
        {
            // Devolver with the print flag set, the same as F4.
            Devolver(true);
        }

        private void btCAmbio_Click(object sender, RoutedEventArgs e)
        {
            // Devolver without the print flag, the same as F5.
            Devolver(false);
        }

        private string GetTipoCobro(int tipoCobro)
        {
            // Maps payment-type ids 2 to 5 to their names. Any other id, including unknown ones,
            // is shown as "Efectivo".
            switch (tipoCobro)
            {
                case 2:
                    return "Débito";
                case 3:
                    return "Tarjeta de Crédito";
                case 4:
                    return "Cheque";
                case 5:
                    return "Nota de Crédito";
                default:
                    return "Efectivo";
            }
        }

        /// <summary>
        /// Builds the confirmation text. The header shows exchange minus return, which is negative
        /// when the return is larger, for example 80 - 100 gives -20. One line follows for each
        /// payment that is not flagged EsDTOPorNC and is above zero. For 150 against 100, only the
        /// 50 payment is listed. It reads _totalCam and _totalDev, so Devolver must set them first.
        /// </summary>
        private string GetInfoValoresDelCobro()
        {
            IList<PagoVO> listaPagos = _facturaCambio.Pagos;
            if (listaPagos.Any())
            {
                string mapPago = string.Join(Environment.NewLine,
                                             listaPagos.Where(x => !x.EsDTOPorNC && x.Importe > 0)
                                                .Select(PagoToString));
                return string.Format("Total I (General): {0}{1}{2}",
                                     BaseUtil.Round(_totalCam - _totalDev).ToString("C2"),
                                     Environment.NewLine, mapPago);
            }
            return string.Format("Total I (General): {0}", BaseUtil.Round(_totalCam - _totalDev).ToString("C2"));
        }

        /// <summary>
        /// Runs the whole return-and-exchange flow, in this order: validate, confirm totals, assign
        /// payment types, save the credit note, save the new invoice, offer the exchange ticket,
        /// settle the difference, then reset both sides. The credit note is saved before the
        /// exchange invoice, so when the exchange invoice fails the credit note stays saved and
        /// both sides are reset. imprimirDevolucion is true for F4 and Devolver, and
        /// false for F5 and Cambio.
        /// </summary>
        private void Devolver(bool imprimirDevolucion)
        {
            if (!ValidarParaAltaCambioDevolucion())
                return;
            // Rounding both totals to two decimals here keeps the comparisons, the messages and
            // the final balance on the same figures.
            _totalDev = Math.Round(_facturaDevolucion.total, 2);
            _totalCam = Math.Round(_facturaCambio.total, 2);

            string diferenciasText = "";
            // Return 100 against exchange 150 gives "Generar Recibo Cobro 50.00", and the reverse
            // gives a ticket in favour of the client. Equal totals leave the extra text empty.
            if (_totalDev < _totalCam)
            {
                diferenciasText = string.Format("Total II - Generar Recibo Cobro {0}",
                                                BaseUtil.Round(_totalCam - _totalDev).ToString("N2"));
            }
            else if (_totalDev > _totalCam)
            {
                diferenciasText = string.Format("Total II - Generar Ticket A Favor {0}",
                                                BaseUtil.Round(_totalDev - _totalCam).ToString("N2"));
            }

            if (!Util.ShowQuestion("Alta devolución", GetInfoValoresDelCobro() + Environment.NewLine + diferenciasText))
            {
                // When the user declines, only a lone cash payment is discarded. Any other payment
                // set, including the two-payment split built during validation, stays on the
                // invoice for the next attempt.
                if (_facturaCambio.Pagos.Count == 1 && _facturaCambio.Pagos.FirstOrDefault().IdTipoPago == TipoPagoEnum.Efectivo.GetHashCode())
                {
                    _facturaCambio.Pagos = new List<PagoVO>();
                }

                return;
            }

            // When the return exceeds the exchange, a client is required. The exchange payments
            // are then converted to current account and the credit note gets a current-account
            // balance. Otherwise the credit note receives a cash payment for its total, but only
            // if it has no payments yet.
            if (_facturaCambio != null && _facturaDevolucion != null && _totalDev > _totalCam)
            {
                if (_cliente == null)
                {
                    Util.ShowWarning("Alta devolución", "Para crear NC A Favor debe seleccionar un cliente.");
                    return;
                }
                SetearTiposDePago();
                ProcesarSaldos();
            }
            else
            {
                RegistrarNCAFavor();
            }

            // If the credit note fails, nothing has been saved yet. Only the credit-note side is
            // reset, its client is attached again, and the exchange invoice keeps its lines and
            // payments.
            if (!AgregarFacturaDevolucion(imprimirDevolucion))
            {
                Util.ShowInfo("Alta devolución", "No se pudo guardar la operación por un error inesperado, intentelo nuevamente");
                ReiniciarFacturaDevolucion();
                if (_cliente != null)
                {
                    _facturaDevolucion.Cliente = _cliente;
                    _facturaDevolucion.idCliente = _cliente.id;
                }
                return;
            }

            ResultadoOperacion resultado = AgregarFacturaCambio(imprimirDevolucion);

            if (resultado == null || resultado.HuboError)
            {
                Util.ShowInfo("Alta devolución", "No se pudo guardar la operación por un error inesperado, intentelo nuevamente");
                ReiniciarFacturaDevolucion();
                ReiniciarFacturaCambio();
                return;
            }

            // The ticket question appears only when manejarTicketCambio parses as true, the print
            // flag is set or f5TicketCambio is "true" in any case, and a remito was produced. The
            // dialog also offers a reprint button for that remito.
            bool ticketDeDevolucion = Configuraciones.f5TicketCambio.ToLower() == "true";
            //ticket de cambio
            ResultadoOperacionGenerica<Remito> resultadoRemito = AgregarRemito_New(resultado, imprimirDevolucion, _facturaCambio.TipoFactura);
            if (Boolean.Parse(Configuraciones.manejarTicketCambio) && (imprimirDevolucion || ticketDeDevolucion) && resultadoRemito.Valores != null && Util.ShowQuestion("Imprimir ticket de cambio", "¿Desea imprimir el ticket de cambio? Si ya hay uno creado se imprimirá el mismo.", new BotonTicketCambio(resultadoRemito.Valores, "Reimprimir")))
            {
                EjecutarImpresionTicketCambio(resultadoRemito);
            }

            // The balance is reported before the resets, because the resets set _totalDev and
            // _totalCam back to zero.
            GenerarPagoSegunDiferenciaEnComprobantes();
            ReiniciarFacturaDevolucion();
            ReiniciarFacturaCambio();
        }

        /// <summary>
        /// Uses the report-based ticket when F5TicketCambioFiscal is off and either no fiscal
        /// printer is configured or any comandera option is on. Otherwise the fiscal printer prints
        /// it. Errors are logged and warned about without stopping Devolver.
        /// </summary>
        private void EjecutarImpresionTicketCambio(ResultadoOperacionGenerica<Remito> resultadoRemito)
        {
            try
            {
                bool fiscal = Boolean.Parse(Configuraciones.ImpresoraFiscal);
                if (!Configuraciones.F5TicketCambioFiscal && (!fiscal || Configuraciones.UtilizarComandera || Configuraciones.F5Comandera || Configuraciones.F5ComanderaSoloTexto))
                {
                    ImpresionHelper.ImprimirTicketCambioTelerik(resultadoRemito.Valores);
                }
                else
                {
                    _orquestadorFacturacion.TicketCambio(resultadoRemito.Valores);
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
                Util.ShowWarning("Ticket de cambio", "No se pudo imprimir el ticket de cambio por un error inesperado");
            }
        }

        /// <summary>
        /// Turns every exchange payment into current account and clears its installments, card and
        /// voucher number.
        /// </summary>
        private void SetearTiposDePago()
        {
            foreach (var pago in _facturaCambio.Pagos)
            {
                pago.CantidadCuotas = null;
                pago.IdTarjeta = null;
                pago.NombreTarjeta = string.Empty;
                pago.NumeroComprobante = string.Empty;
                pago.IdTipoPago = TipoPagoEnum.CtaCte.GetHashCode();
            }
        }

        /// <summary>
        /// With no credit-note payments, adds one current-account payment for the full credit-note
        /// total, dated now. Existing payments are instead converted to current account with their
        /// card, installment, voucher and batch fields cleared.
        /// </summary>
        private void ProcesarSaldos()
        {
            if (_facturaDevolucion.Pagos.Count == 0)
            {
                _facturaDevolucion.Pagos.Add(
                    new PagoVO()
                    {
                        Fecha = DateTime.Now,
                        IdTipoPago = TipoPagoEnum.CtaCte.GetHashCode(),
                        Importe = _facturaDevolucion.total
                    }
                    );
            }
            else
            {
                foreach (var p in _facturaDevolucion.Pagos)
                {
                    p.CantidadCuotas = null;
                    p.IdTarjeta = null;
                    p.NombreTarjeta = string.Empty;
                    p.NumeroComprobante = string.Empty;
                    p.NumeroLote = string.Empty;
                    p.IdTipoPago = TipoPagoEnum.CtaCte.GetHashCode();
                }
            }
        }

        /// <summary>
        /// Adds a single cash payment equal to the credit-note total only when the credit note has
        /// no payments, and leaves existing payments as they are.
        /// </summary>
        private void RegistrarNCAFavor()
        {
            if (_facturaDevolucion.Pagos.Count == 0)
            {
                _facturaDevolucion.Pagos.Add(
                    new PagoVO()
                    {
                        Fecha = DateTime.Now,
                        IdTipoPago = TipoPagoEnum.Efectivo.GetHashCode(),
                        Importe = _facturaDevolucion.total
                    }
                    );
            }
        }

        private void GenerarPagoSegunDiferenciaEnComprobantes()
        {
            // Both values are already rounded to two decimals by Devolver, so every difference
            // below is exact to the cent.
            decimal totalDevolucion = _totalDev;
            decimal totalCambio = _totalCam;
            string infoCredit = string.Empty;

            if (totalDevolucion == totalCambio)
            {
                Util.ShowInfo("Alta devolución", "El crédito es igual al importe de la factura.");
                return;
            }
            else if (totalDevolucion < totalCambio)
            {
                string tempString = "El cliente deberá abonar: {0}";
                var diff = BaseUtil.Round(totalCambio - totalDevolucion);
                infoCredit = String.Format(tempString, diff.ToString("N2"));

                Util.ShowInfo("Alta devolución", infoCredit);
            }
            else if (totalDevolucion > totalCambio)
            {
                // Return 100 against exchange 80 gives a credit of 20. If a receipt is requested,
                // a receipt document is built with subtotal and total of 20, a number from
                // ObtenerNroRecibo and the exchange invoice's payment list, then generated with no
                // invoice id and printed. The credit message appears whether or not the receipt
                // was made.
                decimal diff = totalDevolucion - totalCambio;
                string tempString = "Existe un crédito a favor del cliente igual a: {0}, puede ser usado en futuras compras o bien puede ser devuelto en efectivo";
                infoCredit = String.Format(tempString, BaseUtil.Round(diff).ToString("N2"));
                if (Util.ShowQuestion("Crédito a favor", "¿Desea generar el comprobante de recibo por el crédito a favor del cliente?"))
                {
                    try
                    {
                        FacturaVO factura = new FacturaVO()
                        {
                            Cliente = _cliente,
                            fecha = DateTime.Now,
                            numero = new OrquestadorRecibos().ObtenerNroRecibo(string.Empty),
                            Detalles = new List<FacturaDetalleVO>(),
                            DescripcionTipoComprobante = "RECIBO",
                            TipoFactura = new TipoFactura() { codigo = "1" },
                            subtotal = diff,
                            total = diff,
                            TextoAdicional = "TEXTO NO VALIDO COMO FACTURA"
                        };

                        if (_facturaCambio != null)
                        {
                            // Assigns the exchange invoice's own payment list, not a new list, to
                            // the receipt.
                            factura.Pagos = _facturaCambio.Pagos;
                        }
                        new OrquestadorRecibos().GenerarReciboDesdeFactura(factura, null);

                        ImpresionHelper.ImprimirReciboPagoTelerik(factura);
                    }
                    catch (Exception ex)
                    {
                        BaseUtil.LogException(ex);
                        Util.ShowWarning("Crédito a favor", "No se pudo imprimir el comprobante de crédito por un error inesperado");
                    }
                }
                Util.ShowInfo("Alta devolución", infoCredit);
            }
        }

        /// <summary>
        /// Mirror of the exchange double click: the same row refusals, the price rule for the
        /// "precio" column or "Articulo Varios", and the quantity prompt otherwise, all applied to
        /// the credit note.
        /// </summary>
        private void dgListadoProductosDevoluciones_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (this.dgListadoProductosDevolucion.Items.Count == 0 || !Util.DobleClick(e))
                    return;

                FacturaDetalleVO facturaDetalleVO = this.dgListadoProductosDevolucion.SelectedItem as FacturaDetalleVO;
                if (facturaDetalleVO.EsDescuento)
                {
                    Util.ShowWarning("Modificar cantidad", "No se puede modificar un item de Descuento o Recargo");
                    return;
                }
                if (facturaDetalleVO.nombreProducto == "Crédito a favor")
                {
                    Util.ShowWarning("Modificar Producto", "No se puede editar este producto");
                    return;
                }
                String name = ((sender as Microsoft.Windows.Controls.DataGrid).CurrentCell.Column.Header).ToString().ToLower();
                if ((Configuraciones.CambioPrecioFacturacion && name == "precio") || facturaDetalleVO.Producto.descripcion == "Articulo Varios")
                {
                    InputWindow inputWindow = new InputWindow("Precio", "Ingrese el precio del producto", null, false);
                    if (inputWindow.ShowDialog().Value)
                    {
                        decimal precio = Util.Parse(inputWindow.GetInputField());
                        if (precio <= 0)
                        {
                            Util.ShowWarning("Modificar precio", "El precio a ingresar debe ser mayor a cero");
                            return;
                        }
                        if (facturaDetalleVO.Producto.descripcion == "Articulo Varios")
                        {
                            facturaDetalleVO.cantidad = 1;
                        }
                        facturaDetalleVO.SetPrecio(precio, facturaDetalleVO.Producto.iva);
                        _orquestadorFacturacion.ActualizarTotal(facturaDetalleVO);
                        RecalcularTotalDevolucion();
                        this.UpdateLayout();
                        this.txtCodigoDevolucion.Focus();
                    }

                    return;
                }

                InputWindow inputWindowCantidad = new InputWindow("Cantidad", "Ingrese la cantidad del producto", null, false);
                if (inputWindowCantidad.ShowDialog().Value)
                {
                    decimal cantidad = Util.Parse(inputWindowCantidad.GetInputField());
                    if (cantidad <= 0)
                    {
                        Util.ShowWarning("Modificar cantidad", "La cantidad a ingresar debe ser mayor a cero");
                        return;
                    }
                    facturaDetalleVO.cantidad = cantidad;
                    _orquestadorFacturacion.ActualizarTotal(facturaDetalleVO);
                    RecalcularTotalDevolucion();
                    this.UpdateLayout();
                    this.txtCodigoDevolucion.Focus();
                }
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
        }
        #endregion

        #region TECLAS
        private void ControlCambioPrincipal_OnKeyDown(object sender, KeyEventArgs e)
        {
            // F4 runs Devolver with the print flag and F5 without it. SystemKey is checked as well
            // so the keys also work when WPF reports them as system keys.
            if (e.Key == Key.F4 || e.SystemKey == Key.F4)
            {
                Devolver(true);
            }
            else if (e.Key == Key.F5 || e.SystemKey == Key.F5)
            {
                Devolver(false);
            }
        }
        #endregion

        #region CLIENTE

        private void btnElegirCliente_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MostrarVentanaCliente();
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
        }

        private void txtCuit_KeyUp(object sender, KeyEventArgs e)
        {

        }

        private void txtCuit_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter or F11 in the CUIT box opens the client search seeded with its text.
                if (Util.Enter(e) || e.Key == Key.F11)
                {
                    MostrarVentanaCliente();
                }
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
        }

        /// <summary>
        /// Each call creates a new search control seeded with the CUIT box text. The selection
        /// handler is attached and the first search runs before the modal popup opens.
        /// </summary>
        private void MostrarVentanaCliente()
        {
            ControlBuscadorClientes cbc = new ControlBuscadorClientes(txtCuit.Text);
            Popup popup = Util.CrearPopup("Buscador de clientes", 730, 450, cbc);
            cbc.clienteHallado += CargarCliente_Aceptar;
            this.UpdateLayout();
            cbc.textoBuscar.Focus();
            cbc.Buscar(true);
            popup.ShowDialog();
        }

        private void CargarCliente_Aceptar(object sender, GenericEventArgs<Cliente> e)
        {
            CargarCliente(e.Valor);
        }

        /// <summary>
        /// Clears the exchange lines first when there are any, then assigns the client to both
        /// documents and shows its razonSocial in the CUIT box.
        /// </summary>
        private void CargarCliente(Cliente c)
        {
            this.OpcionLimpiarListadoDeProductosDevolucionCambio();
            _cliente = c;
            txtCuit.Text = c.razonSocial;

            _facturaCambio.Cliente = c;
            _facturaCambio.idCliente = c.id;
            _facturaDevolucion.Cliente = c;
            _facturaDevolucion.idCliente = c.id;
        }

        #endregion

        /// <summary>
        /// Payment type 3 with an amount of 50 gives "Total I.a (Tarjeta de Crédito): " followed by
        /// 50 in the current culture's currency format.
        /// </summary>
        private string PagoToString(PagoVO pago)
        {
            return string.Format("Total I.a ({0}): {1}", GetTipoCobro(pago.IdTipoPago), pago.Importe.ToString("C2"));
        }

    }
}
