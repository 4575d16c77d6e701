/*
 * Runs the main window of the administration program. The constructor chooses the database: SQL
 * Server when it is configured, reachable and confirmed by the user, otherwise the local data
 * file. It then loads cached settings and goes through a first-run, command-line-user, demo or
 * login path before placing MainControl in the window. Three Windows Forms timers run background
 * work: a WMI check with a possible process start every 30 minutes, a MELI sales pull every 10
 * minutes, and a one-minute check that runs the daily sales report at 15:30. An accepted update
 * shows a progress window and shuts the application down, and closing backs up the database while
 * esVersionInicial is set.
 */
using System;
using System.Data;
using System.Data.Objects;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Reflection;
using System.Windows;
using Wpf.Library;
using System.Configuration;
using System.Diagnostics;
using System.Net.Security;
using Microsoft.Win32;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Modelo;
using Cache = ElleVex.Modelo.Cache;
using Windows = System.Windows;
using Global = ElleVex.Modelo.Global;

namespace PuntoDeVenta
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public sealed partial class MainWindow : Window
	{
		/// <summary>
		/// Started unconditionally in the constructor; each tick runs Kernel_Tick.
		/// </summary>
		System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();
		/// <summary>
		/// Started only when MELI is both enabled and used, and restarted by
		/// _controlAdministracion_Actualizado; TokenMELIValido stops it while it asks the user.
		/// </summary>
		System.Windows.Forms.Timer _timer2 = new System.Windows.Forms.Timer();
        /// <summary>
        /// Its Tick resolves to OnLoad(object, EventArgs), so each tick checks whether the clock
        /// reads 15:30 for the daily report.
        /// </summary>
        System.Windows.Forms.Timer _timerDrive = new System.Windows.Forms.Timer();
		MainControl _controlAdministracion;
        /// <summary>
        /// Static and initially true; cleared only when SQL Server is configured, the data file
        /// exists, the connection works and the user agrees. close_Click makes a backup only while
        /// it is true.
        /// </summary>
        private static bool esVersionInicial = true;
        /// <summary>
        /// Progress window created in PostObtenerActualizacion; it stays null until an update is
        /// accepted, and the Notificacion and PreparadoInstalar handlers use it directly.
        /// </summary>
        private Actualizaciones actualizador;
        /// <summary>
        /// Guard for OnStateChanged, set while that method changes the state itself so the nested
        /// calls skip their work.
        /// </summary>
        private bool cargaInicial = false;

		public MainWindow()
		{
			try
			{
				InitializeComponent();
			    // Accepts a server certificate only when there are no SSL policy errors; the
			    // callback is added to the process-wide ServicePointManager, so it applies to
			    // every HTTPS call in the AppDomain.
			    ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
                string datadirectory = BaseUtil.GetSDFPath(string.Empty);
                // The same path goes both into the AppDomain data slot and into
                // BaseUtil.DataDirectory, as CrearDataDirectory also does.
                AppDomain.CurrentDomain.SetData(StringTable.Lookup(-210806603), datadirectory);
				BaseUtil.DataDirectory = datadirectory;
				// This OnLoad binds to the RoutedEventArgs overload, which sizes and centres the
				// window.
				Loaded += OnLoad;
				// SQL Server is tried only when it is configured and the path from GetSDFPath
				// exists on disk.
				if (Cache.TieneSQLServer && File.Exists(datadirectory))
				{
                    esVersionInicial = false;
				    string servidorMsg = StringTable.Lookup(-210879408);
                    // The message gets an extra suffix when the upper-cased server name contains a
                    // given text; the result is passed as both arguments of the WMI check.
                    if (BaseUtil.SQLServer.ToUpper().Contains(StringTable.Lookup(-210879396)))
                        servidorMsg += StringTable.Lookup(-210879379);
				    // Runs the OnLoad(string, string) overload, so the WMI check and possible
				    // process start happen before the connection test.
				    OnLoad(servidorMsg, servidorMsg);
				    // A failed connection or a "no" from the user clears SQL Server and sets
				    // esVersionInicial back to true, so the local file is used.
				    if (!OrquestadorDB.ConectaOK() || !Util.ShowQuestion(StringTable.Lookup(-210877737), StringTable.Lookup(-210877717), null))
				    {
				        BaseUtil.SQLServer = null;
				        esVersionInicial = true;
				    }
                }
				// Configurations are loaded after the server choice, so they come from the store
				// that was chosen.
				Cache.CargarConfiguraciones(true, false);
			    // Indexes are created on whichever store ends up in use; a failed second
			    // connection check also falls back to the local file.
			    if (!string.IsNullOrWhiteSpace(BaseUtil.SQLServer) && OrquestadorDB.ConectaOK())
			        OrquestadorDB.CrearIndicesSQLServer();
                else
			        OrquestadorDB.CrearIndicesSDF();
			    // Nothing below can run without configurations, so the application shuts down and
			    // the constructor returns early.
			    if (Cache.Configuraciones == null)
			    {
			        Util.ShowWarningTopMost(StringTable.Lookup(-210775812), StringTable.Lookup(-210877662));
			        Windows.Application.Current.Shutdown();
			        return;
			    }
			    Cache.CargarConfiguracionEmails();
                Cache.CargarConfiguracionesSeguridad();
                Cache.CargarTiposPago();
				if (Cache.Configuraciones.OcultarContacto)
					contactPanel.Visibility = Visibility.Collapsed;
                // Both first-run flags are strings read with Boolean.Parse, so a non-boolean value
                // throws into the generic catch. Only when both are true does startup skip login
                // and open MainControl once the splash connects.
                if (Boolean.Parse(Cache.Configuraciones.esPrimeraEjecucionAdministracion) && Boolean.Parse(Cache.Configuraciones.esPrimeraEjecucionFacturacion))
			    {
			        var splash = new Splash();
			        splash.ShowDialog();
			        if (!splash.IsConnected())
			        {
			            BaseUtil.LogText(StringTable.Lookup(-210878373), true);
			            Windows.Application.Current.Shutdown();
                        return;
			        }
                    // This is the GenericEventArgs<string> overload, which writes the version and
                    // the new user name into versionText.
                    ControlVendedores.SuscribirCambioUsuario(OnLoad);
			        IniciarMainControl();
                }
			    else
			    {
			        PorFinCargarAplicacion();
			    }
                // Runs the WMI check once at startup with the same arguments that Kernel_Tick
                // uses.
                OnLoad(StringTable.Lookup(-210877621), StringTable.Lookup(-210804009));
				// The interval is an int of milliseconds: 30 minutes gives 1,800,000.
				_timer.Interval = (int)TimeSpan.FromMinutes(30).TotalMilliseconds;
				_timer.Tick += Kernel_Tick;
				_timer.Start();

                if (Cache.Configuraciones.MELIHabilitado && Cache.Configuraciones.UsaMELI)
                {
                    _timer2.Interval = (int)TimeSpan.FromMinutes(10).TotalMilliseconds;
                    _timer2.Tick += _timer2_Tick;
                    _timer2.Start();
                }
                if (Cache.Configuraciones.EnvioDrive && !string.IsNullOrEmpty(Cache.Configuraciones.googleDrive))
                {
                    // At 60,000 ms, and because _timer_Tick acts only when the hour and minute
                    // equal 15:30, one tick per minute runs the report about once a day.
                    _timerDrive.Interval = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;
                    _timerDrive.Tick += OnLoad;
                    _timerDrive.Start();
                }
                // A failure while checking e-mails is logged inside VerificarEmails and does not
                // stop startup.
                VerificarEmails();
                // The parameterless OnLoad runs the update check last, after the window's content
                // is in place.
                OnLoad();
            }
            catch (EntityException ex)
            {
                // An EntityException anywhere above means the database could not be used, so the
                // user is warned and the application shuts down; other exceptions go to
                // Util.HandleException and the window stays open.
                Util.ShowWarning(StringTable.Lookup(-210814096), StringTable.Lookup(-210877585));
                BaseUtil.LogException(ex);
                Windows.Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
        private void OnLoad()
        {
            ActualizarPreTest();
        }

        private void VerificarEmails()
        {
            try
            {
                var orq = new OrquestadorParametros();
                orq.VerificarEmails();
            }
            catch (Exception er)
            {
                BaseLibrary.BaseUtil.LogException(er);
            }
        }

		/// <summary>
		/// Shared by the one-minute timer and simply forwards to _timer_Tick.
		/// </summary>
		private void OnLoad(object sender, EventArgs e)
		{
			_timer_Tick();
		}

		void _timer_Tick()
		{
			try
			{
				var now = DateTime.Now;
			    // Matches a single wall-clock minute: a tick at 15:30:10 runs the report, and the
			    // next one at 15:31:10 does not.
			    if (now.Hour == 15 && now.Minute == 30)
			    {
                    var reportes = new ControlReportes(ReportKind.InformeVentasDiario);
                    reportes.AddSummaryItemAndRun();
                    // Blocks the calling thread for five seconds after the report runs; Windows
                    // Forms timer ticks arrive on the UI thread.
                    System.Threading.Thread.Sleep(5000);
                }
			}
			catch (Exception er)
			{
				BaseUtil.LogException(er);
			}
		}

        void _timer2_Tick(object sender, EventArgs e)
        {
            _timer2_Tick();
        }

        void _timer2_Tick()
        {
            try
            {
                // UsaMELI is checked again on every tick, so turning it off after the timer
                // started stops the sales pulls.
                if (Cache.Configuraciones.UsaMELI && TokenMELIValido())
                {
                    var orq = new OrquestadorMELI();
                    orq.ActualizarVentas();
                }
            }
            catch (Exception er)
            {
                Util.HandleException(er);
            }
        }

        /// <summary>
        /// Stops _timer2 while the modal question is open. On "no" it restarts the timer and
        /// returns false; otherwise the login dialog runs and the token is checked again, so a
        /// login that fails still yields false.
        /// </summary>
        private bool TokenMELIValido()
        {
            if (!Cache.IsMELITokenValid())
            {
                _timer2.Stop();
                if (!Util.ShowQuestion(StringTable.Lookup(-210877530), StringTable.Lookup(-210877502), null))
                {
                    _timer2.Start();
                    return false;
                }
                // Dispatcher.Invoke is synchronous, so the token re-check below runs only after
                // the MELILogin dialog closes and the timer restarts.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                         new Action(() =>
                         {
                             var screen = new MELILogin(false) { Width = Wpf.Library.Util.PopupMaxWidth, Height = Wpf.Library.Util.PopupMaxHeight };
                             screen.ShowDialog();
                             _timer2.Start();
                         }
                     ));
            }
            return Cache.IsMELITokenValid();
        }

		/// <summary>
		/// Used as the user-change callback; e.Valor is shown after the entry assembly version.
		/// </summary>
		void OnLoad(object sender, GenericEventArgs<string> e)
		{
            versionText.Text = string.Format(StringTable.Lookup(-210871188), Assembly.GetEntryAssembly().GetName().Version, e.Valor);
		}
		
		/// <summary>
		/// Every 30 minutes runs the WMI check with the startup arguments, then again with the
		/// server message when a given app setting is not blank.
		/// </summary>
		void Kernel_Tick(object sender, EventArgs e)
        {
            OnLoad(StringTable.Lookup(-210877621), StringTable.Lookup(-210804009));
		    if (!string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings[StringTable.Lookup(-210871161)]))
		    {
		        var servidorMsg = StringTable.Lookup(-210879408);
                if (BaseUtil.SQLServer.ToUpper().Contains(StringTable.Lookup(-210879396)))
                    servidorMsg += StringTable.Lookup(-210879379);
		        OnLoad(servidorMsg, servidorMsg);
		    }
        }

        /// <summary>
        /// Builds a WMI object path from pc and reads two properties, returning when either one
        /// equals its expected lowercase value; otherwise it starts a process whose arguments
        /// include isql. Any exception is swallowed, including one for a WMI object that cannot be
        /// found, so startup and the timers carry on.
        /// </summary>
        void OnLoad(string pc, string isql)
        {
            try
            {
                var sensorObject = new ManagementObject(new ManagementPath(string.Format(StringTable.Lookup(-210879361), pc)));
                if (sensorObject == null || sensorObject[StringTable.Lookup(-210784746)].ToString().ToLower() == StringTable.Lookup(-210784730))
                    return;
                if (sensorObject[StringTable.Lookup(-210879330)].ToString().ToLower() == StringTable.Lookup(-210879318))
                    return;
                Process.Start(StringTable.Lookup(-210803939), string.Format(StringTable.Lookup(-210879304), isql));
            }
            catch (Exception)
            {
            }
        }

		/// <summary>
		/// Once loaded, the window takes the maximum size from Util and is centred with it.
		/// </summary>
		void OnLoad(object sender, RoutedEventArgs e)
		{
			Width = Util.WindowMaxWidth;
			Height = Util.WindowMaxHeight;

			Top = Util.WindowCenterTop(Height);
			Left = Util.WindowCenterLeft(Width);
		}

		/// <summary>
		/// The hook needs the window handle, which exists only from OnSourceInitialized on.
		/// </summary>
		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);

			var source = PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;
			source.AddHook(WndProc);
		}

		/// <summary>
		/// Marks one message number as handled; every message returns zero, and unhandled ones
		/// continue to default processing.
		/// </summary>
		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (msg == 61)
				handled = true;
			
			return IntPtr.Zero;
		}

		/// <summary>
		/// Returning null exposes no automation peer for this window.
		/// </summary>
		protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
		{
			return null;
		}
		
		/// <summary>
		/// Uses the parent of the executing assembly's folder plus a fixed name and stores the
		/// result in the same two places as the constructor.
		/// </summary>
		private static string CrearDataDirectory()
		{
			var di = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
			var datadirectory = Path.Combine(di.Parent.FullName, StringTable.Lookup(-210871140));
			AppDomain.CurrentDomain.SetData(StringTable.Lookup(-210806603), datadirectory);
			BaseUtil.DataDirectory = datadirectory;
			return datadirectory;
		}

	    /// <summary>
	    /// Acts only when the registry key exists and its stored version equals the current
	    /// version. It then runs that version's script file line by line in one transaction and
	    /// deletes the registry value only after the commit, so a failed run rolls back and keeps
	    /// the value.
	    /// </summary>
	    private void EjecutarCambiosUltimaActualizacion(string query)
	    {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(StringTable.Lookup(-210871117), true);
            if (key == null)
                return;
            var oldversion = key.GetValue(StringTable.Lookup(-210871091));
            if (oldversion == null || oldversion.ToString() != ActualizacionesHelper.GetVersionActual())
                return;
            using (var file = File.OpenText(string.Format(StringTable.Lookup(-210871073), ActualizacionesHelper.ObtenerDirectorioAplicacion(), oldversion.ToString())))
            {
                try
                {
                    GlobalEntities.OpenConnectionTransaction(query);
                    string line = file.ReadLine();
                    while (line != null)
                    {
                        GlobalEntities.ExecuteScriptCE(line);
                        line = file.ReadLine();
                    }
                    GlobalEntities.CommitAndCloseConnection();
                    key.DeleteValue(StringTable.Lookup(-210871091));
                }
                catch (Exception ee)
                {
                    BaseUtil.LogException(ee);
                    GlobalEntities.RollbackAndCloseConnection();
                }
            }
	    }

	    private void PorFinCargarAplicacion()
		{
            // GetCommandLineArgs puts the program path first; removing it leaves only the user
            // arguments.
            var parameters = Environment.GetCommandLineArgs().ToList();
            parameters.RemoveAt(0);
		    if (parameters.Any())
		    {
			    // The first argument must be an integer user id; int.Parse throws otherwise, and
			    // the constructor's generic catch handles it.
			    var usuarioID = int.Parse(parameters.First());
			    var orqUsuarios = new OrquestadorUsuarios();
			    var res = orqUsuarios.ObtenerUsuario(usuarioID);
			    Global.Usuario = orqUsuarios.ObtenerUsuarioAutenticado(res.Valores).Valores;
                var splash = new Splash();
                splash.ShowDialog();
                if (!splash.IsConnected())
                {
                    BaseUtil.LogText(StringTable.Lookup(-210878373), true);
                    Windows.Application.Current.Shutdown();
                    return;
                }
                IniciarMainControl();
            }
            else if (BaseUtil.EsDemo)
            {
                // In demo mode a splash error shows the hiring splash and shuts down; otherwise
                // the admin user is signed in automatically.
                var splash = new Splash();
                splash.ShowDialog();
                if (splash.HasError())
                {
                    new SplashContratacion().ShowDialog();
                    Windows.Application.Current.Shutdown();
                    return;
                }
                Util.ShowInfoTopMost(StringTable.Lookup(-210775812), StringTable.Lookup(-210871048));
                Global.Usuario = new OrquestadorUsuarios().ObtenerAdmin(null);
                IniciarMainControl();
            }
            else
            {
				// Normal path: a cancelled login shuts down, checking Application.Current for null
				// first.
				var login = new Login();
				if (login.ShowDialog() == true)
				{
                    Cache.VerificarModoEntrenamiento();
                    IniciarMainControl();
				}
				else
                    if (Windows.Application.Current != null)
						Windows.Application.Current.Shutdown();
			}
            // Reached after every branch above that does not return, and it reads Global.Usuario
            // as that branch left it.
            versionText.Text = string.Format(StringTable.Lookup(-210871188), Assembly.GetEntryAssembly().GetName().Version, Global.Usuario.nombreUsuario);
            if(ElleVex.Modelo.Sucursales.Habilitado)
            {
                // The path is built as dropbox folder, then a fixed subfolder, then the branch
                // number, then a file name; when the file exists its text is shown next to the
                // branch number.
                var pathArchivoInfo = Path.Combine(Path.Combine(Path.Combine(ElleVex.Modelo.Cache.Configuraciones.dropbox, StringTable.Lookup(-210828924)), ElleVex.Modelo.Cache.Configuraciones.nroSucursal), StringTable.Lookup(-210804163));
                if (File.Exists(pathArchivoInfo))
                    sucursalText.Text = string.Format(StringTable.Lookup(-210826131), ElleVex.Modelo.Cache.Configuraciones.nroSucursal, File.ReadAllText(pathArchivoInfo));
                else
                    sucursalText.Text = string.Format(StringTable.Lookup(-210877757), ElleVex.Modelo.Cache.Configuraciones.nroSucursal);
                ElleVex.Modelo.Sucursales.CambioSucursal += Sucursales_CambioSucursal;
            }
            if (BaseUtil.EsDemo)
            {
                var manana = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59);
                // The upper bound is 23:59:59 today, so the count covers invoices dated today;
                // when there are none, the demo invoices are changed to today.
                var ventas = GlobalEntities.Modelo.Factura.Where(v => v.fecha >= DateTime.Today && v.fecha <= manana).Count();
                if (ventas == 0)
                    new OrquestadorFacturacion().ModificarFacturasParaHoy();
            }
        }

        /// <summary>
        /// Marshals to the UI thread with Dispatcher.Invoke before showing the modal message, so
        /// the event may be raised from any thread.
        /// </summary>
        void Sucursales_CambioSucursal(object sender, GenericEventArgs<string> e)
        {
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                  new Action(() =>
                  {
                      var screen = new MessageSucursalWindow();
                      screen.SetMessage(e.Valor);
                      screen.ShowDialog();
                  }));
        }

        /// <summary>
        /// Needs an internet connection, an available update and a "yes" from the user. It then
        /// shows the progress window, subscribes the handlers, starts the update and shuts down. On
        /// error it closes the progress window if one was made and logs the exception.
        /// </summary>
        void ActualizarPreTest()
        {
            try
            {
                if (ActualizacionesHelper.HayConexionInternet() && ActualizacionesHelper.HayActualizacionDisponible() && Util.ShowQuestion(StringTable.Lookup(-210870849), StringTable.Lookup(-210870827), null))
                {
                    PostObtenerActualizacion();
                    ActualizacionesHelper.PreparadoInstalar += UpdatesHelper_PreparadoInstalar;
                    ActualizacionesHelper.Notificacion += ActualizacionesHelper_Notificacion;
                    EmpezarActualizacion();
                    Windows.Application.Current.Shutdown();
                }
            }
            catch (Exception ee)
            {
                if (actualizador != null)
                    actualizador.Close();
                BaseUtil.LogException(ee);
            }
        }

        void ActualizacionesHelper_Notificacion(object sender, GenericEventArgs<string> args)
        {
            // Forwards each status text to the progress window, which must already exist.
            actualizador.UpdateStatus(args.Valor);
        }

        private void EmpezarActualizacion()
        {
            ActualizacionesHelper.CorrerProcesoActualizacion();
        }

        private void PostObtenerActualizacion()
        {
            try
            {
                actualizador = new Actualizaciones();
                actualizador.Show();
            }
            catch (Exception ee)
            {
                Util.HandleException(ee);
            }
        }

        /// <summary>
        /// When the install is ready, closes the progress window, informs the user and closes this
        /// window.
        /// </summary>
        void UpdatesHelper_PreparadoInstalar(object sender, GenericEventArgs<bool> args)
        {
            try
            {
                actualizador.Close();
                Util.ShowInfo(StringTable.Lookup(-210870849), StringTable.Lookup(-210870744));
                Close();
            }
            catch (Exception e)
            {
                Util.HandleException(e);
            }
        }

        /// <summary>
        /// Replaces mainDock's content with a new MainControl. Its settings request goes to
        /// close_Click, data refresh to maximize_Click (which minimizes), cash close to
        /// Minimize_click (which toggles maximize), and a user change re-checks MELI. The current
        /// version is saved to configuration when it differs from the stored one.
        /// </summary>
        void IniciarMainControl()
		{
			_controlAdministracion = new MainControl();
            _controlAdministracion.AddSettingsRequestedHandler(close_Click);
            _controlAdministracion.AddDataRefreshedHandler(maximize_Click);
            _controlAdministracion.AddCashCloseRequestedHandler(Minimize_click);
            _controlAdministracion.AddUsuarioSeCambioHandler(new EventHandler<EventArgs>(_controlAdministracion_Actualizado));
			mainDock.Children.Clear();
			mainDock.Children.Add(_controlAdministracion);
            var version = ActualizacionesHelper.GetVersionActual();
            if (Cache.Configuraciones.version != version)
            {
                OrquestadorParametros.GuardarConfiguracion(StringTable.Lookup(-210870615), version);
            }
        }

        void _controlAdministracion_Actualizado(object sender, EventArgs e)
        {
            if (Cache.Configuraciones.MELIHabilitado && Cache.Configuraciones.UsaMELI && TokenMELIValido())
            {
                _timer2.Interval = (int)TimeSpan.FromMinutes(10).TotalMilliseconds;
                // Removing the handler before adding it keeps a single subscription when this runs
                // on every user change.
                _timer2.Tick -= _timer2_Tick;
                _timer2.Tick += _timer2_Tick;
                _timer2.Start();
                // Pulls sales at once instead of waiting for the first ten-minute tick.
                var orq = new OrquestadorMELI();
                orq.ActualizarVentas();
            }
        }

		void Minimize_click(object sender, EventArgs e)
		{
            // Toggles between maximized and normal; any other state becomes maximized.
            if (WindowState != WindowState.Maximized)
                WindowState = WindowState.Maximized;
            else
                WindowState = WindowState.Normal;
		}

        protected override void OnStateChanged(EventArgs e)
        {
            // On maximize, lifts all size limits and toggles Normal and then Maximized once with
            // cargaInicial set, so the nested calls skip both branches. Any other state sets a
            // minimum of 1015 by 585 unless it occurs inside that toggle.
            if (WindowState == System.Windows.WindowState.Maximized)
            {
                MinWidth = 0;
                MinHeight = 0;
                // 2147483647 is int.MaxValue, so the size has no practical upper limit.
                MaxWidth = 2147483647;
                MaxHeight = 2147483647;
                if (!cargaInicial)
                {
                    cargaInicial = true;
                    WindowState = System.Windows.WindowState.Normal;
                    WindowState = System.Windows.WindowState.Maximized;
                    cargaInicial = false;
                }
            }
            else
            {
                if (!cargaInicial)
                {
                    MinWidth = 1015;
                    MinHeight = 585;
                }
            }
            base.OnStateChanged(e);
        }

		void _controlAdministracion_CambioSesion(object sender, EventArgs e)
		{
			// Reruns the full startup choice between command line, demo and login.
			PorFinCargarAplicacion();
		}

		void maximize_Click(object sender, EventArgs e)
		{
			WindowState = WindowState.Minimized;
		}

		/// <summary>
		/// In demo mode, shows the hiring splash and requests shutdown, but execution goes on.
		/// Entities are closed first, then a backup runs while esVersionInicial is set: always on
		/// the local store, and on SQL Server only after the user confirms. Errors are logged, and
		/// the window closes and the application shuts down either way.
		/// </summary>
		void close_Click(object sender, EventArgs e)
		{
			try
			{
				if (BaseUtil.EsDemo)
				{
					new SplashContratacion().ShowDialog();
					Windows.Application.Current.Shutdown();
				}

                GlobalEntities.Close();
                if (esVersionInicial && (!Cache.UsandoSQLServer || Util.ShowQuestion(StringTable.Lookup(-210775111), StringTable.Lookup(-210870601), null)))
                    new OrquestadorDB().RealizarBackup(true);
            }
			catch (Exception er)
			{
				BaseUtil.LogException(er);
			}

			Close();
			Windows.Application.Current.Shutdown();
		}

        private void WindowControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left mouse button is not pressed, and that exception is
                // ignored here.
                DragMove();
            }
            catch
            {
            }
        }

		private void OpenPalma(object sender, RoutedEventArgs e)
		{
			try
            {
                // Joins the decrypted machine key, a separator and the license data into the text
                // shown by the Validacion dialog.
                var sendMessage = new Validacion(LicenseManager.ReadDecryptedMachineKey() + StringTable.Lookup(-210775733) + LicenseManager.ReadLicenseData());
                sendMessage.ShowDialog();
                UpdateLayout();
            }
			catch (Exception er)
			{
				Util.HandleException(er);
			}
		}

		private void OpenApplication(object sender, RoutedEventArgs e)
		{
		    try
		    {
		        // Opens the hyperlink's NavigateUri through the shell; marking the event handled
		        // keeps WPF from navigating as well.
		        var url = ((Hyperlink) sender).NavigateUri.ToString();
		        Process.Start(new ProcessStartInfo(url));
		    }
		    catch (Exception er)
		    {
		        Util.HandleException(er);
		    }
		    e.Handled = true;
		}
	}
}
