/*
 * A WPF user control that builds and saves one sales document at a time: an ordinary invoice, a
 * credit note, a debit note, a remito or a presupuesto, filled from scanned or searched products,
 * a chosen customer and vendor, discounts, payments and señas. Iniciar fixes the document kind
 * from the constructor argument, and almost every method then branches on EsFacturaComun,
 * EsNotaCredito, EsRemito, EsPresupuesto or EsNotaDebito. Every edit changes the single FacturaVO
 * held in factura, and ActualizarDgData recalculates it and redraws the grid and totals after each
 * change. Saving runs GuardarComprobante, then ValidarComprobante, then GuardarSegunTipo, which
 * persists through the orquestador objects, may request a CAE, prints on worker threads and
 * finally lets ReestablecerFacturacion swap in a fresh factura. Hosts attach to the private events
 * through the Add and Remove methods, receive the saved id through OperacionExitosa and are sent
 * DebeCerrar with true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Facturacion;
using ElleVex.Modelo;
using ElleVex.Modelo.Entities.ValueObjects;
using Wpf.Library;

namespace PuntoDeVenta {
    /// <summary>
    /// Interaction logic for ControlFacturacion.xaml
    /// </summary>
    public sealed partial class ControlFacturacion : UserControl, IPopupChild, IPopupChildClose {

        #region "Datos miembro"

        /// <summary>
        /// Raised at the end of a successful GuardarComprobante with the id returned by the save;
        /// hosts attach through Desde and detach through RemoveDesde.
        /// </summary>
        private event EventHandler<GenericEventArgs<int>> OperacionExitosa;
        /// <summary>
        /// Raised by btnAbrirCaja_Click and by ValidarComprobante when the drawer is closed and the
        /// user agrees to open it. ValidarComprobante checks the drawer again right after raising
        /// this event, so a save goes ahead only if a handler opened the drawer before returning.
        /// </summary>
        private event EventHandler AbrirFormularioCaja;
        /// <summary>
        /// Raised by btnFormasPago_Click, which then refreshes the drawer and payment buttons;
        /// hosts wire it through FormasPago and RemoveFormasPago.
        /// </summary>
        private event EventHandler FormasDePagoVisivility;
        private event EventHandler TarjetasVisivility;
        private event EventHandler DeboContarFacturas;

        /// <summary>
        /// Raised with true after OperacionExitosa, as the last step of a successful save.
        /// </summary>
        public event EventHandler<GenericEventArgs<Boolean>> DebeCerrar;

        /// <summary>
        /// Id of the last saved document; it is kept before ReestablecerFacturacion replaces
        /// factura and is then passed to OperacionExitosa.
        /// </summary>
        private int nroFacturaGenerada;
        /// <summary>
        /// The document being built. Lines, discounts, payments, customer and type are all written
        /// into this object, and ReestablecerFacturacion replaces it with a new instance after a
        /// save or a cancel, so a reference kept from before those calls points at the old
        /// document.
        /// </summary>
        private FacturaVO factura;
        /// <summary>
        /// Recibo produced by GenerarRecibo during an invoice save; ReestablecerFacturacion sets it
        /// back to null.
        /// </summary>
        private Recibo recibo;
        private Usuario usuario;
        /// <summary>
        /// Set by AbrirControlBuscador(Producto, String) right before AgregarItemALaFactura reads
        /// it; LimpiarProducto sets it back to null once the line is added.
        /// </summary>
        private Producto productoSeleccionado;
        private OrquestadorProductos orquestadorProductos;
        private OrquestadorFacturacion orquestadorFacturacion;
        private OrquestadorUsuarios orquestadorUsuarios;
        private OrquestadorPresupuesto orquestadorPresupuestos;
        private OrquestadorSenia orquestadorSenia;
        /// <summary>
        /// Created only by the pedido constructor. GuardarComprobante uses it only while
        /// pedidoPreFacturaSeleccionado is set, and that field is set only by the same constructor,
        /// so the other constructors never reach it.
        /// </summary>
        private OrquestadorPedidos orquestadorPedidos;
        private String nroSucursal;
        private Boolean ingresandoCantidad;
        private Cliente clienteSeleccionado;
        /// <summary>
        /// Read from configuration in Iniciar and read again in ReestablecerFacturacion. The second
        /// read is needed because GuardarSegunTipo sets this to false for one save when the user
        /// picks electronic invoicing over the fiscal printer.
        /// </summary>
        private Boolean impresoraFiscal;
        /// <summary>
        /// Gates only the print questions in GenerarRemito and GenerarRecibo; both documents are
        /// generated for every saved invoice whatever these flags say.
        /// </summary>
        private Boolean hacerRemito;
        private Boolean preguntarRecibo;
        /// <summary>
        /// For a presupuesto without F5SinIVA, ConfigurarComprobante uses this to pick IVACompleto
        /// when true and IVACero when false.
        /// </summary>
        private Boolean sumarIVAPresupuesto;
        private String tipoComprobante;
        /// <summary>
        /// Vendor user id copied into factura.idUsuarioVendedor at save time. It starts as the
        /// logged-in user and can come from the customer, a loaded presupuesto or the vendor
        /// picker. Typing in the vendor box clears it until the name is resolved again.
        /// </summary>
        private int? _idUsuarioVenta;
        private String pais = string.Empty;
        /// <summary>
        /// Flips on each Enter in the price-list combo: true means the next Enter opens the
        /// drop-down, false means the next Enter moves focus to the product code box.
        /// </summary>
        private Boolean _usingDbIo = true;
        /// <summary>
        /// Started in Iniciar with a 10000 ms interval; each tick runs TickController, which
        /// refreshes the displayed invoice number.
        /// </summary>
        private System.Windows.Forms.Timer _t = new System.Windows.Forms.Timer();
        /// <summary>
        /// True while the price list was taken from the selected customer, so that
        /// ReestablecerFacturacion knows to put the default list back after a save.
        /// </summary>
        private Boolean listaPreciosDeCliente;
        private ControlSenia controlSenia;
        /// <summary>
        /// Counts Closing events of the seña popup. controlSenia_Closing asks its question only on
        /// odd counts and reuses backControlSeniaByOk on even counts.
        /// </summary>
        private int contadorClosingControlSenia = 0;
        private Boolean backControlSeniaByOk = false;
        private PedidoPreFacturaVO pedidoPreFacturaSeleccionado;
        /// <summary>
        /// Document kind flags. Iniciar sets at most one of them from the constructor argument and
        /// sets Factura when none applies.
        /// </summary>
        private Boolean esNotaCredito;
        private Boolean esRemito;
        private Boolean esPresupuesto;
        private Boolean esNotaDebito;
        /// <summary>
        /// Invoice picked for cancellation by a credit note in inputNroFacturaAAnular_InputOk;
        /// while it is set, ConfigurarComprobante does not zero the totals.
        /// </summary>
        private ElleVex.Entities.Factura facturaAAnular;
        private Boolean solicitandoCAE;

        #endregion

        #region "Miembros de IPopupChild"

        /// <summary>
        /// Each Add and Remove pair in this region only subscribes or unsubscribes a host handler
        /// on the matching private event.
        /// </summary>
        public void AbrirCaja(EventHandler value) {
            this.AbrirFormularioCaja += value;
        }

        public void RemoveAbrirCaja(EventHandler value) {
            this.AbrirFormularioCaja -= value;
        }

        public void FormasPago(EventHandler value) {
            this.FormasDePagoVisivility += value;
        }

        public void RemoveFormasPago(EventHandler value) {
            this.FormasDePagoVisivility -= value;
        }

        public void TarjetasPago(EventHandler value) {
            this.TarjetasVisivility += value;
        }

        public void RemoveTarjetasPago(EventHandler value) {
            this.TarjetasVisivility -= value;
        }

        public void ContarFacturas(EventHandler handler) {
            this.DeboContarFacturas += handler;
        }

        public void RemoveContarFacturas(EventHandler handler) {
            this.DeboContarFacturas -= handler;
        }

        /// <summary>
        /// Getters and setters for the kind flags; Iniciar writes through the setters and the rest
        /// of the control reads through the getters.
        /// </summary>
        public bool EsNotaCredito() {
            return esNotaCredito;
        }

        public void SetNotaCredito(bool value) {
            esNotaCredito = value;
        }

        public bool EsRemito() {
            return esRemito;
        }

        public void SetRemito(bool value) {
            esRemito = value;
        }

        public bool EsPresupuesto() {
            return esPresupuesto;
        }

        public void SetPresupuesto(bool value) {
            esPresupuesto = value;
        }

        public bool EsNotaDebito() {
            return esNotaDebito;
        }

        public void SetNotaDebito(bool value) {
            esNotaDebito = value;
        }

        /// <summary>
        /// True for an ordinary invoice: Iniciar sets it when no type is given or the type is not a
        /// credit note, remito, presupuesto or debit note. It gates the seña prompt in
        /// SeleccionarCliente, the F1 invoice preview and saving shopping data.
        /// </summary>
        public Boolean Factura { get; set; }

        public Boolean ProcesarDebeCerrar() {
            return false;
        }

        #endregion

        #region "Constructores"

        /// <summary>
        /// Builds an ordinary invoice with no type argument.
        /// </summary>
        public ControlFacturacion() {
            Iniciar(null);
        }

        /// <summary>
        /// Builds the document kind named by idTipoFactura; null also yields an ordinary invoice.
        /// </summary>
        public ControlFacturacion(TipoFacturaEnum? idTipoFactura) {
            Iniciar(idTipoFactura);
            IniciarUtil();
        }

        /// <summary>
        /// Starts an invoice already loaded from a seña. AgregarSenia selects the seña's customer,
        /// adds its products and applies its prices and discount, and the seña id ends up in
        /// idsSenias so that ActualizarSenias can link it to the saved invoice.
        /// </summary>
        public ControlFacturacion(SeniaVO _senia) {
            Iniciar(null);
            AgregarSenia(_senia);
            if (factura.idsSenias == null) { factura.idsSenias = new List<int>(); }
            factura.idsSenias.Add(_senia.id.Value);
        }

        /// <summary>
        /// Starts an invoice from a pedido. The pedido and orquestadorPedidos are set before
        /// Iniciar, and CargarPedido runs after it because it needs factura and the controls that
        /// Iniciar creates.
        /// </summary>
        public ControlFacturacion(PedidoPreFacturaVO _pedidoPrefacturaVO) {
            pedidoPreFacturaSeleccionado = _pedidoPrefacturaVO;
            orquestadorPedidos = new OrquestadorPedidos();
            Iniciar(null);
            CargarPedido(_pedidoPrefacturaVO);
        }

        #endregion

        #region "Eventos"

        /// <summary>
        /// Host subscription to OperacionExitosa, which carries the id of each saved document.
        /// </summary>
        public void Desde(EventHandler<GenericEventArgs<int>> value) {
            this.OperacionExitosa += value;
        }

        public void RemoveDesde(EventHandler<GenericEventArgs<int>> value) {
            this.OperacionExitosa -= value;
        }

        #endregion

        #region "Metodos"

        /// <summary>
        /// Reads the configured country and shows the comprobante panel only when invoicing follows
        /// the Argentine rules.
        /// </summary>
        private void IniciarUtil() {
            pais = Cache.Configuraciones.pais;
            wpComprobante.Visibility = !EsFacturacionEnArgentina() ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Setup shared by every constructor. The order matters: the kind flags are set before
        /// InitializeComponent and ConfigurarComprobante, which read them, and factura is created
        /// before ConfigurarComprobante and SetearIVAs use it. A failure inside the try is shown by
        /// Util.HandleException and leaves the control only partly configured.
        /// </summary>
        private void Iniciar(TipoFacturaEnum? idTipoFactura) {
            // The timer starts first; its handler reads factura's kind and the type combo, and it
            // writes any error it hits to the log.
            _t.Interval = 10000;
            _t.Tick += new EventHandler(TickController);
            _t.Start();

            // Example: TipoFacturaEnum.NCB marks a credit note and TipoFacturaEnum.R a remito,
            // while a type not listed in the switch, such as A or B, marks an ordinary invoice.
            if (idTipoFactura.HasValue) {
                tipoComprobante = Enum.GetName(typeof(TipoFacturaEnum), idTipoFactura.Value);
                switch (idTipoFactura.Value) {
                    case TipoFacturaEnum.NCA:
                    case TipoFacturaEnum.NCB:
                    case TipoFacturaEnum.NCC:
                        this.SetNotaCredito(true);
                        break;
                    case TipoFacturaEnum.R:
                        this.SetRemito(true);
                        break;
                    case TipoFacturaEnum.P:
                        this.SetPresupuesto(true);
                        break;
                    case TipoFacturaEnum.NDA:
                    case TipoFacturaEnum.NDB:
                    case TipoFacturaEnum.ND:
                        this.SetNotaDebito(true);
                        break;
                    default:
                        this.Factura = true;
                        break;
                }
            } else {
                this.Factura = true;
            }

            InitializeComponent();

            #region "Responsive"

            // Under the responsive layout the fiscal-condition legend and the responsive link are
            // hidden.
            if (Util.UseResponsive) {
                grouBoxCondiFiscLegend.Visibility = Visibility.Collapsed;
                responsiveLink.Visibility = Visibility.Collapsed;
            }

            #endregion

            try {

                #region "CONFIGURACIONES"

                orquestadorUsuarios = new OrquestadorUsuarios();
                usuario = Global.Usuario;
                orquestadorFacturacion = new OrquestadorFacturacion();
                orquestadorProductos = new OrquestadorProductos();
                orquestadorPresupuestos = new OrquestadorPresupuesto();
                orquestadorSenia = new OrquestadorSenia();
                IniciarUtil();

                #region "Nro de Sucursal"

                nroSucursal = Cache.Configuraciones.nroSucursal;

                #endregion

                #region "Preguntar Remito"

                // Each yes/no setting is stored as text. Empty text means false; any other text
                // goes through Boolean.Parse, which accepts only true or false in any letter case
                // and throws on anything else, landing in the catch below.
                hacerRemito = !String.IsNullOrEmpty(Cache.Configuraciones.preguntarRemitoEnFactura) && Boolean.Parse(Cache.Configuraciones.preguntarRemitoEnFactura);

                #endregion

                #region "Preguntar Recibo"

                preguntarRecibo = !String.IsNullOrEmpty(Cache.Configuraciones.preguntarReciboEnFactura) && Boolean.Parse(Cache.Configuraciones.preguntarReciboEnFactura);

                #endregion

                #region "Impresora Fiscal"

                impresoraFiscal = !String.IsNullOrEmpty(Cache.Configuraciones.ImpresoraFiscal) && Boolean.Parse(Cache.Configuraciones.ImpresoraFiscal);

                #endregion

                #region "IVA en Presupuesto"

                sumarIVAPresupuesto = !String.IsNullOrEmpty(Cache.Configuraciones.sumarIVAPresupuesto) && Boolean.Parse(Cache.Configuraciones.sumarIVAPresupuesto);

                #endregion

                #endregion

                #region "CREO FACTURA"

                // Default letter is C and becomes B outside Argentina or when the company's
                // condicionFiscal is responsable in any letter case. The letter is parsed into
                // TipoFacturaEnum to get the id that CrearFactura receives.
                string tipoFacturaDefault = "C";
                if (!EsFacturacionEnArgentina() || Cache.Configuraciones.condicionFiscal.ToLower() == "responsable") {
                    tipoFacturaDefault = "B";
                }

                factura = orquestadorFacturacion.CrearFactura((int)Enum.Parse(typeof(TipoFacturaEnum), tipoFacturaDefault));

                // ConfigurarComprobante runs before SetearIVAs. For a presupuesto it may set
                // IVAFactura, and for a credit note it may already have loaded the invoice to
                // cancel by the time it returns.
                ConfigurarComprobante();
                factura.SetearIVAs();

                #endregion

                #region "CONFIGURACIONES DE IVA-APERTURA DE CAJA-USUARIO"

                // The logged-in user is the default vendor, both as the name on the document and
                // as the id used at save time.
                factura.Vendedor = Global.Usuario.nombre;
                _idUsuarioVenta = Global.Usuario.id;

                tbxVendedor.Text = factura.Vendedor;

                if (Cache.Configuraciones.F5SinIVA) {
                    chkF5SinIva.Visibility = Visibility.Visible;
                }

                // With scale barcodes the quantity column shows at most two decimals.
                if (Cache.Configuraciones.PesoBalanzaCodigoBarras) {
                    colCantidad.Binding.StringFormat = "#.##";
                }

                // For invoices and credit notes with IIBB on sales, the label changes; the box
                // next to it then shows perceptions in ActualizarTotales instead of the item
                // count.
                if (EsFacturaComun() || EsNotaCredito()) {
                    if (Cache.Configuraciones.IngresosBrutosVentas) {
                        ivaDiscriminadoLabel.Text = "TOTAL: ";
                    }
                }

                if (Cache.Configuraciones.BloqueoNC) {
                    btnDevoluciones.Visibility = Visibility.Hidden;
                }

                if (Cache.EsIndumentaria) {
                    mnuPrecioSinIVA.Visibility = Visibility.Collapsed;
                }

                #endregion

            } catch (Exception exc) {
                Util.HandleException(exc);
            }
        }

        /// <summary>
        /// Runs on the thread that started the timer, every 10 seconds. Only ordinary invoices
        /// refresh the number, taken from the fiscal printer when impresoraFiscal is set and from
        /// stored numbering otherwise, keyed by the selected type's codigo. Errors are logged and
        /// not shown, so a failed refresh doesn't interrupt the user.
        /// </summary>
        private void TickController(object sender, EventArgs e) {
            try {
                if (EsFacturaComun()) {
                    if (impresoraFiscal) {
                        tbxNumeroFactura.Text = orquestadorFacturacion.ObtenerNroFacturaImpresoraFiscal((comboTipoFactura.SelectedItem as TipoFactura).codigo);
                    } else {
                        tbxNumeroFactura.Text = orquestadorFacturacion.ObtenerNroFactura((comboTipoFactura.SelectedItem as TipoFactura).codigo);
                    }
                }
            } catch (Exception exc) {
                BaseUtil.LogException(exc);
            }
        }

        /// <summary>
        /// Fills the four shortcut help texts; ConfigurarComprobante calls this only for ordinary
        /// invoices.
        /// </summary>
        private void CrearCartelesDeNegocio() {
            txtAyuda1.Text = ManualDeAyudaVentaProductos.GetInfoAtajosFacturacion();
            txtAyuda2.Text = ManualDeAyudaVentaProductos.GetInfoAtajosClientes();
            txtAyuda3.Text = ManualDeAyudaVentaProductos.GetInfoAtajosProductos();
            txtAyuda4.Text = ManualDeAyudaVentaProductos.GetInfoAtajosComprobantes();
        }

        /// <summary>
        /// Shapes the screen for the document kind. For a credit note it opens a modal prompt for
        /// the invoice to cancel, and because ShowDialog blocks until that whole flow ends,
        /// facturaAAnular may already be loaded when this method goes on. That is why the totals
        /// are zeroed only while facturaAAnular is still null.
        /// </summary>
        private void ConfigurarComprobante() {
            try {
                // Column 4 of the grid is hidden for every document kind.
                dgData.Columns[4].Visibility = Visibility.Collapsed;

                CargarTiposFactura();

                // Every non-invoice kind hides the drawer, payment and seña buttons; each branch
                // below then relabels the buttons and hides the panels for its own kind.
                if (EsNotaCredito() || EsRemito() || EsPresupuesto() || EsNotaDebito()) {
                    btnAbrirCaja.Visibility = Visibility.Collapsed;
                    btnFormasPago.Visibility = Visibility.Collapsed;
                    btnSenia.Visibility = Visibility.Collapsed;

                    if (EsPresupuesto()) {
                        btnConfirmar.Content = "Confirmar Presupuesto";
                        btnImprimir.Content = "Imprimir Presupuesto";
                        btnCancelar.Visibility = Visibility.Visible;
                        btnCancelar.Content = "Cancelar Presupuesto";
                        panelPagos.Visibility = Visibility.Collapsed;
                        panelSenia.Visibility = Visibility.Collapsed;
                        brdTotales.Height = 28;
                        grouBoxCondiFiscLegend.Visibility = Visibility.Collapsed;
                        if (!Cache.Configuraciones.F5SinIVA) {
                            // Without F5SinIVA the rate is fixed here: sumarIVAPresupuesto false
                            // gives IVACero and true gives IVACompleto.
                            factura.IVAFactura = !sumarIVAPresupuesto ? IVAEnum.IVACero : IVAEnum.IVACompleto;
                        }
                    } else if (EsNotaCredito()) {
                        btnConfirmar.Content = "Confirmar NC";
                        btnImprimir.Content = "Imprimir NC";
                        btnCancelar.Visibility = Visibility.Visible;
                        btnCancelar.Content = "Cancelar NC";
                        panelPagos.Visibility = Visibility.Visible;
                        panelSenia.Visibility = Visibility.Collapsed;
                        brdTotales.Height = 28;
                        runTituloAyuda.Text = "Nota de Crédito";
                        grouBoxCondiFiscLegend.Visibility = Visibility.Collapsed;
                        grpNotaCredito.Visibility = Visibility.Visible;
                        MostrarAyudaNotaCredito();
                        // The prompt's InputOk handler loads the invoice to cancel; this call
                        // blocks until the prompt closes.
                        InputWindow inputWindow = new InputWindow(string.Format("Ingrese el número de la factura a anular:{0}(formato 0001-00000001)", Environment.NewLine), "Nota de Crédito", null, false);
                        inputWindow.InputOk += new EventHandler<GenericEventArgs<string>>(inputNroFacturaAAnular_InputOk);
                        inputWindow.ShowDialog();
                    } else if (EsRemito()) {
                        dpVendedor.Visibility = Visibility.Collapsed;
                        wpTipoFactura.Visibility = Visibility.Hidden;
                        brdTotales.Height = 28;
                        btnConfirmar.Content = "Confirmar Remito";
                        btnImprimir.Content = "Imprimir Remito";
                        mnuDescuentoItem.Visibility = Visibility.Collapsed;
                        grouBoxCondiFiscLegend.Visibility = Visibility.Collapsed;
                    } else if (EsNotaDebito()) {
                        btnConfirmar.Content = "Confirmar ND";
                        btnImprimir.Content = "Imprimir ND";
                        btnCancelar.Visibility = Visibility.Visible;
                        btnCancelar.Content = "Cancelar ND";
                        panelPagos.Visibility = Visibility.Collapsed;
                        panelSenia.Visibility = Visibility.Collapsed;
                        brdTotales.Height = 28;
                        grouBoxCondiFiscLegend.Visibility = Visibility.Collapsed;
                    }
                } else {
                    CrearCartelesDeNegocio();
                }

                // A placeholder entry with no id is put first so index 0 means the default list.
                // The configured principal list, if any, is then selected by id; Int32.Parse
                // throws on non-numeric text, which the catch below reports.
                List<ListaPrecios> listasPrecios = new OrquestadorListaPrecios().ObtenerListasPrecios().Valores;
                listasPrecios.Insert(0, new ListaPrecios() { nombre = "Lista por defecto" });
                comboListaPrecios.ItemsSource = listasPrecios;
                comboListaPrecios.SelectedIndex = 0;
                if (!String.IsNullOrEmpty(Cache.Configuraciones.idListaPreciosPrincipal)) {
                    comboListaPrecios.SelectedValue = Int32.Parse(Cache.Configuraciones.idListaPreciosPrincipal);
                }

                if (facturaAAnular == null) {
                    InicializarTotales();
                }

                txtCodigoProducto.Focus();
            } catch (Exception exc) {
                Util.HandleException(exc);
            }
        }

        /// <summary>
        /// Handles the typed number of the invoice to cancel. On a bad format or no match it opens
        /// a new prompt whose handler is this same method, so retries nest until a valid number is
        /// found or the prompt is dismissed. Errors are only logged.
        /// </summary>
        private void inputNroFacturaAAnular_InputOk(object sender, GenericEventArgs<string> e) {
            try {
                // Requires four digits, a dash and eight digits, for example 0001-00000001;
                // anything else reopens the prompt.
                if (!Regex.IsMatch(e.Valor, @"^\d{4}-\d{8}$")) {
                    Util.ShowWarning("Aviso", string.Format("El número {0} no es un número de factura válido.", e.Valor));
                    InputWindow inputWindow = new InputWindow(string.Format("Ingrese el número de la factura a anular:{0}(formato 0001-00000001)", Environment.NewLine), "Nota de Crédito", null, false);
                    inputWindow.InputOk += new EventHandler<GenericEventArgs<string>>(inputNroFacturaAAnular_InputOk);
                    inputWindow.ShowDialog();
                    return;
                }

                List<ElleVex.Entities.Factura> facturas = new OrquestadorFacturacion().ObtenerFacturasConPagos(e.Valor);
                // One match is used directly. Several matches let the user pick in
                // ControlBuscadorFacturas, which may give back null, and then nothing is loaded.
                if (facturas.Count == 1) {
                    facturaAAnular = facturas[0];
                } else if (facturas.Count > 1) {
                    ControlBuscadorFacturas buscadorFacturas = new ControlBuscadorFacturas(facturas);
                    ((Window)Util.CrearPopup("Facturas", 500, 400, buscadorFacturas, false, false)).ShowDialog();
                    facturaAAnular = buscadorFacturas.ObtenerFacturaSeleccionada();
                } else {
                    Util.ShowWarning("Sin resultados", "No se encontró la factura indicada.");
                    InputWindow inputWindow = new InputWindow(string.Format("Ingrese el número de la factura a anular:{0}(formato 0001-00000001)", Environment.NewLine), "Nota de Crédito", null, false);
                    inputWindow.InputOk += new EventHandler<GenericEventArgs<string>>(inputNroFacturaAAnular_InputOk);
                    inputWindow.ShowDialog();
                    return;
                }

                if (facturaAAnular != null) {
                    CargarFacturaAAnular();
                }
            } catch (Exception exc) {
                BaseUtil.LogException(exc);
            }
        }

        /// <summary>
        /// Copies the invoice being cancelled into the credit note: customer, letter, lines,
        /// general discounts and, when there is a customer, payments. SeleccionarCliente is called
        /// with buscarSenias true, but the seña prompt inside it depends on Factura, which a credit
        /// note does not set.
        /// </summary>
        private void CargarFacturaAAnular() {
            factura.FacturaAnularNC = facturaAAnular;
            if (facturaAAnular.idCliente.HasValue) {
                SeleccionarCliente(new OrquestadorClientes().ObtenerCliente(facturaAAnular.idCliente.Value).Valores, true);
            }

            // Selects index 1 for a B original and 0 otherwise, which depends on the order
            // ObtenerTiposFactura returned for credit notes.
            if (facturaAAnular.TipoFactura.id == TipoFacturaEnum.B.GetHashCode()) {
                comboTipoFactura.SelectedIndex = 1;
            } else {
                comboTipoFactura.SelectedIndex = 0;
            }

            // Each original line is copied through CrearFacturaDetalleFromDetalle; discounts bound
            // to no line are then copied as general discounts.
            foreach (FacturaDetalle detalle in facturaAAnular.Detalles) {
                orquestadorFacturacion.CrearFacturaDetalleFromDetalle(factura, detalle, facturaAAnular);
            }

            foreach (Descuento descuento in facturaAAnular.Descuentos.Where(d => d.FacturaDetalle == null)) {
                factura.CrearDescuento(factura, descuento, (Producto)null);
            }

            // Payments are rebuilt only when the original had a customer. Only cash and CtaCte
            // payments are copied, and a shortfall is filled with one line, cash when the note
            // returns money and CtaCte otherwise. Example: total 1000 paid 400 cash and 600 by
            // card copies the 400 and adds 600 of the chosen type.
            if (facturaAAnular.idCliente.HasValue) {
                foreach (Pago pago in facturaAAnular.Pago) {
                    if (pago.IdTipoPago == TipoPagoEnum.Efectivo.GetHashCode()) {
                        factura.Pagos.Add(new PagoVO() { Fecha = DateTime.Now, IdTipoPago = TipoPagoEnum.Efectivo.GetHashCode(), TipoPagoNombre = "Efectivo", Importe = pago.Importe, ImporteOriginal = facturaAAnular.total });
                    } else if (pago.IdTipoPago == TipoPagoEnum.CtaCte.GetHashCode()) {
                        factura.Pagos.Add(new PagoVO() { Fecha = DateTime.Now, IdTipoPago = TipoPagoEnum.CtaCte.GetHashCode(), TipoPagoNombre = "Cuenta Corriente", Importe = pago.Importe, ImporteOriginal = facturaAAnular.total });
                    }
                }

                decimal totalPagos = factura.Pagos.Sum(p => p.Importe);
                if (totalPagos < facturaAAnular.total) {
                    if (factura.NCDevuelveDineroAnulaTarjetas) {
                        factura.Pagos.Add(new PagoVO() { Fecha = DateTime.Now, IdTipoPago = TipoPagoEnum.Efectivo.GetHashCode(), TipoPagoNombre = "Efectivo", Importe = facturaAAnular.total - totalPagos, ImporteOriginal = facturaAAnular.total });
                    } else {
                        factura.Pagos.Add(new PagoVO() { Fecha = DateTime.Now, IdTipoPago = TipoPagoEnum.CtaCte.GetHashCode(), TipoPagoNombre = "Cuenta Corriente", Importe = facturaAAnular.total - totalPagos, ImporteOriginal = facturaAAnular.total });
                    }
                }
            }

            // The grid refresh runs first; then lines with product id 0 whose description contains
            // redondeo are summed into factura.total, and the totals are redrawn.
            ActualizarDgData();

            decimal totalRedondeo = factura.Detalles.Where(d => d.idProducto == 0 && d.descripcion.ToLower().Contains("redondeo")).Sum(d => d.total);
            factura.total += totalRedondeo;
            ActualizarTotales();
        }

        /// <summary>
        /// Fills the type combo only on the first call, while it has no items, so the credit-note
        /// flag at that moment decides which types are listed. The selection is reset on every
        /// call: the B position for a responsable company, else the first entry.
        /// </summary>
        private void CargarTiposFactura() {
            CondicionFiscalEnum condicionFiscal = ObtenerCondicionFiscalEmpresa();
            if (comboTipoFactura != null && comboTipoFactura.Items.Count == 0) {
                comboTipoFactura.ItemsSource = orquestadorFacturacion.ObtenerTiposFactura(condicionFiscal, EsNotaCredito()).Valores;
            }

            if (condicionFiscal == CondicionFiscalEnum.Responsable) {
                // Index = B enum value − 1, so the combo order must match the enum order.
                comboTipoFactura.SelectedIndex = (TipoFacturaEnum.B.GetHashCode()) - 1;
            } else {
                comboTipoFactura.SelectedIndex = 0;
            }

            ActualizarVisibilidadIVA();
        }

        /// <summary>
        /// Shows the IVA 21 and 10.5 displays when the region wants IVA labels or the selected
        /// type's codigo contains FactB, and hides them otherwise. It reads the combo's selected
        /// TipoFactura, so it needs a selection to exist.
        /// </summary>
        private void ActualizarVisibilidadIVA() {
            if (OrquestadorRegionalizacion.MostrarIvaLabelsByPais() || (comboTipoFactura.SelectedItem as TipoFactura).codigo.Contains("FactB")) {
                lblIVA21.Visibility = Visibility.Visible;
                CartelIVA21.Visibility = Visibility.Visible;
                wpIVA105.Visibility = Visibility.Visible;
                return;
            }
            lblIVA21.Visibility = Visibility.Collapsed;
            CartelIVA21.Visibility = Visibility.Collapsed;
            wpIVA105.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Enum.Parse without ignoreCase is case-sensitive, so the configured text must match a
        /// CondicionFiscalEnum member name exactly or this throws.
        /// </summary>
        private CondicionFiscalEnum ObtenerCondicionFiscalEmpresa() {
            return (CondicionFiscalEnum)Enum.Parse(typeof(CondicionFiscalEnum), Cache.Configuraciones.condicionFiscal);
        }

        private void MostrarAyudaNotaCredito() {
            txtAyudaNotaCredito.Text = ManualDeAyudaVentaProductos.GetInfoNotaCredito();
        }

        /// <summary>
        /// Writes zero amounts into the total displays, unlike LimpiarTotales, which blanks the
        /// same displays.
        /// </summary>
        private void InicializarTotales() {
            CartelIVA21.Text = "$ 0,00";
            CartelIVA105.Text = "$ 0,00";
            textBlockSubtotal.Text = "$ 0,00";
            txtDescuento.Text = "$ 0,00";
            CartelTotal.Text = "$ 0,00";
            CartelCosto2do.Text = "$ 0,00";
        }

        /// <summary>
        /// When the customer has active señas and the user agrees, the seña search opens once; with
        /// more than one seña it keeps offering another search until the user answers no.
        /// </summary>
        private void PreguntarSeniasActivas(int idCliente) {
            int cantidadSenias = orquestadorSenia.TieneSeniasActiva(idCliente);
            if (cantidadSenias > 0 && Util.ShowQuestion("Facturación", "El cliente tiene señas activas. ¿Desea cargarlas?", null)) {
                AbrirBuscadorSenias();
                if (cantidadSenias > 1) {
                    while (Util.ShowQuestion("Facturación", "¿Desea cargar otra seña del cliente?", null)) {
                        AbrirBuscadorSenias();
                    }
                }
            }
        }

        /// <summary>
        /// Adds productoSeleccionado with the quantity typed in tbxCantidad. Checks run in order: a
        /// price is required; quantity must be above zero, except on a credit note where negatives
        /// pass but zero does not; with RFID on and no tag read, the user may stop to read the tag;
        /// a tag already on a line is ignored. Validation errors are thrown and shown by
        /// Util.HandleException.
        /// </summary>
        private void AgregarItemALaFactura(String barcode) {
            try {
                if (!productoSeleccionado.precio.HasValue) {
                    Util.ShowWarning("Atención", "El producto seleccionado no tiene precio.");
                    return;
                }

                if (Util.Parse(tbxCantidad.Text) <= decimal.Zero && !EsNotaCredito()) {
                    throw new ApplicationException("La cantidad debe ser mayor a cero.");
                }

                if (Util.Parse(tbxCantidad.Text) == decimal.Zero && EsNotaCredito()) {
                    throw new ApplicationException("La cantidad no puede ser cero.");
                }

                if (Cache.Configuraciones.UtilizarRFID && String.IsNullOrEmpty(barcode) && EsProductoConRFID(productoSeleccionado) && Util.ShowQuestion("RFID", "El producto tiene tags RFID asociados. ¿Desea cancelar y leer el tag?", null)) {
                    return;
                }

                if (!String.IsNullOrEmpty(barcode) && factura.Detalles.Where(d => d.TagRFID == barcode).FirstOrDefault() != null) {
                    LimpiarProducto();
                    return;
                }

                decimal precio = productoSeleccionado.precio.Value;
                // A product with no IVA gets the default rate, and the change is saved to the
                // database at once, not only on this invoice line.
                if (!productoSeleccionado.GetIVA().HasValue) {
                    productoSeleccionado.iva = Cache.IvaDefault;
                    GlobalEntities.SaveChanges();
                }

                // For scale barcodes, the weight from the product overrides the typed quantity, and
                // the price per kilo becomes the price per gram (as purchases and the fiscal ticket take it).
                if (Cache.Configuraciones.PesoBalanzaCodigoBarras && productoSeleccionado.gramos > 0) {
                    tbxCantidad.Text = productoSeleccionado.gramos.ToString();
                    precio = precio / 1000;
                }

                // When enabled, a prompt filled with 1 may replace the quantity; a cancelled
                // prompt or empty answer keeps the current text.
                if (Cache.Configuraciones.SolicitarCantidadFacturacion) {
                    InputWindow inputWindow = new InputWindow("Aviso", "Facturación", "1", false);
                    bool? resultado = inputWindow.ShowDialog();
                    if (resultado.HasValue && resultado.Value && !String.IsNullOrEmpty(inputWindow.GetInputField())) {
                        tbxCantidad.Text = inputWindow.GetInputField().Trim();
                    }
                }

                // The quantity is parsed again here because the scale and prompt steps may have
                // changed the text. After a line is added the type combo is locked, so the letter
                // cannot change under existing lines.
                orquestadorFacturacion.CrearFacturaDetalle(Util.Parse(tbxCantidad.Text), productoSeleccionado.descripcion, factura, txtCodigoProducto.Text.Trim(), precio, productoSeleccionado, false, productoSeleccionado.descripcion, comboListaPrecios.SelectedItem as ListaPrecios, productoSeleccionado.GetIVA(), barcode);
                comboTipoFactura.IsEnabled = false;
                ActualizarDgData();
                LimpiarProducto();
                ActualizarIVAF5();
                txtCodigoProducto.Focus();
            } catch (Exception exc) {
                Util.HandleException(exc);
            }
        }

        /// <summary>
        /// True when any RFID row in the model points at this product's id.
        /// </summary>
        private Boolean EsProductoConRFID(Producto p) {
            return GlobalEntities.Modelo.RFID.Where(rf => rf.idProducto == p.id).Any();
        }

        /// <summary>
        /// Handles a product id chosen in a search control by loading it and passing the result to
        /// HandleResult with no barcode.
        /// </summary>
        private void buscador_ComandoEnviado(object sender, GenericEventArgs<int> e) {
            ResultadoOperacionGenerica<Producto> _res = orquestadorProductos.ObtenerProducto(e.Valor);
            HandleResult(_res, true, null);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="barcode">A veces este parametro viene como la rta de LightBarcodeReader y hay que buscar por codigo barra en vez de por codigo</param>
        private void HandleResult(ResultadoOperacionGenerica<Producto> _res, Boolean handleBarcodeCase, String barcode) {

            // An error clears the code box and shows the message. With the clothing setting on, a
            // parent product opens the search filtered by its code so a variant can be chosen; any
            // other product is added with the given barcode. With no product and no error, focus
            // moves to quantity if a code was typed.
            if (_res.HuboError) {
                txtCodigoProducto.Clear();
                Util.ShowWarning("Aviso", _res.Mensaje);
                return;
            }

            //Si es indumentaria trata diferente la cosa
            if (_res.Valores != null && Cache.EsIndumentaria && _res.Valores.esProductoPadre) {
                AbrirControlBuscador(_res.Valores.codigo);
                return;
            }

            if (_res.Valores != null) {
                AbrirControlBuscador(_res.Valores, barcode);
                return;
            }

            if (txtCodigoProducto.Text.Trim().Length > 0) {
                tbxCantidad.Focus();
            }
        }

        /// <summary>
        /// The donation item cannot be removed. Removing any other line also drops payment details,
        /// surcharges and general discounts, which the user must enter again.
        /// </summary>
        private void EliminarDetalle(FacturaDetalleVO facturaDetalle) {
            try {
                if (facturaDetalle.nombreProducto == "ITEM DE DONACION") {
                    Util.ShowWarning("Aviso", "No puede editar/descripción el item de donación.");
                } else {
                    factura.EliminarDetalleFactura(facturaDetalle);
                    factura.EliminarDetallesDePago();
                    factura.EliminarRecargos();
                    factura.EliminarDescuentosGenerales();
                    ActualizarDgData();
                }
            } catch (Exception exc) {
                Util.HandleException(exc);
            }
        }

        /// <summary>
        /// Recalculates factura and rebinds the grid. ItemsSource is cleared first, so the grid
        /// rebinds even if the same list instance comes back.
        /// </summary>
        private void ActualizarDgData() {
            this.dgData.ItemsSource = null;
            this.factura.Recalcular();
            List<FacturaDetalleVO> facturaDetalle;
            // Type A documents project lines and discounts differently from B and C, so the
            // projection is chosen from the type after Recalcular.
            if (this.factura.EsFacturaResponsable()) {
                facturaDetalle = this.factura.ObtenerDetallesYDescuentosA();
            } else {
                facturaDetalle = this.factura.ObtenerDetallesYDescuentosBC();
            }
            this.ActualizarTotales();
            this.dgData.ItemsSource = facturaDetalle;
        }

        /// <summary>
        /// Copies the invoice figures into the total displays. importeIVA index 1 goes to
        /// CartelIVA105 and index 2 to CartelIVA21.
        /// </summary>
        private void ActualizarTotales() {
            CartelIVA105.Text = this.factura.importeIVA[1].ToString("C");
            CartelIVA21.Text = this.factura.importeIVA[2].ToString("C");
            // When the IVA labels apply, by region or for code FactB, the subtotal is shown as
            // stored; otherwise discounts are added back. Example: subtotal 900 with discounts 100
            // shows 1000 as subtotal and 100 as discount.
            if (OrquestadorRegionalizacion.MostrarIvaLabelsByPais() || (this.comboTipoFactura.SelectedItem as TipoFactura).codigo == "FactB") {
                textBlockSubtotal.Text = this.factura.subtotal.ToString("C");
            } else {
                textBlockSubtotal.Text = (this.factura.subtotal + this.factura.TotalDescuentos).ToString("C");
            }
            txtDescuento.Text = this.factura.TotalDescuentos.ToString("C");
            CartelTotal.Text = this.factura.total.ToString("C");
            // For invoices and credit notes with IIBB on sales, the last box shows the sum of
            // perceptions, or 0 when there are none; for any other case it shows the item count.
            if ((EsFacturaComun() || EsNotaCredito()) && Cache.Configuraciones.IngresosBrutosVentas) {
                if (this.factura.Percepciones.Count == 0) {
                    CartelCosto2do.Text = 0.ToString("C");
                } else {
                    CartelCosto2do.Text = this.factura.Percepciones.Sum(kp => kp.Value).ToString("C");
                }
            } else {
                CartelCosto2do.Text = this.factura.ObtenerCantidadItems().ToString();
            }
            ActualizarVisibilidadIVA();
        }

        /// <summary>
        /// A product picked in the search popup is added with no barcode.
        /// </summary>
        private void buscador_BarcodeIntroducido(object sender, GenericEventArgs<Producto> e) {
            AbrirControlBuscador(e.Valor, null);
        }

        /// <summary>
        /// Resolves the typed code into a product and adds it or opens the search popup. An
        /// Argentine type A invoice with no customer is refused, unless RFID is in use.
        /// </summary>
        private void BuscarProducto(String barcodeRFID) {
            if (EsFacturacionEnArgentina() && factura.EsFacturaResponsable() && clienteSeleccionado == null && !Cache.Configuraciones.UtilizarRFID) {
                Util.ShowWarning("Factura A", "No se puede agregar un producto porque no hay ningun cliente con responsabilidad Inscripto.");
                return;
            }

            String textoBox = txtCodigoProducto.Text.Trim();
            // With RFID on, typed text of four or more characters is tried first as a tag; if no
            // product has that tag, the same text goes on to the code search.
            if (Cache.Configuraciones.UtilizarRFID && textoBox.Length >= 4) {
                barcodeRFID = textoBox;
            }
            ResultadoOperacionGenerica<Producto> _res;

            if (!String.IsNullOrEmpty(barcodeRFID)) {
                _res = orquestadorProductos.ObtenerProductoPorTagRFID(barcodeRFID);
                if (_res.Valores != null) {
                    HandleResult(_res, false, barcodeRFID);
                    return;
                }
            }

            // Empty text opens the search popup with no filter.
            if (textoBox.Length == 0) {
                AbrirControlBuscador(textoBox);
                return;
            }

            //La respuesta podria venir con muchos productos que les es indistinto si son color o talle. Se los busca sin discriminar
            //y se los opera que mas convenga segun la cantidad de respuestas que haya
            IEnumerable<Producto> resProductos = orquestadorProductos.ObtenerProductosCodigo(textoBox);

            // Exactly one non-parent match is added directly; zero matches, several matches or a
            // parent product open the search popup with the text.
            if (resProductos.Count() == 1 && !resProductos.FirstOrDefault().esProductoPadre) {
                AbrirControlBuscador(resProductos.FirstOrDefault(), barcodeRFID);
                return;
            }

            AbrirControlBuscador(textoBox);
        }

        /// <summary>
        /// Adds a known product. Ordinary invoices and presupuestos with SoloProdsConStock refuse a
        /// product whose stock is missing or at most zero; note that EsFacturaComun is also true
        /// for a debit note.
        /// </summary>
        public void AbrirControlBuscador(Producto _producto, String _barCode) {

            if (EsFacturaComun() || EsPresupuesto()) {
                if (Cache.Configuraciones.SoloProdsConStock) {
                    if (!_producto.stock.HasValue || _producto.stock.Value <= 0) {
                        Util.ShowWarning("Aviso", "El producto seleccionado no tiene stock disponible.");
                        return;
                    }
                }
            }

            productoSeleccionado = _producto;
            txtCodigoProducto.Text = _producto.codigo;
            // An empty quantity, or a product described as ITEM, becomes 1 before the line is
            // added.
            if (tbxCantidad.Text.Length == 0 || productoSeleccionado.descripcion == "ITEM") {
                tbxCantidad.Text = "1";
            }
            AgregarItemALaFactura(_barCode);
        }

        /// <summary>
        /// The product-chosen handler is attached before the modal opens. UpdateLayout runs before
        /// focusing the search box so the box is laid out and can take focus.
        /// </summary>
        private void AbrirControlBuscador(ControlBuscadorProductos controlBuscador) {
            Popup popup = Util.CrearPopup("Buscar Producto", Util.PopupMaxWidth, Util.PopupMaxHeight, controlBuscador, false, false);
            controlBuscador.AddProductoChosen(new EventHandler<GenericEventArgs<Producto>>(buscador_BarcodeIntroducido));
            this.UpdateLayout();
            controlBuscador.BuscarTextBox.Focus();
            ((Window)popup).ShowDialog();
        }

        /// <summary>
        /// Repeats the type A customer check, since F12 and the quantity box reach this method
        /// without going through BuscarProducto.
        /// </summary>
        private void AbrirControlBuscador(String _barCode) {
            if (EsFacturacionEnArgentina() && factura.EsFacturaResponsable() && clienteSeleccionado == null && !Cache.Configuraciones.UtilizarRFID) {
                Util.ShowWarning("Factura A", "No se puede agregar un producto porque no hay ningun cliente con responsabilidad Inscripto.");
                return;
            }
            ControlBuscadorProductos c = new ControlBuscadorProductos(true, _barCode);
            AbrirControlBuscador(c);
        }

        // Operaciones con clientes

        private void BuscarCliente(Boolean forzarBuscador) {
            // Without forcing and with text typed, a single match is selected directly; no match
            // offers to create the customer, and a created one is selected through
            // controlClientes_ClienteCreado. In every other case, including forzarBuscador true,
            // the search popup opens.
            if (!forzarBuscador && tbxCliente.Text.Trim().Length > 0) {
                ResultadoOperacionGenerica<List<Cliente>> resultado = new OrquestadorClientes().ObtenerClientes(tbxCliente.Text.Trim());
                if (Util.EvaluarResultadoOperacionSinOk(resultado, "Clientes") && resultado.Valores != null && resultado.Valores.Count == 1 && resultado.Valores.FirstOrDefault() != null) {
                    SeleccionarCliente(resultado.Valores.FirstOrDefault(), true);
                    return;
                }

                // No match and the user declines creation: the selection, price list and customer
                // pay type are reset, and the search popup still opens below.
                if (resultado.Valores != null && resultado.Valores.Count == 0) {
                    if (Util.ShowQuestion("Crear Cliente", "No se encontró el cliente. ¿Desea crearlo?", null)) {
                        ControlClientes controlClientes = new ControlClientes();
                        controlClientes.agregarAlEventoClienteSeleccionado(new EventHandler<GenericEventArgs<Cliente>>(controlClientes_ClienteCreado));
                        Popup c = Util.CrearPopup("Crear Cliente", Util.PopupMaxWidth, Util.PopupMaxHeight, controlClientes, false, false);
                        c.PopupCerrado += controlBuscador_Close;
                        controlClientes.mostrarPopupAgregarCliente(tbxCliente.Text.Trim());
                        ((Window)c).ShowDialog();
                        return;
                    }

                    clienteSeleccionado = null;
                    tbxCliente.Clear();
                    comboListaPrecios.SelectedIndex = 0;
                    if (!String.IsNullOrEmpty(Cache.Configuraciones.idListaPreciosPrincipal)) {
                        comboListaPrecios.SelectedValue = Int32.Parse(Cache.Configuraciones.idListaPreciosPrincipal);
                    }
                    factura.TipoPagoClienteSeleccionado = 0;
                }
            }

            // Both selection events of the search control end in SeleccionarCliente, then focus
            // moves to the product code.
            ControlBuscadorClientes buscadorClientes = new ControlBuscadorClientes(tbxCliente.Text);
            Popup popup = Util.CrearPopup("Buscar Cliente", Util.PopupMaxWidth * 0.8, Util.PopupMaxHeight * 0.8, buscadorClientes, false, false);
            buscadorClientes.ObjetoSeleccionado += new EventHandler<GenericEventArgs<Cliente>>(controlClientesRegistrados_ItemSelected);
            buscadorClientes.clienteHallado += new EventHandler<GenericEventArgs<Cliente>>(touchListClientes_ItemSelected);
            this.UpdateLayout();
            buscadorClientes.textoBuscar.Focus();
            buscadorClientes.Buscar(true);
            ((Window)popup).ShowDialog();
        }

        /// <summary>
        /// Customer chosen in the search list: it is selected, seña lookup included, and focus
        /// moves to the product code.
        /// </summary>
        private void touchListClientes_ItemSelected(object sender, GenericEventArgs<Cliente> e) {
            SeleccionarCliente(e.Valor, true);
            this.UpdateLayout();
            txtCodigoProducto.Focus();
        }

        /// <summary>
        /// If the creation popup closes with no customer selected, the typed name is cleared.
        /// </summary>
        private void controlBuscador_Close(object sender, GenericEventArgs<Boolean> e) {
            if (clienteSeleccionado == null) {
                tbxCliente.Clear();
            }
        }

        /// <summary>
        /// Same handling as touchListClientes_ItemSelected, for the other selection event of the
        /// customer search.
        /// </summary>
        private void controlClientesRegistrados_ItemSelected(object sender, GenericEventArgs<Cliente> e) {
            SeleccionarCliente(e.Valor, true);
            this.UpdateLayout();
            txtCodigoProducto.Focus();
        }

        /// <summary>
        /// A newly created customer is selected at once; errors are shown.
        /// </summary>
        private void controlClientes_ClienteCreado(object sender, GenericEventArgs<Cliente> e) {
            try {
                SeleccionarCliente(e.Valor, true);
            } catch (Exception exc) {
                Util.HandleException(exc);
            }
        }

        /// <summary>
        /// Applies a customer to the document: name, price list, pay type, invoice letter, señas,
        /// vendor, IIBB rate and credit information. buscarSenias false skips the active-seña
        /// prompt, which callers that already hold a seña use.
        /// </summary>
        private void SeleccionarCliente(Cliente cliente, Boolean buscarSenias) {
            // Selecting the same customer again does nothing, so the credit-note question and the
            // seña prompt are not repeated.
            if (clienteSeleccionado != null && clienteSeleccionado.id == cliente.id) {
                return;
            }

            clienteSeleccionado = cliente;
            tbxCliente.Text = cliente.razonSocial;
            factura.Cliente = cliente;

            if (cliente.idListaPrecios.HasValue) {
                comboListaPrecios.SelectedValue = cliente.idListaPrecios.Value;
                listaPreciosDeCliente = true;
            } else {
                listaPreciosDeCliente = false;
            }

            // On an invoice the customer's pay type is copied. On a credit note the user is asked
            // whether money is returned: yes gives cash, no gives CtaCte.
            if (!EsNotaCredito() && cliente.idTipoPago.HasValue) {
                factura.TipoPagoClienteSeleccionado = cliente.idTipoPago.Value;
            } else if (EsNotaCredito()) {
                factura.NCDevuelveDineroAnulaTarjetas = Util.ShowQuestion("NC", "¿La nota de crédito devuelve el dinero al cliente?", null);
                if (factura.NCDevuelveDineroAnulaTarjetas) {
                    factura.TipoPagoClienteSeleccionado = TipoPagoEnum.Efectivo.GetHashCode();
                } else {
                    factura.TipoPagoClienteSeleccionado = TipoPagoEnum.CtaCte.GetHashCode();
                }
            }

            // A condition containing responsable or factura m selects the A position in the combo;
            // any other, or none, selects the B position. Both positions assume combo order equals
            // enum order minus 1.
            if (cliente.CondicionFiscal != null && (cliente.CondicionFiscal.descripcion.ToLower().Contains("responsable") || cliente.CondicionFiscal.descripcion.ToLower().Contains("factura m"))) {
                this.comboTipoFactura.SelectedIndex = (TipoFacturaEnum.A.GetHashCode()) - 1;
            } else {
                this.comboTipoFactura.SelectedIndex = (TipoFacturaEnum.B.GetHashCode()) - 1;
            }

            // Señas of a previous customer are removed before the new customer's señas are
            // offered.
            QuitarSenias();

            if (Factura && buscarSenias) {
                PreguntarSeniasActivas(cliente.id);
            }

            //Si tiene uno seteado le traigo todos los datos de ese vendedor
            if (cliente.IdUsuarioVenta.HasValue) {
                this.tbxVendedor.Text = cliente.Vendedor;
                this.factura.idUsuarioVendedor = cliente.IdUsuarioVenta;
                this._idUsuarioVenta = cliente.IdUsuarioVenta;
            }

            // With the ARBA web service on and an 11-character CUIT, a non-negative first rate
            // becomes the invoice's IIBB perception rate and is shown; a negative value leaves the
            // rate unchanged.
            if (Cache.Configuraciones.UsarARBAWS && !String.IsNullOrEmpty(cliente.cuit) && cliente.cuit.Length == 11) {
                Decimal[] alicuotas = new OrquestadorClientes().GetAlicuotaARBACliente(cliente.cuit);
                if (alicuotas[0] >= 0) {
                    this.factura.alicuotaPercepcionIIBB = alicuotas[0];
                    Util.ShowInfo("Alícuota IIBB", "Alícuota de percepción IIBB del cliente: " + alicuotas[0].ToString("N2"));
                }
            }

            // Limits come from an encrypted JSON file. For a customer with a positive limit,
            // remaining credit is the limit minus the current balance, for example limit 10000 and
            // balance 4000 shows 6000. This only informs and does not block the sale.
            if (Cache.Configuraciones.ValidarSaldoCtaCteCliente) {
                List<ClienteCtaCteVO> clientesLimite = BaseUtil.GetJSONDecryptedValueFromFile<List<ClienteCtaCteVO>>(BaseUtil.ArchivoCarpetaCC("clientes_limite.txt"));
                if (clientesLimite != null) {
                    ClienteCtaCteVO ctacte = clientesLimite.Where(x => x.IdCliente == cliente.id).FirstOrDefault();
                    if (ctacte != null && ctacte.LimiteCtaCte > 0) {
                        Decimal saldoUltimoMovimiento = new OrquestadorCtaCte().ObtenerSaldo(cliente.id);
                        Util.ShowInfo("Libre Deuda", string.Format("Limite de cta. cte.: {0}Crédito Asignado: {1}{0}Credito Utilizado: {2}{0}Credito Restante: {3}{0}", Environment.NewLine, ctacte.LimiteCtaCte.ToString("C"), saldoUltimoMovimiento.ToString("C"), (ctacte.LimiteCtaCte - saldoUltimoMovimiento).ToString("C")));
                    }
                }
            }

            this.UpdateLayout();
            txtCodigoProducto.Focus();
        }

        /// <summary>
        /// Confirmar saves without printing and Imprimir saves and prints; both go through
        /// GuardarComprobante.
        /// </summary>
        private void btnConfirmar_Click(object sender, RoutedEventArgs e) {
            GuardarComprobante(false);
        }

        private void btnImprimir_Click(object sender, RoutedEventArgs e) {
            GuardarComprobante(true);
        }

        private void btnCancelar_Click(object sender, RoutedEventArgs e) {
            CancelarComprobante();
        }

        /// <summary>
        /// A yes to the first question resets the screen. For a presupuesto a no leads to a second
        /// question, and a yes there also resets.
        /// </summary>
        private void CancelarComprobante() {
            if (Util.ShowQuestion("Cancelar", string.Format("¿Desea cancelar {0}?", EsNotaCredito() ? "la nota de crédito" : EsRemito() ? "el remito" : "el comprobante"), null)) {
                ReestablecerFacturacion();
                return;
            }
            if (EsPresupuesto() && Util.ShowQuestion("Presupuesto", "¿Desea cancelar el presupuesto?", null)) {
                ReestablecerFacturacion();
            }
        }

        private void UserControl_KeyUp(object sender, KeyEventArgs e) {
            // Enter while a quantity is being entered returns focus to the code box and ends
            // handling.
            if (Util.Enter(e) && ingresandoCantidad) {
                ingresandoCantidad = false;
                txtCodigoProducto.Focus();
                return;
            }

            // Each function key runs one action; most branches also test SystemKey, which carries
            // the key when WPF reports it as a system key.
            if (e.Key == Key.F1 || e.SystemKey == Key.F1) {
                if (EsNotaCredito() && Util.ShowQuestion("Vista previa", "¿Desea ver la vista previa de la nota de crédito?", null)) {
                    ImpresionHelper.ImprimirReporteTelerikPrueba((comboTipoFactura.SelectedItem as TipoFactura).codigo, "Nota de Crédito");
                    return;
                }
                if (Factura && Util.ShowQuestion("Vista previa", "¿Desea ver la vista previa de la factura?", null)) {
                    ImpresionHelper.ImprimirReporteTelerikPrueba((comboTipoFactura.SelectedItem as TipoFactura).codigo, "Factura");
                }
            } else if (e.Key == Key.F2 || e.SystemKey == Key.F2) {
                AbrirDevoluciones();
            } else if (e.Key == Key.F4 || e.SystemKey == Key.F4) {
                GuardarComprobante(true);
            } else if (e.Key == Key.F5 || e.SystemKey == Key.F5) {
                GuardarComprobante(false);
            } else if (e.Key == Key.F6 || e.SystemKey == Key.F6) {
                BuscarCliente(true);
            } else if (e.Key == Key.F7 || e.SystemKey == Key.F7) {
                AbrirDescuentos();
            } else if (e.Key == Key.F8) {
                AbrirPagos();
            } else if (e.Key == Key.F9 || e.SystemKey == Key.F9) {
                BuscarSeniasActivas();
            } else if (e.Key == Key.F10 || e.SystemKey == Key.F10) {
                CancelarComprobante();
            } else if (e.Key == Key.F11 || e.SystemKey == Key.F11) {
                AbrirControlVendedores(true);
            } else if (e.Key == Key.F12 || e.SystemKey == Key.F12) {
                AbrirControlBuscador(txtCodigoProducto.Text.Trim());
            }
        }

        /// <summary>
        /// True unless the document is a credit note, remito or presupuesto. Debit notes are not
        /// excluded, so with EsNotaDebito set this also returns true.
        /// </summary>
        private Boolean EsFacturaComun() {
            return !EsNotaCredito() && !EsRemito() && !EsPresupuesto();
        }

        #region "Guardar comprobante"

        /// <summary>
        /// Saves the current document. Validation, numbering and type-specific saving run in order,
        /// and on success the screen resets, the next number is shown and the host events fire. Any
        /// exception is reported, with a specific message when a CAE was obtained but saving
        /// failed.
        /// </summary>
        private void GuardarComprobante(Boolean imprimir) {
            ResultadoOperacion resultado = null;
            try {
                // In demo mode the save is refused once the count of non-annulled invoices plus
                // one exceeds 51; for example 51 existing invoices give 52 and are refused.
                if (BaseUtil.EsDemo) {
                    if (GlobalEntities.Modelo.Factura.Where(f => f.fechaAnulacion == null).Count() + 1 > 51) {
                        Util.ShowWarningTopMost("Versión Demo", "La versión demo permite emitir hasta 50 comprobantes.");
                        return;
                    }
                }

                factura.Vendedor = tbxVendedor.Text;

                // For ordinary invoices a configured cash discount may be offered and applied
                // before validation, so the payment checks see the reduced total.
                if (EsFacturaComun()) {
                    decimal descuentoEfectivo = Cache.Configuraciones.DtoEfectivo;
                    if (AplicaDescuentoEfectivo(descuentoEfectivo)) {
                        AplicarDescuentoEfectivo(descuentoEfectivo);
                    }
                }

                // The number is taken from the box first. A non-printing save replaces it with
                // ObtenerNroFactura, an empty code for invoices and NC for credit notes; remitos
                // and presupuestos keep the box value.
                factura.numero = tbxNumeroFactura.Text;
                if (imprimir) {
                    factura.numero = tbxNumeroFactura.Text;
                } else if (EsFacturaComun()) {
                    factura.numero = orquestadorFacturacion.ObtenerNroFactura(string.Empty);
                } else if (EsNotaCredito()) {
                    factura.numero = orquestadorFacturacion.ObtenerNroFactura("NC");
                }

                // ValidarComprobante can also add payments and set the customer on factura, so it
                // runs before the credit-limit check reads Pagos.
                if (!ValidarComprobante(imprimir)) {
                    return;
                }

                if (EsNotaCredito()) {
                    // For the printer brand checked by EsImpresoraFiscalHasar, the letter is the
                    // enum name with NC removed, so NCB gives B, and the printer's last number for
                    // that letter is stored as the original comprobante.
                    if (EsImpresoraFiscalHasar()) {
                        string letra = Enum.GetName(typeof(TipoFacturaEnum), factura.idTipoFactura).Replace("NC", string.Empty);
                        factura.ComprobanteOriginalImpresoraFiscal = orquestadorFacturacion.ObtenerUltimoNroFacturaImpresoraFiscal(letra);
                    }
                    if (!ValidarNotaCredito()) {
                        return;
                    }
                }

                factura.Cliente = clienteSeleccionado;

                // For a CtaCte customer with a positive limit, the part not covered by other
                // payments must fit the limit. Example: total 1000, cash 300, limit 600 leaves
                // 700, which is over 600 and refused.
                int idCuentaCorriente = TipoPagoEnum.CtaCte.GetHashCode();
                if (clienteSeleccionado != null && clienteSeleccionado.idTipoPago.HasValue) {
                    if (clienteSeleccionado.idTipoPago.Value == idCuentaCorriente && clienteSeleccionado.LimiteCtaCte > 0) {
                        decimal otrosPagos = factura.Pagos.Where(p => p.IdTipoPago != idCuentaCorriente).Sum(p => p.Importe);
                        if (factura.total - otrosPagos > clienteSeleccionado.LimiteCtaCte) {
                            Util.ShowWarning("Cuenta Corriente", "El importe supera el límite de cuenta corriente del cliente.");
                            return;
                        }
                    }
                }

                factura.idUsuarioVendedor = _idUsuarioVenta;

                // With IIBB Misiones, a non-printing save drops perceptions and recalculates the
                // totals without them.
                if (Cache.Configuraciones.IIBBMisiones && !imprimir) {
                    factura.Percepciones = new Dictionary<PercepcionVO, decimal>();
                    factura.Recalcular();
                }

                // The confirmation question, listing total and payments, applies only to ordinary
                // invoices with ConfirmacionFactura on.
                if (Cache.Configuraciones.ConfirmacionFactura && EsFacturaComun() && !Util.ShowQuestion("Confirmar", ConstruirMensajeConfirmacion(), null)) {
                    return;
                }

                // resultado is assigned only if GuardarSegunTipo returns; its Sid becomes the
                // document number.
                resultado = GuardarSegunTipo(resultado, imprimir);
                solicitandoCAE = false;
                factura.numero = resultado.Sid;

                if (!Util.EvaluarResultadoOperacionSinOk(resultado, "Comprobante")) {
                    return;
                }

                // A document built from a pedido marks that pedido as invoiced with the new
                // document id.
                if (pedidoPreFacturaSeleccionado != null) {
                    orquestadorPedidos.MarcarPedidoComoFacturado(pedidoPreFacturaSeleccionado.IdPedido, resultado.Id);
                }

                // The id is kept before ReestablecerFacturacion replaces factura; the next number
                // is then fetched for the type left selected by the reset.
                nroFacturaGenerada = resultado.Id;
                ReestablecerFacturacion();

                if (EsFacturaComun()) {
                    Notify.ShowInfo("Facturación", resultado.Mensaje);
                    if (impresoraFiscal) {
                        tbxNumeroFactura.Text = orquestadorFacturacion.ObtenerNroFacturaImpresoraFiscal((comboTipoFactura.SelectedItem as TipoFactura).codigo);
                    } else {
                        tbxNumeroFactura.Text = orquestadorFacturacion.ObtenerNroFactura((comboTipoFactura.SelectedItem as TipoFactura).codigo);
                    }
                } else {
                    Notify.ShowInfo("Comprobante guardado", resultado.Mensaje);
                }

                if (OperacionExitosa != null) {
                    OperacionExitosa(this, new GenericEventArgs<int>(nroFacturaGenerada));
                }

                if (DebeCerrar != null) {
                    DebeCerrar(this, new GenericEventArgs<Boolean>(true));
                }
            } catch (Exception exc) {
                // If a CAE was obtained but resultado holds id 0, the warning shows the number and
                // CAE of the comprobante that was authorized but not saved. An exception thrown
                // inside GuardarSegunTipo leaves resultado null, so the generic handler runs.
                if (!String.IsNullOrEmpty(factura.CAE) && resultado != null && resultado.Id == 0) {
                    BaseUtil.LogException(exc);
                    Util.ShowWarning("Factura Electrónica", string.Format("Se obtuvo el CAE del comprobante {0} (CAE {1}) pero ocurrió un error al guardarlo.", factura.numero, factura.CAE));
                } else {
                    Util.HandleException(exc);
                }
            }
        }

        /// <summary>
        /// Builds the confirmation text: the total, followed by one line per payment when there are
        /// payments.
        /// </summary>
        private String ConstruirMensajeConfirmacion() {
            IList<PagoVO> pagos = factura.Pagos;
            if (pagos.Any()) {
                string detallePagos = String.Join(Environment.NewLine, pagos.Select(p => ConstruirStringTipoPago(p)));
                return String.Format("¿Confirma el comprobante por {0}?{1}{2}", factura.total.ToString("C"), Environment.NewLine, detallePagos);
            }
            return String.Format("¿Confirma el comprobante por {0}?", factura.total.ToString("C"));
        }

        private String ConstruirStringTipoPago(PagoVO pago) {
            return String.Format("Contado en {0} por un valor de {1}", ProcesarTipoPago(pago.IdTipoPago), pago.Importe.ToString("C"));
        }

        /// <summary>
        /// Maps pay type ids to text; id 1 and any id not listed read as cash.
        /// </summary>
        private String ProcesarTipoPago(int idTipoPago) {
            switch (idTipoPago) {
                case 2: return "Tarjeta de credito o debito.";
                case 3: return "Cheque.";
                case 4: return "Dinero en Cuenta.";
                case 5: return "Cuenta Corriente.";
                default: return "Efectivo.";
            }
        }

        /// <summary>
        /// Conditions short-circuit before the question is asked: the configured percentage must be
        /// positive, there must be no non-cash payment and no earlier cash discount, and the
        /// customer's default pay type must not be non-cash.
        /// </summary>
        private Boolean AplicaDescuentoEfectivo(decimal descuento) {
            return descuento > decimal.Zero && SinPagosNiDescuentosEfectivo() && !ClienteTienePagoNoEfectivo() && Util.ShowQuestion("Descuento", String.Format("¿Desea aplicar el descuento del {0}% por pago en efectivo?", descuento), null);
        }

        /// <summary>
        /// Decides only while no payment is entered: a customer whose idTipoPago is set and differs
        /// from 1 counts as paying by other means than cash.
        /// </summary>
        private Boolean ClienteTienePagoNoEfectivo() {
            if (!factura.Pagos.Any() && clienteSeleccionado != null) {
                if (clienteSeleccionado.idTipoPago.HasValue) {
                    return clienteSeleccionado.idTipoPago.Value != 1;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds the cash discount and recalculates. If the payments now exceed the total, change is
        /// recomputed from the original amounts: with originals of 1200 and a total of 900 it
        /// becomes 300, shown only when Vuelto was already above zero; the payments are then
        /// cleared.
        /// </summary>
        private void AplicarDescuentoEfectivo(decimal descuento) {
            factura.CrearDescuento(factura, TipoDescuentoEnum.Efectivo, descuento, (FacturaDetalleVO)null, Global.Usuario.id);
            ActualizarDgData();
            if (factura.TotalPagos > factura.total) {
                if (factura.Vuelto > decimal.Zero) {
                    factura.Vuelto = factura.TotalPagosImporteOriginal - factura.total;
                    Util.ShowInfo("PAGOS", String.Format(Mensajes.FormatoVuelto(), factura.Vuelto));
                }
                factura.Pagos.Clear();
            }
        }

        /// <summary>
        /// True only when the fiscal printer setting is true and the configured brand matches hasar
        /// in any letter case.
        /// </summary>
        private Boolean EsImpresoraFiscalHasar() {
            return Boolean.Parse(Cache.Configuraciones.ImpresoraFiscal) && Cache.Configuraciones.ImpresoraFiscalMarca.ToLower() == "hasar";
        }

        /// <summary>
        /// When printing, remitos and presupuestos go to the report, and invoices and credit notes
        /// go to the fiscal printer on a worker thread when impresoraFiscal is set, otherwise to
        /// the report. When not printing, a report is made only if ImprimirConF5 is on and the user
        /// agrees; otherwise shopping data may be saved.
        /// </summary>
        private void Imprimir(Boolean imprimir) {
            if (imprimir) {
                if (EsRemito() || EsPresupuesto()) {
                    ImprimirReporte();
                    return;
                }
                if (impresoraFiscal) {
                    factura.numero = tbxNumeroFactura.Text;
                    factura.esNotaDeCredito = EsNotaCredito();
                    Thread hilo = new Thread(new ParameterizedThreadStart(ImprimirEnFiscal));
                    hilo.Start(factura);
                    return;
                }
                ImprimirReporte();
                return;
            }

            if (Cache.Configuraciones.ImprimirConF5 && Util.ShowQuestion("Imprimir", "¿Desea imprimir el comprobante?", null)) {
                factura.ImpresionF5 = true;
                ImprimirReporte();
                return;
            }

            if (Cache.Configuraciones.Shoppings) {
                if (Factura || EsNotaCredito()) {
                    orquestadorFacturacion.GuardarDatosShopping(factura);
                }
            }
        }

        /// <summary>
        /// Saves factura according to its kind and returns the result. It sets the origin text, may
        /// obtain a CAE before the invoice is stored, and for invoices also prints, generates the
        /// recibo, registers payments and generates the remito. Any failed step returns its own
        /// result early.
        /// </summary>
        private ResultadoOperacion GuardarSegunTipo(ResultadoOperacion resultado, Boolean imprimir) {
            factura.DebeImprimir = imprimir;
            Boolean facturaElectronica = !String.IsNullOrEmpty(Cache.Configuraciones.FacturaElectronica) && Cache.Configuraciones.FacturaElectronica.ToLower() == "true";

            if (imprimir) {
                // With both a fiscal printer and electronic invoicing, the user picks one for this
                // save: yes turns electronic invoicing off, no turns impresoraFiscal off until
                // ReestablecerFacturacion reads the setting again.
                if (impresoraFiscal && facturaElectronica && (EsFacturaComun() || EsNotaCredito())) {
                    if (Util.ShowQuestion("Facturación", "¿Desea imprimir el comprobante en la impresora fiscal?", null)) {
                        facturaElectronica = false;
                    } else {
                        impresoraFiscal = false;
                    }
                }

                if (impresoraFiscal) {
                    factura.origen = "Fiscal";
                } else {
                    factura.origen = "Impresa";
                    // The CAE is requested before AgregarFactura, so a failed request returns
                    // before anything is saved.
                    if ((Factura || EsNotaCredito()) && facturaElectronica) {
                        ResultadoOperacion resultadoCAE = SolicitarCAE();
                        if (!Util.EvaluarResultadoOperacionSinOk(resultadoCAE, "Factura Electrónica")) {
                            return resultadoCAE;
                        }
                    }
                }
            } else {
                factura.origen = "Sin Imprimir";
            }

            if (EsFacturaComun()) {
                // Outside Argentina type 1 is always used, whatever the combo shows.
                TipoFactura tipoFactura = !EsFacturacionEnArgentina() ? orquestadorFacturacion.ObtenerTipoFactura(1).Valores : comboTipoFactura.SelectedItem as TipoFactura;
                DateTime inicio = DateTime.Now;
                resultado = orquestadorFacturacion.AgregarFactura(factura, tipoFactura, nroSucursal);
                DateTime finFactura = DateTime.Now;
                if (!Util.EvaluarResultadoOperacionSinOk(resultado, "Factura")) {
                    return resultado;
                }

                // After a successful save, a printed electronic comprobante with a CAE has that
                // CAE stored.
                if (imprimir && !String.IsNullOrEmpty(Cache.Configuraciones.FacturaElectronica) && Cache.Configuraciones.FacturaElectronica.ToLower() == "true" && !String.IsNullOrEmpty(factura.CAE)) {
                    AltaFacturaElectronica.GuardarCAE(factura);
                }

                // Order of steps: print, recibo, payments, remito. RegistrarPagos needs the recibo
                // from GenerarRecibo, so these steps cannot be swapped.
                Imprimir(imprimir);
                DateTime finImpresion = DateTime.Now;
                Recibo reciboGenerado = GenerarRecibo(resultado, imprimir, tipoFactura);
                DateTime finRecibo = DateTime.Now;
                RegistrarPagos(resultado, reciboGenerado);
                DateTime finPagos = DateTime.Now;
                ResultadoOperacionGenerica<Remito> resultadoRemito = GenerarRemito(resultado, imprimir, tipoFactura);
                DateTime finRemito = DateTime.Now;

                // Seconds for recibo, payments and remito plus save and print time. Example: save
                // 1.2, print 0.5 and 0.8 for the three documents log 0.8 and a total of 2.5.
                double segundosComprobantes = finRecibo.Subtract(finImpresion).TotalSeconds + finPagos.Subtract(finRecibo).TotalSeconds + finRemito.Subtract(finPagos).TotalSeconds;
                double segundosTotales = finFactura.Subtract(inicio).TotalSeconds + finImpresion.Subtract(finFactura).TotalSeconds + segundosComprobantes;

                // Each timing is written only while its LogOnce flag is true, and the flag is then
                // set to false, so each line is logged once while the flag stays false.
                if (Cache.LogOnce["TiempoGuardadoFactura"]) {
                    BaseUtil.LogText(String.Format("Tiempo de guardado de la factura: {0} segundos", finFactura.Subtract(inicio).TotalSeconds), false);
                    Cache.LogOnce["TiempoGuardadoFactura"] = false;
                }
                if (Cache.LogOnce["TiempoImpresionFactura"]) {
                    BaseUtil.LogText(String.Format("Tiempo de impresión de la factura: {0} segundos", finImpresion.Subtract(finFactura).TotalSeconds), false);
                    Cache.LogOnce["TiempoImpresionFactura"] = false;
                }
                if (Cache.LogOnce["TiempoComprobantesFactura"]) {
                    BaseUtil.LogText(String.Format("Tiempo de recibo, pagos y remito: {0} segundos", segundosComprobantes), false);
                    BaseUtil.LogText(String.Format("Tiempo total de la factura: {0} segundos", segundosTotales), true);
                    Cache.LogOnce["TiempoComprobantesFactura"] = false;
                }

                Boolean ticketCambioF5 = Cache.Configuraciones.f5TicketCambio.ToLower() == "true";
                // Documents printed on the fiscal printer are not sent on by EnviarAColppy.
                if (factura.origen != "Fiscal") {
                    EnviarAColppy();
                }

                // The change-ticket question shows a reprint button bound to the remito; it is
                // asked only when manejarTicketCambio is true and the save printed or
                // f5TicketCambio is true.
                if (Boolean.Parse(Cache.Configuraciones.manejarTicketCambio) && (imprimir || ticketCambioF5) && Util.ShowQuestion("Ticket de Cambio", "¿Desea imprimir el ticket de cambio?", new BotonTicketCambio(resultadoRemito.Valores, "Reimprimir"))) {
                    ImprimirTicketCambio(resultadoRemito);
                }

                // Señas used by this invoice are linked to its new id.
                ActualizarSenias(resultado.Id);
            } else if (EsNotaCredito()) {
                // A credit note stores whether it is in favour of the customer, is saved with the
                // combo's type, then printed, and its payments are registered without a recibo.
                factura.EsNCAFavor = EsNCAFavor();
                resultado = orquestadorFacturacion.AgregarFactura(factura, comboTipoFactura.SelectedItem as TipoFactura, nroSucursal);
                if (!Util.EvaluarResultadoOperacionSinOk(resultado, "Nota de Crédito")) {
                    return resultado;
                }

                if (imprimir && !String.IsNullOrEmpty(Cache.Configuraciones.FacturaElectronica) && Cache.Configuraciones.FacturaElectronica.ToLower() == "true" && !String.IsNullOrEmpty(factura.CAE)) {
                    AltaFacturaElectronica.GuardarCAE(factura);
                }

                Imprimir(imprimir);
                new OrquestadorPagos().RegistrarPagosDesdeFactura(factura, resultado.Id, null, true);
                if (factura.origen != "Fiscal") {
                    EnviarAColppy();
                }
            } else if (EsRemito()) {
                // A remito may discount stock if configured and confirmed; the saved number and
                // date are copied back to factura, and the next remito number is shown.
                OrquestadorRemitos orquestadorRemitos = new OrquestadorRemitos();
                Boolean descuentaStock = Cache.Configuraciones.RemitoDescuentaStock && Util.ShowQuestion("Stock", "¿Desea descontar el stock con el remito?", null);
                ResultadoOperacionGenerica<Remito> resultadoRemito = orquestadorRemitos.GenerarRemitoDesdeFactura(factura, null, descuentaStock);
                resultado = resultadoRemito;
                if (!Util.EvaluarResultadoOperacionSinOk(resultado, "Remito") || resultadoRemito.Valores == null) {
                    return resultado;
                }

                Remito remito = resultadoRemito.Valores;
                Imprimir(imprimir);
                factura.numero = remito.numero;
                factura.fecha = remito.fecha;
                tbxNumeroFactura.Text = orquestadorRemitos.ObtenerNroRemito();
            } else if (EsPresupuesto()) {
                // The IVA rate passed to AgregarPresupuesto is the default rate unless F5SinIVA
                // applies.
                Boolean descuentaStock = Cache.Configuraciones.RemitoDescuentaStock && Util.ShowQuestion("Stock", "¿Desea descontar el stock con el presupuesto?", null);
                decimal iva = Cache.IvaDefault;
                // With F5SinIVA, "IVAMitad" halves the default rate and "IVACero" uses zero.
                // Example: a default of 21 becomes 10.5 or 0.
                if (Cache.Configuraciones.F5SinIVA && factura.IVAFactura != IVAEnum.IVACompleto) {
                    iva = factura.IVAFactura == IVAEnum.IVAMitad ? Cache.IvaDefault / 2 : decimal.Zero;
                }

                resultado = orquestadorPresupuestos.AgregarPresupuesto(factura, iva, comboTipoFactura.SelectedItem as TipoFactura, nroSucursal, descuentaStock);

                // A non-printed presupuesto for a customer with an e-mail becomes a PDF-only
                // print, with EnviarEmail set from the user's answer.
                if (!imprimir && factura.Cliente != null && !String.IsNullOrEmpty(factura.Cliente.email)) {
                    factura.EnviarEmail = Util.ShowQuestionTopMost("Presupuesto", String.Format("¿Desea enviar el presupuesto por e-mail a {0}?", factura.Cliente.email), null);
                    factura.SoloPDF = true;
                    imprimir = true;
                }

                Imprimir(imprimir);
                tbxNumeroFactura.Text = orquestadorPresupuestos.ObtenerNroPresupuesto();
            }

            return resultado;
        }

        /// <summary>
        /// With UsarColppy on, factura is handed to ColppyAPI.GenerarComprobante on a new thread,
        /// and the save goes on without waiting for it.
        /// </summary>
        private void EnviarAColppy() {
            if (Cache.Configuraciones.UsarColppy) {
                Thread hilo = new Thread(new ParameterizedThreadStart(ElleVex.Modelo.Colppy.ColppyAPI.GenerarComprobante));
                hilo.Start(factura);
            }
        }

        /// <summary>
        /// Requests a CAE for factura when the region uses electronic invoicing and stores the CAE,
        /// its expiry and the QR data on it. Missing CUIT or point of sale, or any exception in the
        /// request, returns an error result.
        /// </summary>
        private ResultadoOperacion SolicitarCAE() {
            if (OrquestadorRegionalizacion.FacturaElectronica()) {
                // A failed token check is only logged; the request still runs and any failure
                // comes back through the catch below.
                if (!PedidoToken.ValidarToken()) {
                    BaseUtil.LogText("No se pudo obtener el ticket de acceso de AFIP.", true);
                }

                if (String.IsNullOrEmpty(Cache.Configuraciones.cuit) || String.IsNullOrEmpty(Cache.Configuraciones.PuntoDeVenta)) {
                    Util.ShowWarning("Factura Electrónica", "Debe configurar el CUIT y el punto de venta para emitir comprobantes electrónicos.");
                    return new ResultadoOperacion(true, "Debe configurar el CUIT y el punto de venta para emitir comprobantes electrónicos.", new ApplicationException("Debe configurar el CUIT y el punto de venta para emitir comprobantes electrónicos."));
                }

                try {
                    AltaFacturaElectronica facturaElectronica = new AltaFacturaElectronica();
                    solicitandoCAE = true;
                    string qr, qrBase64SVG;
                    // The CUIT is parsed as a long after dashes are removed and the point of sale
                    // as an int; non-numeric settings throw and become an error result.
                    AFIP.wsfe1.FECAEDetResponse respuesta = facturaElectronica.SolicitarCAE(PedidoToken.FEToken(), PedidoToken.FESign(), long.Parse(Cache.Configuraciones.cuit.Replace("-", string.Empty)), int.Parse(Cache.Configuraciones.PuntoDeVenta), factura, out qr, out qrBase64SVG, 1, null, null, null);
                    solicitandoCAE = false;
                    if (respuesta != null) {
                        factura.CAE = respuesta.CAE;
                        factura.CAEVto = respuesta.CAEFchVto;
                        factura.QR = qr;
                        factura.QRBase64SVG = qrBase64SVG;
                    }
                } catch (Exception exc) {
                    BaseUtil.LogException(exc);
                    return new ResultadoOperacion(true, "Error al solicitar el CAE: " + exc.Message, exc);
                }
            }
            // Also returned when the region does not use electronic invoicing, so callers continue
            // without a CAE.
            return new ResultadoOperacion("OK");
        }

        /// <summary>
        /// True when no payment has an id above 1, which here counts as non-cash, and no cash-type
        /// discount exists yet.
        /// </summary>
        private Boolean SinPagosNiDescuentosEfectivo() {
            if (!factura.Pagos.Where(p => p.IdTipoPago > 1).Any()) {
                if (factura.Descuentos != null) {
                    return !factura.Descuentos.Where(d => d.Tipo == TipoDescuentoEnum.Efectivo).Any();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks a credit note before saving: NCA needs a customer, and a refund the drawer cannot
        /// cover is refused.
        /// </summary>
        private Boolean ValidarNotaCredito() {
            if (factura.idTipoFactura == TipoFacturaEnum.NCA.GetHashCode()) {
                if (!factura.idCliente.HasValue) {
                    Util.ShowWarning("Nota de Crédito A", "Debe seleccionar un cliente para emitir una nota de crédito A.");
                    return false;
                }
            }

            // A note tied to an invoice that does not return money skips the drawer check.
            if (factura.FacturaAnularNC != null && !factura.NCDevuelveDineroAnulaTarjetas) {
                return true;
            }

            decimal saldoCaja = new OrquestadorCaja().ObtenerSaldo();
            // Cash must cover the refund when there are no payments or any cash payment.
            // Example: total 800 with drawer 500 is refused.
            if ((factura.Pagos == null || factura.Pagos.Count == 0 || factura.Pagos.Where(p => p.IdTipoPago == (int)TipoPagoEnum.Efectivo).FirstOrDefault() != null) && factura.total > saldoCaja) {
                Util.ShowWarning("Caja", String.Format("El saldo de la caja ({0}) no alcanza para devolver el dinero.", saldoCaja.ToString("C")));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Prints the change ticket; any error is logged and shown, and the save is not undone.
        /// </summary>
        private void ImprimirTicketCambio(ResultadoOperacionGenerica<Remito> resultadoRemito) {
            try {
                Boolean esImpresoraFiscal = Boolean.Parse(Cache.Configuraciones.ImpresoraFiscal);
                // The report version runs when F5TicketCambioFiscal is off and either no fiscal
                // printer is set or a comandera option is on; in every other case the printer
                // command path runs.
                if (!Cache.Configuraciones.F5TicketCambioFiscal && (!esImpresoraFiscal || Cache.Configuraciones.UtilizarComandera || Cache.Configuraciones.F5Comandera || Cache.Configuraciones.F5ComanderaSoloTexto)) {
                    ImpresionHelper.ImprimirTicketCambioTelerik(resultadoRemito.Valores);
                } else {
                    orquestadorFacturacion.TicketCambio(resultadoRemito.Valores);
                }
            } catch (Exception exc) {
                BaseUtil.LogException(exc);
                Util.ShowWarning("Ticket de Cambio", "No se pudo imprimir el ticket de cambio.");
            }
        }

        /// <summary>
        /// Registers the invoice payments against the new id and the recibo that GenerarRecibo
        /// produced.
        /// </summary>
        private void RegistrarPagos(ResultadoOperacion resultado, Recibo reciboGenerado) {
            new OrquestadorPagos().RegistrarPagosDesdeFactura(factura, resultado.Id, reciboGenerado, true);
        }

        /// <summary>
        /// Generates the remito linked to the invoice id on every invoice save, discounting stock
        /// by setting. Printing is offered only when the result is fine, hacerRemito is on, the
        /// save prints or ImprimirConF5 is on, a remito came back and the type code is not FactC.
        /// </summary>
        private ResultadoOperacionGenerica<Remito> GenerarRemito(ResultadoOperacion resultado, Boolean imprimir, TipoFactura tipoFactura) {
            ResultadoOperacionGenerica<Remito> resultadoRemito = new OrquestadorRemitos().GenerarRemitoDesdeFactura(factura, resultado.Id, Cache.Configuraciones.RemitoDescuentaStock);
            if (Util.EvaluarResultadoOperacionSinOk(resultadoRemito, "Remito") && hacerRemito) {
                if (imprimir || Cache.Configuraciones.ImprimirConF5) {
                    if (tipoFactura.codigo != "FactC" && resultadoRemito.Valores != null && Util.ShowQuestion("Remito", "¿Desea imprimir el remito?", null)) {
                        try {
                            ImpresionHelper.ImprimirRemitoTelerik(resultadoRemito.Valores, null, false);
                        } catch (Exception exc) {
                            BaseUtil.LogException(exc);
                            Util.ShowWarning("Remito", "No se pudo imprimir el remito.");
                        }
                    }
                }
            }
            return resultadoRemito;
        }

        /// <summary>
        /// Generates the recibo for the invoice and keeps it in the recibo field. Its print
        /// question follows the same gate as the remito's, using preguntarRecibo, and a print error
        /// is logged and shown.
        /// </summary>
        private Recibo GenerarRecibo(ResultadoOperacion resultado, Boolean imprimir, TipoFactura tipoFactura) {
            ResultadoOperacionGenerica<Recibo> resultadoRecibo = new OrquestadorRecibos().GenerarReciboDesdeFactura(factura, resultado.Id);
            recibo = resultadoRecibo.Valores;
            if (Util.EvaluarResultadoOperacionSinOk(resultadoRecibo, "Recibo") && preguntarRecibo) {
                if (imprimir || Cache.Configuraciones.ImprimirConF5) {
                    if (Util.ShowQuestion("Recibo", "¿Desea imprimir el recibo?", null)) {
                        try {
                            ImpresionHelper.ImprimirReciboTelerik(resultadoRecibo.Valores, factura.Pagos.ToList());
                        } catch (Exception exc) {
                            BaseUtil.LogException(exc);
                            Util.ShowWarning("Recibo", "No se pudo imprimir el recibo.");
                        }
                    }
                }
            }
            return resultadoRecibo.Valores;
        }

        /// <summary>
        /// Checks the document before saving and returns false at the first failed rule, usually
        /// after a warning or a declined question. For invoices and credit notes it also completes
        /// payments: any uncovered remainder, or the whole total when there are no payments, is
        /// added as a payment line.
        /// </summary>
        private Boolean ValidarComprobante(Boolean imprimir) {
            if (factura.Detalles == null || factura.Detalles.Count == 0) {
                Util.ShowWarning("Comprobante", "Debe agregar productos al comprobante.");
                return false;
            }

            if (EsFacturaComun() || EsNotaCredito()) {
                // A closed drawer can be opened from here through AbrirFormularioCaja; the save
                // continues only if the drawer is open afterwards.
                if (!new OrquestadorCaja().EstaCajaAbierta()) {
                    if (Util.ShowQuestion("Caja", "La caja está cerrada. ¿Desea abrirla?", null)) {
                        if (AbrirFormularioCaja != null) {
                            AbrirFormularioCaja(this, null);
                        }
                        if (!new OrquestadorCaja().EstaCajaAbierta()) {
                            return false;
                        }
                    } else {
                        return false;
                    }
                }
            }

            // Fiscal-printed invoices and credit notes above 5000 need a customer with an 8- or
            // 11-character CUIT. Without one, the user confirms when Pagos is null or has a cash
            // line; otherwise, including an empty list, only above 10000.
            if ((EsFacturaComun() || EsNotaCredito()) && imprimir && impresoraFiscal && factura.total > 5000) {
                if (clienteSeleccionado == null || String.IsNullOrEmpty(clienteSeleccionado.cuit) || clienteSeleccionado.cuit.Length != 8 && clienteSeleccionado.cuit.Length != 11) {
                    if (factura.Pagos == null || factura.Pagos.Any(p => p.IdTipoPago == TipoPagoEnum.Efectivo.GetHashCode())) {
                        if (!Util.ShowQuestion("Facturación", "El importe requiere identificar al cliente con DNI o CUIT. ¿Desea continuar?", null)) {
                            return false;
                        }
                    } else if (factura.total > 10000 && !Util.ShowQuestion("Facturación", "El importe requiere identificar al cliente con DNI o CUIT. ¿Desea continuar?", null)) {
                        return false;
                    }
                }
            }

            // Above 25000 on a fiscal print in Argentina, the user must confirm going on.
            if (imprimir && impresoraFiscal && factura.total > 25000 && OrquestadorRegionalizacion.EsFacturacionArgentina() && !Util.ShowQuestion("Atención", "El importe supera el máximo permitido para consumidor final. ¿Desea continuar?", null)) {
                return false;
            }

            // An Argentine type A invoice needs a customer.
            if (EsFacturacionEnArgentina() && EsFacturaComun() && factura.EsFacturaResponsable() && clienteSeleccionado == null) {
                Util.ShowWarning("Atención", "Debe seleccionar un cliente para emitir una factura A.");
                return false;
            }

            // Remitos and presupuestos without a customer need confirmation.
            if (EsRemito() || EsPresupuesto()) {
                if (clienteSeleccionado == null && !Util.ShowQuestion("Comprobante", "No seleccionó ningún cliente. ¿Desea continuar?", null)) {
                    return false;
                }
            }

            if (!String.IsNullOrEmpty(Cache.Configuraciones.vendedorObligatorio) && Boolean.Parse(Cache.Configuraciones.vendedorObligatorio) && String.IsNullOrEmpty(factura.Vendedor)) {
                Util.ShowWarning("Vendedor", "Debe seleccionar un vendedor.");
                return false;
            }

            // A credit note with negative lines is refused unless it is in favour of the customer.
            if (EsNotaCredito() && TieneDetallesNegativos() && !EsNCAFavor()) {
                Util.ShowWarning("Nota de Crédito", "El total de los items devueltos supera al de los items entregados.");
                return false;
            }

            if (clienteSeleccionado != null) {
                factura.idCliente = clienteSeleccionado.id;
                factura.Cliente = clienteSeleccionado;
            }

            // Only ordinary invoices check the number format in the box.
            if (EsFacturaComun() && !Util.EsCodigoFacturaValido(tbxNumeroFactura.Text)) {
                Util.ShowWarning("Atención", "El número de factura no es válido.");
                return false;
            }

            if (EsFacturaComun() || EsNotaCredito()) {
                if (Cache.Configuraciones.PagoObligatorio && !factura.Pagos.Any()) {
                    Util.ShowWarning("Atención", "Debe ingresar los pagos del comprobante.");
                    return false;
                }

                // Any remainder above zero after rounding becomes a cash line. Example: total 1000
                // with 700 paid adds 300 in cash.
                if (factura.Pagos.Any() && factura.TotalPagos < factura.total) {
                    decimal restante = factura.total - factura.TotalPagos;
                    if (BaseUtil.Round2(restante) > decimal.Zero) {
                        factura.Pagos.Add(new PagoVO() { IdTipoPago = TipoPagoEnum.Efectivo.GetHashCode(), Importe = restante });
                    }
                }

                // With no payments and no cancelled invoice, one line for the whole total is
                // added: CtaCte when the customer's pay type is CtaCte, cash otherwise.
                if (!factura.Pagos.Any() && factura.FacturaAnularNC == null) {
                    factura.Pagos.Add(new PagoVO() { IdTipoPago = factura.TipoPagoClienteSeleccionado == TipoPagoEnum.CtaCte.GetHashCode() ? TipoPagoEnum.CtaCte.GetHashCode() : TipoPagoEnum.Efectivo.GetHashCode(), Importe = factura.total });
                }
            }

            return true;
        }

        /// <summary>
        /// True only for a credit note with at least one line of negative quantity.
        /// </summary>
        private Boolean TieneDetallesNegativos() {
            if (EsNotaCredito()) {
                return factura.Detalles.Where(d => d.cantidad < decimal.Zero).Count() > 0;
            }
            return false;
        }

        /// <summary>
        /// A credit note is in favour when its positive-quantity lines outweigh its negative ones
        /// by absolute total. Example: lines of 300 and -100 give 300 against 100, so true.
        /// </summary>
        private Boolean EsNCAFavor() {
            decimal totalPositivos = factura.Detalles.Where(d => d.cantidad > decimal.Zero).Sum(d => d.total);
            decimal totalNegativos = factura.Detalles.Where(d => d.cantidad < decimal.Zero).Sum(d => d.total);
            return EsNotaCredito() && TieneDetallesNegativos() && Math.Abs(totalPositivos) > Math.Abs(totalNegativos);
        }

        #endregion

        #region "Impresoras Fiscales"

        /// <summary>
        /// Imprimir en fiscal
        /// </summary>
        private void ImprimirEnFiscal(Object _facturaObject) {
            // Runs on a worker thread with the invoice passed as object. Exceptions are logged
            // here because an unhandled exception on a worker thread ends the process.
            try {
                FacturaVO _factura = (FacturaVO)_facturaObject;
                new OrquestadorFacturacion().ImprimirFiscal(_factura);
            } catch (Exception exc) {
                BaseUtil.LogException(exc);
            }
        }

        #endregion

        /// <summary>
        /// Prints factura as a report on a new thread: presupuesto, remito or invoice, setting the
        /// description and type code the report shows.
        /// </summary>
        private void ImprimirReporte() {
            factura.ImprimirComoRemito = EsRemito();

            if (EsPresupuesto()) {
                Thread hiloPresupuesto = new Thread(new ParameterizedThreadStart(ImpresionHelper.ImprimirReporteTelerik));
                // The presupuesto and invoice report threads use STA, which WPF objects need.
                hiloPresupuesto.SetApartmentState(ApartmentState.STA);
                factura.DescripcionTipoComprobante = "PRESUPUESTO";
                factura.TipoFactura = new TipoFactura() { codigo = "X" };
                factura.PresupuestoA = factura.idTipoFactura == TipoFacturaEnum.A.GetHashCode();
                hiloPresupuesto.Start(factura);
                return;
            }

            if (EsRemito()) {
                Thread hiloRemito = new Thread(new ParameterizedThreadStart(ImpresionHelper.ImprimirRemitoTelerik));
                factura.DescripcionTipoComprobante = "REMITO";
                // Remitos print with code R for a responsable company and X otherwise.
                factura.TipoFactura = new TipoFactura() { codigo = Cache.Configuraciones.condicionFiscal.ToLower() == "responsable" ? "R" : "X" };
                hiloRemito.Start(factura);
                return;
            }

            if (Cache.Configuraciones.Shoppings) {
                orquestadorFacturacion.GuardarDatosShopping(factura);
            }

            Thread hilo = new Thread(new ParameterizedThreadStart(ImpresionHelper.ImprimirReporteTelerik));
            hilo.SetApartmentState(ApartmentState.STA);
            if (factura.ImpresionF5) {
                factura.DescripcionTipoComprobante = "Ticket";
            } else {
                factura.DescripcionTipoComprobante = "FACTURA";
            }
            hilo.Start(factura);
        }

        /// <summary>
        /// Resets the screen for a new document of the same kind: fresh factura, no customer, no
        /// recibo, no pedido, no señas, the type combo unlocked and reloaded, and the default price
        /// list back if the customer's was in use.
        /// </summary>
        private void ReestablecerFacturacion() {
            impresoraFiscal = !String.IsNullOrEmpty(Cache.Configuraciones.ImpresoraFiscal) && Boolean.Parse(Cache.Configuraciones.ImpresoraFiscal);
            // Outside Argentina type 1 is used; otherwise the combo's current value, and
            // CargarTiposFactura then resets the selection, which raises
            // comboTipoFactura_SelectionChanged on the new factura.
            int idTipoFactura = !EsFacturacionEnArgentina() ? 1 : (int)comboTipoFactura.SelectedValue;

            // IVACustom values set from the zero-IVA menu are cleared on the products before the
            // old document is dropped.
            foreach (FacturaDetalleVO detalle in factura.Detalles) {
                if (detalle.Producto != null) {
                    detalle.Producto.IVACustom = null;
                }
            }

            factura = orquestadorFacturacion.CrearFactura(idTipoFactura);
            recibo = null;

            if (Cache.Configuraciones.F5SinIVA) {
                chkF5SinIva.IsChecked = true;
            }

            dgData.ItemsSource = null;
            LimpiarTotales();
            CartelIVA21.Text = string.Empty;
            CartelIVA105.Text = string.Empty;
            txtCodigoProducto.Focus();
            clienteSeleccionado = null;
            tbxCliente.Clear();
            comboTipoFactura.IsEnabled = true;
            CargarTiposFactura();

            if (listaPreciosDeCliente) {
                comboListaPrecios.SelectedIndex = 0;
                if (!String.IsNullOrEmpty(Cache.Configuraciones.idListaPreciosPrincipal)) {
                    comboListaPrecios.SelectedValue = Int32.Parse(Cache.Configuraciones.idListaPreciosPrincipal);
                }
                listaPreciosDeCliente = false;
            }

            pedidoPreFacturaSeleccionado = null;
            factura.idsSenias = new List<int>();

            // The vendor is cleared only with ValidarSaldoCtaCteCliente on; otherwise the last
            // vendor stays for the next document.
            if (Cache.Configuraciones.ValidarSaldoCtaCteCliente) {
                _idUsuarioVenta = null;
                tbxVendedor.Text = string.Empty;
            }
        }

        private void LimpiarTotales() {
            CartelIVA21.Text = string.Empty;
            CartelIVA105.Text = string.Empty;
            textBlockSubtotal.Text = string.Empty;
            txtDescuento.Text = string.Empty;
            CartelTotal.Text = string.Empty;
            CartelCosto2do.Text = string.Empty;
        }

        /// <summary>
        /// Clears the product and quantity boxes and the selected product after a line is added or
        /// skipped.
        /// </summary>
        private void LimpiarProducto() {
            tbxCantidad.Clear();
            txtCodigoProducto.Clear();
            productoSeleccionado = null;
        }

        /// <summary>
        /// Undoes seña effects without removing lines. FacturaSenia is always cleared; when there
        /// are lines, the seña ids and discounts are cleared too and each price is set again, type
        /// A grossing up the net price, for example 100 at 21% becomes 121.
        /// </summary>
        private void QuitarSenias() {
            if (factura != null) {
                factura.FacturaSenia = null;
                if (factura.Detalles != null && ListaUtil.TieneElementos<FacturaDetalleVO>(factura.Detalles)) {
                    factura.idsSenias = new List<int>();
                    if (factura.Descuentos != null) {
                        // Discounts are matched by the text "SEÑA", as SetearDtoSenia writes it.
                        factura.Descuentos.RemoveAll(d => d.descuento.Contains("SEÑA"));
                    }
                    foreach (FacturaDetalleVO detalle in factura.Detalles) {
                        if (factura.EsFacturaResponsable()) {
                            detalle.SetPrecio(detalle.precio * (1 + detalle.iva.Value / 100), detalle.iva);
                        } else {
                            detalle.SetPrecio(detalle.precio, detalle.iva);
                        }
                        orquestadorFacturacion.ActualizarTotal(detalle);
                    }
                    ActualizarDgData();
                }
            }
        }

        #region "Operaciones con la fact en si"

        private void btnDescuento_Click(object sender, RoutedEventArgs e) {
            AbrirDescuentos();
        }

        /// <summary>
        /// Opens the discount popup for the whole document. It is refused when there are no lines
        /// or non-CtaCte payments already cover the total, and warns when payments exist.
        /// </summary>
        private void AbrirDescuentos() {
            try {
                List<FacturaDetalleVO> ListaDetalles = dgData.ItemsSource as List<FacturaDetalleVO>;
                if (ListaDetalles == null || ListaDetalles.Count == 0) {
                    Util.ShowWarning("Descuentos", "Debe seleccionar productos.");
                    return;
                }

                if (PagosCubrenTotal()) {
                    StringBuilder sb = new StringBuilder("Esta factura posee detalles que corresponden a una seña. No se puede eliminar la factura porque tiene pagos asociados de la seña.");
                    sb.Append("Debe modificar manualmente el monto de la seña pagado o eliminar manualmente la seña para continuar con la modificacion de los detalles de la factura.");
                    Util.ShowWarning("Descuentos", sb.ToString());
                    return;
                }

                if (factura.Pagos.Any()) {
                    Util.ShowWarning("Descuentos", "Estan seteados los pagos, se eliminaran los detalles de pago para que no existan problemas.");
                }

                AbrirControlDescuentos(null);
            } catch (Exception exc) {
                Util.HandleException(exc);
            }
        }

        /// <summary>
        /// True when non-CtaCte payments are above zero and cover the total. Example: total 1000
        /// with 1000 in cash is true; 1000 in CtaCte alone is false.
        /// </summary>
        private Boolean PagosCubrenTotal() {
            int idCuentaCorriente = TipoPagoEnum.CtaCte.GetHashCode();
            if (factura.total > decimal.Zero && factura.Pagos != null) {
                if (factura.Pagos.Where(p => p.IdTipoPago != idCuentaCorriente).Sum(p => p.Importe) > decimal.Zero) {
                    return factura.Pagos.Where(p => p.IdTipoPago != idCuentaCorriente).Sum(p => p.Importe) >= factura.total;
                }
            }
            return false;
        }

        /// <summary>
        /// A line that already has a UniqueDescuento is refused; a null line means a discount on
        /// the whole document. The grid refreshes after the popup closes.
        /// </summary>
        private void AbrirControlDescuentos(FacturaDetalleVO facturaDetalle) {
            if (facturaDetalle != null && facturaDetalle.UniqueDescuento != Guid.Empty) {
                Util.ShowWarning("Descuentos", "El item seleccionado ya tiene un descuento aplicado.");
                return;
            }

            ((Window)Util.CrearPopup("Descuentos", 740, 490, new ControlDescuentos(factura, facturaDetalle), false, false)).ShowDialog();
            ActualizarDgData();
            this.UpdateLayout();
            txtCodigoProducto.Focus();
        }

        private void btnPagos_Click(object sender, RoutedEventArgs e) {
            try {
                AbrirPagos();
            } catch (Exception exc) {
                Util.HandleException(exc);
            }
        }

        /// <summary>
        /// Opens the payment popup on factura. CtaCte is allowed only for invoices and credit notes
        /// with a customer, and any surcharge is added to the total before the grid refresh.
        /// </summary>
        private void AbrirPagos() {
            var dgList = dgData.ItemsSource as List<FacturaDetalleVO>;
            if (dgList == null || dgList.Count == 0) {
                Util.ShowWarning("Nada para pagar", "Agregue productos antes de pagar.");
                return;
            }

            factura.PuedePagarCuentaCorriente = (EsFacturaComun() || EsNotaCredito()) && clienteSeleccionado != null;

            ControlDetallesPago controlDetallesPago = new ControlDetallesPago(factura);
            ((Window)Util.CrearPopup("PAGOS", 800, Util.PopupMaxHeight, controlDetallesPago, false, false)).ShowDialog();

            factura.total = factura.total + factura.ImporteRecargo;

            ActualizarDgData();
            this.UpdateLayout();
            txtCodigoProducto.Focus();
        }

        /// <summary>
        /// An open drawer disables the open-drawer button and enables payment methods; a closed
        /// drawer does the reverse.
        /// </summary>
        private void ActualizarCRUDButtons() {
            if (new OrquestadorCaja().EstaCajaAbierta()) {
                btnAbrirCaja.IsEnabled = false;
                btnFormasPago.IsEnabled = true;
                return;
            }
            btnAbrirCaja.IsEnabled = true;
            btnFormasPago.IsEnabled = false;
        }

        private void btnBuscarProducto_Click(object sender, RoutedEventArgs e) {
            try {
                BuscarProducto(null);
            } catch (Exception exc) {
                Util.HandleException(exc);
            }
        }

        private void btnBuscarCliente_Click(object sender, RoutedEventArgs e) {
            try {
                BuscarCliente(true);
            } catch (Exception exc) {
                Util.HandleException(exc);
            }
        }

        private void btnBuscarVendedor_Click(object sender, RoutedEventArgs e) {
            AbrirControlVendedores(true);
        }

        private void mnuDescuentoItem_Click(object sender, RoutedEventArgs e) {
            try {
                if (dgData.SelectedItem != null) {
                    FacturaDetalleVO f = dgData.SelectedItem as FacturaDetalleVO;

                    if (f.nombreProducto == "ITEM DE DONACION") {
                        Util.ShowWarning("Aviso", "No ponga el cursor en las cantidades, en su lugar presione Eliminar");
                        return;
                    }

                    AbrirControlDescuentos(f);
                } else {
                    Util.ShowWarning("Debe seleccionar un producto", "Por favor seleccione un producto, luego haga click sobre el.");
                }
            } catch (Exception exc) {
                Util.HandleException(exc);
            }
        }

        /// <summary>
        /// Sets the selected line's IVA to zero, takes its price without IVA as the new price,
        /// marks the price as custom and lets ActualizarPrecioIVA recompute with the line's price
        /// list, if any.
        /// </summary>
        private void mnuPrecioSinIVA_Click(object sender, RoutedEventArgs e) {
            try {
                if (dgData.SelectedItem != null) {
                    FacturaDetalleVO detalle = dgData.SelectedItem as FacturaDetalleVO;
                    detalle.iva = decimal.Zero;
                    detalle.Producto.IVACustom = decimal.Zero;
                    ListaPrecios listaPrecios = null;
                    if (detalle.idListaPrecio.HasValue) {
                        listaPrecios = Cache.GetListas().Where(l => l.id == detalle.idListaPrecio).FirstOrDefault();
                    }
                    detalle.SetPrecio(Convert.ToDecimal(detalle.precioSinIva), decimal.Zero);
                    detalle.PrecioCustom = true;
                    orquestadorFacturacion.ActualizarPrecioIVA(detalle, listaPrecios, factura.idTipoFactura);
                    ActualizarDgData();
                } else {
                    Util.ShowWarning("Precio sin IVA", "Por favor seleccione un producto, luego haga click sobre el.");
                }
            } catch (Exception exc) {
                Util.HandleException(exc);
            }
        }

        private void btnAbrirCaja_Click(object sender, RoutedEventArgs e) {
            if (AbrirFormularioCaja != null) {
                AbrirFormularioCaja(this, null);
            }
            ActualizarCRUDButtons();
        }

        private void btnFormasPago_Click(object sender, RoutedEventArgs e) {
            if (FormasDePagoVisivility != null) {
                FormasDePagoVisivility(this, null);
            }
            ActualizarCRUDButtons();
        }

        /// <summary>
        /// Edits the double-clicked line. Discount lines and the donation item cannot be edited;
        /// the price column, or an ITEM line on a credit note, edits the amount, the descripcion
        /// column edits the text and any other column edits the quantity.
        /// </summary>
        private void dgData_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            try {
                if (dgData.Items.Count == 0 || !Util.DobleClick(e))
                    return;

                FacturaDetalleVO f = dgData.SelectedItem as FacturaDetalleVO;
                if (f.EsDescuento) {
                    Util.ShowWarning("Aviso", "No se puede editar el valor de un descuento.");
                    return;
                }

                if (f.nombreProducto == "ITEM DE DONACION") {
                    Util.ShowWarning("Aviso", "No se puede cambiar el monto del item de donación.");
                    return;
                }

                // The column is chosen by its header text in lower case, so a renamed header
                // changes which edit runs.
                String columnToAffect = ((Microsoft.Windows.Controls.DataGrid)sender).CurrentCell.Column.Header.ToString().ToLower();
                if ((Cache.Configuraciones.CambioPrecioFacturacion && columnToAffect == "precio") || (EsNotaCredito() && f.Producto.descripcion == "ITEM")) {
                    InputWindow window = new InputWindow("Ingrese el nuevo valor del importe:", "Editar Importe Articulo", null, false);
                    if (window.ShowDialog().Value) {
                        decimal importeAEditar = Util.Parse(window.GetInputField());
                        if (importeAEditar <= 0) {
                            Util.ShowWarning("Aviso", "El precio no puede ser mayor a cero.");
                            return;
                        }

                        if (f.Producto.descripcion == "ITEM") {//Si es item setea la cantidad en 1
                            f.cantidad = 1;
                        }

                        // On type A documents, unless CambioPrecioAConIVA is on, the typed amount
                        // is net and gets IVA added. Example: 100 at 21% becomes 121; a product
                        // with no IVA uses the default rate.
                        if (this.factura.EsFacturaResponsable() && !Cache.Configuraciones.CambioPrecioAConIVA) { //Si se viene un subtotal hay q pasarlo a IVA
                            importeAEditar = importeAEditar * (1 + (f.Producto.GetIVA() ?? Cache.IvaDefault) / 100);
                        }

                        f.SetPrecio(importeAEditar, f.Producto.GetIVA());
                        f.PrecioCustom = true;
                        orquestadorFacturacion.ActualizarTotal(f);
                        ActualizarDgData();
                        this.UpdateLayout();
                        txtCodigoProducto.Focus();
                    }
                    return;
                }

                if (Cache.Configuraciones.CambioPrecioFacturacion && columnToAffect == "descripcion") {
                    var window = new InputWindow("Ingrese la nueva descripcion del item:", "Editar Descripcion Del Producto", null, false);
                    if (window.ShowDialog().Value) {
                        f.descripcion = window.GetInputField();
                        ActualizarDgData();
                    }
                    return;
                }

                // Quantities must be above zero; the line total is recalculated before the grid
                // refresh.
                InputWindow d = new InputWindow("Ingrese la nueva cantidad:", "Editar Articulo", null, false);
                if (d.ShowDialog().Value) {
                    decimal cant = Util.Parse(d.GetInputField());
                    if (cant <= 0) {
                        Util.ShowWarning("Aviso", "La cantidad no puede ser mayor a cero.");
                        return;
                    }

                    f.cantidad = cant;
                    orquestadorFacturacion.ActualizarTotal(f);
                    ActualizarDgData();
                    this.UpdateLayout();
                    txtCodigoProducto.Focus();
                }

            } catch (Exception exc) {
                Util.HandleException(exc);
            }
        }

        private void btnSenia_Click(object sender, RoutedEventArgs e) {
            BuscarSeniasActivas();
        }

        /// <summary>
        /// Removes the selected lines after confirmation, one by one through EliminarDetalle.
        /// </summary>
        private void btnEliminar_Click(object sender, RoutedEventArgs e) {
            try {
                String titulo = EsPresupuesto() ? "Presupuesto" : "Factura";

                if (dgData.SelectedItems.Count == 0) {
                    Util.ShowWarning(titulo, "Seleccione elementos para eliminar.");
                    return;
                }

                if (dgData.SelectedItems.Count == 1) {
                    if (Util.ShowQuestion(titulo, "¿Desea eliminar el elemento seleccionado?", null)) {
                        EliminarDetalle(dgData.SelectedItem as FacturaDetalleVO);
                        ActualizarDgData();
                    }
                } else if (dgData.SelectedItems.Count > 1) {
                    if (Util.ShowQuestion(titulo, "¿Desea eliminar los elementos seleccionados?", null)) {
                        List<FacturaDetalleVO> seleccionados = new List<FacturaDetalleVO>();
                        // The selection is copied first because EliminarDetalle rebinds the grid,
                        // which changes SelectedItems while they are being walked.
                        foreach (Object o in dgData.SelectedItems) {
                            seleccionados.Add(o as FacturaDetalleVO);
                        }
                        foreach (FacturaDetalleVO f in seleccionados) {
                            EliminarDetalle(f);
                        }
                        ActualizarDgData();
                    }
                }
            } catch (Exception exc) {
                Util.HandleException(exc);
            }
        }

        #endregion

        #region "Ayudas"

        private void lnkClientes_Click(object sender, RoutedEventArgs e) {
            Util.ShowInfo("Clientes", ManualDeAyudaVentaProductos.GetInfoClientes());
        }

        private void lnkVendedores_Click(object sender, RoutedEventArgs e) {
            Util.ShowInfo("Vendedores", ManualDeAyudaVentaProductos.GetInfoVendedores());
        }

        private void lnkListaPrecios_Click(object sender, RoutedEventArgs e) {
            Util.ShowInfo("Listas de Precios", ManualDeAyudaVentaProductos.GetInfoListaPrecios());
        }

        private void lnkProductos_Click(object sender, RoutedEventArgs e) {
            Util.ShowInfo("Productos", ManualDeAyudaVentaProductos.GetInfoProductos());
        }

        private void lnkPagos_Click(object sender, RoutedEventArgs e) {
            Util.ShowInfo("Pagos", ManualDeAyudaVentaProductos.GetInfoPagos());
        }

        private void lnkSenias_Click(object sender, RoutedEventArgs e) {
            Util.ShowInfo("Señas", ManualDeAyudaVentaProductos.GetInfoSenias());
        }

        private void lnkDevoluciones_Click(object sender, RoutedEventArgs e) {
            Util.ShowInfo("Devoluciones", ManualDeAyudaVentaProductos.GetInfoDevoluciones());
        }

        private void lnkDescuentos_Click(object sender, RoutedEventArgs e) {
            Util.ShowInfo("Descuentos", ManualDeAyudaVentaProductos.GetInfoDescuentos());
        }

        private void lnkConfirmar_Click(object sender, RoutedEventArgs e) {
            Util.ShowInfo("Confirmar", ManualDeAyudaVentaProductos.GetInfoConfirmar());
        }

        private void lnkAyudaNotaCredito_Click(object sender, RoutedEventArgs e) {
            Util.ShowInfoScroll("Nota de Crédito", ManualDeAyudaFacturacion.GetInfoNotaCredito());
        }

        #endregion

        // Operaciones con vendedores

        private void tbxVendedor_KeyUp(object sender, KeyEventArgs e) {
            try {
                // Backspace, Delete or any key other than Enter and F11 drops the resolved vendor
                // id, so edited text must be resolved again with Enter or F11; Backspace and
                // Delete also empty the box.
                if (e.Key == Key.Back || e.Key == Key.Delete || !Util.Enter(e) && e.Key != Key.F11) {
                    _idUsuarioVenta = null;
                    factura.idUsuarioVendedor = null;

                    if (e.Key == Key.Back || e.Key == Key.Delete) {
                        tbxVendedor.Clear();
                    }
                }
            } catch (Exception exc) {
                Util.HandleException(exc);
            }
        }

        private void tbxVendedor_KeyDown(object sender, KeyEventArgs e) {
            try {
                // Enter or F11 with text resolves the vendor; Enter with an empty box moves on to
                // the price list.
                if ((Util.Enter(e) || e.Key == Key.F11) && !String.IsNullOrEmpty(tbxVendedor.Text)) {
                    AbrirControlVendedores(false);
                } else if (Util.Enter(e)) {
                    e.Handled = true;
                    comboListaPrecios.Focus();
                }
            } catch (Exception exc) {
                Util.HandleException(exc);
            }
        }

        private void tbxCliente_KeyDown(object sender, KeyEventArgs e) {
            try {
                // Enter or F6 looks up the typed customer without forcing the search popup.
                if (Util.Enter(e) || e.Key == Key.F6) {
                    BuscarCliente(false);
                }
            } catch (Exception exc) {
                Util.HandleException(exc);
            }
        }

        private void tbxCliente_KeyUp(object sender, KeyEventArgs e) {
            try {
                // Same rule as the vendor box: editing drops the selected customer, restores the
                // default price list and clears the customer pay type.
                if (e.Key == Key.Back || e.Key == Key.Delete || !Util.Enter(e) && e.Key != Key.F6) {
                    clienteSeleccionado = null;

                    if (e.Key == Key.Back || e.Key == Key.Delete) {
                        tbxCliente.Clear();
                    }
                    comboListaPrecios.SelectedIndex = 0;
                    if (!String.IsNullOrEmpty(Cache.Configuraciones.idListaPreciosPrincipal)) {
                        comboListaPrecios.SelectedValue = Int32.Parse(Cache.Configuraciones.idListaPreciosPrincipal);
                    }
                    this.factura.TipoPagoClienteSeleccionado = 0;
                }
            } catch (Exception exc) {
                Util.HandleException(exc);
            }
        }

        /// <summary>
        /// The first Enter opens the drop-down and the next moves focus to the product code,
        /// switching through _usingDbIo.
        /// </summary>
        private void comboListaPrecios_KeyDown(object sender, KeyEventArgs e) {
            if (Util.Enter(e)) {
                if (_usingDbIo) {
                    comboListaPrecios.IsDropDownOpen = true;
                    _usingDbIo = false;
                } else {
                    txtCodigoProducto.Focus();
                    _usingDbIo = true;
                }
            }
        }

        /// <summary>
        /// Enter searches the typed code; Tab jumps to the quantity box and is marked handled so
        /// default tab order doesn't move focus.
        /// </summary>
        private void txtCodigoProducto_KeyDown(object sender, KeyEventArgs e) {
            if (Util.Enter(e)) {
                try {
                    BuscarProducto(null);
                } catch (Exception exc) {
                    Util.HandleException(exc);
                }
            } else if (e.Key == Key.Tab) {
                tbxCantidad.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Tab from quantity returns to the product code when the box is empty or holds a number;
        /// Tab is always marked handled.
        /// </summary>
        private void tbxCantidad_KeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Tab) {
                decimal d;
                if (tbxCantidad.Text.Trim().Length == 0 || decimal.TryParse(tbxCantidad.Text, out d)) {
                    this.UpdateLayout();
                    txtCodigoProducto.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enter or Tab with a number returns focus to the code box; F12 opens the product search
        /// with the current code.
        /// </summary>
        private void tbxCantidad_KeyUp(object sender, KeyEventArgs e) {
            if (Util.Enter(e, tbxCantidad) || e.Key == Key.Tab) {
                decimal d;
                if (decimal.TryParse(tbxCantidad.Text, out d)) {
                    txtCodigoProducto.Focus();
                    return;
                }
            }
            if (e.Key == Key.F12) {
                AbrirControlBuscador(txtCodigoProducto.Text.Trim());
            }
        }

        /// <summary>
        /// Applies the chosen type to factura and shows that kind's next number. A or NCA requires
        /// a customer whose condition is responsable or factura m; otherwise the combo falls back
        /// to index 1.
        /// </summary>
        private void comboTipoFactura_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            try {
                TipoFactura tipoFact = (TipoFactura)e.AddedItems[0];
                if (tipoFact.id == TipoFacturaEnum.A.GetHashCode() ||
                    tipoFact.id == TipoFacturaEnum.NCA.GetHashCode()) {

                    if (factura.Cliente == null) {
                        Util.ShowWarning("Aviso", "Por favor, seleccione un cliente para poder emitir una factura A.");
                        // The handler is unhooked while reverting, since setting SelectedIndex
                        // would raise SelectionChanged and enter this method again.
                        comboTipoFactura.SelectionChanged -= new SelectionChangedEventHandler(comboTipoFactura_SelectionChanged);
                        comboTipoFactura.SelectedIndex = 1;
                        comboTipoFactura.SelectionChanged += new SelectionChangedEventHandler(comboTipoFactura_SelectionChanged);
                        return;
                    }

                    if (factura.Cliente.CondicionFiscal != null &&
                        !factura.Cliente.CondicionFiscal.descripcion.ToLower().Contains("responsable") &&
                        !factura.Cliente.CondicionFiscal.descripcion.ToLower().Contains("factura m")) {

                        Util.ShowWarning("Aviso", "El cliente seleccionado no es de condición fiscal de responsable inscripto.");
                        comboTipoFactura.SelectionChanged -= new SelectionChangedEventHandler(comboTipoFactura_SelectionChanged);
                        comboTipoFactura.SelectedIndex = 1;
                        comboTipoFactura.SelectionChanged += new SelectionChangedEventHandler(comboTipoFactura_SelectionChanged);
                        return;
                    }
                }

                // The number source depends on the kind: the fiscal printer or stored numbering
                // for invoices and credit notes, and separate numbering for presupuestos and
                // remitos.
                factura.idTipoFactura = tipoFact.id;

                if (EsFacturaComun() || EsNotaCredito()) {
                    if (impresoraFiscal) {
                        tbxNumeroFactura.Text = orquestadorFacturacion.ObtenerNroFacturaImpresoraFiscal(tipoFact.codigo);
                    } else {
                        tbxNumeroFactura.Text = orquestadorFacturacion.ObtenerNroFactura(tipoFact.codigo);
                    }
                } else if (EsPresupuesto()) {
                    tbxNumeroFactura.Text = orquestadorPresupuestos.ObtenerNroPresupuesto();
                } else if (EsRemito()) {
                    tbxNumeroFactura.Text = new OrquestadorRemitos().ObtenerNroRemito();
                }

                ActualizarVisibilidadIVA();

            } catch (Exception exc) {
                Util.HandleException(exc);
            }
        }

        /// <summary>
        /// Without forcing and with text typed, a single matching vendor is taken directly;
        /// otherwise the selection popup opens and vendedores_ObtenerVendedor applies the choice.
        /// </summary>
        private void AbrirControlVendedores(Boolean forzarSeleccion) {
            try {
                if (!forzarSeleccion && this.tbxVendedor.Text.Trim().Length > 0) {
                    List<Vendedor> vendedores = (new OrquestadorVendedores()).ObtenerVendedores(this.tbxVendedor.Text.Trim()).Valores;
                    if (vendedores.Count == 1) {
                        _idUsuarioVenta = vendedores[0].idUsuario;
                        tbxVendedor.Text = vendedores[0].nombre;
                        txtCodigoProducto.Focus();
                        return;
                    }
                }

                ControlSeleccionarVendedor controlVendedores = new ControlSeleccionarVendedor(factura);
                controlVendedores.ObtenerVendedor += vendedores_ObtenerVendedor;
                ((Window)Util.CrearPopup("Seleccionar Vendedor", 320, 345, controlVendedores, false, false)).ShowDialog();
                this.UpdateLayout();
                txtCodigoProducto.Focus();
            } catch (Exception exc) {
                Util.HandleException(exc);
            }
        }

        /// <summary>
        /// Puts the chosen vendor's name in the box and its user id on the document.
        /// </summary>
        private void vendedores_ObtenerVendedor(object sender, GenericEventArgs<Vendedor> e) {
            tbxVendedor.Text = e.Valor.nombre;
            factura.idUsuarioVendedor = e.Valor.idUsuario;
            _idUsuarioVenta = e.Valor.idUsuario;
        }

        /// <summary>
        /// Copies a presupuesto into the invoice: lines, line and general discounts, customer, type
        /// and vendor, then locks the type combo.
        /// </summary>
        public void CargarPresupuesto(PresupuestoVO presupuestoVO) {

            factura.Descuentos = new List<DescuentoVO>();

            factura.idTipoFactura = presupuestoVO.idTipoPresupuesto;
            factura.vieneDePresupuesto = true;

            // A presupuesto with no IVA amounts unchecks the F5 without-IVA box.
            if (presupuestoVO.importeIva + presupuestoVO.importeIva105 == decimal.Zero) {
                chkF5SinIva.IsChecked = false;
            }

            foreach (PresupuestoDetalleVO presuDetalle in presupuestoVO.Detalles) {
                decimal precioConIVA = presuDetalle.precio;
                if (presupuestoVO.idTipoPresupuesto == TipoFacturaEnum.A.GetHashCode()) {
                    // Type A presupuestos store net prices, which are grossed up here: 100 at 21%
                    // becomes 121.
                    precioConIVA *= (1 + presuDetalle.Producto.GetIVA().Value / 100);
                }
                FacturaDetalleVO factDetalle = orquestadorFacturacion.CrearFacturaDetalle(presuDetalle.cantidad, presuDetalle.descripcion, factura, presuDetalle.nombreProducto, precioConIVA, presuDetalle.Producto, false, presuDetalle.Producto.descripcion, null, presuDetalle.Producto.GetIVA(), null);
                // Line discounts are carried over with their UniqueDescuento, so the new line
                // keeps its link to them.
                if (presuDetalle.Descuentos != null && presuDetalle.Descuentos.Count > 0) {
                    factDetalle.UniqueDescuento = presuDetalle.UniqueDescuento;
                    factura.Descuentos.AddRange(presuDetalle.Descuentos);
                }
            }

            factura.Cliente = presupuestoVO.Cliente;
            clienteSeleccionado = presupuestoVO.Cliente;

            //Para sumarle los descuento que hayamos puesto
            if (presupuestoVO.Descuentos != null) {
                // General discounts are those with product id 0.
                if (presupuestoVO.Descuentos.Where(ff => ff.idProducto == 0).Count() > 0) {
                    factura.Descuentos.AddRange(presupuestoVO.Descuentos.Where(dd => dd.idProducto == 0));
                }
            }

            if (factura.Cliente != null) {
                tbxCliente.Text = factura.Cliente.razonSocial;
            }

            // The type is set from the presupuesto before the combo is locked; if a customer is
            // required, the combo handler checks the copied customer.
            comboTipoFactura.SelectedValue = presupuestoVO.idTipoPresupuesto;

            comboTipoFactura.IsEnabled = false;
            if (presupuestoVO.idUsuarioVenta > 0) {
                Vendedor v = (new OrquestadorVendedores()).GetByIdUsuario(presupuestoVO.idUsuarioVenta);
                if (v != null) {
                    factura.idUsuarioVendedor = v.idUsuario;
                    _idUsuarioVenta = v.idUsuario;
                    tbxVendedor.Text = v.nombre;
                }
            }

            ActualizarDgData();
            LimpiarProducto();

            txtCodigoProducto.Focus();
        }

        /// <summary>
        /// Focuses the product code once loaded; any error from Focus is ignored.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            try {
                txtCodigoProducto.Focus();
            } catch {
            }
        }

        #region "Click Seña"

        /// <summary>
        /// Links each seña used by the document to the saved invoice id; with no señas nothing
        /// happens.
        /// </summary>
        private void ActualizarSenias(int idFactura) {
            if (factura.idsSenias == null || factura.idsSenias.Count == 0) {
                return;
            }
            foreach (int idSenia in factura.idsSenias) {
                new OrquestadorSenia().ActualizarSenia(idSenia, idFactura);
            }
        }

        /// <summary>
        /// Opens the seña popup for the current customer, but only while the drawer is open. Its
        /// events either add señas to this invoice or reset the screen after a seña payment.
        /// </summary>
        private void BuscarSeniasActivas() {
            try {
                if (!new OrquestadorCaja().EstaCajaAbierta()) {
                    Util.ShowWarning("Seña", "El cliente seleccionado tiene seña pero usted no puede tomarla debido a que la caja está cerrada.");
                    return;
                }

                factura.Cliente = clienteSeleccionado;

                controlSenia = new ControlSenia(factura);
                Window popup = (Window)Util.CrearPopup("Señas", Util.PopupMaxWidth, Util.PopupMaxHeight, controlSenia, false, false);
                popup.Closing += new CancelEventHandler(controlSenia_Closing);
                controlSenia.MontoIngresado += new EventHandler<GenericEventArgs<bool>>(controlSenia_OkSearch);
                controlSenia.NuevaSenia += new EventHandler<GenericEventArgs<List<SeniaVO>>>(BuscarSenia);
                this.UpdateLayout();
                popup.ShowDialog();

            } catch (Exception exc) {
                Util.HandleException(exc);
            }
        }

        /// <summary>
        /// When the popup has changes, the question is asked on odd Closing counts, and a no
        /// cancels the close; on even counts the previous answer is reused.
        /// </summary>
        void controlSenia_Closing(object sender, CancelEventArgs e) {
            contadorClosingControlSenia++;
            if (controlSenia.HayCambios) {
                if (contadorClosingControlSenia % 2 != 0) {
                    if (!Util.ShowQuestion("Seña", "¿Desea cobrar la seña? Haga clic en 'No' si desea continuar con la facturación de la seña.", null)) {
                        backControlSeniaByOk = true;
                    } else {
                        backControlSeniaByOk = false;
                    }
                }
                e.Cancel = backControlSeniaByOk;
            }
        }

        /// <summary>
        /// Opens the seña search for the current customer; chosen señas come back through
        /// BuscarSenia.
        /// </summary>
        private void AbrirBuscadorSenias() {
            try {
                factura.Cliente = clienteSeleccionado;
                ControlBuscadorSenias buscadorSenias = new ControlBuscadorSenias(factura);
                Popup popup = Util.CrearPopup("Buscar Señas", Util.PopupMaxWidth, Util.PopupMaxHeight, buscadorSenias, false, false);
                buscadorSenias.Desde(new EventHandler<GenericEventArgs<List<SeniaVO>>>(BuscarSenia));
                this.UpdateLayout();
                ((Window)popup).ShowDialog();
            } catch (Exception exc) {
                Util.HandleException(exc);
            }
        }

        /// <summary>
        /// After a seña amount is entered in the popup, the invoice screen is reset and cleared.
        /// </summary>
        void controlSenia_OkSearch(object sender, GenericEventArgs<bool> e) {
            ReestablecerFacturacion();
            LimpiarProducto();
            LimpiarTotales();
        }

        /// <summary>
        /// Adds each seña received from a search or the seña popup.
        /// </summary>
        private void BuscarSenia(object sender, GenericEventArgs<List<SeniaVO>> e) {
            foreach (SeniaVO senia in e.Valor) {
                AgregarSenia(senia);
            }
        }

        /// <summary>
        /// Adds one seña: repeats are refused, its customer is selected without the seña prompt,
        /// products not already on the invoice are added with the seña's quantities, and its prices
        /// and discount are applied.
        /// </summary>
        private void AgregarSenia(SeniaVO senia) {
            if (factura.idsSenias != null) {
                if (factura.idsSenias.Contains(senia.id.Value)) {
                    Util.ShowWarning("Aviso", "La seña seleccionada ya fue agregada.");
                    return;
                }
            }

            SeleccionarCliente(new OrquestadorClientes().ObtenerCliente(senia.idCliente.Value).Valores, false);

            foreach (SeniaProductoVO seniaProducto in orquestadorSenia.GetProductosByIdSenia(senia.id.Value)) {
                // A product already on the invoice is not added again, so its existing quantity is
                // kept.
                if (!factura.Detalles.Where(d => d.idProducto == seniaProducto.Producto.id).Any()) {
                    tbxCantidad.Text = seniaProducto.Cantidad.ToString();
                    AbrirControlBuscador(seniaProducto.Producto, null);
                }
            }

            tbxCantidad.Text = string.Empty;
            AplicarPreciosSenia(senia);

            if (factura.idsSenias == null) {
                factura.idsSenias = new List<int>();
            }
            factura.idsSenias.Add(senia.id.Value);
        }

        /// <summary>
        /// When the seña has an invoice of its own, each matching line takes that invoice's price;
        /// SetearDtoSenia then adds the seña discount and the grid refreshes.
        /// </summary>
        private void AplicarPreciosSenia(SeniaVO senia) {
            try {
                int? idFacturaSenia = orquestadorSenia.ObtenerSeniaById(senia.id.Value).idFactura;
                if (idFacturaSenia.HasValue && idFacturaSenia.Value > 0) {
                    factura.FacturaSenia = orquestadorFacturacion.ObtenerFacturaConDetalles(idFacturaSenia.Value);
                    foreach (FacturaDetalle detalleSenia in factura.FacturaSenia.Detalles) {
                        FacturaDetalleVO detalle = factura.Detalles.Where(d => d.idProducto == detalleSenia.idProducto).FirstOrDefault();
                        if (detalle != null) {
                            // For type A, a line with zero total takes net price plus IVA per
                            // unit: price 100, IVA amount 42 and quantity 2 give 121. Otherwise
                            // the net price is grossed up, 100 at 21% becoming 121.
                            if ((comboTipoFactura.SelectedItem as TipoFactura).id == TipoFacturaEnum.A.GetHashCode()) {
                                if (detalle.total == decimal.Zero) {
                                    detalle.SetPrecio(detalleSenia.precio + detalleSenia.importeIva.GetValueOrDefault() / detalle.cantidad, detalleSenia.Producto.GetIVA());
                                } else {
                                    detalle.SetPrecio(detalleSenia.precio * (1 + detalleSenia.Producto.GetIVA().Value / 100), detalleSenia.Producto.GetIVA());
                                }
                            } else {
                                detalle.SetPrecio(detalleSenia.precio, detalleSenia.Producto.GetIVA());
                            }
                            // Subtotal, total and total with discounts are set equal from quantity
                            // times price, rounded.
                            detalle.subTotal = BaseUtil.Round(detalle.cantidad * detalle.precio);
                            detalle.total = detalle.subTotal;
                            detalle.totalConDtos = detalle.subTotal;
                        }
                    }
                }

                factura.SetearDtoSenia(senia, false);
                ActualizarDgData();
            } catch (Exception exc) {
                Util.HandleException(exc);
            }
        }

        #endregion

        private void btnDevoluciones_Click(object sender, RoutedEventArgs e) {
            AbrirDevoluciones();
        }

        /// <summary>
        /// Opens the returns popup; F2 and the returns button both end here.
        /// </summary>
        private void AbrirDevoluciones() {
            try {
                ControlDevoluciones controlDevoluciones = new ControlDevoluciones();
                Popup popup = Util.CrearPopup("Devoluciones", Util.PopupMaxWidth, Util.PopupMaxHeight, controlDevoluciones, false, false);
                this.UpdateLayout();
                ((Window)popup).ShowDialog();
            } catch (Exception exc) {
                Util.HandleException(exc);
            }
        }

        /// <summary>
        /// Loads a pedido: selects its customer without the seña prompt, then adds each product id
        /// with its quantity; ids that load no product are skipped.
        /// </summary>
        private void CargarPedido(PedidoPreFacturaVO pedido) {
            SeleccionarCliente(new OrquestadorClientes().ObtenerCliente(pedido.IdCliente).Valores, false);
            Producto producto = null;
            foreach (KeyValuePair<int, int> idProductoCantidad in pedido.Productos) {
                producto = orquestadorProductos.ObtenerProducto(idProductoCantidad.Key).Valores;
                if (producto != null) {
                    tbxCantidad.Text = idProductoCantidad.Value.ToString();
                    AbrirControlBuscador(producto, null);
                }
            }
            tbxCantidad.Text = string.Empty;
        }

        /// <summary>
        /// Argentine invoicing rules apply when the regionalization service says so.
        /// </summary>
        private Boolean EsFacturacionEnArgentina() {
            return OrquestadorRegionalizacion.EsFacturacionArgentina();
        }

        /// <summary>
        /// With F5SinIVA on, the print button is enabled only while the box is checked. Type A sets
        /// the document's IVA mode from the box; other types recompute each line's price.
        /// </summary>
        private void ActualizarIVAF5() {
            try {
                if (factura != null && Cache.Configuraciones.F5SinIVA) {
                    btnImprimir.IsEnabled = chkF5SinIva.IsChecked.HasValue && chkF5SinIva.IsChecked.Value;
                    if (factura.EsFacturaResponsable()) {
                        // Unchecked gives IVACero, checked gives IVACompleto, and an indeterminate
                        // box gives IVAMitad.
                        factura.IVAFactura = !chkF5SinIva.IsChecked.HasValue ? IVAEnum.IVAMitad : !chkF5SinIva.IsChecked.Value ? IVAEnum.IVACero : IVAEnum.IVACompleto;
                    } else {
                        factura.Detalles.ForEach(new Action<FacturaDetalleVO>(ActualizarIVADetalle));
                    }
                    ActualizarDgData();
                }
            } catch (Exception exc) {
                BaseUtil.LogException(exc);
            }
        }

        private void chkF5SinIva_Click(object sender, RoutedEventArgs e) {
            ActualizarIVAF5();
        }

        /// <summary>
        /// Applies the same three-state rule to each product that has a price, then recomputes the
        /// line with the selected price list.
        /// </summary>
        private void ActualizarIVADetalle(FacturaDetalleVO eachFact) {
            if (eachFact.Producto != null) {
                if (eachFact.Producto.precio.HasValue) {
                    eachFact.Producto.IVAProducto = !chkF5SinIva.IsChecked.HasValue ? IVAEnum.IVAMitad : !chkF5SinIva.IsChecked.Value ? IVAEnum.IVACero : IVAEnum.IVACompleto;
                    orquestadorFacturacion.ActualizarPrecioIVA(eachFact, comboListaPrecios.SelectedItem as ListaPrecios, factura.idTipoFactura);
                }
            }
        }

        #endregion
    }
}
