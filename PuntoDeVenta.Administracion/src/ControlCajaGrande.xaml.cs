/*
 * Runs the WPF screen for the CajaGrande box. It lists the box's movements and opens the box with
 * a counted amount. It records income or expense movements against accounts, customers, suppliers
 * or cheques, and reconciles a counted balance against the system balance in ReconcileCashBalance.
 * The income/expense radio buttons decide which entries fill movementCombo, and the selected entry
 * decides which grid rows show and which Generar method writes the movement through the
 * Orquestador instances built in the constructor. The selected cliente, the selected proveedor and
 * a pending factura carry state between calls. The factura's payments are set up in a payment
 * popup and used by the next movement, then LimpiarCamposCuentasYEtiquetas drops it. Every write
 * ends with a grid reload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
    public sealed partial class ControlCajaGrande : UserControl, IPopupChild, IPopupVideo
    {
        /// <summary>
        /// Orchestrators built once in the constructor and reused by every handler. The accounts
        /// orchestrator feeds the combo, the current-account and cheque orchestrators serve the
        /// customer/supplier paths, and orqCaja writes and lists the box movements.
        /// </summary>
        private OrquestadorCaja orqCaja;
        private OrquestadorCuentas orqCuenta;
        private OrquestadorClientes orqCliente;
        private OrquestadorCtaCte orqCtaCte;
        private OrquestadorCheques orqCheques;
        /// <summary>
        /// Subscriber lists for the two outward notifications. Outside code fills them only through
        /// the Add/Remove methods below, and they are raised only through EventoOutFechaCorte and
        /// EventoOutActualizarSaldo.
        /// </summary>
        private EventHandler EventoStaticFechaCorte;
        private EventHandler EventoStaticActualizarSaldo;
        /// <summary>
        /// The customer and supplier chosen in the search popups. The two KeyUp handlers reset them
        /// to null when their name box is emptied from the keyboard. Clearing the boxes in code
        /// leaves them set.
        /// </summary>
        private Cliente cliente;
        private Proveedor proveedor;
        /// <summary>
        /// Pending payment document built by AbrirMenuCobroYPagoPOSNET. The Generar paths read its
        /// Pagos, and it is set back to null after every movement and on a confirmed income/expense
        /// switch.
        /// </summary>
        private FacturaVO factura;
        /// <summary>
        /// Toggle for ComboBox_KeyDown. When true, the next Enter only opens the drop-down. When
        /// false, the next Enter moves focus according to the selection and sets it back to true.
        /// </summary>
        private bool _isLoaded = true;

        /// <summary>
        /// The grid is loaded before ActualizarInterfaz so the list shows even when the box turns
        /// out to be closed. Any failure during setup, including the orchestrator constructors, is
        /// passed to Util.HandleException instead of escaping the constructor.
        /// </summary>
        public ControlCajaGrande()
        {
            this.InitializeComponent();

            try
            {
                // Binds the root panel to the control itself, so XAML bindings under rootPanel
                // resolve against this instance's public properties.
                this.rootPanel.DataContext = this;
                this.orqCaja = new OrquestadorCaja();
                this.orqCuenta = new OrquestadorCuentas();
                this.orqCliente = new OrquestadorClientes();
                this.orqCtaCte = new OrquestadorCtaCte();
                this.orqCheques = new OrquestadorCheques();

                this.LoadMovements();
                this.titleText.Text = ReportResources.TituloCajaGrande();
                ActualizarInterfaz();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Lets a host subscribe to the movements-changed notification. Handlers run when
        /// EventoOutFechaCorte fires, with the sender and arguments it received.
        /// </summary>
        public void AddMovementsChanged(EventHandler handler)
        {
            this.EventoStaticFechaCorte += handler;
        }

        public void RemoveMovementsChanged(EventHandler handler)
        {
            this.EventoStaticFechaCorte -= handler;
        }

        /// <summary>
        /// Lets a host subscribe to the balance notification. EventoOutActualizarSaldo forwards the
        /// payment-registered events of the current-account popups to these handlers.
        /// </summary>
        public void AddBalanceChanged(EventHandler handler)
        {
            this.EventoStaticActualizarSaldo += handler;
        }

        public void RemoveBalanceChanged(EventHandler handler)
        {
            this.EventoStaticActualizarSaldo -= handler;
        }

        /// <summary>
        /// Delegates to Global.EsUsuarioRolOMayor with RolesEnum.GerenteSucursal. Any exception
        /// from that check is reported and turned into false, so the getter itself never throws.
        /// </summary>
        public bool EsDuenioOGerente
        {
            get
            {
                try
                {
                    return Global.EsUsuarioRolOMayor(RolesEnum.GerenteSucursal);
                }
                catch (Exception ex)
                {
                    Util.HandleException(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Puts the keyboard in the movement combo once the control is shown. A failure to take
        /// focus is swallowed with no report.
        /// </summary>
        private void ControlCajaGrande_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.movementCombo.Focus();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shows the branch-changes popup for the XML file just written, and only when branches are
        /// enabled and extended security is off. Otherwise it does nothing. Errors are reported
        /// here and never reach the movement that triggered it.
        /// </summary>
        private void GenerarCierreIngreso(string ticket)
        {
            try
            {
                if (ElleVex.Modelo.Sucursales.Habilitado && !Cache.Configuraciones.UsaSeguridadExtendida)
                {
                    ControlPublicarCambiosSucursales control = new ControlPublicarCambiosSucursales(ticket, false);
                    Popup window = Util.CrearPopup("Cambios Sucursales", 420, 400, control, OcultarBotonesMaximizarMinimizar: false, EsPopUpConUsoCorrecto: false);
                    window.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Reloads the grid with the unfiltered CajaGrande movement list. On a failed result it
        /// returns early and leaves the previous rows on screen. It has no try/catch of its own, so
        /// callers must catch.
        /// </summary>
        public void LoadMovements()
        {
            ResultadoOperacionGenerica<List<Caja>> resultadoOperacion = this.orqCaja.ListarMovimientosCajaGrande();

            if (!Util.EvaluarResultadoOperacionSinOk(resultadoOperacion, StringTable.Lookup(-210816659)))
            {
                return;
            }

            // Clearing ItemsSource first forces the grid to rebind even when the orchestrator
            // hands back the same list instance.
            this.movementsGrid.ItemsSource = null;
            this.movementsGrid.ItemsSource = resultadoOperacion.Valores;
        }

        /// <summary>
        /// Row indexes into layoutGrid: row 4 is set here, row 2 holds the customer entry and row 3
        /// the supplier entry. A height of 0 hides a row and 36 shows it. Changing the row order in
        /// XAML would break these three helpers.
        /// </summary>
        private void EstablecerHeightPalabra(int height)
        {
            this.layoutGrid.RowDefinitions.ElementAt(4).Height = new GridLength(height);
        }

        private void EstablecerHeightCliente(int height)
        {
            this.layoutGrid.RowDefinitions.ElementAt(2).Height = new GridLength(height);
        }

        private void EstablecerHeightProveedor(int height)
        {
            this.layoutGrid.RowDefinitions.ElementAt(3).Height = new GridLength(height);
        }

        /// <summary>
        /// Client and supplier rows are always hidden here. When the box is open, the combo is
        /// reloaded with the list of the selected direction and set to the placeholder. When it is closed, the combo
        /// keeps its items but is disabled along with the entry fields.
        /// </summary>
        private void ActualizarInterfaz()
        {
            this.EstablecerHeightCliente(0);
            this.EstablecerHeightProveedor(0);
            if (this.orqCaja.EstaCajaGrandeAbierta())
            {
                this.detailBox.IsEnabled = true;
                this.amountBox.IsEnabled = true;
                // setBalanceButton and closeBoxButton are always set to opposite states, so
                // exactly one of opening or closing is available at a time.
                this.setBalanceButton.IsEnabled = false;
                this.closeBoxButton.IsEnabled = true;
                // Refilling the combo here also resets it to the placeholder at index 0, so the
                // first row of the list is always the "choose a medium" entry.
                this.movementCombo.ItemsSource = this.CargarComboBox(this.incomeRadio.IsChecked.Value);
                this.movementCombo.IsEnabled = true;
                this.movementCombo.SelectedIndex = 0;
            }
            else
            {
                this.setBalanceButton.IsEnabled = true;
                this.closeBoxButton.IsEnabled = false;
                this.detailBox.IsEnabled = false;
                this.amountBox.IsEnabled = false;
                this.movementCombo.IsEnabled = false;
            }
        }

        /// <summary>
        /// Validates the form for an Ingreso or Egreso entered by hand, raising
        /// ApplicationException for the first rule broken. Callers turn that into a message. Only
        /// when every rule passes does it parse amountBox and call the dispatching overload.
        /// </summary>
        private void GenerarMovimientoCajaGrande(TipoCajaEnum tipoCaja)
        {
            GenericItemVO item = this.movementCombo.SelectedValue as GenericItemVO;
            // The placeholder entry (Clave "0" in CargarComboBox) and an empty selection are both
            // rejected. The null check on SelectedValue runs first, so item is never dereferenced
            // while null.
            if (this.movementCombo.SelectedValue == null || item.Valor == StringTable.Lookup(-210816648))
            {
                throw new ApplicationException("Seleccione un medio para generar el movimiento.");
            }
            else if (item.Valor == StringTable.Lookup(-210816579) && string.IsNullOrEmpty(this.clientNameBox.Text))
            {
                throw new ApplicationException("Ingrese el número de cuenta para generar el movimiento.");
            }
            else if (item.Valor == StringTable.Lookup(-210816502) && string.IsNullOrEmpty(this.supplierNameBox.Text))
            {
                throw new ApplicationException("Ingrese el código de operación para generar el movimiento.");
            }
            else if (item.Valor == StringTable.Lookup(-210816313) && this.proveedor == null)
            {
                throw new ApplicationException("Seleccione un proveedor para generar el movimiento.");
            }
            else if (item.Valor == StringTable.Lookup(-210816340) && this.cliente == null)
            {
                throw new ApplicationException("Seleccione un cliente para generar el movimiento.");
            }
            else if (string.IsNullOrEmpty(this.detailBox.Text))
            {
                throw new ApplicationException("Ingrese la descripción para generar el movimiento.");
            }
            else if (this.amountBox.Text.Length == 0 || Util.Parse(this.amountBox.Text) == decimal.Zero)
            {
                throw new ApplicationException("Ingrese el monto del movimiento a generar.");
            }
            else
            {
                this.GenerarMovimientoCajaGrande(tipoCaja, Util.Parse(this.amountBox.Text));
            }
        }

        /// <summary>
        /// Dispatches on the movement type and then on the selected entry. Only the validating
        /// overload reaches the final else branch, always with Ingreso or
        /// Egreso, so there monto always equals the parsed amountBox text. The types
        /// used by opening and closing are all handled by the first two branches.
        /// </summary>
        private void GenerarMovimientoCajaGrande(TipoCajaEnum tipoCaja, decimal monto)
        {
            ResultadoOperacion resultadoOperacion = null;
            if (tipoCaja == TipoCajaEnum.Apertura)
            {
                resultadoOperacion = this.GenerarApertura(tipoCaja, monto);
            }
            else if (tipoCaja == TipoCajaEnum.CierreStatico || tipoCaja == TipoCajaEnum.IngresoReapertura || tipoCaja == TipoCajaEnum.DisminucionAnulacionCierre)
            {
                resultadoOperacion = this.GenerarReaperturaCierreInterno(tipoCaja, monto);
            }
            else
            {
                // The entry's Valor, not its Clave, picks the path. The four fixed labels from
                // CargarComboBox go to their own methods, and any other entry is treated as an
                // account.
                string valor = (this.movementCombo.SelectedValue as GenericItemVO).Valor;
                bool isAdd = this.incomeRadio.IsChecked.Value;
                int clave = 0;

                TipoCajaEnum tipoMovimiento = isAdd ? TipoCajaEnum.Ingreso : TipoCajaEnum.Egreso;

                // First-slot income entry: a customer current-account movement via
                // GenerarMovimientoContado.
                if (valor == StringTable.Lookup(-210816579))
                {
                    resultadoOperacion = this.GenerarMovimientoContado(tipoCaja, Util.Parse(this.amountBox.Text));
                }
                else if (valor == StringTable.Lookup(-210816340))
                {
                    // Second-slot expense entry: customer movement through
                    // GenerarMovimientoProveedorAsContado, which needs this.cliente.
                    resultadoOperacion = this.GenerarMovimientoProveedorAsContado(tipoCaja, Util.Parse(this.amountBox.Text));
                }
                else if (valor == StringTable.Lookup(-210816502))
                {
                    // First-slot expense entry: supplier current-account movement via
                    // GenerarMovimientoProveedor.
                    resultadoOperacion = this.GenerarMovimientoProveedor(tipoCaja, Util.Parse(this.amountBox.Text));
                }
                else if (valor == StringTable.Lookup(-210816313))
                {
                    // Second-slot income entry: supplier cheque movement via
                    // GenerarMovimientoCheque.
                    resultadoOperacion = this.GenerarMovimientoCheque(tipoCaja, Util.Parse(this.amountBox.Text));
                }
                else if (valor == StringTable.Lookup(-210816283))
                {
                    // Clave "3" entry: written through the same helper as reopening and closing,
                    // but with the Ingreso or Egreso type.
                    resultadoOperacion = this.GenerarReaperturaCierreInterno(tipoCaja, Util.Parse(this.amountBox.Text));
                }
                else
                {
                    // Only account entries reach this point, and their Clave is the Cuenta Id set
                    // in CargarComboBox. For example, an account with Id 7 yields clave 7 here.
                    clave = int.Parse((this.movementCombo.SelectedValue as GenericItemVO).Clave);
                    resultadoOperacion = this.GenerarMovimientoCuenta(tipoMovimiento, Util.Parse(this.amountBox.Text), clave);
                }
            }

            // Branch XML is written only for hand-entered Ingreso/Egreso movements. Opening,
            // closing and reconciliation movements skip it even when the result carries XML.
            if (ElleVex.Modelo.Sucursales.Habilitado && resultadoOperacion != null && !string.IsNullOrEmpty(resultadoOperacion.XmlSucursales))
            {
                if (tipoCaja == TipoCajaEnum.Ingreso || tipoCaja == TipoCajaEnum.Egreso)
                {
                    // Relative path, resolved against the process's current directory.
                    // AppendAllText creates the file when missing and appends if a file with the
                    // same result Id already exists.
                    String xmlPath = String.Format("cambiossucursales{0}.xml", resultadoOperacion.Id);
                    File.AppendAllText(xmlPath, resultadoOperacion.XmlSucursales);

                    this.GenerarCierreIngreso(xmlPath);
                }
            }

            // Runs after every branch, even when a branch returned null on failure. The form is
            // cleared, the pending factura is dropped and the grid is reloaded either way.
            this.LimpiarCamposCuentasYEtiquetas();
            this.LoadMovements();
            this.UpdateLayout();
        }

        /// <summary>
        /// Creates and writes a plain CajaGrande movement with the detail text and no extra
        /// reference. Used for the closing, reopening, decrease and Clave "3" entries. A failed
        /// result yields null rather than an exception.
        /// </summary>
        private ResultadoOperacion GenerarReaperturaCierreInterno(TipoCajaEnum tipoCaja, decimal monto)
        {
            Caja movimiento = this.orqCaja.CrearMovimientoCajaGrande(monto, this.detailBox.Text, tipoCaja, null);
            ResultadoOperacion resultado = this.orqCaja.IngresarMovimientoCajaGrande(movimiento, true);
            if (!Util.EvaluarResultadoOperacionSinOk(resultado, StringTable.Lookup(-210816659)))
            {
                return null;
            }

            return resultado;
        }

        /// <summary>
        /// Same steps as GenerarReaperturaCierreInterno, kept separate for the Apertura type. The
        /// amount comes from the opening prompt, so detailBox may be empty here.
        /// </summary>
        private ResultadoOperacion GenerarApertura(TipoCajaEnum tipoCaja, decimal monto)
        {
            Caja movimiento = this.orqCaja.CrearMovimientoCajaGrande(monto, this.detailBox.Text, tipoCaja, null);
            ResultadoOperacion resultado = this.orqCaja.IngresarMovimientoCajaGrande(movimiento, true);
            if (!Util.EvaluarResultadoOperacionSinOk(resultado, StringTable.Lookup(-210816659)))
            {
                return null;
            }

            return resultado;
        }

        /// <summary>
        /// Writes a customer current-account movement, then the matching box movement, then any
        /// payments and cheques from the pending factura. It then commits with
        /// GlobalEntities.SaveChanges and offers to print a receipt. Either write failing throws
        /// the result's Excepcion, which generarMovimiento reports.
        /// </summary>
        private ResultadoOperacion GenerarMovimientoContado(TipoCajaEnum tipoMovimiento, decimal monto)
        {
            ResultadoOperacion operacion = null;
            // The first argument to CrearMovimiento is true here and false in
            // GenerarMovimientoProveedorAsContado. That flag is the only difference in how the two
            // customer paths create the current-account entry.
            IMovimientoCtaCte movimientoCtaCte = this.orqCtaCte.CrearMovimiento(true, monto, this.detailBox.Text, this.cliente.id, null);
            (movimientoCtaCte as CtaCte).Cliente = this.cliente;
            operacion = this.orqCtaCte.IngresarMovimiento(movimientoCtaCte, false);

            if (!Util.EvaluarResultadoOperacionSinOk(operacion, StringTable.Lookup(-210816239)))
            {
                throw operacion.Excepcion;
            }

            // Box description combines a lookup label, the customer's razonSocial and the typed
            // detail, for example "label - Customer SA, payment May".
            string descripcionCuentaCorriente = String.Format("{0} - {1}, {2}", StringTable.Lookup(-210816201), cliente.razonSocial, this.detailBox.Text);
            Caja movimientoCajaGrande = this.orqCaja.CrearMovimientoClienteCajaGrande(monto, descripcionCuentaCorriente, tipoMovimiento, this.cliente.id, true, this.factura);

            operacion = this.orqCaja.IngresarMovimientoCajaGrande(movimientoCajaGrande, false);

            if (!Util.EvaluarResultadoOperacionSinOk(operacion, StringTable.Lookup(-210816659)))
            {
                throw operacion.Excepcion;
            }

            // Payments are registered only when a factura exists with at least one Pago, so a
            // movement entered without the payment popup skips this block entirely.
            if (this.factura != null && this.factura.Pagos != null && this.factura.Pagos.Count > 0)
            {
                OrquestadorPagos orquestrarPago = new OrquestadorPagos();
                orquestrarPago.RegistrarPagosDesdeFactura(this.factura, 0, null, false);

                // Before the cheque is recorded, the factura is stamped with the customer's id,
                // which the received-cheque registration reads from the factura.
                if (this.orqCheques.TieneUnPagoConCheque(this.factura.Pagos))
                {
                    this.factura.idCliente = this.cliente.id;
                    orqCheques.RegistrarChequeRecibido(this.factura);
                }
            }

            // SaveChanges comes after all writes and payment registrations. The receipt prompt
            // below is reached only once they are committed.
            GlobalEntities.SaveChanges();

            // A failure while building or printing the receipt is logged and shown as a warning
            // only. The movement is already saved, and the method still returns the box result.
            if (Util.ShowQuestion(StringTable.Lookup(-210816174), StringTable.Lookup(-210816161)))
            {
                try
                {
                    // The receipt is a FacturaVO with no detail lines, type code "X" and the
                    // movement amount as both subtotal and total. Its number comes from a new
                    // OrquestadorRecibos.
                    FacturaVO auxFac = new FacturaVO()
                    {
                        Cliente = this.cliente,
                        fecha = DateTime.Now,
                        numero = new OrquestadorRecibos().ObtenerNroRecibo(string.Empty),
                        Detalles = new List<FacturaDetalleVO>(),
                        DescripcionTipoComprobante = "Recibo De Pago",
                        TipoFactura = new TipoFactura() { codigo = "X" },
                        subtotal = monto,
                        total = monto,
                        TextoAdicional = this.detailBox.Text
                    };

                    // Payments are copied onto the receipt only when a pending factura exists.
                    // Otherwise Pagos stays as the FacturaVO initializer leaves it.
                    if (this.factura != null)
                    {
                        auxFac.Pagos = this.factura.Pagos;
                    }

                    new OrquestadorRecibos().GenerarReciboDesdeFactura(auxFac, null);

                    ImpresionHelper.ImprimirReciboPagoTelerik(auxFac);
                }
                catch (Exception exc)
                {
                    BaseUtil.LogException(exc);

                    Util.ShowWarning(StringTable.Lookup(-210816174), StringTable.Lookup(-210816107));
                }
            }

            return operacion;
        }

        /// <summary>
        /// Writes a supplier current-account entry and a box entry for a cheque, then registers the
        /// factura's payments and a received cheque tied to the supplier. A failure in either write
        /// returns null instead of throwing, and this path does not call
        /// GlobalEntities.SaveChanges.
        /// </summary>
        private ResultadoOperacion GenerarMovimientoCheque(TipoCajaEnum tipoMovimiento, decimal monto)
        {
            ResultadoOperacion operacion = null;
            IMovimientoCtaCte movimientoCtaCte = this.orqCtaCte.CrearMovimientoProveedor(false, monto, this.detailBox.Text, this.proveedor.id, null, this.proveedor);
            operacion = this.orqCtaCte.IngresarMovimiento(movimientoCtaCte, true);

            if (!Util.EvaluarResultadoOperacionSinOk(operacion, StringTable.Lookup(-210816239)))
            {
                return null;
            }

            // Box description is a lookup label, the supplier's nombre and the typed detail.
            string descripcionCuentaCorriente = String.Format("{0} - {1}, {2}", StringTable.Lookup(-210816066), this.proveedor.nombre, this.detailBox.Text);
            Caja movimientoCajaGrande = this.orqCaja.CrearMovimientoProveedorCajaGrande(monto, descripcionCuentaCorriente, tipoMovimiento, this.proveedor.id, true, this.factura);

            operacion = this.orqCaja.IngresarMovimientoCajaGrande(movimientoCajaGrande, true);

            if (!Util.EvaluarResultadoOperacionSinOk(operacion, StringTable.Lookup(-210816659)))
            {
                return null;
            }

            if (this.factura != null && this.factura.Pagos != null && this.factura.Pagos.Count > 0)
            {
                OrquestadorPagos orquestrarPago = new OrquestadorPagos();
                orquestrarPago.RegistrarPagosDesdeFactura(this.factura, 0, null, true);

                if (this.orqCheques.TieneUnPagoConCheque(this.factura.Pagos))
                {
                    orqCheques.RegistrarChequeRecibido(this.factura, proveedor);
                }
            }

            return operacion;
        }

        /// <summary>
        /// Writes a supplier current-account movement and its box movement, throwing the result's
        /// Excepcion on failure. It registers payments and cheques sent toward the supplier,
        /// commits with SaveChanges, and offers to print a document for the supplier.
        /// </summary>
        private ResultadoOperacion GenerarMovimientoProveedor(TipoCajaEnum tipoMovimiento, decimal monto)
        {
            ResultadoOperacion operacion = null;
            IMovimientoCtaCte movimientoCtaCte = this.orqCtaCte.CrearMovimientoProveedor(true, monto, this.detailBox.Text, this.proveedor.id, null, this.proveedor);
            operacion = this.orqCtaCte.IngresarMovimiento(movimientoCtaCte, false);

            if (!Util.EvaluarResultadoOperacionSinOk(operacion, StringTable.Lookup(-210816239)))
            {
                throw operacion.Excepcion;
            }

            string descripcionCuentaCorriente = String.Format("{0} - {1}, {2}", StringTable.Lookup(-210816031), this.proveedor.nombre, this.detailBox.Text);
            // Unlike the cheque path, the flag passed after the supplier id is false here.
            Caja movimientoCajaGrande = this.orqCaja.CrearMovimientoProveedorCajaGrande(monto, descripcionCuentaCorriente, tipoMovimiento, this.proveedor.id, false, this.factura);

            operacion = this.orqCaja.IngresarMovimientoCajaGrande(movimientoCajaGrande, false);

            if (!Util.EvaluarResultadoOperacionSinOk(operacion, StringTable.Lookup(-210816659)))
            {
                throw operacion.Excepcion;
            }

            if (this.factura != null && this.factura.Pagos != null && this.factura.Pagos.Count > 0)
            {
                OrquestadorPagos orquestrarPago = new OrquestadorPagos();
                orquestrarPago.RegistrarPagosDesdeFactura(this.factura, 0, null, false);

                if (this.orqCheques.TieneUnPagoConCheque(this.factura.Pagos))
                {
                    orqCheques.RegistrarChequeHaciaProveedor(this.factura, proveedor);
                }
            }

            GlobalEntities.SaveChanges();

            // The printing code takes a Cliente, so a temporary Cliente is filled from the
            // supplier's fields. Null cuit, address, locality and phone become empty strings.
            if (Util.ShowQuestion(StringTable.Lookup(-210816003), StringTable.Lookup(-210826223)))
            {
                var clienteAux = new Cliente()
                {
                    nombre = this.proveedor.nombre,
                    razonSocial = this.proveedor.razonSocial,
                    cuit = this.proveedor.cuit ?? String.Empty,
                    direccion = this.proveedor.direccion ?? String.Empty,
                    localidad = this.proveedor.localidad ?? String.Empty,
                    telefono = this.proveedor.telefono ?? String.Empty
                };

                try
                {
                    // No receipt record is generated here, unlike the customer path. The document
                    // is only printed, labelled "Nota de Débito", with the pending payments if
                    // any.
                    ImpresionHelper.ImprimirReciboPagoTelerik(new FacturaVO()
                    {
                        Cliente = clienteAux,
                        fecha = DateTime.Now,
                        numero = new OrquestadorRecibos().ObtenerNroRecibo(string.Empty),
                        Detalles = new List<FacturaDetalleVO>(),
                        DescripcionTipoComprobante = "Nota de Débito",
                        TipoFactura = new TipoFactura() { codigo = "X" },
                        subtotal = monto,
                        total = monto,
                        TextoAdicional = this.detailBox.Text,
                        Pagos = this.factura != null ? this.factura.Pagos : null
                    });

                    // The temporary Cliente is handed to GlobalEntities.DeshacerCambios after a
                    // successful print. If printing throws, this call is skipped.
                    GlobalEntities.DeshacerCambios(clienteAux);
                }
                catch (Exception exc)
                {
                    BaseUtil.LogException(exc);

                    Util.ShowWarning(StringTable.Lookup(-210816174), StringTable.Lookup(-210816107));
                }
            }

            return operacion;
        }

        /// <summary>
        /// Customer movement on the expense side. It writes the current-account and box movements,
        /// throwing on failure, and commits with SaveChanges. Only then does it register payments
        /// with the last flag true and cheques toward a null supplier.
        /// </summary>
        private ResultadoOperacion GenerarMovimientoProveedorAsContado(TipoCajaEnum tipoMovimiento, decimal monto)
        {
            ResultadoOperacion operacion = null;
            IMovimientoCtaCte movimientoCtaCte = this.orqCtaCte.CrearMovimiento(false, monto, this.detailBox.Text, this.cliente.id, null);
            (movimientoCtaCte as CtaCte).Cliente = this.cliente;
            operacion = this.orqCtaCte.IngresarMovimiento(movimientoCtaCte, false);

            if (!Util.EvaluarResultadoOperacionSinOk(operacion, StringTable.Lookup(-210816239)))
            {
                throw operacion.Excepcion;
            }

            string descripcionCuentaCorriente = String.Format("{0} - {1}, {2}", StringTable.Lookup(-210826163), this.cliente.razonSocial, this.detailBox.Text);
            Caja movimientoCajaGrande = this.orqCaja.CrearMovimientoClienteCajaGrande(monto, descripcionCuentaCorriente, tipoMovimiento, this.cliente.id, false, this.factura);

            operacion = this.orqCaja.IngresarMovimientoCajaGrande(movimientoCajaGrande, false);

            if (!Util.EvaluarResultadoOperacionSinOk(operacion, StringTable.Lookup(-210816659)))
            {
                throw operacion.Excepcion;
            }

            // Here SaveChanges runs before the payment and cheque registration, the reverse of
            // GenerarMovimientoContado and GenerarMovimientoProveedor.
            GlobalEntities.SaveChanges();

            if (this.factura != null && this.factura.Pagos != null && this.factura.Pagos.Count > 0)
            {
                OrquestadorPagos orquestrarPago = new OrquestadorPagos();
                orquestrarPago.RegistrarPagosDesdeFactura(this.factura, 0, null, true);

                if (this.orqCheques.TieneUnPagoConCheque(this.factura.Pagos))
                {
                    orqCheques.RegistrarChequeHaciaProveedor(this.factura, null);
                }
            }

            return operacion;
        }

        /// <summary>
        /// Writes a box movement tied to an account id. The description is the selected entry's
        /// label followed by the detail, for example "Rent - March". A failed result yields null.
        /// </summary>
        private ResultadoOperacion GenerarMovimientoCuenta(TipoCajaEnum tipoMovimiento, decimal monto, int clave)
        {
            string descripcion = String.Format("{0} - {1}", (this.movementCombo.SelectedValue as GenericItemVO).Valor, this.detailBox.Text);
            ResultadoOperacion operacion = null;
            Caja movimientoCajaGrande = this.orqCaja.CrearMovimientoCuentaCajaGrande(monto, descripcion, tipoMovimiento, clave, false);
            operacion = this.orqCaja.IngresarMovimientoCajaGrande(movimientoCajaGrande, true);

            if (!Util.EvaluarResultadoOperacionSinOk(operacion, StringTable.Lookup(-210816659)))
            {
                return null;
            }

            return operacion;
        }

        /// <summary>
        /// Reconciles the counted amount with the system balance. It reads the balance before
        /// prompting, records any difference as an adjusting movement, then records CierreStatico
        /// with the counted amount. It refreshes the screen, shows the outcome and sends the
        /// summary. Validation errors and write failures both go to Util.HandleException.
        /// </summary>
        public void ReconcileCashBalance()
        {
            try
            {
                Decimal Coins = this.orqCaja.ObtenerSaldoCajaGrande();
                Decimal myCoins;

                InputWindow winput = new InputWindow("Ingrese con cuánto saldo quiere cerrar la caja", StringTable.Lookup(-210816659), null, false);

                // Display the dialog and retrieve the reply.
                if (winput.ShowDialog().Value)
                {
                    // An empty reply skips the number check and goes straight to Util.Parse. A
                    // non-empty reply must pass Util.EsDecimal.
                    if (!String.IsNullOrEmpty(winput.GetInputField()) && !Util.EsDecimal(winput.GetInputField()))
                    {
                        throw new ApplicationException("El saldo ingresado debe ser un número");
                    }

                    var myCoinsStr = Util.Parse(winput.GetInputField());

                    // Negative counts are refused before any movement is written, so a rejected
                    // reply leaves the box untouched.
                    if (myCoinsStr < decimal.Zero)
                    {
                        throw new ApplicationException("El saldo ingresado debe ser mayor o igual a cero.");
                    }

                    myCoins = myCoinsStr;

                    // Worked example: with a system balance of 100, a count of 120 writes
                    // IngresoReapertura for 20 and a count of 80 writes DisminucionAnulacionCierre
                    // for 20. A count of 100 writes neither. Math.Abs keeps the adjustment
                    // positive in both cases.
                    if (myCoins > Coins)
                    {
                        this.GenerarMovimientoCajaGrande(TipoCajaEnum.IngresoReapertura, Math.Abs(myCoins - Coins));
                    }
                    else if (myCoins < Coins)
                    {
                        this.GenerarMovimientoCajaGrande(TipoCajaEnum.DisminucionAnulacionCierre, Math.Abs(myCoins - Coins));
                    }

                    // The closing movement always carries the counted amount, for example 120 or
                    // 80 above, not the system balance.
                    this.GenerarMovimientoCajaGrande(TipoCajaEnum.CierreStatico, myCoins);

                    // Refreshes buttons and fields after the closing movement, so the enabled
                    // state follows whatever EstaCajaGrandeAbierta now reports.
                    this.ActualizarInterfaz();

                    // The message compares the same two values as the adjustment. With 100 in the
                    // system and 120 counted it reports "Sobran $20", and with 80 counted it
                    // reports "Faltan $20".
                    if (myCoins != Coins)
                    {
                        Util.ShowWarning(StringTable.Lookup(-210816659), String.Format("El monto ingresado no coincide con la cuenta interna. {0} ${1}, por favor revise el dispositivo y asegúrese de haber ingresado bien el saldo.",
                            (myCoins > Coins) ? "Sobran" : "Faltan", Math.Abs(myCoins - Coins)));
                    }
                    else
                    {
                        Util.ShowInfo(StringTable.Lookup(-210816659), "Saldo correcto, por favor no se olvide de realizar el backup ");
                    }

                    // Runs on every confirmed close, including when the count matches. A failure
                    // here still goes to the outer catch, after the movements are already written.
                    this.EnviarEmailImagen(myCoins, Coins);
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Builds the file path for a closing summary. The folder is "ImagenesCierreCaja" in the
        /// parent of the executing assembly's folder, created on first use. The message becomes
        /// part of the file name.
        /// </summary>
        private string ObtenerDirectorioCierre(string msg)
        {
            DirectoryInfo auxDir = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

            string imgDir = Path.Combine(auxDir.Parent.FullName, "ImagenesCierreCaja");

            if (!Directory.Exists(imgDir))
            {
                Directory.CreateDirectory(imgDir);
            }

            // Splits on every character invalid in file names and rejoins with "_". For example
            // "Resumen caja: " becomes "Resumen caja_ ".
            string nombreSeguro = String.Join("_", msg.Split(Path.GetInvalidFileNameChars()));

            // The stamp uses "hh", a 12-hour clock, down to the minute. Two closes in the same
            // minute, or twelve hours apart at the same clock time, get the same name, and
            // WriteAllText then replaces the earlier file.
            return Path.Combine(imgDir, String.Format("msg_{0}_{1}.txt", DateTime.Now.ToString("dd_MM_yyyy_hh-mm"), nombreSeguro));
        }

        /// <summary>
        /// Sends the closing summary by email and saves the same text to a file, but only when
        /// closing emails are enabled in ConfiguracionEmails. Nothing happens when
        /// Cache.Configuraciones is null.
        /// </summary>
        private void EnviarEmailImagen(Decimal myCoins, Decimal Coins)
        {
            if (Cache.Configuraciones == null)
                return;

            if (Cache.ConfiguracionEmails.emailHabilitado && Cache.ConfiguracionEmails.emailCierreCaja)
            {
                // "C3" is the current culture's currency format with three decimals, so 1234.5
                // shows as something like "$1,234.500" depending on culture.
                string strConDecimalesMyCoins = myCoins.ToString("C3");
                string strConDecimalesCoins = Coins.ToString("C3");

                // Only a surplus reads "Sobra". An equal count falls to "Falta" with a zero
                // difference, for example "Falta $0.000".
                var diferentes = myCoins > Coins;

                string cuerpoMensaje = String.Format("El usuario {0} ha cerrado la caja informando {1} y en el sistema se encuentran {2} ({3} {4})",
                            Global.Usuario.nombre,
                            strConDecimalesMyCoins,
                            strConDecimalesCoins,
                            diferentes ? "Sobra" : "Falta",
                            Math.Abs(myCoins - Coins).ToString("C3")
                            );

                string sucursalExtra = String.Empty;

                if (ElleVex.Modelo.Sucursales.Habilitado)
                {
                    sucursalExtra = String.Format(" (Sucursal: {0})", ElleVex.Modelo.Sucursales.ObtenerSucursalActualNombre());
                }

                BaseLibrary.EmailHelper.SendEmail(new Email()
                {
                    FriendlyFrom = Cache.Configuraciones.emailFriendlyFrom,
                    AddressesTo = Cache.ConfiguracionEmails.emailCuentas,
                    HtmlMessage = cuerpoMensaje,
                    Subject = BaseLibrary.EmailHelper.Subject("Resumen caja: " + sucursalExtra)
                });

                // The file name is built from the subject text with the branch suffix, and its
                // content is the same HTML-less body that was emailed.
                File.WriteAllText(ObtenerDirectorioCierre("Resumen caja: " + sucursalExtra), cuerpoMensaje);
            }
        }

        /// <summary>
        /// An empty reply passes the number check. The counted amount is recorded as an
        /// Apertura movement.
        /// </summary>
        public void RegisterOpeningCash()
        {
            // Any parse or write failure in the opening path is reported through
            // Util.HandleException.
            try
            {
                Decimal myCoins;

                InputWindow winput = new InputWindow("Desea reabrir la caja con un saldo en dinero? Si es así, ingrese...", StringTable.Lookup(-210816659), null, false);

                // Display the dialog and retrieve the reply.
                if (winput.ShowDialog().Value)
                {
                    if (!String.IsNullOrEmpty(winput.GetInputField()) && !Util.EsDecimal(winput.GetInputField()))
                    {
                        throw new ApplicationException("El saldo ingresado debe ser un número");
                    }

                    myCoins = Util.Parse(winput.GetInputField());

                    this.GenerarMovimientoCajaGrande(TipoCajaEnum.Apertura, myCoins);

                    // After the Apertura movement is written, the refresh enables entry fields and
                    // the combo if the orchestrator now reports the box open.
                    this.ActualizarInterfaz();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Lists movements between the two picker dates. A picker whose text does not parse as a
        /// date contributes null, so either bound can be left open. A failed result leaves the
        /// current rows in place.
        /// </summary>
        private void ListarMovimientosCajaGrandePorFechaSeleccionada()
        {
            try
            {
                DateTime fecha;
                DateTime? desde = DateTime.TryParse(this.fromDatePicker.Text, out fecha) ? fecha : (DateTime?)null;
                DateTime? hasta = DateTime.TryParse(this.toDatePicker.Text, out fecha) ? fecha : (DateTime?)null;

                ResultadoOperacionGenerica<List<Caja>> resultadoOperacion = this.orqCaja.ListarMovimientosCajaGrande(desde, hasta);

                if (!Util.EvaluarResultadoOperacionSinOk(resultadoOperacion, StringTable.Lookup(-210825527)))
                {
                    return;
                }

                // Unlike LoadMovements, ItemsSource is not cleared first before the new list is
                // assigned.
                this.movementsGrid.ItemsSource = resultadoOperacion.Valores;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnAbrir_Click(object sender, RoutedEventArgs e)
        {
            this.RegisterOpeningCash();
        }

        private void btnCerrar_Click(object sender, RoutedEventArgs e)
        {
            this.ReconcileCashBalance();
        }

        /// <summary>
        /// After confirmation, asks the orchestrator to annul the last box movement. On success it
        /// reloads the grid and re-evaluates the open state, since the removed movement may have
        /// been an opening or closing one.
        /// </summary>
        private void EliminarUltimoMovimiento(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Util.ShowQuestion(StringTable.Lookup(-210816659), StringTable.Lookup(-210825497)))
                {
                    if (!Util.EvaluarResultadoOperacionSinOk(this.orqCaja.AnularUltimoMovimientoCajaGrande(), StringTable.Lookup(-210816659)))
                    {
                        return;
                    }

                    Util.ShowInfo(StringTable.Lookup(-210816659), "Movimiento de cartera eliminado satisfactoriamente.");
                    this.LoadMovements();
                    this.ActualizarInterfaz();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// The income radio decides the movement type for the validating overload. Focus goes back
        /// to the chosen radio only on success, because an exception jumps straight to the catch.
        /// </summary>
        private void generarMovimiento(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.incomeRadio.IsChecked.Value)
                {
                    GenerarMovimientoCajaGrande(TipoCajaEnum.Ingreso);
                    this.incomeRadio.Focus();
                }
                else
                {
                    GenerarMovimientoCajaGrande(TipoCajaEnum.Egreso);
                    this.expenseRadio.Focus();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnListarMovimiento_Click(object sender, RoutedEventArgs e)
        {
            this.ListarMovimientosCajaGrandePorFechaSeleccionada();
        }

        /// <summary>
        /// Closing movements expand into every movement sharing their closing identifier, shown in
        /// a ControlDetalleCaja popup. Any other type just shows its date and description.
        /// </summary>
        private void VerDetalleMovimiento_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no row selected the as-cast gives null and the TipoCaja access throws,
                // which the catch passes to Util.HandleException.
                Caja movimiento = this.movementsGrid.SelectedItem as Caja;

                if (movimiento.TipoCaja.id == (int)TipoCajaEnum.Cierre)
                {
                    Guid identificador = this.orqCaja.ObtenerIdentificadorCierre(movimiento);
                    ResultadoOperacionGenerica<List<Caja>> movimientosPorIdentificador = this.orqCaja.ListarMovimientos(identificador);

                    if (!Util.EvaluarResultadoOperacionSinOk(movimientosPorIdentificador, StringTable.Lookup(-210825379)))
                    {
                        return;
                    }

                    Popup window = Util.CrearPopup("Movimientos", Util.PopupMaxWidth, 330, new ControlDetalleCaja(movimientosPorIdentificador.Valores, false), OcultarBotonesMaximizarMinimizar: false, EsPopUpConUsoCorrecto: false);
                    window.ShowDialog();
                }
                else
                {
                    Util.ShowInfo(StringTable.Lookup(-210825304), String.Format("{0} - {1}", movimiento.fecha, movimiento.descripcion));
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Shows the entry rows that match the selected combo entry. The customer row (2) is shown
        /// for the customer entries and the supplier row (3) for the supplier entries, each with
        /// chequePanel visible. Any other entry, including the placeholder, hides chequePanel and
        /// both rows and sets row 4 to 36.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // During a refill the selection can be null or not a GenericItemVO. In that case the
            // layout is left unchanged.
            if (!(this.movementCombo.SelectedValue is GenericItemVO))
            {
                return;
            }

            // Income list: first slot shows the customer row, second slot the supplier row.
            // Expense list, below: first slot shows the supplier row, second slot the customer
            // row. This matches the checks in the validating GenerarMovimientoCajaGrande.
            if (this.incomeRadio.IsChecked.Value)
            {
                if ((this.movementCombo.SelectedValue as GenericItemVO).Valor == StringTable.Lookup(-210816579))
                {
                    this.EstablecerHeightLibroIVA(true);
                    this.EstablecerHeightCliente(36);
                    this.EstablecerHeightProveedor(0);
                }
                else if ((this.movementCombo.SelectedValue as GenericItemVO).Valor == StringTable.Lookup(-210816313))
                {
                    this.EstablecerHeightLibroIVA(true);
                    this.EstablecerHeightProveedor(36);
                    this.EstablecerHeightCliente(0);
                }
                else
                {
                    this.EstablecerHeightLibroIVA(false);
                    this.EstablecerHeightPalabra(36);
                    this.EstablecerHeightCliente(0);
                    this.EstablecerHeightProveedor(0);
                }
            }
            else
            {
                if ((this.movementCombo.SelectedValue as GenericItemVO).Valor == StringTable.Lookup(-210816502))
                {
                    this.EstablecerHeightLibroIVA(true);
                    this.EstablecerHeightProveedor(36);
                    this.EstablecerHeightCliente(0);
                }
                else if ((this.movementCombo.SelectedValue as GenericItemVO).Valor == StringTable.Lookup(-210816340))
                {
                    this.EstablecerHeightLibroIVA(true);
                    this.EstablecerHeightCliente(36);
                    this.EstablecerHeightProveedor(0);
                }
                else
                {
                    this.EstablecerHeightLibroIVA(false);
                    this.EstablecerHeightPalabra(36);
                    this.EstablecerHeightProveedor(0);
                    this.EstablecerHeightCliente(0);
                }
            }
        }

        /// <summary>
        /// Opens the current-account popup in payment mode (true), forwarding its
        /// payment-registered event to this control's balance subscribers. After the modal popup
        /// closes, the combo goes back to the placeholder.
        /// </summary>
        private void RegistrarPagoCuentaCorriente(object sender, RoutedEventArgs e)
        {
            try
            {
                ControlIngresoPagoCtaCte mostradorCtaCte = new ControlIngresoPagoCtaCte(true);
                mostradorCtaCte.AddPaymentRegistered(new EventHandler(this.EventoOutActualizarSaldo));

                Popup window = Util.CrearPopup("Carga de pago Cta Cte", 630, 540, mostradorCtaCte, OcultarBotonesMaximizarMinimizar: false, EsPopUpConUsoCorrecto: false);
                window.ShowDialog();
                this.movementCombo.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Same as RegistrarPagoCuentaCorriente but with the popup in collection mode (false).
        /// </summary>
        private void RegistrarCobroCuentaCorriente(object sender, RoutedEventArgs e)
        {
            try
            {
                ControlIngresoPagoCtaCte mostradorCtaCte = new ControlIngresoPagoCtaCte(false);
                mostradorCtaCte.AddPaymentRegistered(new EventHandler(this.EventoOutActualizarSaldo));

                Popup window = Util.CrearPopup("Carga de cobranza Cta Cte", 630, 540, mostradorCtaCte, OcultarBotonesMaximizarMinimizar: false, EsPopUpConUsoCorrecto: false);
                window.ShowDialog();
                this.movementCombo.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Builds the combo list: a placeholder (Clave "0"), two direction-specific fixed entries
        /// (Claves "1" and "2"), a shared entry (Clave "3"), then one entry per account with its Id
        /// as Clave. The flag picks the income or expense labels and account list.
        /// </summary>
        private List<GenericItemVO> CargarComboBox(Boolean esIngresoEgreso)
        {
            List<GenericItemVO> items = new List<GenericItemVO>();
            items.Add(new GenericItemVO() { Clave = "0", Valor = StringTable.Lookup(-210816648) });
            items.Add(new GenericItemVO() { Clave = "1", Valor = esIngresoEgreso ? StringTable.Lookup(-210816579) : StringTable.Lookup(-210816502) });
            items.Add(new GenericItemVO() { Clave = "2", Valor = esIngresoEgreso ? StringTable.Lookup(-210816313) : StringTable.Lookup(-210816340) });
            items.Add(new GenericItemVO() { Clave = "3", Valor = StringTable.Lookup(-210816283) });

            // Accounts are listed by the same income/expense flag. Their Descripcion becomes
            // Valor, which GenerarMovimientoCuenta later puts in the movement description.
            var cuentas = this.orqCuenta.ListarCuentasPorTipo(esIngresoEgreso).Valores;

            foreach (Cuenta ctaItem in cuentas)
            {
                items.Add(new GenericItemVO()
                {
                    Clave = ctaItem.Id.ToString(),
                    Valor = ctaItem.Descripcion
                });
            }

            return items;
        }

        /// <summary>
        /// Passes the sender and arguments on to every handler added through AddMovementsChanged.
        /// The null check skips the call when nobody subscribed.
        /// </summary>
        private void EventoOutFechaCorte(object sender, EventArgs e)
        {
            if (EventoStaticFechaCorte != null)
                EventoStaticFechaCorte(sender, e);
        }

        /// <summary>
        /// Forwards to handlers added through AddBalanceChanged. It is attached to each
        /// current-account popup's payment-registered event.
        /// </summary>
        private void EventoOutActualizarSaldo(object sender, EventArgs e)
        {
            if (EventoStaticActualizarSaldo != null)
                EventoStaticActualizarSaldo(sender, e);
        }

        /// <summary>
        /// Switching to income hides the customer and supplier rows, loads the income entries and
        /// clears the form. This happens only if no pending payments block the switch or the user
        /// agrees to drop them.
        /// </summary>
        private void IngresoEgresoSelected_Checked(object sender, RoutedEventArgs e)
        {
            if (this.ValidarFacturaNoSeIniciado(true))
            {
                this.AsignarHeightsEnCeroCuentasYEtiquetas();
                this.CargarItemsComboBox(true);
                this.LimpiarCamposCuentasYEtiquetas();
                this.incomeRadio.Focus();
            }
        }

        private void EgresoSelected_Checked(object sender, RoutedEventArgs e)
        {
            if (this.ValidarFacturaNoSeIniciado(false))
            {
                this.AsignarHeightsEnCeroCuentasYEtiquetas();
                this.CargarItemsComboBox(false);
                this.LimpiarCamposCuentasYEtiquetas();
                this.expenseRadio.Focus();
            }
        }

        /// <summary>
        /// Guards a direction switch. When the pending factura already holds payments, the user is
        /// asked whether to discard them. Yes drops the factura and allows the switch. No puts the
        /// radio buttons back as they were and blocks it. Without payments the switch always goes
        /// ahead.
        /// </summary>
        private bool ValidarFacturaNoSeIniciado(bool result)
        {
            if (this.factura != null && this.factura.Pagos != null && this.factura.Pagos.Any())
            {
                string vueltoTipo = (result) ? "Ingreso" : "Egreso";
                if (Util.ShowQuestion(StringTable.Lookup(-210816659), String.Format(StringTable.Lookup(-210827194), vueltoTipo), null))
                {
                    this.factura = null;
                    return true;
                }

                // result is the direction being switched to, so the radios are set to the
                // opposite. For example, a refused switch to income checks expenseRadio again.
                this.incomeRadio.IsChecked = !result;
                this.expenseRadio.IsChecked = result;

                return false;
            }

            return true;
        }

        /// <summary>
        /// Clears ItemsSource before assigning so the combo rebinds, then selects the placeholder
        /// at index 0.
        /// </summary>
        private void CargarItemsComboBox(bool esIngresoEgreso)
        {
            this.movementCombo.ItemsSource = null;
            this.movementCombo.ItemsSource = this.CargarComboBox(esIngresoEgreso);
            this.movementCombo.SelectedIndex = 0;
        }

        /// <summary>
        /// F8 anywhere in the control opens the payment-detail popup. Errors here are not caught,
        /// unlike the button handler.
        /// </summary>
        private void ControlCajaGrande_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F8)
            {
                this.AbrirMenuCobroYPagoPOSNET();
            }
        }

        /// <summary>
        /// Enter or Down in the amount box moves focus to the opening-balance button. A layout pass
        /// runs first so row height changes have taken effect.
        /// </summary>
        private void txtMonto_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e) || e.Key == Key.Down)
            {
                this.UpdateLayout();
                this.openingBalanceButton.Focus();
            }
        }

        private void ComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                // The first Enter only opens the drop-down so the user can pick. The second Enter
                // uses the selection to focus the next field.
                if (this._isLoaded)
                {
                    this.movementCombo.IsDropDownOpen = true;
                    this._isLoaded = false;
                    return;
                }

                // Customer entries focus the customer box, supplier entries the supplier box, and
                // anything else goes straight to the detail box.
                string valor = (this.movementCombo.SelectedItem as GenericItemVO).Valor;
                if (valor == StringTable.Lookup(-210816579) || valor == StringTable.Lookup(-210816340))
                {
                    this.clientNameBox.Focus();
                }
                else if (valor == StringTable.Lookup(-210816502) || valor == StringTable.Lookup(-210816313))
                {
                    this.supplierNameBox.Focus();
                }
                else
                {
                    this.detailBox.Focus();
                }

                this._isLoaded = true;
            }
        }

        /// <summary>
        /// Enter in the description moves to the amount box after a layout pass.
        /// </summary>
        private void txtDescripcion_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                this.UpdateLayout();
                this.amountBox.Focus();
            }
        }

        /// <summary>
        /// Both radio buttons send Enter to the movement combo, starting the keyboard flow.
        /// </summary>
        private void EgresoSelected_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                this.movementCombo.Focus();
            }
        }

        private void IngresoEgresoSelected_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                this.movementCombo.Focus();
            }
        }

        private void BuscarCliente(object sender, RoutedEventArgs e)
        {
            try
            {
                this.MostrarBuscadorClientes();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Enter or F11 with no customer selected opens the search popup. Once a customer is set,
        /// Enter moves on to the detail box and F11 does nothing.
        /// </summary>
        private void txtCliente_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e) || e.Key == Key.F11)
                {
                    if (this.cliente == null)
                    {
                        this.MostrarBuscadorClientes();
                        return;
                    }
                }

                if (this.cliente != null && Util.Enter(e))
                {
                    this.detailBox.Focus();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Opens the customer search seeded with the current box text. The search runs before the
        /// modal popup is shown so results are already listed. Selection comes back through
        /// OnDataContextChanged.
        /// </summary>
        private void MostrarBuscadorClientes()
        {
            ControlBuscadorClientes control = new ControlBuscadorClientes(this.clientNameBox.Text);
            Popup window = Util.CrearPopup("Cliente", 730, 450, control, OcultarBotonesMaximizarMinimizar: false, EsPopUpConUsoCorrecto: false);

            control.AddClienteSelected(new EventHandler<GenericEventArgs<Cliente>>(this.OnDataContextChanged));

            this.UpdateLayout();
            control.searchTextBox.Focus();
            control.Search(true);

            window.ShowDialog();
        }

        /// <summary>
        /// Customer overload of the selection callback, telling the two search popups apart by
        /// argument type.
        /// </summary>
        private void OnDataContextChanged(object sender, GenericEventArgs<Cliente> args)
        {
            this.AsignarValoresCliente(args.Valor);
        }

        /// <summary>
        /// Stores the chosen customer and shows its razonSocial in the name box. This is the only
        /// place this.cliente is set to a non-null value.
        /// </summary>
        private void AsignarValoresCliente(Cliente cliente)
        {
            this.cliente = cliente;
            this.clientNameBox.Text = cliente.razonSocial;
        }

        /// <summary>
        /// Shows the selected customer's current account in a full-size popup, or warns and returns
        /// when no customer is selected.
        /// </summary>
        private void VisualizarCuentaCorrienteCliente(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.cliente == null)
                {
                    Util.ShowWarning("Cliente", "Debe seleccionar un cliente para ver la Cta. Cte.");
                    return;
                }

                ControlCtaCte control = new ControlCtaCte(this.cliente);
                Popup window = Util.CrearPopup(StringTable.Lookup(-210816239), Util.PopupMaxWidth, Util.PopupMaxHeight, control, OcultarBotonesMaximizarMinimizar: false, EsPopUpConUsoCorrecto: false);
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void BuscarProveedor(object sender, RoutedEventArgs e)
        {
            try
            {
                this.MostrarOcultarBuscadorProveedores();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Supplier counterpart of VisualizarCuentaCorrienteCliente, with the same warning when
        /// nothing is selected.
        /// </summary>
        private void VisualizarCuentaCorrienteProveedor(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.proveedor == null)
                {
                    Util.ShowWarning("Proveedor", "Debe seleccionar un proveedor para ver la Cta. Cte.");
                    return;
                }

                ControlCtaCte control = new ControlCtaCte(this.proveedor);
                Popup window = Util.CrearPopup(StringTable.Lookup(-210816239), Util.PopupMaxWidth, Util.PopupMaxHeight, control, OcultarBotonesMaximizarMinimizar: false, EsPopUpConUsoCorrecto: false);
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Opens the supplier search seeded with the supplier box text and runs the search before
        /// showing the modal popup. The choice returns through the supplier overload of
        /// OnDataContextChanged.
        /// </summary>
        private void MostrarOcultarBuscadorProveedores()
        {
            ControlBuscadorProveedores control = new ControlBuscadorProveedores(this.supplierNameBox.Text);
            Popup window = Util.CrearPopup("Proveedor", 580, 410, control, OcultarBotonesMaximizarMinimizar: false, EsPopUpConUsoCorrecto: false);
            control.SubscribeProveedorSelected(new EventHandler<GenericEventArgs<Proveedor>>(this.OnDataContextChanged));

            this.UpdateLayout();
            control.textBoxSearch.Focus();
            control.Search(true);

            window.ShowDialog();
        }

        private void OnDataContextChanged(object sender, GenericEventArgs<Proveedor> args)
        {
            this.AsignarValoresProveedor(args.Valor);
        }

        /// <summary>
        /// Stores the chosen supplier and shows its nombre, not razonSocial, in the supplier box.
        /// </summary>
        private void AsignarValoresProveedor(Proveedor proveedor)
        {
            this.proveedor = proveedor;
            this.supplierNameBox.Text = proveedor.nombre;
        }

        /// <summary>
        /// Same key rules as the customer box: Enter or F11 opens the search while no supplier is
        /// set, and Enter moves on to the detail box once one is.
        /// </summary>
        private void txtProveedor_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e) || e.Key == Key.F11)
                {
                    if (this.proveedor == null)
                    {
                        this.MostrarOcultarBuscadorProveedores();
                        return;
                    }
                }

                if (this.proveedor != null && Util.Enter(e))
                {
                    this.detailBox.Focus();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void AsignarHeightsEnCeroCuentasYEtiquetas()
        {
            this.EstablecerHeightCliente(0);
            this.EstablecerHeightProveedor(0);
        }

        /// <summary>
        /// Resets the form after a movement or a direction switch. It puts the combo back on the
        /// placeholder, empties the four text boxes, returns focus to the combo and drops the
        /// pending factura with its payments.
        /// </summary>
        private void LimpiarCamposCuentasYEtiquetas()
        {
            // Resetting the index can raise SelectionChanged, whose placeholder branch hides
            // chequePanel and the customer and supplier rows.
            this.movementCombo.SelectedIndex = 0;

            this.clientNameBox.Clear();
            this.supplierNameBox.Clear();
            this.detailBox.Clear();
            this.amountBox.Clear();

            this.movementCombo.Focus();

            // Clearing the boxes here does not reset this.cliente or this.proveedor, because the
            // KeyUp handlers that do that only run on keyboard input.
            this.factura = null;
        }

        /// <summary>
        /// Opens the payment-detail popup for the typed amount, creating the pending factura on
        /// first use. After the popup closes, amountBox is overwritten with the factura's total.
        /// </summary>
        private void AbrirMenuCobroYPagoPOSNET()
        {
            decimal monto = Util.Parse(this.amountBox.Text);
            // A zero or negative amount shows a warning and stops before any factura is created.
            if (monto <= decimal.Zero)
            {
                Util.ShowWarning(StringTable.Lookup(-210826967), StringTable.Lookup(-210826944));
                return;
            }

            if (this.factura == null)
            {
                this.CrearFacturaPago();
            }

            // The amount is copied into the single detail line only while its price is still zero.
            // For example, typing 150 then later 200 leaves the detail at 150, and 200 is only
            // passed to ControlDetallesPago.
            if (this.factura.Detalles[0].precio == decimal.Zero)
            {
                this.factura.Detalles[0].SetPrecio(monto, decimal.Zero);
                this.factura.subtotal = monto;
                this.factura.total = monto;
            }

            // Current-account payment is allowed only with a customer or supplier selected, and
            // only a customer is attached to the factura.
            this.factura.PuedePagarCuentaCorriente = false;
            if (this.cliente != null)
            {
                this.factura.Cliente = this.cliente;
                this.factura.PuedePagarCuentaCorriente = true;
            }
            else if (this.proveedor != null)
            {
                this.factura.PuedePagarCuentaCorriente = true;
            }

            ControlDetallesPago control = new ControlDetallesPago(this.factura, monto, this.incomeRadio.IsChecked.Value);
            Popup window = Util.CrearPopup(StringTable.Lookup(-210826879), 800, Util.PopupMaxHeight, control, OcultarBotonesMaximizarMinimizar: false, EsPopUpConUsoCorrecto: false);
            window.ShowDialog();

            // Write the factura's total back into the box so the movement written next uses the
            // amount settled in the popup.
            this.amountBox.Text = this.factura.total.ToString(StringTable.Lookup(-210815439));
            this.UpdateLayout();
        }

        /// <summary>
        /// Starts a payment document dated now with one detail line of quantity one. Its price
        /// stays zero until AbrirMenuCobroYPagoPOSNET fills it. The line's name and description
        /// come from the selected direction and entry.
        /// </summary>
        private void CrearFacturaPago()
        {
            this.factura = new FacturaVO();
            this.factura.fecha = DateTime.Now;
            string descripcion = this.ObtenerDescripcionPago();
            this.factura.Detalles = new List<FacturaDetalleVO>()
            {
                new FacturaDetalleVO()
                {
                    cantidad = decimal.One,
                    nombreProducto = descripcion,
                    descripcion = descripcion
                }
            };
        }

        /// <summary>
        /// Chooses the detail text from the direction and the selected entry's Valor. Two entries
        /// map to specific lookups per direction, and any other entry falls back to one shared
        /// lookup in both directions.
        /// </summary>
        private string ObtenerDescripcionPago()
        {
            bool esIngreso = this.incomeRadio.IsChecked.Value;
            string valor = (this.movementCombo.SelectedItem as GenericItemVO).Valor;

            if (esIngreso)
            {
                if (valor == StringTable.Lookup(-210816579))
                {
                    return StringTable.Lookup(-210826867);
                }
                else if (valor == StringTable.Lookup(-210816340))
                {
                    return StringTable.Lookup(-210826840);
                }

                return StringTable.Lookup(-210826813);
            }

            if (valor == StringTable.Lookup(-210816579))
            {
                return StringTable.Lookup(-210826802);
            }
            else if (valor == StringTable.Lookup(-210816340))
            {
                return StringTable.Lookup(-210826773);
            }

            return StringTable.Lookup(-210826813);
        }

        private void btnCobroPOSNET_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.AbrirMenuCobroYPagoPOSNET();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Shows or collapses chequePanel. Despite the name, no row height is involved.
        /// </summary>
        private void EstablecerHeightLibroIVA(Boolean expandido)
        {
            this.chequePanel.Visibility = (expandido) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Dropping the customer when the box is emptied makes the next Enter or F11 open the
        /// search again instead of moving to the detail box.
        /// </summary>
        private void txtCliente_KeyUp(object sender, KeyEventArgs e)
        {
            if (String.IsNullOrEmpty(this.clientNameBox.Text))
            {
                this.cliente = null;
            }
        }

        private void txtProveedor_KeyUp(object sender, KeyEventArgs e)
        {
            if (String.IsNullOrEmpty(this.supplierNameBox.Text))
            {
                this.proveedor = null;
            }
        }

        /// <summary>
        /// Fixed title for the IPopupVideo interface.
        /// </summary>
        public string NombreVideo
        {
            get
            {
                return "Caja Grande";
            }
        }
    }
}
