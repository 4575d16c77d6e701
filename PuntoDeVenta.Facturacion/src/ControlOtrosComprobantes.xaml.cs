/*
 * A WPF panel of buttons for less common receipts and fiscal-printer tasks: credit notes, budgets,
 * delivery notes, receipts, deposits, orders, X and Z closings, date-range audits, earlier
 * invoices, transfers in transit and a lookup of an electronic voucher. InicializarVariables shows
 * or hides buttons from Configuraciones once, at construction. Most click handlers build a new
 * child control and show it in a modal popup, so no state carries over between openings. Three
 * private delegate fields let a parent subscribe through the Subir/Bajar methods, and private
 * relay methods forward child-control events to those subscribers. Every handler routes exceptions
 * to Wpf.Library.Util.HandleException.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using BaseLibrary;
using ElleVex;
using ElleVex.Entities;
using ElleVex.Modelo;
using static ElleVex.Modelo.Cache;
using ElleVex.ImpresoraFiscal;
using ElleVex.Facturacion;
using System.Text.RegularExpressions;
using Wpf.Library;

namespace PuntoDeVenta
{
    public partial class ControlOtrosComprobantes : UserControl
    {
        /// <summary>
        /// Subscribers added by the parent through SubirTipoComprobanteElegidoEvento; raised only
        /// by the relay TipoComprobanteElegidoEvento, which is handed to the credit-note popup.
        /// </summary>
        private EventHandler tipoComprobanteElegido;

        /// <summary>
        /// Subscribers for a created invoice, whose GenericEventArgs carries an Int32; the relay
        /// FacturaCreada forwards the child's sender and payload unchanged.
        /// </summary>
        private EventHandler<GenericEventArgs<Int32>> facturaCreada;

        /// <summary>
        /// Subscribers for a created receipt; raised from ControlIngresarSeniaChangedHandler with
        /// this control as sender.
        /// </summary>
        private EventHandler reciboCreado;

        /// <summary>
        /// Replaced with a new window on every audit click; it is only read within that click.
        /// </summary>
        DatesWindow ventanaFechasDesdeA;

        #region CodigoGeneradoPorConstructorWPF

        /// <summary>
        /// InitializeComponent must run first because InicializarVariables reads the named buttons
        /// it creates. An exception from either call is shown through HandleException instead of
        /// leaving the constructor, but any visibility steps after the failing one are not applied.
        /// </summary>
        public ControlOtrosComprobantes()
        {
            try
            {
                this.InitializeComponent();
                this.InicializarVariables();
            }
            catch (Exception ex)
            {
                Wpf.Library.Util.HandleException(ex);
            }
        }

        #endregion

        #region Funcion para que quien me contenga suba mi evento

        /// <summary>
        /// Adds a handler without a lock. It reads the current list, builds a combined list, and
        /// CompareExchange stores it only if the field still holds the list just read. If another
        /// thread changed the field in between, the returned value differs and the loop retries
        /// with the fresh list. Adding the same handler twice makes it run twice.
        /// </summary>
        public void SubirTipoComprobanteElegidoEvento(EventHandler elEvento)
        {
            EventHandler comprobanteElegidoInterno;
            EventHandler comprobanteElegidoPrevio;

            do
            {
                comprobanteElegidoPrevio = this.tipoComprobanteElegido;

                var comprobanteElegidoInternoNuevaInstancia = (EventHandler)Delegate.Combine(
                  comprobanteElegidoPrevio, elEvento);

                comprobanteElegidoInterno =
                  System.Threading.Interlocked.CompareExchange<EventHandler>(
                  ref this.tipoComprobanteElegido, comprobanteElegidoInternoNuevaInstancia, comprobanteElegidoPrevio);
            }
            while (comprobanteElegidoInterno != comprobanteElegidoPrevio);

        }

        /// <summary>
        /// Mirror of the add loop using Delegate.Remove. Removing a handler that is not subscribed
        /// leaves the list unchanged. Removing the last one stores null, which the relay checks
        /// before invoking.
        /// </summary>
        public void BajarTipoComprobanteElegidoEvento(EventHandler elEvento)
        {
            EventHandler comprobanteElegidoInterno;
            EventHandler comprobanteElegidoPrevio;

            do
            {
                comprobanteElegidoPrevio = this.tipoComprobanteElegido;

                var comprobanteElegidoInternoNuevaInstancia = (EventHandler)Delegate.Remove(
                  comprobanteElegidoPrevio, elEvento);

                comprobanteElegidoInterno =
                  System.Threading.Interlocked.CompareExchange<EventHandler>(
                  ref this.tipoComprobanteElegido, comprobanteElegidoInternoNuevaInstancia, comprobanteElegidoPrevio);
            }
            while (comprobanteElegidoInterno != comprobanteElegidoPrevio);
        }

        /// <summary>
        /// Same compare-and-retry add as above, applied to facturaCreada.
        /// </summary>
        public void SubirFacturaCreadaEvento(EventHandler<GenericEventArgs<Int32>> elEvento)
        {
            EventHandler<GenericEventArgs<Int32>> facturaCreadaInterno;
            EventHandler<GenericEventArgs<Int32>> facturaCreadaPrevio;

            do
            {
                facturaCreadaPrevio = this.facturaCreada;

                var facturaCreadaInternoNuevaInstancia = (EventHandler<GenericEventArgs<Int32>>)Delegate.Combine(
                  facturaCreadaPrevio, elEvento);

                facturaCreadaInterno =
                  System.Threading.Interlocked.CompareExchange<EventHandler<GenericEventArgs<Int32>>>(
                  ref this.facturaCreada, facturaCreadaInternoNuevaInstancia, facturaCreadaPrevio);
            }
            while (facturaCreadaInterno != facturaCreadaPrevio);

        }

        /// <summary>
        /// Same compare-and-retry removal, applied to facturaCreada.
        /// </summary>
        public void BajarFacturaCreadaEvento(EventHandler<GenericEventArgs<Int32>> elEvento)
        {
            EventHandler<GenericEventArgs<Int32>> facturaCreadaInterno;
            EventHandler<GenericEventArgs<Int32>> facturaCreadaPrevio;

            do
            {
                facturaCreadaPrevio = this.facturaCreada;

                var facturaCreadaInternoNuevaInstancia = (EventHandler<GenericEventArgs<Int32>>)Delegate.Remove(
                  facturaCreadaPrevio, elEvento);

                facturaCreadaInterno =
                  System.Threading.Interlocked.CompareExchange<EventHandler<GenericEventArgs<Int32>>>(
                  ref this.facturaCreada, facturaCreadaInternoNuevaInstancia, facturaCreadaPrevio);
            }
            while (facturaCreadaInterno != facturaCreadaPrevio);
        }

        /// <summary>
        /// Same compare-and-retry add, applied to reciboCreado.
        /// </summary>
        public void SubirReciboCreadoEvento(EventHandler elEvento)
        {
            EventHandler reciboCreadoInterno;
            EventHandler reciboCreadoPrevio;

            do
            {
                reciboCreadoPrevio = this.reciboCreado;

                var reciboCreadoInternoNuevaInstancia = (EventHandler)Delegate.Combine(
                  reciboCreadoPrevio, elEvento);

                reciboCreadoInterno =
                  System.Threading.Interlocked.CompareExchange<EventHandler>(
                  ref this.reciboCreado, reciboCreadoInternoNuevaInstancia, reciboCreadoPrevio);
            }
            while (reciboCreadoInterno != reciboCreadoPrevio);

        }

        /// <summary>
        /// Same compare-and-retry removal, applied to reciboCreado.
        /// </summary>
        public void BajarReciboCreadoEvento(EventHandler elEvento)
        {
            EventHandler reciboCreadoInterno;
            EventHandler reciboCreadoPrevio;

            do
            {
                reciboCreadoPrevio = this.reciboCreado;

                var reciboCreadoInternoNuevaInstancia = (EventHandler)Delegate.Remove(
                  reciboCreadoPrevio, elEvento);

                reciboCreadoInterno =
                  System.Threading.Interlocked.CompareExchange<EventHandler>(
                  ref this.reciboCreado, reciboCreadoInternoNuevaInstancia, reciboCreadoPrevio);
            }
            while (reciboCreadoInterno != reciboCreadoPrevio);
        }

        #endregion

        /// <summary>
        /// Reads Configuraciones and sets button visibility once; later changes to the
        /// configuration are not reflected until a new control is built.
        /// </summary>
        private void InicializarVariables()
        {
            // An empty or null setting hides the button. Boolean.Parse accepts only "true" or
            // "false" in any case; any other text throws, and the constructor's catch then skips
            // the remaining steps.
            this.ibRemitos.Visibility = !String.IsNullOrEmpty(Configuraciones.verRemito) && Boolean.Parse(Configuraciones.verRemito)
              ? Visibility.Visible : Visibility.Collapsed;

            // This has to follow the line above because it can only hide the delivery-note button.
            // Users below the owner role lose it even when verRemito is "true".
            if (Configuraciones.RemitoSoloDuenio && !Global.EsUsuarioRolOMayor(RolesEnum.Duenio))
            {
                this.ibRemitos.Visibility = Visibility.Collapsed;
            }

            this.ibPresupuestos.Visibility = !String.IsNullOrEmpty(Configuraciones.verPresupuesto) && Boolean.Parse(Configuraciones.verPresupuesto)
              ? Visibility.Visible : Visibility.Collapsed;

            this.ibRecibos.Visibility = !String.IsNullOrEmpty(Configuraciones.verRecibo) && Boolean.Parse(Configuraciones.verRecibo)
              ? Visibility.Visible : Visibility.Collapsed;

            // This only collapses; when BloqueoNC is false the button keeps its current
            // visibility.
            if (Configuraciones.BloqueoNC)
            {
                this.ibNotasCredito.Visibility = Visibility.Collapsed;
            }

            // The null check comes first because ToLower on null would throw. After lowercasing,
            // "True" and "TRUE" both enable the search button.
            if (Configuraciones.FacturaElectronica != null && Configuraciones.FacturaElectronica.ToLower() == "true")
            {
                this.ibBuscarFactura.Visibility = Visibility.Visible;
            }

            if (Configuraciones.TransferenciasEnTransito)
            {
                this.ibTransferenciasEnTransito.Visibility = Visibility.Visible;
            }
        }

        #region Events Handler

        /// <summary>
        /// Opens the voucher-creation control in NCC mode and hands it this control's two relays,
        /// so its events reach the parent's subscribers.
        /// </summary>
        private void ibFacturacion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var facturacion = new ControlFacturacion(TipoFacturaEnum.NCC);
                facturacion.Desde(this.FacturaCreada);
                facturacion.ContarFacturas(this.TipoComprobanteElegidoEvento);
                var popUp = Wpf.Library.Util.CrearPopup("Notas de crédito", Wpf.Library.Util.PopupMaxWidth, Wpf.Library.Util.PopupMaxHeight, facturacion, false, false);
                // ShowDialog blocks until the popup closes; any events it raises fire while it is
                // still open.
                popUp.ShowDialog();
            }
            catch (Exception ex)
            {
                Wpf.Library.Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Forwards the child's sender and arguments unchanged; does nothing if no parent has
        /// subscribed.
        /// </summary>
        private void TipoComprobanteElegidoEvento(Object sender, EventArgs e)
        {
            if (this.tipoComprobanteElegido != null)
            {
                this.tipoComprobanteElegido(sender, e);
            }
        }

        /// <summary>
        /// Forwards the child's sender and Int32 payload unchanged to facturaCreada subscribers, if
        /// any.
        /// </summary>
        private void FacturaCreada(Object sender, GenericEventArgs<Int32> e)
        {
            if (this.facturaCreada != null)
            {
                this.facturaCreada(sender, e);
            }
        }

        /// <summary>
        /// Like the other popup handlers, it builds a new control on each click, so nothing entered
        /// earlier is kept.
        /// </summary>
        private void ControlPresupuestos_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var popUp = Wpf.Library.Util.CrearPopup("Presupuestos", Wpf.Library.Util.PopupMaxWidth, Wpf.Library.Util.PopupMaxHeight, new ControlPresupuestos(), false, false);
                popUp.ShowDialog();
            }
            catch (Exception ex)
            {
                Wpf.Library.Util.HandleException(ex);
            }
        }

        private void ControlRemitos_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var popUp = Wpf.Library.Util.CrearPopup("Remitos", Wpf.Library.Util.PopupMaxWidth, Wpf.Library.Util.PopupMaxHeight, new ControlRemitos(), false, false);
                popUp.ShowDialog();
            }
            catch (Exception ex)
            {
                Wpf.Library.Util.HandleException(ex);
            }
        }

        private void ControlRecibos_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var popUp = Wpf.Library.Util.CrearPopup("Recibos", Wpf.Library.Util.PopupMaxWidth, Wpf.Library.Util.PopupMaxHeight, new ControlRecibos(), false, false);
                popUp.ShowDialog();
            }
            catch (Exception ex)
            {
                Wpf.Library.Util.HandleException(ex);
            }
        }

        /// <summary>
        /// The deposit list reports tab-focus changes through AgregarFocusPestania; these are
        /// surfaced to the parent as reciboCreado.
        /// </summary>
        private void ControlIngresarSenia_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var control = new ControlListaSenia();
                control.AgregarFocusPestania(this.ControlIngresarSeniaChangedHandler);
                var popUp = Wpf.Library.Util.CrearPopup("Señas", Wpf.Library.Util.PopupMaxWidth, Wpf.Library.Util.PopupMaxHeight, control, false, false);
                popUp.ShowDialog();
            }
            catch (Exception ex)
            {
                Wpf.Library.Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Discards the original sender and arguments: subscribers receive this control and a new,
        /// empty EventArgs.
        /// </summary>
        private void ControlIngresarSeniaChangedHandler(Object sender, EventArgs e)
        {
            if (this.reciboCreado != null)
            {
                this.reciboCreado(this, new EventArgs());
            }
        }

        private void ControlPedidos_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var popUp = Wpf.Library.Util.CrearPopup("Pedidos", Wpf.Library.Util.PopupMaxWidth, Wpf.Library.Util.PopupMaxHeight, new ControlPedidos(), false, false);
                popUp.ShowDialog();
            }
            catch (Exception ex)
            {
                Wpf.Library.Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Asks for confirmation first; if the user declines, it returns before a printer
        /// connection is built.
        /// </summary>
        private void ibCierreX_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!Wpf.Library.Util.ShowQuestion("Cierre X",
                  "¿Desea imprimir el Cierre X de la impresora fiscal? Recuerde que esta operación es irreversible y quedará todo reflejado en la memoria de la impresora fiscal.", null))
                {
                    return;
                }

                // Builds the connection from the fiscal-printer settings. If the speed setting
                // does not convert to an Int32, the conversion throws and the handler shows the
                // error without printing.
                Impresora.CierreX(new ConexionImpresora()
                {
                    Marca = Configuraciones.ImpresoraFiscalMarca,
                    Modelo = Configuraciones.ImpresoraFiscalModelo,
                    Puerto = Configuraciones.ImpresoraFiscalPuerto,
                    Velocidad = Convert.ToInt32(Configuraciones.ImpresoraFiscalVelocidad)
                });

                Wpf.Library.Util.ShowInfo("Cierre X", "El cierre X se ha impreso correctamente en la impresora fiscal " + Configuraciones.ImpresoraFiscalMarca + ".");
            }
            catch (Exception ex)
            {
                Wpf.Library.Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Same confirmation and connection steps as the X closing, followed by an optional e-mail
        /// step.
        /// </summary>
        private void ibCierreZ_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!Wpf.Library.Util.ShowQuestion("Cierre Z", "¿Desea imprimir el Cierre Z de la impresora fiscal? Recuerde que esta operación es irreversible y quedará todo reflejado en la memoria de la impresora fiscal.", null))
                {
                    return;
                }

                Impresora.CierreZ(new ConexionImpresora()
                {
                    Marca = Configuraciones.ImpresoraFiscalMarca,
                    Modelo = Configuraciones.ImpresoraFiscalModelo,
                    Puerto = Configuraciones.ImpresoraFiscalPuerto,
                    Velocidad = Convert.ToInt32(Configuraciones.ImpresoraFiscalVelocidad)
                });

                // Because of the && order, the user is only asked when an address is configured.
                // Declining skips the e-mail but still shows the success message.
                if (!String.IsNullOrEmpty(Configuraciones.emailCierreIRSA) && Wpf.Library.Util.ShowQuestion(@"Registro Informativo", "¿Desea enviar el Registro Informativo a la AFIP?", null))
                {
                    // The HTML body opens with today's date formatted dd/MM/yyyy, for example
                    // "05/03/2024", followed by two bold lines with fixed values.
                    var msg = new StringBuilder(@"<table style=""font-family: arial; font-size: 12px; padding: 10px"" cellspacing=""0"" width=""100%""><tr><td><h2>" + DateTime.Today.ToString("dd/MM/yyyy") + @"</h2></td></tr><tr><td>");
                    msg.AppendLine(String.Format("<strong>Punto de Venta: {0}</strong>", 10));
                    msg.AppendLine(String.Format(@"<strong>Sistema de registro: {0}<strong>", 1));

                    EmailHelper.SendEmail(new Email()
                    {
                        FriendlyFrom = Configuraciones.emailFriendlyFrom,
                        AddressesTo = Configuraciones.emailCierreIRSA,
                        HtmlMessage = msg.ToString(),
                        Subject = EmailHelper.Subject(String.Format(@"Envío Registro Informativo IRSA de {0}", DateTime.Today.ToString("dd/MM/yyyy"))),
                    });
                }

                // Shown only after the optional e-mail. If sending throws, the exception handler
                // runs instead, even though the Z closing has already been printed.
                Wpf.Library.Util.ShowInfo("Cierre Z", "El cierre Z se ha impreso correctamente en la impresora fiscal " + Configuraciones.ImpresoraFiscalMarca + ".");
            }
            catch (Exception ex)
            {
                Wpf.Library.Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Asks for a date range, then prints the fiscal audit for it; cancelling or leaving a date
        /// empty ends the handler without touching the printer.
        /// </summary>
        private void ibAuditoriaFechas_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ventanaFechasDesdeA = new DatesWindow("Fecha desde:", "Rango");
                var response = this.ventanaFechasDesdeA.ShowDialog();

                // ShowDialog returns a bool?; closing the window without accepting yields false or
                // null, and both cancel.
                if (response == null || response == false)
                {
                    return;
                }

                var fechaDesdeS = this.ventanaFechasDesdeA.GetInputFieldDateFrom();
                var fechaHastaS = this.ventanaFechasDesdeA.GetInputFieldDateTo();

                // Both dates are required; a single missing date shows a warning and stops before
                // the printer call.
                if (fechaDesdeS == null || fechaHastaS == null)
                {
                    Wpf.Library.Util.ShowWarning("Rango", "Es obligatorio completar ambas fechas.");
                    return;
                }

                // .Value is reached only after both nulls are rejected above, so it cannot throw
                // here.
                Impresora.AuditoriaF(new ConexionImpresora()
                {
                    Marca = Configuraciones.ImpresoraFiscalMarca,
                    Modelo = Configuraciones.ImpresoraFiscalModelo,
                    Puerto = Configuraciones.ImpresoraFiscalPuerto,
                    Velocidad = Convert.ToInt32(Configuraciones.ImpresoraFiscalVelocidad)
                }, fechaDesdeS.Value, fechaHastaS.Value);

                Wpf.Library.Util.ShowInfo("Rango", "La auditoria se ha impreso correctamente en la impresora fiscal " + Configuraciones.ImpresoraFiscalMarca + ".");
            }
            catch (Exception ex)
            {
                Wpf.Library.Util.HandleException(ex);
            }
        }

        private void ibAdministrarFacturasAteriores_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var popUp = Wpf.Library.Util.CrearPopup("Facturas anteriores", Wpf.Library.Util.PopupMaxWidth, Wpf.Library.Util.PopupMaxHeight, new ControlFacturasAnteriores(), false, false);
                popUp.ShowDialog();
            }
            catch (Exception ex)
            {
                Wpf.Library.Util.HandleException(ex);
            }
        }

        /// <summary>
        /// The handler is attached before ShowDialog so it can run while the modal input window is
        /// open.
        /// </summary>
        private void ControlBuscarFactura_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var inputWindow = new InputWindow("Ingrese el número de comprobante", "Búsqueda de comprobante", null, false);
                inputWindow.InputOk += new EventHandler<GenericEventArgs<string>>(this.ControlBuscarFacturaInputOk);
                inputWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                Wpf.Library.Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Validates the entered number, then queries the electronic-invoicing service up to twice
        /// with different voucher-type codes. It reports the first result whose Resultado is "A",
        /// or a warning if neither query returns one.
        /// </summary>
        private void ControlBuscarFacturaInputOk(Object sender, GenericEventArgs<String> e)
        {
            try
            {
                // Needs four digits, a hyphen and eight digits, for example "0010-00001234". The
                // pattern is not anchored, so the prefix and number are still taken from fixed
                // positions below and parsed again with TryParse.
                if (!Regex.IsMatch(e.Valor, @"\d{4}-\d{8}"))
                {
                    Wpf.Library.Util.ShowWarning("Búsqueda de comprobante", String.Format("El número de comprobante "
                      + "{0} no es válido; debe ser en el formato ####-########.", e.Valor));
                    return;
                }

                // Int32.Parse throws on a non-numeric setting; the catch below reports it.
                var prefijoPuntoDeVentaActual = Int32.Parse(Configuraciones.PuntoDeVenta);

                var prefijoPuntoDeVentaMetodoPago = 0;

                // Characters 0 to 3 form the prefix: "0010" parses to 10.
                if (!Int32.TryParse(e.Valor.Substring(0, 4), out prefijoPuntoDeVentaMetodoPago))
                {
                    Wpf.Library.Util.ShowWarning("Búsqueda de comprobante", "El prefijo del punto de venta no es un número.");
                    return;
                }

                // The prefixes are compared as numbers, so "0010" matches a configured "10".
                if (prefijoPuntoDeVentaMetodoPago != prefijoPuntoDeVentaActual)
                {
                    Wpf.Library.Util.ShowWarning("Búsqueda de comprobante", "El prefijo del punto de venta no es el actual, no es posible pagar."
                      + "notas de credito");
                    return;
                }

                var numeroComprobanteMetodoPago = 0L;

                // Substring(5, 8) skips the hyphen: "00001234" parses to 1234.
                if (!Int64.TryParse(e.Valor.Substring(5, 8), out numeroComprobanteMetodoPago))
                {
                    Wpf.Library.Util.ShowWarning("Búsqueda de comprobante", "El número del comprobante no es válido.");
                    return;
                }

                // The question is always asked, but the answer only changes the voucher type when
                // the fiscal condition is "abastos".
                var esNotaDeCredito = Wpf.Library.Util.ShowQuestion(
                  "Nota de crédito",
                  "¿Es una nota de crédito?", null);

                // Compared after lowercasing, so "Abastos" also matches; a null setting throws.
                var esAbastos = Configuraciones.condicionFiscal.ToLower() == "abastos";

                // Traced: abastos and yes gives NCA; abastos and no gives A; any other condition
                // gives B whatever the answer. The enum's hash code is what gets sent as the
                // numeric type.
                var metodoPago = (esAbastos) ? (esNotaDeCredito) ? TipoFacturaEnum.NCA.GetHashCode()
                  : TipoFacturaEnum.A.GetHashCode() : TipoFacturaEnum.B.GetHashCode();

                // The lookup is logged everywhere except in the development environment.
                if (!Program.EsAmbienteDesarrollo())
                {
                    BaseUtil.LogText("Search invoices - NC", true);
                }

                // Queries with the service token and signature, the CUIT with its hyphens removed
                // ("12-34567890-1" becomes 12345678901), the current point of sale, the type code
                // and the voucher number.
                var resultado = new AltaFacturaElectronica().ConsultarComprobante(
                  PedidoToken.FEToken(),
                  PedidoToken.FESign(),
                  Int64.Parse(Configuraciones.cuit.Replace("-", String.Empty)),
                  prefijoPuntoDeVentaActual,
                  metodoPago,
                  numeroComprobanteMetodoPago);

                var facturaEncontradaWsAfip = resultado.ResultGet;

                // Only Resultado "A" counts as found. The amounts are formatted with "0.##", so
                // 1210.50 prints as "1210.5" and 1210 prints as "1210".
                if (facturaEncontradaWsAfip != null && facturaEncontradaWsAfip.Resultado == "A")
                {
                    var resultadoMensaje = String.Format("Encontró el comprobante por un total de {0} siendo el IVA de un total de {1}."
                      + " Ingrese manualmente su número y puntos de venta.", facturaEncontradaWsAfip.ImpTotal.ToString("0.##"),
                      facturaEncontradaWsAfip.ImpIVA.ToString("0.##"));

                    Wpf.Library.Util.ShowInfo("Búsqueda de comprobante", resultadoMensaje);
                    return;
                }

                // Second attempt with the electronic enum members, using the same abastos and
                // credit-note mapping as the first.
                metodoPago = (esAbastos) ? (esNotaDeCredito) ? TipoFacturaEnum.NotaCreditoAElectronica.GetHashCode()
                  : TipoFacturaEnum.FacturaAElectronica.GetHashCode() : TipoFacturaEnum.FacturaBElectronica.GetHashCode();

                resultado = new AltaFacturaElectronica().ConsultarComprobante(
                  PedidoToken.FEToken(),
                  PedidoToken.FESign(),
                  Int64.Parse(Configuraciones.cuit.Replace("-", String.Empty)),
                  prefijoPuntoDeVentaActual,
                  metodoPago,
                  numeroComprobanteMetodoPago);

                facturaEncontradaWsAfip = resultado.ResultGet;

                if (facturaEncontradaWsAfip != null && facturaEncontradaWsAfip.Resultado == "A")
                {
                    var resultadoMensaje = String.Format("Encontró el comprobante por un total de {0} siendo el IVA de un total de {1}."
                      + " Ingrese manualmente su número y puntos de venta.", facturaEncontradaWsAfip.ImpTotal.ToString("0.##"),
                      facturaEncontradaWsAfip.ImpIVA.ToString("0.##"));

                    Wpf.Library.Util.ShowInfo("Búsqueda de comprobante", resultadoMensaje);
                    return;
                }

                // Reached only when neither query returned a result with Resultado "A".
                Wpf.Library.Util.ShowWarning("Búsqueda de comprobante", "No se encontró Factura.\n Si crees que"
                  + " es un error podrías engresar al servicio de Factura Electrónica de AFIP y probar obtener una ahora e in"
                  + "gresar manualmente el número de comprobante.");
            }
            catch (Exception ex)
            {
                Wpf.Library.Util.HandleException(ex);
            }
        }

        /// <summary>
        /// This popup uses a fixed 950 by 600 size instead of the library's maximum popup size.
        /// </summary>
        private void ControlTransferenciasEnTransito_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var popUp = Wpf.Library.Util.CrearPopup("Transferencias en tránsito", 950, 600, new ControlTransferenciasEnTransito(), false, false);
                popUp.ShowDialog();
            }
            catch (Exception ex)
            {
                Wpf.Library.Util.HandleException(ex);
            }
        }

        #endregion
    }
}
