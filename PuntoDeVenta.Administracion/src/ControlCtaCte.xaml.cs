/*
 * Records and lists current-account movements for a customer or a supplier. The constructor
 * relabels the UI by account type, binds the root panel to the control and loads the last seven
 * days of movements. Adding an amount runs ActualizarMontos: it creates the account movement, may
 * add a cash-book movement, registers any payments and cheques held in FVo, calls SaveChanges, may
 * print a customer receipt, and then resets the form and FVo. AgregarMovimientoDetallado fills FVo
 * through a payment-detail popup before the amount is added. idCtaCte keeps the last saved
 * movement so the undo button can reverse it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Windows.Controls;
using BaseLibrary;
using ElleVex.Modelo;
using Wpf.Library;
using ElleVex.Entities;
using System.Data;
using ControlPopup = Wpf.Library.Popup;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlCtaCte.xaml
    /// </summary>
    public partial class ControlCtaCte : UserControl,IPopupChild
    {
        private OrquestadorCtaCte orq;
        /// <summary>
        /// The account owner. The code branches on whether it is a Cliente or a Proveedor, and any
        /// other type takes the supplier branches.
        /// </summary>
        private ICtaCte cliente;
        /// <summary>
        /// Id of the movement saved by the latest ActualizarMontos call in this control. It stays 0
        /// until one is saved.
        /// </summary>
        private int idCtaCte;
        /// <summary>
        /// Payment details gathered by AgregarMovimientoDetallado. It is null until that method or
        /// a completed ActualizarMontos creates it, and it is rebuilt without payments after each
        /// save so they are not registered again.
        /// </summary>
        private ElleVex.Entities.ValueObjects.FacturaVO FVo;
        private OrquestadorCheques orqCheques;
        /// <summary>
        /// Crea un nuevo ControlCtaCte ya inicializado
        /// </summary>
        /// <param name="cliente">Objeto Cliente</param>
        public ControlCtaCte(ICtaCte cliente)
        {
            this.InitializeComponent();
            try
            {
                this.cliente = cliente;
                // For suppliers both radio buttons are relabelled, but OptionOneRadio is still the
                // option that later selects cash income and received cheques.
                if (this.cliente is Proveedor)
                {
                    this.OptionOneRadio.Content = Trans.tDebito;
                    this.OptionTwoRadio.Content = Trans.tCredito;
                    this.TitleBlock.Text = Trans.tPagoProveedor_;
                }
                else
                {
                    this.TitleBlock.Text = Trans.GestionEmp_ + " " + Trans.Cliente;
                }
                // The panel's DataContext is this control, so bindings under it resolve against
                // its public members, such as EsDuenioOGerente.
                this.RootPanel.DataContext = this;
                this.orq = new OrquestadorCtaCte();
                this.orqCheques = new OrquestadorCheques();
                this.LoadMovements();
            }
            catch (Exception ex)
            {
                // Errors during setup or the first load are reported here instead of escaping the
                // constructor.
                Util.HandleException(ex);
            }
        }

        #region Funciones Auxiliares
        /// <summary>
        /// Actualiza los datos a mostrar en los controles
        /// </summary>
        public void LoadMovements()
        {
            // The first listing covers from seven days ago to now. buscar uses the date pickers
            // instead.
            DateTime fechaDesde = DateTime.Now.AddDays(-7);
            DateTime fechaHasta = DateTime.Now;
            // The grid is cleared first, so a failed read leaves it empty rather than showing
            // stale rows.
            this.MovementsGrid.ItemsSource = null;
            if (cliente is Cliente)
            {
                var restlt = orq.ListarMovimientos(fechaDesde, fechaHasta, cliente.id, true);
                if (!Util.EvaluarResultadoOperacionSinOk(restlt, Trans.LeerCuentaCorriente))
                    return;

                this.MovementsGrid.ItemsSource = restlt.Valores;
            }
            else
            {
                var restlt = orq.ListarMovimientosProveedor(fechaDesde, fechaHasta, cliente.id);
                if (!Util.EvaluarResultadoOperacionSinOk(restlt, Trans.LeerCuentaCorriente))
                    return;

                this.MovementsGrid.ItemsSource = restlt.Valores;
            }
        }

        /// <summary>
        /// Records one movement of monto, in this order: validate, create and add the account
        /// movement, optionally add a cash-book movement, register payments and cheques, save,
        /// print a receipt, and reset. Failures are thrown and reported by btn_AgregarMov_Click's
        /// handler.
        /// </summary>
        private void ActualizarMontos(decimal monto)
        {
            // The amount text is checked again even though the caller parsed it. For example,
            // "0.00" parses but throws here.
            if (this.AmountBox.Text.Length == 0 || Util.Parse(AmountBox.Text)==0)
            {
                throw new ApplicationException(Trans.IngreseImporte);
            }
            IMovimientoCtaCte movCtaCte;
            if (cliente is Cliente)
            {
                // Customers pass OptionOneRadio's state and suppliers pass OptionTwoRadio's,
                // matching the relabelled options. The customer entity is then attached to the new
                // movement.
                movCtaCte = orq.CrearMovimiento(OptionOneRadio.IsChecked.Value,monto, DescriptionBox.Text, cliente.id, null);

                ((CtaCte)movCtaCte).Cliente = (Cliente)cliente;
            }
            else
            {
                movCtaCte = orq.CrearMovimientoProveedor(OptionTwoRadio.IsChecked.Value, monto,
                    DescriptionBox.Text, cliente.id, null,(Proveedor)cliente);
            }
            ResultadoOperacion result = null;

            // A failed result rethrows its own exception, so nothing after this point runs.
            result = orq.IngresarMovimiento(movCtaCte, false);

            if (!Util.EvaluarResultadoOperacionSinOk(result, Trans.IngresarCtaCte))
                throw result.Excepcion;

            //Ingreso Caja Grande
            if (OptionOneRadio.IsChecked.Value
                || ((cliente is Proveedor)
                    && Util.ShowQuestion(Trans.PagoProveedor, string.Format (Trans.PagoProveedorPregunta, OptionOneRadio.IsChecked.Value?Trans.Efectivo:Trans.Deposito))))
            {
                // This point is reached for every OptionOneRadio movement. For a supplier's other
                // option it is reached only if the user agrees to record it in the cash book. A
                // customer's other option skips the cash book entirely.
                string comentario = string.Empty;
                if (cliente is Cliente)
                    comentario = string.Format(Trans.IngresoDesde, OptionOneRadio.IsChecked.Value ? Trans.Debe_ : Trans.Haber_, this.cliente.razonSocial);
                else
                    comentario = string.Format(Trans.IngresoDesde, OptionOneRadio.IsChecked.Value ? Trans.Pago : Trans.NotaCredito_, this.cliente.nombre);
                
                OrquestadorCaja o = new OrquestadorCaja();
                // If the cash book is closed and the user declines to open it, the pending movement
                // and its owner's new balance are undone, and this returns before payments,
                // cheques, SaveChanges and clearing the form.
                if (!o.EstaCajaGrandeAbierta())
                {
                    if (Util.ShowQuestion(Trans.CajaCerrada, Trans.DeseaAbrir))
                        new ControlCajaGrande().RegisterOpeningCash();
                    else
                    {
                        GlobalEntities.DeshacerCambios(movCtaCte);
                        GlobalEntities.DeshacerCambios(cliente);
                        return;
                    }
                }


                Caja cajaGrande = null;
                // When FVo holds detailed payments, the cash movement is built from them;
                // otherwise it is built from monto alone. OptionOneRadio makes it income, and the
                // other option makes it an expense.
                if (this.FVo != null && this.FVo.Pagos != null && this.FVo.Pagos.Count > 0)
                {
                    cajaGrande = o.CrearMovimientoCajaGrandeDesdeCtaCteConsiderandoPagos(
                    this.FVo.Pagos, comentario,
                                OptionOneRadio.IsChecked.Value ? TipoCajaEnum.Ingreso : TipoCajaEnum.Egreso);
                }
                else
                {
                    cajaGrande = o.CrearMovimientoCajaGrande(monto, comentario,
                            OptionOneRadio.IsChecked.Value ? TipoCajaEnum.Ingreso : TipoCajaEnum.Egreso, null);
                }

                result = o.IngresarMovimientoCajaGrande(cajaGrande, false);

                if (!Util.EvaluarResultadoOperacionSinOk(result, Trans.IngresarCajaGrande))
                    throw result.Excepcion;
            }

            //------Agrego los pagos del recaudo-------//
            if (this.FVo != null && this.FVo.Pagos != null && this.FVo.Pagos.Count > 0)
            {
                // Payments are registered whenever FVo holds any, whether or not the cash book was
                // used. Cheque payments among them are then recorded as received for
                // OptionOneRadio and as issued otherwise.
                new OrquestadorPagos().RegistrarPagosDesdeFactura(FVo, 0, null, false);

                if (orqCheques.TieneUnPagoConCheque(FVo.Pagos))
                {
                    if (OptionOneRadio.IsChecked == true)
                    {
                        if (this.cliente is Cliente)
                        {
                            // FVo.Cliente was set by AgregarMovimientoDetallado for customers, and
                            // its id is copied to idCliente before the received cheque is
                            // registered.
                            FVo.idCliente = FVo.Cliente.id;
                            orqCheques.RegistrarChequeRecibido(FVo, null);
                        }
                        else
                        {
                            orqCheques.RegistrarChequeRecibido(FVo, (Proveedor)(cliente));
                        }
                    }
                    else
                    {
                        var returned = orqCheques.RegistrarChequeHaciaProveedor(FVo, this.cliente as Proveedor);
                        // The value returned by RegistrarChequeHaciaProveedor is inserted into the
                        // message that asks the user to change the cheque's state.
                        Util.ShowInfo(Trans.ChequeEmitido, string.Format(Trans.CambieEstadoCheque, returned));
                    }
                }
            }

            // The save comes after every registration step, so the new movement's id can be read
            // next.
            GlobalEntities.SaveChanges();
            // The account movement's id, known after the save, is what btn_Rev_UltimoMov_Click
            // passes to AnularUltimoMovimiento.
            idCtaCte = movCtaCte.id;
            #region Comprobante
            
            // A receipt is offered only for customers using OptionOneRadio, and only if the user
            // confirms.
            if (this.cliente is Cliente)
            {
                if (this.OptionOneRadio.IsChecked == true)
                {
                    if (Util.ShowQuestion(Trans.Factura, Trans.ImprimirRecibo))
                    {
                        try
                        {
                            // The receipt has no detail lines, a newly obtained receipt number,
                            // type code "X", and subtotal and total both equal to monto. FVo's
                            // payments are attached when FVo exists.
                            var fevo = new ElleVex.Entities.ValueObjects.FacturaVO()
                            {
                                Cliente = (Cliente)cliente,
                                fecha = DateTime.Now,
                                numero = new OrquestadorRecibos().ObtenerNroRecibo(string.Empty),
                                Detalles = new List<ElleVex.Entities.ValueObjects.FacturaDetalleVO>(),
                                DescripcionTipoComprobante = Trans.Recibo,
                                TipoFactura = new TipoFactura() { codigo = "X" },
                                subtotal = monto,
                                total = monto,
                                TextoAdicional = this.DescriptionBox.Text,
                            };
                            if (this.FVo != null)
                            {
                                fevo.Pagos = FVo.Pagos;
                            }
                            new OrquestadorRecibos().GenerarReciboDesdeFactura(fevo, null);
                            ImpresionHelper.ImprimirReciboPagoTelerik(fevo);
                        }

                        catch(Exception ex)
                        {
                            // A receipt failure is logged and shown as a warning. The movement
                            // saved above stays saved.
                            BaseUtil.LogException(ex);
                            Util.ShowWarning(Trans.Factura, Trans.ErrorSoloRecibo);

                        }
                    }
                }
            }

            //Fin de recibo
            #endregion

            this.DescriptionBox.Clear();
            this.AmountBox.Clear();

            if (this.cliente is Proveedor)
            {
                Cache.RefrescarCacheProveedores(false);
            }

            // The list is reloaded for the last seven days, and FVo is reset so the next movement
            // starts with no payments.
            this.LoadMovements();
            this.InicializarFVO();

            this.UpdateLayout();
            this.DescriptionBox.Focus();
        }

        /// <summary>
        /// Creates a new FVo dated now, with current-account payment allowed and one detail line of
        /// quantity 1 named Importe. No price is set here; AgregarMovimientoDetallado sets it.
        /// </summary>
        private void InicializarFVO()
        {
            this.FVo = new ElleVex.Entities.ValueObjects.FacturaVO();
            this.FVo.fecha = DateTime.Now;
            this.FVo.PuedePagarCuentaCorriente = true;
            this.FVo.Detalles = new List<ElleVex.Entities.ValueObjects.FacturaDetalleVO>()
            {
                new ElleVex.Entities.ValueObjects.FacturaDetalleVO()
                {
                    cantidad =1, nombreProducto=Trans.Importe, descripcion=Trans.Importe
                }
            };
        }

        #endregion


        /// <summary>
        /// Reverses the movement in idCtaCte using the supplier or customer variant. If nothing was
        /// saved in this control, the id passed is 0.
        /// </summary>
        private void btn_Rev_UltimoMov_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Wpf.Library.Util.ShowQuestion(Trans.DeshacerUltimoMovimiento, Trans.PreguntaContinuar))
                {
                    if (!Util.EvaluarResultadoOperacionSinOk((cliente is Proveedor ? this.orq.AnularUltimoMovimientoProveedor(idCtaCte) : this.orq.AnularUltimoMovimiento(idCtaCte)), Trans.Eliminar))
                        return;

                    Util.ShowInfo(Trans.Eliminado, Trans.InfoMovimientoEliminado);
                    this.LoadMovements();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Only text that decimal.TryParse accepts reaches ActualizarMontos. Any exception it
        /// throws, including the empty-amount check and failed results, is reported by
        /// HandleException.
        /// </summary>
        private void btn_AgregarMov_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                decimal monto;
                if ( decimal.TryParse(this.AmountBox.Text, out monto))
                    ActualizarMontos(monto);
                else
                {
                    Util.ShowWarning(Trans.CuentaCorriente, Trans.ErrorFormatoImporteCtaCte);
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Lists movements between the two date pickers. An empty or unparsable picker passes null
        /// for that bound. Unlike LoadMovements, the grid is not cleared first, so a failed read
        /// leaves the previous rows.
        /// </summary>
        private void buscar()
        {
            try
            {
                DateTime? desde = null, hasta = null;
                DateTime cast;
                if (DateTime.TryParse(StartDatePicker.Text, out cast))
                {
                    desde = cast;
                }

                if (DateTime.TryParse(EndDatePicker.Text, out cast))
                {
                    hasta = cast;
                }

                if (cliente is Cliente)
                {
                    var restlt = orq.ListarMovimientos(desde, hasta, cliente.id, true);
                    if (!Util.EvaluarResultadoOperacionSinOk(restlt, Trans.IngresarCajaGrande))
                        return;

                    this.MovementsGrid.ItemsSource = restlt.Valores;
                }
                else
                {
                    var restlt = orq.ListarMovimientosProveedor(desde, hasta, cliente.id);
                    if (!Util.EvaluarResultadoOperacionSinOk(restlt, Trans.IngresarCajaGrande))
                        return;

                    this.MovementsGrid.ItemsSource = restlt.Valores;
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void hL_VerFactura_MouseDown(object sender, RoutedEventArgs e)
        {
            try
            {

                // The hyperlink's CommandParameter must be the invoice id as a boxed int. The
                // invoice is loaded with Detalles and Pago and shown in a modal popup.
                int idFactura = (int)((Hyperlink)sender).CommandParameter;
                var query = ElleVex.Entities.GlobalEntities.Modelo.Factura
                        .Include("Detalles").Include("Pago");
                var factura =
                    query.Where(c => c.id == idFactura).FirstOrDefault();

                ControlPopup fp =
                    Util.CrearPopup(Trans.Comprobante, 800, 350, new ControlDetalleFactura(factura), false, false);

                fp.ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void hL_EditarFactura_MouseDown(object sender, RoutedEventArgs e)
        {
            try
            {
                int idFactura = (int)((Hyperlink)sender).CommandParameter;
                var query = ElleVex.Entities.GlobalEntities.Modelo.FacturaCompra
                        .Include("Compra");
                var factura =
                    query.Where(c => c.id == idFactura).FirstOrDefault();
                // Purchase invoices whose number contains the receipt text are not opened in the
                // editor.
                if (factura.numeroFactura.Contains(Trans.Recibo))
                {
                    Wpf.Library.Util.ShowWarning(Trans.ModificarFactura, Trans.ModificacionReciboNoDisponibleInfo);
                    return;
                }

                ControlPopup fp =
                    Util.CrearPopup(Trans.Comprobante, 700, Util.PopupMaxHeight, new EditorFacturaCompra(factura), false, false);

                fp.ShowDialog();
                // After the editor closes, the list is queried again with the current picker
                // dates.
                this.buscar();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// True when the current user's role is GerenteSucursal or higher. Any error is reported
        /// and yields false.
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

        private void btn_Buscar_Click(object sender, RoutedEventArgs e)
        {
            this.buscar();
        }

        private void txtImporte_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter in the amount box moves focus to FilterButton.
            if (Util.Enter(e, AmountBox))
            {
                UpdateLayout();
                FilterButton.Focus();
            }
                
        }

        private void btn_MovimientoDetallado_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AgregarMovimientoDetallado();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void txtComentario_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Enter in the description box moves focus to the amount box.
            if (Util.Enter(e))
            {
                UpdateLayout();
                AmountBox.Focus();
            }
        }

        /// <summary>
        /// Opens the payment-detail popup for the amount typed in. A value from Util.Parse that is
        /// zero or negative is refused with a warning.
        /// </summary>
        private void AgregarMovimientoDetallado()
        {
            decimal monto = Util.Parse(this.AmountBox.Text);
            if(monto <= 0)
            {
                Util.ShowWarning(Trans.MontoPagar, Trans.InfoMontoPagar);
                return;

            }

            if (this.FVo == null)
                this.InicializarFVO();

            // Only an unpriced line is priced, so the first call sets the line, subtotal and total
            // to monto. Later calls on the same FVo keep that first price even if the amount
            // changed.
            if(this.FVo.Detalles[0].precio == 0)
            {
                this.FVo.Detalles[0].SetPrecio(monto, 0);
                this.FVo.subtotal = monto;
                this.FVo.total = monto;
            }
            if (this.cliente is Cliente)
            {
                this.FVo.Cliente = (Cliente)cliente;
            }

            // The popup works on FVo directly, so payments entered there remain in FVo for
            // ActualizarMontos.
            ControlDetallesPago cdp = new ControlDetallesPago(FVo, monto, this.OptionOneRadio.IsChecked.Value);

            ControlPopup fp =
   Util.CrearPopup(Trans.MovimientoDetallado, 600, Util.PopupMaxHeight, cdp, false, false);

            fp.ShowDialog();

            // The amount box is overwritten with FVo.total in n2 format, so 1500 shows with two
            // decimals and the culture's group separator.
            this.AmountBox.Text = FVo.total.ToString("n2");
            this.UpdateLayout();
        }

        private void rBtnCredito_Click(object sender, RoutedEventArgs e)
        {

        }

        private void rBtnDebito_Click(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// F8 in the amount box opens the detailed-payment popup.
        /// </summary>
        private void txtImporte_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F8)
            {
                this.AgregarMovimientoDetallado();
            }
        }


        private void txtImporte_LostFocus(object sender, RoutedEventArgs e)
        {
            // Non-empty text that is not a positive decimal, or that parses to zero, is cleared
            // with a warning. Empty text is left alone.
            if (!string.IsNullOrEmpty(AmountBox.Text))
                if (!Util.EsDecimalPositivo(AmountBox.Text) || Util.Parse(AmountBox.Text) == 0)
                {
                    AmountBox.Text = string.Empty;
                    Util.ShowWarning(Trans.MontoPagar, Trans.InfoMontoPagar);
                    return;
                }
        }

    }
}
