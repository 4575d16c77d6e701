/*
 * Runs the billing module's main window and the background work that keeps one branch in step with
 * a shared branch folder. The constructor points the data directory at the local database, loads
 * the cached configuration and then does one of two things. It can start the companion
 * configuration program and shut down. Otherwise it identifies the user (command-line id, demo
 * mode or a login dialog) and places a MainControl in the window. When
 * Configuraciones.ServicioNotificaciones is on, IniciarProcesamientoSucursales starts
 * System.Timers timers that import line-based entity files, write a products CSV, copy backups and
 * reports into the branch folder, and send HTML email reports. Those callbacks run on pool threads
 * and share _procesamientoSucursalLock, while _checkArchivosSucursalActual allows one import pass
 * at a time.
 */
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using ElleVex.Modelo.Entities.ValueObjects;
using ElleVex.Notificaciones;
using SpreadsheetLight;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Security;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Wpf.Library;
using System.Timers;
using System.Windows.Controls;
using PuntoDeVenta.Test;
using Forms = System.Windows.Forms;
using System.Management;

namespace PuntoDeVenta
{
    public sealed partial class MainWindow : Window
    {
        /// <summary>
        /// Read by btnClose_Click to decide whether a backup runs on close. It starts true and the
        /// constructor clears it when a SQL Server is configured and the local database file
        /// exists. It is set back to true if that server can't be reached and the user declines to
        /// continue.
        /// </summary>
        private static bool _hacerBackup = true;

        /// <summary>
        /// WinForms timer, so ObtenerHora_Tick runs on the UI thread; it is only started when the
        /// notifications service is off.
        /// </summary>
        private readonly Forms.Timer _timerHora = new Forms.Timer();
        /// <summary>
        /// Shared by every pool-timer callback and by the per-line import. While one holder runs,
        /// the others wait: CSV writing, email sending, line processing, the processed-files list
        /// and the pass counter.
        /// </summary>
        private readonly object _procesamientoSucursalLock = new object();
        /// <summary>
        /// Path of the file the import loop is reading; ProcesarArchivoSucursal passes it on to
        /// product and transfer processing.
        /// </summary>
        private string _rutaActual = string.Empty;
        /// <summary>
        /// Paths already taken by an import pass in this process; entries are added under the lock
        /// and nothing in this class removes them, so a path is picked up at most once per run.
        /// </summary>
        private readonly List<string> _archivosProcesados = new List<string>();

        private MainControl _controlPrincipal;
        private Actualizaciones _ventanaActualizacion;
        private ControlConfiguracionesGeneral controlConfiguracion;
        private Popup ventanaConfiguracion;

        /// <summary>
        /// Pool-thread timers built in IniciarProcesamientoSucursales; their Elapsed handlers run
        /// off the UI thread, so they reach shared state through the lock rather than WPF controls.
        /// </summary>
        private System.Timers.Timer _timerSucursalesLog;
        private System.Timers.Timer _timerSucursalesInformes;
        private System.Timers.Timer _timerSucursalesBackup;
        private System.Timers.Timer _timerSucursalesBorrarLog;
        private System.Timers.Timer _timerSucursales;
        private System.Timers.Timer _timerProductosDB;

        /// <summary>
        /// Seconds between products CSV writes, from ObtenerSegundosArchivoProducto; EnviarEmails
        /// also reads it.
        /// </summary>
        private int _segundosAProductosDB;
        /// <summary>
        /// Greater than zero while an import pass is running; the log timer handler checks and
        /// changes it under the lock so overlapping ticks return at once.
        /// </summary>
        private int _checkArchivosSucursalActual;
        /// <summary>
        /// True only when SQL Server connects and the RestUri app setting is non-empty; in that
        /// mode no branch timer is started and Actualizar is not called.
        /// </summary>
        private bool _usandoRestService;

        /// <summary>
        /// Startup order matters: data directory first, then the optional SQL Server check, then
        /// configuration, then login and background work. An EntityException ends the application;
        /// any other exception is shown and the window stays open.
        /// </summary>
        public MainWindow()
        {

            try
            {
                InitializeComponent();

                // The AppDomain "DataDirectory" value is what |DataDirectory| in connection
                // strings resolves to, so it must be set before any model or query opens a
                // connection.
                string database = BaseUtil.GetSDFPath(string.Empty);
                AppDomain.CurrentDomain.SetData("DataDirectory", database);
                BaseUtil.DataDirectory = database;

                // The Loaded handler sizes and centres the window after layout, when Util can
                // measure it.
                Loaded += MainWindow_Loaded;
                
                // Only when a SQL Server is configured and the local database file exists is
                // backup-on-close switched off and the server contacted.
                if (Cache.TieneSQLServer && File.Exists(database))
                {
                    _hacerBackup = false;
                    string actualizarTraceFlagSql = "USE master; dbcc traceon (-1);";


                    if (BaseUtil.SQLServer.ToUpper().Contains("PGC"))
                        actualizarTraceFlagSql = actualizarTraceFlagSql + "DBCC TRACEON (1117,-1); DBCC TRACEON (1118,-1);";

                    ActualizarConnectionStrings(actualizarTraceFlagSql, actualizarTraceFlagSql);

                    // The question is asked only after ConectaOK fails. Answering no clears
                    // BaseUtil.SQLServer, so later code treats the install as having no SQL
                    // Server: ProcesarArchivosPendientes, the timer start rules and
                    // ObtenerHora_Tick all test it. It also turns backup-on-close back on.
                    if (!OrquestadorDB.ConectaOK() && !Util.ShowQuestion("Ocurrio un error al apuntar al servidor SQL. ¿Desea seguir de igual modo?", "Error sql"))
                    {
                        BaseUtil.SQLServer = null;
                        _hacerBackup = true;
                    }
                }


                // A null Configuraciones means the configuration program has not run; Shutdown
                // does not stop this constructor, hence the return right after it.
                Cache.CargarConfiguraciones();

                if (Cache.Configuraciones == null)
                {
                    Util.ShowWarningTopMost("La aplicación de Configuraciones debe ser ejecutada al menos una vez antes de poder utilizar el módulo de Facturación.", "Error");
                    Application.Current.Shutdown();
                    return;
                }

                // Email and security settings are cached here, before login, so the email timer
                // and later screens can read them.
                Cache.CargarConfiguracionEmails();
                Cache.CargarConfiguracionesSeguridad();

                // OcultarContacto hides the right-hand panel wpDerecha.
                if (Cache.Configuraciones.OcultarContacto)
                    wpDerecha.Visibility = Visibility.Collapsed;

                // bool.Parse accepts only "True"/"False" (any case); another value throws
                // FormatException, which lands in the general catch below. With both first-run
                // flags true the configuration program is started and this application closes.
                if (bool.Parse(Cache.Configuraciones.esPrimeraEjecucionAdministracion) && bool.Parse(Cache.Configuraciones.esPrimeraEjecucionFacturacion))
                {
                    MostrarConfigInicial();
                    Application.Current.Shutdown();
                }
                else
                {
                    // Payment types are loaded before AnalizarArgumentos, which can block on a
                    // modal login or splash dialog and then builds the main control.
                    CargarTiposDePago();
                    AnalizarArgumentos();

                    // With the notifications service on, the branch log list is reset and the pool
                    // timers start. Otherwise only the half-hour UI timer runs.
                    if (Cache.Configuraciones.ServicioNotificaciones)
                    {
                        Cache.LogSucursales = new List<StatusSucursalesProductos>();
                        IniciarProcesamientoSucursales();
                    }
                    else
                    {
                        ActualizarConnectionStrings(@"USE master; DBCC TRACEON (3604);  DBCC TRACEON (1117,-1); DBCC TRACEON (1118,-1);", @"USE master; DBCC TRACEON (3604);  DBCC TRACEON (1117,-1); DBCC TRACEON (1118,-1);");
                        // 30 * 60 * 1000 = 1,800,000 ms, one tick every half hour.
                        _timerHora.Interval = 30 * 60 * 1000;
                        _timerHora.Tick += ObtenerHora_Tick;
                        _timerHora.Start();
                    }

                    // The update check runs after login, so a user is already set when the update
                    // window appears.
                    ActualizarVersion();
                }

            }
            catch (EntityException ex)
            {
                // A database connection failure is fatal: the user is warned, the exception logged
                // and the application shut down.
                Util.ShowWarning("Ocurrio un error de conexión a la base de datos el sistema se cerrará de inmediato.", "Error de Conexión");
                BaseUtil.LogException(ex);
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                // Any other startup failure is shown through Util.HandleException and the window
                // stays open.
                Util.HandleException(ex);
            }

        }

        /// <summary>
        /// Writes today's sales, ordered by time, as one formatted line each into
        /// InformeHorario&lt;day-month-year&gt;.txt in the branch folder. Errors are only logged,
        /// so closing the window is never blocked by it.
        /// </summary>
        private void ProcesarArchivosHorario()
        {
            try
            {

                // Branch folder = Configuraciones.dropbox + ServicioNotificaciones.CarpetaBase +
                // nroSucursal, the same composition used by every branch method below.
                string carpetaBase = Path.Combine(Cache.Configuraciones.dropbox, ServicioNotificaciones.CarpetaBase, Cache.Configuraciones.nroSucursal);

                StringBuilder sb = new StringBuilder();

                // Each sale fills Strings.ArchivoHorarioLinea with twelve values in a fixed order;
                // the time uses "hh", a 12-hour clock, so 14:05:00 is written as 02:05:00.
                foreach (Venta venta in new OrquestadorFacturacion().ObtenerVentasHorario(DateTime.Today, DateTime.Today.DiaCompleto()).OrderBy(v => v.FechaDate))
                    sb.AppendLine(string.Format(Strings.ArchivoHorarioLinea, venta.Origen, venta.Vendedor, venta.Nombre, venta.numero, venta.Descripcion, venta.FechaDate.ToString("dd/MM/yyyy"), venta.FechaDate.ToString("hh:mm:ss"), venta.Codigo, venta.Producto, venta.Cantidad, venta.ImporteProducto, venta.Importe));

                // One file per calendar day, named from DateTime.Today with "dd-MM-yyyy".
                string rutaSuc = Path.Combine(carpetaBase, string.Format("InformeHorario{0}.txt", DateTime.Today.ToString("dd-MM-yyyy")));

                // The old file is deleted first so AppendAllText leaves only this run's lines
                // instead of appending to an earlier one.
                if (File.Exists(rutaSuc))
                    File.Delete(rutaSuc);

                // An empty day still creates the file, with no content.
                File.AppendAllText(rutaSuc, sb.ToString());
            }
            catch (Exception ex)
            {
                // Failures (missing folder, query error) are logged only.
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Returns the parent of the folder that holds the executing assembly. For example, an
        /// assembly in C:\App\Facturacion\bin gives C:\App\Facturacion. CSV, backup and log paths
        /// are built from it.
        /// </summary>
        private static string ObtenerDirectorioFacturacion()
        {
            // Location is the assembly's file path; GetDirectoryName strips the file name before
            // Parent is taken.
            DirectoryInfo info = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            return info.Parent.FullName;
        }

        private void ActualizarConnectionStrings(string actualizarTraceFlagEntitySql, string actualizarTraceFlagEntitySqlLocal)
        {
            // Any exception inside is caught and dropped, so the constructor and ObtenerHora_Tick
            // carry on regardless of the outcome.
            try
            {
                ManagementObject servicio = new ManagementObject(new ManagementPath(string.Format("", actualizarTraceFlagEntitySql)));

                if (servicio == null || servicio[""].ToString().ToLower() == "" || servicio[""].ToString().ToLower() == "")
                    return;

                Process.Start("", string.Format("", actualizarTraceFlagEntitySqlLocal));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes two small text files into the branch folder: the running version and the branch
        /// description. File names come from ServicioNotificaciones. Existing files are overwritten
        /// and errors are only logged.
        /// </summary>
        private void Actualizar(string carpetaSucursal, string version)
        {
            try
            {
                // WriteAllText replaces any earlier content, so the files always hold the values
                // of the latest start.
                File.WriteAllText(Path.Combine(carpetaSucursal, ServicioNotificaciones.mainConnectionString), version);
                File.WriteAllText(Path.Combine(carpetaSucursal, ServicioNotificaciones.puntodeventaConnectionString), Cache.Configuraciones.descripcionSucursal);
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);

            }
        }

        /// <summary>
        /// Rebuilds productos.csv in the billing directory from products not annulled with id above
        /// 620, one semicolon-separated line each. Called by the products timer under the shared
        /// lock, so it never reads while an import line is being applied.
        /// </summary>
        private void CrearCSV()
        {
            try
            {
                // Include("Proveedor") loads the supplier with each product, so provSucId is read
                // without a query per row; a null supplier writes an empty column.
                List<Producto> productos = GlobalEntities.Modelo.Producto.Include("Proveedor").Where(p => p.idUsuarioAnula == null && p.id > 620).ToList();

                // The CSV lives in the directory from ObtenerDirectorioFacturacion, beside the
                // other billing files.
                string path = Path.Combine(ObtenerDirectorioFacturacion(), "productos.csv");

                if (File.Exists(path))
                    File.Delete(path);

                // The file is rewritten from scratch each run; a failure midway leaves a partial
                // file and is only logged.
                using (StreamWriter sr = File.CreateText(path))
                {
                    // Column order: prodSucId, codigo, quoted descripcion, stock, anio, temporada,
                    // supplier provSucId, price. The price uses the current culture's currency
                    // format, or is empty when precio has no value.
                    foreach (Producto p in productos)
                        sr.WriteLine(string.Format("{0};{1};\"{2}\";{3};{4};{5};{6};{7}", p.prodSucId, p.codigo, p.descripcion, p.stock, p.anio, p.temporada, p.Proveedor != null ? p.Proveedor.provSucId : string.Empty, p.precio.HasValue ? p.precio.Value.ToString("C") : string.Empty));
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Run by the pending-files timer. Without SQL Server it backs up the local database, zips
        /// it and copies it into the branch folder as Backup.zip. With SQL Server it only checks
        /// that the configured backup folder exists. Errors are logged together with the thread
        /// culture's OEM code page and name.
        /// </summary>
        private void ProcesarArchivosPendientes()
        {
            try
            {
                // With no branch folder nothing is copied; the missing path is logged and the
                // method returns.
                string carpetaBase = Path.Combine(Cache.Configuraciones.dropbox, ServicioNotificaciones.CarpetaBase, Cache.Configuraciones.nroSucursal);

                if (!Directory.Exists(carpetaBase))
                {
                    BaseUtil.LogText(string.Format(Strings.arhivosDisponiblesMensaje, Cache.Configuraciones.nroSucursal, carpetaBase), false);
                    return;
                }

                string archivoSQLServer = Path.Combine(ObtenerDirectorioFacturacion(), Strings.nombreArchivoSQLServer);

                OrquestadorDB op = new OrquestadorDB();

                string bkSDF = string.Empty;

                // With a SQL Server configured no local backup is made, so bkSDF stays empty and
                // only the final log line runs.
                if (!string.IsNullOrWhiteSpace(BaseUtil.SQLServer))
                {
                    if (!Directory.Exists(Cache.Configuraciones.backup))
                    {
                        BaseUtil.LogText("No se puede acceder al backup indicado en la configuración: " + Cache.Configuraciones.backup, true);
                        return;
                    }
                }
                else
                {
                    // The local database is backed up into the temp folder; an empty result skips
                    // the zip step.
                    bkSDF = op.BackupSDFDatabase(Path.GetTempPath(), Strings.nombreArchivoSQLServer, false);
                }

                // The zip replaces any earlier Backup.zip (overwrite true); both temp files are
                // then deleted so the temp folder doesn't keep growing.
                if (!string.IsNullOrEmpty(bkSDF))
                {
                    string bkzip = op.CompressFile(bkSDF, Path.ChangeExtension(bkSDF, ".zip"));

                    File.Copy(bkzip, Path.Combine(carpetaBase, @"Backup.zip"), true);

                    File.Delete(bkSDF);
                    File.Delete(bkzip);
                }

                // Logged whenever the folders exist, including when no backup was copied.
                BaseUtil.LogText(string.Format(Strings.enviandoBackupMensaje, Cache.Configuraciones.nroSucursal, carpetaBase), false);
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);

                // The extra log line records the thread culture's OEM code page and name next to
                // the exception.
                TextInfo textInfo = Thread.CurrentThread.CurrentCulture.TextInfo;
                BaseUtil.LogText(string.Format(Strings.Error65001Mensaje, textInfo.OEMCodePage, textInfo.CultureName), true);
            }
        }

        /// <summary>
        /// Returns how long to wait between products CSV writes, in seconds, scaled by the size of
        /// archivoProducto. A missing file returns segundosPorDefecto as is, without the extra 60.
        /// rutaBase only appears in the log text.
        /// </summary>
        private int ObtenerSegundosArchivoProducto(string archivoProducto, string rutaBase, int segundosPorDefecto)
        {
            // This early return skips both the size calculation and the +60 at the end.
            if (!File.Exists(archivoProducto))
                return segundosPorDefecto;

            FileInfo infoArchivoProducto = new FileInfo(archivoProducto);
            // The ProductsServiceTimeSpan setting is read as a count of kB per second. int.Parse
            // throws when the setting is missing or not numeric, and a value of 0 makes the
            // division below throw.
            int productServiceTimeSpan = int.Parse(ConfigurationManager.AppSettings[Strings.ProductsServiceTimeSpan]) * 1024;
            // Integer division truncates. Example: a setting of 10 gives 10,240 bytes per second,
            // so a 5,120,000-byte file gives 500 seconds.
            int segundosProducto = Convert.ToInt32(infoArchivoProducto.Length / productServiceTimeSpan);

            // The computed value is never below the default; a 3,000-byte file with a default of
            // 60 becomes 60.
            if (segundosProducto < segundosPorDefecto)
                segundosProducto = segundosPorDefecto;

            BaseUtil.LogText(string.Format("Tiempo de espera para la lectura del archivo {0} ({1} kB). Segundos: {2}", rutaBase, (infoArchivoProducto.Length / 1024), segundosProducto), true);

            // 60 seconds are always added on this path, so the 500-second example returns 560.
            return segundosProducto + 60;
        }

        /// <summary>
        /// Creates the pool timers and starts the ones the mode allows. In REST mode none start.
        /// The backup and pending-files timers also need BaseUtil.SQLServer empty. An exception is
        /// logged and any timer not yet started stays stopped.
        /// </summary>
        private void IniciarProcesamientoSucursales()
        {
            try
            {
                string rutaBase = ObtenerDirectorioFacturacion();

                string archivoSQLServer = Path.Combine(rutaBase, Strings.nombreArchivoSQLServer);

                // Without SQL Server the data directory is repointed to the
                // Strings.nombreArchivoSQLServer file in the billing directory, so later model
                // access opens that file.
                if (!Cache.TieneSQLServer)
                {
                    AppDomain.CurrentDomain.SetData("DataDirectory", archivoSQLServer);
                    BaseUtil.DataDirectory = archivoSQLServer;
                }
                else
                {
                    // REST mode is considered only when the SQL Server connection succeeds;
                    // otherwise _usandoRestService stays false.
                    if (OrquestadorDB.ConectaOK())
                        _usandoRestService = !string.IsNullOrEmpty(ConfigurationManager.AppSettings[BaseUtil.RestUri]);
                    
                }

                // Intervals: 20 s for importing branch files, 60 s for checking the email time, 4
                // h for the price-table backup, 10 s for the first pending-files run, 30 min for
                // the log report. AutoReset is left at its default, so each timer keeps firing.
                _timerSucursalesLog = new System.Timers.Timer(20000);
                _timerSucursalesLog.Elapsed += _timerSucursalesLog_Elapsed;

                _timerSucursalesInformes = new System.Timers.Timer(60000);
                _timerSucursalesInformes.Elapsed += _timerSucursalesInformes_Elapsed;

                // 4 * 60 * 1000 * 60 = 14,400,000 ms, four hours.
                _timerSucursalesBackup = new System.Timers.Timer(4 * 60 * 1000 * 60);
                _timerSucursalesBackup.Elapsed += _timerSucursalesDB_Elapsed;

                // The 10-second interval only governs the first run; the handler changes it to two
                // hours.
                _timerSucursalesBorrarLog = new System.Timers.Timer(10000);
                _timerSucursalesBorrarLog.Elapsed += _timerSucursalesBorrarLog_Elapsed;

                _timerSucursales = new System.Timers.Timer(30 * 60 * 1000);
                _timerSucursales.Elapsed += _timerSucursales_Elapsed;

                // The branch folder is checked once here; each handler checks it again on its own.
                string carpetaSucursal = Path.Combine(Cache.Configuraciones.dropbox, ServicioNotificaciones.CarpetaBase, Cache.Configuraciones.nroSucursal);

                if (!Directory.Exists(carpetaSucursal))
                {
                    BaseUtil.LogText(string.Format("La carpeta del número de sucursal {0} no esta creada. Ruta: {1}", Cache.Configuraciones.nroSucursal, carpetaSucursal), false);
                }
                else
                {
                    // The entry assembly's version is logged and, outside REST mode, written into
                    // the branch folder by Actualizar.
                    string version = Assembly.GetEntryAssembly().GetName().Version.ToString();

                    BaseUtil.LogText(string.Format("El número de sucursal {0} se encuentra disponible en {1} - Version App {2}", Cache.Configuraciones.nroSucursal, carpetaSucursal, version), false);

                    if (!_usandoRestService)
                    {
                        Actualizar(carpetaSucursal, version);
                    }
                }

                // rutaProductoBase is the CSV path; it is only passed on for the log message.
                string rutaProductoBase = Path.Combine(rutaBase, "productos.csv");

                _timerProductosDB = new System.Timers.Timer();
                // The wait is sized from the file named by Strings.ProductServiceTimeSpanKey with
                // a 60-second default, so it is at least 60 s and at least 120 s when that file
                // exists.
                _segundosAProductosDB = ObtenerSegundosArchivoProducto(Strings.ProductServiceTimeSpanKey, rutaProductoBase, 60);
                // Interval is in milliseconds: 560 seconds becomes 560,000 ms.
                _timerProductosDB.Interval = 1000 * _segundosAProductosDB;
                _timerProductosDB.Elapsed += _timerProductosDB_Elapsed;

                #region Iniciar Tiempos

                // Each start is gated separately; outside REST mode the import, email, report and
                // CSV timers always start.
                if (!_usandoRestService)
                    _timerSucursalesLog.Start();

                if (!_usandoRestService)
                    _timerSucursalesInformes.Start();

                // Backup and pending-files timers also need BaseUtil.SQLServer empty; the
                // constructor may have cleared it after a failed connection.
                if ((string.IsNullOrEmpty(BaseUtil.SQLServer) && !_usandoRestService))
                    _timerSucursalesBackup.Start();

                if (string.IsNullOrEmpty(BaseUtil.SQLServer) && !_usandoRestService)
                    _timerSucursalesBorrarLog.Start();

                if (!_usandoRestService)
                    _timerSucursales.Start();

                if (!_usandoRestService)
                    _timerProductosDB.Start();

                # endregion
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Every 30 minutes; failures are logged so the timer keeps running.
        /// </summary>
        private void _timerSucursales_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                RealizarInformeQuincenal();
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Keeps import passes from overlapping, since a pass can outlast the 20-second tick. The
        /// counter is tested and raised under the lock, the pass runs outside it, then the counter
        /// is lowered. Tick at 0 s starts a pass, tick at 20 s sees 1 and returns, the next tick
        /// after the pass ends starts again.
        /// </summary>
        private void _timerSucursalesLog_Elapsed(object sender, ElapsedEventArgs e)
        {
            object oLock;
            bool lockTaken;
            try
            {
                // The pattern with Monitor.Enter(ref lockTaken) and a finally Exit is what a lock
                // statement expands to; it is written out so the early return releases the lock.
                oLock = _procesamientoSucursalLock;
                lockTaken = false;
                try
                {
                    Monitor.Enter(oLock, ref lockTaken);

                    // A pass is already running: return at once; the finally still releases the
                    // lock.
                    if (_checkArchivosSucursalActual > 0)
                        return;

                    // Raised while the lock is held, so a tick that arrives next sees the new
                    // value.
                    Interlocked.Increment(ref _checkArchivosSucursalActual);
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(oLock);
                }

                // Runs without this lock so the per-line locks inside can interleave with the
                // email and CSV timers.
                RevisarProcesarArchivosSucursales();

                oLock = _procesamientoSucursalLock;
                lockTaken = false;
                try
                {
                    Monitor.Enter(oLock, ref lockTaken);

                    // Lowered under the same lock the test uses, so the next tick can start a
                    // pass.
                    Interlocked.Decrement(ref _checkArchivosSucursalActual);
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(oLock);
                }
            }
            catch (Exception exc)
            {
                // The failure path lowers the counter too; otherwise it would stay above zero and
                // every later tick would return without importing.
                oLock = _procesamientoSucursalLock;
                lockTaken = false;
                try
                {
                    Monitor.Enter(oLock, ref lockTaken);

                    Interlocked.Decrement(ref _checkArchivosSucursalActual);
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(oLock);
                }

                BaseUtil.LogException(exc);
            }
        }

        /// <summary>
        /// Every four hours; outside REST mode and only without SQL Server. Errors are logged and
        /// the timer keeps firing.
        /// </summary>
        private void _timerSucursalesDB_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                PriceTable.RealizarBackupSemanal();
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Checked every minute; the lock is held for the whole email run, so imports and CSV
        /// writes wait until mail is sent.
        /// </summary>
        private void _timerSucursalesInformes_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Email settings may be null or disabled; then nothing is sent on this tick.
                lock (_procesamientoSucursalLock)
                {
                    if (Cache.ConfiguracionEmails != null && Cache.ConfiguracionEmails.emailHabilitado)
                        EnviarEmails(e.SignalTime);
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Runs at the interval computed from ObtenerSegundosArchivoProducto.
        /// </summary>
        private void _timerProductosDB_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // The CSV reads products through the shared model, so it waits for any line being
                // imported.
                lock (_procesamientoSucursalLock)
                {
                    CrearCSV();
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Sizes the window to Util's maximum size and centres it with Util's helpers.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Width = Util.WindowMaxWidth;

            Height = Util.WindowMaxHeight;

            Top = Util.WindowCenterTop(Height);
            Left = Util.WindowCenterLeft(Width);

        }

        /// <summary>
        /// OnSourceInitialized is the first point where the window's HwndSource exists, so the
        /// message hook can only be added here.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The hook sees every Win32 message sent to this window before WPF handles it.
            HwndSource foo = (HwndSource)PresentationSource.FromVisual(this);
            foo.AddHook(WndProc);
        }

        /// <summary>
        /// Messages with code 0x3D are marked handled, so WPF does no further processing of them
        /// and zero is returned; every other message passes through unchanged.
        /// </summary>
        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == 0x0003D)
            {
                handled = true;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Loads payment types and email settings into the cache; a failure is logged and startup
        /// continues without them.
        /// </summary>
        private void CargarTiposDePago()
        {
            try
            {
                Cache.CargarTiposPago();
                // Email settings are loaded again here after the constructor's earlier call, so
                // the cache holds the values read last.
                Cache.CargarConfiguracionEmails();
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Decides who the user is and then builds the main screen. A first argument is a user id.
        /// Demo mode uses the admin user after a splash. Otherwise a login dialog decides whether
        /// Main runs or the application shuts down. Also rerun by the test button.
        /// </summary>
        private void AnalizarArgumentos()
        {
            List<string> args = Environment.GetCommandLineArgs().ToList();
            // GetCommandLineArgs puts the program path first; removing it leaves only the real
            // arguments.
            args.RemoveAt(0);

            if (args.Any())
            {

                // Only the first argument is used; int.Parse throws on a non-numeric value.
                string idUsuario = args.First();

                OrquestadorUsuarios op = new OrquestadorUsuarios();
                // The user is loaded by id and then passed to ObtenerUsuarioAutenticado; its
                // Valores becomes the global user.
                ResultadoOperacionGenerica<Usuario> rop = op.ObtenerUsuario(int.Parse(idUsuario));

                Global.Usuario = op.ObtenerUsuarioAutenticado(rop.Valores).Valores;

                Cache.VerificarModoEntrenamiento();

                Main();
            }
            else
            {
                // Demo path: the splash is modal, then the admin account becomes the user and the
                // label is set here, because this branch returns before the shared label line.
                if (BaseUtil.EsDemo)
                {
                    Splash s = new Splash();
                    s.ShowDialog();
                    Global.Usuario = new OrquestadorUsuarios().ObtenerAdmin();

                    Cache.VerificarModoEntrenamiento();

                    Main();

                    lbNroVersion.Text = string.Format("v {0} - Usuario: {1}", System.Reflection.Assembly.GetEntryAssembly().GetName().Version, Global.Usuario.nombreUsuario);

                    // End of today at 23:59:59, so the count below covers the whole day.
                    DateTime hoyFin = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59);

                    // ModificarFacturasParaHoy is called only when no invoice falls inside today.
                    if (GlobalEntities.Modelo.Factura.Count(f => f.fecha >= DateTime.Today && f.fecha <= hoyFin) == 0)
                        new OrquestadorFacturacion().ModificarFacturasParaHoy();

                    return;
                }
                else
                {
                    // ShowDialog returns a nullable bool; only an explicit true builds the main
                    // screen.
                    Login login = new Login();

                    bool? loginOk = login.ShowDialog();

                    // Cancelled or failed login shuts the application down when there is a current
                    // Application.
                    if (loginOk.HasValue && loginOk.Value)
                        Main();
                    else if (Application.Current != null)
                        Application.Current.Shutdown();
                }

            }

            // Non-demo paths label the version from ActualizacionesHelper together with the user's
            // name.
            lbNroVersion.Text = string.Format("v {0} - Usuario: {1}", ActualizacionesHelper.GetVersionActual(), Global.Usuario.nombreUsuario);
        }

        /// <summary>
        /// Offers an update after startup. The three checks short-circuit in order: internet,
        /// update available, user agrees. Only then is the progress window opened, handlers
        /// attached and the update started.
        /// </summary>
        private void ActualizarVersion()
        {
            try
            {
                // A false result at any step skips everything else, including the window.
                if (ActualizacionesHelper.HayConexionInternet() && ActualizacionesHelper.HayActualizacionDisponible() && Util.ShowQuestion("Se encuentra disponible una nueva versión ¿Desea actualizar?", "Actualizar"))
                {
                    // The window is opened before the handlers are attached because both handlers
                    // use _ventanaActualizacion.
                    AbrirVentanaActualizacion();

                    // PreparadoInstalar closes this window; Notificacion forwards progress text to
                    // the update window.
                    ActualizacionesHelper.PreparadoInstalar += ActualizacionesHelper_PreparadoInstalar;
                    ActualizacionesHelper.Notificacion += ActualizacionesHelper_Notificacion;

                    // Starts the update process once the handlers are in place, so no event is
                    // missed.
                    ActualizarND();
                }
            }
            catch (Exception ex)
            {
                // Before the update window opens only the check has run: a feed that can't be read
                // is logged and the start goes on.
                if (_ventanaActualizacion == null)
                {
                    BaseUtil.LogException(ex);
                    return;
                }
                // Once the update window exists, a failure closes it and shows the error to the
                // user.
                _ventanaActualizacion.Close();
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Passes each progress message to the update window; it relies on
        /// AbrirVentanaActualizacion having set the field.
        /// </summary>
        private void ActualizacionesHelper_Notificacion(object sender, GenericEventArgs<string> e)
        {
            _ventanaActualizacion.UpdateStatus(e.Valor);
        }

        /// <summary>
        /// Starts the update process through ActualizacionesHelper.
        /// </summary>
        private void ActualizarND()
        {
            ActualizacionesHelper.CorrerProcesoActualizacion();

            // Sleep(0) only gives up the rest of the current time slice.
            Thread.Sleep(0);
        }

        /// <summary>
        /// Creates and shows the non-modal progress window; a failure is shown and the field may
        /// stay null.
        /// </summary>
        private void AbrirVentanaActualizacion()
        {
            try
            {
                _ventanaActualizacion = new Actualizaciones();
                _ventanaActualizacion.Show();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Raised when the update is ready to install: close the progress window, tell the user,
        /// then close this window.
        /// </summary>
        private void ActualizacionesHelper_PreparadoInstalar(object sender, GenericEventArgs<bool> e)
        {
            try
            {
                // Closing the progress window before the message box means the user sees the
                // notice alone.
                _ventanaActualizacion.Close();

                Util.ShowInfo("Actualizar", "Se actualizará la versión. El sistema arrancará de inmediato.");

                // Close() here skips btnClose_Click, so the hourly file, backup and disconnect
                // steps of the close button are not run on this path.
                Close();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Builds the main screen for the logged-in user. A training popup may first switch the
        /// database. Then MainControl is created with the window buttons wired to it, the stored
        /// version and CUIT data are updated, and the first-run configuration is shown if needed.
        /// </summary>
        private void Main()
        {
            // The training popup is modal, so EntrenamientoTerminado can repoint the database
            // before MainControl is created below.
            if (File.Exists(BaseUtil.GetIniEntrenamiento(Global.Usuario.nombreUsuario)))
            {
                ControlInicioEntrenamiento c = new ControlInicioEntrenamiento();
                c.AgregarModoEntrenamientoAplicado(EntrenamientoTerminado);

                Popup p = Util.CrearPopup("Entrenamiento", 800, 400, c, showButtonsBar: false);
                p.ShowDialog();
            }

            // MainControl raises close, minimize, maximize and test events that are handled in
            // this window.
            _controlPrincipal = new MainControl();
            _controlPrincipal.AgregarEventoCerrar(btnClose_Click);
            _controlPrincipal.AgregarEventoMinimizar(btnMinimize_Click);
            _controlPrincipal.AgregarEventoMaximizar(MainWindow_Maximize);
            _controlPrincipal.AgregarEventoTest(btnTest_Click);

            // Clearing first means a second call (from the test button) replaces the old control
            // instead of stacking it.
            dpMain.Children.Clear();
            dpMain.Children.Add(_controlPrincipal);

            string version = ActualizacionesHelper.GetVersionActual();

            // The stored version is saved only when it differs from the running one.
            if (Cache.Configuraciones.version != version)
                OrquestadorParametros.GuardarConfiguracion("Version", version);

            // An optional CUIT file overrides the cached CUIT and point-of-sale number.
            string archivoCarpetaCuit = BaseUtil.ArchivoCarpetaCC("CUIT");

            if(File.Exists(archivoCarpetaCuit))
            {
                using (StreamReader reader = File.OpenText(archivoCarpetaCuit))
                {
                    // First line is the CUIT, second the point of sale; a file with fewer lines
                    // leaves null, since ReadLine returns null at the end.
                    Cache.Configuraciones.cuit = reader.ReadLine();
                    Cache.Configuraciones.PuntoDeVenta = reader.ReadLine();
                }
            }

            // Shown only on a first run of both modules.
            MostrarConfiguraciones();
        }

        /// <summary>
        /// Called from the training popup. True switches the whole session to the training
        /// database: data directory, training flag, model and every cache. False changes nothing.
        /// </summary>
        private void EntrenamientoTerminado(object sender, GenericEventArgs<bool> e)
        {
            if (e.Valor)
            {
                // The training database path comes from BaseUtil.GetSDFPath with the training file
                // name.
                string basePath = BaseUtil.GetSDFPath(BaseUtil.FacturacionFileEntrenamiento);

                AppDomain.CurrentDomain.SetData("DataDirectory", basePath);
                BaseUtil.DataDirectory = basePath;

                Cache.EsModoEntrenamiento = true;

                // The model is refreshed after the data directory changes so new connections open
                // the training file.
                GlobalEntities.RefreshModel();

                // Configuration and caches are reloaded after the refresh so they come from the
                // training database.
                Cache.CargarConfiguraciones();
                Cache.CargarConfiguracionEmails();
                Cache.RefrescarItemsCache();
            }
        }

        /// <summary>
        /// Only when both first-run flags are true: show the configuration control modally, then
        /// mark the billing module as run.
        /// </summary>
        private void MostrarConfiguraciones()
        {
            // bool.Parse throws on values other than "True"/"False", as in the constructor.
            if (bool.Parse(Cache.Configuraciones.esPrimeraEjecucionAdministracion) && bool.Parse(Cache.Configuraciones.esPrimeraEjecucionFacturacion))
            {
                controlConfiguracion = new ControlConfiguracionesGeneral();
                controlConfiguracion.ObtenerModificadoEvent += ControlConfiguracionesGeneral_EventoCerrar;
                ventanaConfiguracion = Util.CrearPopup("Configuraciones", 820, 540, controlConfiguracion, showButtonsBar: false);
                // ShowDialog blocks until the control's event closes the popup; the later Close is
                // a no-op on an already closed window.
                ventanaConfiguracion.ShowDialog();
                ventanaConfiguracion.Close();

                // After this call the billing module is marked as run, so the popup isn't shown
                // again.
                new OrquestadorParametros().ActualizarModuloFacturacionEjecutado();
            }
        }

        /// <summary>
        /// Raised by the configuration control; closing the popup ends its ShowDialog in
        /// MostrarConfiguraciones.
        /// </summary>
        private void ControlConfiguracionesGeneral_EventoCerrar(object sender, GenericEventArgs<bool> e)
        {
            ventanaConfiguracion.Close();
        }

        /// <summary>
        /// Toggles between maximized and normal on the main control's maximize event.
        /// </summary>
        private void MainWindow_Maximize(object sender, EventArgs e)
        {
            if (WindowState != WindowState.Maximized)
                WindowState = WindowState.Maximized;
            else
                WindowState = WindowState.Normal;
        }

        /// <summary>
        /// Set while OnStateChanged changes WindowState itself, so the re-entrant calls don't start
        /// another bounce or restore the minimum size.
        /// </summary>
        private bool _isResizing;

        /// <summary>
        /// On maximize, the size limits are lifted and the window bounces Normal then Maximized so
        /// it takes the new limits. Nested calls see _isResizing: the Normal one skips the minimum
        /// size and the Maximized one only clears limits again. In any other state, outside a
        /// bounce, the minimum is 1015 x 585.
        /// </summary>
        protected override void OnStateChanged(EventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                // Limits are cleared before the bounce so the maximized size isn't clamped by the
                // normal-state minimum.
                MinWidth = 0;
                MinHeight = 0;
                MaxWidth = int.MaxValue;
                MaxHeight = int.MaxValue;

                // Without the guard, each maximize inside the bounce would trigger another bounce.
                if (!_isResizing)
                {
                    _isResizing = true;
                    WindowState = WindowState.Normal;
                    WindowState = WindowState.Maximized;
                    _isResizing = false;
                }
            }
            else if (!_isResizing)
            {
                // The minimum size applies only in normal and minimized states, and not during the
                // bounce.
                MinWidth = 1015;
                MinHeight = 585;
            }

            base.OnStateChanged(e);
        }

        /// <summary>
        /// The test button reruns argument analysis, including login and rebuilding the main
        /// control.
        /// </summary>
        private void btnTest_Click(object sender, EventArgs e)
        {
            AnalizarArgumentos();
        }

        private void btnMinimize_Click(object sender, EventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Close order: disconnect the main control, write the hourly sales file if enabled, close
        /// the entity model, then maybe back up. Errors are logged and shown, but the window still
        /// closes and the application shuts down, since those two lines sit outside the try.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            try
            {
                // The control may be null if login never completed.
                if (_controlPrincipal != null)
                    _controlPrincipal.Desconectar();

                // The hourly file needs the database, so it is written before
                // GlobalEntities.Close.
                if (Cache.Configuraciones.LVInforme)
                    ProcesarArchivosHorario();

                // The model is closed before the backup call.
                GlobalEntities.Close();

                // _hacerBackup was decided in the constructor.
                if (_hacerBackup)
                {
                    // Without SQL Server the backup runs with no question; with SQL Server the
                    // user is asked first.
                    if (!Cache.UsandoSQLServer || Util.ShowQuestion("¿Desea realizar un backup de la base de datos?", "Cerrar aplicación"))
                        new OrquestadorDB().RealizarBackup(true);
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
                Util.ShowWarning("Cerrar aplicación", "Ocurrio un error al realizar el backup: " + ex.Message);
            }

            // Reached after success or failure, so the application always shuts down from this
            // button.
            Close();
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Drags the window from its caption area.
        /// </summary>
        private void wpCaption_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws InvalidOperationException unless the left mouse button is down;
                // that is caught and dropped.
                DragMove();
            }
            catch { }
        }

        /// <summary>
        /// Opens the link's address through the shell; errors are shown and the event is marked
        /// handled either way.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RoutedEventArgs e)
        {
            try
            {
                // A sender that isn't a Hyperlink gives a null reference, which the catch shows as
                // an error.
                Process.Start(new ProcessStartInfo((sender as System.Windows.Documents.Hyperlink).NavigateUri.ToString()));
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
            // Handled stops the routed event from reaching other handlers.
            e.Handled = true;
        }

        /// <summary>
        /// Shows the support/test control in a modal popup; errors are shown to the user.
        /// </summary>
        private void Soporte_MouseDown(object sender, RoutedEventArgs e)
        {
            try
            {
                Popup p = Util.CrearPopup("Soporte", 900, 600, new Test.ControlTest(), showButtonsBar: false);
                p.ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        #region Procesar Sucursales

        /// <summary>
        /// First fires 10 s after start, then every two hours. The timer is stopped while
        /// ProcesarArchivosPendientes runs and restarted after, so runs never overlap. The next run
        /// comes two hours after this one ends.
        /// </summary>
        private void _timerSucursalesBorrarLog_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Stopped before the new interval is set, so the long run can't be joined by
                // another tick.
                _timerSucursalesBorrarLog.Stop();
                // 2 * 60 * 1000 * 60 = 7,200,000 ms, two hours.
                _timerSucursalesBorrarLog.Interval = 2 * 60 * 1000 * 60;

                ProcesarArchivosPendientes();

                // Start restarts the countdown from now.
                _timerSucursalesBorrarLog.Start();
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Starts the companion configuration executable from the sibling training folder with
        /// argument "0". If a process of that name is already running, its main window is brought
        /// to the front instead.
        /// </summary>
        private void MostrarConfigInicial()
        {
            DirectoryInfo info = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

            // Both strings end with a backslash, so only a middle folder segment is replaced.
            string rutaArchivo = @"Facturacion\";
            string rutaEntrenamiento = @"Facturacion-entrenamiento\";

            // Example: C:\App\Facturacion\bin becomes C:\App\Facturacion-entrenamiento\bin.
            // C:\App\Facturacion has no trailing backslash after GetDirectoryName, so it stays
            // unchanged.
            ProcessStartInfo mProcess = new ProcessStartInfo(Path.Combine(info.ToString().Replace(rutaArchivo, rutaEntrenamiento), @"PuntoDeVentaBarComandas.exe"), "0");

            bool isRunning = false;

            // Running is detected by process name among all processes on the machine.
            foreach (Process p in Process.GetProcesses())
                if (p.ProcessName == "PuntoDeVentaBarComandas")
                    isRunning = true;

            if (!isRunning)
                Process.Start(mProcess);

            else
            {
                // The first process with that name supplies the window handle.
                IntPtr vHandle = Process.GetProcessesByName("PuntoDeVentaBarComandas").FirstOrDefault().MainWindowHandle;

                // ShowWindowAsync is called only while that window is minimized, before it is
                // brought to the foreground.
                if (IsIconic(vHandle))
                    ShowWindowAsync(vHandle, 9);

                SetForegroundWindow(vHandle);
            }
        }


        /// <summary>
        /// user32 functions used by MostrarConfigInicial to restore and focus another process's
        /// window.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr handle);

        /// <summary>
        /// Copies productos.csv from the billing directory into the branch folder, overwriting;
        /// with no branch folder it logs and returns.
        /// </summary>
        private void CopiarProductosDatabase()
        {
            string carpetaBase = Path.Combine(Cache.Configuraciones.dropbox, ServicioNotificaciones.CarpetaBase, Cache.Configuraciones.nroSucursal);

            if (!Directory.Exists(carpetaBase))
            {
                BaseUtil.LogText(string.Format(Strings.arhivosDisponiblesMensaje, Cache.Configuraciones.nroSucursal, carpetaBase), false);
                return;
            }

            // A missing source CSV throws FileNotFoundException, which this method doesn't catch.
            File.Copy(Path.Combine(ObtenerDirectorioFacturacion(), "productos.csv"), Path.Combine(carpetaBase, "productos.csv"), true);

            BaseUtil.LogText(string.Format("", Cache.Configuraciones.nroSucursal, carpetaBase), false);
        }

        /// <summary>
        /// Imports one branch file per pass, resuming where an interrupted pass stopped. The oldest
        /// .txt in the branch folder is picked, or the one named in the in-progress file. Lines are
        /// applied under the lock, and after each success its number is saved to the buffer file
        /// and the branch transaction. The file then goes to GuardarLogSucursales and the caches
        /// are refreshed.
        /// </summary>
        private void RevisarProcesarArchivosSucursales()
        {
            // 1-based number of the line being read, also written to the buffer file. Lines
            // consumed inside ProcesarArchivoSucursal for a Facturacion entity don't advance it.
            int i = 1;
            string linea = string.Empty;
            // Number of leading lines to skip; comes from the buffer file or the branch
            // transaction.
            int lineasAIgnorar = 0;

            try
            {
                var rutaSucursal = Path.Combine(Cache.Configuraciones.dropbox, ServicioNotificaciones.CarpetaBase, Cache.Configuraciones.nroSucursal);

                if (!Directory.Exists(rutaSucursal))
                {
                    return;
                }

                // Only .txt files in the branch folder are candidates.
                FileInfo[] infoArchivos = new DirectoryInfo(rutaSucursal).GetFiles("*.txt");

                // archivoActual holds the path of the file in progress; bufferArchivo holds the
                // last line number applied from it. Both sit in BaseUtil's base path.
                string archivoActual = Path.Combine(BaseUtil.GetBasePath().FullName, Strings.SucursalFileName);

                string bufferArchivo = Path.Combine(BaseUtil.GetBasePath().FullName, Strings.SucursalBufferFileName);

                // Sorted by last write time, so the oldest file comes first.
                IEnumerable<string> nombreArchivos = infoArchivos.OrderBy(x => x.LastWriteTime).Select(x => x.FullName);

                // Resume case: both marker files exist and the recorded path is still in the
                // folder. Then only that file is kept and the saved line count is skipped;
                // TryParse leaves 0 on bad text. Otherwise only the oldest file is kept, so a pass
                // handles at most one file.
                if (File.Exists(archivoActual) && File.Exists(bufferArchivo) && nombreArchivos.Contains(File.ReadAllText(archivoActual)))
                {
                    nombreArchivos = nombreArchivos.Where(s => s == File.ReadAllText(archivoActual)).ToList();
                    int.TryParse(File.ReadAllText(bufferArchivo), out lineasAIgnorar);
                }
                else if (nombreArchivos.Count() > 1)
                    nombreArchivos = nombreArchivos.Take(1);

                // The product log list is reset per pass; ProcesarArchivoSucursal fills it and
                // GuardarLogSucursales writes it out.
                Cache.LogSucursales = new List<StatusSucursalesProductos>();

                foreach (var rutaBase in nombreArchivos)
                {
                    try
                    {
                        string texto = string.Empty;
                        Guid GUID = Guid.NewGuid();
                        string logGUID = GUID.ToString();
                        lock (_procesamientoSucursalLock)
                        {
                            // A path taken earlier in this run is skipped; continue inside lock
                            // still releases the lock.
                            if (_archivosProcesados.Contains(rutaBase))
                                continue;

                            _archivosProcesados.Add(rutaBase);

                            // The in-progress marker is written only for a fresh start, so a
                            // resume keeps the recorded path.
                            if (lineasAIgnorar == 0 || !File.Exists(archivoActual))
                                File.WriteAllText(archivoActual, rutaBase);

                            BaseUtil.LogText(string.Format(Strings.updateVersionMensaje, Cache.Configuraciones.nroSucursal, rutaBase), false);

                            texto = File.ReadAllText(rutaBase);

                            // The branch transaction for this file decides whether it is already
                            // done or where to resume.
                            var transaccion = Sucursales.ComenzarTransaccionSucursales(rutaBase, logGUID);

                            // A finished transaction means every line was applied already; the
                            // file is deleted and not read again.
                            if (transaccion.finalizado)
                            {
                                File.Delete(rutaBase);
                                continue;
                            }

                            // A recorded line number overrides the buffer file's count, and its
                            // identifier replaces the new GUID so updates go to the same
                            // transaction.
                            if (transaccion.linea > 0)
                            {
                                lineasAIgnorar = transaccion.linea;
                                logGUID = transaccion.identificador;
                            }
                        }

                        using (StringReader strReader = new StringReader(texto))
                        {
                            _rutaActual = rutaBase;

                            // The text was read inside the lock; lines are now walked from memory,
                            // so later changes to the file don't affect this pass.
                            var x = strReader.ReadLine();
                            while (x != null)
                            {
                                linea = x;

                                if (lineasAIgnorar > 0)
                                {
                                    if (i <= lineasAIgnorar)
                                    {
                                        x = strReader.ReadLine();
                                        i++;
                                        continue;
                                    }
                                    lineasAIgnorar = 0; // PRIMERA NOTIFICACION LEIDA
                                }
                                if (x == null)
                                    break;

                                try
                                {
                                    lock (_procesamientoSucursalLock)
                                    {
                                        // Blank lines are skipped but still counted in i.
                                        if (x.Trim().Length > 0)
                                        {
                                            // The reader is passed on so a Facturacion entity can
                                            // consume its detail lines.
                                            ProcesarArchivoSucursal(x, strReader);

                                            // The transaction is updated before the buffer file;
                                            // both then hold the last applied line, so a restart
                                            // skips it.
                                            Sucursales.ActualizarTransaccionSucursales(logGUID, i);

                                            // Overwritten after every successful line.
                                            File.WriteAllText(bufferArchivo, i.ToString());
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failed line is recorded in the transaction with its
                                    // message and logged with its text; the loop goes on to the
                                    // next line and the buffer file keeps the previous number.
                                    Sucursales.ActualizarTransaccionSucursales(logGUID, i, false, ex.Message);

                                    BaseUtil.LogException(ex);
                                    BaseUtil.LogText(x, true);
                                }
                                x = strReader.ReadLine();
                                i++;
                            }
                        }

                        // Marks the transaction complete with the final counter.
                        Sucursales.ActualizarTransaccionSucursales(logGUID, i, true);

                        // Both marker files are removed once the file finishes, so the next pass
                        // starts fresh with the oldest file.
                        if (File.Exists(archivoActual))
                            File.Delete(archivoActual);

                        if (File.Exists(bufferArchivo))
                            File.Delete(bufferArchivo);

                        // A failure in this file's block is logged with its message; the file
                        // itself stays in the folder.
                        BaseUtil.LogText(string.Format(Strings.archivoSucursalProcesadoMensaje, Cache.Configuraciones.nroSucursal, rutaBase), false);
                    }
                    catch (Exception ex)
                    {
                        // The per-file catch logs with the branch number, path and message, then
                        // moves to the next name.
                        BaseUtil.LogText(string.Format(Strings.archivoSucursalErrorMensaje, Cache.Configuraciones.nroSucursal, rutaBase, ex.Message), false);
                    }
                }

                // Even a skipped or failed file is passed on; GuardarLogSucursales zips and
                // deletes the names it gets.
                if (nombreArchivos.Count() > 0)
                    GuardarLogSucursales(nombreArchivos);

                BaseUtil.LogText(string.Format(Strings.archivosSucursalesProcesadosMensaje, Cache.Configuraciones.nroSucursal, nombreArchivos.Count()), false);

                // Caches are refreshed under the lock so no line is applied while they reload.
                lock (_procesamientoSucursalLock)
                {
                    Cache.RefrescarItemsCache(false);

                }
            }
            catch (Exception ex)
            {

                // Logs the current line number and text when something outside the per-file
                // handling fails.
                BaseUtil.LogText(string.Format(@"Error al procesar archivo {0} lat{1}{2}", i, linea, Environment.NewLine), true);

                BaseUtil.LogException(ex);

            }
        }

        /// <summary>
        /// Packs a pass's results into the branch log folder. An .xlsx of Cache.LogSucursales is
        /// written when it has rows and zipped with the source files, and the zip is moved into the
        /// log folder. The source files are then deleted and a last-sign-of-life timestamp written.
        /// Each step logs its own failure and the later steps still run.
        /// </summary>
        private void GuardarLogSucursales(IEnumerable<string> archivos)
        {
            try
            {
                // Timestamp with day, month, year and 24-hour time down to seconds, used in both
                // the sheet and zip names.
                string timestamp = DateTime.Now.ToString("dd-MM-yyyy_HH-mm-ss");
                // Log folder = dropbox / CarpetaBase / carpetaBaseLog / nroSucursal.
                string rutaBaseDropLog = Path.Combine(Cache.Configuraciones.dropbox, ServicioNotificaciones.CarpetaBase, ServicioNotificaciones.carpetaBaseLog, Cache.Configuraciones.nroSucursal);

                List<string> archivosAEnviar = archivos.ToList();

                // With no logged products no sheet is written and only the source files are
                // zipped.
                if (Cache.LogSucursales.Count > 0)
                {
                    // Path.Combine with one part returns it as is, so the sheet is a relative name
                    // and is saved in the process's current directory.
                    string nombreArchivo = Path.Combine("Sucursal-" + timestamp + "-" + Environment.MachineName + ".xlsx");

                    char[] invalidCharacters = Path.GetInvalidFileNameChars();

                    if (nombreArchivo.IndexOfAny(invalidCharacters) >= 0)
                        foreach (char invalidCharacter in invalidCharacters)
                            nombreArchivo.Replace(invalidCharacter, '-');
                    
                    // SpreadsheetLight: row 1 holds eight headings and each log entry takes one
                    // row from row 2 on; rows and columns start at 1.
                    using (SLDocument doc = new SLDocument())
                    {
                        doc.SetCellValue(1, 1, "Id");
                        doc.SetCellValue(1, 2, "Código");
                        doc.SetCellValue(1, 3, "Producto");
                        doc.SetCellValue(1, 4, "Estado");
                        doc.SetCellValue(1, 5, "Fecha");
                        doc.SetCellValue(1, 6, "Sucursal");
                        doc.SetCellValue(1, 7, "Log");
                        doc.SetCellValue(1, 8, "Linea");

                        // Data starts on row 2, under the headings.
                        int row = 2;

                        foreach (StatusSucursalesProductos log in Cache.LogSucursales)
                        {
                            doc.SetCellValue(row, 1, log.ProdSucId);
                            doc.SetCellValue(row, 2, log.Codigo);
                            doc.SetCellValue(row, 3, log.Producto);
                            doc.SetCellValue(row, 4, log.Estado);
                            doc.SetCellValue(row, 5, log.Fecha);
                            doc.SetCellValue(row, 6, log.SucursalOrigen);
                            doc.SetCellValue(row, 7, log.Log);
                            doc.SetCellValue(row, 8, log.Linea);
                            row++;
                        }

                        // Saved before zipping so CompressFiles can include it.
                        doc.SaveAs(nombreArchivo);
                    }

                    // The sheet joins the list of files to compress.
                    archivosAEnviar.Add(nombreArchivo);
                }


                // All source files plus the sheet go into one archive named from the timestamp.
                string archivoZip = new OrquestadorDB().CompressFiles(archivosAEnviar, Path.Combine("sucursal-" + timestamp));

                // If the move fails the zip stays where it was and the failure is logged with the
                // target folder.
                if (File.Exists(archivoZip))
                    try
                    {
                        File.Move(archivoZip, Path.Combine(rutaBaseDropLog, archivoZip));
                    }
                    catch
                    {
                        BaseUtil.LogText("No se puede ingresar el Log " + archivoZip + " en la carpeta: " + rutaBaseDropLog, true);
                    }


                // Source files are deleted one by one; a failure on one is logged and the rest are
                // still tried.
                foreach (string p in archivos)
                {
                    try
                    {
                        File.Delete(p);
                    }
                    catch (Exception ex)
                    {
                        BaseUtil.LogException(ex);
                    }
                }

                try
                {
                    // The last-sign-of-life file in the branch folder gets the current time in
                    // BaseUtil.FormatoFecha, overwritten on every pass.
                    File.WriteAllText(Path.Combine(Path.Combine(Cache.Configuraciones.dropbox, ServicioNotificaciones.CarpetaBase, Cache.Configuraciones.nroSucursal), Strings.LastSignOfLifeFileName), DateTime.Now.ToString(BaseUtil.FormatoFecha));
                }
                catch (Exception ex)
                {
                    BaseUtil.LogException(ex);
                }


            }
            catch (Exception ex)
            {
                // Outer failures are logged with the thread culture's OEM code page and name, as
                // in ProcesarArchivosPendientes.
                BaseUtil.LogException(ex);

                TextInfo textInfo = Thread.CurrentThread.CurrentCulture.TextInfo;
                BaseUtil.LogText(string.Format(Strings.Error65001Mensaje, textInfo.OEMCodePage, textInfo.CultureName), true);
            }
        }

        /// <summary>
        /// Applies one entity line. The first space-separated token gives the entity name after
        /// removing "&lt;Entity&gt;". The second gives the branch id: the text after "=" with
        /// "&lt;/Entity&gt;" removed. For "&lt;Entity&gt;Producto k=12&lt;/Entity&gt; ..." that is
        /// "Producto" and 12. The whole line is then mapped onto the matching type and passed to
        /// its processor. Unknown names do nothing.
        /// </summary>
        private void ProcesarArchivoSucursal(string articulo, StringReader strReader)
        {
            // A line with one token or no "=" in the second makes the indexing throw; the caller
            // logs it as a failed line.
            string[] cols = articulo.Split(' ');
            string nombreEntidad = cols[0].Replace("<Entity>", string.Empty);
            string idExterno = cols[1].Split('=')[1].Replace("</Entity>", string.Empty);

            int idSucursal;

            Orquestadores orquestador = new Orquestadores();

            // idSucursal stays 0 when the id isn't numeric.
            bool idSucursalEsNumerico = int.TryParse(idExterno, out idSucursal);

            // Lines with no name are ignored, and so are non-numeric ids except for Transferencia.
            if (string.IsNullOrEmpty(nombreEntidad) || (nombreEntidad != "Transferencia" && !idSucursalEsNumerico))
                return;

            // A date written with spaces around the dashes is normalised before mapping.
            articulo = articulo.Replace("1899 - 12 - 30 00:00:00.000", "1899-12-30 00:00:00.000");

            string rutaBaseDropbox = Path.Combine(Cache.Configuraciones.dropbox, ServicioNotificaciones.CarpetaBase, Cache.Configuraciones.nroSucursal);

            // Each case maps the line with BaseUtil.MapProperties and passes the result, plus
            // branch id or paths where needed, to Orquestadores.
            switch (nombreEntidad)
            {
                case @"Categoria":
                    Categoria categorias = BaseUtil.MapProperties<Categoria>(nombreEntidad, articulo);

                    orquestador.ProcCategoria(categorias, idSucursal, rutaBaseDropbox);
                    break;
                case @"Producto":
                    #region producto
                    Producto producto = BaseUtil.MapProperties<Producto>(nombreEntidad, articulo);

                    // Product lines are also logged for the results sheet; Estado starts as
                    // "Procesado" and the same object is handed to ProcProducto. The time uses a
                    // 12-hour clock.
                    StatusSucursalesProductos statusSucursalProducto = new StatusSucursalesProductos
                        {
                            ProdSucId = producto.prodSucId,
                            Codigo = producto.codigo,
                            Producto = producto.descripcion,
                            Fecha = DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss"),
                            SucursalOrigen = producto.sucursalOrigen,
                            Log = @"<Entity>" + idSucursal.ToString() + Environment.NewLine,
                            Linea = articulo,
                            Estado = @"Procesado"
                        };

                    // Added before processing, so a row exists even if ProcProducto throws.
                    Cache.LogSucursales.Add(statusSucursalProducto);

                    // _rutaActual tells the processor which file the line came from.
                    orquestador.ProcProducto(producto, idSucursal, _rutaActual, statusSucursalProducto);
                    #endregion
                    break;
                case @"Talle":
                    Talle talles = BaseUtil.MapProperties<Talle>(nombreEntidad, articulo);

                    orquestador.ProcTalle(talles, idSucursal);
                    break;
                case @"Color":
                    Color colores = BaseUtil.MapProperties<Color>(nombreEntidad, articulo);

                    orquestador.ProcColor(colores, idSucursal);
                    break;
                case @"Material":
                    Material materiales = BaseUtil.MapProperties<Material>(nombreEntidad, articulo);

                    orquestador.ProcMaterial(materiales, idSucursal);
                    break;
                case @"Proveedor":
                    Proveedor proveedor = BaseUtil.MapProperties<Proveedor>(nombreEntidad, articulo);

                    orquestador.ProcProveedor(proveedor, idSucursal);
                    break;
                case @"Facturacion":
                    //leo todo lo de la factura y luego agrego los detalles
                    FacturaCompraVO factura = BaseUtil.MapProperties<FacturaCompraVO>(nombreEntidad, articulo);

                    // Both lists start empty so a purchase invoice with no detail lines is still
                    // processed.
                    factura.Productos = new List<IngresoProductoVO>();
                    factura.Percepciones = new List<FacturaPercepcionVO>();

                    // Detail lines are read from the caller's reader, so they are consumed here
                    // and the import loop doesn't see them.
                    articulo = strReader.ReadLine();

                    while (articulo != null)
                    {
                        // A line that is exactly "</Entity>" ends the invoice; end of text also
                        // ends it.
                        if (articulo == @"</Entity>")
                            break;

                        if (articulo.Trim().Length > 0)
                        {
                            // Lines containing "Facturacion-Percepcion" become perceptions; every
                            // other non-blank line is mapped as a product.
                            if (articulo.Contains("Facturacion-Percepcion"))
                                factura.Percepciones.Add(BaseUtil.MapProperties<FacturaPercepcionVO>("Facturacion-Percepcion", articulo));
                            else
                                factura.Productos.Add(BaseUtil.MapProperties<IngresoProductoVO>("Facturacion-Producto", articulo));
                        }

                        articulo = strReader.ReadLine();
                    }


                    // Called once, after all detail lines are collected.
                    orquestador.ProcFacturaCompra(factura, idSucursal);

                    break;
                case @"Transferencia":
                    // A transfer is processed even without a numeric id.
                    TransferenciaProdVO transfer = BaseUtil.MapProperties<TransferenciaProdVO>(nombreEntidad, articulo);

                    BaseUtil.LogText(@"Archivo de transferencia actual --> " + transfer.codigo + @"(Hora: " + DateTime.Now.ToString(@"dd/MM/yyyy hh:mm:ss"), false);

                    // The global user comes from the transfer only when the transfer names one and
                    // no user is set yet.
                    if (!string.IsNullOrEmpty(transfer.usuario) && transfer.idUsuario > 0 && Global.Usuario == null)
                        Global.Usuario = new Usuario { id = transfer.idUsuario, nombreUsuario = transfer.usuario };

                    // Origin is checked first: this branch as origin goes to
                    // ProcTransferenciaStock, as destination to ProcTransferenciaStockCoordinada.
                    // A transfer naming this branch as both takes the origin path. One naming
                    // neither is only logged.
                    if (transfer.sucursalOrigen == Cache.Configuraciones.nroSucursal)
                        orquestador.ProcTransferenciaStock(transfer, rutaBaseDropbox, _rutaActual);
                    else if (transfer.sucursalDestino == Cache.Configuraciones.nroSucursal)
                        orquestador.ProcTransferenciaStockCoordinada(transfer, rutaBaseDropbox, _rutaActual);
                    else
                        BaseUtil.LogText(string.Format("La transferencia no tiene posee las sucursales necesarias para esta, sucursal origen: {0} - sucursal destino: {1} - nroSucursal Software: {2}", transfer.sucursalOrigen, transfer.sucursalDestino, Cache.Configuraciones.nroSucursal), false);

                    // After the transfer, a fixed fallback user is set if there is still none.
                    if (Global.Usuario == null)
                        Global.Usuario = new Usuario { id = 19, nombreUsuario = "operador " };

                    break;
                case @"Cliente":
                    Cliente cliente = BaseUtil.MapProperties<Cliente>(nombreEntidad, articulo);
                    orquestador.ProcCliente(cliente, idSucursal);
                    break;
                case @"ListaPrecios":
                    Precios_ListaPrecios producListaPrecios = BaseUtil.MapProperties<Precios_ListaPrecios>(nombreEntidad, articulo);

                    StatusSucursalesProductos statusSucursalProductoListaP = new StatusSucursalesProductos
                        {
                            ProdSucId = producListaPrecios.prodSucId,
                            Codigo = producListaPrecios.codigo,
                            Producto = producListaPrecios.descripcion,
                            Fecha = DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss"),
                            SucursalOrigen = producListaPrecios.sucursalOrigen,
                            Log = @"<Entity>" + idSucursal.ToString() + Environment.NewLine,
                            Linea = articulo,
                            Estado = @"Procesado"
                        };

                    Cache.LogSucursales.Add(statusSucursalProductoListaP);

                    orquestador.ProcListaDePrecios(producListaPrecios);
                    break;
                case @"AperturaCaja":
                    Caja caja = BaseUtil.MapProperties<Caja>(nombreEntidad, articulo);
                    orquestador.ProcCajaGrande(caja);
                    break;
                case @"AnulacionFactura":
                    FacturaVO facturaVO = BaseUtil.MapProperties<FacturaVO>(nombreEntidad, articulo);
                    orquestador.AnularFactura(facturaVO);
                    break;
            }
        }

        /// <summary>
        /// Runs every 30 minutes when branches are enabled. It trims the branch log folder to the
        /// 50 newest files. Then it copies today's files matching
        /// ServicioNotificaciones.mainFileName from the local log folder into that folder when they
        /// are missing there or newer.
        /// </summary>
        private void RealizarInformeQuincenal()
        {
            try
            {
                // Branches disabled: nothing is done.
                if (!Sucursales.Habilitado)
                    return;

                var carpetaSucursal = Path.Combine(Cache.Configuraciones.dropbox, ServicioNotificaciones.CarpetaBase, ServicioNotificaciones.carpetaBaseLog, Cache.Configuraciones.nroSucursal);

                if (!Directory.Exists(carpetaSucursal))
                    Directory.CreateDirectory(carpetaSucursal);

                FileInfo[] infoArchivos = new DirectoryInfo(carpetaSucursal).GetFiles();

                // Example: with 53 files the 50 newest are kept and the 3 oldest deleted; with
                // exactly 50 nothing is removed.
                if (infoArchivos.Count() >= 50)
                {
                    // Newest first by last write time.
                    var files = infoArchivos.OrderByDescending(p => p.LastWriteTime).Take(50);

                    // Contains compares the same FileInfo objects from infoArchivos, so every file
                    // outside the newest 50 is matched and deleted.
                    foreach (FileInfo file in infoArchivos.Where(file => !files.Contains(file)))
                        File.Delete(file.FullName);
                    
                }

                DirectoryInfo infoDrop =
                new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

                // The local log folder sits beside the billing directory, under the parent of the
                // assembly folder; if it is missing, GetFiles throws and the catch logs it.
                DirectoryInfo infoDropBox =
                    new DirectoryInfo(Path.Combine(infoDrop.Parent.FullName, ServicioNotificaciones.carpetaBaseLog));

                // mainFileName is a format pattern filled with today's date in "dd-MM-yyyy" to
                // select today's files.
                string patron = ServicioNotificaciones.mainFileName;
                DateTime hoy = DateTime.Today;
                string mesAño = hoy.ToString("dd-MM-yyyy");

                foreach (FileInfo infoArchivo in infoDropBox.GetFiles(string.Format(patron, mesAño)))
                {
                    string pathArchivo = Path.Combine(carpetaSucursal, infoArchivo.Name);

                    bool existeArchivoSucursal = File.Exists(pathArchivo);

                    // A file is copied only when it is missing in the branch log folder or the
                    // local copy was written later; Copy overwrites.
                    if (!existeArchivoSucursal || (existeArchivoSucursal && infoArchivo.LastWriteTime > new FileInfo(pathArchivo).LastWriteTime))
                        File.Copy(infoArchivo.FullName, pathArchivo, true);
                }

            }
            catch (Exception ex)
            {
                BaseUtil.LogText("ERROR AL ACTUALIZAR INFORME", false);
                BaseUtil.LogException(ex);
            }
        }

        #endregion

        #region codigo agrupado de facturacion

        /// <summary>
        /// Half-hourly UI-thread tick used when the notifications service is off; it repeats the
        /// constructor's trace-flag calls. Errors are logged.
        /// </summary>
        private void ObtenerHora_Tick(object sender, EventArgs e)
        {
            try
            {
                // The settings check runs again on every tick, so the first call follows the
                // current configuration.
                if (!Cache.Configuraciones.ServicioNotificaciones)
                    ActualizarConnectionStrings(@"USE master; DBCC TRACEON (3604);  DBCC TRACEON (1117,-1); DBCC TRACEON (1118,-1);", @"USE master; DBCC TRACEON (3604);  DBCC TRACEON (1117,-1); DBCC TRACEON (1118,-1);");
                  

                // The second call is made only while BaseUtil.SQLServer is set; the "PGC" check
                // adds two more trace-flag commands, as in the constructor.
                if (!string.IsNullOrWhiteSpace(BaseUtil.SQLServer))
                {
                    string actualizarTraceFlagSql = @"USE master; dbcc traceon (-1);";

                    if (BaseUtil.SQLServer.ToUpper().Contains("PGC"))
                        actualizarTraceFlagSql = actualizarTraceFlagSql + "DBCC TRACEON (1117,-1); DBCC TRACEON (1118,-1);";


                    ActualizarConnectionStrings(actualizarTraceFlagSql, actualizarTraceFlagSql);
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        #region Codigo envio emails

        /// <summary>
        /// Thin wrapper; EnviarEmail both sends the mail and stores its local copy.
        /// </summary>
        private void EnviarYGuardarEmail()
        {
            EnviarEmail();
        }

        /// <summary>
        /// Daily report: when email is enabled and the daily option is on, the EnvioSemanal.txt
        /// template is filled with today's figures and sent to the configured accounts. A copy of
        /// the HTML is saved under InformesEmail. Errors are logged only.
        /// </summary>
        private void EnviarEmail()
        {
            try
            {
                DateTime hoy = DateTime.Today;

                // All three conditions are needed.
                if (Cache.Configuraciones != null && Cache.ConfiguracionEmails.emailHabilitado && Cache.ConfiguracionEmails.emailDiario)
                {
                    string tituloSucursal = string.Empty;

                    if (Sucursales.Habilitado)
                        tituloSucursal = string.Format("", Sucursales.ObtenerSucursalActualNombre());

                    // The template is read from the folder of the executing assembly; a missing
                    // template throws and is logged.
                    using (StreamReader objReader = File.OpenText(GetPathToNotificacion("EnvioSemanal.txt")))
                    {
                        // Each placeholder is replaced in turn by an HTML fragment or plain text;
                        // each data call runs its own query for today only.
                        string cuerpo = objReader.ReadToEnd().
                            Replace("<DatetimeNow/>", ObtenerFecha()).
                            Replace("<NombreSucursal/>", Sucursales.Habilitado ? Sucursales.ObtenerSucursalActualNombre() + " - " : string.Empty).
                            Replace("<Ventas/>", ObtenerDatosVentas(hoy, hoy)).
                            Replace("<Ganancia/>", ObtenerDatosGanancias(hoy, hoy)).
                            Replace("<VentaProducto/>", ObtenerDatosVentasProductos(hoy, hoy)).
                            Replace("<VentasUsuario/>", ObtenerDatosVentasUsuarios(hoy, hoy)).
                            Replace("<VentaCategoria/>", ObtenerDatosVentasCategorias(hoy, hoy)).
                            Replace("<DeudaCliente/>", ObtenerDatosDeudaClientes(hoy, hoy)).
                            Replace("<Titulo/>", "").
                            Replace("<CabeceraTitulo1/>", "Fecha").
                            Replace("<CabeceraTitulo2/>", "Importe").
                            Replace("<CabeceraTitulo3/>", "").
                            Replace("<CabeceraTitulo4/>", "").
                            Replace("<CabeceraTitulo5/>", "").
                            Replace("<CabeceraTitulo6/>", "");

                        // The same body that is sent is saved below.
                        EmailHelper.SendEmail(new Email
                        {
                            FriendlyFrom = "Envíos Semanales",
                            AddressesTo = Cache.ConfiguracionEmails.emailCuentas,
                            HtmlMessage = cuerpo,
                            Subject = EmailHelper.Subject("" + tituloSucursal)
                        });

                        // Saved under a name made from the current time and the title.
                        File.WriteAllText(GuardarNotificacionEnLocal("" + tituloSucursal), cuerpo);
                    }
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Sends the reports when the signal time is inside the configured minute. The daily mail
        /// always goes then, the weekly one on the configured weekday, the monthly one on the last
        /// day of the month.
        /// </summary>
        private void EnviarEmails(DateTime horaActual)
        {
            try
            {
                // emailUltimoHorario is "hours:minutes"; int.Parse throws on anything else, and
                // the catch logs it.
                string[] horaFinal = Cache.ConfiguracionEmails.emailUltimoHorario.Split(':');

                DateTime now = DateTime.Today;
                now = now.AddHours(int.Parse(horaFinal[0]));
                // Example: "21:30" gives today at 21:30:00.
                DateTime horario = now.AddMinutes(int.Parse(horaFinal[1]));

                // Both bounds are strict, so the window is 21:30:00 to 21:30:59; ticks come every
                // 60 s, so at most one tick lands in it per day.
                if (horaActual > horario && horaActual < horario.AddSeconds(59))
                {
                    EnviarYGuardarEmail();

                    // The weekly mail goes when the weekday equals emailUltimoDiaSemana.
                    if (horaActual.DayOfWeek == Cache.ConfiguracionEmails.emailUltimoDiaSemana)
                        EnviarYGuardarEmailEnviosSemanales();

                    // Last day of the month: in a 30-day month the monthly mail goes on day 30.
                    if (horaActual.Day == DateTime.DaysInMonth(horaActual.Year, horaActual.Month))
                        EnviarYGuardarEmailMensual();

                    Thread.Sleep(_segundosAProductosDB);
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Thin wrapper for the weekly mail.
        /// </summary>
        private void EnviarYGuardarEmailEnviosSemanales()
        {
            EnviarEmailEnviosSemanales();
        }

        /// <summary>
        /// Thin wrapper for the monthly mail.
        /// </summary>
        private void EnviarYGuardarEmailMensual()
        {
            EnviarEmailMensual();
        }

        /// <summary>
        /// Weekly report: like EnviarEmail but gated by emailSemanal and covering the seven days
        /// from six days ago through today.
        /// </summary>
        private void EnviarEmailEnviosSemanales()
        {
            try
            {
                if (Cache.Configuraciones != null && Cache.ConfiguracionEmails.emailHabilitado && Cache.ConfiguracionEmails.emailSemanal)
                {
                    string tituloSucursal = string.Empty;

                    if (Sucursales.Habilitado)
                        tituloSucursal = string.Format("", Sucursales.ObtenerSucursalActualNombre());

                    using (StreamReader objReader = File.OpenText(GetPathToNotificacion("EnvioSemanal.txt")))
                    {
                        // AddDays(-6) through Today covers seven calendar days including today.
                        string cuerpo = objReader.ReadToEnd().
                            Replace("<DatetimeNow/>", ObtenerFecha()).
                            Replace("<NombreSucursal/>", Sucursales.Habilitado ? Sucursales.ObtenerSucursalActualNombre() + " - " : string.Empty).
                            Replace("<Ventas/>", ObtenerDatosVentas(DateTime.Today.AddDays(-6), DateTime.Today)).
                            Replace("<Ganancia/>", ObtenerDatosGanancias(DateTime.Today.AddDays(-6), DateTime.Today)).
                            Replace("<VentaProducto/>", ObtenerDatosVentasProductos(DateTime.Today.AddDays(-6), DateTime.Today)).
                            Replace("<VentasUsuario/>", ObtenerDatosVentasUsuarios(DateTime.Today.AddDays(-6), DateTime.Today)).
                            Replace("<VentaCategoria/>", ObtenerDatosVentasCategorias(DateTime.Today.AddDays(-6), DateTime.Today)).
                            Replace("<DeudaCliente/>", ObtenerDatosDeudaClientes(DateTime.Today.AddDays(-6), DateTime.Today)).
                            Replace("<Titulo/>", "Envíos Semanales").
                            Replace("<CabeceraTitulo1/>", "Fecha").
                            Replace("<CabeceraTitulo2/>", "Importe").
                            Replace("<CabeceraTitulo3/>", "").
                            Replace("<CabeceraTitulo4/>", "").
                            Replace("<CabeceraTitulo5/>", "").
                            Replace("<CabeceraTitulo6/>", "");

                        EmailHelper.SendEmail(new Email
                        {
                            FriendlyFrom = "Envíos Semanales",
                            AddressesTo = Cache.ConfiguracionEmails.emailCuentas,
                            HtmlMessage = cuerpo,
                            Subject = EmailHelper.Subject("Envío Semanal " + tituloSucursal)
                        });

                        File.WriteAllText(GuardarNotificacionEnLocal("Envío Semanal " + tituloSucursal), cuerpo);
                    }
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Monthly report: gated by emailMensual and covering the first of the month through today,
        /// with the same template.
        /// </summary>
        private void EnviarEmailMensual()
        {
            try
            {
                if (Cache.Configuraciones != null && Cache.ConfiguracionEmails.emailHabilitado && Cache.ConfiguracionEmails.emailMensual)
                {
                    string tituloSucursal = string.Empty;

                    if (Sucursales.Habilitado)
                        tituloSucursal = string.Format("", Sucursales.ObtenerSucursalActualNombre());

                    using (StreamReader objReader = File.OpenText(GetPathToNotificacion("EnvioSemanal.txt")))
                    {
                        // First day of the current month; on day 1 the range is just today.
                        DateTime inicioMes = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

                        string cuerpo = objReader.ReadToEnd().
                            Replace("<DatetimeNow/>", ObtenerFecha()).
                            Replace("<NombreSucursal/>", Sucursales.Habilitado ? Sucursales.ObtenerSucursalActualNombre() + " - " : string.Empty).
                            Replace("<Ventas/>", ObtenerDatosVentas(inicioMes, DateTime.Today)).
                            Replace("<Ganancia/>", ObtenerDatosGanancias(inicioMes, DateTime.Today)).
                            Replace("<VentaProducto/>", ObtenerDatosVentasProductos(inicioMes, DateTime.Today)).
                            Replace("<VentasUsuario/>", ObtenerDatosVentasUsuarios(inicioMes, DateTime.Today)).
                            Replace("<VentaCategoria/>", ObtenerDatosVentasCategorias(inicioMes, DateTime.Today)).
                            Replace("<DeudaCliente/>", ObtenerDatosDeudaClientes(inicioMes, DateTime.Today)).
                            Replace("<Titulo/>", "").
                            Replace("<CabeceraTitulo1/>", "Fecha").
                            Replace("<CabeceraTitulo2/>", "Importe").
                            Replace("<CabeceraTitulo3/>", "").
                            Replace("<CabeceraTitulo4/>", "").
                            Replace("<CabeceraTitulo5/>", "").
                            Replace("<CabeceraTitulo6/>", "");

                        EmailHelper.SendEmail(new Email
                        {
                            FriendlyFrom = "Envíos Semanales",
                            AddressesTo = Cache.ConfiguracionEmails.emailCuentas,
                            HtmlMessage = cuerpo,
                            Subject = EmailHelper.Subject("" + tituloSucursal)
                        });

                        File.WriteAllText(GuardarNotificacionEnLocal("" + tituloSucursal), cuerpo);
                    }
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        private string GetPathToNotificacion(string file)
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase.Replace(@"file:///", string.Empty)), file + "");
        }

        /// <summary>
        /// Report timestamp with day/month/year and a 12-hour clock.
        /// </summary>
        private string ObtenerFecha()
        {
            return DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss");
        }

        /// <summary>
        /// Today's big-cash movements as HTML rows: date, description, in, out and balance in
        /// currency format. With no movements, a plain sentence is returned instead.
        /// </summary>
        private string ObtenerEstadoCuentaBancos()
        {
            List<Caja> movimientosBancos = new OrquestadorCaja().ListarMovimientosCajaGrande(DateTime.Today, DateTime.Today).Valores;

            // Null or empty results both give the sentence.
            if (movimientosBancos == null || movimientosBancos.Count == 0)
                return "No existen movimientos en el Estado de Bancos.";

            // The header cells and the closing tag are written here; the opening table tag is not.
            StringBuilder msj = new StringBuilder("<th><h4><b>Fecha</th><th>Detalle</th><th>Ing</th><th>Egr</th><th>Saldo</th>");

            foreach (Caja caja in movimientosBancos)
            {
                msj.Append("<tr>");
                msj.Append(string.Format("<td>{0}</td>", caja.fecha.ToString("dd/MM/yyyy")));
                msj.Append(string.Format("<td>{0}</td>", caja.descripcion));
                msj.Append(string.Format("<td>{0}</td>", caja.ingreso));
                msj.Append(string.Format("<td>{0}</td>", caja.egreso));
                msj.Append(string.Format("<td>{0}</td>", caja.saldo.ToString("C")));
                msj.Append("</tr>");
            }

            msj.Append("</table>");

            return msj.ToString();
        }

        /// <summary>
        /// Today's petty-cash movements as HTML. Each invoice becomes one row per product line plus
        /// rows for general discounts. Any other movement becomes one row. A summary row with the
        /// previous amount and balance is added when an invoice movement is followed by one with a
        /// different description.
        /// </summary>
        private string ObtenerEstadoCuentaCajaChica()
        {
            StringBuilder msj = new StringBuilder(@"<th><h4><b>Fecha</th><th>Detalle</th><th>Ing</th><th>Egr</th><th>Saldo</th><th>Cliente/Vendedor</th><th>Unidades</th><th>Producto</th><th>Importe/Saldo Pendiente</th>");

            OrquestadorEstrategias op = new OrquestadorEstrategias();

            List<Venta> movimientosCajaChica = op.ObtenerMovimientosCajaChica(DateTime.Today, DateTime.Today);

            if (movimientosCajaChica == null || movimientosCajaChica.Count == 0)
                return "No existen movimientos en el Estado de Caja Chica.";

            // Invoice ids are de-duplicated so details and discounts are fetched in one query
            // each.
            List<int> identificadoresFacturas = movimientosCajaChica.Select(m => m.IdFactura).Distinct().ToList();

            List<Venta> detallesVentas = op.ObtenerMovimientosCajaChicaDetalles(identificadoresFacturas);

            List<Venta> descuentosGenerales = op.ObtenerDescuentosGeneralesFacturas(identificadoresFacturas);

            // These four values carry the previous movement into the next iteration for the
            // summary row.
            bool rowEsFactura = false;
            string descripcionLast = string.Empty;
            decimal importeAnt = 0;
            decimal saldoAnt = 0;

            foreach (Venta caja in movimientosCajaChica)
            {
                // The summary row shows the previous movement's amount and balance, not the
                // current one's.
                if (rowEsFactura && descripcionLast != caja.Descripcion)
                {
                    msj.Append("<tr>");
                    msj.Append(string.Format("<td>{0}</td>", "-"));
                    msj.Append(string.Format("<td>{0}</td>", "-"));
                    msj.Append(string.Format("<td>{0}</td>", "Monto"));
                    msj.Append(string.Format("<td>{0}</td>", importeAnt.ToString("C")));
                    msj.Append(string.Format("<td>{0}</td>", "-"));
                    msj.Append(string.Format("<td>{0}</td>", "-"));
                    msj.Append(string.Format("<td>{0}</td>", "-"));
                    msj.Append(string.Format("<td>{0}</td>", saldoAnt.ToString("C")));
                    msj.Append("</tr>");
                }

                // An invoice id above zero means the movement is an invoice.
                if (caja.IdFactura > 0)
                {
                    int index = 0;

                    foreach (Venta detalle in detallesVentas.Where(dv => dv.IdFactura == caja.IdFactura))
                    {
                        msj.Append("<tr>");
                        // Only the first detail row shows date, code, type and seller; later rows
                        // show "-".
                        msj.Append(string.Format("<td>{0}</td>", index == 0 ? caja.FechaDate.ToString(BaseUtil.FormatoFechaSegundos) : "-"));
                        msj.Append(string.Format("<td>{0}</td>", index == 0 ? caja.Codigo : "-"));
                        // The type is "C.C." when the code contains "C.C.", otherwise "CN".
                        msj.Append(string.Format("<td>{0}</td>", index == 0 ? caja.Codigo.Contains("C.C.") ? "C.C." : "CN" : "-"));
                        msj.Append(string.Format("<td>{0}</td>", detalle.ImporteProducto.ToString("C")));
                        msj.Append(string.Format("<td>{0}</td>", index == 0 ? caja.Vendedor : "-"));
                        msj.Append(string.Format("<td>{0}</td>", detalle.Unidades));
                        msj.Append(string.Format("<td>{0}</td>", detalle.Producto));
                        msj.Append(string.Format("<td>{0}</td>", "-"));
                        msj.Append("</tr>");

                        index++;
                    }

                    // General discounts for the same invoice follow its product rows.
                    foreach (Venta detalle in descuentosGenerales.Where(dv => dv.IdFactura == caja.IdFactura))
                    {
                        msj.Append("<tr>");
                        msj.Append(string.Format("<td>{0}</td>", "-"));
                        msj.Append(string.Format("<td>{0}</td>", "-"));
                        msj.Append(string.Format("<td>{0}</td>", detalle.Nombre));
                        msj.Append(string.Format("<td>{0}</td>", detalle.ImporteProducto.ToString("C")));
                        msj.Append(string.Format("<td>{0}</td>", "-"));
                        msj.Append(string.Format("<td>{0}</td>", "-"));
                        msj.Append(string.Format("<td>{0}</td>", "-"));
                        msj.Append(string.Format("<td>{0}</td>", "-"));
                        msj.Append("</tr>");
                    }
                }
                else
                {
                    // Non-invoice movement: one row with the type name and description.
                    msj.Append("<tr>");
                    msj.Append(string.Format("<td>{0}</td>", caja.FechaDate.ToString(BaseUtil.FormatoFechaSegundos)));
                    msj.Append(string.Format("<td>{0}</td>", "-"));
                    msj.Append(string.Format("<td>{0}<br>{1}</td>", ObtenerTipoCaja(caja.IdTipoCaja), caja.Descripcion));
                    // For an "Apertura" description the balance is shown in the amount column;
                    // otherwise the amount.
                    msj.Append(string.Format("<td>{0}</td>", caja.Descripcion.Contains("Apertura") ? caja.Saldo.ToString("C") : caja.Importe.ToString("C")));
                    msj.Append(string.Format("<td>{0}</td>", caja.Vendedor));
                    msj.Append(string.Format("<td>{0}</td>", "-"));
                    msj.Append(string.Format("<td>{0}</td>", "-"));
                    msj.Append(string.Format("<td>{0}</td>", caja.Saldo.ToString("C")));
                    msj.Append("</tr>");
                }

                // Saved after the rows so the next iteration can decide on a summary row.
                rowEsFactura = caja.IdFactura > 0;
                descripcionLast = caja.Descripcion;
                importeAnt = caja.Importe;
                saldoAnt = caja.Saldo;
            }

            msj.Append("</table>");

            return msj.ToString();
        }

        /// <summary>
        /// Maps 1 to "Ingreso" and 2 to "Egreso"; any other value gives an empty string.
        /// </summary>
        private string ObtenerTipoCaja(int tipo)
        {
            switch (tipo)
            {
                case 1:
                    return "Ingreso";
                case 2:
                    return "Egreso";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Today's customer account movements as HTML rows: customer, date, detail, invoice number
        /// if any, amount and balance.
        /// </summary>
        private string ObtenerEstadoCuentaCliente()
        {
            List<CtaCte> movimientosClientes = new OrquestadorCtaCte().ListarMovimientosClientes(DateTime.Today, DateTime.Today).Valores;

            if (movimientosClientes == null || movimientosClientes.Count == 0)
                return "No existen movimientos en el Estado de Cuenta Corriente de los Clientes.";

            StringBuilder msj = new StringBuilder("<th><h4><b>Cliente</th><th>Fecha</th><th>Detalle</th><th>Nro Factura</th><th>Importe</th><th>Saldo Debitado</th>");

            foreach (CtaCte ctaCorriente in movimientosClientes)
            {
                msj.Append("<tr>");
                msj.Append(string.Format("<td>{0}</td>", ctaCorriente.Cliente.razonSocial));
                msj.Append(string.Format("<td>{0}</td>", ctaCorriente.fecha.ToString("dd/MM/yyyy")));
                msj.Append(string.Format("<td>{0}</td>", ctaCorriente.descripcion));
                msj.Append(string.Format("<td>{0}</td>", ctaCorriente.Factura != null ? ctaCorriente.Factura.numero : string.Empty));
                msj.Append(string.Format("<td>{0}</td>", ctaCorriente.importe.ToString("C")));
                msj.Append(string.Format("<td>{0}</td>", ctaCorriente.saldo.ToString("C")));
                msj.Append("</tr>");
            }

            msj.Append("</table>");

            return msj.ToString();
        }

        /// <summary>
        /// Today's supplier account movements as HTML rows, the same layout as the customer table.
        /// </summary>
        private string ObtenerEstadoCuentaProveedor()
        {
            List<CtaCteProveedor> movimientosClientes = new OrquestadorCtaCte().ListarMovimientosProveedores(DateTime.Today, DateTime.Today).Valores;

            if (movimientosClientes == null || movimientosClientes.Count == 0)
                return "No existen movimientos en el Estado de Cuenta Corriente de los Proveedores.";

            StringBuilder msj = new StringBuilder("<th><h4><b>Proveedor</th><th>Fecha</th><th>Detalle</th><th>Nro Factura</th><th>Importe</th><th>Saldo Creditado</th>");

            foreach (CtaCteProveedor ctaCorriente in movimientosClientes)
            {
                msj.Append("<tr>");
                msj.Append(string.Format("<td>{0}</td>", ctaCorriente.Proveedor.razonSocial));
                msj.Append(string.Format("<td>{0}</td>", ctaCorriente.fecha.ToString("dd/MM/yyyy")));
                msj.Append(string.Format("<td>{0}</td>", ctaCorriente.descripcion));
                msj.Append(string.Format("<td>{0}</td>", ctaCorriente.FacturaCompra != null ? ctaCorriente.FacturaCompra.numero : string.Empty));
                msj.Append(string.Format("<td>{0}</td>", ctaCorriente.importe.ToString("C")));
                msj.Append(string.Format("<td>{0}</td>", ctaCorriente.saldo.ToString("C")));
                msj.Append("</tr>");
            }

            msj.Append("</table>");

            return msj.ToString();
        }

        /// <summary>
        /// Today's purchase invoices as HTML rows.
        /// </summary>
        private string ObtenerFacturasCompras()
        {
            List<FacturaCompra> facturas = new OrquestadorCompra().ObtenerFacturasCompraProveedores(DateTime.Today, DateTime.Today);

            if (facturas == null || facturas.Count == 0)
                return "No existen movimientos de Compras.";

            StringBuilder msj = new StringBuilder("<th><h4><b>Proveedor</th><th>Fecha</th><th>Nro Factura</th><th>Total</th>");

            foreach (FacturaCompra factura in facturas)
            {
                msj.Append("<tr>");
                msj.Append(string.Format("<td>{0}</td>", factura.Proveedor.razonSocial));
                msj.Append(string.Format("<td>{0}</td>", factura.fecha.ToString("dd/MM/yyyy")));
                msj.Append(string.Format("<td>{0}</td>", factura.numero));
                // The total is the sum of the invoice's Compra totals.
                msj.Append(string.Format("<td>{0}</td>", factura.Compra.Sum(c => c.total).ToString("C")));
                msj.Append("</tr>");
            }

            msj.Append("</table>");

            return msj.ToString();
        }

        /// <summary>
        /// Today's credit notes as HTML rows: date, number and total.
        /// </summary>
        private string ObtenerNotaCreditosFacturas()
        {
            List<Factura> ncs = new OrquestadorFacturacion().ObtenerNCs(DateTime.Today, DateTime.Today).Valores;

            if (ncs == null || ncs.Count == 0)
                return "No existen Notas de Crédito.";

            StringBuilder msj = new StringBuilder("<th><h4><b>Fecha</th><th>Nro Nota de Crédito</th><th>Importe</th>");

            foreach (Factura nc in ncs)
            {
                msj.Append("<tr>");
                msj.Append(string.Format("<td>{0}</td>", nc.fecha.ToString("dd/MM/yyyy")));
                msj.Append(string.Format("<td>{0}</td>", nc.numero));
                msj.Append(string.Format("<td>{0}</td>", nc.total.ToString("C")));
                msj.Append("</tr>");
            }

            msj.Append("</table>");

            return msj.ToString();
        }

        /// <summary>
        /// Today's invoices from ObtenerFacturasDto as HTML rows with invoice total and discount
        /// total.
        /// </summary>
        private string ObtenerFacturasConDescuentos()
        {
            List<FacturaVO> facturas = new OrquestadorFacturacion().ObtenerFacturasDto(DateTime.Today, DateTime.Today);

            if (facturas == null || facturas.Count == 0)
                return "No existen movimientos con Descuentos.";

            StringBuilder msj = new StringBuilder("<th><h4><b>Fecha</th><th>Nro Factura</th><th>Total Factura</th><th>Total Descuento</th>");

            foreach (FacturaVO factura in facturas)
            {
                msj.Append("<tr>");
                msj.Append(string.Format("<td>{0}</td>", factura.fecha.ToString("dd/MM/yyyy")));
                msj.Append(string.Format("<td>{0}</td>", factura.numero));
                msj.Append(string.Format("<td>{0}</td>", factura.total.ToString("C")));
                msj.Append(string.Format("<td>{0}</td>", factura.TotalDto.ToString("C")));

                msj.Append("</tr>");
            }

            msj.Append("</table>");

            return msj.ToString();
        }

        /// <summary>
        /// Cancelled invoices from ObtenerFacturasAnuladas(0) as HTML rows, with the user who
        /// cancelled each.
        /// </summary>
        private string ObtenerFacturasAnuladas()
        {
            OrquestadorEstrategias orquestador = new OrquestadorEstrategias();

            List<FacturaAnulada> facturasAnuladas = orquestador.ObtenerFacturasAnuladas(0).Valores;

            if (facturasAnuladas == null || facturasAnuladas.Count == 0)
                return "No existen Facturas Anuladas.";

            StringBuilder msj = new StringBuilder("<th><h4><b>Fecha</th><th>Nro Factura</th><th>Importe Total</th><th>Usuario que anuló la factura</th>");

            foreach (FacturaAnulada fact in facturasAnuladas)
            {
                msj.Append("<tr>");
                msj.Append(string.Format("<td>{0}</td>", fact.Factura.fecha.ToString("dd/MM/yyyy")));
                msj.Append(string.Format("<td>{0}</td>", fact.Factura.numero));
                msj.Append(string.Format("<td>{0}</td>", fact.Factura.total.ToString("C")));
                msj.Append(string.Format("<td>{0}</td>", fact.UsuarioAnula.nombre));
                msj.Append("</tr>");
            }

            msj.Append("</table>");

            return msj.ToString();
        }

        /// <summary>
        /// Sales in the range, one row per entry with date and amount, then a totals row with the
        /// sum of Importe.
        /// </summary>
        private string ObtenerDatosVentas(DateTime from, DateTime to)
        {
            List<Venta> ventaDiarias = new OrquestadorEstrategias().ObtenerVentas(from, to, true).Valores;

            // No sales gives a plain sentence instead of a table.
            if (ventaDiarias == null || ventaDiarias.Count == 0)
                return "No existen movimientos con Ventas.";

            StringBuilder msj = new StringBuilder("<th><h4><b>Fecha</th><th>Importe</th>");

            foreach (Venta vd in ventaDiarias)
            {
                msj.Append("<tr>");
                msj.Append(string.Format("<td>{0}</td>", vd.Fecha));
                msj.Append(string.Format("<td>{0}</td>", vd.Importe));
                msj.Append("</tr>");
            }

            // The totals row sums every listed Importe.
            msj.Append("<tr>");
            msj.Append("<td><h4><b>Totales:</h4></b></td>");
            msj.Append(string.Format("<td>{0}</td>", ventaDiarias.Sum(v => v.Importe)));
            msj.Append("</tr>");
            msj.Append("</table>");

            return msj.ToString();
        }

        /// <summary>
        /// Sales per category in the range plus a deposits row from ObtenerSenias, then a total.
        /// </summary>
        private string ObtenerDatosVentasCategorias(DateTime from, DateTime to)
        {
            List<Venta> ventaDiarias = new OrquestadorEstrategias().ObtenerVentasCategoriaSinSenia(from, to).Valores;

            // The check comes before deposits are added, so a range with no category sales shows
            // the sentence even if deposits exist.
            if (ventaDiarias == null || ventaDiarias.Count == 0)
                return "No existen movimientos con Ventas.";

            // The deposits entry is added as one more row and counted in the total.
            ventaDiarias.Add(new OrquestadorEstrategias().ObtenerSenias(from, to));

            StringBuilder msj = new StringBuilder("<th><h4><b>Categoría</th><th>Importe</th>");

            decimal importe = 0;

            foreach (Venta vd in ventaDiarias)
            {
                msj.Append("<tr>");
                msj.Append(string.Format("<td>{0}</td>", vd.Categoria));
                msj.Append(string.Format("<td>{0}</td>", vd.Importe));
                msj.Append("</tr>");

                importe += vd.Importe;
            }

            msj.Append("<tr>");
            msj.Append("<td><h4><b>Totales:</h4></b></td>");
            msj.Append(string.Format("<td>{0}</td>", importe));
            msj.Append("</tr>");
            msj.Append("</table>");

            return msj.ToString();
        }

        /// <summary>
        /// Sales per user in the range with a total row.
        /// </summary>
        private string ObtenerDatosVentasUsuarios(DateTime from, DateTime to)
        {
            List<Venta> ventasUsuario = new OrquestadorEstrategias().ObtenerVentasUsuario(from, to).Valores;

            if (ventasUsuario == null || ventasUsuario.Count == 0)
                return "No existen movimientos con Ventas.";

            StringBuilder msj = new StringBuilder("<th><h4><b>USUARIO</th><th>IMPORTE</th>");

            foreach (Venta vd in ventasUsuario)
            {
                msj.Append("<tr>");
                msj.Append(string.Format("<td>{0}</td>", vd.Nombre));
                msj.Append(string.Format("<td>{0}</td>", vd.Importe));
                msj.Append("</tr>");
            }

            msj.Append("<tr>");
            msj.Append("<td><h4><b>Totales:</h4></b></td>");
            msj.Append(string.Format("<td>{0}</td>", ventasUsuario.Sum(v => v.Importe)));
            msj.Append("</tr>");
            msj.Append("</table>");

            return msj.ToString();
        }

        /// <summary>
        /// Sales per product in the range plus a deposits row; each row's amount is Importe +
        /// ImporteProducto + ImporteIVA.
        /// </summary>
        private string ObtenerDatosVentasProductos(DateTime from, DateTime to)
        {
            List<Venta> ventaDiarias = new OrquestadorEstrategias().ObtenerVentasProductoSinSenia(from, to).Valores;

            if (ventaDiarias == null || ventaDiarias.Count == 0)
                return "No existen movimientos con Ventas.";

            // Added only when there are product sales, as in the category table.
            ventaDiarias.Add(new OrquestadorEstrategias().ObtenerSenias(from, to));

            StringBuilder msj = new StringBuilder("<th><h4><b>Código</th><th>Producto</th><th>Importe</th>");

            decimal importe = 0;

            foreach (Venta vd in ventaDiarias)
            {
                msj.Append("<tr>");
                msj.Append(string.Format("<td>{0}</td>", vd.Codigo));
                msj.Append(string.Format("<td>{0}</td>", vd.Producto));
                // A product row carries ImporteProducto and ImporteIVA; the deposits row (ObtenerSenias) carries Importe.
                msj.Append(string.Format("<td>{0}</td>", vd.Importe + vd.ImporteProducto + vd.ImporteIVA));
                msj.Append("</tr>");

                // Example: a product row with ImporteProducto 100, ImporteIVA 21 and Importe 0
                // counts 121; a deposits row with Importe 50 counts 50.
                importe += vd.Importe + vd.ImporteProducto + vd.ImporteIVA;
            }

            msj.Append("<tr>");
            msj.Append("<td><h4><b>Totales:</h4></b></td>");
            msj.Append(string.Format("<td>{0}</td>", importe));
            msj.Append("</tr>");
            msj.Append("</table>");

            return msj.ToString();
        }

        /// <summary>
        /// One-row HTML table with the profit for the range.
        /// </summary>
        private string ObtenerDatosGanancias(DateTime from, DateTime to)
        {
            decimal ganancia = 0;

            List<GananciaVO> gananciasDiarias = new OrquestadorFacturacion().ObtenerGananciaDiaria(from, to);

            // The profit is computed only when the summed Ganancia is above zero; otherwise it
            // stays 0. Example: Ganancia 500 and 300 with Descuentos 50 and 0 gives 750.
            if (gananciasDiarias != null && gananciasDiarias.Count > 0)
                if (gananciasDiarias.Sum(g => g.Ganancia) > 0)
                    ganancia = gananciasDiarias.Sum(g => g.Ganancia - g.Descuentos);

            StringBuilder msj = new StringBuilder("<th><h4><b>Tipo</th><th>Importe</th>");
            // The row and the closing table tag are appended together.
            msj.Append(string.Format("<tr><td>Ganancia</td><td>{0}</td></tr></table>", ganancia));

            return msj.ToString();
        }

        /// <summary>
        /// Customer debts for the range as HTML rows: name, CUIT and amount.
        /// </summary>
        private string ObtenerDatosDeudaClientes(DateTime from, DateTime to)
        {
            List<DeudaVO> deudas = new OrquestadorCtaCte().ListarDeudaClientes(from, to).Valores;

            if (deudas == null || deudas.Count == 0)
                return "No existen deudas a la fecha de los clientes.";

            StringBuilder msj = new StringBuilder("<th><h4><b>Cliente</th><th>CUIT</th><th>Saldo</th>");

            foreach (DeudaVO deuda in deudas)
            {
                msj.Append("<tr>");
                msj.Append(string.Format("<td>{0}</td>", deuda.RazonSocial));
                msj.Append(string.Format("<td>{0}</td>", deuda.CUIT));
                msj.Append(string.Format("<td>{0}</td>", deuda.Monto));
                msj.Append("</tr>");
            }

            msj.Append("</table>");

            return msj.ToString();
        }

        /// <summary>
        /// Builds the path for a saved email copy in InformesEmail beside the billing directory,
        /// creating the folder if missing.
        /// </summary>
        private string GuardarNotificacionEnLocal(string nombre)
        {
            DirectoryInfo info = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            string rutaBase = Path.Combine(info.Parent.FullName, "InformesEmail");

            if (!Directory.Exists(rutaBase))
                Directory.CreateDirectory(rutaBase);

            // The name is "dd-MM-yyyy hh.mm.ss <nombre>.html"; hh is a 12-hour clock with no AM/PM
            // marker.
            return Path.Combine(rutaBase, string.Format(@"{0} {1}.html", DateTime.Now.ToString("dd-MM-yyyy hh.mm.ss"), nombre));
        }

        #endregion

        #endregion
    }
}
