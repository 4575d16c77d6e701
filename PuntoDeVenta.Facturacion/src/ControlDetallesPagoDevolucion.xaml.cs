/*
 * Lets the cashier build the list of payments for one invoice (FacturaVO) and keeps the payment
 * grid, the total, paid and remaining labels and the amount box in step with factura.Pagos.
 * Picking a payment type shows or hides grid rows for card, installment and voucher data. For
 * cards it also loads the card list, the installment options and the interest rate that turns the
 * typed amount into a surcharge. The add button first runs ValidarRequisitosPago, which may set
 * factura.Vuelto, then builds a PagoVO, adds it and follows with Recalcular, ActualizarPagos and
 * ReiniciarPago so totals and inputs reflect the new state. ActualizarPagos raises DebeCerrar once
 * the remaining balance is one unit or less, and the handlers share importeAdelantado,
 * importeRecargo and the first-time focus flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using Wpf.Library;
using BaseLibrary;
using static ElleVex.Modelo.Cache;
using ElleVex.Modelo.Entities.ValueObjects;

namespace PuntoDeVenta
{
	/// <summary>
	/// Lógica de interacción para ControlDetallesPagoDevolucion.xaml
	/// </summary>
	public sealed partial class ControlDetallesPagoDevolucion : System.Windows.Controls.UserControl, Wpf.Library.IPopupChild, Wpf.Library.IPopupChildClose
	{
		private OrquestadorFacturacion orquestadorFacturacion;
		private OrquestadorTarjeta orquestadorTarjeta;
		private FacturaVO factura;
		/// <summary>
		/// Installment code taken from cmbCuotas by CuotaOTarjetaCambio; it is passed with the card
		/// name to EstablecerRecargoFacturaDetalle when a card payment is added.
		/// </summary>
		private int codigoCuota = 0;
		/// <summary>
		/// Surcharge for the payment being typed, computed by ActualizarTipoCambioPago; it is set
		/// back to 0 after each added payment and by ReiniciarPago.
		/// </summary>
		private decimal importeRecargo = 0;
		/// <summary>
		/// Rate last read for the selected card and installment; txtInteres_LostFocus puts it back
		/// when the typed rate is invalid.
		/// </summary>
		private decimal interesCuota;
		private string tarjeta;
		/// <summary>
		/// When positive, ActualizarPagos rebuilds the subtotal with the surcharge and
		/// ActualizarTipoCambioPago stops using the invoice's own surcharged total; it starts at 0.
		/// </summary>
		private decimal vueltoPosible = 0;
		/// <summary>
		/// Tracks the chosen payment type for keyboard navigation; set by the type combo handler
		/// and by the mapping from factura.TipoPagoClienteSeleccionado.
		/// </summary>
		private TipoPagoSeleccionadoEnum tipoPagoSeleccionado = TipoPagoSeleccionadoEnum.None;
		/// <summary>
		/// Remaining balance, total minus the sum of payments and never below zero; it is the
		/// default typed amount and the fallback when the amount box holds invalid text.
		/// </summary>
		decimal importeAdelantado;
		decimal montoDescPorNotaCredito;
		/// <summary>
		/// True only through the constructor that receives a credit note discount; ReiniciarPago
		/// then preselects cheque instead of the customer's type.
		/// </summary>
		bool esCobroPorSaldo;
		/// <summary>
		/// Minimum typed amount, 0.05, below which ActualizarTipoCambioPago leaves the surcharge
		/// untouched.
		/// </summary>
		private decimal ImporteInicial = 0.05M;
		/// <summary>
		/// Each flag lets a handler move focus or act only on its first run, so later reselections
		/// do not pull focus away.
		/// </summary>
		private bool pagoCambioPrimeraVez = true;
		private bool porcentajeCambioPrimeraVez = true;
		private bool validarMonedaEscPrimeraVez = true;
		/// <summary>
		/// Backing delegate for DebeCerrar; ActualizarPagos checks it for null before raising it.
		/// </summary>
		private EventHandler<BaseLibrary.GenericEventArgs<bool>> debeCerrarEvent;
		
		public event EventHandler<GenericEventArgs<bool>> DebeCerrar
		{
			add { debeCerrarEvent += value; }
			remove { debeCerrarEvent -= value; }
		}

		public ControlDetallesPagoDevolucion()
		{
			InicializarComponente();
		}
		/// <summary>
		/// Used when collecting a balance: the discount is rounded to two decimals before
		/// InicializarDatos seeds a cash row with it.
		/// </summary>
		public ControlDetallesPagoDevolucion(FacturaVO f, decimal montoDescPorNotaCredito) {
			this.factura = f;
			this.montoDescPorNotaCredito = Math.Round(montoDescPorNotaCredito, 2);
			this.esCobroPorSaldo = true;
			InicializarComponente();
			InicializarDatos();
		}
		public ControlDetallesPagoDevolucion(FacturaVO f)
		{
			this.factura = f;
			InicializarComponente();
		}

		/// <summary>
		/// Does nothing with a zero discount. With no payments yet it adds a cash payment of the
		/// discount, marked EsDTOPorNC and keeping the rounded invoice total as ImporteOriginal; an
		/// existing list is kept as is. It then rebinds, recalculates and resets the inputs in the
		/// same order used after a manual payment.
		/// </summary>
		private void InicializarDatos()
		{
			if (montoDescPorNotaCredito == 0) return;

			if (!factura.Pagos.Any())
			{
				var pagoVO = new PagoVO
				{
					ItemPagoNumero = 1,
					Importe = montoDescPorNotaCredito,
					IdTipoPago = (int)TipoPagoEnum.Efectivo,
					TipoPagoNombre = "Efectivo",
					ImporteOriginal = Math.Round(factura.total, 2),
					EsDTOPorNC = true,
				};
				factura.AgregarDetallePago(pagoVO);
			}
			dgrPagos.ItemsSource = factura.Pagos;
			dgrPagos.Items.Refresh();
			factura.Recalcular();
			ActualizarPagos();
			ReiniciarPago();
		}

		private void InicializarComponente()
		{
			// The XAML tree is built first so the named controls exist before HabilitarPago and
			// InicializarControles touch them; a failure creating the orchestrators is reported
			// and setup continues.
			this.InitializeComponent();
			try
			{
				orquestadorFacturacion = new OrquestadorFacturacion();
				orquestadorTarjeta = new OrquestadorTarjeta();
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
			HabilitarPago();
			InicializarControles();
		}

		private void HabilitarPago(){
			// Credit notes keep the amount box disabled, so their payments take the prefilled
			// amount.
			txtPago.IsEnabled = !factura.EsNotaCredito();
		}

		private void InicializarControles()
		{
			dgrPagos.ItemsSource = factura.Pagos;

			// Credit notes get only the payment types valid for the default customer; other
			// invoices get the full list.
			var tiposPago = (factura.EsNotaCredito()) ? orquestadorFacturacion.ObtenerTiposPagoValidoClienteDefault().Valores : orquestadorFacturacion.ObtenerTiposPago().Valores;
			cmbTiposPago.ItemsSource = tiposPago;

			if (factura.TipoPagoClienteSeleccionado > 0)
			{
				// A value n maps to the enum value n + 1, since Enum.Parse reads the numeric
				// string, and to combo index n - 1; for n = 2 that is Cheque and the second combo
				// entry.
				tipoPagoSeleccionado = (TipoPagoSeleccionadoEnum)Enum.Parse(typeof(TipoPagoSeleccionadoEnum), (factura.TipoPagoClienteSeleccionado + 1).ToString());
				cmbTiposPago.SelectedIndex = factura.TipoPagoClienteSeleccionado - 1;
			}

			var totalPagado = factura.Pagos.Sum(p => p.Importe);
			// Example: total 100 with 30 already paid gives 70; an overpaid invoice gives 0.
			importeAdelantado = (factura.total - totalPagado) > 0 ? (factura.total - totalPagado) : 0;

			lbTotal.Text = factura.total.ToString(Constantes.FormatoTotalFactura);
			lbTotalPagado.Text = totalPagado.ToString(Constantes.FormatoTotalFactura);
			lbTotalRestante.Text = importeAdelantado.ToString(Constantes.FormatoTotalFactura);
			txtPago.Text = importeAdelantado.ToString(Constantes.FormatoPago);
			ActualizarPagos();
			ActualizarEtiquetaMonedaExtranjera();
			cmbTiposPago.Focus();
		}

		private void ActualizarEtiquetaMonedaExtranjera()
		{
			lbEquivalente.Text = Auxiliar.ObtenerMensajeCotizacion();
		}

		/// <summary>
		/// Restores the inputs after a payment: the amount box gets the remaining balance, the
		/// combo returns to its first entry or the preselected type, and card, installment,
		/// interest and voucher fields are cleared together with the surcharge.
		/// </summary>
		private void ReiniciarPago()
		{
			txtPago.Text = importeAdelantado.ToString(Constantes.FormatoPago);
			cmbTiposPago.SelectedIndex = 0;
			if (factura.TipoPagoClienteSeleccionado > 0)
			{
				// Collecting a balance forces the second combo entry and the Cheque value
				// regardless of the customer's type.
				if (esCobroPorSaldo)
				{
					tipoPagoSeleccionado = (TipoPagoSeleccionadoEnum)Enum.Parse(typeof(TipoPagoSeleccionadoEnum), "Cheque");
					cmbTiposPago.SelectedIndex = 1;
				}
				else
				{
					tipoPagoSeleccionado = (TipoPagoSeleccionadoEnum)Enum.Parse(typeof(TipoPagoSeleccionadoEnum), (factura.TipoPagoClienteSeleccionado + 1).ToString());
					cmbTiposPago.SelectedIndex = factura.TipoPagoClienteSeleccionado - 1;
				}
			}
			cmbTarjetasCredito.SelectedIndex = 0;
			cmbCuotas.SelectedValue = string.Empty;
			txtInteres.Text = string.Empty;
			txtTotalInteresAIngresar.Text = string.Empty;

			txtNroComprobante.Text = string.Empty;
			txtNroLote.Text = string.Empty;
			importeRecargo = 0;
		}

		/// <summary>
		/// Runs before each type change so values typed for the previous type are not carried over;
		/// every optional row is collapsed and the card list is dropped, which fires
		/// cmbTarjetasCredito_SelectionChanged with no item.
		/// </summary>
		private void ActualizarDatosPago()
		{
			lblNumeroComprobante.Text = "N° Comprobante";
			txtNroComprobante.Text = string.Empty;
			txtNroComprobante.MaxLength = 24;
			txtNroLote.Text = string.Empty;
			txtPago.Text = string.Empty;
			txtTotalInteresAIngresar.Text = string.Empty;
			ColapsarTipoPagoTarjeta(0);
			ColapsarDatosTransferencia(0);
			cmbTarjetasCredito.ItemsSource = null;
		}

		/// <summary>
		/// Clears amount, interest and voucher boxes but keeps the type, card and installment
		/// choices.
		/// </summary>
		private void LimpiarDatosPagoExtranjera()
		{
			txtPago.Text = string.Empty;
			txtInteres.Text = string.Empty;
			txtTotalInteresAIngresar.Text = string.Empty;
			txtNroComprobante.Text = string.Empty;
			txtNroLote.Text = string.Empty;
		}
		/// <summary>
		/// Height 36 shows and 0 hides the card rows of grPagos, rows 1, 2, 4, 5, 6 and 7; these
		/// indexes must match the row layout in the XAML.
		/// </summary>
		private void ColapsarTipoPagoTarjeta(int altura) {
			grPagos.RowDefinitions.ElementAt(1).Height = new System.Windows.GridLength(altura);
			grPagos.RowDefinitions.ElementAt(2).Height = new System.Windows.GridLength(altura);
			grPagos.RowDefinitions.ElementAt(4).Height = new System.Windows.GridLength(altura);
			grPagos.RowDefinitions.ElementAt(5).Height = new System.Windows.GridLength(altura);
			ColapsarDatosTarjeta(altura);
			ColapsarLimpiarDatosTarjeta(altura);
		}
		/// <summary>
		/// Touches rows 1, 6 and 7 only; called with 0 after ColapsarTipoPagoTarjeta it leaves
		/// those rows hidden.
		/// </summary>
		private void ColapsarDatosTransferencia(int altura) {
			grPagos.RowDefinitions.ElementAt(1).Height = new System.Windows.GridLength(altura);
			ColapsarDatosTarjeta(altura);
			ColapsarLimpiarDatosTarjeta(altura);
		}
		/// <summary>
		/// Row 6 holds the voucher data; cheques show only this row.
		/// </summary>
		private void ColapsarDatosTarjeta(int altura) {
			grPagos.RowDefinitions.ElementAt(6).Height = new System.Windows.GridLength(altura);
		}
		private void ColapsarLimpiarDatosTarjeta(int altura) {
			grPagos.RowDefinitions.ElementAt(7).Height = new System.Windows.GridLength(altura);
		}

		private void DatosTarjeta(bool esCredito)
		{
			// Credit cards come from the country list, debit cards from the card orchestrator;
			// selecting index 0 fires the card handler, which loads installments.
			var tarjetas = (esCredito) ? OrquestadorRegionalizacion.ObtenerTarjetasCreditoByPais().Valores : orquestadorTarjeta.ObtenerTarjetasDebito().Valores;
			cmbTarjetasCredito.ItemsSource = tarjetas;
			cmbTarjetasCredito.SelectedIndex = 0;
		}

		/// <summary>
		/// Recomputes totals from factura.Pagos and the pending surcharge and refreshes the labels.
		/// The remaining label uses the surcharged total, while the amount box uses the plain
		/// invoice total; both are clamped at zero. Example: total 100 with 99.50 paid leaves 0.50,
		/// at most one, so DebeCerrar is raised with true.
		/// </summary>
		private void ActualizarPagos()
		{
			var pagoMonedaExterna = factura.ObtenerTotalConPotencialRecargo(importeRecargo);
			if (vueltoPosible > 0)
			{
				// With change possible the subtotal is rebuilt including the surcharge, and a zero
				// invoice total is then replaced by that subtotal.
				factura.tsubtotal = factura.RecalcularSubTotal(importeRecargo);
				if (factura.total == 0)
				{
					factura.ttotal = factura.tsubtotal;
					factura.total = factura.tsubtotal;
				}
				pagoMonedaExterna = factura.tsubtotal;
			}
			lbTotal.Text = pagoMonedaExterna.ToString(Constantes.FormatoTotalFactura);
			var totalPagado = factura.Pagos.Sum(p => p.Importe);
			lbTotalPagado.Text = totalPagado.ToString(Constantes.FormatoTotalFactura);

			importeAdelantado = pagoMonedaExterna - totalPagado < 0 ? 0 : pagoMonedaExterna - totalPagado;
			lbTotalRestante.Text = importeAdelantado.ToString(Constantes.FormatoTotalFactura);
			var importePago = factura.total - factura.Pagos.Sum(x => x.Importe);
			if (importePago < 0) importePago = Constantes.CeroDecimal;
			if (importePago < 0)
			{
				importePago = Constantes.CeroDecimal;
			}
			txtPago.Text = importePago.ToString(Constantes.FormatoPago);
			if (importeAdelantado <= Constantes.UnoDecimal && debeCerrarEvent != null)
			{
				debeCerrarEvent(this, new GenericEventArgs<bool>(true));
			}
		}

		/// <summary>
		/// Derives the surcharge from the typed amount and a percentage rate, rounded to two
		/// decimals: 1000 at 12.5 gives 125.00, and 1125.00 to enter; amount and rate are written
		/// back formatted.
		/// </summary>
		private void ActualizarTipoCambioPago()
		{
			var currentPago = Util.Parse(txtPago.Text);
			if (currentPago < this.ImporteInicial) return;
			var porcentaje = Util.Parse(txtInteres.Text);
			importeRecargo = Math.Round(currentPago * porcentaje / 100, 2);
			txtInteres.Text = porcentaje.ToString(Constantes.FormatoPago);
			// When the whole invoice is paid at once, the total to enter comes from the invoice's
			// own surcharged total instead of amount plus surcharge.
			if (currentPago == factura.total && vueltoPosible == 0)
			{
				txtTotalInteresAIngresar.Text = factura.ObtenerTotalConPotencialRecargo(importeRecargo).ToString(Constantes.FormatoPago);
			}
			else
			{
				txtTotalInteresAIngresar.Text = (currentPago + importeRecargo).ToString(Constantes.FormatoPago);
			}
			
			txtPago.Text = currentPago.ToString(Constantes.FormatoPago);


		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Any exception from focusing on load is ignored.
			try
			{
				cmbTiposPago.Focus();
			}
			catch
			{
			}
		}

		private void lnkCotizaciones_Click(object sender, RoutedEventArgs e) {
			Util.ShowInfo("Cotizaciones", Auxiliar.ObtenerDetalleCotizaciones());
		}
		private void btnAgregarPago_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// ValidarRequisitosPago also resets and may set factura.Vuelto, which is used
				// further down, so it has to run first.
				var validacion = ValidarRequisitosPago();
				decimal importeParaAgregar;
				importeParaAgregar = 0;
				if (!String.IsNullOrEmpty(validacion))
				{
					Util.ShowWarning("Validación de datos", validacion);
					return;
				}

				// Compared against the total rounded to two decimals, so a fully paid invoice
				// cannot take another row.
				if (factura.Pagos.Sum(p => p.Importe) == Math.Round(factura.total,2))
				{
					Util.ShowWarning("Validación de datos", "El valor del pago es igual al total de la factura");
					return;
				}

				// The new item number is the highest payment number plus one, or 1 when there are
				// no payments (0 is left to surcharge rows not tied to a payment, as ControlDescuentos
				// adds). Surcharge rows are linked to payments by this number.
				var itemPagoNumero = factura.Pagos.Any() ? factura.Pagos.Max(p => p.ItemPagoNumero) + 1 : 1;

				var tipoPagoSeleccionado = cmbTiposPago.SelectedItem as TipoPago;

				// Card payments record the surcharged total and register a surcharge detail tied
				// to this payment's item number, with the base amount and the rate.
				if (tipoPagoSeleccionado.id == (int)TipoPagoEnum.Credito || tipoPagoSeleccionado.id == (int)TipoPagoEnum.Debito)
				{
					importeParaAgregar = Util.Parse(txtTotalInteresAIngresar.Text);
					factura.EstablecerRecargoFacturaDetalle(codigoCuota, this.tarjeta, importeRecargo, itemPagoNumero, Util.Parse(txtPago.Text), Util.Parse(txtInteres.Text));
				}
				else
				{
					importeParaAgregar = Util.Parse(txtPago.Text);

					// Account payments are checked against the customer's limit from a locally
					// stored, decrypted list, and only when that limit is positive. Example: limit
					// 5000, balance 4000, no earlier account rows and 1500 typed gives 5500, above
					// the limit, so the payment is refused.
					if (tipoPagoSeleccionado.id == (int)TipoPagoEnum.CtaCte && factura.Cliente != null) {
						var clientesCtaCteLocal = BaseUtil.GetJSONDecryptedValueFromFile<List<ClienteCtaCteVO>>(BaseUtil.ArchivoCarpetaCC("ClientesCtaCte" + ".json"));
						if (clientesCtaCteLocal != null)
						{
							var clienteLocal = clientesCtaCteLocal.Where(cliente => cliente.IdCliente == factura.Cliente.id).FirstOrDefault();
							if (clienteLocal != null && clienteLocal.LimiteCtaCte > 0)
							{
								var totalIngresado = importeParaAgregar + factura.Pagos.Where(p => p.IdTipoPago == (int)TipoPagoEnum.CtaCte).Sum(m => m.Importe);
								var orquestadorCtaCte = new OrquestadorCtaCte();
								var clienteSaldo = orquestadorCtaCte.ObtenerSaldo(factura.Cliente.id);
								if (clienteSaldo + totalIngresado > clienteLocal.LimiteCtaCte)
								{
									Util.ShowWarning("Cuenta Corriente", string.Format("Cliente supera límite de cta. cte.{0}" +
										"Límite: {1}{0}" +
										"Saldo Actual: {2}{0}" +
										"Disponible: {3}",
										Environment.NewLine, clienteLocal.LimiteCtaCte.ToString("C"), clienteSaldo.ToString("C"), (clienteLocal.LimiteCtaCte - clienteSaldo).ToString("C"))
									);
									return;
								}
							}
						}

						// With blocking by overdue balance on, a customer past the configured
						// number of days in debt cannot pay on account; the setting is parsed as
						// an integer each time.
						if (Configuraciones.BloqueoCtaCteSaldoDeudor)
						{
							var dias = new OrquestadorCtaCte().ObtenerDiasSaldoDeudorCliente(factura.Cliente.id);
							if(dias > 0)
							{
								var maximoDiasPermitidos = Int32.Parse(Configuraciones.bloqueoCtaCteSaldoDeudorDias);
								if (dias > maximoDiasPermitidos)
								{
									Util.ShowWarning("Bloqueo por Cta. Cte.", string.Format("El cliente lleva {0} días en Saldo deudor", dias));
									return;
								}
							}
						}
					}
				}

				// ImporteOriginal keeps the amount as typed, while Importe has the change taken
				// off. Example: total 100, nothing paid and 120 in cash gives change 20, Importe
				// 100 and ImporteOriginal 120.
				var importeEnProcesoPago = importeParaAgregar;

			    if (factura.Vuelto != Constantes.CeroDecimal)
			    {
					Util.ShowInfo("Atención", string.Format("Se han devuelto {0} al cliente", factura.Vuelto));
					importeParaAgregar -= factura.Vuelto;
			    }

				// Card fields stay empty for types with no selected card.
				var tarjeta = cmbTarjetasCredito.SelectedItem as Tarjeta;

				var pagoAgregado = new PagoVO
				{
					ItemPagoNumero = itemPagoNumero,
					Importe = importeParaAgregar,
					IdTipoPago = tipoPagoSeleccionado.id,
					TipoPagoNombre = tipoPagoSeleccionado.descripcion,
					IdTarjeta = (tarjeta != null) ? tarjeta.id : (int?)null,
					NombreTarjeta = (tarjeta != null) ? tarjeta.nombre : string.Empty,
					NumeroComprobante = txtNroComprobante.Text,
					NumeroLote = txtNroLote.Text,
					Recargo = (importeRecargo > 0) ? importeRecargo : (decimal?)null,
					ImporteOriginal = importeEnProcesoPago
				};

				// Installments are stored only when the combo holds a value.
				if (cmbCuotas.SelectedValue != null && !string.IsNullOrEmpty(cmbCuotas.SelectedValue.ToString()))
				{
					pagoAgregado.CantidadCuotas = (int)cmbCuotas.SelectedValue;
				}
				else
				{
					pagoAgregado.CantidadCuotas = null;
				}
				

				factura.AgregarDetallePago(pagoAgregado);
				dgrPagos.ItemsSource = factura.Pagos;
				dgrPagos.Items.Refresh();

				// When the invoice is covered and no row has a type id above cash, the customer's
				// type is set back to cash.
				if (factura.TotalPagos >= factura.total && MostrarRecargoPorPagoConTarjetaIngresado())
				{
					factura.TipoPagoClienteSeleccionado = (int)TipoPagoEnum.Efectivo;
				}
				// The surcharge is cleared and the invoice recalculated before labels and inputs
				// are rebuilt, so they show the new totals.
				importeRecargo = 0;
				factura.Recalcular();
				ActualizarPagos();
				ReiniciarPago();
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private bool MostrarRecargoPorPagoConTarjetaIngresado() {
			// True when no payment has a type id greater than the cash id.
			return (!factura.Pagos.Where(p => p.IdTipoPago > (int)TipoPagoEnum.Efectivo).Any());
		}

		/// <summary>
		/// Removes the selected payment together with its surcharge detail, matched by
		/// ItemPagoNumero, from both RecargosFacturaDetalle and Detalles. Rows named Efectivo
		/// cannot be deleted; the check uses the name, not the type id.
		/// </summary>
		private void btnEliminarPago_Click(object sender, RoutedEventArgs e)
		{
			if (dgrPagos.SelectedItems.Count == 0)
			{
				var message = Resx.GetString(Resx.Keys.msj_eliminar_pago_grilla);
				Util.ShowWarning("Atención", message);
				return;
			}

			var selectedPayment = dgrPagos.SelectedItem as PagoVO; 
			if (selectedPayment == null) return;
			if (selectedPayment.TipoPagoNombre == "Efectivo") {
				Util.ShowWarning("Atención", "No se puede eliminar el pago efectivo.");
				return;
			}

			if (selectedPayment.Recargo.HasValue)
			{
				// SingleOrDefault throws when more than one detail shares the item number, and
				// nothing here catches it.
				var factRecargoDetalle = factura.RecargosFacturaDetalle.Where(rec => rec.ItemPagoNumero == selectedPayment.ItemPagoNumero).SingleOrDefault();
				if (factRecargoDetalle != null)
				{
					factura.RecargosFacturaDetalle.Remove(factRecargoDetalle);
					factura.Detalles.Remove(factRecargoDetalle);
				}
			}
			factura.EliminarDetallePago(selectedPayment);
			// Setting ItemsSource to null first forces the grid to rebind to the list.
			dgrPagos.ItemsSource = null;
			dgrPagos.ItemsSource = factura.Pagos;
			dgrPagos.Items.Refresh();
			factura.Recalcular();
			ActualizarPagos();
			// Deleting a payment also clears factura.idsSenias.
			factura.idsSenias = null;
		}

		private void cmbTiposPago_KeyUp(object sender, KeyEventArgs e)
		{
			// Enter on the type combo moves focus as TipoPagoCambio decides.
			if (Util.Enter(e))
			{
				TipoPagoCambio();
			}
		}

		private void cmbTarjetasCredito_KeyUp(object sender, KeyEventArgs e)
		{
			try
			{
				if (Util.Enter(e))
				{
					// UpdateLayout runs first so rows just expanded can take focus; credit goes on
					// to installments, other types to the amount.
					UpdateLayout();
					if (tipoPagoSeleccionado == TipoPagoSeleccionadoEnum.Credito)
					{
						cmbCuotas.Focus();
					}
					else
					{
						txtPago.Focus();
					}
				}
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void txtPago_KeyUp(object sender, KeyEventArgs e)
		{
			try
			{
				if (Util.Enter(e, txtPago))
				{
					UpdateLayout();
					// Enter moves to the next field the current type needs: interest for credit,
					// voucher number for debit and cheque, otherwise the add button.
					if (tipoPagoSeleccionado == TipoPagoSeleccionadoEnum.Credito)
					{
						txtInteres.Focus();
					}
					else if(tipoPagoSeleccionado == TipoPagoSeleccionadoEnum.Debito || tipoPagoSeleccionado == TipoPagoSeleccionadoEnum.Cheque)
					{
						txtNroComprobante.Focus();
					}
					else
					{
						btnAgregarPago.Focus();
					}
				}
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void txtInteres_KeyUp(object sender, KeyEventArgs e)
		{
			if (Util.Enter(e))
			{
				// The Enter chain continues from interest to voucher number, then to lot, then to
				// the add button.
				txtNroComprobante.Focus();
			}
		}

		private void txtTotalInteresAIngresar_KeyUp(object sender, KeyEventArgs e)
		{

		}

		private void cmbCuotas_KeyUp(object sender, KeyEventArgs e)
		{
			try
			{
				if (Util.Enter(e))
				{
					txtNroComprobante.Focus();
				}
			}
			catch
			{
				throw;
			}
		}

		private void txtNroComprobante_KeyUp(object sender, KeyEventArgs e)
		{
			try
			{
				if (Util.Enter(e))
				{
					txtNroLote.Focus();
				}
			}
			catch
			{
				throw;
			}
		}
		private void txtNroLote_KeyUp(object sender, KeyEventArgs e)
		{
			try
			{
				if (Util.Enter(e))
				{
					btnAgregarPago.Focus();
				}
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Clears the previous type's inputs, resets the amount box to the remaining balance and
		/// shows only the rows the new type needs. Card types also load cards, read the rate and
		/// compute the surcharge.
		/// </summary>
		private void cmbTiposPago_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				ActualizarDatosPago();

				var importeEnProceso = factura.Pagos.Sum(p => p.Importe);
				importeAdelantado = (factura.total - importeEnProceso) > 0 ? (factura.total - importeEnProceso) : 0;
				txtPago.Text = importeAdelantado.ToString(Constantes.FormatoPago);

				var pagoTarjetaEvaluado = GetSelectedTipoPago();

				if (pagoTarjetaEvaluado == (int)TipoPagoEnum.Credito)
				{
					ColapsarTipoPagoTarjeta(36);
					DatosTarjeta(true);
					tipoPagoSeleccionado = TipoPagoSeleccionadoEnum.Credito;
					cmbCuotas.IsEnabled = true;
					
					// Focus jumps to the card combo only the first time a card type is chosen.
					if (pagoCambioPrimeraVez)
					{
						cmbTarjetasCredito.Focus();
						pagoCambioPrimeraVez = false;
					}
					
					CuotaOTarjetaCambio();
					ActualizarTipoCambioPago();
					ActualizarPagos();
				}
				else if (pagoTarjetaEvaluado == (int)TipoPagoEnum.Debito)
				{
					ColapsarTipoPagoTarjeta(36);
					DatosTarjeta(false);
					tipoPagoSeleccionado = TipoPagoSeleccionadoEnum.Debito;
					// Debit has no installments: the first entry is fixed and the combo is
					// disabled.
					cmbCuotas.SelectedIndex = 0;
					cmbCuotas.IsEnabled = false;
					if (pagoCambioPrimeraVez)
					{
						cmbTarjetasCredito.Focus();
						pagoCambioPrimeraVez = false;
					}
					CuotaOTarjetaCambio();
					ActualizarTipoCambioPago();
					ActualizarPagos();
				}
				else if (pagoTarjetaEvaluado == (int)TipoPagoEnum.Cheque)
				{
					// Cheques hide the card rows but show the voucher row, relabelled for the
					// cheque number.
					ColapsarTipoPagoTarjeta(0);
					ColapsarDatosTransferencia(0);
					ColapsarDatosTarjeta(36);
					ColapsarLimpiarDatosTarjeta(0);
					lblNumeroComprobante.Text = "Número de Cheque";
					txtNroComprobante.MaxLength = 24;
					tipoPagoSeleccionado = TipoPagoSeleccionadoEnum.Cheque;
					if (pagoCambioPrimeraVez)
					{
						txtPago.Focus();
						pagoCambioPrimeraVez = false;
					}
				}
				else if (pagoTarjetaEvaluado == (int)TipoPagoEnum.Efectivo)
				{
					ColapsarTipoPagoTarjeta(0);
					ColapsarDatosTransferencia(0);
					ColapsarLimpiarDatosTarjeta(0);
					tipoPagoSeleccionado = TipoPagoSeleccionadoEnum.Efectivo;
					// The first cash selection only clears validarMonedaEscPrimeraVez; focus moves
					// to the amount on a later cash selection, once.
					if (!validarMonedaEscPrimeraVez && pagoCambioPrimeraVez)
					{
						txtPago.Focus();
						pagoCambioPrimeraVez = false;
					}
					else
					{
						validarMonedaEscPrimeraVez = false;
					}
				}
				else if (pagoTarjetaEvaluado == (int)TipoPagoEnum.CtaCte) {
					ColapsarTipoPagoTarjeta(0);
					ColapsarDatosTransferencia(0);
					tipoPagoSeleccionado = TipoPagoSeleccionadoEnum.CtaCte;
					if (pagoCambioPrimeraVez)
					{
						txtPago.Focus();
						pagoCambioPrimeraVez = false;
					}
				}
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}


		private void cmbTarjetasCredito_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Returns early when the list is cleared; otherwise loads installments for the card,
			// picks the first and recomputes rate and surcharge.
			var itemSelected = cmbTarjetasCredito.SelectedItem as Tarjeta;
			if (itemSelected == null) return;

			cmbCuotas.ItemsSource = orquestadorTarjeta.ObtenerCuotasDisponiblesPorTarjeta(itemSelected.id);
			cmbCuotas.SelectedIndex = 0;
			CuotaOTarjetaCambio();
			ActualizarTipoCambioPago();
			ActualizarPagos();
		}

		private void cmbCuotas_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Ignored while the installment list is empty or reset.
			if (cmbCuotas.SelectedItem == null) return;

			CuotaOTarjetaCambio();
			ActualizarTipoCambioPago();
			ActualizarPagos();
			if (porcentajeCambioPrimeraVez)
			{
				porcentajeCambioPrimeraVez = false;
			}
			ActualizarTipoCambioPago();
		}

		/// <summary>
		/// Reads the card and the installment code, stores them for the surcharge detail, fetches
		/// the rate for that pair and recomputes the surcharge. Both a card and an installment must
		/// be selected, since the member access and the unboxing cast throw on null.
		/// </summary>
		private void CuotaOTarjetaCambio() {
			var currentTarjeta = cmbTarjetasCredito.SelectedItem as Tarjeta;
			var currentIdTarjeta = currentTarjeta.id;
			var currentCodigoCoutaA = (int)cmbCuotas.SelectedItem;
			var codigoCoutaA = currentCodigoCoutaA;
			codigoCuota = (int)codigoCoutaA;
			this.tarjeta = currentTarjeta.nombre;
			
			var interesCuota = orquestadorTarjeta.ObtenerInteresPorCuota(currentCodigoCoutaA, currentIdTarjeta);
			this.interesCuota = interesCuota;
			txtInteres.Text = interesCuota.ToString(Constantes.FormatoPago);
			ActualizarTipoCambioPago();
			// Totals are refreshed only while the invoice is not fully paid.
			if (factura.TotalPagos != factura.total)
			{
				ActualizarPagos();
			}
			if (porcentajeCambioPrimeraVez)
			{
				porcentajeCambioPrimeraVez = false;
			}
			ActualizarTipoCambioPago();
		}

		private void txtInteres_LostFocus(object sender, RoutedEventArgs e)
		{
			// Text that is not a decimal or is negative is refused, the rate of the selected
			// installment is restored and the surcharge is left as it was; empty text is accepted.
			if ((!string.IsNullOrEmpty(txtInteres.Text) && !Util.EsDecimal(txtInteres.Text)) || (Util.EsDecimal(txtInteres.Text) && Util.Parse(txtInteres.Text) < 0))
			{
				Util.ShowWarning("Interés", "Ingrese un valor numérico válido");
				txtInteres.Text = interesCuota.ToString(Constantes.FormatoPago);
				return;
			}
			ActualizarTipoCambioPago();
		}

		private void txtPago_LostFocus(object sender, RoutedEventArgs e)
		{
			// Same check for the amount, falling back to the remaining balance.
			if ((!string.IsNullOrEmpty(txtPago.Text) && !Util.EsDecimal(txtPago.Text)) || (Util.EsDecimal(txtPago.Text) && Util.Parse(txtPago.Text) < 0))
			{
				Util.ShowWarning("Importe", "Ingrese un valor numérico válido");
				txtPago.Text = importeAdelantado.ToString(Constantes.FormatoPago);
				return;
			}
			ActualizarTipoCambioPago();
		}
		
		/// <summary>
		/// Returns the first failing message, or an empty string when the payment can be added. It
		/// also clears factura.Vuelto and sets it when an overpayment is allowed, and
		/// btnAgregarPago depends on that side effect.
		/// </summary>
		private string ValidarRequisitosPago()
		{
			var sb = new StringBuilder();
			factura.Vuelto = 0;
			// A fully paid invoice refuses further rows before anything else is checked.
			if (factura.TotalPagos >= factura.total)
			{
				return Util.Item(Resx.GetString(Resx.Keys.msj_validacion_idPago_Null));
			}
			if (string.IsNullOrEmpty(txtPago.Text))
			{
				return Util.Item(Resx.GetString(Resx.Keys.msj_validacion_importePago_Null));
			}
			if (!Util.EsDecimal(txtPago.Text))
			{
				// A non-numeric amount is replaced by the remaining balance in both amount boxes
				// before the message is returned.
				txtPago.Text = importeAdelantado.ToString(Constantes.FormatoPago);
				txtTotalInteresAIngresar.Text = importeAdelantado.ToString(Constantes.FormatoPago);
				return Util.Item(Resx.GetString(Resx.Keys.msj_validacion_importePago_numerico));
			}

			var tipoPagoSeleccionado = GetSelectedTipoPago();
			// Type 0, meaning nothing selected, and cash match no case and skip the type checks.
			switch (tipoPagoSeleccionado)
			{
				case ((int)TipoPagoEnum.Credito):
					var msgCredito = ValidarPagoTarjetaCredito();
					if (!string.IsNullOrEmpty(msgCredito))
					{
						return msgCredito;
					}
					break;
				case ((int)TipoPagoEnum.Debito):
					var msgDebito = ValidarPagoTarjetaDebito();
					if (!string.IsNullOrEmpty(msgDebito))
					{
						return msgDebito;
					}
					break;
				case ((int)TipoPagoEnum.Cheque):
					var msgCheque = ValidarPagoCheque();
					if (!String.IsNullOrEmpty(msgCheque))
					{
						return msgCheque;
					}
					break;
				case ((int)TipoPagoEnum.CtaCte):
					var msgCtaCte = ValidarPagoCtaCte();
					if (!String.IsNullOrEmpty(msgCtaCte))
					{
						return msgCtaCte;
					}
					break;
			}

			// The real total is the invoice total, which holds the surcharges already registered
			// (Recalcular runs after each payment).
			var totalReal = factura.total;
			var pagoMasPagos = factura.TotalPagos + Util.Parse(txtPago.Text) - Util.Parse(txtInteres.Text);
			// Only cash and account payments may go past the total rounded away from zero; other
			// types are refused.
			if (pagoMasPagos > Math.Round(totalReal, 2, MidpointRounding.AwayFromZero) && 
				tipoPagoSeleccionado != (int)TipoPagoEnum.Efectivo && tipoPagoSeleccionado != (int)TipoPagoEnum.CtaCte)
			{
				return Util.Item(Resx.GetString(Resx.Keys.msj_PAGO_mayor_total));
			}
			if (pagoMasPagos > Math.Round(totalReal, 2, MidpointRounding.AwayFromZero))
			{
				// The change is the overshoot: total 100, nothing paid and 120 typed gives 20.
				var importeVuelto = totalReal - (factura.TotalPagos + Util.Parse(txtPago.Text));
				factura.Vuelto = Math.Abs(importeVuelto);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Checks, in order: an installment chosen, the configured maximum of credit card rows not
		/// exceeded, a surcharged total present, then voucher and lot.
		/// </summary>
		private string ValidarPagoTarjetaCredito()
		{
			var tipoPagoSeleccionado = GetSelectedTipoPago();
			var cantidadPagosTarjeta = Int32.Parse(ElleVex.Modelo.Cache.Configuraciones.TotalTarjetasCreditoAceptadas);
			var cantidadTarjetasActuales = factura.Pagos.Where(p => p.IdTipoPago == (int)TipoPagoEnum.Credito).Count();
			if (cmbCuotas.SelectedIndex == -1)
			{
				return Util.Item(Resx.GetString(Resx.Keys.msj_Tarjeta_Null));
			}
			if (cantidadTarjetasActuales + 1 > cantidadPagosTarjeta)
			{
				return Util.Item(string.Format(Resx.GetString(Resx.Keys.msj_TarjetaCredito_cantidad_rango), cantidadPagosTarjeta));
			}
			if (String.IsNullOrEmpty(txtTotalInteresAIngresar.Text))
			{
				return Util.Item(Resx.GetString(Resx.Keys.msj_Tarjeta_Cuota_Null));
			}
			return ValidarComprobanteLote(tipoPagoSeleccionado);
		}
		/// <summary>
		/// Runs only when voucher and lot are configured as mandatory. Both must be integers, and
		/// the trimmed pair with the card must not repeat among this invoice's rows of the same
		/// type nor among confirmed payments found by OrquestadorPagos.
		/// </summary>
		private string ValidarComprobanteLote(int tipoPagoSeleccionado) {
			if (!Configuraciones.ComprobanteLoteObligatorios) return String.Empty;
			if (String.IsNullOrEmpty(txtNroComprobante.Text))
			{
				return Util.Item(Resx.GetString(Resx.Keys.msj_NroComprobante_Null));
			}
			var nroComprobante = txtNroComprobante.Text.Trim();
			if (!Util.EsEntero(nroComprobante))
			{
				return Util.Item(Resx.GetString(Resx.Keys.msj_NroComprobante_numerico));
			}
			if (String.IsNullOrEmpty(txtNroLote.Text))
			{
				return Util.Item(Resx.GetString(Resx.Keys.msj_NroComprobante_Null));
			}
			var nroLote = txtNroLote.Text.Trim();
			if (!Util.EsEntero(nroLote))
			{
				return Util.Item(Resx.GetString(Resx.Keys.msj_NroLote_Entero));
			}
			var idTarjeta = (cmbTarjetasCredito.SelectedItem as Tarjeta).id;

			//Verificar en los pagos ingresados en la factura
			var coincideConPagosFactura = factura.Pagos.Where(p => p.IdTipoPago == tipoPagoSeleccionado).Any(p => p.NumeroComprobante == nroComprobante && p.NumeroLote == nroLote && p.IdTarjeta == idTarjeta);

			//Verificar los pagos en facturas existentes
			var pagoTemporario = new PagoVO
			{
				IdTipoPago = tipoPagoSeleccionado,
				NumeroComprobante = nroComprobante,
				NumeroLote = nroLote,
				IdTarjeta = idTarjeta,
			};
			var coincideConFacturasConfirmadas = new OrquestadorPagos().GetComprobantesByFiltros(pagoTemporario).Any();

			if (coincideConPagosFactura || coincideConFacturasConfirmadas)
			{
				return Util.Item("El comprobante/lote de la tarjeta ingresada ya existe");
			}
			return String.Empty;
		}
		/// <summary>
		/// Same as credit without the installment check, using the debit maximum.
		/// </summary>
		private string ValidarPagoTarjetaDebito()
		{
			var tipoPagoSeleccionado = GetSelectedTipoPago();
			var cantidadPagosTarjeta = Int32.Parse(Configuraciones.TotalTarjetasDebitoAceptadas);
			var cantidadTarjetasActuales = factura.Pagos.Where(p => p.IdTipoPago == (int)TipoPagoEnum.Debito).Count();
			if (cantidadTarjetasActuales + 1 > cantidadPagosTarjeta)
			{
				return Util.Item(string.Format(Resx.GetString(Resx.Keys.msj_TarjetaDebito_cantidad_rango), cantidadPagosTarjeta));
			}
			if (String.IsNullOrEmpty(txtTotalInteresAIngresar.Text))
			{
				return Util.Item(Resx.GetString(Resx.Keys.msj_Tarjeta_Cuota_Null));
			}
			return ValidarComprobanteLote(tipoPagoSeleccionado);
		}
		/// <summary>
		/// Caps cheque rows at the configured count and requires a cheque number not already used
		/// by a cheque row of this invoice; the comparison uses the untrimmed text.
		/// </summary>
		private string ValidarPagoCheque()
		{
			var tipoPagoSeleccionado = GetSelectedTipoPago();
			var cantidadPagosCheques = Int32.Parse(Configuraciones.TotalChequesAceptados);
			var cantidadChequesActuales = factura.Pagos.Where(p => p.IdTipoPago == (int)TipoPagoEnum.Cheque).Count();
			if (cantidadChequesActuales + 1 > cantidadPagosCheques)
			{
				return Util.Item(string.Format(Resx.GetString(Resx.Keys.msj_Cheques_cantidad_rango), cantidadPagosCheques));
			}
			if (String.IsNullOrEmpty(txtNroComprobante.Text))
			{
				return Util.Item("Ingrese dato número del cheque");
			}
			//Validar nro cheque existente en pagos agregados
			var yaExisteComprobanteAgregado = factura.Pagos.Where(p => p.IdTipoPago == tipoPagoSeleccionado).Any(p => p.NumeroComprobante == txtNroComprobante.Text);
			if (yaExisteComprobanteAgregado)
			{
				return Util.Item("El comprobante del cheque ya fue ingresado");
			}
			return String.Empty;
		}
		/// <summary>
		/// Caps account rows at the configured count and requires the invoice to allow account
		/// payment.
		/// </summary>
		private string ValidarPagoCtaCte()
		{
			var tipoPagoSeleccionado = GetSelectedTipoPago();
			var cantidadPagosCtaCte = Int32.Parse(Configuraciones.TotalCtaCteAceptadas);
			var cantidadCtaCtesActuales = factura.Pagos.Where(p => p.IdTipoPago == (int)TipoPagoEnum.CtaCte).Count();
			if (cantidadCtaCtesActuales + 1 > cantidadPagosCtaCte)
			{
				return Util.Item(string.Format(Resx.GetString(Resx.Keys.msj_CtaCte_cantidad_rango), cantidadPagosCtaCte));
			}
			if (!factura.PuedePagarCuentaCorriente) {
				return Util.Item(Resx.GetString(Resx.Keys.msj_CtaCte_cliente));
			}
			return String.Empty;
		}

		private int GetSelectedTipoPago() {
			var tipoPagoSeleccionado = cmbTiposPago.SelectedItem as TipoPago;
			// Returns 0 when nothing is selected, which matches no payment type case.
			return (tipoPagoSeleccionado != null) ? tipoPagoSeleccionado.id : 0;
		}

		/// <summary>
		/// Credit notes go straight to the add button. Card types go to the card combo, cheque and
		/// account to the amount; cash leaves focus where it is.
		/// </summary>
		void TipoPagoCambio()
		{
			if (factura.EsNotaCredito())
			{
				btnAgregarPago.Focus();
				return;
			}
			if (tipoPagoSeleccionado == TipoPagoSeleccionadoEnum.Credito || tipoPagoSeleccionado == TipoPagoSeleccionadoEnum.Debito)
			{
				cmbTarjetasCredito.Focus();
			}
			if (tipoPagoSeleccionado == TipoPagoSeleccionadoEnum.Cheque || tipoPagoSeleccionado == TipoPagoSeleccionadoEnum.CtaCte)
			{
				txtPago.Focus();
			}
		}

		/// <summary>
		/// Separate from the TipoPagoEnum used for ids; its numeric values let Enum.Parse map
		/// factura.TipoPagoClienteSeleccionado plus one onto a member.
		/// </summary>
		private enum TipoPagoSeleccionadoEnum
		{
			None = 0,
			Credito = 1,
			Debito = 2,
			Cheque = 3,
			Efectivo = 4,
			CtaCte = 5,
		}
	}
}
