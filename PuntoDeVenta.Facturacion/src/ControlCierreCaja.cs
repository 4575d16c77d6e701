/*
 * Shows a WPF popup that closes a cash register. The constructor loads the expected closing
 * balance from OrquestadorCaja into _CajaVO. The close button checks the cash, credit, debit and
 * cheque amounts the user typed and compares them with that balance. If they differ, it first
 * records a difference movement. It then records a closing movement and an income movement into
 * "CajaGrande", using the "UsuarioAnterior" variants when _IsFinCaja is true. Finally it raises
 * Movimiento and then DebeCerrar(true). Lost-focus and Enter-key handlers clean up each amount,
 * keep a running total and move the cursor through the fields.
 */
namespace PuntoDeVenta
{
    using BaseLibrary;
    using ElleVex.Entities;
    using ElleVex.Entities.ValueObjects;
    using ElleVex.Modelo;
    using static ElleVex.Modelo.Cache;
    using ElleVex.Modelo.Fiscal;
    using PuntoDeVenta;
    using System;
    using System.CodeDom.Compiler;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using System.Text;
    using Wpf.Library;

    /// <summary>
    /// Interaction logic for ControlCierreCaja.xaml
    /// </summary>
    public sealed partial class ControlCierreCaja : UserControl, Wpf.Library.IPopupChild, Wpf.Library.IPopupChildClose
    {
        /// <summary>
        /// Created in the constructor and used for every read and write of cash movements, so it
        /// must exist before CargarCierreReiniciado runs.
        /// </summary>
        private OrquestadorCaja _OCaja;
        /// <summary>
        /// Expected balance loaded at construction. btnCerrarCaja_Click reads its SaldoInicial and
        /// amounts, so a null value here must keep the button disabled.
        /// </summary>
        private CajaVO _CajaVO;
        /// <summary>
        /// Chooses which recording methods btnCerrarCaja_Click calls: the plain
        /// IngresarMovimiento/CajaGrande pair when false, or the UsuarioAnterior pair when true.
        /// </summary>
        private bool _IsFinCaja;
        /// <summary>
        /// This is a private delegate rather than a public event, so callers subscribe only through
        /// AgregarMovimiento/EliminarMovimiento. It is invoked once after a close is recorded.
        /// </summary>
        private EventHandler<MovimientoCajaEventArgs> Movimiento;

        public ControlCierreCaja(bool IsFinCaja)
        {
            this._IsFinCaja = IsFinCaja;
            this.InitializeComponent();
            try
            {
                // If this constructor or CargarCierreReiniciado throws, _CajaVO stays null and the
                // catch below disables the close button.
                this._OCaja = new OrquestadorCaja();
                this.CargarCierreReiniciado();
                bool hasImpresoraFiscal;
                // The fiscal options appear only when the setting parses as the boolean true. A
                // missing or unparsable value leaves them hidden, and then the fiscal flags are
                // passed as false unless the checkboxes are checked elsewhere.
                if (bool.TryParse(Configuraciones.ImpresoraFiscal, out hasImpresoraFiscal) && hasImpresoraFiscal)
                {
                    this.cbxImprimirZ.Visibility = Visibility.Visible;
                    this.cbxReiniciarNumeroCierreFiscal.Visibility = Visibility.Visible;
                }
            }
            catch (Exception exception)
            {
                Wpf.Library.Util.HandleException(exception);
                // The button is disabled only when the balance never loaded. An exception thrown
                // after _CajaVO was assigned leaves the button enabled.
                if (this._CajaVO == null)
                {
                    this.btnCerrarCaja.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Registra el método a ejecutar cuando se produzca un evento de Movimiento.
        /// </summary>
        /// <param name="eventHandler">El método que se estará ejecutando.</param>
        public void AgregarMovimiento(EventHandler<MovimientoCajaEventArgs> eventHandler)
        {
            // Locks on the instance so that concurrent add and remove calls cannot lose a handler
            // while the delegate field is replaced.
            lock (this)
            {
                Movimiento = (EventHandler<MovimientoCajaEventArgs>)Delegate.Combine(Movimiento, eventHandler);
            }
        }

        /// <summary>
        /// Elimina el método que se ejecutaba cuando se producía un evento de Movimiento.
        /// </summary>
        /// <param name="eventHandler">El método que se estará ejecutando.</param>
        public void EliminarMovimiento(EventHandler<MovimientoCajaEventArgs> eventHandler)
        {
            lock (this)
            {
                Movimiento = (EventHandler<MovimientoCajaEventArgs>)Delegate.Remove(Movimiento, eventHandler);
            }
        }

        private void CargarCierreReiniciado()
        {
            // _CajaVO is assigned before the OcultarDatosCierreCaja check. The totals are
            // therefore available for comparison even when the labels stay blank.
            CajaVO cajaVO = _OCaja.ObtenerSaldoCierreCaja();
            _CajaVO = cajaVO;
            if (Configuraciones.OcultarDatosCierreCaja)
            {
                return;
            }
            // The expected cash includes the opening balance. For example, MontoEfectivo 500 and
            // SaldoInicial 100 shows 600. If either value is null, the lifted sum is null and
            // GetTextoValorFormateado shows 0.
            this.lblTotalEfectivo.Text = GetTextoValorFormateado(cajaVO.MontoEfectivo + cajaVO.SaldoInicial);
            this.lblTotalCredito.Text = GetTextoValorFormateado(cajaVO.MontoCredito);
            this.lblTotalDebito.Text = GetTextoValorFormateado(cajaVO.MontoDebito);
            this.lblTotalCheque.Text = GetTextoValorFormateado(cajaVO.MontoCheque);
            this.lblSaldoInicialEfectivoVentas.Text = GetTextoValorFormateado(cajaVO.SaldoInicial);
            this.lblSaldoInicialEfectivoSaldoInicial.Text = GetTextoValorFormateado(cajaVO.SaldoInicial);
            this.lblTotalGeneral.Text = GetTextoValorFormateado(new decimal?(cajaVO.GetTotal(true)));
        }

        /// <summary>
        /// Returns the concatenated error texts, and an empty string means every amount passed.
        /// Each amount is parsed with the current culture. An empty box counts as 0. Text that does
        /// not parse, or a negative value, adds the field's error. A value above 99900 asks the
        /// user to confirm, and declining adds the same error again.
        /// </summary>
        private string ValidarControles()
        {
            var maxValue = 99900m;

            StringBuilder stringBuilder = new StringBuilder();
            decimal value = decimal.Zero;

            // EFVO
            if (!string.IsNullOrEmpty(this.txtEfectivo.Text) && !decimal.TryParse(this.txtEfectivo.Text, out value) || value < decimal.Zero)
            {
                stringBuilder.Append(Util.Item("UcCierreCajaItemEfvo"));
            }
            if (value > maxValue && !Util.ShowQuestion("UcCierreCajaTituloAlerta", "UcCierreCajaItemEfvo2"))
            {
                stringBuilder.Append(Util.Item("UcCierreCajaItemEfvo"));
            }

            // CRÉDITO
            value = decimal.Zero;
            if (!string.IsNullOrEmpty(this.txtCredito.Text) && !decimal.TryParse(this.txtCredito.Text, out value) || value < decimal.Zero)
            {
                stringBuilder.Append(Util.Item("UcCierreCajaItemCredito"));
            }
            if (value > maxValue && !Util.ShowQuestion("UcCierreCajaTituloAlerta", "UcCierreCajaItemCredito2"))
            {
                stringBuilder.Append(Util.Item("UcCierreCajaItemCredito"));
            }

            // DÉBITO
            value = decimal.Zero;
            if (!string.IsNullOrEmpty(this.txtDebito.Text) && !decimal.TryParse(this.txtDebito.Text, out value) || value < decimal.Zero)
            {
                stringBuilder.Append(Util.Item("UcCierreCajaItemDebito"));
            }
            if (value > maxValue && !Util.ShowQuestion("UcCierreCajaTituloAlerta", "UcCierreCajaItemDebito2"))
            {
                stringBuilder.Append(Util.Item("UcCierreCajaItemDebito"));
            }

            // CHEQUE
            value = decimal.Zero;
            if (!string.IsNullOrEmpty(this.txtCheque.Text) && !decimal.TryParse(this.txtCheque.Text, out value) || value < decimal.Zero)
            {
                stringBuilder.Append(Util.Item("UcCierreCajaItemCheque"));
            }
            if (value > maxValue && !Util.ShowQuestion("UcCierreCajaTituloAlerta", "UcCierreCajaItemCheque2"))
            {
                stringBuilder.Append(Util.Item("UcCierreCajaItemCheque"));
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// A null amount is shown as zero currency in the current culture, so a missing balance
        /// never leaves a label empty.
        /// </summary>
        private string GetTextoValorFormateado(decimal? value)
        {
            if (!value.HasValue)
                return 0.ToString("c");
            return value.Value.ToString("c");
        }

        /// <summary>
        /// Adds the four typed amounts and shows the sum in lblTotalIngresado. It does not compare
        /// them with _CajaVO. For example, 600 + 200 + 150 + 0 shows 950.
        /// </summary>
        private void CalcularDiferencia()
        {
            decimal efectivo = Util.Parse(this.txtEfectivo.Text);
            decimal credito = Util.Parse(this.txtCredito.Text);
            decimal debito = Util.Parse(this.txtDebito.Text);
            decimal cheque = Util.Parse(this.txtCheque.Text);
            this.lblTotalIngresado.Text = this.GetTextoValorFormateado(new decimal?(efectivo + credito + debito + cheque));
        }

        /// <summary>
        /// Text that is not a decimal gets a warning and is replaced with "0". Other text,
        /// including empty text, is rewritten as Util.Parse's result, so the box shows the number
        /// that will be used.
        /// </summary>
        private void AdministrarMontoValue(TextBox textBox)
        {
            if (!string.IsNullOrEmpty(textBox.Text) && !Util.EsDecimal(textBox.Text))
            {
                Util.ShowWarning("UcCierreCajaTituloAlerta", "UcCierreCajaBodyDebeIngresarNumeroTitulo");
                textBox.Text = 0.0.ToString();
            }
            else
                textBox.Text = Util.Parse(textBox.Text).ToString();
        }

        /// <summary>
        /// Creates a movement tagged with Configuraciones.MPCierreCaja and records it. The Z-print
        /// and counter-reset flags are true only when tipo is Cierre and the matching checkbox is
        /// checked, so difference movements never trigger fiscal actions. Only
        /// CierreFiscalException is handled here, and any other exception passes to the caller.
        /// </summary>
        private Guid IngresarMovimientoCierre(TipoCajaEnum tipo, CajaVO data, bool guardarMovimiento)
        {

            Caja caja = this._OCaja.CrearMovimiento(false, data, Configuraciones.MPCierreCaja, tipo, (Factura)null);
            try
            {
                this._OCaja.IngresarMovimiento(caja, tipo == TipoCajaEnum.Cierre && this.cbxImprimirZ.IsChecked.Value, tipo == TipoCajaEnum.Cierre && this.cbxReiniciarNumeroCierreFiscal.IsChecked.Value);
            }
            catch (CierreFiscalException ex)
            {
                // The movement has already been built. If the user agrees, this retries only the
                // fiscal closing with the same flags, and a second failure just shows a warning.
                // The method returns the movement's identifier in every one of these cases.
                if (Util.ShowQuestion("UcCierreCajaTituloHUboUnErrorPrinter", "UcCierreCajaBodyPrinterDespuesConexion"))
                {
                    try
                    {
                        this._OCaja.Cierres(tipo == TipoCajaEnum.Cierre && this.cbxImprimirZ.IsChecked.Value, tipo == TipoCajaEnum.Cierre && this.cbxReiniciarNumeroCierreFiscal.IsChecked.Value);
                    }
                    catch (CierreFiscalException ex2)
                    {
                        Util.ShowWarning("UcCierreCajaTituloHUboUnErrorPrinter", "UcCierreCajaBodyNoSeGuardoEnFiscal");
                    }
                }
            }
            return caja.identificador;
        }

        /// <summary>
        /// Same flow as the overload above, but the movement carries an empty string instead of
        /// MPCierreCaja and uses the UsuarioAnterior calls for both recording and the fiscal retry.
        /// btnCerrarCaja_Click uses it when _IsFinCaja is true.
        /// </summary>
        private Guid IngresarMovimientoCierre(TipoCajaEnum tipo, CajaVO data)
        {

            Caja caja = this._OCaja.CrearMovimiento(false, data, string.Empty, tipo, (Factura)null);
            try
            {
                this._OCaja.IngresarMovimientoUsuarioAnterior(caja, tipo == TipoCajaEnum.Cierre && this.cbxImprimirZ.IsChecked.Value, tipo == TipoCajaEnum.Cierre && this.cbxReiniciarNumeroCierreFiscal.IsChecked.Value);
            }
            catch (CierreFiscalException ex)
            {
                if (Util.ShowQuestion("UcCierreCajaTituloHUboUnErrorPrinter", "UcCierreCajaBodyPrinterDespuesConexion"))
                {
                    try
                    {
                        this._OCaja.CierresUsuarioAnterior(tipo == TipoCajaEnum.Cierre && this.cbxImprimirZ.IsChecked.Value, tipo == TipoCajaEnum.Cierre && this.cbxReiniciarNumeroCierreFiscal.IsChecked.Value);
                    }
                    catch (CierreFiscalException ex2)
                    {
                        Util.ShowWarning("UcCierreCajaTituloHUboUnErrorPrinter", "UcCierreCajaBodyNoSeGuardoEnFiscal");
                    }
                }
            }

            return caja.identificador;
        }

        private void IngresarMovimientoCajaGrande(TipoCajaEnum tipo, CajaVO data)
        {
            // The true first argument and the "CajaGrande" tag separate these movements from the
            // register's own closing movements.
            Caja caja = this._OCaja.CrearMovimiento(true, data, "CajaGrande", tipo, (Factura)null);
            this._OCaja.IngresarMovimientoCajaGrande(caja, true);
        }

        private void IngresarMovimientoCajaGrandeUsuarioAnterior(TipoCajaEnum tipo, CajaVO data)
        {
            Caja caja = this._OCaja.CrearMovimiento(true, data, "CajaGrande", tipo, (Factura)null);
            this._OCaja.IngresarMovimientoCajaGrandeUsuarioAnterior(caja);
        }

        #region IPopupChild Members

        /// <summary>
        /// Raised with true after a successful close so the hosting popup can close. A cancelled or
        /// invalid attempt does not raise it.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        #endregion

        private void btnCerrarCaja_Click(object sender, RoutedEventArgs e)
        {
            CajaVO diferencias = new CajaVO();
            string tError = this.ValidarControles();
            // Validation failures show all messages together and record nothing.
            if (!string.IsNullOrEmpty(tError))
            {
                Util.ShowWarning("UcCierreCajaValidaciones", tError);
            }
            else
            {
                // Only the typed amounts come from the form. SaldoInicial is copied from the
                // loaded balance so the recorded closing keeps the same opening cash.
                CajaVO data = new CajaVO()
                {
                    MontoEfectivo = new decimal?(Util.Parse(this.txtEfectivo.Text)),
                    MontoCredito = new decimal?(Util.Parse(this.txtCredito.Text)),
                    MontoDebito = new decimal?(Util.Parse(this.txtDebito.Text)),
                    MontoCheque = new decimal?(Util.Parse(this.txtCheque.Text)),
                    SaldoInicial = this._CajaVO.SaldoInicial
                };
                bool sobrantes = false;
                // The assignment inside the condition keeps the result in sobrantes, which chooses
                // the final message shown to the user.
                if (sobrantes = this.ObtenerSumaSobrantesYFaltantes(data))
                {
                    // Each difference is the typed amount minus the expected one, with cash
                    // compared against cash plus opening balance. For example, typed cash 580
                    // against 500 + 100 gives -20. Nullable arithmetic makes a field null if
                    // either side is null.
                    diferencias = new CajaVO()
                    {
                        MontoEfectivo = data.MontoEfectivo - (this._CajaVO.MontoEfectivo + this._CajaVO.SaldoInicial),
                        MontoCredito = data.MontoCredito - this._CajaVO.MontoCredito,
                        MontoDebito = data.MontoDebito - this._CajaVO.MontoDebito,
                        MontoCheque = data.MontoCheque - this._CajaVO.MontoCheque,
                        SaldoInicial = data.SaldoInicial
                    };
                    // The same overall difference is stored on both objects, so the closing
                    // movement and the difference movement carry equal Diferencia values.
                    data.Diferencia = data.GetTotal(false) - this._CajaVO.GetTotal(true);
                    diferencias.Diferencia = data.GetTotal(false) - this._CajaVO.GetTotal(true);
                    if (!Configuraciones.OcultarDatosCierreCaja)
                    {
                        StringBuilder questionMessage = new StringBuilder(Util.StringValue("MainMenuBodyDeseaCrearSobrantes"));
                        questionMessage.Append("\n");
                        questionMessage.Append(string.Format(Util.StringValue("GlobalEfectivo"), (object)Util.ObtenerValorFormateado(diferencias.MontoEfectivo)));
                        questionMessage.Append("\n");
                        questionMessage.Append(string.Format(Util.StringValue("GlobalCredito"), (object)Util.ObtenerValorFormateado(diferencias.MontoCredito)));
                        questionMessage.Append("\n");
                        questionMessage.Append(string.Format(Util.StringValue("GlobalDebito"), (object)Util.ObtenerValorFormateado(diferencias.MontoDebito)));
                        questionMessage.Append("\n");
                        questionMessage.Append(string.Format(Util.StringValue("GlobalCheque"), (object)Util.ObtenerValorFormateado(diferencias.MontoCheque)));
                        questionMessage.Append("\n");
                        questionMessage.Append("\n");
                        questionMessage.Append(Util.StringValue("MainMenuBodyParaCerrarCajaSePrecisaQueElMontoCierreCorrespondiente"));
                        // Declining returns before anything is recorded. When
                        // OcultarDatosCierreCaja is true no question is asked, and the differences
                        // are recorded without confirmation.
                        if (!Util.ShowQuestion("GlobalAtencion", questionMessage.ToString()))
                        {
                            return;
                        }
                    }
                    TipoCajaEnum tipo = TipoCajaEnum.Diferencia;

                    // A positive difference (more was counted than expected) is recorded as
                    // DiferenciaAFavor. Zero, negative or null is recorded as Diferencia, because
                    // a null comparison is false.
                    if (diferencias.Diferencia > decimal.Zero)
                    {
                        tipo = TipoCajaEnum.DiferenciaAFavor;
                    }
                    // The difference movement is recorded before the closing movement. Its
                    // identifier is not kept.
                    this.IngresarMovimientoCierre(tipo, diferencias, true);
                }
                if (!this._IsFinCaja)
                {
                    // The closing movement's identifier is stored on data before data is passed to
                    // the CajaGrande movement and to Movimiento subscribers.
                    data.Identificador = this.IngresarMovimientoCierre(TipoCajaEnum.Cierre, data, true);
                    this.IngresarMovimientoCajaGrande(TipoCajaEnum.Ingreso, data);
                }
                else
                {
                    data.Identificador = this.IngresarMovimientoCierre(TipoCajaEnum.Cierre, data);
                    this.IngresarMovimientoCajaGrandeUsuarioAnterior(TipoCajaEnum.Ingreso, data);
                }
                if (!Configuraciones.OcultarDatosCierreCaja)
                {
                    if (sobrantes)
                    {
                        StringBuilder questionMessage = new StringBuilder(Util.StringValue("UcCierreCajaAvisoTipoCierre"));
                        questionMessage.Append("\n");
                        questionMessage.Append(string.Format(Util.StringValue("GlobalEfectivo"), (object)Util.ObtenerValorFormateado(diferencias.MontoEfectivo)));
                        questionMessage.Append("\n");
                        questionMessage.Append(string.Format(Util.StringValue("GlobalCredito"), (object)Util.ObtenerValorFormateado(diferencias.MontoCredito)));
                        questionMessage.Append("\n");
                        questionMessage.Append(string.Format(Util.StringValue("GlobalDebito"), (object)Util.ObtenerValorFormateado(diferencias.MontoDebito)));
                        questionMessage.Append("\n");
                        questionMessage.Append(string.Format(Util.StringValue("GlobalCheque"), (object)Util.ObtenerValorFormateado(diferencias.MontoCheque)));
                        Util.ShowWarning("GlobalAtencion", questionMessage.ToString());
                    }
                    else
                    {
                        Util.ShowInfo("GlobalAtencion", "UcCierreCajaAviso");
                    }
                }
                // Subscribers receive the typed amounts with the closing identifier, not the
                // differences.
                if (this.Movimiento != null)
                {
                    MovimientoCajaEventArgs args = new MovimientoCajaEventArgs();
                    args.EstablecerCaja(data);
                    this.Movimiento((object)this, args);
                }
                // Runs after Movimiento, so subscribers see the close before the popup is asked to
                // close.
                if (this.DebeCerrar != null)
                {
                    this.DebeCerrar((object)this, new GenericEventArgs<bool>(true));
                }
            }
        }

        /// <summary>
        /// Returns true when the typed total differs from the expected total, or when any single
        /// amount differs. Null is treated as 0 in the per-field checks. For example, cash 650 with
        /// credit 0 against an expected cash of 600 and credit 50 has equal totals but differing
        /// fields, so it returns true.
        /// </summary>
        private bool ObtenerSumaSobrantesYFaltantes(CajaVO data)
        {
            if (data.GetTotal(false) != this._CajaVO.GetTotal(true))
            {
                return true;
            }
            // Typed cash is compared with expected cash plus opening balance, the same way the
            // cash label and the differences are built.
            if (data.MontoEfectivo.GetValueOrDefault() != this._CajaVO.MontoEfectivo.GetValueOrDefault() + this._CajaVO.SaldoInicial.GetValueOrDefault())
            {
                return true;
            }
            if (data.MontoCredito.GetValueOrDefault() != this._CajaVO.MontoCredito.GetValueOrDefault())
            {
                return true;
            }
            if (data.MontoDebito.GetValueOrDefault() != this._CajaVO.MontoDebito.GetValueOrDefault())
            {
                return true;
            }
            if (data.MontoCheque.GetValueOrDefault() != this._CajaVO.MontoCheque.GetValueOrDefault())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each amount is cleaned up first so that the running total adds the value that will be
        /// submitted.
        /// </summary>
        private void txtEfectivo_LostFocus(object sender, RoutedEventArgs e)
        {
            this.AdministrarMontoValue(sender as TextBox);
            this.CalcularDiferencia();
        }

        private void txtCredito_LostFocus(object sender, RoutedEventArgs e)
        {
            this.AdministrarMontoValue(sender as TextBox);
            this.CalcularDiferencia();
        }

        private void txtDebito_LostFocus(object sender, RoutedEventArgs e)
        {
            this.AdministrarMontoValue(sender as TextBox);
            this.CalcularDiferencia();
        }

        private void txtCheque_LostFocus(object sender, RoutedEventArgs e)
        {
            this.AdministrarMontoValue(sender as TextBox);
            this.CalcularDiferencia();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any failure while setting the initial focus is ignored so that loading the popup
                // continues.
                this.txtEfectivo.Focus();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Enter moves focus through the fields in this order: cash, credit, debit, cheque, then
        /// the close button. The button itself is not pressed.
        /// </summary>
        private void txtEfectivo_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e))
                {
                    this.txtCredito.Focus();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void txtCredito_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e))
                {
                    this.txtDebito.Focus();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void txtDebito_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e))
                {
                    this.txtCheque.Focus();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void txtCheque_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e))
                {
                    // Leaves focus on the button so the next key press can confirm the close.
                    this.btnCerrarCaja.Focus();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
    }
}
