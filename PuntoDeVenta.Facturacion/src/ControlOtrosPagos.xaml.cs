/*
 * A WPF panel with two buttons that open the same cash-movement control, one for money taken out
 * of the till and one for money put in, each in a modal popup. The parent subscribes to two
 * private delegate fields through compare-and-retry Subir/Bajar methods. Each opened control has
 * both of its events wired to relays that forward to those fields.
 */
using System;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using BaseLibrary;
using ElleVex;
using ElleVex.Entities;
using ElleVex.Modelo;
using static ElleVex.Modelo.Cache;
using ElleVex.ImpresoraFiscal;
using System.Collections.Generic;
using System.Windows.Media.Animation;
using Wpf.Library;

namespace PuntoDeVenta
{
    public partial class ControlOtrosPagos : UserControl
    {
        /// <summary>
        /// Subscribers added through SubirIngresoPagoCtaCteEvento; raised when an opened control
        /// raises LimpiarCamposCliente.
        /// </summary>
        private EventHandler ingresoPagoCtaCte;

        /// <summary>
        /// Subscribers added through SubirGastoCreadoEvento; raised when an opened control raises
        /// LimpiarCampos.
        /// </summary>
        private EventHandler gastoCreado;

        #region CodigoGeneradoPorConstructorWPF

        /// <summary>
        /// Unlike the click handlers, this has no catch, so a failure in InitializeComponent
        /// propagates to whoever creates the control.
        /// </summary>
        public ControlOtrosPagos()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Event Handler

        #region Funciones para suscribir eventos desde padres

        /// <summary>
        /// Lock-free add: CompareExchange stores the combined list only if the field still holds
        /// the list read at the start of the pass, and the loop retries otherwise.
        /// </summary>
        public void SubirIngresoPagoCtaCteEvento(EventHandler elEvento)
        {
            EventHandler ingresoPagoCtaCteInterno;
            EventHandler ingresoPagoCtaCtePrevio;

            do
            {
                ingresoPagoCtaCtePrevio = this.ingresoPagoCtaCte;

                var ingresoPagoCtaCteInternoNuevaInstancia = (EventHandler)Delegate.Combine(
                  ingresoPagoCtaCtePrevio, elEvento);

                ingresoPagoCtaCteInterno =
                  System.Threading.Interlocked.CompareExchange<EventHandler>(
                  ref this.ingresoPagoCtaCte, ingresoPagoCtaCteInternoNuevaInstancia, ingresoPagoCtaCtePrevio);
            }
            while (ingresoPagoCtaCteInterno != ingresoPagoCtaCtePrevio);

        }

        /// <summary>
        /// Removal with the same retry loop; removing the last handler leaves null, which both
        /// relays check.
        /// </summary>
        public void BajarIngresoPagoCtaCteEvento(EventHandler elEvento)
        {
            EventHandler ingresoPagoCtaCteInterno;
            EventHandler ingresoPagoCtaCtePrevio;

            do
            {
                ingresoPagoCtaCtePrevio = this.ingresoPagoCtaCte;

                var ingresoPagoCtaCteInternoNuevaInstancia = (EventHandler)Delegate.Remove(
                  ingresoPagoCtaCtePrevio, elEvento);

                ingresoPagoCtaCteInterno =
                  System.Threading.Interlocked.CompareExchange<EventHandler>(
                  ref this.ingresoPagoCtaCte, ingresoPagoCtaCteInternoNuevaInstancia, ingresoPagoCtaCtePrevio);
            }
            while (ingresoPagoCtaCteInterno != ingresoPagoCtaCtePrevio);
        }

        /// <summary>
        /// Same compare-and-retry add, applied to gastoCreado.
        /// </summary>
        public void SubirGastoCreadoEvento(EventHandler elEvento)
        {
            EventHandler gastoCreadoInterno;
            EventHandler gastoCreadoPrevio;

            do
            {
                gastoCreadoPrevio = this.gastoCreado;

                var gastoCreadoInternoNuevaInstancia = (EventHandler)Delegate.Combine(
                  gastoCreadoPrevio, elEvento);

                gastoCreadoInterno =
                  System.Threading.Interlocked.CompareExchange<EventHandler>(
                  ref this.gastoCreado, gastoCreadoInternoNuevaInstancia, gastoCreadoPrevio);
            }
            while (gastoCreadoInterno != gastoCreadoPrevio);
        }

        /// <summary>
        /// Same compare-and-retry removal, applied to gastoCreado.
        /// </summary>
        public void BajarGastoCreadoEvento(EventHandler elEvento)
        {
            EventHandler gastoCreadoInterno;
            EventHandler gastoCreadoPrevio;

            do
            {
                gastoCreadoPrevio = this.gastoCreado;

                var gastoCreadoInternoNuevaInstancia = (EventHandler)Delegate.Remove(
                  gastoCreadoPrevio, elEvento);

                gastoCreadoInterno =
                  System.Threading.Interlocked.CompareExchange<EventHandler>(
                  ref this.gastoCreado, gastoCreadoInternoNuevaInstancia, gastoCreadoPrevio);
            }
            while (gastoCreadoInterno != gastoCreadoPrevio);
        }

        #endregion

        /// <summary>
        /// Passes false to the control for the cash-out case. The same two relays are attached as
        /// in ControlEntrada_Click, so the parent cannot tell which button opened the popup.
        /// </summary>
        private void ControlSalida_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var control = new ControlIngresoPagoCtaCte(false);
                control.LimpiarCamposCliente += this.ControlSalidaSegunModoVendedorEvento;
                control.LimpiarCampos += this.ControlEntrada_IgresoPagoCtaCte;
                var popUp = Wpf.Library.Util.CrearPopup("Salidas de dinero de caja", 630, 540, control, false, false);
                popUp.ShowDialog();
            }
            catch (Exception ex)
            {
                Wpf.Library.Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Forwards LimpiarCamposCliente, with its original sender, to ingresoPagoCtaCte
        /// subscribers; does nothing when there are none.
        /// </summary>
        private void ControlSalidaSegunModoVendedorEvento(Object sender, EventArgs e)
        {
            if (this.ingresoPagoCtaCte != null)
            {
                this.ingresoPagoCtaCte(sender, e);
            }
        }

        /// <summary>
        /// Forwards LimpiarCampos, with its original sender, to gastoCreado subscribers.
        /// </summary>
        private void ControlEntrada_IgresoPagoCtaCte(object sender, EventArgs e)
        {
            if (this.gastoCreado != null)
            {
                this.gastoCreado(sender, e);
            }
        }

        /// <summary>
        /// Passes true for the cash-in case; everything else matches the cash-out handler except
        /// the popup title.
        /// </summary>
        private void ControlEntrada_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var control = new ControlIngresoPagoCtaCte(true);
                control.LimpiarCamposCliente += this.ControlSalidaSegunModoVendedorEvento;
                control.LimpiarCampos += this.ControlEntrada_IgresoPagoCtaCte;
                var popUp = Wpf.Library.Util.CrearPopup("Entradas de dinero de caja", 630, 540, control, false, false);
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
