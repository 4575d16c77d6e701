/*
 * Runs the point-of-sale till as a WPF control. It opens a shift with a starting amount, records
 * cash ingress and egress (plain, on an expense account, or tied to a client or supplier current
 * account) and handles withdrawals and full closings. Recording a movement follows one path:
 * validate the form, create the movement through OrquestadorCaja, adding an OrquestadorCtaCte
 * movement first for account types, then clear the form and reload the grid and totals in
 * CargarListaMovimientos. The selected client, the selected supplier and facturaEnCaja are shared
 * state filled by search popups or the multi-payment window and read by the recording methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.ImpresoraFiscal;
using ElleVex.Modelo;
using Wpf.Library;
using static ElleVex.Modelo.Cache;

namespace PuntoDeVenta
{
	public sealed partial class ControlCaja : UserControl
	{
		/// <summary>
		/// Creates and enters every till movement, lists the shift's movements for the grid and
		/// reports whether the till is open; created once in the constructor.
		/// </summary>
		private OrquestadorCaja orquestadorCaja;

		/// <summary>
		/// Supplies the accounts appended to the movement-type list, filtered by the ingress or
		/// egress direction.
		/// </summary>
		private OrquestadorCuentas orquestadorCuentas;

		/// <summary>
		/// Creates and enters the current-account movements that the client and supplier movement
		/// types record before their till movement.
		/// </summary>
		private OrquestadorCtaCte orquestadorCtaCte;

		/// <summary>
		/// Set to true by the closing callback and to false after a withdrawal in
		/// CierreCajaParcial; this control only writes it.
		/// </summary>
		public bool cajaRapidaDisponible;

		/// <summary>
		/// Client picked in the search popup. It is read by the client account paths and by
		/// multi-payment, and reset to null only when the name box is emptied by typing.
		/// </summary>
		private Cliente clienteSeleccionado;

		/// <summary>
		/// Supplier picked in the search popup. It is read by the supplier payment and advance
		/// paths, and reset to null only when its name box is emptied by typing.
		/// </summary>
		private Proveedor proveedorSeleccionado;

		/// <summary>
		/// Invoice that carries the multi-payment breakdown. It stays null until the multi-payment
		/// window is used and goes back to null in LimpiarControles after each recorded movement.
		/// </summary>
		private FacturaVO facturaEnCaja;

		private event EventHandler clienteElegidoEvent;

		private event EventHandler proveedorElegidoEvent;

		/// <summary>
		/// Raised with null EventArgs after an opening, after a withdrawal and after a closing, so
		/// listeners can refresh whenever the till's state changes.
		/// </summary>
		private event EventHandler cajaCerradaEvent;

		/// <summary>
		/// Starts true: the first Enter in the movement-type combo opens its list, and the next
		/// Enter moves focus on. EnterEnCombo flips the flag each time.
		/// </summary>
		private bool bloqueado = true;

		public ControlCaja()
		{
			try
			{
				InitializeComponent();
				// Bindings declared under dockPanel1 resolve against this control's own members.
				dockPanel1.DataContext = this;
				orquestadorCaja = new OrquestadorCaja();
				orquestadorCuentas = new OrquestadorCuentas();
				orquestadorCtaCte = new OrquestadorCtaCte();
				// With Uruguay billing the grid and the closing totals are hidden and the movement
				// list is never loaded here, so the total labels are not filled.
				if (OrquestadorRegionalizacion.EsFacturacionUruguay())
				{
					apDataGrid1.Visibility = Visibility.Hidden;
					gridCierreCaja.Visibility = Visibility.Hidden;
				}
				else
				{
					CargarListaMovimientos();
				}
				// Needs orquestadorCaja to exist already, because the button setup asks whether
				// the till is open.
				InicializarComponentes();
				lbFecha.Text = FechaHelper.ObtenerFechaActualTexto();
				// This setting hides the closing totals and the supplier account button in every
				// region, on top of the Uruguay rule above.
				if (Configuraciones.OcultarDatosCierreCaja)
				{
					gridCierreCaja.Visibility = Visibility.Hidden;
					btn_VentaCtaCteProveedorAProveedor.Visibility = Visibility.Hidden;
				}
			}
			catch (Exception e)
			{
				// A failure is reported through Util.HandleException and construction still
				// finishes, so the control can be left partly set up.
				Util.HandleException(e);
			}
		}

		public void AgregarClienteElegidoEvent(EventHandler eventHandler)
		{
			// Delegate.Combine on a null field just returns the new handler. Delegate.Remove of a
			// handler that is not in the list leaves the list as it was.
			clienteElegidoEvent = (EventHandler)Delegate.Combine(clienteElegidoEvent, eventHandler);
		}

		public void QuitarClienteElegidoEvent(EventHandler eventHandler)
		{
			clienteElegidoEvent = (EventHandler)Delegate.Remove(clienteElegidoEvent, eventHandler);
		}

		public void AgregarProveedorElegidoEvent(EventHandler eventHandler)
		{
			proveedorElegidoEvent = (EventHandler)Delegate.Combine(proveedorElegidoEvent, eventHandler);
		}

		public void QuitarProveedorElegidoEvent(EventHandler eventHandler)
		{
			proveedorElegidoEvent = (EventHandler)Delegate.Remove(proveedorElegidoEvent, eventHandler);
		}

		public void AgregarCajaCerradaEvent(EventHandler eventHandler)
		{
			cajaCerradaEvent = (EventHandler)Delegate.Combine(cajaCerradaEvent, eventHandler);
		}

		public void QuitarCajaCerradaEvent(EventHandler eventHandler)
		{
			cajaCerradaEvent = (EventHandler)Delegate.Remove(cajaCerradaEvent, eventHandler);
		}

		public void InicializarComponentes()
		{
			// Row 4 is set to 36 px and rows 2 and 3 are collapsed. Called after every change of
			// till state, so each change resets the form layout.
			ActualizarAltoRow(36);
			ActualizarAltoRow2(0);
			ActualizarAltoRow3(0);
			HabilitarBotones();
		}

		private void HabilitarBotones()
		{
			// When the till is open, the type list is rebuilt for the checked direction and the
			// placeholder at index 0 is selected. When it is closed, the controls are only
			// disabled.
			if (orquestadorCaja.EstaCajaAbierta())
			{
				txtMonto.IsEnabled = true;
				decimalMonto.IsEnabled = true;
				btnAbrirCaja.IsEnabled = false;
				btnCerrarCaja.IsEnabled = true;
				btnCierreCajaParcial.IsEnabled = true;
				cbTipoMovimiento.IsEnabled = true;
				cbTipoMovimiento.ItemsSource = ObtenerListaTipoMovimientoPara(rbMovimientoIngreso.IsChecked.Value);
				cbTipoMovimiento.SelectedIndex = 0;
			}
			else
			{
				btnAbrirCaja.IsEnabled = true;
				btnCerrarCaja.IsEnabled = false;
				btnCierreCajaParcial.IsEnabled = false;
				txtMonto.IsEnabled = false;
				decimalMonto.IsEnabled = false;
				cbTipoMovimiento.IsEnabled = false;
			}
		}

		public void CargarListaMovimientos()
		{
			ResultadoOperacionGenerica<List<CajaVO>> resultadoOperacionGenerica = orquestadorCaja.ListarMovimientos();
			// On a failed result the method returns early, and the grid and every label keep the
			// previous shift's values.
			if (!Util.EvaluarResultadoOperacionSinOk(resultadoOperacionGenerica, "Control Caja"))
			{
				return;
			}
			// Clearing the source first makes the grid rebind even when the same list instance
			// comes back.
			apDataGrid1.ItemsSource = null;
			apDataGrid1.ItemsSource = resultadoOperacionGenerica.Valores;
			try
			{
				// Cierre rows are left out of every total below. Ingreso and egreso are
				// stored as text, so they are parsed before summing, and empty strings are
				// skipped.
				lbTotalIngresos.Text = resultadoOperacionGenerica.Valores.Where((CajaVO c) => !string.IsNullOrEmpty(c.ingreso) && c.IdTipoCaja != (int)TipoCajaEnum.Cierre).Sum((CajaVO c) => Util.ParseIntelligent(c.ingreso)).ToString(BaseUtil.FormatoImporte);
				lbTotalEgresos.Text = resultadoOperacionGenerica.Valores.Where((CajaVO c) => !string.IsNullOrEmpty(c.egreso) && c.IdTipoCaja != (int)TipoCajaEnum.Cierre).Sum((CajaVO c) => Util.ParseIntelligent(c.egreso)).ToString(BaseUtil.FormatoImporte);
				// A row with a null amount in a column is left out of that column, so the .Value
				// reads below never see null.
				IEnumerable<CajaVO> conCredito = resultadoOperacionGenerica.Valores.Where((CajaVO c) => c.MontoCredito.HasValue && c.IdTipoCaja != (int)TipoCajaEnum.Cierre);
				IEnumerable<CajaVO> conDebito = resultadoOperacionGenerica.Valores.Where((CajaVO c) => c.MontoDebito.HasValue && c.IdTipoCaja != (int)TipoCajaEnum.Cierre);
				IEnumerable<CajaVO> conCheque = resultadoOperacionGenerica.Valores.Where((CajaVO c) => c.MontoCheque.HasValue && c.IdTipoCaja != (int)TipoCajaEnum.Cierre);
				// Card and cheque totals add Ingreso and Apertura rows and subtract Egreso rows. For
				// example, credit of 500 on an Ingreso row, 200 on an Apertura row and 100 on an Egreso
				// row shows 600.
				lbVentaCredito.Text = (conCredito.Where((CajaVO c) => c.IdTipoCaja == (int)TipoCajaEnum.Apertura || c.IdTipoCaja == (int)TipoCajaEnum.Ingreso).Sum((CajaVO c) => c.MontoCredito.Value) - conCredito.Where((CajaVO c) => c.IdTipoCaja == (int)TipoCajaEnum.Egreso).Sum((CajaVO c) => c.MontoCredito.Value)).ToString(BaseUtil.FormatoImporte);
				lbVentaDebito.Text = (conDebito.Where((CajaVO c) => c.IdTipoCaja == (int)TipoCajaEnum.Apertura || c.IdTipoCaja == (int)TipoCajaEnum.Ingreso).Sum((CajaVO c) => c.MontoDebito.Value) - conDebito.Where((CajaVO c) => c.IdTipoCaja == (int)TipoCajaEnum.Egreso).Sum((CajaVO c) => c.MontoDebito.Value)).ToString(BaseUtil.FormatoImporte);
				lbVentaCheque.Text = (conCheque.Where((CajaVO c) => c.IdTipoCaja == (int)TipoCajaEnum.Apertura || c.IdTipoCaja == (int)TipoCajaEnum.Ingreso).Sum((CajaVO c) => c.MontoCheque.Value) - conCheque.Where((CajaVO c) => c.IdTipoCaja == (int)TipoCajaEnum.Egreso).Sum((CajaVO c) => c.MontoCheque.Value)).ToString(BaseUtil.FormatoImporte);
				// Invoiced sales add cash Monto to the cheque, credit and debit amounts, only for
				// rows that have an idFactura. For example, Monto 800 with credit 200 counts 1000.
				// Apertura rows are never included.
				decimal ventasFacturadas = resultadoOperacionGenerica.Valores.Where((CajaVO c) => c.idFactura.HasValue && c.IdTipoCaja == (int)TipoCajaEnum.Ingreso).Sum((CajaVO t) => t.Monto + t.MontoCheque.GetValueOrDefault() + t.MontoCredito.GetValueOrDefault() + t.MontoDebito.GetValueOrDefault());
				decimal egresosFacturados = resultadoOperacionGenerica.Valores.Where((CajaVO c) => c.idFactura.HasValue && c.IdTipoCaja == (int)TipoCajaEnum.Egreso).Sum((CajaVO t) => t.Monto + t.MontoCheque.GetValueOrDefault() + t.MontoCredito.GetValueOrDefault() + t.MontoDebito.GetValueOrDefault());
				// Cash total is Ingreso, Apertura and DiferenciaAFavor rows minus Egreso and Diferencia
				// rows. The outflows use Math.Abs, so they subtract the same whether they are stored as
				// positive or negative. For
				// example, 1000 + 300 − |−200| − 50 gives 1050.
				decimal ingresosCaja = resultadoOperacionGenerica.Valores.Where((CajaVO c) => c.IdTipoCaja == (int)TipoCajaEnum.Ingreso || c.IdTipoCaja == (int)TipoCajaEnum.Apertura || c.IdTipoCaja == (int)TipoCajaEnum.DiferenciaAFavor).Sum((CajaVO c) => c.Monto);
				decimal egresosCaja = resultadoOperacionGenerica.Valores.Where((CajaVO c) => c.IdTipoCaja == (int)TipoCajaEnum.Egreso || c.IdTipoCaja == (int)TipoCajaEnum.Diferencia).Sum((CajaVO c) => Math.Abs(c.Monto));
				// Sales are invoiced Ingreso rows minus invoiced Egreso rows. For example, 1500 − 200
				// gives 1300.
				lbTotalVentas.Text = (ventasFacturadas - egresosFacturados).ToString(BaseUtil.FormatoImporte);
				// The cash total uses Monto alone, so card and cheque amounts shown in their own
				// labels are not part of it.
				lbTotalCaja.Text = (ingresosCaja - egresosCaja).ToString(BaseUtil.FormatoImporte);
			}
			catch (Exception ex)
			{
				// A parse failure is only logged. Labels assigned before the failure keep their
				// new text and the rest keep their old text.
				BaseUtil.LogException(ex);
			}
		}

		private void btnIngreso_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The direction comes from the radio button. Focus goes back to the same button so
				// the next entry keeps that direction.
				if (rbMovimientoIngreso.IsChecked.Value)
				{
					IngresarMovimiento(TipoCajaEnum.Ingreso);
					rbMovimientoIngreso.Focus();
				}
				else
				{
					IngresarMovimiento(TipoCajaEnum.Egreso);
					rbMovimientoEgreso.Focus();
				}
			}
			catch (Exception ex)
			{
				// Validation messages and recording failures land here, and the form keeps its
				// contents for a retry.
				Util.HandleException(ex);
			}
		}

		/// <summary>
		/// Checks run in this order: type chosen, client named, supplier named, reason typed in
		/// txtMonto, then a non-zero amount in decimalMonto. A negative amount passes this check.
		/// The checks compare display text with the labels built in ObtenerListaTipoMovimientoPara,
		/// so renaming a label there needs the same change here and in the switch below.
		/// </summary>
		private void IngresarMovimiento(TipoCajaEnum tipoCaja)
		{
			GenericItemVO genericItemVO = cbTipoMovimiento.SelectedValue as GenericItemVO;
			if (cbTipoMovimiento.SelectedValue == null || genericItemVO.Valor == "Seleccione tipo movimiento")
			{
				throw new ApplicationException("El tipo de movimiento debe estar seleccionado.");
			}
			if (genericItemVO.Valor == "Cuenta Corriente" && string.IsNullOrEmpty(txtRazonSocialCliente.Text))
			{
				throw new ApplicationException("Seleccione un cliente.");
			}
			if (genericItemVO.Valor == "Pago proveedor" && string.IsNullOrEmpty(txtNameProveedor.Text))
			{
				throw new ApplicationException("Seleccione un Proveedor");
			}
			if (string.IsNullOrEmpty(txtMonto.Text))
			{
				throw new ApplicationException("Debe indicar un Motivo.");
			}
			if (decimalMonto.Text.Length == 0 || Util.Parse(decimalMonto.Text) == decimal.Zero)
			{
				throw new ApplicationException("No se puede ingresar un monto igual a cero.");
			}
			// The amount reaches the next method, but every branch except Extracción reads it
			// again from decimalMonto.
			IngresarMovimiento(tipoCaja, Util.Parse(decimalMonto.Text));
		}

		private void IngresarMovimiento(TipoCajaEnum tipoCaja, decimal monto)
		{
			// A withdrawal records two movements: the amount going into the big box, then the till
			// egress with the typed reason. The second is written only if the first succeeded.
			if (tipoCaja == TipoCajaEnum.Extracción)
			{
				IngresarMovimientoDepositoParaCheques(tipoCaja, monto);
			}
			else
			{
				string tipoMovimiento = (cbTipoMovimiento.SelectedValue as ElleVex.Entities.ValueObjects.GenericItemVO).Valor;
				bool esIngreso = rbMovimientoIngreso.IsChecked.Value;
				int idCuenta = 0;
				TipoCajaEnum tipoCajaCuenta = esIngreso ? TipoCajaEnum.Ingreso : TipoCajaEnum.Egreso;
				// Types are told apart by display text. Any item that is not a fixed label is an
				// account from orquestadorCuentas. An account whose description equals a fixed
				// label would take that label's path.
				switch (tipoMovimiento)
				{
				case "Cuenta Corriente":
					IngresarMovimientoCuentaCorriente(tipoCaja, Util.Parse(decimalMonto.Text));
					break;
				case "Anticipo de cliente":
					IngresarMovimientoAnticipoDeCliente(tipoCaja, Util.Parse(decimalMonto.Text));
					break;
				case "Pago proveedor":
					IngresarMovimientoPagoAProveedor(tipoCaja, Util.Parse(decimalMonto.Text));
					break;
				case "Anticipo proveedor":
					IngresarMovimientoAnticipoProveedor(tipoCaja, Util.Parse(decimalMonto.Text));
					break;
				case "Gasto en cuenta":
					// Recorded as a plain till movement with the typed reason and no account id.
					IngresarMovimientoGenerico(tipoCaja, Util.Parse(decimalMonto.Text));
					break;
				default:
					// The fixed entries have text keys, but account entries carry their numeric Id
					// as the key. The placeholder never gets this far because validation rejects
					// it.
					idCuenta = int.Parse((cbTipoMovimiento.SelectedValue as ElleVex.Entities.ValueObjects.GenericItemVO).Clave);
					IngresarMovimientoGastoEnCuenta(tipoCajaCuenta, Util.Parse(decimalMonto.Text), idCuenta);
					break;
				}
			}
			// Reached only when the branch returns normally. Branches that throw skip the
			// clearing, so the form stays filled. Branches that return after a failed result still
			// clear it.
			LimpiarControles();
			CargarListaMovimientos();
			this.UpdateLayout();
		}

		private void IngresarMovimientoDepositoParaCheques(TipoCajaEnum tipoCaja, decimal monto)
		{
			// The big-box entry is described as Extracción plus the user's name. The till egress
			// that follows takes whatever reason txtMonto holds at that moment.
			Caja aCaja = orquestadorCaja.CrearMovimiento(crearCama: true, monto, "Extracción " + Global.Usuario.nombre, TipoCajaEnum.Ingreso, null);
			if (Util.EvaluarResultadoOperacionSinOk(orquestadorCaja.IngresarMovimientoCajaGrande(aCaja, true), "Control Caja"))
			{
				Caja aCajaEgreso = orquestadorCaja.CrearMovimiento(crearCama: false, monto, txtMonto.Text, TipoCajaEnum.Egreso, null);
				Util.EvaluarResultadoOperacionSinOk(orquestadorCaja.IngresarMovimiento(aCajaEgreso), "Control Caja");
			}
		}

		private void IngresarMovimientoGenerico(TipoCajaEnum tipoCaja, decimal monto)
		{
			Caja aCaja = orquestadorCaja.CrearMovimiento(crearCama: false, monto, txtMonto.Text, tipoCaja, null);
			// The layout refresh runs only when the movement was entered.
			if (Util.EvaluarResultadoOperacionSinOk(orquestadorCaja.IngresarMovimiento(aCaja), "Control Caja"))
			{
				UpdateLayout();
			}
		}

		private void IngresarMovimientoGastoEnCuenta(TipoCajaEnum tipoCaja, decimal monto, int idCuenta)
		{
			// Records the movement against the chosen account id with aplicaBalance false. A
			// failed result is only evaluated, and the caller still clears the form.
			Caja aCaja = orquestadorCaja.CrearMovimientoCuenta(monto, txtMonto.Text, tipoCaja, idCuenta, aplicaBalance: false);
			Util.EvaluarResultadoOperacionSinOk(orquestadorCaja.IngresarMovimiento(aCaja), "Control Caja");
		}

		/// <summary>
		/// Steps in order: optional surcharge prompt, the client's current-account payment, the
		/// till movement, then payments and cheques from the multi-payment invoice, then an
		/// optional receipt. clienteSeleccionado must be set, while the caller's check only looks
		/// at the name box text.
		/// </summary>
		private void IngresarMovimientoCuentaCorriente(TipoCajaEnum tipoCaja, decimal monto)
		{
			decimal recargo = default(decimal);
			if (Configuraciones.RecargoCtaCte)
			{
				// The dialog opens with 10 filled in. Cancelling keeps recargo at 0 and goes on
				// without a surcharge.
				InputWindow inputWindow = new InputWindow("Recargo", "Ingrese un porcentaje de recargo por el pago con Cta.Cte", "10");
				bool? aceptado = inputWindow.ShowDialog();
				if (aceptado.HasValue && aceptado.Value)
				{
					if ((!decimal.TryParse(inputWindow.GetInputField(), out recargo) || recargo < decimal.Zero) && !Util.ShowQuestion("El recargo no es un número válido, desea continuar? Se aplicará un recargo del 0%", "Error de Datos", null))
					{
						return;
					}
					// The surcharge is a percentage of monto. For example, 10 on 1000 gives 100. A
					// failed parse leaves recargo at 0, and declining the question aborts before
					// anything is recorded.
					recargo = monto * (recargo / 100m);
				}
			}
			BaseLibrary.ResultadoOperacion resultadoOperacion = null;
			// The account movement carries monto before any surcharge is added.
			IMovimientoCtaCte aMovimiento = orquestadorCtaCte.CrearMovimiento(esPago: true, monto, txtMonto.Text, clienteSeleccionado.id, null);
			(aMovimiento as CtaCte).Cliente = clienteSeleccionado;
			resultadoOperacion = orquestadorCtaCte.IngresarMovimiento(aMovimiento, save: true);
			if (!Util.EvaluarResultadoOperacionSinOk(resultadoOperacion, "Cuentas Corrientes"))
			{
				// Throwing skips LimpiarControles in the caller, so the typed data stays in place.
				throw resultadoOperacion.Excepcion;
			}
			string msgCaja = string.Format("{0}: {1} (detalle:{2})", "Cuenta-Corriente", clienteSeleccionado.razonSocial, txtMonto.Text);
			// The surcharge goes only into the till movement and the receipt. For example, 1000 at
			// 10% enters 1000 on the account and 1100 in the till and on the receipt.
			monto += recargo;
			Caja aCaja = orquestadorCaja.CrearMovimientoCliente(monto, msgCaja, tipoCaja, clienteSeleccionado.id, aplicaBalanceDiario: false, puedeCerrarCtaCte: true, facturaEnCaja);
			resultadoOperacion = orquestadorCaja.IngresarMovimiento(aCaja);
			if (!Util.EvaluarResultadoOperacionSinOk(resultadoOperacion, "Control Caja"))
			{
				throw resultadoOperacion.Excepcion;
			}
			// Payments and cheques exist only when multi-payment was used. The client id is copied
			// onto the invoice before the cheque is registered.
			if (facturaEnCaja != null && facturaEnCaja.Pagos != null && facturaEnCaja.Pagos.Count > 0)
			{
				new OrquestadorPagos().RegistrarPagosDesdeFactura(facturaEnCaja, 0, null, save: true);
				OrquestadorCheques orquestadorCheques = new OrquestadorCheques();
				if (orquestadorCheques.TieneUnPagoConCheque(facturaEnCaja.Pagos))
				{
					facturaEnCaja.idCliente = clienteSeleccionado.id;
					orquestadorCheques.RegistrarChequeRecibido(facturaEnCaja, null);
				}
			}
			// Printing comes after every movement is entered. Declining it, or a print failure,
			// leaves all recorded movements in place.
			if (!Util.ShowQuestion("Imprimir Recibo", "Desea imprimir el recibo?", null))
			{
				return;
			}
			try
			{
				// The receipt is an invoice with no detail lines, type code "x", a total equal to
				// the surcharged amount and the typed reason as extra text, numbered through
				// OrquestadorRecibos.
				FacturaVO facturaParaRecibo = new FacturaVO
				{
					Cliente = clienteSeleccionado,
					fecha = DateTime.Now,
					numero = new OrquestadorRecibos().ObtenerNroRecibo(string.Empty),
					Detalles = new List<FacturaDetalleVO>(),
					DescripcionTipoComprobante = "Factura",
					TipoFactura = new TipoFactura
					{
						codigo = "x"
					},
					subtotal = monto,
					total = monto,
					TextoAdicional = txtMonto.Text
				};
				if (facturaEnCaja != null)
				{
					// The multi-payment breakdown is printed on the receipt when one was entered.
					facturaParaRecibo.Pagos = facturaEnCaja.Pagos;
				}
				new OrquestadorRecibos().GenerarReciboDesdeFactura(facturaParaRecibo, null);
				ImpresionHelper.ImprimirReciboPagoTelerik(facturaParaRecibo);
			}
			catch (Exception ex)
			{
				BaseUtil.LogException(ex);
				Util.ShowWarning("Imprimir Recibo", "Ocurrió un error al intentar imprimir el recibo.");
			}
		}

		/// <summary>
		/// The account movement is entered with false, and GlobalEntities.SaveChanges runs only
		/// after the till movement has also succeeded. Both failures throw so the form stays
		/// filled. Multi-payment payments are printed on the order here but not registered.
		/// </summary>
		private void IngresarMovimientoPagoAProveedor(TipoCajaEnum tipoCaja, decimal monto)
		{
			BaseLibrary.ResultadoOperacion resultadoOperacion = null;
			IMovimientoCtaCte aMovimiento = orquestadorCtaCte.CrearMovimientoProveedor(esPago: true, monto, txtMonto.Text, proveedorSeleccionado.id, null, proveedorSeleccionado);
			resultadoOperacion = orquestadorCtaCte.IngresarMovimiento(aMovimiento, false);
			if (!Util.EvaluarResultadoOperacionSinOk(resultadoOperacion, "Cuentas Corrientes"))
			{
				throw resultadoOperacion.Excepcion;
			}
			string msgCaja = string.Format("{0}: {1} (detalle:{2})", "Pago Proveedor", proveedorSeleccionado.nombre, txtMonto.Text);
			// Passes puedeCerrarCtaCte false and no invoice, unlike the supplier advance path.
			Caja aCaja = orquestadorCaja.CrearMovimientoProveedor(monto, msgCaja, tipoCaja, proveedorSeleccionado.id, aplicaBalanceDiario: false, puedeCerrarCtaCte: false, null);
			resultadoOperacion = orquestadorCaja.IngresarMovimiento(aCaja);
			if (!Util.EvaluarResultadoOperacionSinOk(resultadoOperacion, "Control Caja"))
			{
				throw resultadoOperacion.Excepcion;
			}
			GlobalEntities.SaveChanges();
			if (Util.ShowQuestion("Imprimir Recibo", "Desea imprimir la orden de cobro?", null))
			{
				// The order is printed with the client receipt layout, so a Cliente is filled from
				// the supplier's data with null text fields turned into empty strings.
				Cliente aCliente = new Cliente
				{
					nombre = proveedorSeleccionado.nombre,
					razonSocial = proveedorSeleccionado.razonSocial,
					cuit = proveedorSeleccionado.cuit ?? string.Empty,
					direccion = proveedorSeleccionado.direccion ?? string.Empty,
					localidad = proveedorSeleccionado.localidad ?? string.Empty,
					telefono = proveedorSeleccionado.telefono ?? string.Empty
				};
				try
				{
					FacturaVO aFacturaParaRecibo = new FacturaVO
					{
						Cliente = aCliente,
						fecha = DateTime.Now,
						numero = new OrquestadorRecibos().ObtenerNroRecibo(string.Empty),
						Detalles = new List<FacturaDetalleVO>(),
						DescripcionTipoComprobante = "Orden de cobro Proveedor",
						TipoFactura = new TipoFactura
						{
							codigo = "x"
						},
						subtotal = monto,
						total = monto,
						TextoAdicional = txtMonto.Text
					};
					if (facturaEnCaja != null)
					{
						aFacturaParaRecibo.Pagos = facturaEnCaja.Pagos;
					}
					ImpresionHelper.ImprimirReciboPagoTelerik(aFacturaParaRecibo);
					GlobalEntities.DeshacerCambios(aCliente);
				}
				catch (Exception ex)
				{
					BaseUtil.LogException(ex);
					Util.ShowWarning("Imprimir Recibo", "Ocurrió un error al intentar imprimir el recibo.");
				}
			}
		}

		/// <summary>
		/// Offered under the ingress direction. This path returns instead of throwing on a failed
		/// result, so the caller still clears the form. It passes facturaEnCaja to the till
		/// movement and registers its payments once both movements succeed.
		/// </summary>
		private void IngresarMovimientoAnticipoProveedor(TipoCajaEnum tipoCaja, decimal monto)
		{
			IMovimientoCtaCte aMovimiento = orquestadorCtaCte.CrearMovimientoProveedor(esPago: false, monto, txtMonto.Text, proveedorSeleccionado.id, null, proveedorSeleccionado);
			if (!Util.EvaluarResultadoOperacionSinOk(orquestadorCtaCte.IngresarMovimiento(aMovimiento, true), "Cuentas Corrientes"))
			{
				return;
			}
			string msgCaja = string.Format("{0}: {1} (detalle:{2})", "Anticipo Proveedor", proveedorSeleccionado.nombre, txtMonto.Text);
			Caja aCaja = orquestadorCaja.CrearMovimientoProveedor(monto, msgCaja, tipoCaja, proveedorSeleccionado.id, aplicaBalanceDiario: false, puedeCerrarCtaCte: true, facturaEnCaja);
			if (!Util.EvaluarResultadoOperacionSinOk(orquestadorCaja.IngresarMovimiento(aCaja), "Control Caja"))
			{
				return;
			}
			if (facturaEnCaja != null && facturaEnCaja.Pagos != null && facturaEnCaja.Pagos.Count > 0)
			{
				new OrquestadorPagos().RegistrarPagosDesdeFactura(facturaEnCaja, 0, null, save: true);
			}
		}

		/// <summary>
		/// Offered under the egress direction. The client's account movement is entered with esPago
		/// false, and the till movement is written only if that succeeds. No invoice or payments
		/// are involved.
		/// </summary>
		private void IngresarMovimientoAnticipoDeCliente(TipoCajaEnum tipoCaja, decimal monto)
		{
			IMovimientoCtaCte aMovimiento = orquestadorCtaCte.CrearMovimiento(esPago: false, monto, txtMonto.Text, clienteSeleccionado.id, null);
			(aMovimiento as CtaCte).Cliente = clienteSeleccionado;
			if (Util.EvaluarResultadoOperacionSinOk(orquestadorCtaCte.IngresarMovimiento(aMovimiento, true), "Cuentas Corrientes"))
			{
				string msgCaja = string.Format("{0}: {1} (detalle:{2})", "Anticipo-Cuenta Corriente", clienteSeleccionado.razonSocial, txtMonto.Text);
				Caja aCaja = orquestadorCaja.CrearMovimientoCliente(monto, msgCaja, tipoCaja, clienteSeleccionado.id, aplicaBalanceDiario: false, puedeCerrarCtaCte: false, null);
				Util.EvaluarResultadoOperacionSinOk(orquestadorCaja.IngresarMovimiento(aCaja), "Control Caja");
			}
		}

		private void btnCierreCaja_Click(object sender, RoutedEventArgs e)
		{
			CerrarCaja();
			// Runs after the modal closing popup returns, so the buttons reflect whatever state
			// the popup left behind.
			HabilitarBotones();
		}

		public void CerrarCaja()
		{
			try
			{
				// IsFinCaja false sets this closing apart from CierreParcialCaja. Both share the
				// same callback, which does all follow-up work.
				ControlCierreCaja aContent = new ControlCierreCaja(IsFinCaja: false);
				aContent.AgregarMovimiento(ControlCierreCaja_CierreCajaClickedEvent);
				Util.CrearPopup("Cierre de Caja", 850.0, 450.0, aContent).ShowDialog();
			}
			catch (Exception e)
			{
				Util.HandleException(e);
			}
		}

		/// <summary>
		/// Steps after a closing, in order: set the flag, reset the form, notify listeners, send
		/// mail, reload the grid, then offer printing and a second mail. Mail errors are caught
		/// inside EnviarEmailCierreCaja and do not stop the later steps.
		/// </summary>
		private void ControlCierreCaja_CierreCajaClickedEvent(object sender, MovimientoCajaEventArgs e)
		{
			try
			{
				cajaRapidaDisponible = true;
				InicializarComponentes();
				BaseUtil.LogText("Cerrar la Caja", force: true);
				if (cajaCerradaEvent != null)
				{
					cajaCerradaEvent(this, null);
				}
				EnviarEmailCierreCaja(e.GetCaja());
				CargarListaMovimientos();
				CajaVO cierre = e.GetCaja();
				if (Util.ShowQuestion("Control Caja", "Desea imprimir el detalle del cierre de caja?", null))
				{
					// The fiscal printer connection is read from settings. Convert.ToInt32 throws
					// on a non-numeric speed, and the catch below turns that into a warning.
					if (Configuraciones.CierreCajaNF)
					{
						Impresora.ImprimirCierreNF(new ConexionImpresora
						{
							Marca = Configuraciones.ImpresoraFiscalMarca,
							Modelo = Configuraciones.ImpresoraFiscalModelo,
							Puerto = Configuraciones.ImpresoraFiscalPuerto,
							Velocidad = Convert.ToInt32(Configuraciones.ImpresoraFiscalVelocidad)
						}, cierre);
					}
					else
					{
						// Builds the same summary as the closing mail plus the date. Each .Value
						// on a null amount throws and ends in the catch below.
						StringBuilder stringBuilder = new StringBuilder();
						string sufijoSucursal = string.Empty;
						if (Sucursales.Habilitado)
						{
							sufijoSucursal = $" de {Sucursales.ObtenerSucursalActualNombre()}";
						}
						stringBuilder.AppendFormat("<p><h1><center>Cierre Caja{0}</center></b><p>Usuario {1} <p>{2}", sufijoSucursal, Global.Usuario.nombre, DateTime.Now.ToString(BaseUtil.FormatoFecha));
						stringBuilder.AppendFormat("<p><h4>En Efectivo Ventas: {0}</h4>", OrquestadorCaja.ObtenerEfectivoVentasPorTurnoDeCaja(cierre.Identificador).ToString(BaseUtil.FormatoImporte));
						stringBuilder.AppendFormat("<p><h4>En Efectivo Gastos: {0}</h4>", OrquestadorCaja.ObtenerEfectivoEgresosPorTurnoDeCaja(cierre.Identificador).ToString(BaseUtil.FormatoImporte));
						stringBuilder.AppendFormat("<p><h4>Total Efectivo: {0}</h4>", cierre.MontoEfectivo.Value.ToString(BaseUtil.FormatoImporte));
						stringBuilder.AppendFormat("<p>Crédito: {0}", cierre.MontoCredito.Value.ToString(BaseUtil.FormatoImporte));
						stringBuilder.AppendFormat("<p>Débito: {0}", cierre.MontoDebito.Value.ToString(BaseUtil.FormatoImporte));
						stringBuilder.AppendFormat("<p>Cheques: {0}", cierre.MontoCheque.Value.ToString(BaseUtil.FormatoImporte));
						stringBuilder.AppendFormat("<p>Notas de Crédito: {0}", OrquestadorCaja.ObtenerNCCtaCtePorTurnoDeCaja(cierre.Identificador).ToString(BaseUtil.FormatoImporte));
						stringBuilder.AppendFormat("<p><h4>Total: {0}</h4></b>", cierre.GetTotal(conSaldoInicial: false).ToString(BaseUtil.FormatoImporte));
						stringBuilder.AppendFormat("<p>Diferencia: {0}", cierre.Diferencia.ToString(BaseUtil.FormatoImporte));
						stringBuilder.Append("</ table></b>");
						// The HTML is written to a timestamped file first, and that file is what
						// gets printed.
						string archivoHTML = PathCarpetaHTML("Cierre de Caja" + sufijoSucursal);
						File.WriteAllText(archivoHTML, stringBuilder.ToString());
						ImpresionHelper.ImprimirHTMLToPrinter(archivoHTML);
					}
				}
				// Sent only when its address setting is non-empty and the user agrees. The body
				// holds fixed values.
				if (!string.IsNullOrEmpty(Configuraciones.emailCierreIRSA) && Util.ShowQuestion("Desea imprimir el detalle de las rendiciones de cobro automático IRSA?", "Rendición IRSA - Prisma", null))
				{
					StringBuilder detalleIRSA = new StringBuilder("Rendición de cobro automático IRSA <br> Datos para la rendición de cobro automático del día " + DateTime.Today.ToString(BaseUtil.FormatoFecha) + "<br>");
					detalleIRSA.AppendLine(string.Format("Número de Datos Comercio: <b><u>{0}</b></u>", 10));
					detalleIRSA.AppendLine(string.Format("Número de Comercio: <b><u>{0}</b></u>", 1));
					EmailHelper.SendEmail(new Email
					{
						FriendlyFrom = Configuraciones.emailFriendlyFrom,
						AddressesTo = Configuraciones.emailCierreIRSA,
						HtmlMessage = detalleIRSA.ToString(),
						Subject = EmailHelper.Subject($"Datos de Prisma - {DateTime.Today.ToString(BaseUtil.FormatoFecha)}")
					});
				}
			}
			catch (Exception ex)
			{
				BaseUtil.LogException(ex);
				Util.ShowWarning("Ocurrió un error al intentar mostrar el detalle del cierre de caja.", ex.Message);
			}
		}

		/// <summary>
		/// Mails the closing summary and keeps a copy in the HTML folder. With mail unconfigured it
		/// only logs and returns. With a sellers-report setting of "S", a second mail of today's
		/// sales per seller follows. Any failure is logged and swallowed so the closing flow goes
		/// on.
		/// </summary>
		private void EnviarEmailCierreCaja(CajaVO e)
		{
			if (ConfiguracionEmails == null || !ConfiguracionEmails.emailHabilitado)
			{
				BaseUtil.LogText("No se completo el proceso de envío de email [Cierre de Caja]. No se configuró por favor utilizar el modulo de Gestión - Emails\n", force: true);
				return;
			}
			try
			{
				BaseUtil.LogText("Preparando envío de email [Cierre de Caja]\n", force: false);
				StringBuilder stringBuilder = new StringBuilder();
				string sufijoSucursal = string.Empty;
				if (Sucursales.Habilitado)
				{
					sufijoSucursal = $" de {Sucursales.ObtenerSucursalActualNombre()}";
				}
				stringBuilder.AppendFormat("<p><h1><center>Cierre Caja{0}</center></b><p>Usuario {1} ", sufijoSucursal, Global.Usuario.nombre);
				stringBuilder.AppendFormat("<p><h4>Ventas: {0}</h4>", OrquestadorCaja.ObtenerVentasPorTurnoDeCaja(e.Identificador).ToString(BaseUtil.FormatoImporte));
				stringBuilder.AppendFormat("<p><h4>En Efectivo Ventas: {0}</h4>", OrquestadorCaja.ObtenerEfectivoVentasPorTurnoDeCaja(e.Identificador).ToString(BaseUtil.FormatoImporte));
				stringBuilder.AppendFormat("<p><h4>En Efectivo Gastos: {0}</h4>", OrquestadorCaja.ObtenerEfectivoEgresosPorTurnoDeCaja(e.Identificador).ToString(BaseUtil.FormatoImporte));
				stringBuilder.AppendFormat("<p><h4>Total Efectivo: {0}</h4>", e.MontoEfectivo.Value.ToString(BaseUtil.FormatoImporte));
				stringBuilder.AppendFormat("<p>Crédito: {0}", e.MontoCredito.Value.ToString(BaseUtil.FormatoImporte));
				stringBuilder.AppendFormat("<p>Débito: {0}", e.MontoDebito.Value.ToString(BaseUtil.FormatoImporte));
				stringBuilder.AppendFormat("<p>Cheques: {0}", e.MontoCheque.Value.ToString(BaseUtil.FormatoImporte));
				stringBuilder.AppendFormat("<p>Notas de Crédito: {0}", OrquestadorCaja.ObtenerNCCtaCtePorTurnoDeCaja(e.Identificador).ToString(BaseUtil.FormatoImporte));
				stringBuilder.AppendFormat("<p><h4>Total: {0}</h4></b>", e.GetTotal(conSaldoInicial: false).ToString(BaseUtil.FormatoImporte));
				stringBuilder.AppendFormat("<p>Diferencia: {0}", e.Diferencia.ToString(BaseUtil.FormatoImporte));
				stringBuilder.Append("</ table></b>");
				// An empty identifier gives no closing to list movements for, so the plain summary
				// is mailed.
				if (e.Identificador == Guid.Empty)
				{
					EmailHelper.SendEmail(new Email
					{
						FriendlyFrom = Configuraciones.emailFriendlyFrom,
						AddressesTo = ConfiguracionEmails.emailCuentas,
						HtmlMessage = stringBuilder.ToString(),
						Subject = EmailHelper.Subject("Cierre de Caja" + sufijoSucursal)
					});
					File.WriteAllText(PathCarpetaHTML("Cierre de Caja" + sufijoSucursal), stringBuilder.ToString());
				}
				else
				{
					// The template ReporteCierreCaja.htm sits beside the program. Its {{...}}
					// placeholders are replaced, and the summary is inserted with its <p> tags and
					// closing markup removed.
					using (StreamReader streamReader = File.OpenText(ObtenerPathPlantilla("ReporteCierreCaja")))
					{
					string cuerpoHTML = streamReader.ReadToEnd().Replace("{{fechaHoy}}", DateTime.Now.ToString(BaseUtil.FormatoFecha)).Replace("{{infoSucursales}}", (!Sucursales.Habilitado) ? string.Empty : (Sucursales.ObtenerSucursalActualNombre() + " - <br />"))
						.Replace("{{movimientosCaja}}", ObtenerListadoDeMovimientos(e.Identificador))
						.Replace("{{tituloLineaSucursal}}", "<img src='/images/imagenes/control1/logo.jpg'/>")
						.Replace("{{tituloLineaDetalle}}", "Movimientos de Caja Realizados")
						.Replace("{{contenidoDeLaCaja}}", stringBuilder.ToString().Replace("<p>", string.Empty)
							.Replace("</ table></b>", string.Empty));
					EmailHelper.SendEmail(new Email
					{
						FriendlyFrom = Configuraciones.emailFriendlyFrom,
						AddressesTo = ConfiguracionEmails.emailCuentas,
						HtmlMessage = cuerpoHTML,
						Subject = EmailHelper.Subject("Cierre de Caja" + sufijoSucursal)
					});
					File.WriteAllText(PathCarpetaHTML("Cierre de Caja" + sufijoSucursal), cuerpoHTML);
					}
				}
				// Matches "S" exactly and case-sensitively.
				if (Configuraciones.emailCierreCajaVendedores == "S")
				{
					DataSet dataSet = new DataSet();
					dataSet.Tables.Add(ObtenerHistoricoVentaUsuarios());
					Report report = CrearReporteHTML(dataSet, new List<string>
					{
						"Fecha",
						"Vendedor"
					}, new List<string>
					{
						"Subtotal"
					});
					report.GenerateReport();
					EmailHelper.SendEmail(new Email
					{
						FriendlyFrom = Configuraciones.emailFriendlyFrom,
						AddressesTo = ConfiguracionEmails.emailCuentas,
						HtmlMessage = report.htmlContent.ToString(),
						Subject = EmailHelper.Subject("Cierre de Caja" + sufijoSucursal)
					});
					File.WriteAllText(PathCarpetaHTML("Cierre de Caja" + sufijoSucursal), report.htmlContent.ToString());
				}
				BaseUtil.LogText("[Cierre de Caja] envío cancelado.\n", force: false);
			}
			catch (Exception ex)
			{
				BaseUtil.LogException(ex);
			}
		}

		/// <summary>
		/// Builds today's sales per employee in four columns matching the report. CodigoCaja is
		/// left empty. A sale with Anio of 0 or less gets "Sin fecha" instead of a date. Returns
		/// null when the lookup fails.
		/// </summary>
		private DataTable ObtenerHistoricoVentaUsuarios()
		{
			DataTable dataTable = new DataTable("ObtenerHistoricoVentaUsuarios");
			dataTable.Columns.Add("Fecha", typeof(string));
			dataTable.Columns.Add("Vendedor", typeof(string));
			dataTable.Columns.Add("CodigoCaja", typeof(string));
			dataTable.Columns.Add("Subtotal", typeof(decimal));
			ResultadoOperacionGenerica<List<Venta>> resultadoOperacionGenerica = new OrquestadorEstrategias().ObtenerVentasDiaEmpleado(DateTime.Today, DateTime.Today, true);
			if (!Util.EvaluarResultadoOperacionSinOk(resultadoOperacionGenerica, "Control Caja"))
			{
				return null;
			}
			foreach (Venta venta in resultadoOperacionGenerica.Valores)
			{
				string fecha = ((venta.Anio > 0) ? new DateTime(venta.Anio, venta.Mes, venta.Dia).ToString(BaseUtil.FormatoFechaSinHora) : "Sin fecha");
				dataTable.Rows.Add(fecha, venta.Nombre, string.Empty, venta.Importe);
			}
			return dataTable;
		}

		/// <summary>
		/// Every column of the first table becomes a report field. Sections nest in list order, so
		/// Fecha then Vendedor gives Fecha groups containing Vendedor subgroups, both totalling
		/// Subtotal.
		/// </summary>
		private Report CrearReporteHTML(DataSet aDataSet, List<string> sections, List<string> totalFields)
		{
			Report report = new Report();
			report.ReportTitle = "Reporte Usuarios - Historico Venta";
			foreach (DataColumn column in aDataSet.Tables[0].Columns)
			{
				Field field = new Field(column.ColumnName, column.ColumnName);
				report.ReportFields.Add(field);
			}
			if (totalFields != null)
			{
				report.TotalFields = totalFields;
			}
			Section section = null;
			if (sections != null)
			{
				foreach (string item in sections)
				{
					// The first name becomes the top section, and each later one hangs under the
					// one before it.
					if (report.Sections.Count == 0)
					{
						section = new Section(item, string.Empty);
						section.IncludeTotal = true;
						report.Sections.Add(section);
					}
					else
					{
						section.SubSection = new Section(item, string.Empty);
						section.SubSection.IncludeTotal = true;
						section = section.SubSection;
					}
				}
			}
			report.ReportSource = aDataSet;
			return report;
		}

		/// <summary>
		/// Renders the closing's movements as HTML rows. Invoice movements expand into one row per
		/// positive detail line plus their discount rows. Other movements get a single row. When no
		/// movements come back, a red notice is returned instead of a table.
		/// </summary>
		private string ObtenerListadoDeMovimientos(Guid identificadorCierreCaja)
		{
			StringBuilder stringBuilder = new StringBuilder("<table style='font-size:10px;text-align:center;' width = '100%' border = '1'><tr style='background-color: #e5e5e5'><th> Fecha            </th><th>Tipo Caja                 </th><th>Codigo                           </th><th>Cliente/Cuenta         </th><th>Importe</th><th> SubTotal</th></tr>");
			OrquestadorEstrategias orquestadorEstrategias = new OrquestadorEstrategias();
			List<Venta> movimientos = orquestadorEstrategias.ObtenerMovimientosCajaChica(identificadorCierreCaja);
			if (movimientos == null || movimientos.Count == 0)
			{
				return "<p><span style='color: red'>No se generaron movimientos de caja</span>";
			}
			// The distinct ids feed two batch lookups for details and discounts. Non-invoice
			// movements add their id too.
			List<int> codigos = movimientos.Select((Venta s) => s.IdFactura).Distinct().ToList();
			List<Venta> detalles = orquestadorEstrategias.ObtenerMovimientosCajaChicaDetalles(codigos);
			List<Venta> descuentos = orquestadorEstrategias.ObtenerDescuentosGeneralesFacturas(codigos);
			bool anteriorEsFactura = false;
			int idFacturaAnterior = 0;
			decimal subtotal = default(decimal);
			decimal saldo = default(decimal);
			foreach (Venta r in movimientos)
			{
				// A subtotal row closes an invoice when the next movement has another id. For
				// invoices 7, 7, 9, nothing comes between the two 7s, and one row with the second
				// 7's subtotal and balance comes before 9.
				if (anteriorEsFactura && idFacturaAnterior != r.IdFactura)
				{
					stringBuilder.Append("<tr>");
					stringBuilder.Append(string.Format("<td>{0}</td>", "---"));
					stringBuilder.Append(string.Format("<td>{0}</td>", "---"));
					stringBuilder.Append(string.Format("<td>{0}</td>", "Sub Total"));
					stringBuilder.Append(string.Format("<td>{0}</td>", subtotal.ToString(BaseUtil.FormatoImporte)));
					stringBuilder.Append(string.Format("<td>{0}</td>", "---"));
					stringBuilder.Append(string.Format("<td>{0}</td>", "---"));
					stringBuilder.Append(string.Format("<td>{0}</td>", "---"));
					stringBuilder.Append(string.Format("<td>{0}</td>", "---"));
					stringBuilder.Append(string.Format("<td>{0}</td>", saldo.ToString(BaseUtil.FormatoImporte)));
					stringBuilder.Append("</tr>");
				}
				if (r.IdFactura > 0)
				{
					int detallesEscritos = 0;
					// Only details with a positive Subtotal are listed. The first row carries the
					// movement's date, code, payment label, name and seller, and later rows show
					// dashes.
					foreach (Venta detalle in from l in detalles
						where l.IdFactura == r.IdFactura && l.Subtotal > decimal.Zero
						select l)
					{
						string formasPago = "<span style='color: #616161'> Cuenta Corriente </span>";
						if (r.montoCredito > decimal.Zero)
						{
							formasPago += "&nbsp;&nbsp;&nbsp;<span style='color:blue'> Crédito </span>";
						}
						if (r.montoDebito > decimal.Zero)
						{
							formasPago += "&nbsp;&nbsp;&nbsp;<span style='color:#4CAF50'> Débito </span>";
						}
						stringBuilder.Append("<tr>");
						stringBuilder.Append(string.Format("<td>{0}</td>", (detallesEscritos == 0) ? r.FechaDate.ToString(BaseUtil.FormatoFechaSegundos) : "---"));
						stringBuilder.Append(string.Format("<td>{0}</td>", (detallesEscritos == 0) ? r.Codigo : "---"));
						// The label is "Factura" when the code contains it, otherwise the card
						// labels when credit or debit is positive, otherwise "Contado".
						stringBuilder.Append(string.Format("<td>{0}</td>", (detallesEscritos != 0) ? "---" : (r.Codigo.Contains("Factura") ? "Factura" : ((r.montoCredito > decimal.Zero || r.montoDebito > decimal.Zero) ? formasPago : "Contado"))));
						stringBuilder.Append(string.Format("<td>{0}</td>", detalle.ObtenerTotal().ToString(BaseUtil.FormatoImporte)));
						stringBuilder.Append(string.Format("<td>{0}</td>", (detallesEscritos == 0) ? r.Nombre : "---"));
						stringBuilder.Append(string.Format("<td>{0}</td>", (detallesEscritos == 0) ? r.Vendedor : "---"));
						stringBuilder.Append(string.Format("<td>{0}</td>", detalle.Unidades));
						stringBuilder.Append(string.Format("<td>{0} {1}</td>", detalle.Producto, (detalle.descuento > decimal.Zero) ? ("&nbsp; <span style='color:red'>Descuento:  " + detalle.descuentoString + " u.</span>") : string.Empty));
						stringBuilder.Append(string.Format("<td>{0}</td>", "---"));
						stringBuilder.Append("</tr>");
						detallesEscritos++;
					}
					foreach (Venta item in from l in descuentos
						where l.IdFactura == r.IdFactura
						select l)
					{
						stringBuilder.Append("<tr>");
						stringBuilder.Append(string.Format("<td>{0}</td>", "---"));
						stringBuilder.Append(string.Format("<td>{0}</td>", "---"));
						stringBuilder.Append(string.Format("<td>{0}</td>", item.Nombre));
						stringBuilder.Append(string.Format("<td>{0}</td>", item.ImporteProducto.ToString(BaseUtil.FormatoImporte)));
						stringBuilder.Append(string.Format("<td>{0}</td>", "---"));
						stringBuilder.Append(string.Format("<td>{0}</td>", "---"));
						stringBuilder.Append(string.Format("<td>{0}</td>", "---"));
						stringBuilder.Append(string.Format("<td>{0}</td>", "---"));
						stringBuilder.Append(string.Format("<td>{0}</td>", "---"));
						stringBuilder.Append("</tr>");
					}
				}
				else
				{
					stringBuilder.Append("<tr>");
					stringBuilder.Append(string.Format("<td>{0}</td>", r.FechaDate.ToString(BaseUtil.FormatoFechaSegundos)));
					stringBuilder.Append(string.Format("<td>{0}</td>", "---"));
					stringBuilder.Append(string.Format("<td>{0} {1}</td>", ObtenerTipoCaja(r.IdTipoCaja), r.Descripcion));
					// Credit-note rows, marked by "NC N°" in the description, show the balance
					// instead of the amount.
					stringBuilder.Append(string.Format("<td>{0}</td>", r.Descripcion.Contains("NC N°") ? r.Saldo.ToString(BaseUtil.FormatoImporte) : r.Importe.ToString(BaseUtil.FormatoImporte)));
					stringBuilder.Append(string.Format("<td>{0}</td>", r.Nombre));
					stringBuilder.Append(string.Format("<td>{0}</td>", "---"));
					stringBuilder.Append(string.Format("<td>{0}</td>", "---"));
					stringBuilder.Append(string.Format("<td>{0}</td>", "---"));
					stringBuilder.Append(string.Format("<td>{0}</td>", r.Saldo.ToString(BaseUtil.FormatoImporte)));
					stringBuilder.Append("</tr>");
				}
				idFacturaAnterior = r.IdFactura;
				anteriorEsFactura = r.IdFactura > 0;
				// For a movement whose description contains "remoto" in any case, the subtotal is
				// the sum of its detail amounts. Details of 300 and 200 give 500. Any other
				// movement uses its own Importe.
				if (anteriorEsFactura && r.Descripcion.ToLower().Contains("remoto"))
				{
					subtotal = detalles.Where((Venta tv) => tv.IdFactura == r.IdFactura).Sum((Venta t) => t.ImporteProducto);
				}
				else
				{
					subtotal = r.Importe;
				}
				// Kept for the subtotal row written when the next invoice starts.
				saldo = r.Saldo;
			}
			stringBuilder.Append("</ table>");
			return stringBuilder.ToString();
		}

		private string ObtenerTipoCaja(int idTipoCaja)
		{
			// Only ingress and egress get a label. Every other type returns empty, so the
			// description stands alone in the row.
			switch (idTipoCaja)
			{
			case (int)TipoCajaEnum.Ingreso:
				return "Ingreso";
			case (int)TipoCajaEnum.Egreso:
				return "Egreso";
			default:
				return string.Empty;
			}
		}

		private string ObtenerPathPlantilla(string nombrePlantilla)
		{
			// The template stands beside the program, found by its file system path as PathCarpetaHTML does.
			return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), nombrePlantilla + ".htm");
		}

		public void CierreParcialCaja()
		{
			try
			{
				// Same popup and callback as CerrarCaja, with IsFinCaja true.
				ControlCierreCaja aContent = new ControlCierreCaja(IsFinCaja: true);
				aContent.AgregarMovimiento(ControlCierreCaja_CierreCajaClickedEvent);
				Util.CrearPopup("Cierre de Caja", 850.0, 450.0, aContent).ShowDialog();
			}
			catch (Exception e)
			{
				Util.HandleException(e);
			}
		}

		private void btnCierreCajaParcial_Click(object sender, RoutedEventArgs e)
		{
			// This button runs the withdrawal in CierreCajaParcial, not CierreParcialCaja.
			CierreCajaParcial(mostrarParcial: true);
			HabilitarBotones();
		}

		private void btnAbrirCaja_Click(object sender, RoutedEventArgs e)
		{
			AbrirCaja();
			HabilitarBotones();
		}

		/// <summary>Starts the till's shift with the amount it opens with, as the closing saves its own.</summary>
		public void AbrirCaja(bool desdeOtroControl = false)
		{
			try
			{
				InputWindow inputWindow = new InputWindow("Apertura", "Control Caja", null);
				// Cancelling the dialog does nothing.
				if (inputWindow.ShowDialog().Value)
				{
					// Zero is accepted. A negative or unparsable amount throws, and the catch
					// below reports it.
					if (!decimal.TryParse(inputWindow.GetInputField(), out var monto) || monto < decimal.Zero)
					{
						throw new ApplicationException("Monto no es válido");
					}
					Caja aCaja = orquestadorCaja.CrearMovimiento(crearCama: false, monto, "Apertura " + Global.Usuario.nombre, TipoCajaEnum.Apertura, null);
					Util.EvaluarResultadoOperacionSinOk(orquestadorCaja.IngresarMovimiento(aCaja), "Control Caja");
					InicializarComponentes();
					CargarListaMovimientos();
					// Opening raises the same event as closing, so listeners refresh on both.
					cajaCerradaEvent?.Invoke(this, null);
				}
			}
			catch (Exception e)
			{
				Util.HandleException(e);
			}
		}

		/// <summary>
		/// Withdrawal: asks for an amount, records it as an Extracción (big-box ingress plus till
		/// egress), resets the form, clears cajaRapidaDisponible, notifies listeners and mails a
		/// notice.
		/// </summary>
		public void CierreCajaParcial(bool mostrarParcial)
		{
			try
			{
				InputWindow inputWindow = new InputWindow("Retiro", "Control Caja", null);
				if (inputWindow.ShowDialog().Value)
				{
					if (!decimal.TryParse(inputWindow.GetInputField(), out var monto) || monto < decimal.Zero)
					{
						throw new ApplicationException("Monto no es válido");
					}
					IngresarMovimiento(TipoCajaEnum.Extracción, monto);
					InicializarComponentes();
					cajaRapidaDisponible = false;
					if (cajaCerradaEvent != null)
					{
						cajaCerradaEvent(this, null);
					}
					EnviarEmailCierreCajaParcialCaja(monto);
				}
			}
			catch (ApplicationException ex)
			{
				// The invalid-amount case is found by comparing message text, so changing the
				// message thrown above changes how it is shown.
				if (ex.Message == "Monto no es válido")
				{
					Util.ShowWarning("Monto no válido", "El monto ingresado no es válido. Intente nuevamente");
				}
				else
				{
					Util.HandleException(ex);
				}
			}
			catch (Exception e)
			{
				Util.HandleException(e);
			}
		}

		private void EnviarEmailCierreCajaParcialCaja(decimal monto)
		{
			// Also needs the emailCierreCaja flag, which the full-closing mail does not check.
			if (ConfiguracionEmails == null || !ConfiguracionEmails.emailHabilitado || !ConfiguracionEmails.emailCierreCaja)
			{
				return;
			}
			try
			{
				StringBuilder stringBuilder = new StringBuilder();
				string sufijoSucursal = string.Empty;
				if (Sucursales.Habilitado)
				{
					sufijoSucursal = $" de {Sucursales.ObtenerSucursalActualNombre()}";
				}
				stringBuilder.AppendFormat("<p><h1><center>Retiro de dinero{0}</center></b><p>Usuario {1} ", sufijoSucursal, Global.Usuario.nombre);
				stringBuilder.AppendFormat("<p><h4>Monto: {0}</ br>", monto.ToString(BaseUtil.FormatoImporte));
				stringBuilder.Append("</ table></b>");
				EmailHelper.SendEmail(new Email
				{
					FriendlyFrom = Configuraciones.emailFriendlyFrom,
					AddressesTo = ConfiguracionEmails.emailCuentas,
					HtmlMessage = stringBuilder.ToString(),
					Subject = EmailHelper.Subject("Retiro de dinero" + sufijoSucursal)
				});
				File.WriteAllText(PathCarpetaHTML("Retiro de dinero" + sufijoSucursal), stringBuilder.ToString());
			}
			catch (Exception ex)
			{
				BaseUtil.LogException(ex);
			}
		}

		private void decimalMonto_LostFocus(object sender, RoutedEventArgs e)
		{
		}

		private void SeleccionTipoMovimiento(object sender, SelectionChangedEventArgs e)
		{
			// Ignores selections that are not list items, such as the moment the source is
			// cleared.
			if (!(cbTipoMovimiento.SelectedValue is ElleVex.Entities.ValueObjects.GenericItemVO))
			{
				return;
			}
			// Row 2 opens for the client-bound types and row 3 for the supplier-bound ones. The
			// multi-payment button shows only for the ingress types Cuenta Corriente and Anticipo
			// proveedor.
			if (rbMovimientoIngreso.IsChecked.Value)
			{
				if ((cbTipoMovimiento.SelectedValue as ElleVex.Entities.ValueObjects.GenericItemVO).Valor == "Cuenta Corriente")
				{
					MostrarBotonPagoMultiple(mostrar: true);
					ActualizarAltoRow2(36);
					ActualizarAltoRow3(0);
				}
				else if ((cbTipoMovimiento.SelectedValue as ElleVex.Entities.ValueObjects.GenericItemVO).Valor == "Anticipo proveedor")
				{
					MostrarBotonPagoMultiple(mostrar: true);
					ActualizarAltoRow3(36);
					ActualizarAltoRow2(0);
				}
				else
				{
					MostrarBotonPagoMultiple(mostrar: false);
					ActualizarAltoRow(36);
					ActualizarAltoRow2(0);
					ActualizarAltoRow3(0);
				}
				return;
			}
			if ((cbTipoMovimiento.SelectedValue as ElleVex.Entities.ValueObjects.GenericItemVO).Valor == "Pago proveedor")
			{
				ActualizarAltoRow3(36);
				ActualizarAltoRow2(0);
			}
			else if ((cbTipoMovimiento.SelectedValue as ElleVex.Entities.ValueObjects.GenericItemVO).Valor == "Anticipo de cliente")
			{
				ActualizarAltoRow2(36);
				ActualizarAltoRow3(0);
			}
			else
			{
				ActualizarAltoRow(36);
				ActualizarAltoRow3(0);
				ActualizarAltoRow2(0);
			}
			MostrarBotonPagoMultiple(mostrar: false);
		}

		/// <summary>
		/// Builds the placeholder, then two labels that depend on the direction, "Gasto en cuenta",
		/// then the accounts for that direction keyed by their Id. IngresarMovimiento relies on
		/// these exact labels and on the numeric account keys.
		/// </summary>
		private List<ElleVex.Entities.ValueObjects.GenericItemVO> ObtenerListaTipoMovimientoPara(bool esIngreso)
		{
			List<ElleVex.Entities.ValueObjects.GenericItemVO> lista = new List<ElleVex.Entities.ValueObjects.GenericItemVO>();
			lista.Add(new ElleVex.Entities.ValueObjects.GenericItemVO
			{
				Clave = "tx_select",
				Valor = "Seleccione tipo movimiento"
			});
			lista.Add(new ElleVex.Entities.ValueObjects.GenericItemVO
			{
				Clave = "tx_cla",
				Valor = esIngreso ? "Cuenta Corriente" : "Pago proveedor"
			});
			lista.Add(new ElleVex.Entities.ValueObjects.GenericItemVO
			{
				Clave = "tx_anticipo",
				Valor = esIngreso ? "Anticipo proveedor" : "Anticipo de cliente"
			});
			lista.Add(new ElleVex.Entities.ValueObjects.GenericItemVO
			{
				Clave = "tx_gastoencuenta",
				Valor = "Gasto en cuenta"
			});
			foreach (Cuenta item in orquestadorCuentas.ListarCuentasPorTipoCajaVendedor(esIngreso).Valores)
			{
				lista.Add(new ElleVex.Entities.ValueObjects.GenericItemVO
				{
					Clave = item.Id.ToString(),
					Valor = item.Descripcion
				});
			}
			return lista;
		}

		private void rbMovimientoIngreso_Click(object sender, RoutedEventArgs e)
		{
			// Switching direction collapses the client and supplier rows, rebuilds the list for
			// that direction and clears the other direction's name box.
			LimpiarElementosIngreso();
			cbTipoMovimiento.ItemsSource = null;
			cbTipoMovimiento.ItemsSource = ObtenerListaTipoMovimientoPara(esIngreso: true);
			cbTipoMovimiento.SelectedIndex = 0;
			txtNameProveedor.Clear();
			rbMovimientoIngreso.Focus();
		}

		private void rbMovimientoEgreso_Click(object sender, RoutedEventArgs e)
		{
			LimpiarElementosIngreso();
			cbTipoMovimiento.ItemsSource = null;
			cbTipoMovimiento.ItemsSource = ObtenerListaTipoMovimientoPara(esIngreso: false);
			cbTipoMovimiento.SelectedIndex = 0;
			txtRazonSocialCliente.Clear();
			rbMovimientoEgreso.Focus();
		}

		/// <summary>
		/// Returns a timestamped path in the C3CIERRECAJA folder under the program directory's
		/// parent, creating the folder if needed. A name looks like "ddMMyyyy_HHmmss - Retiro de
		/// dinero.htm". Two calls in the same second with the same name get the same path.
		/// </summary>
		private string PathCarpetaHTML(string nombreArchivo)
		{
			DirectoryInfo directoryInfo = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
			string carpeta = Path.Combine(directoryInfo.Parent.FullName, "C3CIERRECAJA");
			if (!Directory.Exists(carpeta))
			{
				Directory.CreateDirectory(carpeta);
			}
			return Path.Combine(carpeta, string.Format("{0} - {1}.htm", DateTime.Now.ToString("ddMMyyyy_HHmmss"), nombreArchivo));
		}

		/// <summary>
		/// When the selected row has an invoice, that invoice is annulled after a password check.
		/// With no invoice row selected, the till's last movement is undone whatever row is
		/// selected.
		/// </summary>
		private void btnAnularUltimoMovimiento_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Factura aFacturaEnAnulacion = null;
				OrquestadorFacturacion orquestadorFacturacion = new OrquestadorFacturacion();
				CajaVO cajaVO = apDataGrid1.SelectedItem as CajaVO;
				if (cajaVO != null && cajaVO.idFactura.HasValue && cajaVO.idFactura.Value > 0)
				{
					// The invoice is fetched before the confirmation prompt, so declining still
					// runs this lookup.
					aFacturaEnAnulacion = orquestadorFacturacion.ObtenerFacturaParaAnulacion(cajaVO.idFactura.Value);
				}
				if (!Util.ShowQuestion("Control Caja", "Esta seguro de querer deshacer el último movimiento registrado?", null))
				{
					return;
				}
				if (aFacturaEnAnulacion != null)
				{
					// Users whose main role id is 5 skip the prompt. Everyone else must give the
					// owner's password.
					if (Global.Usuario.RolPrincipal.id != 5)
					{
						PasswordWindow passwordWindow = new PasswordWindow("Anulación de facturas", "Ingrese contraseña de Administrador del Sistema");
						if (!passwordWindow.ShowDialog().Value || !OrquestadorUsuarios.VerificarPasswordDuenio(passwordWindow.GetInputField()))
						{
							Util.ShowWarning("Anulación de facturas", "La contraseña no es correcta. Imposible anular esta factura");
							return;
						}
					}
					string sufijoSucursal = string.Empty;
					if (Sucursales.Habilitado)
					{
						sufijoSucursal = $" de {Sucursales.ObtenerSucursalActualNombre()}";
					}
					orquestadorFacturacion.AnularFacturaManual(aFacturaEnAnulacion);
					string aHtmlDeMensaje = $"Se anuló la Factura 0001-{aFacturaEnAnulacion.numero} por un importe total de {aFacturaEnAnulacion.total.ToString(BaseUtil.FormatoImporte)} desde {Global.Usuario.nombre} por motivos de pago en efectivo";
					if (ConfiguracionEmails != null && ConfiguracionEmails.emailHabilitado)
					{
						EmailHelper.SendEmail(new Email
						{
							FriendlyFrom = Configuraciones.emailFriendlyFrom,
							AddressesTo = ConfiguracionEmails.emailCuentas,
							HtmlMessage = aHtmlDeMensaje,
							Subject = EmailHelper.Subject("Anular Factura por Pago en Efectivo" + sufijoSucursal)
						});
					}
					// The notice file is written whether or not mail is enabled.
					File.WriteAllText(PathCarpetaHTML("Anular Factura por Pago en Efectivo" + sufijoSucursal), aHtmlDeMensaje);
				}
				else if (!Util.EvaluarResultadoOperacionSinOk(orquestadorCaja.AnularUltimoMovimiento(), "Control Caja"))
				{
					return;
				}
				Util.ShowInfo("Control Caja", "El movimiento se anulo exitosamente");
				CargarListaMovimientos();
				InicializarComponentes();
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void SetFocus(object sender, RoutedEventArgs e)
		{
			try
			{
				// Focus errors are swallowed.
				cbTipoMovimiento.Focus();
			}
			catch
			{
			}
		}

		private void EnterEnCombo(object sender, KeyEventArgs e)
		{
			if (!Util.Enter(e))
			{
				return;
			}
			if (bloqueado)
			{
				cbTipoMovimiento.IsDropDownOpen = true;
				bloqueado = false;
				return;
			}
			// The item's label decides where focus goes: client box for client types, supplier box
			// for supplier types, the reason box otherwise.
			string tipoMovimiento = (cbTipoMovimiento.SelectedItem as ElleVex.Entities.ValueObjects.GenericItemVO).Valor;
			if (tipoMovimiento == "Cuenta Corriente" || tipoMovimiento == "Anticipo de cliente")
			{
				txtRazonSocialCliente.Focus();
			}
			else if (tipoMovimiento == "Pago proveedor" || tipoMovimiento == "Anticipo proveedor")
			{
				txtNameProveedor.Focus();
			}
			else
			{
				txtMonto.Focus();
			}
			bloqueado = true;
		}

		/// <summary>
		/// Enter moves on from the reason to the amount, and from the amount to the record button,
		/// completing the keyboard chain that starts at the radio buttons.
		/// </summary>
		private void EnterEnMontoIngreso(object sender, KeyEventArgs e)
		{
			if (Util.Enter(e))
			{
				UpdateLayout();
				decimalMonto.Focus();
			}
		}

		private void EnterEnMontoTextBox(object sender, KeyEventArgs e)
		{
			if (Util.Enter(e))
			{
				UpdateLayout();
				btnIngreso.Focus();
			}
		}

		private void VerDetalleFactura(object sender, RoutedEventArgs e)
		{
			try
			{
				// Rows without an invoice id have no detail to show.
				if (apDataGrid1.SelectedItem == null || !(apDataGrid1.SelectedItem as CajaVO).idFactura.HasValue)
				{
					return;
				}
				CajaVO cajaVO = apDataGrid1.SelectedItem as CajaVO;
				// The invoice is read from GlobalEntities.Modelo, and its details and discounts
				// are loaded before the popup shows them. Ingress rows are titled as a sale.
				Factura factura = GlobalEntities.Modelo.Factura.Where((Factura f) => f.id == cajaVO.idFactura).FirstOrDefault();
				factura.Detalles.Load();
				factura.Descuentos.Load();
				Util.CrearPopup(string.Format("Detalle de {0}", (cajaVO.IdTipoCaja == (int)TipoCajaEnum.Ingreso) ? "Venta" : "Factura"), 800.0, 350.0, new ControlDetalleFactura(factura)).ShowDialog();
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void rbMovimientoIngreso_KeyDown(object sender, KeyEventArgs e)
		{
			if (Util.Enter(e))
			{
				cbTipoMovimiento.Focus();
			}
		}

		private void rbMovimientoEgreso_KeyDown(object sender, KeyEventArgs e)
		{
			if (Util.Enter(e))
			{
				cbTipoMovimiento.Focus();
			}
		}

		private void ActualizarAltoRow(int height)
		{
			// Uses fixed row indexes, so gridTiposMovimiento needs at least five rows. ElementAt
			// throws otherwise.
			gridTiposMovimiento.RowDefinitions.ElementAt(4).Height = new GridLength(height);
		}

		private void ActualizarAltoRow2(int height)
		{
			gridTiposMovimiento.RowDefinitions.ElementAt(2).Height = new GridLength(height);
		}

		private void ActualizarAltoRow3(int height)
		{
			gridTiposMovimiento.RowDefinitions.ElementAt(3).Height = new GridLength(height);
		}

		private void LimpiarElementosIngreso()
		{
			ActualizarAltoRow2(0);
			ActualizarAltoRow3(0);
		}

		private void LimpiarControles()
		{
			// Resetting the index also resets the type choice. facturaEnCaja is dropped so a
			// multi-payment breakdown never carries over to the next movement.
			cbTipoMovimiento.SelectedIndex = 0;
			txtRazonSocialCliente.Clear();
			txtNameProveedor.Clear();
			txtMonto.Clear();
			decimalMonto.Clear();
			cbTipoMovimiento.Focus();
			facturaEnCaja = null;
		}

		private void Btn_ClienteBusqueda_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				BuscarCliente();
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void txtNombreCliente_KeyUp(object sender, KeyEventArgs e)
		{
			try
			{
				// Enter or F11 opens the search only while no client is held. With a client
				// already held, Enter moves on to the reason.
				if ((Util.Enter(e) || e.Key == Key.F11) && clienteSeleccionado == null)
				{
					BuscarCliente();
				}
				else if (clienteSeleccionado != null && Util.Enter(e))
				{
					txtMonto.Focus();
				}
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void BuscarCliente()
		{
			// The popup starts with the typed text, subscribes to the pick before it shows, and
			// runs a forced search so results are already listed when the modal opens.
			ControlBuscadorClientes aContent = new ControlBuscadorClientes(txtRazonSocialCliente.Text);
			Popup popup = Util.CrearPopup("Buscador de Clientes", 800.0, 450.0, aContent);
			aContent.clienteHallado += ControlClienteRapido_ClienteElegido;
			UpdateLayout();
			aContent.textoBuscar.Focus();
			aContent.Buscar(forzarCarga: true);
			popup.ShowDialog();
		}

		private void ControlClienteRapido_ClienteElegido(object sender, GenericEventArgs<Cliente> e)
		{
			SetearCliente(e.Valor);
		}

		/// <summary>
		/// Stores the pick and shows its razonSocial, which the client checks in IngresarMovimiento
		/// then see as filled.
		/// </summary>
		private void SetearCliente(Cliente c)
		{
			clienteSeleccionado = c;
			txtRazonSocialCliente.Text = c.razonSocial;
		}

		private void btn_VentaCtaCteaProveedor_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (clienteSeleccionado == null)
				{
					Util.ShowWarning("Seleccione un cliente", "Se requiere un cliente para poder realizar la venta");
					return;
				}
				// Opens the client's account window at 80% of the maximum popup size. The grid
				// reloads whenever that window raises LimpiarCampos.
				ControlIngresoPagoCtaCte content = new ControlIngresoPagoCtaCte(clienteSeleccionado);
				content.LimpiarCampos += (s, a) => CargarListaMovimientos();
				Util.CrearPopup("Cuentas Corrientes", Util.PopupMaxWidth * 0.8, Util.PopupMaxHeight * 0.8, content).ShowDialog();
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void btnBuscaProveedor_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				BuscarProveedor();
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void BuscarProveedor()
		{
			// Follows the same steps as the client search, for suppliers, keyed on the supplier
			// name box.
			ControlBuscadorProveedores aContent = new ControlBuscadorProveedores(txtNameProveedor.Text);
			Popup popup = Util.CrearPopup("Buscador de Proveedores", 800.0, 450.0, aContent);
			aContent.AgregarEventoProveedorSeleccionado(ControlProveedorRapido_ProveedorElegido);
			UpdateLayout();
			aContent.txtBusqueda.Focus();
			aContent.LimpiarYBuscar(cambiarFocoTxt: true);
			popup.ShowDialog();
		}

		private void ControlProveedorRapido_ProveedorElegido(object sender, GenericEventArgs<Proveedor> e)
		{
			SetearProveedor(e.Valor);
		}

		private void SetearProveedor(Proveedor c)
		{
			proveedorSeleccionado = c;
			txtNameProveedor.Text = c.nombre;
		}

		private void EnterProveedor(object sender, KeyEventArgs e)
		{
			try
			{
				// Enter or F11 opens the supplier search only while no supplier is held. With one
				// held, Enter moves on to the reason.
				if ((Util.Enter(e) || e.Key == Key.F11) && proveedorSeleccionado == null)
				{
					BuscarProveedor();
				}
				else if (proveedorSeleccionado != null && Util.Enter(e))
				{
					txtMonto.Focus();
				}
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void btn_VentaCtaCteProveedorAProveedor_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (proveedorSeleccionado == null)
				{
					Util.ShowWarning("Seleccione un proveedor", "Se requiere un Proveedor para poder realizar el pago");
					return;
				}
				// Opens the supplier's account window in payment mode and reloads the grid when it
				// raises LimpiarCampos.
				ControlIngresoPagoCtaCte content = new ControlIngresoPagoCtaCte(proveedorSeleccionado, esPago: true);
				content.LimpiarCampos += (s, a) => CargarListaMovimientos();
				Util.CrearPopup("Cuentas Corrientes", 900.0, 550.0, content).ShowDialog();
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void TeclaPresionadaMonto(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.F8)
			{
				UsarPagoMultiple();
			}
		}

		/// <summary>
		/// Needs an amount above zero. On first use it creates the invoice and sets its single line
		/// and totals to the amount. The amount box then takes the total back, so 500 becomes
		/// "500.00". Payment to a current account is allowed only when a client or supplier is
		/// selected, and only a client is attached to the invoice.
		/// </summary>
		private void UsarPagoMultiple()
		{
			decimal monto = Util.Parse(decimalMonto.Text);
			if (monto <= decimal.Zero)
			{
				Util.ShowWarning("Pago Múltiple - Atención", "Para usar pago multiple ingrese un monto mayor a 0");
				return;
			}
			if (facturaEnCaja == null)
			{
				CrearFacturaParaPagoMultiple();
			}
			// The price is set only while it is still 0. Typing 700 after a first use at 500 keeps
			// the line and totals at 500, while the payment window receives 700.
			if (facturaEnCaja.Detalles[0].precio == decimal.Zero)
			{
				facturaEnCaja.Detalles[0].SetPrecio(monto, 0m);
				facturaEnCaja.subtotal = monto;
				facturaEnCaja.total = monto;
			}
			facturaEnCaja.PuedePagarCuentaCorriente = false;
			if (clienteSeleccionado != null)
			{
				facturaEnCaja.Cliente = clienteSeleccionado;
				facturaEnCaja.PuedePagarCuentaCorriente = true;
			}
			else if (proveedorSeleccionado != null)
			{
				facturaEnCaja.PuedePagarCuentaCorriente = true;
			}
			ControlDetallesPago controlDetallesPago = new ControlDetallesPago(facturaEnCaja, monto);
			Util.CrearPopup("Cobros", 800.0, 640.0, controlDetallesPago).ShowDialog();
			decimalMonto.Text = facturaEnCaja.total.ToString("#0.00");
			UpdateLayout();
		}

		private void CrearFacturaParaPagoMultiple()
		{
			// One line with quantity 1 and price 0, which UsarPagoMultiple fills from the typed
			// amount.
			facturaEnCaja = new FacturaVO();
			facturaEnCaja.fecha = DateTime.Now;
			facturaEnCaja.Detalles = new List<FacturaDetalleVO>
			{
				new FacturaDetalleVO
				{
					cantidad = 1m,
					nombreProducto = "Pago único",
					descripcion = "Pago único"
				}
			};
		}

		private void btnPagoReciboA_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				UsarPagoMultiple();
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void MostrarBotonPagoMultiple(bool mostrar)
		{
			btnPagoReciboA.Visibility = (mostrar ? Visibility.Visible : Visibility.Collapsed);
		}

		private void txtRazonSocialCliente_KeyUp(object sender, KeyEventArgs e)
		{
			// Emptying the box drops the held client, so the next Enter or F11 opens a new search.
			if (string.IsNullOrEmpty(txtRazonSocialCliente.Text))
			{
				clienteSeleccionado = null;
			}
		}

		private void txtNameProveedor_KeyUp(object sender, KeyEventArgs e)
		{
			// Emptying the box drops the held supplier, so the next Enter or F11 opens a new
			// search.
			if (string.IsNullOrEmpty(txtNameProveedor.Text))
			{
				proveedorSeleccionado = null;
			}
		}
	}
}
