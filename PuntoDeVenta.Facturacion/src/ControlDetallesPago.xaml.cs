/*
 * Runs the payment-entry panel for one invoice. It builds the list of payment types, keeps the
 * paid and outstanding amounts on screen, and checks each new payment before adding it to the
 * invoice's payment list. Choosing a payment type shows or hides grid rows and fills the card,
 * instalment and bank combos. The card and instalment choice sets a surcharge percentage, which
 * becomes a currency amount through CalcularRecargoCuota. Adding or removing a payment makes the
 * invoice recalculate, then refreshes the totals through CalcularTotalConRecargo, which raises
 * DebeCerrar once the balance is small enough. All methods share the invoice object and the
 * private fields that hold the current selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Microsoft.Windows.Controls;

using Wpf.Library;

using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using ElleVex.Modelo.Entities.ValueObjects;
using ElleVex.Modelo.Entities;

using BaseLibrary;

namespace PuntoDeVenta
{
    /// <summary>
    /// Establece el ingreso de pagos en el mostrador
    /// </summary>
    public sealed partial class ControlDetallesPago : UserControl, IPopupChild, IPopupChildClose
    {
        #region Propiedades , Eventos

        /// <summary>
        /// Created in InitializeDetallesPago; used to load the payment-type lists for the type
        /// combo.
        /// </summary>
        private OrquestadorFacturacion m_orqFacturacion;
        /// <summary>
        /// Supplies debit cards, the instalments available for each card and the interest rate for
        /// each instalment count.
        /// </summary>
        private OrquestadorTarjeta _orqTarjeta;
        /// <summary>
        /// Used only by ValidarPagoCheque, to reject a cheque number that already exists.
        /// </summary>
        private OrquestadorCheques _orqCheques;

        /// <summary>
        /// Factura actual a pagar
        /// </summary>
        private FacturaVO factura;

        //El indice numerico de la cuota seleccionada
        private int _indexItemSelected;
        //El interés de la cuota seleccionada
        private decimal _recargo;
        //CONFIGURACIONES
        private decimal _importeMinimosPagos = (decimal)0.05;
        /// <summary>
        /// Card name saved by ConfigurarCuotasTarjeta and passed to EstablecerRecargoFacturaDetalle
        /// when a card payment is accepted.
        /// </summary>
        private string _tarjetaItemNombre;

        /// <summary>
        /// Balance still owed, clamped so it never drops below zero. SetPropiedadesDatagrid,
        /// CalcularTotalConRecargo and tipoPagoChanged recompute it, and the import field falls
        /// back to it whenever its text is rejected.
        /// </summary>
        private decimal _importeAPagar;

        /// <summary>
        /// Drives keyboard focus navigation. Its numeric values follow the private enum at the
        /// bottom of the class, not the TipoPago ids in the combo.
        /// </summary>
        private TipoPagoSeleccionadoEnum _tipoPagoSeleccionado;

        /// <summary>
        /// Deposit amount, set only by the two-argument constructor. When it is greater than zero,
        /// CalcularTotalConRecargo takes the shown total from the recalculated subtotal.
        /// </summary>
        private decimal montoSeña;

        /// <summary>
        /// Surcharge in currency for the card payment being entered, rounded to two decimals. The
        /// clear routines reset it, and so does btnAceptar_Click after each accepted payment, so it
        /// never carries over to the next payment.
        /// </summary>
        private decimal _recargoPagoFacturaDetalle;

        /// <summary>
        /// One-shot flag. Only the first payment-type change that reaches a focus branch moves
        /// focus; after that it stays false for the life of the control.
        /// </summary>
        private bool _pagosAFocus = true;
        /// <summary>
        /// Set to false by cuotaChanged and ConfigurarCuotasTarjeta the first time either runs.
        /// </summary>
        private bool _firstTime = true;
        /// <summary>
        /// Makes the first selection of Efectivo skip the focus move; that selection only clears
        /// the flag.
        /// </summary>
        private bool _isFirst = true;
        /// <summary>
        /// True while Cheque is selected. enfoco_ComprobantesT then sends Enter from the number
        /// field to the issuer field instead of the batch number.
        /// </summary>
        private bool _chequeRequerido;

        #endregion

        #region Eventos


        /// <summary>
        /// Raised by CalcularTotalConRecargo with true when the remaining balance is at or below 1.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        #endregion

        #region Constructores

        ///<summary>
        /// Crea una nueva instancia del Control
        ///</summary>
        public ControlDetallesPago()
        {
            // This path runs the same initialisation with no invoice assigned.
            this.InitializeDetallesPago();
        }

        /// <summary>
        /// Crea una nueva instancia del Control
        /// </summary>
        /// <param name="facturaVO">La factura a cobrar</param>
        public ControlDetallesPago(FacturaVO facturaVO)
        {
            // The invoice must be assigned before initialisation, because SetPropiedadesPagosNC
            // and SetPropiedadesDatagrid read it straight away.
            this.factura = facturaVO;
            this.InitializeDetallesPago();
        }

        /// <summary>
        /// Crea una nueva instancia del Control
        /// </summary>
        /// <param name="facturaVO">La factura a cobrar</param>
        /// <param name="importeAPagar">El monto de la seña</param>
        public ControlDetallesPago(FacturaVO facturaVO, decimal importeAPagar)
        {
            this.factura = facturaVO;
            // Set before initialisation, because the CalcularTotalConRecargo call made during
            // setup already checks whether a deposit exists.
            this.montoSeña = importeAPagar;
            this.InitializeDetallesPago();
        }

        /// <summary>
        /// Implementa las propiedades iniciales
        /// </summary>
        private void InitializeDetallesPago()
        {
            // Named controls only exist after InitializeComponent, and every later step writes to
            // them.
            InitializeComponent();
            try
            {
                // If one of these constructors throws, the exception goes to Util.HandleException
                // and setup continues with the remaining steps.
                this.m_orqFacturacion = new OrquestadorFacturacion();
                this._orqTarjeta = new OrquestadorTarjeta();
                this._orqCheques = new OrquestadorCheques();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
            // Order matters: enable the import field first, then fill the grid and combos, which
            // ends by computing the totals.
            SetPropiedadesPagosNC();
            SetPropiedadesDatagrid();
        }

        /// <summary>
        /// Oculta las opciones de Pagos de no ser facturas y con Nota de Credito
        /// </summary>
        private void SetPropiedadesPagosNC()
        {
            // Credit notes cannot have their amount edited by hand.
            this.txtImporte.IsEnabled = !this.factura.EsNotaCredito();
        }

        /// <summary>
        /// Carga los datos de Pagos y Facturas en el Datagrid
        /// </summary>
        private void SetPropiedadesDatagrid()
        {
            this.datagridPagos.ItemsSource = this.factura.Pagos;
            // A credit note is offered only the payment types valid for the default client; any
            // other invoice gets the full list.
            List<TipoPago> listaTipoPago = !this.factura.EsNotaCredito()
                ? this.m_orqFacturacion.ObtenerTiposPago().Valores
                : this.m_orqFacturacion.ObtenerTiposPagoValidoClienteDefault().Valores;
            //TipsoPago
            this.cboTipoPagos.ItemsSource = listaTipoPago;
            // Default selection: index 1 for a credit note, index 2 otherwise. It is overridden
            // below when the invoice carries a client payment type.
            this.cboTipoPagos.SelectedIndex = this.factura.EsNotaCredito() ? 1 : 2;
            if (this.factura.TipoPagoClienteSeleccionado > 0)
            {
                //Le sumo 1 al enumerado porque se salteo el "0" de none
                this._tipoPagoSeleccionado = (TipoPagoSeleccionadoEnum)Enum.Parse(typeof(TipoPagoSeleccionadoEnum), (this.factura.TipoPagoClienteSeleccionado + 1).ToString());
                // Converts the 1-based stored type to a 0-based combo index. For example, a stored
                // value of 3 selects index 2 and, through the +1 above, parses "4" into Efectivo.
                this.cboTipoPagos.SelectedIndex = this.factura.TipoPagoClienteSeleccionado - 1;
            }

            //Saldo a pagar
            decimal importePagado = this.factura.Pagos.Sum(p => p.Importe);
            // Negative balances are clamped. A total of 100 with 120 paid leaves 0 to pay, not
            // -20.
            this._importeAPagar = this.factura.total - importePagado > 0 ? this.factura.total - importePagado : 0;
            this.lblTotal.Text = this.factura.total.ToString("C2");
            this.lblPagado.Text = importePagado.ToString("C2");
            this.lblSaldo.Text = this._importeAPagar.ToString("C2");
            // Prefills the import with the full balance, written without a thousands separator.
            this.txtImporte.Text = this._importeAPagar.ToString(Constantes.FormatoDecimalSinSeparadorMil);
            // Runs the surcharge-aware total once, so the labels and DebeCerrar reflect any
            // deposit or payments already present.
            this.CalcularTotalConRecargo();
            //Configuraciones
            this.CargarConfiguraciones();
            //Focus
            this.cboTipoPagos.Focus();


        }

        #endregion

        #region Funciones

        private void CargarConfiguraciones()
        {
            // Sets the module title from the string resources.
            this.lbTituloModulo.Text = StringResources.DetallesPago;
        }

        
        /// <summary>
        /// Setea los componentes a su estado inicial
        /// </summary>
        private void LimpiarControles()
        {
            // Prefills the next payment with the balance that was just recomputed.
            this.txtImporte.Text = this._importeAPagar.ToString(Constantes.FormatoDecimalSinSeparadorMil);
            // Index 0 is the fallback; the client's default type below replaces it when one
            // exists, using the same +1 enum mapping and -1 index mapping as in
            // SetPropiedadesDatagrid.
            this.cboTipoPagos.SelectedIndex = 0;//siempre arranca por efectivo
            if (this.factura.TipoPagoClienteSeleccionado > 0)
            {
                this._tipoPagoSeleccionado = (TipoPagoSeleccionadoEnum)Enum.Parse(typeof(TipoPagoSeleccionadoEnum), (this.factura.TipoPagoClienteSeleccionado + 1).ToString());
                this.cboTipoPagos.SelectedIndex = this.factura.TipoPagoClienteSeleccionado - 1;
            }

            this.cboTarjeta.SelectedIndex = 0;
            // Clears the instalment choice with an empty string. btnAceptar_Click treats an empty
            // value as no instalments.
            this.cboCuota.SelectedValue = string.Empty;

            this.txtRecargo.Text = string.Empty;
            this.txtTotalConRecargo.Text = string.Empty;

            this.txtNumeroComprobante.Text = string.Empty;
            this.txtNumeroLote.Text = string.Empty;
            // Drops any surcharge from the previous card payment so it cannot attach to the next
            // one.
            this._recargoPagoFacturaDetalle = default(decimal);
            // Height 0 collapses the card rows and the number, lote and focus rows.
            this.GridDebitAndCredit(0);
            this.GridAgregarControl(0);


        }
        /// <summary>
        /// Called at the start of every payment-type change. It restores the card wording and
        /// 24-character limit on the number field, clears the card list and turns off cheque mode,
        /// so the new type starts from a known state.
        /// </summary>
        private void LimpiarTextoTarjetaCheque()
        {
            this.lbComprobante.Text = StringResources.NroAutorizacionCupon;
            this.txtNumeroComprobante.Text = string.Empty;
            this.txtNumeroComprobante.MaxLength = 24;
            this.txtNumeroLote.Text = string.Empty;
            this.txtImporte.Text = string.Empty;
            this.txtRecargo.Text = string.Empty;
            this.txtTotalConRecargo.Text = string.Empty;
            this._recargoPagoFacturaDetalle = default(decimal);
            this.GridDebitAndCredit(0);
            this.GridAgregarControl(0);
            // Clearing the source leaves no card selected until SetComboTarjeta fills it again for
            // credit or debit.
            this.cboTarjeta.ItemsSource = null;
            this._chequeRequerido = false;
        }
        /// <summary>
        /// Setea los campos para debito y credito vacio
        /// </summary>
        private void LimpiarTarjetaCredit()
        {
            // Blanks only the amount and card-number fields. Unlike the other clear routines, it
            // leaves row heights, combos and the stored surcharge as they are.
            this.txtImporte.Text = string.Empty;
            this.txtRecargo.Text = string.Empty;
            this.txtTotalConRecargo.Text = string.Empty;
            this.txtNumeroComprobante.Text = string.Empty;
            this.txtNumeroLote.Text = string.Empty;
        }

        /// <summary>
        /// Setea la grilla según el tipo de tarjeta elegida
        /// </summary>
        /// <param name="size"></param>
        private void GridDebitAndCredit(int size)
        {
            // Rows 1, 2, 4 and 5 plus rows 6 and 11 (through the two helpers) share one height: 36
            // shows the card section and 0 hides it.
            this.gridDatosPago.RowDefinitions[1].Height = new GridLength(size);
            this.gridDatosPago.RowDefinitions[2].Height = new GridLength(size);
            this.gridDatosPago.RowDefinitions[4].Height = new GridLength(size);
            this.gridDatosPago.RowDefinitions[5].Height = new GridLength(size);
            //Grid de Nro Comprobante y Nro lote
            this.GridNumTarjeta(size);
            this.GridFocusTarjeta(size);
        }

        /// <summary>
        /// Setea la grilla del nro comprobante
        /// </summary>
        /// <param name="size"></param>
        private void GridNumTarjeta(int size)
        {
            // Row 6 is also shown on its own for cheques, where it holds the cheque number.
            this.gridDatosPago.RowDefinitions[6].Height = new GridLength(size);
        }
        private void GridFocusTarjeta(int size)
        {
            // Row 11 is collapsed for every non-card type.
            this.gridDatosPago.RowDefinitions[11].Height = new GridLength(size);
        }
        private void GridCheques(int sixe)
        {
            // Rows 7 to 10 hold the extra cheque fields; tipoPagoChanged shows them only when the
            // cheque module is available.
            this.gridDatosPago.RowDefinitions[7].Height = new GridLength(sixe);
            this.gridDatosPago.RowDefinitions[8].Height = new GridLength(sixe);
            this.gridDatosPago.RowDefinitions[9].Height = new GridLength(sixe);
            this.gridDatosPago.RowDefinitions[10].Height = new GridLength(sixe);
        }
        private void GridAgregarControl(int sixe)
        {
            // Hides row 1 together with the number and focus rows, while leaving rows 2, 4 and 5
            // as they are.
            this.gridDatosPago.RowDefinitions[1].Height = new GridLength(sixe);
            this.GridNumTarjeta(sixe);
            this.GridFocusTarjeta(sixe);
        }

        /// <summary>
        /// Consulta el metodo de tarjetasCreditoByPais
        /// </summary>
        /// <param name="esTarjetaCredito"></param>
        private void SetComboTarjeta(bool esTarjetaCredito)
        {
            // Credit cards come from the country-specific list on the static regional
            // orchestrator; debit cards come from _orqTarjeta.
            List<Tarjeta> listaTarjeta = esTarjetaCredito ? OrquestadorRegionalizacion.ObtenerTarjetasCreditoByPais().Valores
                                                        : this._orqTarjeta.ObtenerTarjetasDebito().Valores;
            this.cboTarjeta.ItemsSource = listaTarjeta;
            // Picks the first card.
            this.cboTarjeta.SelectedIndex = 0;
        }

        /// <summary>
        /// Carga el combo de Banco
        /// </summary>
        private void SetComboBanco()
        {
            // Loads the banks for the bank combo used by cheque payments.
            IEnumerable<Banco> bancos = new OrquestadorBancos().ObtenerBancos();

            //ITEM SOURCE
            this.cboBanco.ItemsSource = bancos;
            //SELECTED INDEX
            this.cboTarjeta.SelectedIndex = 0;
        }

        
        /// <summary>
        /// Calcula el total con recargo, lo pagado y el saldo a pagar
        /// </summary>
        private void CalcularTotalConRecargo()
        {
            //Total con recargo
            decimal totalConRecargo = this.factura.ObtenerTotalConPotencialRecargo(this._recargoPagoFacturaDetalle);
            // With a deposit, the subtotal is rebuilt including the current surcharge and then
            // used as the shown total. If the invoice total is still zero, both total fields are
            // filled from that subtotal.
            if (this.montoSeña > 0)
            {
                this.factura.tsubtotal = this.factura.RecalcularSubTotal(this._recargoPagoFacturaDetalle);
                if (this.factura.total == 0)
                {
                    this.factura.ttotal = this.factura.tsubtotal;
                    this.factura.total = this.factura.tsubtotal;
                }
                totalConRecargo = this.factura.tsubtotal;
            }

            // The Total label shows the surcharge-inclusive amount, while the import suggestion
            // below uses factura.total, so the two can differ when a deposit is present.
            this.lblTotal.Text = totalConRecargo.ToString("C2");

            //Total pagado
            decimal pagoParcial = this.factura.Pagos.Sum(p => p.Importe);
            this.lblPagado.Text = pagoParcial.ToString("C2");
            //Saldo a pagar
            this._importeAPagar = totalConRecargo - pagoParcial < 0 ? 0 : totalConRecargo - pagoParcial;
            // Shows the balance after clamping. A surcharge-inclusive total of 1050 with 1100 paid
            // shows 0.
            this.lblSaldo.Text = this._importeAPagar.ToString("C2");

            //Importe a cobrar
            decimal importe = this.factura.total - this.factura.Pagos.Sum(p => p.Importe);
            // The suggested import never goes negative.
            if (importe < 0) { importe = 0; }
            if (importe < 0)
            {
                importe = 0;
            }
            this.txtImporte.Text = importe.ToString(Constantes.FormatoDecimalSinSeparadorMil);

            // Any balance up to 1 counts as settled. For example, 0.80 left raises
            // DebeCerrar(true), while 1.01 does not. Nothing is raised if no handler is attached.
            if (this._importeAPagar <= 1 && this.DebeCerrar != null)
                this.DebeCerrar(this, new GenericEventArgs<bool>(true));
        }

        /// <summary>
        /// Calcula los intereses de una cuota
        /// </summary>
        private void CalcularRecargoCuota()
        {
            // Reads the amount typed by the user; the surcharge is a percentage of this value.
            decimal importe = Util.Parse(this.txtImporte.Text);

            // Amounts under 0.05 leave the surcharge, total and fields as they were.
            if (importe < _importeMinimosPagos) { return; }

            decimal porcentajeRecargo = Util.Parse(this.txtRecargo.Text);
            // Converts the percentage into currency. For example, 1000 at 12.5 gives
            // round(125.000, 2) = 125.00.
            this._recargoPagoFacturaDetalle = Math.Round(importe * porcentajeRecargo / 100, 2);
            this.txtRecargo.Text = porcentajeRecargo.ToString(Constantes.FormatoDecimalSinSeparadorMil);

            //Recargo
            if (importe == this.factura.total && this.montoSeña == 0)
            {
                this.txtTotalConRecargo.Text = this.factura.ObtenerTotalConPotencialRecargo(this._recargoPagoFacturaDetalle).ToString(Constantes.FormatoDecimalSinSeparadorMil);
            }
            else
            {
                this.txtTotalConRecargo.Text = (importe + this._recargoPagoFacturaDetalle).ToString(Constantes.FormatoDecimalSinSeparadorMil);
            }
            // Writes the amount back in the standard decimal format.
            this.txtImporte.Text = importe.ToString(Constantes.FormatoDecimalSinSeparadorMil);
        }

        /// <summary>
        /// Pone el foco en el control que corresponde al tipo de pago seleccionado
        /// </summary>
        private void EnfocarSegunTipoPago()
        {
            // Credit notes skip the data fields and go straight to Accept.
            if (this.factura.EsNotaCredito())
            {
                this.btnAceptar.Focus();
                return;
            }

            // Card types start at the card combo.
            if (this._tipoPagoSeleccionado == TipoPagoSeleccionadoEnum.Credito || this._tipoPagoSeleccionado == TipoPagoSeleccionadoEnum.Debito)
            {
                this.cboTarjeta.Focus();
            }

            // Cheque, account and cash types start at the amount field.
            if (this._tipoPagoSeleccionado == TipoPagoSeleccionadoEnum.Cheque
                || this._tipoPagoSeleccionado == TipoPagoSeleccionadoEnum.CtaCte
                || this._tipoPagoSeleccionado == TipoPagoSeleccionadoEnum.Efectivo)
            {
                this.txtImporte.Focus();
            }
        }

        /// <summary>
        /// Devuelve el id del tipo de pago seleccionado, 0 si no hay ninguno
        /// </summary>
        private int GetTipoPagoSeleccionadaIntValue()
        {
            // Returns 0 when nothing is selected. Callers compare the result with TipoPagoEnum
            // values, and 0 matches none of the branches in tipoPagoChanged.
            TipoPago tipoPago = this.cboTipoPagos.SelectedItem as TipoPago;
            if (tipoPago == null)
            {
                return 0;
            }
            return tipoPago.id;
        }

        #endregion

        #region Eventos del Control
        /// <summary>
        /// Al cargar establece focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ControlPagosLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Focus is requested again once the control is loaded; any exception here is
                // ignored.
                this.cboTipoPagos.Focus();
            }
            catch
            {
            }
        }
        #endregion

        #region Eventos de los objetos

        private void lblAdminCardsLink_Click(object sender, RoutedEventArgs e)
        {
            // Opens an info message holding the cards-manager address constant.
            Util.ShowInfo("Adiministrador Web", Constantes.CardsManagerURL);
        }

        private void btnAceptar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Besides checking the input, validation resets and may set factura.Vuelto, which
                // is used below.
                string msg = this.ValidarDatosDeEntrada();

                if (!string.IsNullOrEmpty(msg))
                {
                    Util.ShowWarning(StringResources.Atencion, msg);
                    return;
                }

                TipoPago tipoPagoSelectedItem = this.cboTipoPagos.SelectedItem as TipoPago;

                //Id del proximo pago .ASCENDING - order by
                int idPago = this.factura.Pagos.Any() ? this.factura.Pagos.Max(p => p.ItemPagoNumero) + 1 : 1;
                int tipoPago = tipoPagoSelectedItem.id;
                decimal importe;

                // Compares the combo id with the enum's numeric value.
                if (tipoPago == (ElleVex.Entities.TipoPagoEnum.Credito).GetHashCode()
                    || tipoPago == (ElleVex.Entities.TipoPagoEnum.Debito).GetHashCode())
                {
                    // A card payment records the surcharge-inclusive total as its amount. The
                    // invoice also receives a surcharge detail keyed by instalment count, card
                    // name, surcharge amount, payment number, base amount and percentage.
                    importe = Util.Parse(this.txtTotalConRecargo.Text);
                    this.factura.EstablecerRecargoFacturaDetalle(
                        this._indexItemSelected,
                        this._tarjetaItemNombre,
                        this._recargoPagoFacturaDetalle,
                        idPago,
                        //Recargo
                        Util.Parse(this.txtImporte.Text), Util.Parse(this.txtRecargo.Text));
                }
                else
                {
                    importe = Util.Parse(this.txtImporte.Text);
                    //Cuenta Corriente
                    if (
                        tipoPago == (ElleVex.Entities.TipoPagoEnum.CtaCte).GetHashCode()
                        && this.factura.Cliente != null)
                    {
                        // Reads the client account limits from a cached encrypted JSON file. If
                        // the file gives null, the limit check is skipped, but the debtor-days
                        // check below still runs.
                        List<ClienteCtaCteVO> clientesCtaCte = BaseUtil.GetJSONDecryptedValueFromFile<List<ClienteCtaCteVO>>(BaseUtil.ArchivoCarpetaCC(Constantes.CacheClientesCtaCte));
                        if (clientesCtaCte != null)
                        {
                            ClienteCtaCteVO clienteCtaCte = clientesCtaCte.Where(c => c.IdCliente == this.factura.Cliente.id).FirstOrDefault();
                            // A limit of zero or less means no limit is enforced.
                            if (clienteCtaCte != null && clienteCtaCte.LimiteCtaCte > 0)
                            {
                                // Adds this amount to the account payments already on the invoice,
                                // so splitting a charge into several payments cannot get past the
                                // limit.
                                decimal importeAPagar = importe + this.factura.Pagos.Where(p => p.IdTipoPago == (ElleVex.Entities.TipoPagoEnum.CtaCte).GetHashCode()).Sum(c => c.Importe);
                                decimal saldoAFavorDebe =
                                    new OrquestadorCtaCte().ObtenerSaldo(this.factura.Cliente.id);

                                // For example, with a limit of 5000, an existing balance of 4000,
                                // this payment of 800 and an earlier account payment of 300: 4000
                                // + 1100 = 5100 > 5000. The payment is rejected and the warning
                                // shows 1000 as still available.
                                if (saldoAFavorDebe + importeAPagar > clienteCtaCte.LimiteCtaCte)
                                {
                                    Util.ShowWarning(StringResources.CuentaCorrienteExcedeLimite, String.Format(
                                        StringResources.CuentaCorrienteSuperaLimite,
                                        Environment.NewLine,
                                        clienteCtaCte.LimiteCtaCte.ToString(Constantes.FormatoDecimalSinSeparadorMil),
                                        saldoAFavorDebe.ToString(Constantes.FormatoDecimalSinSeparadorMil),
                                        (clienteCtaCte.LimiteCtaCte - saldoAFavorDebe).ToString(Constantes.FormatoDecimalSinSeparadorMil)
                                        ));
                                    return;
                                }
                            }
                        }

                        // Only when blocking by overdue balance is configured. A client whose
                        // balance has been owed for more days than the configured maximum is
                        // refused.
                        if (ElleVex.Modelo.Cache.Configuraciones.BloqueoCtaCteSaldoDeudor)
                        {
                            OrquestadorCtaCte orqCtaCte = new OrquestadorCtaCte();

                            int diasSaldoDeudor = orqCtaCte.ObtenerDiasSaldoDeudorCliente(this.factura.Cliente.id);

                            if (diasSaldoDeudor > 0)
                            {
                                // The configured day limit is parsed from text. A non-numeric
                                // value throws and reaches the outer catch.
                                int maximosDiasSaldoDeuor = int.Parse(ElleVex.Modelo.Cache.Configuraciones.bloqueoCtaCteSaldoDeudorDias);

                                if (diasSaldoDeudor > maximosDiasSaldoDeuor)
                                {
                                    Util.ShowWarning(StringResources.CuentaCorrienteExcedeDias, String.Format(
                                        StringResources.CuentaCorrienteSuperaDias, diasSaldoDeudor));
                                    return;
                                }
                            }
                        }
                    }
                }
                decimal importePago = importe;
                // Change is recorded by leaving it out of the payment. Tendering 150 against 100
                // due gives Importe 100 and ImporteOriginal 150.
                if (this.factura.Vuelto != 0)
                {
                    Util.ShowInfo(StringResources.CalculoVuelto, String.Format(StringResources.ElVueltoSeraC, this.factura.Vuelto));
                    importe = importe - this.factura.Vuelto;
                }

                // The card fields stay null or empty when no card is selected, as for cash or
                // cheque.
                Tarjeta tarjetaSelectedItem = this.cboTarjeta.SelectedItem as Tarjeta;
                PagoVO pagoVO = new PagoVO()
                {
                    ItemPagoNumero = idPago,
                    Importe = importe,
                    IdTipoPago = tipoPagoSelectedItem.id,
                    TipoPagoNombre = tipoPagoSelectedItem.descripcion,
                    IdTarjeta = tarjetaSelectedItem != null ? tarjetaSelectedItem.id : (int?)null,
                    NombreTarjeta = tarjetaSelectedItem != null ? tarjetaSelectedItem.nombre : string.Empty,
                    NumeroComprobante = this.txtNumeroComprobante.Text,
                    NumeroLote = this.txtNumeroLote.Text,
                    Recargo = this._recargoPagoFacturaDetalle > 0 ? this._recargoPagoFacturaDetalle : (decimal?)null,
                    ImporteOriginal = importePago,
                    EmisorEndosante = this.txtEmisorEndosante.Text,
                    FechaEmision = this.dtpFechaEmision.SelectedDate == null ? (DateTime?)null : this.dtpFechaEmision.SelectedDate.Value,
                    FechaVencimiento = this.dtpFechaVencimiento.SelectedDate == null ? (DateTime?)null : this.dtpFechaVencimiento.SelectedDate.Value,
                    IdBanco = this.cboBanco.SelectedValue == null || (int)this.cboBanco.SelectedValue == -1 ? (int?)null : (int?)this.cboBanco.SelectedValue
                 };
                // The instalment count is kept only when a non-empty value is selected. The value
                // is unboxed straight to int, so it must hold an int.
                if (this.cboCuota.SelectedValue != null && !string.IsNullOrEmpty(this.cboCuota.SelectedValue.ToString()))
                {
                    pagoVO.CantidadCuotas = (int)this.cboCuota.SelectedValue;
                }
                else
                {
                    pagoVO.CantidadCuotas = null;
                }
                // Adds the payment to the invoice, then rebinds and refreshes the grid so the new
                // row appears.
                this.factura.AgregarDetallePago(pagoVO);

                this.datagridPagos.ItemsSource = this.factura.Pagos;
                // force reloading
                this.datagridPagos.Items.Refresh();
                // Once the invoice is fully paid and no payment has a type id above 1, the client
                // payment type is set to Efectivo.
                if (this.factura.TotalPagos >= this.factura.total && SePagoEnLocal())
                    this.factura.TipoPagoClienteSeleccionado = ElleVex.Entities.TipoPagoEnum.Efectivo.GetHashCode();
                //Recalcular
                this._recargoPagoFacturaDetalle = 0;
                // The invoice is recalculated first so its total includes the new surcharge lines;
                // the labels and DebeCerrar check then use that total, and the form resets for the
                // next payment.
                this.factura.Recalcular();
                this.CalcularTotalConRecargo();


                this.LimpiarControles();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        //Indica si todos los pagos fueron en efectivo
        private bool SePagoEnLocal()
        {
            // True when no payment has a type id above 1. An invoice with no payments also returns
            // true.
            return !this.factura.Pagos.Where(p => p.IdTipoPago > 1).Any();
        }

        /// <summary>
        /// Borra los detalles de pagos seleccionado
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEliminar_Click(object sender, RoutedEventArgs e)
        {
            // At least one row must be selected; otherwise a warning is shown and nothing changes.
            if (this.datagridPagos.SelectedItems.Count == 0)
            {
                Util.ShowWarning(
                    StringResources.CalculoVuelto,
                    StringResources.SelecCorrectaPago
                    );
                return;
            }

            PagoVO detallePagoVO = this.datagridPagos.SelectedItem as PagoVO;
            if (detallePagoVO == null)
                return;

            //Mientras el pago tenga recargo provocado por una cuota o debito, ELIMINAR EL RECARGO de AMBAS propiedades: PAGO Y DETALLE
            if (detallePagoVO.Recargo != null)
            {
                // Finds the instalment surcharge line tied to this payment, by the generic
                // instalment code and the payment number, in both the surcharge list and the
                // invoice detail list.
                IEnumerable<FacturaDetalleVO> lstPagosRecargos = this.factura.RecargosFacturaDetalle.Where(_f => _f.codigoProducto == Constantes.GenericoCuotaCodigo && _f.ItemPagoNumero == detallePagoVO.ItemPagoNumero);
                IEnumerable<FacturaDetalleVO> factDet = this.factura.Detalles.Where(_f => _f.codigoProducto == Constantes.GenericoCuotaCodigo && _f.ItemPagoNumero == detallePagoVO.ItemPagoNumero);

                if (lstPagosRecargos.Any())
                {
                    // Both copies are removed so the surcharge disappears from totals along with
                    // the payment. SingleOrDefault throws if more than one line matches.
                    this.factura.RecargosFacturaDetalle.Remove(lstPagosRecargos.SingleOrDefault());
                    this.factura.Detalles.Remove(factDet.SingleOrDefault());
                }
            }

            this.factura.EliminarDetallePago(detallePagoVO);

            // Clearing ItemsSource before setting it again forces the grid to rebind to the
            // changed list.
            this.datagridPagos.ItemsSource = null;
            this.datagridPagos.ItemsSource = this.factura.Pagos;
            // force reloading
            this.datagridPagos.Items.Refresh();

            // Recalculation must come before the totals refresh so the removed surcharge is no
            // longer counted.
            this.factura.Recalcular();
            this.CalcularTotalConRecargo();

            // Clears the invoice's deposit ids after any payment is removed.
            this.factura.idsSenias = null;
        }

        #endregion

        #region Pestaña POS - Eventos de los Controles

        private void enfoco_TipoPago(object sender, KeyEventArgs e)
        {
            // Enter on the payment-type combo goes to the first field for that type.
            if (Util.Enter(e))
            {
                this.EnfocarSegunTipoPago();
            }
        }

        private void enfocoTarjetas(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                // Card chain: card, then authorisation number, then batch number, then Accept.
                this.txtNumeroComprobante.Focus();
            }
        }

        private void enfoco_ComprobantesT(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                // In cheque mode the number is followed by the issuer field; otherwise by the card
                // batch number.
                if (this._chequeRequerido)
                    txtEmisorEndosante.Focus();
                else
                    this.txtNumeroLote.Focus();
            }
        }

        private void enfoco_NumeroLoteT(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                this.btnAceptar.Focus();
            }
        }

        private void enfoco_Monto(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e))
                {
                    // Updates the layout first so rows resized by the type change can receive
                    // focus.
                    this.UpdateLayout();
                    if (this._tipoPagoSeleccionado == TipoPagoSeleccionadoEnum.Credito)
                    {
                        this.cboCuota.Focus();
                    }
                    else
                    {
                        this.txtImporte.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void enfoco_Recargo(object sender, KeyEventArgs e)
        {
            try
            {
                // Routes the next Enter by type: credit goes to the percentage, debit and cheque
                // go to the number field, and cash and account go straight to Accept.
                if (Util.Enter(e, this.txtImporte))
                {
                    this.UpdateLayout();
                    if (this._tipoPagoSeleccionado == TipoPagoSeleccionadoEnum.Credito)
                    {
                        this.txtRecargo.Focus();
                    }
                    else if (this._tipoPagoSeleccionado == TipoPagoSeleccionadoEnum.Debito || this._tipoPagoSeleccionado == TipoPagoSeleccionadoEnum.Cheque)
                    {
                        this.txtNumeroComprobante.Focus();
                    }
                    else
                    {
                        this.btnAceptar.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void enfoco_Total_Con_Recargo(object sender, KeyEventArgs e)
        {
        }

        private void enfoco_ComprobanteD(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                // Enter moves to the number field.
                this.txtNumeroComprobante.Focus();
            }
        }

        private void enfoco_Aceptar(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                // Enter moves to Accept.
                this.btnAceptar.Focus();
            }
        }

        #endregion

        #region Pestaña POS - Eventos de los Controles

        /// <summary>
        /// Elige un pago entre: Efectivo, Cheque, Cta.Cte., Credito o Debito
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tipoPagoChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Every type change starts by clearing card and cheque input and restoring the
                // number field's default label and length.
                this.LimpiarTextoTarjetaCheque();
                decimal pagoParcial = this.factura.Pagos.Sum(p => p.Importe);

                // The balance is recomputed from factura.total and the payments, with no
                // surcharge.
                this._importeAPagar = this.factura.total - pagoParcial > 0 ? this.factura.total - pagoParcial : 0;
                this.txtImporte.Text = this._importeAPagar.ToString(Constantes.FormatoDecimalSinSeparadorMil);
                int tipoPagoSelectedItem = this.GetTipoPagoSeleccionadaIntValue();

                // Branches on the combo's TipoPago id, not on the private enum, and then records
                // the matching private value for focus navigation.
                if (tipoPagoSelectedItem == (int)TipoPagoEnum.Credito)
                {
                    //mostrar valores
                    GridDebitAndCredit(36);
                    GridCheques(0);

                    //grilla de properties
                    this.SetComboTarjeta(true);
                    // Only credit allows choosing instalments; debit below locks the combo at its
                    // first entry.
                    this.cboCuota.IsEnabled = true;

                    this._tipoPagoSeleccionado = TipoPagoSeleccionadoEnum.Credito;

                    //pagina en uso
                    if (_pagosAFocus)
                    {
                        this.cboTarjeta.Focus();
                        _pagosAFocus = false;
                    }
                    // Loads the rate for the first card and instalment and refreshes totals. This
                    // needs a card and an instalment already selected; a failure ends in the catch
                    // below.
                    this.ConfigurarCuotasTarjeta();
                    this.CalcularRecargoCuota();
                    this.CalcularTotalConRecargo();

                }
                else if (tipoPagoSelectedItem == (int)TipoPagoEnum.Debito)
                {
                    //mostrar valores 
                    GridDebitAndCredit(36);
                    GridCheques(0);

                    //grilla de properties
                    this.SetComboTarjeta(false);
                    this._tipoPagoSeleccionado = TipoPagoSeleccionadoEnum.Debito;

                    this.cboCuota.SelectedIndex = 0;
                    this.cboCuota.IsEnabled = false;

                    //pagina en uso
                    if (_pagosAFocus)
                    {
                        this.cboTarjeta.Focus();
                        _pagosAFocus = false;
                    }
                    this.ConfigurarCuotasTarjeta();
                    this.CalcularRecargoCuota();
                    this.CalcularTotalConRecargo();
                }
                else if (tipoPagoSelectedItem == (int)TipoPagoEnum.Cheque)
                {
                    this._chequeRequerido = true;
                    this.GridDebitAndCredit(0);
                    this.GridAgregarControl(0);
                    // Cheques reuse the number row (6) with cheque wording, while the card rows
                    // stay hidden.
                    this.GridNumTarjeta(36);
                    this.GridFocusTarjeta(0);
                    // The issuer, date and bank rows appear only when the cheque module is
                    // available. The same flag decides whether ValidarPagoCheque requires those
                    // fields.
                    if (ElleVex.Modelo.Cache.EsModuloChequesDisponible)
                    {
                        this.GridCheques(36);
                        this.SetComboBanco();
                    }
                    else
                    {
                        this.GridCheques(0);
                    }
                    // grilla de properties
                    this.lbComprobante.Text = StringResources.NumeroCheque;
                    this.txtNumeroComprobante.MaxLength = 24;
                    this._tipoPagoSeleccionado = TipoPagoSeleccionadoEnum.Cheque;

                    if (_pagosAFocus)
                    {
                        this.txtImporte.Focus();
                        _pagosAFocus = false;
                    }
                }

                else if (tipoPagoSelectedItem == (int)TipoPagoEnum.Efectivo)
                {
                    //mostrar valores        
                    this.GridDebitAndCredit(0);
                    this.GridAgregarControl(0);
                    this.GridFocusTarjeta(0);
                    this.GridCheques(0);

                    //seteando la propiedad
                    this._tipoPagoSeleccionado = TipoPagoSeleccionadoEnum.Efectivo;
                    // The first time Efectivo is selected, focus stays where it is and only
                    // _isFirst is cleared; later selections can move focus to the amount.
                    if(!_isFirst && _pagosAFocus)
                    {
                        this.txtImporte.Focus();
                        _pagosAFocus= false;
                    }
                    else
                    {
                        _isFirst = false;
                    }
                    
                }
                else if (tipoPagoSelectedItem == (int)TipoPagoEnum.CtaCte)
                {
                    // Account payments need only the amount, so every optional row is hidden.
                    this.GridDebitAndCredit(0);
                    this.GridAgregarControl(0);
                    this.GridCheques(0);
                    this._tipoPagoSeleccionado = TipoPagoSeleccionadoEnum.CtaCte;

                    if (_pagosAFocus)
                    {
                        this.txtImporte.Focus();
                        _pagosAFocus = false;
                    }
                }


            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }

        }

        private void enfoco_EmisorEndosante(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                // Cheque chain: issuer, issue date, due date, bank.
                this.dtpFechaEmision.Focus();
            }
        }
        private void enfoco_Fecha(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                this.dtpFechaVencimiento.Focus();
            }
        }

        private void enfoco_Banco(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                this.cboBanco.Focus();
            }
        }

        private void fechaEmisionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void fechaVencimientoChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void bancoChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Elige el tipo de tarjeta
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tarjetasChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns early when the card list is cleared or empty.
            Tarjeta selectedTarjeta = this.cboTarjeta.SelectedItem as Tarjeta;
            if (selectedTarjeta == null) { return; }

            //COBO CUOTAS 
            //aca lleno el combobox cuotas segun el id de la tarjeta, y selecciono el primero
            this.cboCuota.ItemsSource = this._orqTarjeta.ObtenerCuotasDisponiblesPorTarjeta(selectedTarjeta.id);
            this.cboCuota.SelectedIndex = 0;

            this.ConfigurarCuotasTarjeta();
            this.CalcularRecargoCuota();
            this.CalcularTotalConRecargo();
        }

        /// <summary>
        /// Selecciona la cuota, y busca el importe recargo y lo agrega en txtRecargo
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cuotaChanged(object sender, SelectionChangedEventArgs e)
        {
            // Carga la tarjeta seleccionada
            if (this.cboCuota.SelectedItem == null) { return; }
            // Reloads the rate for the new instalment count, then recomputes the surcharge and
            // totals.
            this.ConfigurarCuotasTarjeta();
            this.CalcularRecargoCuota();
            this.CalcularTotalConRecargo();
            if (this._firstTime)
            {
                this._firstTime = false;
            }
            this.CalcularRecargoCuota();
        }

        /// <summary>
        /// Cuando hay una seleccion del itemcuota, aca obtiene los porcentajes por cuota, 
        /// la variable _recargo posee el interes de la cuota. 
        /// </summary>
        private void ConfigurarCuotasTarjeta()
        {
            // Requires a selected Tarjeta and an int instalment; otherwise the cast or the id
            // access throws.
            Tarjeta tarjeta = this.cboTarjeta.SelectedItem as Tarjeta;

            int idTarjeta = tarjeta.id;
            int indexItemSelected = (int)this.cboCuota.SelectedItem;
            this._indexItemSelected = indexItemSelected;
            this._tarjetaItemNombre = tarjeta.nombre;

            // The rate is a percentage, and _recargo keeps it so recargoLostFocus can restore it
            // after bad input.
            decimal valorCuota = this._orqTarjeta.ObtenerInteresPorCuota(indexItemSelected, idTarjeta);
            this._recargo = valorCuota;
            this.txtRecargo.Text = valorCuota.ToString(Constantes.FormatoDecimalSinSeparadorMil);

            this.CalcularRecargoCuota();

            // The totals refresh is skipped when payments already equal the invoice total exactly.
            if (this.factura.TotalPagos != this.factura.total)
            {
                this.CalcularTotalConRecargo();
            }
            if (this._firstTime)
            {
                this._firstTime = false;
            }
            this.CalcularRecargoCuota();
        }

        /// <summary>
        /// Verifica si el campo de texto es correcto, luego utiliza el metodo requerido segun la seleccion. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void recargoLostFocus(object sender, RoutedEventArgs e)
        {
            // Rejects text that is not a decimal or that is negative, then puts back the card's
            // stored rate. Empty text passes and is recalculated.
            if ((!string.IsNullOrEmpty(this.txtRecargo.Text)
                    && !Util.EsDecimal(this.txtRecargo.Text))
                || (Util.EsDecimal(this.txtRecargo.Text) && Util.Parse(this.txtRecargo.Text) < 0))
            {
                Util.ShowWarning(StringResources.ErrorTipoCampo, StringResources.InteresPorcentualValido);
                // Restores the last rate loaded from the card, not the last value typed.
                this.txtRecargo.Text = this._recargo.ToString(Constantes.FormatoDecimalSinSeparadorMil);
                return;
            }

            this.CalcularRecargoCuota();
        }

        private void importeLostFocus(object sender, RoutedEventArgs e)
        {
            // The same rule for the amount: a bad value is replaced with the current balance.
            if ((!string.IsNullOrEmpty(this.txtImporte.Text)
                    && !Util.EsDecimal(this.txtImporte.Text))
                    || (Util.EsDecimal(this.txtImporte.Text) && Util.Parse(this.txtImporte.Text) < 0))
            {
                Util.ShowWarning(StringResources.ErrorTipoCampo, StringResources.ImporteValido);
                this.txtImporte.Text = this._importeAPagar.ToString(Constantes.FormatoDecimalSinSeparadorMil);
                return;
            }

            this.CalcularRecargoCuota();
        }

        #endregion

        #region Funciones de Calcular - Pago

        /// <summary>
        /// Valida los datos ingresados antes de agregar el pago y calcula el vuelto
        /// </summary>
        /// <returns>El mensaje de error, vacio si los datos son validos</returns>
        private string ValidarDatosDeEntrada()
        {
            // Clearing change first keeps a value from an earlier rejected attempt from reducing
            // this payment.
            this.factura.Vuelto = 0;

            // Blocks any further payment once payments reach the total.
            if (this.factura.TotalPagos >= this.factura.total)
            {
                return Util.Item(string.Format(StringResources.LaFacturaYaFuePagada));
            }

            if (string.IsNullOrEmpty(this.txtImporte.Text))
            {
                return Util.Item(StringResources.IngreseUnImporte);
            }

            if (!Util.EsDecimal(this.txtImporte.Text))
            {
                // On a non-numeric amount, both the amount and the surcharge-inclusive fields are
                // reset to the balance before the error is returned.
                this.txtImporte.Text = this._importeAPagar.ToString(Constantes.FormatoDecimalSinSeparadorMil);
                this.txtTotalConRecargo.Text = this._importeAPagar.ToString(Constantes.FormatoDecimalSinSeparadorMil);
                return Util.Item(StringResources.ImporteInvalido);
            }

            int tipoPago = this.GetTipoPagoSeleccionadaIntValue();
            string mensaje;

            // Type checks run only after the general checks pass; the first error message found is
            // returned.
            switch (tipoPago)
            {
                case (int)TipoPagoEnum.Credito:
                    mensaje = this.ValidarPagoTarjetaCredito();
                    if (!string.IsNullOrEmpty(mensaje))
                    {
                        return mensaje;
                    }
                    break;
                case (int)TipoPagoEnum.Debito:
                    mensaje = this.ValidarPagoTarjetaDebito();
                    if (!string.IsNullOrEmpty(mensaje))
                    {
                        return mensaje;
                    }
                    break;
                case (int)TipoPagoEnum.Cheque:
                    mensaje = this.ValidarPagoCheque();
                    if (!string.IsNullOrEmpty(mensaje))
                    {
                        return mensaje;
                    }
                    break;
                case (int)TipoPagoEnum.CtaCte:
                    mensaje = this.ValidarPagoCtaCte();
                    if (!string.IsNullOrEmpty(mensaje))
                    {
                        return mensaje;
                    }
                    break;
            }

            // The ceiling is the invoice total, which holds every surcharge line already added
            // (Recalcular runs after each payment).
            decimal totalConRecargos = this.factura.total;

            // The typed surcharge field is subtracted so a card amount that includes surcharge is
            // not counted twice. Rounding the total away from zero avoids rejections on fractional
            // cents.
            if (this.factura.TotalPagos + Util.Parse(this.txtImporte.Text) - Util.Parse(this.txtRecargo.Text)
                > Math.Round(totalConRecargos, 2, MidpointRounding.AwayFromZero))
            {
                //Solo el efectivo y el cheque admiten vuelto
                if (tipoPago != (int)TipoPagoEnum.Efectivo && tipoPago != (int)TipoPagoEnum.Cheque)
                {
                    return Util.Item(StringResources.ElImporteSuperaElTotal);
                }

                // Change is the excess over the total. With a total of 100, 40 paid and 80
                // tendered, it is |100 - 120| = 20.
                decimal diferencia = totalConRecargos - (this.factura.TotalPagos + Util.Parse(this.txtImporte.Text));
                this.factura.Vuelto = Math.Abs(diferencia);
            }

            return string.Empty;
        }

        //Controla la cantidad de pagos con tarjeta de credito aceptados, la cuota y el cupon
        private string ValidarPagoTarjetaCredito()
        {
            int tipoPagoSeleccionadoItemId = this.GetTipoPagoSeleccionadaIntValue();

            // The configured count of credit payments allowed per invoice. A non-numeric setting
            // throws.
            int cuponesCredito = int.Parse(ElleVex.Modelo.Cache.Configuraciones.TotalTarjetasCreditoAceptadas);
            int pagosCreditoRealizados = this.factura.Pagos.Where(p => p.IdTipoPago == (int)TipoPagoEnum.Credito).Count();

            if (this.cboCuota.SelectedIndex == -1)
            {
                return Util.Item(StringResources.SeleccioneUnaTarjeta);
            }

            // For example, with a limit of 2 and two credit payments already made, 2 + 1 > 2 and a
            // third is refused.
            if (pagosCreditoRealizados + 1 > cuponesCredito)
            {
                return Util.Item(string.Format(StringResources.SoloTarjetasCreditoAceptadas, cuponesCredito));
            }

            // An empty surcharge-inclusive total means no instalment rate was applied.
            if (string.IsNullOrEmpty(this.txtTotalConRecargo.Text))
            {
                return Util.Item(StringResources.SeleccioneCuota);
            }

            return this.ValidarPagoTarjeta(tipoPagoSeleccionadoItemId);
        }

        private string ValidarPagoTarjeta(int tipoPagoSeleccionadoItemId)
        {
            // When coupon and batch numbers are not mandatory, card payments skip every check
            // below, including the duplicate check.
            if (!ElleVex.Modelo.Cache.Configuraciones.ComprobanteLoteObligatorios)
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(this.txtNumeroComprobante.Text))
            {
                return Util.Item(StringResources.RequeridoNumeroLote);
            }

            string numeroComprobante = this.txtNumeroComprobante.Text.Trim();

            // Both numbers must be integers once trimmed.
            if (!Util.EsEntero(numeroComprobante))
            {
                return Util.Item(StringResources.AutorizacionInvalida);
            }

            if (string.IsNullOrEmpty(this.txtNumeroLote.Text))
            {
                return Util.Item(StringResources.RequeridoNumeroLote);
            }

            string numeroLote = this.txtNumeroLote.Text.Trim();

            if (!Util.EsEntero(numeroLote))
            {
                return Util.Item(StringResources.NumeroLoteInvalido);
            }

            int idTarjeta = (this.cboTarjeta.SelectedItem as Tarjeta).id;

            // Looks for the same type, trimmed number, batch and card among this invoice's
            // payments.
            bool existeComprobanteLocal = this.factura.Pagos.Where(p =>
                p.IdTipoPago == tipoPagoSeleccionadoItemId
                && p.NumeroComprobante == numeroComprobante
                && p.NumeroLote == numeroLote
                && p.IdTarjeta == idTarjeta)
            .Any();


            PagoVO filtroComprobanteTarjeta = new PagoVO()
            {
                IdTipoPago = tipoPagoSeleccionadoItemId,
                NumeroComprobante = numeroComprobante,
                NumeroLote = numeroLote,
                IdTarjeta = idTarjeta
            };

            OrquestadorPagos orquestadorPagos = new OrquestadorPagos();
            // Checks stored payments for the same combination; either match rejects the coupon.
            bool existeComprobanteTarjetaTrans = orquestadorPagos.GetComprobantesByFiltros(filtroComprobanteTarjeta).Any();

            if (existeComprobanteLocal || existeComprobanteTarjetaTrans)
            {
                return Util.Item(StringResources.ElCuponYaFueIngresado);
            }

            return string.Empty;
        }

        private string ValidarPagoTarjetaDebito()
        {
            int cuponesDebito = int.Parse(ElleVex.Modelo.Cache.Configuraciones.TotalTarjetasDebitoAceptadas);
            int pagosDebitoRealizados = this.factura.Pagos.Where(p => p.IdTipoPago == (int)TipoPagoEnum.Debito).Count();

            int tipoPagoSeleccionadoItemId = this.GetTipoPagoSeleccionadaIntValue();

            // Debit has its own configured count and skips the instalment check.
            if (pagosDebitoRealizados + 1 > cuponesDebito)
            {
                return Util.Item(string.Format(StringResources.SoloTarjetasDebitoAceptadas, cuponesDebito));
            }

            if (string.IsNullOrEmpty(this.txtTotalConRecargo.Text))
            {
                return Util.Item(StringResources.SeleccioneCuota);
            }

            return this.ValidarPagoTarjeta(tipoPagoSeleccionadoItemId);

        }
        private string ValidarPagoCheque()
        {
            int tipoPagoSeleccionadoItemId = this.GetTipoPagoSeleccionadaIntValue();

            int cuponCheques = int.Parse(ElleVex.Modelo.Cache.Configuraciones.TotalChequesAceptados);
            int pagosChequesRealizados =
                this.factura.Pagos.Where(p => p.IdTipoPago == (int)TipoPagoEnum.Cheque).Count();


            // The per-invoice cheque count comes from configuration.
            if (pagosChequesRealizados + 1 > cuponCheques)
            {
                return Util.Item(string.Format(StringResources.SoloChequesAceptados, cuponCheques));
            }

            if (string.IsNullOrEmpty(this.txtNumeroComprobante.Text))
            {
                return Util.Item(StringResources.IngreseNumeroCheque);
            }


            // The issuer, both dates, the bank and a due date no earlier than the issue date are
            // required only when the cheque module is available.
            if (ElleVex.Modelo.Cache.EsModuloChequesDisponible)
            {
                if (string.IsNullOrEmpty(this.txtEmisorEndosante.Text))
                {
                    return Util.Item(StringResources.ElIngreseEmisorEndosantePorFav);
                }

                if (string.IsNullOrEmpty(this.dtpFechaEmision.Text))
                {
                    return Util.Item(StringResources.LaFechaEmisionNoPuedeEstarVacia);
                }

                if (string.IsNullOrEmpty(this.dtpFechaVencimiento.Text))
                {
                    return Util.Item(StringResources.LaFechaVencimientoNoPuedeEstarVacia);
                }

                if (this.cboBanco.SelectedIndex == -1)
                {
                    return Util.Item(StringResources.SeleccionarUnBanco);
                }

                if (this.dtpFechaVencimiento.SelectedDate.Value < this.dtpFechaEmision.SelectedDate.Value)
                {
                    return Util.Item(StringResources.FechaVencimientoDebeSerMayorOIgualQueFechaDeEmision);
                }
            }
            // The cheque number is checked for earlier use with the text exactly as typed, not
            // trimmed.
            if (this._orqCheques.ExisteChequeByNumero(this.txtNumeroComprobante.Text))
            {
                return Util.Item(StringResources.ElNumeroDeChequeYaEstaSiendoUtilizado);
            }

            return string.Empty;
        }

        private string ValidarPagoCtaCte()
        {
            int tipoPagoSeleccionadoItemId = this.GetTipoPagoSeleccionadaIntValue();

            int maximoPagosCtasCtes = int.Parse(ElleVex.Modelo.Cache.Configuraciones.TotalCtaCteAceptadas);
            var cantidadPagosCtaCtes = this.factura.Pagos.Where(p => p.IdTipoPago == (int)TipoPagoEnum.CtaCte).Count();


            // The configured limit on account payments for each invoice.
            if (cantidadPagosCtaCtes + 1 > maximoPagosCtasCtes)
            {

                return Util.Item(String.Format(StringResources.SoloCuentaCorrienteAceptados, maximoPagosCtasCtes));
            }


            // Account payment also depends on the invoice allowing it.
            if (!this.factura.PuedePagarCuentaCorriente)
            {
                return Util.Item(StringResources.ClientePorCtaCte);

            }
            return string.Empty;
        }
        #endregion   

        #region Eventos
        /// <summary>
        /// Predicate that matches a ClienteCtaCteVO to the invoice's client id, the same condition
        /// as the lambda used in btnAceptar_Click.
        /// </summary>
        private bool ClienteCanUseLimiteCtaCte(ClienteCtaCteVO c) { return c.IdCliente == this.factura.Cliente.id; }
        #endregion

        #region clases privadas
        /// <summary>
        /// Private payment-type codes used for focus routing. SetPropiedadesDatagrid and
        /// LimpiarControles map the stored client type to these by adding 1, so a stored 1 becomes
        /// Debito (2).
        /// </summary>
        private enum TipoPagoSeleccionadoEnum
        {
            None = 0,
            Credito = 1,
            Debito = 2,
            Cheque = 3,
            Efectivo = 4,
            CtaCte = 5
        }
        #endregion
    }
}
