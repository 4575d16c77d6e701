/*
 * A WPF user control that records payments against the current account (cta cte) of either a
 * cliente or a proveedor, and lists recent movements for the chosen party. The mode comes from
 * esModoProveedores. A party is set through a constructor or through a search popup, and each way
 * of setting it reloads the movements grid through CargarGrillaInicial. The Pagos button builds or
 * reuses a one-line FacturaVO for the typed amount and opens a payment-detail dialog on it. The
 * Ingresar button checks that a caja is open, saves a cta cte movement and a caja movement
 * (ingreso for clientes, egreso for proveedores), and registers the invoice's payments when it has
 * any; the saved movement's id is what Anular later voids.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Library;
using ElleVex.Modelo;
using ElleVex.Entities;
using PuntoDeVenta;
using System.Windows.Documents;
using ElleVex.Entities.ValueObjects;
using BaseLibrary;
using ElleVex.Entities.Enumerations;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlIngresoPagoCtaCte.xaml
    /// </summary>
    public partial class ControlIngresoPagoCtaCte : UserControl, IPopupChild
    {
        /// <summary>
        /// Cta cte orchestrator, created in the bool InitializeComponent overload. The apply
        /// methods declare a local OrquestadorCaja with the same name, so inside them this one is
        /// reached as this.orquestador.
        /// </summary>
        OrquestadorCtaCte orquestador;
        /// <summary>
        /// Only the field matching esModoProveedores is read. CargarGrillaInicial and Buscar
        /// dereference it, so it must be set before they run.
        /// </summary>
        Cliente clienteSeleccionado;
        Proveedor proveedorSeleccionado;

        /// <summary>
        /// Raised with null arguments after a payment has been fully registered and the form
        /// reloaded.
        /// </summary>
        public event EventHandler LimpiarCampos;
        /// <summary>
        /// Raised with null arguments only when the operator agreed to open a caja from inside
        /// Ingresar and the caja is then found open.
        /// </summary>
        public event EventHandler LimpiarCamposCliente;
        //status
        public bool esModoProveedores = false;
        /// <summary>
        /// This holds the id of the last cta cte movement entered in this control, and Anular passes
        /// it on. It stays 0 until a payment is entered here.
        /// </summary>
        int idUltimoMovimiento = 0;
        /// <summary>
        /// Built by AplicarFactura on the first Pagos click and reused by later clicks. It feeds
        /// the payment registration in the apply methods and is set back to null after a successful
        /// Ingresar.
        /// </summary>
        FacturaVO factura;

        #region Constructors

        /// <summary>
        /// The mode setup runs first because it calls the generated InitializeComponent and creates
        /// the orchestrator that the grid load in the Cliente overload needs. Exceptions from
        /// either step go to Util.HandleException instead of the caller.
        /// </summary>
        public ControlIngresoPagoCtaCte(Cliente cliente)
        {
            try
            {
            InitializeComponent(false);
            InitializeComponent(cliente);

            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// The esPago argument is what is passed on as the mode, so it sets esModoProveedores.
        /// Exceptions here reach the caller.
        /// </summary>
        public ControlIngresoPagoCtaCte(Proveedor proveedor,bool esPago)
        {
            InitializeComponent(esPago);
            InitializeComponent(proveedor);
        }

        /// <summary>
        /// No party is selected yet, so one must be picked through the search before movements can
        /// be listed or entered.
        /// </summary>
        public ControlIngresoPagoCtaCte(bool esModoProveedores)
        {
            InitializeComponent(esModoProveedores);
        }

        #endregion
        #region Event handlers


        /// <param name="esModoProveedores">true if the control will be used for proveedores, false for cliente</param>
        void InitializeComponent(bool esModoProveedores)
        {
            InitializeComponent();
            this.esModoProveedores = esModoProveedores;
            try
            {
            mainPanel.DataContext = this;
            orquestador = new OrquestadorCtaCte();
                if (this.esModoProveedores)
                {
                    labelClienteProveedor.Text = Properties.Resources.Proveedor;
                    rbCliente.Content = Properties.Resources.Pago;
                }
            if(!esModoProveedores)
                titulo.Text = App.TITULO_CTA_CTE_CLIENTE;
            else
                titulo.Text = App.TITULO_CTA_CTE_PROVEEDOR;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// The clienteHallado handler is attached before ShowDialog, so a pick made inside the
        /// modal popup reaches the Cliente overload, which stores the cliente and reloads the grid.
        /// The search runs once before the dialog opens.
        /// </summary>
        private void InitializeComponent(ControlBuscadorClientes control)
        {
            Popup window = Util.CrearPopup(App.CommonStrings.BuscadorCliente, 730d, 410d, control, false, false);
            control.clienteHallado += new EventHandler<BaseLibrary.GenericEventArgs<Cliente>>(InitializeComponent);
            UpdateLayout();
            control.textoBuscar.Focus();
            control.Buscar(true);
            window.ShowDialog();
        }

        /// <summary>
        /// Same flow for proveedores: the selection is routed to the
        /// GenericEventArgs&lt;Proveedor&gt; overload.
        /// </summary>
        private void InitializeComponent(ControlBuscadorProveedores control)
        {
            Popup window = Util.CrearPopup(OperacionesSM.CtaCteComprador.BuscarProveedor, 730d, 410d, control, false, false);
            control.AgregarEventoProveedorSeleccionado(new EventHandler<BaseLibrary.GenericEventArgs<Proveedor>>(InitializeComponent));
            UpdateLayout();
            control.txtBusqueda.Focus();
            control.LimpiarYBuscar(true);
            window.ShowDialog();
        }

        /// <summary>
        /// A null Valor leaves the current selection untouched. This path shows the proveedor's
        /// nombre, while the Proveedor overload used by the constructor shows razonSocial.
        /// </summary>
        void InitializeComponent(object sender, BaseLibrary.GenericEventArgs<Proveedor> e)
        {
            if (e.Valor != null)
            {
                proveedorSeleccionado = e.Valor;
                txtCliente.Text = e.Valor.nombre;
                CargarGrillaInicial();

            }
        }

        /// <summary>
        /// A null selection is ignored; anything else goes through the Cliente overload.
        /// </summary>
        void InitializeComponent(object sender, BaseLibrary.GenericEventArgs<Cliente> e)
        {
            if (e.Valor != null)
            {
                InitializeComponent(e.Valor);
            }
        }

        /// <summary>
        /// The cliente must not be null, because razonSocial is read right away.
        /// </summary>
        void InitializeComponent(Cliente cliente)
        {
            clienteSeleccionado = cliente;
            txtCliente.Text = cliente.razonSocial;
            CargarGrillaInicial();

        }

        /// <summary>
        /// The proveedor must not be null; its razonSocial is read before the grid loads.
        /// </summary>
        void InitializeComponent(Proveedor proveedor)
        {
            proveedorSeleccionado = proveedor;
            txtCliente.Text = proveedor.razonSocial;
            CargarGrillaInicial();

        }


        /// <summary>
        /// Cargar Grilla Inicial.
        /// </summary>
        public void CargarGrillaInicial()
        {
            // The window runs from midnight seven days before today up to the current moment.
            // fechaDesde is derived from Today before fechaHasta is replaced with Now, so the
            // lower bound has no time part and the upper bound takes in today's movements so far.
            DateTime fechaHasta, fechaDesde;
            fechaHasta = DateTime.Today;
            fechaDesde = fechaHasta.AddDays(-7d);
            fechaHasta = DateTime.Now;
            if (esModoProveedores)
            {
                var resultado = orquestador.ListarMovimientosProveedor(fechaDesde, fechaHasta, proveedorSeleccionado.id);
                // On a failed result the grid keeps the rows it already had.
                if (!Util.EvaluarResultadoOperacionSinOk(resultado, "CargarGrillaInicial(proveedor)"))
                    return;
                // ItemsSource is cleared first so the grid resets its items even when the same
                // collection instance comes back.
                dgMovimientos.ItemsSource = null; dgMovimientos.ItemsSource = resultado.Valores;
            }
            else
            {
                var resultado = orquestador.ListarMovimientos(fechaDesde, fechaHasta, clienteSeleccionado.id,true);
                if (!Util.EvaluarResultadoOperacionSinOk(resultado, "CargarGrillaInicial(cliente)"))
                    return;
                dgMovimientos.ItemsSource = null; dgMovimientos.ItemsSource = resultado.Valores;
            }

        }

        void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // CommandParameter must hold a boxed int invoice id. If no invoice matches,
                // FirstOrDefault gives null and the following Load throws, which is reported by
                // HandleException. Detalles and Descuentos are loaded before the detail control is
                // built.
                int idFactura = (int)((Hyperlink)sender).CommandParameter;
                Factura facturaSeleccionada = GlobalEntities.Modelo.Factura.Where(f => f.id == idFactura).FirstOrDefault();
                facturaSeleccionada.Detalles.Load();
                facturaSeleccionada.Descuentos.Load();
                Popup Popup = Util.CrearPopup(App.CommonStrings.VentasPuntoDeVenta.DetalleFactura, 800d, 350, new ControlDetalleFactura(facturaSeleccionada), false, false);
                Popup.ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        #region Transaction methods
        void Ingresar(decimal monto)
        {
            // The amount is checked again here with Util.Parse. The ApplicationException is left
            // to the caller's catch, which reports it.
            if (txtMonto.Text.Length == 0 || Util.Parse(txtMonto.Text) == 0)
            {
                txtMonto.Focus();
                throw new ApplicationException(Properties.Resources.DebeIngresarMotivoYMonto);
            }
			// With no open caja the operator may open one here. The second check after AbrirCaja
			// means that if the caja is still closed, nothing is recorded.
			if (!new OrquestadorCaja().EstaCajaAbierta())
			{
				if (Util.ShowQuestion(Properties.Resources.NoSeEncuentraAbierta, Properties.Resources.DesearAbrirUnaCajaXPagoCtaCte)){
					new ControlCaja().AbrirCaja(true);
					if(!new OrquestadorCaja().EstaCajaAbierta()){
						return;
					}
					if(LimpiarCamposCliente != null)
						LimpiarCamposCliente(this, null);
				}
				else
				{
                    // Declining to open a caja leaves both movements unrecorded.
                    Util.ShowWarning(Properties.Resources.NoSeEncuentraAbierta, Properties.Resources.NoSeRegistraraLaOperacion);
					return;
				}
			}
            // On failure the apply methods have already shown the result, and the typed motivo and
            // monto stay in place.
            if ( esModoProveedores) {
                if (!AplicarIngresoMovimientoProveedor(monto))
                    return;
            } else {
                if (!AplicarIngresoMovimientoCliente(monto))
                    return;
            }
            // Reached only after both the cta cte and the caja movement were saved.
            Util.ShowInfo(App.CommonStrings.Cobranza ,Properties.Resources.Cobranza_Registrada);
            txtMotivo.Clear();
            txtMonto.Clear();
            CargarGrillaInicial();
            if (LimpiarCampos != null)
                LimpiarCampos(this, null);
            // Clearing the invoice makes the next Pagos click build a new one instead of reusing
            // this payment's invoice.
            factura = null;
            this.UpdateLayout();
            txtMotivo.Focus();
        }


        bool AplicarIngresoMovimientoCliente(decimal monto)
        {

            // The surcharge is added only to the caja movement. The cta cte movement keeps the
            // plain monto.
            decimal montoRecargo = decimal.Zero;
            OrquestadorCaja orquestador = new OrquestadorCaja();
            // When the surcharge setting is on, a percentage is asked for. If the dialog is not
            // confirmed, the surcharge stays zero.
            if (Cache.Configuraciones.RecargoCtaCte)
            {
                var input = new InputWindow(Properties.Resources.SeEncuentraConfiguradoElPago, Properties.Resources.IngreseElMonto, Properties.Resources.IngresarMonto, false);
                var retValue = input.ShowDialog();
                string porcentaje;
                if (retValue != null && (bool)retValue)
                {
                    porcentaje = input.GetInputField();
                    decimal aux;
                    // TryParse sets aux to 0 when it fails, so going on after an unreadable entry
                    // adds no surcharge.
                    if (!decimal.TryParse(porcentaje, out aux) || aux < 0)
                    {
                        if (!Util.ShowQuestion(Properties.Resources.ElValorIngresadoNoEsValidoDesearContinuar, App.CommonStrings.PorcentajeRecargoCtaCteInvalido))
                            return false;
                    }
                    // For example, monto 200 and an entry of 10 give 200 * (10 / 100) = 20.
                    montoRecargo = monto * (aux / 100);
                }
            }
            // The whole amount goes in Monto, with every per-method amount at zero.
            var cajaVO = new CajaVO()
            {
                Monto = monto,
                MontoEfectivo = 0m,
                MontoCredito = 0m,
                MontoDebito = 0m,
                MontoCheque = 0m,
                EsNCDevolucionSenia = factura == null ? false : factura.EsNCDevolucionSenia //solo para completar este requerimiento
            };
            // This also runs when factura is null, which is the case when the Pagos button was not
            // used.
            new OrquestadorFacturacion().RegistrarPagos(factura, null, cajaVO);
            // The caja movement is built here but saved only after the cta cte movement.
            Caja movimientoCaja = orquestador.CrearMovimiento(false, cajaVO, App.CommonStrings.Cobranza + ": " + clienteSeleccionado.razonSocial,TipoCajaEnum.Ingreso);
            CtaCte movimiento = this.orquestador.CrearMovimiento(true, monto, txtMotivo.Text,clienteSeleccionado.id, null);
            movimiento.Cliente = clienteSeleccionado;
            // The cta cte movement is saved first, and its result decides whether the caja
            // movement is saved at all. If the caja save fails, the method returns false with the
            // cta cte movement already saved and idUltimoMovimiento unchanged.
            ResultadoOperacion ret = this.orquestador.IngresarMovimiento(movimiento, true);
            if (!Util.EvaluarResultadoOperacionSinOk(ret, "IngresarMovimientoCliente"))
                return false;
            // Continuing the example, the caja records 200 + 20 = 220 while the cta cte records
            // 200.
            movimientoCaja.monto = movimientoCaja.monto + montoRecargo;
            ret = orquestador.IngresarMovimiento(movimientoCaja);
            if (!Util.EvaluarResultadoOperacionSinOk(ret, "-IngresarMovimientoCliente"))
                return false;
            // The cta cte movement is the one the undo voids.
            idUltimoMovimiento = movimiento.id;
            //registrar pagos si corresponde
            if (factura != null && factura.Pagos != null && factura.Pagos.Count > 0)
            {

                // Runs only after both saves succeeded and only when the invoice carries at least
                // one payment.
                var orquestadorPagos = new OrquestadorPagos();
                orquestadorPagos.RegistrarPagosDesdeFactura(factura, 0,null, true);
            }
            return true;
        }

        bool AplicarIngresoMovimientoProveedor(decimal monto)
        {
            ///-- Si soy PROVEEDOR debe hacer el egreso de caja y luego el asiento en CtaCteProveedor
            OrquestadorCaja orquestador = new OrquestadorCaja();
            // For proveedores the caja movement is created with monto and TipoCajaEnum.Egreso,
            // and no surcharge is asked for.
            Caja movimientoCaja = orquestador.CrearMovimiento(false, monto, App.CommonStrings.Pago + ": " + proveedorSeleccionado.nombre, TipoCajaEnum.Egreso);
            // The proveedor is passed both by id and as the entity.
            CtaCteProveedor movimiento = this.orquestador.CrearMovimientoProveedor(true, monto, txtMotivo.Text, proveedorSeleccionado.id, null, proveedorSeleccionado);
            ResultadoOperacion ret = this.orquestador.IngresarMovimiento(movimiento, true);
            if (!Util.EvaluarResultadoOperacionSinOk(ret, "IngresarMovimientoProveedor"))
                return false;

            // Same order as for clientes: the caja egreso is saved only after the cta cte movement
            // succeeded.
            ret = orquestador.IngresarMovimiento(movimientoCaja);
            if (!Util.EvaluarResultadoOperacionSinOk(ret, "-IngresarMovimientoProveedor"))
                return false;
            // Kept so Anular voids this proveedor movement.
            idUltimoMovimiento = movimiento.id;
            //registrar pagos si corresponde
            if (factura != null && factura.Pagos != null && factura.Pagos.Count > 0)
            {
                var orquestadorPagos = new OrquestadorPagos();
                orquestadorPagos.RegistrarPagosDesdeFactura(factura, 0, null, true);
            }
            return true;
        }

        void Buscar()
        {
            try
            {
                DateTime fechaDesde;
                DateTime fechaHasta;
                DateTime? _FechaDesde;
                DateTime? _FechaHasta;
                // An empty or unreadable date picker text gives a null bound, which is passed to
                // the listing unchanged.
                if (DateTime.TryParse(dpkDesdeMovimientos.Text, out fechaDesde))
                {
                    _FechaDesde = fechaDesde;
                }
                else
                {
                    _FechaDesde = null;
                }
                if (DateTime.TryParse(dpkHastaMovimientos.Text, out fechaHasta))
                {
                    _FechaHasta = fechaHasta;
                }
                else
                {
                    _FechaHasta = null;
                }
                if (esModoProveedores)
                {
                    var r = orquestador.ListarMovimientosProveedor(_FechaDesde, _FechaHasta, proveedorSeleccionado.id);
                    if (!Util.EvaluarResultadoOperacionSinOk(r, "Buscar(proveedor)"))
                        return;
                    // Unlike CargarGrillaInicial, this assigns the results without clearing
                    // ItemsSource first.
                    dgMovimientos.ItemsSource = r.Valores;
                } else {
                    var r = orquestador.ListarMovimientos(_FechaDesde, _FechaHasta, clienteSeleccionado.id,true);
                    if (!Util.EvaluarResultadoOperacionSinOk(r, "Buscar(cliente)"))
                        return;
                    dgMovimientos.ItemsSource = r.Valores;
                }
            }
            catch (Exception ex)
            {
            	Util.HandleException(ex);
            }
        }

        public bool ExisteUsuarioLogueado()
        {
            try
            {
                // True only for Supervisor or a higher role. Any exception counts as false.
                if (!ElleVex.Modelo.Global.EsUsuarioRolOMayor(ElleVex.Entities.RolesEnum.Supervisor))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
            	Util.HandleException(ex);
                return false;
            }
        }


        #endregion

        /// <summary>
        /// Enter moves focus on to the amount box.
        /// </summary>
        void txtCliente_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                UpdateLayout();
                txtMonto.Focus();
            }
        }

        /// <summary>
        /// Enter moves focus to the Ingresar button.
        /// </summary>
        private void txtMotivo_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                UpdateLayout();
                btnIngresar.Focus();
            }
        }

        void txtRazonSocial_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter on an empty party box opens the search with that empty text. Enter with
                // text moves on to motivo; the second Enter test is already known to be true at
                // that point.
                if (Util.Enter(e)) { 
                if (String.IsNullOrEmpty(txtCliente.Text))
                {
                    if (!esModoProveedores)
                    {
                        ControlBuscadorClientes window = new ControlBuscadorClientes(txtCliente.Text);
                        this.InitializeComponent(window);
                    }
                    else
                    {
                        ControlBuscadorProveedores window = new ControlBuscadorProveedores(txtCliente.Text);
                        this.InitializeComponent(window);
                    }
                }
                else if (Util.Enter(e) && !String.IsNullOrEmpty(txtCliente.Text))
                {
                    UpdateLayout();
                    txtMotivo.Focus();
                }
            }
                }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Opens the maintenance screen for the current mode. The movements grid is not reloaded
        /// afterwards.
        /// </summary>
        private void btnMovimientoTercero_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (esModoProveedores)
                {
                    Popup window = Util.CrearPopup(OperacionesSM.Proveedores, 1000d, 650d, new ControlProveedores(), false,false);
                    window.ShowDialog();
                }
                else
                {
                    Popup window = Util.CrearPopup(OperacionesSM.Clientes, 1000d, 650d, new ControlClientes(), false, false);
                    window.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnAnularMovimiento_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // After a void, the grid reload dereferences the selected party. With none
                // selected, the resulting exception is reported by HandleException.
                if (Util.ShowQuestion(Properties.Resources.ConfirmarAnular, Properties.Resources.AnulacionCtaCte))
                {
                    if(esModoProveedores)
                    {
                        if (!Util.EvaluarResultadoOperacionSinOk(orquestador.AnularUltimoMovimientoProveedor(idUltimoMovimiento), "btnAnularMovimiento_Click(proveedor)"))
                            return;
                    }
                    else
                    {
                        if (!Util.EvaluarResultadoOperacionSinOk(orquestador.AnularUltimoMovimiento(idUltimoMovimiento), "btnAnularMovimiento_Click"))
                            return;
                    }
                    Util.ShowInfo(Properties.Resources.Anulacion,OperacionesSM.Anulado);
                    CargarGrillaInicial();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnIngresar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A party matching the mode is required before any amount is read.
                if (esModoProveedores && proveedorSeleccionado == null)
                {
                    Util.ShowWarning(Properties.Resources.Error, Properties.Resources.DebeSeleccionarUnProveedor);
                    return;
                }
                else if (!esModoProveedores && clienteSeleccionado == null)
                {
                    Util.ShowWarning(Properties.Resources.Error, Properties.Resources.DebeSeleccionarUnCliente);
                    return;
                }
                decimal cantidad;
                // Zero, negative or unreadable amounts only show a warning. Ingresar then checks
                // the text again with Util.Parse.
                if (decimal.TryParse(txtMonto.Text, out cantidad) && cantidad > 0)
                {
                    Ingresar(cantidad);
                }
                else
                {
                    Util.ShowWarning(Properties.Resources.Error, Properties.Resources.DebeIngresarMontoValido);
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnBuscar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (esModoProveedores)
                {
                    ControlBuscadorProveedores window = new ControlBuscadorProveedores(txtCliente.Text);
                    this.InitializeComponent(window);
                }
                else
                {
                    ControlBuscadorClientes window = new ControlBuscadorClientes(txtCliente.Text);
                    this.InitializeComponent(window);
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnBuscarMovimientos_Click(object sender, RoutedEventArgs e)
        {
            // This guard keeps Buscar from running without a selected party.
            if (esModoProveedores && proveedorSeleccionado == null)
            {
                Util.ShowWarning(Properties.Resources.Error, Properties.Resources.DebeSeleccionarUnProveedor);
                return;
            }
            else if (!esModoProveedores && clienteSeleccionado == null)
            {
                Util.ShowWarning(Properties.Resources.Error, Properties.Resources.DebeSeleccionarUnCliente);
                return;
            }
            Buscar();
        }

        /// <summary>
        /// Any exception while setting focus is ignored.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                
                txtCliente.Focus();
            }
            catch
            {
            }
        }

        private void btnPagos_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The no-argument Ingresar only opens the payment dialog; it records no movement.
                Ingresar();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        void AplicarFactura()
        {
            // One detail line with cantidad 1 and no price. Ingresar sets the price on first use,
            // and it reads this line as Detalles[0].
            factura = new FacturaVO { fecha = DateTime.Now, Detalles = new List<ElleVex.Entities.ValueObjects.FacturaDetalleVO>() { new ElleVex.Entities.ValueObjects.FacturaDetalleVO() { cantidad = 1, nombreProducto = Properties.Resources.Cobranza_de_cliente, descripcion = Properties.Resources.Cobranza_de_cliente } } };
        } 

        void Ingresar()
        {
            decimal monto = Util.Parse(txtMonto.Text);

            // Unreadable text and amounts of zero or below stop here with a warning.
            if (monto <= 0)
            {
                Util.ShowWarning(Properties.Resources.Error, Properties.Resources.DebeIngresarUnImporte);
                return;
            }
            
            if (factura == null)
                AplicarFactura();
            // The price and totals are set only while the line's precio is 0, which is the first
            // Pagos click on this invoice. For example, a first click with 100 sets precio,
            // subtotal and total to 100; a later click with 150 leaves them at 100, and the amount
            // box shows 100 again after the dialog.
            if (factura.Detalles[0].precio == 0)
            {
                factura.Detalles[0].SetPrecio(monto);
                factura.subtotal = monto;
                factura.total = monto;
            }
            // The cliente is attached only when one is selected, so in proveedor mode the invoice
            // carries no party.
            if (clienteSeleccionado != null)
            {
                factura.Cliente = clienteSeleccionado;
            }
            // The dialog receives both the invoice and the typed amount.
            var control = new ControlDetallesPago(factura, monto);
            var window = Util.CrearPopup(App.CommonStrings.VentasPuntoDeVenta.DetallePago, 800d, 640d, control, false, false);
            window.ShowDialog();
            // After the dialog, the amount box shows the invoice total as a plain number. The
            // dialog may have changed that total.
            txtMonto.Text = factura.total.ToString();
            UpdateLayout();
        }
        #endregion

    }
}
