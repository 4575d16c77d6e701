/*
 * Hosts the main tab control and links its child controls to the window that contains it. The
 * constructor switches the UI thread to Argentine Spanish formatting with a dot as decimal
 * separator. It then registers handlers on the billing, register and other-documents controls, and
 * shows a welcome balloon through the tray icon. Most handlers either reload the register's
 * movement list, sometimes also reinitialising the register control, or enable the open-register
 * or the payment button according to OrquestadorCaja. The control's own buttons raise events that
 * the host subscribes to through the Agregar methods, and Desconectar or the Cerrar event removes
 * the tray icon.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using ElleVex.Entities;
using ElleVex.Modelo;
using Wpf.Library;
using Wpf.Library.Notification;
using BaseLibrary;
using Microsoft.Win32;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for MainControl.xaml
    /// </summary>
    public sealed partial class MainControl : UserControl
    {
        #region Fields

        #endregion

        #region Events

        /// <summary>
        /// Host-facing events; LogOffVendedor and LogOffAdmin are subscribed through
        /// AgregarEventoTest and AgregarEventoMinimizar rather than through methods bearing their
        /// own names.
        /// </summary>
        public event EventHandler LogOffVendedor;
        public event EventHandler LogOffAdmin;
        public event EventHandler LogOff;
        public event EventHandler Cerrar;
        public event EventHandler Maximizar;

        #endregion

        #region Constructors

        public MainControl()
        {
            try
            {
                InitializeComponent();
                Loaded += MainControl_Loaded;
                // Subscribed first, so when Cerrar is raised the tray icon is removed before
                // handlers added later by AgregarEventoCerrar run.
                Cerrar += MainControl_Unloaded;
                tcPrincipal.DobleClickLogin += TcPrincipal_DobleClickLogin;
                tcPrincipal.DobleClickLogOff += TcPrincipal_DobleClickLogOff;
                
                DockPrincipal.DataContext = this;
                Opacity = 1;

                // Only the current thread's culture changes; numbers format and parse with a dot
                // as decimal separator on this thread, while other threads keep their own culture.
                System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("es-AR");
                ci.NumberFormat.NumberDecimalSeparator = ".";
                Thread.CurrentThread.CurrentCulture = ci;
                Thread.CurrentThread.CurrentUICulture = ci;
                // Each registration hands one of the handlers below to a child control; the
                // handler that runs is the one passed here, so for example AbrirCaja receives
                // UserControlCaja_LogOff and FormasPago receives UserControlFacturacion_Salir.
                tcPrincipal.userControlFacturacion.Desde(UserControlFacturacion_DobleClickCobrado);
                tcPrincipal.userControlFacturacion.ContarFacturas(UserControlCaja_ListarCajasAnterior);
                tcPrincipal.userControlFacturacion.AbrirCaja(UserControlCaja_LogOff);
                tcPrincipal.userControlFacturacion.FormasPago(UserControlFacturacion_Salir);
                tcPrincipal.userControlFacturacion.TarjetasPago(UserControlFacturacion_Cobrar);
                tcPrincipal.userControlCaja.AgregarCajaCerradaEvent(UserControlCaja_CambioCajaEstado);
                tcPrincipal.userControlOtrosComprobantes.SubirTipoComprobanteElegidoEvento(UserControlCaja_ListarCajasAnterior);
                tcPrincipal.userControlOtrosComprobantes.SubirFacturaCreadaEvento(UserControlFacturacion_DobleClickReporte);
                tcPrincipal.userControlOtrosComprobantes.SubirReciboCreadoEvento(MainControl_DoLogin);
                string titulo= Cache.Titulo;
                // FormatoBienvenida supplies a format string whose only argument is the title.
                string texto = string.Format(Mensajes.FormatoBienvenida(), titulo);
                taskBar.ToolTipText = Cache.Titulo; 

                // The tray icon is registered with Notify here and removed again by Desconectar
                // and MainControl_Unloaded.
                Wpf.Library.Notify.NotifyIcon = taskBar;
                Wpf.Library.Notify.ShowInfo(titulo, texto);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        #endregion

        #region Methods
        public void AgregarEventoCerrar(EventHandler handler)
        {
            Cerrar += handler;
        }

        public void AgregarEventoMinimizar(EventHandler handler)
        {
            // The handler is attached to LogOffAdmin, which btnMinimizar_Click raises.
            LogOffAdmin += handler;
        }

        public void AgregarEventoMaximizar(EventHandler handler)
        {
            Maximizar += handler;
        }

        public void AgregarEventoTest(EventHandler handler)
        {
            // Attaches to LogOffVendedor, raised by UserControlCaja_LogOff after the user confirms
            // a log-off.
            LogOffVendedor += handler;
        }

        /// <summary>
        /// Drops the tray icon registered with Notify when the control was built.
        /// </summary>
        public void Desconectar()
        {
            Wpf.Library.Notify.RemoveIcon();
        }

        private void SetLogin()
        {
            var lista = Global.ControlesPermitidos;
        }
        #endregion

        #region Events Handlers
        private void MainControl_Unloaded(object sender, EventArgs e)
        {
            Wpf.Library.Notify.RemoveIcon();
        }
        private void UserControlFacturacion_Salir(object sender, EventArgs e)
        {
            // Runs as the handler passed to FormasPago above; it lays out the control and then
            // selects the register tab.
            UpdateLayout();
            tcPrincipal.tabPrincipal.SelectedItem = tcPrincipal.tiCaja;
        }

        private void UserControlCaja_CambioCajaEstado(object sender, EventArgs e)
        {
            // Reached through the register control's closed-register registration; errors from the
            // state query are shown instead of escaping into the event source.
            try
            {
                SetCajaAbierta();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void TcUserControl_VentaRealizada(object sender, EventArgs e)
        {
            try
            {
                // Reloads the movement list before reinitialising the register control; exceptions
                // are reported and swallowed.
                tcPrincipal.userControlCaja.CargarListaMovimientos();
                tcPrincipal.userControlCaja.InicializarComponentes();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void UserControlFacturacion_DobleClickReporte(object sender, GenericEventArgs<int> e)
        {
            try
            {
                // Passed to SubirFacturaCreadaEvento above; performs the same reload and
                // reinitialisation of the register control.
                tcPrincipal.userControlCaja.CargarListaMovimientos();
                tcPrincipal.userControlCaja.InicializarComponentes();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
        private void TcUserControl_DobleClickReporte(object sender, EventArgs e)
        {
            try
            {
                tcPrincipal.userControlCaja.CargarListaMovimientos();
                tcPrincipal.userControlCaja.InicializarComponentes();
            
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
        
        void MainControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // VerificarCaja runs first so the register question is answered before billing
                // takes focus; UpdateLayout lays out the newly selected billing tab before focus
                // is requested on the product code box.
                VerificarCaja();
                tcPrincipal.tabPrincipal.SelectedItem = tcPrincipal.tiFacturacion;
                UpdateLayout();
                tcPrincipal.userControlFacturacion.txtCodigoProducto.Focus();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
        
        private void UserControlFacturacion_Cobrar(object sender, EventArgs e)
        {
            // Only reloads the movement list; exceptions are not caught here.
            tcPrincipal.userControlCaja.CargarListaMovimientos();
        }

        private void UserControlFacturacion_DobleClickCobrado(object sender, GenericEventArgs<int> e)
        {
            try
            {
                tcPrincipal.userControlCaja.CargarListaMovimientos();
                tcPrincipal.userControlCaja.InicializarComponentes();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
        private void TcPrincipal_DobleClickLogin(object sender, EventArgs e)
        {
            // Wired to the tab control's login button; recalculates which register button is
            // enabled.
            SetCajaAbierta();
        }
        
        void MainControl_DoLogin(object sender, EventArgs e)
        {
            tcPrincipal.userControlCaja.CargarListaMovimientos();
        }

        private void UserControlCaja_ListarCajasAnterior(object sender, EventArgs e)
        {
            tcPrincipal.userControlCaja.CargarListaMovimientos();
        }
        private void TcPrincipal_DobleClickLogOff(object sender, EventArgs e)
        {
            // Wired to the tab control's log-off button; reloads the movement list.
            tcPrincipal.userControlCaja.CargarListaMovimientos();
        }

        /// <summary>
        /// Keeps exactly one of the open-register and payment buttons enabled, matching the register state
        /// reported by OrquestadorCaja.
        /// </summary>
        private void SetCajaAbierta()
        {
            if (new OrquestadorCaja().EstaCajaAbierta())
            {
                tcPrincipal.userControlFacturacion.btnAbrirCaja.IsEnabled = false;
                tcPrincipal.userControlFacturacion.btnFormasPago.IsEnabled = true;
            }
            else
            { 
                tcPrincipal.userControlFacturacion.btnAbrirCaja.IsEnabled = true;
                tcPrincipal.userControlFacturacion.btnFormasPago.IsEnabled = false;
            }
        }

        public void VerificarCaja() 
        {
            // Unlike SetCajaAbierta, this asks about closing an open register: answering yes calls
            // CerrarCaja and leaves both buttons as they were, while answering no or finding the
            // register closed sets the same button states as SetCajaAbierta.
            if (new OrquestadorCaja().EstaCajaAbierta())
            {
                if (Util.ShowQuestion("Caja abierta", "Se encuentra con una caja abierta. ¿Desea Cerrar Caja?", null))
                {
                    tcPrincipal.userControlCaja.CerrarCaja();
                }
                else
                {
                    tcPrincipal.userControlFacturacion.btnAbrirCaja.IsEnabled = false;
                    tcPrincipal.userControlFacturacion.btnFormasPago.IsEnabled = true;
                }
            }
            else
            {
                tcPrincipal.userControlFacturacion.btnAbrirCaja.IsEnabled = true;
                tcPrincipal.userControlFacturacion.btnFormasPago.IsEnabled = false;
            }
        }
        void UserControlCaja_LogOff(object sender, EventArgs e)
        {
            // Asks the register control to open a register, then queries the state again; the
            // log-off question appears only if a register is open afterwards and more than one
            // user exists, so with a single user nobody is asked.
            tcPrincipal.userControlCaja.AbrirCaja();
            if (new OrquestadorCaja().EstaCajaAbierta())
            {
                if (new OrquestadorUsuarios().ObtenerCantidadDeUsuarios() > 1)
                    if (Util.ShowQuestion("Cerrar sesión", "Desea Cerrar sesión?", null))
                    {
                        LogOffVendedor(this, null); // avisa q se ordeno cerrar la sesion
                    }
                
            }
        }

        private void UserControlCaja_Cobrar(object sender, EventArgs e)
        {
            try
            {
                tcPrincipal.userControlCaja.CargarListaMovimientos();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnMinimizar_Click(object sender, RoutedEventArgs e)
        {
            // Raises LogOffAdmin, whose subscribers come from AgregarEventoMinimizar.
            this.LogOffAdmin(this, null);
        }

        private void btnLogOff_Click(object sender, RoutedEventArgs e)
        {
            this.LogOff(this,null);
        }

        private void btnMaximizar_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when no handler was added through AgregarEventoMaximizar.
            if (Maximizar != null)
                Maximizar(this, null);
        }

        private void btnCerrar_Click(object sender, RoutedEventArgs e)
        {
            this.Cerrar(this, null);
        }
        public bool VerActividad()
        {
            // True when Global.EsUsuarioRolOMayor accepts the current user at the Empleado level.
            return Global.EsUsuarioRolOMayor(RolesEnum.Empleado);
        }
        #endregion

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
