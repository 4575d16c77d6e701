/*
 * Hosts the main administration view, a user control that switches among an administration panel,
 * a control panel and a settings panel, and shows navigation buttons by the current user's role.
 * It can also start an external administration process, or bring its window forward if it is
 * already running. The constructor sets the thread culture, shows a welcome tray notification,
 * sets the training-mode label and subscribes to user changes. On Loaded, a developer, or any user
 * when both first-run flags are true, gets the control panel's setup and training events and the
 * settings panel's update event wired up. Button clicks raise private events to outside
 * subscribers, who register through the Add/Remove method pairs.
 */
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Modelo;
using System;
using System.Data.Entity;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using Wpf.Library;
using System.ServiceModel;
using System.Media;
using System.ServiceModel.Description;
using Wpf.Library.Notification;
using PuntoDeVenta;

namespace PuntoDeVenta
{
    public sealed partial class MainControl : UserControl
    {
        public MainControl()
        {
            try
            {
                InitializeComponent();
                // Wiring happens on Loaded rather than here so that ControlPanel and ConfigPanel
                // are fully built before handlers are attached and startup dialogs are shown.
                this.Loaded += new RoutedEventHandler(Configuraciones_CerradoConGuardado);
                // window_Closed is registered as a SettingsRequested handler, so raising
                // SettingsRequested also removes the tray icon.
                AddSettingsRequestedHandler(new EventHandler(window_Closed));
                // Pointing RootGrid's DataContext at this control lets bindings under it resolve
                // against public properties such as EsDuenioOGerente.
                RootGrid.DataContext = this;
                // Starts with the administration panel visible and the control and settings panels
                // collapsed.
                MostrarBotonesPermitidos();
                this.Opacity = 1d;

                // The culture name and decimal separator come from the string table; setting both
                // thread cultures makes later parsing and formatting on this thread use them.
                CultureInfo cultura = new CultureInfo(global::StringTable.Lookup(-210802073));
                cultura.NumberFormat.NumberDecimalSeparator = global::StringTable.Lookup(-210821388);
                Thread.CurrentThread.CurrentCulture = cultura;
                Thread.CurrentThread.CurrentUICulture = cultura;

                string titulo = Cache.Titulo;
                // The cached title fills the format placeholder of the welcome message.
                string mensaje = string.Format(global::PrintResources.MensajeBienvenida(), titulo);
                TrayIcon.ToolTipText = Cache.Titulo;

                // Hidden rather than Collapsed keeps the label's layout space reserved while it is
                // not shown.
                if (Cache.EsModoEntrenamiento)
                {
                    labelModoEntrenamiento.Visibility = Visibility.Visible;
                }
                else
                {
                    labelModoEntrenamiento.Visibility = Visibility.Hidden;
                }

                // The tray icon must be handed to Notify before ShowInfo so the balloon has an
                // icon to appear on.
                Notify.NotifyIcon = TrayIcon;
                Notify.ShowInfo(titulo, mensaje);
                ControlVendedores.SuscribirCambioUsuario(new EventHandler<GenericEventArgs<string>>(ControlVendedores_UsuarioSeCambio));

                // When contact is hidden in the configuration the button is collapsed; otherwise
                // it keeps its XAML visibility.
                if (Cache.Configuraciones.OcultarContacto)
                {
                    ContactButton.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                // Any failure above skips the remaining setup steps and goes to the shared
                // exception handler.
                Util.HandleException(ex);
            }
        }

        #region [ Event Handlers ]

        /// <summary>
        /// These events are private; outside code subscribes only through the Add/Remove pairs
        /// below.
        /// </summary>
        private event EventHandler DataRefreshed;
        private event EventHandler CashCloseRequested;
        private event EventHandler SettingsRequested;
        /// <summary>
        /// Raised at the end of MainControl_UsuarioSeCambio, passing on the EventArgs it received.
        /// </summary>
        private event EventHandler<EventArgs> UsuarioSeCambio;

        public void AddDataRefreshedHandler(EventHandler handler)
        {
            DataRefreshed += handler;
        }

        public void RemoveDataRefreshedHandler(EventHandler handler)
        {
            DataRefreshed -= handler;
        }

        public void AddCashCloseRequestedHandler(EventHandler handler)
        {
            CashCloseRequested += handler;
        }

        public void RemoveCashCloseRequestedHandler(EventHandler handler)
        {
            CashCloseRequested -= handler;
        }

        public void AddSettingsRequestedHandler(EventHandler handler)
        {
            SettingsRequested += handler;
        }

        public void RemoveSettingsRequestedHandler(EventHandler handler)
        {
            SettingsRequested -= handler;
        }

        public void AddUsuarioSeCambioHandler(EventHandler<EventArgs> handler)
        {
            UsuarioSeCambio += handler;
        }

        public void RemoveUsuarioSeCambioHandler(EventHandler<EventArgs> handler)
        {
            UsuarioSeCambio -= handler;
        }

        private void MainControl_Loaded()
        {
            if (Global.ControlesPermitidos == null)
                return;
        }

        /// <summary>
        /// The control panel and administration buttons become visible here (the administration panel
        /// hides its own buttons by role); the other navigation buttons follow the current user's role.
        /// </summary>
        private void ControlVendedores_UsuarioSeCambio(object sender, GenericEventArgs<string> e)
        {
            // Settings and Sync need the owner role or above; Branches also needs the branches
            // flag on and extended security off; the control panel and administration buttons are
            // shown for every user.
            SettingsButton.Visibility = this.EsDuenioOGerente ? Visibility.Visible : Visibility.Collapsed;
            BranchesButton.Visibility = this.EsDuenioOGerenteSucursales ? Visibility.Visible : Visibility.Collapsed;
            ControlPanelButton.Visibility = Visibility.Visible;
            AdminButton.Visibility = Visibility.Visible;
            SyncButton.Visibility = this.EsDuenioOGerente ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion

        #region [ Eventos de ventana ]

        /// <summary>
        /// Runs when SettingsRequested is raised, because the constructor registers it as that
        /// event's handler.
        /// </summary>
        private void window_Closed(object sender, EventArgs e)
        {
            Notify.RemoveIcon();
        }

        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            // Returning null means no automation peer is created for this control.
            return null;
        }
        #endregion

        #region [ Métodos ]
        private void ControlPanelDeControlEquipos_Desconectando(object sender, EventArgs e)
        {
            this.ControlPanel.ShowStrategies();
        }

        private void Configuraciones_CerradoConGuardado(object sender, RoutedEventArgs e)
        {
            try
            {
                // The developer check short-circuits, so developers skip parsing; otherwise both
                // strings must parse as true, and a string bool.Parse rejects throws into the
                // catch below.
                if (Global.EsUsuarioRol(RolesEnum.Desarrollador) || (bool.Parse(Cache.Configuraciones.esPrimeraEjecucionAdministracion) && bool.Parse(Cache.Configuraciones.esPrimeraEjecucionFacturacion)))
                {
                    MostrarBotonesPermitidos();
                    // Setup completion and training completion both end in
                    // MostrarNombreDelModoEntrenamiento, so the training label is refreshed after
                    // either.
                    this.ControlPanel.AddSetupCompletedHandler(new EventHandler<GenericEventArgs<bool>>(ControlPanelDeControl_Desconectando));
                    this.ControlPanel.AddTrainingFinishedHandler(new EventHandler<GenericEventArgs<bool>>(ControlPanelDeControlEquipos_EnChequeoFacturacionElectronica));
                    this.ControlPanel.ShowStartupDialogs();
                    // Settings updates run MainControl_UsuarioSeCambio, which recomputes the
                    // branches button, training label and listings button and then raises
                    // UsuarioSeCambio.
                    this.ConfigPanel.AddUpdateListener(new EventHandler<EventArgs>(MainControl_UsuarioSeCambio));
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void ControlPanelDeControlEquipos_EnChequeoFacturacionElectronica(object sender, GenericEventArgs<bool> e)
        {
            // Passes null arguments; the target handler does not read them.
            ControlPanelDeControl_Desconectando(this, null);
        }

        private void ControlPanelDeControl_Desconectando(object sender, GenericEventArgs<bool> e)
        {
            this.MostrarNombreDelModoEntrenamiento();
        }

        private void MostrarNombreDelModoEntrenamiento()
        {
            try
            {
                if (Cache.EsModoEntrenamiento)
                {
                    labelModoEntrenamiento.Visibility = Visibility.Visible;
                }
                else
                {
                    labelModoEntrenamiento.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                // Errors here are only logged through BaseUtil instead of going to
                // Util.HandleException.
                BaseUtil.LogException(ex);
            }
        }
        #endregion

        #region [ Bindeo de Eventos de Demas Ventanas ]

        private void ControlPanelDeControl_NuevaVentaClick(object sender, GenericEventArgs<Producto> e)
        {
        }

        private void NuevaVentaClickEventHandler(object sender, RoutedEventArgs e)
        {
            // Raises DataRefreshed to handlers registered through AddDataRefreshedHandler, with
            // null event args.
            DataRefreshed.Invoke(this, null);
        }

        private void ControlPanelDeControl_EditarVenta_Handler(object sender, RoutedEventArgs e)
        {
            // Raises CashCloseRequested to its subscribers, with null event args.
            CashCloseRequested.Invoke(this, null);
        }

        private void ControlPanelDeControl_Cobrar_Handler(object sender, RoutedEventArgs e)
        {
            // Raises SettingsRequested, which also runs window_Closed and removes the tray icon.
            SettingsRequested.Invoke(this, null);
        }

        public bool HasVendedorRoleOrAbove()
        {
            // True for the employee role or any role ranked above it.
            return Global.EsUsuarioRolOMayor(RolesEnum.Empleado);
        }

        public bool EsSupervisor
        {
            get
            {
                return Global.EsUsuarioRolOMayor(RolesEnum.Supervisor);
            }
        }

        public bool EsDuenioOGerente
        {
            get
            {
                return Global.EsUsuarioRolOMayor(RolesEnum.Duenio);
            }
        }

        public bool EsDuenioOGerenteSucursales
        {
            get
            {
                // All three must hold: an owner whose configuration turns extended security on
                // gets false even when branch controls are enabled.
                return Global.EsUsuarioRolOMayor(RolesEnum.Duenio) && ElleVex.Modelo.Sucursales.MostrarControlesSucursales && !Cache.Configuraciones.UsaSeguridadExtendida;
            }
        }

        /// <summary>
        /// Mostrar u ocultar controles en la vista inicial del sistema
        /// </summary>
        private void ButtonConfigurar_Click(object sender, RoutedEventArgs e)
        {
            MostrarBotonesPermitidos();
        }

        private void MostrarBotonesPermitidos()
        {
            // Makes the administration panel the only visible panel.
            this.CerrarVentanas(this.AdminPanel);
            MostrarBotones(AdminButton);
        }

        private void buttonItemPanelDeControl_Click(object sender, RoutedEventArgs e)
        {
            MostrarPanelDeControl();
        }

        private void MostrarPanelDeControl()
        {
            this.CerrarVentanas(this.ControlPanel);
            MostrarBotones(ControlPanelButton);
        }

        private void CerrarVentanas(Control control)
        {
            AdminPanel.Visibility = Visibility.Collapsed;
            ControlPanel.Visibility = Visibility.Collapsed;
            ConfigPanel.Visibility = Visibility.Collapsed;
            // All three panels are collapsed first and the chosen one shown last, so passing any
            // of them leaves exactly that panel visible.
            control.Visibility = Visibility.Visible;
        }

        private void MostrarBotones(Button button)
        {
        }

        private void buttonItemCarga_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the address with the system's default handler; a failure to start goes to
                // the exception handler.
                Process.Start("http://www.pos-vendor.example/");
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void buttonItemConfigurar_Click(object sender, RoutedEventArgs e)
        {
            this.CerrarVentanas(this.ConfigPanel);
            MostrarBotones(this.SettingsButton);
        }

        private void buttonHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo("https://soporte.pos-vendor.example/support/tickets/new"));
                // Marks the routed event handled so it stops bubbling to parent elements.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void buttonItemAdministracion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With branches enabled, a mismatch between the current and in-use branch shows a
                // message and stops before anything is launched.
                if (ElleVex.Modelo.Sucursales.Habilitado && ElleVex.Modelo.Sucursales.ObtenerSucursalActual() != ElleVex.Modelo.Sucursales.ObtenerSucursalEnUso())
                {
                    Util.ShowInfo("Para entrar podes usar el servicio 'ControlPanelAdministracion' de Windows.", "Las Sucursales Activas no coinciden");
                    return;
                }

                // Starts from the folder holding the running assembly.
                DirectoryInfo di = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

                var replace = @"\API\bin\Release";

                var replace2 = @"\";
                // Example: an assembly folder ending in \API\bin\Release is cut back to its parent
                // folder plus a trailing backslash, and the executable name is appended to it; a
                // folder without that segment is used unchanged.
                var appPath = Path.Combine(di.ToString().Replace(replace, replace2), "AdministracionCC.exe");

                // The current user's id is passed as the only command-line argument.
                var startInfo = new ProcessStartInfo(appPath, ElleVex.Modelo.Global.Usuario.id.ToString());

                var procAlreadyRunning = false;

                // Scans every running process; a single name match is enough to skip launching a
                // new one.
                foreach (var proc in Process.GetProcesses())
                {
                    if (proc.ProcessName == "AdministracionCC")
                        procAlreadyRunning = true;
                }

                if (!procAlreadyRunning)
                    Process.Start(startInfo);
                else
                {
                    // Takes the first process with that name and its main window handle.
                    var proRunning = Process.GetProcessesByName("AdministracionCC").First();
                    var hWnd = proRunning.MainWindowHandle;

                    // IsIconic is true for a minimized window; it is restored first so that
                    // bringing it forward makes it visible.
                    if (IsIconic(hWnd))
                    {
                        ShowWindowAsync(hWnd, 9); //SW_RESTORE =9
                    }
                    SetForegroundWindow(hWnd);
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Win32 calls from user32 used to restore and focus the window of the administration
        /// process that is already running.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        private void buttonItemSucursales_Click(object sender, RoutedEventArgs e)
        {
            // Shows branch selection in a modal 600 by 500 popup; ShowDialog blocks until it
            // closes.
            try
            {
                ((Window)Util.CrearPopup("Selección de Sucursal", 600, 500, new Sucursales(), false, false)).ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Runs on settings-panel updates and recomputes role- and configuration-dependent
        /// visibility before notifying subscribers.
        /// </summary>
        private void MainControl_UsuarioSeCambio(object sender, EventArgs e)
        {
            try
            {
                // Verificar si el usuario es Dueño o Gerente de Sucursales y mostrar/ocultar el botón Sucursales
                if (this.EsDuenioOGerenteSucursales)
                {
                    BranchesButton.Visibility = Visibility.Visible;
                }
                else
                {
                    BranchesButton.Visibility = Visibility.Collapsed;
                }

                if (Cache.EsModoEntrenamiento)
                {
                    labelModoEntrenamiento.Visibility = Visibility.Visible;
                }
                else
                {
                    labelModoEntrenamiento.Visibility = Visibility.Hidden;
                }

                //Verificar si tiene acceso a la plataforma MELI
                if (Cache.Configuraciones.MELIHabilitado && Cache.Configuraciones.UsaMELI)
                {
                    // The listings button on the administration panel is shown only when both
                    // configuration flags are true.
                    AdminPanel.MeliListingsButton.Visibility = Visibility.Visible;
                }
                else
                {
                    AdminPanel.MeliListingsButton.Visibility = Visibility.Collapsed;
                }


                // Forwards the event only when someone has subscribed through
                // AddUsuarioSeCambioHandler.
                if (UsuarioSeCambio != null)
                    UsuarioSeCambio(this, e);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
        #endregion
    }
}
