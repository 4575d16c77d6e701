/*
 * Runs a branch's background service: OnStart loads configuration, writes product, category and
 * sales text files and a database backup into the branch folder under the configured shared
 * folder, then starts timers. The timer handlers share lockObject and the processingFiles counter.
 * DataTimerElapsed raises the counter while ProcessSucursalFiles imports at most one StockCentral_
 * file per tick through ReadLineAndProcess, and several handlers skip their work while it is
 * raised. Import progress is kept in two local files and a transaction record, so an interrupted
 * file resumes after its last saved line. ControlDBtimerElapsed also sends daily, weekly and
 * monthly HTML report emails built by the Get* table methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.IO;
using System.Text;
using System.Threading;
using System.Timers;
using System.Reflection;
using ElleVex.Modelo;
using BaseLibrary;
using Dapper;
using System.Data;
using ElleVex.Entities;
using SpreadsheetLight;
using ElleVex.Modelo.Entities.ValueObjects;
using ElleVex.Entities.ValueObjects;
using System.Configuration;
using Timer = System.Timers.Timer;

namespace ElleVex.Notificaciones
{
    public sealed partial class ServicioNotificaciones : ServiceBase
    {
        /// <summary>The branch folders under the shared folder, their logs, the files that carry a
        /// branch's version and description, and the names of its logs.</summary>
        public const string CarpetaBase = "ElleVex";
        public const string carpetaBaseLog = "Logs";
        /// <summary>
        /// Both values are read from StringResources once, when the class is first used.
        /// SaveDescripcion passes these same two keys to StringResources.cg to name the two files
        /// it writes in the branch folder.
        /// </summary>
        public static readonly string mainConnectionString = StringResources.cg(-1435009620);
        public static readonly string puntodeventaConnectionString = StringResources.cg(-1435009634);
        /// <summary>
        /// The trailing asterisk fits a directory search pattern. The prefix matches the workbook
        /// names that CrearLogTransaccionesSucursales saves, with {0} in place of the date stamp.
        /// </summary>
        public const string mainFileName = "Log de procesamiento del {0}*";
        /// <summary>
        /// When the service runs without SQL Server, OnStart points DataDirectory at the path built
        /// from this name. SaveZippedSdfDBInDropBox passes it to BackupSDFDatabase as the database
        /// to back up.
        /// </summary>
        private static readonly string ArchivoSDF = StringResources.cg(-1435010149);
        /// <summary>
        /// ProductoFile and CategoriaFile are recreated in the branch folder by
        /// InformaProductosDeSucursal, with one tab-separated line per product or per category.
        /// </summary>
        private static readonly string ProductoFile = StringResources.cg(-1435010336);
        private static readonly string CategoriaFile = StringResources.cg(-1435010340);
        /// <summary>
        /// ProductosSucursalFile is generated in the parent of the assembly folder by the
        /// CargarProductos methods and then copied to the branch folder by SubirProductosADropBox.
        /// OnStart also builds from it the path that GetRetraso shows in its log message.
        /// </summary>
        private static readonly string ProductosSucursalFile = StringResources.cg(-1435010380);

        /// <summary>
        /// Taken around processingFiles checks, configuration reloads, additions to procesados and
        /// the handling of each import line. System.Timers handlers run on thread-pool threads and
        /// can overlap, so the handlers that reload configuration or import lines take this lock
        /// first.
        /// </summary>
        private object lockObject = new object();
        /// <summary>
        /// Holds the path of the file being imported. ReadLineAndProcess passes it to Procesar for
        /// products and transfers, and it keeps the last path after an import ends.
        /// </summary>
        private string etiquetaLog = string.Empty;
        /// <summary>
        /// Full paths taken by ProcessSucursalFiles during this service run; the list lasts for the
        /// life of the process. At the end of a tick it also decides which files
        /// CrearLogTransaccionesSucursales archives and deletes.
        /// </summary>
        private List<string> procesados = new List<string>();

        /// <summary>
        /// OnStart sets the intervals: dataTimer 20000 ms (20 s), controlDBtimer 60000 ms (1 min),
        /// weeklyBackupTimer 14400000 ms (4 h), reloadConfigTimer 7200000 ms (2 h) and
        /// dailyBackupTimer 1800000 ms (30 min). System.Timers.Timer defaults to AutoReset, so once
        /// started each one keeps firing at its interval.
        /// </summary>
        private Timer dailyBackupTimer;
        private Timer controlDBtimer;
        private Timer reloadConfigTimer;
        private Timer weeklyBackupTimer;
        private Timer dataTimer;
        /// <summary>
        /// Created and started only when Cache.Configuraciones.LVInforme is set. Its interval is
        /// LVinformeMinutos minutes.
        /// </summary>
        private Timer refrescarProductosDeSucursalTimer;
        /// <summary>
        /// Seconds computed by GetRetraso at start. OnStart multiplies it by 1000 for
        /// sucursalesUpdateTimer, and CheckEmailTime passes it to Thread.Sleep after sending
        /// reports.
        /// </summary>
        private int retardo;
        /// <summary>
        /// Its interval depends on the size of a file measured at start, so OnStart creates it
        /// after configuration is loaded rather than together with the other timers.
        /// </summary>
        private Timer sucursalesUpdateTimer;
        /// <summary>
        /// Set in OnStart only when SQL Server is in use, OrquestadorDB.ConectaOK succeeds and the
        /// EntityConnectionStringCentral app setting has a value. While true, OnStart skips
        /// SaveDescripcion and the product file generation. It also starts none of the timers
        /// except refrescarProductosDeSucursalTimer, which depends only on LVInforme.
        /// </summary>
        private bool producir = false;
        /// <summary>
        /// Greater than zero while DataTimerElapsed is importing. The other handlers read it under
        /// lockObject and put off configuration reloads and product regeneration until the import
        /// finishes. It is changed with Interlocked while the lock is also held.
        /// </summary>
        private int processingFiles = 0;
        /// <summary>
        /// Lines read from the reader by ReadLineAndProcess for an Ingreso block.
        /// </summary>
        private int lineasLeidasIngreso = 0;

        public ServicioNotificaciones()
        {
            InitializeComponent();
            // Cache.LogSucursales is the shared list of import status rows that ReadLineAndProcess
            // appends to. It starts empty here, and ProcessSucursalFiles replaces it at the start
            // of each tick.
            Cache.LogSucursales = new List<StatusSucursalesProductos>();
        }

        private void Create()
        {
        }

        /// <summary>
        /// The steps run in order: storage location, timers, model and configuration, then the
        /// files that depend on Cache.Configuraciones paths, then the timer starts. Any exception
        /// is caught and logged, so OnStart returns normally. The steps after the failure,
        /// including the timer starts at the end, do not run.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try
            {
                Create();

                #region Check network or local
                // GetAssemblyDirectory returns the parent of the assembly folder, and ArchivoSDF
                // is combined onto that path.
                var basePath = GetAssemblyDirectory();
                var tempoFile = Path.Combine(basePath, ArchivoSDF.ToString());
                if (!Cache.TieneSQLServer)
                {
                    // Without SQL Server, DataDirectory is set on the AppDomain, where connection
                    // strings using |DataDirectory| are resolved. The same value is copied to
                    // BaseUtil.DataDirectory.
                    AppDomain.CurrentDomain.SetData("DataDirectory", tempoFile);
                    BaseUtil.DataDirectory = tempoFile;
                }
                else
                {
                    // With SQL Server but a failed connection test, producir stays false and the
                    // service runs in normal mode.
                    if (OrquestadorDB.ConectaOK())
                    {
                        producir = !String.IsNullOrEmpty(ConfigurationManager.AppSettings["EntityConnectionStringCentral"]);
                    }
                }
                #endregion

                #region Timer Initialize
                // The timers are only created here. Each is started at the end of OnStart, after
                // the initial files and backup, and only when producir is false.
                dataTimer = new Timer(20000);
                dataTimer.Elapsed += DataTimerElapsed;

                controlDBtimer = new System.Timers.Timer(60000);
                controlDBtimer.Elapsed += ControlDBtimerElapsed;

                weeklyBackupTimer = new Timer(14400000);
                weeklyBackupTimer.Elapsed += new
                    ElapsedEventHandler(WeeklyBackupTimerElapsed);

                reloadConfigTimer = new Timer(7200000);
                reloadConfigTimer.Elapsed += ReloadConfigTimerElapsed;

                dailyBackupTimer = new Timer(1800000); // cada 30 min
                dailyBackupTimer.Elapsed += new
                    ElapsedEventHandler(DailyBackupTimerElapsed);
                #endregion

                // The model and configuration must be loaded before the paths below, which read
                // Cache.Configuraciones.dropbox and nroSucursal. The lock is the same one the
                // timer handlers take around these calls.
                lock (lockObject)
                {
                    GlobalEntities.RefreshModel();
                    Cache.CargarConfiguraciones();
                    Cache.CargarConfiguracionEmails();
                }

                // The branch folder is dropbox/ElleVex/nroSucursal, and several methods below
                // rebuild this same combination. A missing folder is only logged here, and
                // start-up continues.
                var destPath = Path.Combine(Cache.Configuraciones.dropbox, "ElleVex", Cache.Configuraciones.nroSucursal);
                if (!Directory.Exists(destPath))
                {
                    BaseUtil.LogText(string.Format("La sucursal {0} no tiene una dirección de DropBox correctamente configurada.{1}", Cache.Configuraciones.nroSucursal, destPath), true);
                }
                else
                {
                    // The version that is logged and written to the branch folder belongs to the
                    // entry assembly, which is the service executable.
                    var app = Assembly.GetEntryAssembly().GetName().Version.ToString();
                    BaseUtil.LogText(string.Format(StringResources.cg(-1435010550), Cache.Configuraciones.nroSucursal, destPath, app), true);
                    if (!producir)
                    {
                        SaveDescripcion(destPath, app);
                    }
                }
                // Product files are generated even when the branch folder is missing, because they
                // are written to the parent of the assembly folder and copied later.
                if (!producir)
                {
                    CargarProductosYCategorias();
                }
                // The database backup and the pruning of old logs run whatever the value of
                // producir.
                SaveZippedSdfDBInDropBox();
                EliminarLogsAntiguos();

                var basePathTemp = Path.Combine(basePath, ProductosSucursalFile);
                sucursalesUpdateTimer = new Timer();
                // GetRetraso takes the size from the file named by its first argument;
                // basePathTemp only appears in its log message. Example: with no such file retardo
                // is 60, so sucursalesUpdateTimer fires every 60000 ms. When the file exists the
                // result is at least 120.
                retardo = GetRetraso(StringResources.cg(-1435010396), basePathTemp, 60);
                sucursalesUpdateTimer.Interval = 1000 * retardo;
                sucursalesUpdateTimer.Elapsed += SucursalesUpdateTimerElapsed;

                // The LVInforme setup has its own try, so a bad LVinformeMinutos value is logged
                // without skipping the table check and timer starts that follow.
                try
                {
                    if (Cache.Configuraciones.LVInforme)
                    {
                        refrescarProductosDeSucursalTimer = new Timer();
                        var controlTimer = Cache.Configuraciones.LVinformeMinutos;
                        // LVinformeMinutos is parsed as whole minutes; for example "15" gives 1000
                        // * 60 * 15 = 900000 ms. Int32.Parse throws on a non-numeric value, and
                        // the catch below logs it.
                        refrescarProductosDeSucursalTimer.Interval = (1000 * 60) * Int32.Parse(controlTimer);
                        refrescarProductosDeSucursalTimer.Elapsed += RefrescarProductosDeSucursalTimerElapsed;
                        // The timer is started before the first export. InformaProductosDeSucursal
                        // then writes the product and category files once, together with the sales
                        // files from today back to 30 days ago.
                        refrescarProductosDeSucursalTimer.Start();
                        InformaProductosDeSucursal();
                    }
                }
                catch (Exception exc)
                {
                    BaseUtil.LogException(exc);
                }

                // The TransaccionesSucursales table records import progress per file, so it is
                // created before the import timer can start.
                if (!OrquestadorDB.ExisteTabla("TransaccionesSucursales"))
                {
                    Sucursales.CrearTablaTransaccionesSucursales();
                }

                // Each start requires producir to be false. The weekly backup also requires
                // BaseUtil.SQLServer to be empty, and the configuration reload requires
                // BaseUtil.SQLServerLocal to be empty.
                if (!producir) dataTimer.Start();
                if (!producir) controlDBtimer.Start();
                if (String.IsNullOrEmpty(BaseUtil.SQLServer) && !producir) weeklyBackupTimer.Start();
                if (String.IsNullOrEmpty(BaseUtil.SQLServerLocal) && !producir) reloadConfigTimer.Start();
                if (!producir) dailyBackupTimer.Start();
                if (!producir) sucursalesUpdateTimer.Start();
            }
            catch (Exception exc)
            {
                BaseUtil.LogException(exc);
            }
        }

        /// <summary>
        /// Writes the branch's product and category lists into the branch folder, then exports
        /// sales files. The files for yesterday and today are rewritten on every call, while those
        /// for 2 to 30 days back are written only if missing. The whole method runs in one try, so
        /// a failure in any export stops the exports after it.
        /// </summary>
        private void InformaProductosDeSucursal()
        {
            try
            {
                string path1 = Path.Combine(Cache.Configuraciones.dropbox, "ElleVex", Cache.Configuraciones.nroSucursal);
                StringBuilder productos = new StringBuilder();
                StringBuilder categorias = new StringBuilder();

                // Product lines are tab-separated prodSucId, codigo and descripcion. Category
                // lines carry catSucId and descripcion.
                var product = Cache.GetProductos();

                foreach (var prod in product)
                {
                    productos.AppendLine(string.Format("{0}\t{1}\t{2}", prod.prodSucId, prod.codigo, prod.descripcion));
                }

                foreach (var categ in Cache.GetCategorias())
                {
                    categorias.AppendLine(string.Format("{0}\t{1}", categ.catSucId, categ.descripcion));
                }

                string prodPath = Path.Combine(path1, ProductoFile);
                string catPath = Path.Combine(path1, CategoriaFile);

                // The old files are deleted first because AppendAllText would otherwise add to
                // their content. After the delete, AppendAllText creates each file anew.
                if (File.Exists(prodPath))
                {
                    File.Delete(prodPath);
                }

                if (File.Exists(catPath))
                {
                    File.Delete(catPath);
                }

                File.AppendAllText(prodPath, productos.ToString());
                File.AppendAllText(catPath, categorias.ToString());

                ExportarVentasDelDia(DateTime.Today.AddDays(-1), false);
                ExportarVentasDelDia(DateTime.Today, false);
                // dias runs from 2 to 30, so the files for 2 through 30 days ago are checked.
                // Together with the two calls above, this covers 31 consecutive days.
                for (int dias = 2; dias <= 30; dias++)
                {
                    ExportarVentasDelDia(DateTime.Today.AddDays(dias * -1), true);
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Each tick, every LVinformeMinutos minutes, rewrites only today's sales file. It runs
        /// without lockObject.
        /// </summary>
        private void RefrescarProductosDeSucursalTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                ExportarVentasDelDia(DateTime.Today, false);
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Genera el archivo de ventas del día indicado en la carpeta de la sucursal.
        /// </summary>
        private void ExportarVentasDelDia(DateTime fecha, bool soloSiNoExiste)
        {
            string archivo = Path.Combine(Path.Combine(Cache.Configuraciones.dropbox, "ElleVex", Cache.Configuraciones.nroSucursal), string.Format(StringResources.cg(-1435010359), fecha.ToString("ddMM")));
            // archivoTemp is the same path with one resource string replaced by another. It holds
            // the previous content while the new file is written.
            string archivoTemp = archivo.Replace(StringResources.cg(-1435009758), StringResources.cg(-1435009761));

            if (soloSiNoExiste && File.Exists(archivo))
            {
                return;
            }

            StringBuilder ventas = new StringBuilder();
            // Sales from fecha to fecha are fetched and sorted by FechaDate, and each one becomes
            // a line formatted with a resource format string.
            foreach (Venta venta in new OrquestadorFacturacion().ObtenerVentasHorario(fecha, fecha).OrderBy(v => v.FechaDate))
            {
                ventas.AppendLine(string.Format(StringResources.cg(-1435009680), venta.Origen, venta.Vendedor, venta.Nombre, venta.numero, venta.Descripcion, venta.FechaDate.ToString(StringResources.cg(-1435009720)), venta.FechaDate.ToString(StringResources.cg(-1435010739)), venta.Codigo, venta.Producto, venta.Cantidad, venta.ImporteProducto, venta.Importe));
            }

            // Moving the existing file aside before writing means AppendAllText starts on an empty
            // file. If the write throws, the previous content is still in archivoTemp.
            if (File.Exists(archivo))
            {
                File.Move(archivo, archivoTemp);
            }

            File.AppendAllText(archivo, ventas.ToString());

            // Once the new file is written, the saved copy is discarded.
            if (File.Exists(archivoTemp))
            {
                File.Delete(archivoTemp);
            }
        }

        /// <summary>
        /// Elimina los logs de la sucursal con más de tres meses de antigüedad.
        /// </summary>
        private void EliminarLogsAntiguos()
        {
            try
            {
                // Logs live in their own tree, dropbox/ElleVex/Logs/nroSucursal. This is also
                // where CrearLogTransaccionesSucursales moves its zip files.
                string logsPath = Path.Combine(Cache.Configuraciones.dropbox, "ElleVex", "Logs", Cache.Configuraciones.nroSucursal);
                if (!Directory.Exists(logsPath))
                {
                    return;
                }

                // The cutoff is three calendar months before today, compared with each file's
                // creation time. For example, on the 10th of a month, files created before the
                // 10th three months earlier are deleted. A failed delete is logged and the
                // remaining files are still tried.
                foreach (string fichero in new DirectoryInfo(logsPath).GetFiles().Where(f => f.CreationTime < DateTime.Today.AddMonths(-3)).Select(f => f.FullName).ToList())
                {
                    try
                    {
                        File.Delete(fichero);
                    }
                    catch (Exception exc)
                    {
                        BaseUtil.LogException(exc);
                    }
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Overwrites two files in the branch folder, named by the StringResources keys below, with
        /// the entry assembly version and the configured branch description. A failure is logged
        /// and start-up continues.
        /// </summary>
        private void SaveDescripcion(string destPath, string version)
        {
            try
            {
                File.WriteAllText(Path.Combine(destPath, StringResources.cg(-1435009620)), version);
                File.WriteAllText(Path.Combine(destPath, StringResources.cg(-1435009634)), Cache.Configuraciones.descripcionSucursal);
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Every 30 minutes, when no import is running, configuration is reloaded with true and
        /// SaveLastYearSalesInDropBox copies today's product photos. The copy runs after the lock
        /// is released, so it can overlap an import that starts in the meantime.
        /// </summary>
        private void DailyBackupTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                lock (lockObject)
                {
                    if (processingFiles > 0) return;
                    Cache.CargarConfiguraciones(true);
                }

                SaveLastYearSalesInDropBox();
            }
            catch (Exception exc)
            {
                BaseUtil.LogException(exc);
            }
        }

        /// <summary>
        /// Genera el archivo de productos de la sucursal y, si existe la carpeta web, el de productos para la web.
        /// </summary>
        private void CargarProductosYCategorias()
        {
            try
            {
                // With SQL Server, the same two files are produced from a Dapper query instead of
                // the entity model.
                if (Cache.TieneSQLServer)
                {
                    CargarProductosSQLServer();
                    return;
                }

                // The web file is written only if the web folder, built from two resource strings
                // under dropbox, already exists.
                bool hayCarpetaWeb = Directory.Exists(Path.Combine(Cache.Configuraciones.dropbox, StringResources.cg(-1435009655), StringResources.cg(-1435009564)));
                string basePath = GetAssemblyDirectory();
                string productosPath = Path.Combine(basePath, ProductosSucursalFile);

                // Only products with no idUsuarioAnula and an id above 620 are listed. Proveedor
                // is included so that provSucId can be read without another query.
                List<Producto> productos = GlobalEntities.Modelo.Producto.Include("Proveedor")
                    .Where(p => p.idUsuarioAnula == null && p.id > 620)
                    .ToList();

                if (File.Exists(productosPath))
                {
                    File.Delete(productosPath);
                }

                // Each product gets one line with prodSucId, codigo, descripcion, stock, anio,
                // temporada, the supplier's provSucId and precio. provSucId is empty when there is
                // no supplier, and precio is formatted with a resource format string or left empty
                // when null.
                using (StreamWriter writer = File.CreateText(productosPath))
                {
                    foreach (Producto producto in productos)
                    {
                        writer.WriteLine(string.Format(StringResources.cg(-1435009587), producto.prodSucId, producto.codigo, producto.descripcion, producto.stock, producto.anio, producto.temporada, producto.Proveedor != null ? producto.Proveedor.provSucId : string.Empty, producto.precio.HasValue ? producto.precio.Value.ToString(StringResources.cg(-1435010027)) : string.Empty));
                    }
                }

                if (hayCarpetaWeb)
                {
                    // The products are queried again with Talle and Color included, because the
                    // web lines need their descriptions.
                    productos = GlobalEntities.Modelo.Producto.Include("Proveedor").Include("Talle").Include("Color")
                        .Where(p => p.idUsuarioAnula == null && p.id > 620)
                        .ToList();

                    string webPath = Path.Combine(basePath, string.Format(StringResources.cg(-1435009930), Cache.Configuraciones.nroSucursal));
                    if (File.Exists(webPath))
                    {
                        File.Delete(webPath);
                    }

                    using (StreamWriter writer = File.CreateText(webPath))
                    {
                        // A header line is written first. Parent products get no line of their
                        // own. Each other product carries its parent's codigo, or an empty value
                        // when it has no parent or the parent is not in the list.
                        writer.WriteLine(StringResources.cg(-1435009950));
                        foreach (Producto producto in productos)
                        {
                            string codigoPadre = string.Empty;
                            if (!producto.esProductoPadre)
                            {
                                if (producto.idProductoPadre.HasValue)
                                {
                                    // The parent is found by scanning the whole list, so the cost
                                    // grows with the square of the product count.
                                    Producto padre = productos.Where(p => p.id == producto.idProductoPadre).FirstOrDefault();
                                    if (padre != null)
                                    {
                                        codigoPadre = padre.codigo;
                                    }
                                }
                                writer.WriteLine(string.Format(StringResources.cg(-1435009869), codigoPadre, producto.codigo, producto.descripcion, producto.stock, producto.Color != null ? producto.Color.descripcion : string.Empty, producto.Talle != null ? producto.Talle.descripcion : string.Empty, producto.precio.HasValue ? producto.precio.Value.ToString(StringResources.cg(-1435010027)) : string.Empty));
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                BaseUtil.LogException(exc);
            }
        }

        /// <summary>
        /// Produces the same branch and web files as CargarProductosYCategorias, but from
        /// ProductoVO rows returned by a SQL query. In these rows supplier, color and size are
        /// already plain fields.
        /// </summary>
        private void CargarProductosSQLServer()
        {
            try
            {
                bool hayCarpetaWeb = Directory.Exists(Path.Combine(Cache.Configuraciones.dropbox, StringResources.cg(-1435009655), StringResources.cg(-1435009564)));
                List<ProductoVO> productos;

                // The connection from GlobalEntities.Connection is opened and closed here and
                // disposed by using. The query is buffered, so all rows are in memory before the
                // files are written.
                using (IDbConnection connection = GlobalEntities.Connection)
                {
                    connection.Open();
                    productos = SqlMapper.Query<ProductoVO>(connection, StringResources.cg(-1435009889), null, null, true, null, null).ToList();
                    connection.Close();
                }

                string basePath = GetAssemblyDirectory();
                string productosPath = Path.Combine(basePath, ProductosSucursalFile);
                if (File.Exists(productosPath))
                {
                    File.Delete(productosPath);
                }

                using (StreamWriter writer = File.CreateText(productosPath))
                {
                    foreach (ProductoVO producto in productos)
                    {
                        writer.WriteLine(string.Format(StringResources.cg(-1435009587), producto.prodSucId, producto.codigo, producto.descripcion, producto.stock, producto.anio, producto.temporada, producto.provSucId, producto.precio.HasValue ? producto.precio.Value.ToString(StringResources.cg(-1435010027)) : string.Empty));
                    }
                }

                if (hayCarpetaWeb)
                {
                    string webPath = Path.Combine(basePath, string.Format(StringResources.cg(-1435009930), Cache.Configuraciones.nroSucursal));
                    if (File.Exists(webPath))
                    {
                        File.Delete(webPath);
                    }

                    using (StreamWriter writer = File.CreateText(webPath))
                    {
                        writer.WriteLine(StringResources.cg(-1435009950));
                        foreach (ProductoVO producto in productos)
                        {
                            string codigoPadre = string.Empty;
                            if (!producto.esProductoPadre)
                            {
                                if (producto.idProductoPadre.HasValue)
                                {
                                    // Uses the same parent lookup as CargarProductosYCategorias,
                                    // scanning the full query result.
                                    ProductoVO padre = productos.Where(p => p.id == producto.idProductoPadre).FirstOrDefault();
                                    if (padre != null)
                                    {
                                        codigoPadre = padre.codigo;
                                    }
                                }
                                writer.WriteLine(string.Format(StringResources.cg(-1435009869), codigoPadre, producto.codigo, producto.descripcion, producto.stock, producto.color, producto.talle, producto.precio.HasValue ? producto.precio.Value.ToString(StringResources.cg(-1435010027)) : string.Empty));
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                BaseUtil.LogException(exc);
            }
        }

        /// <summary>
        /// Regenerates the product files under lockObject so an import cannot start partway
        /// through, then copies them to the shared folders after releasing the lock. A tick that
        /// finds an import running does nothing.
        /// </summary>
        private void SucursalesUpdateTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                lock (lockObject)
                {
                    if (processingFiles > 0) return;
                    Cache.CargarConfiguraciones(false);
                    CargarProductosYCategorias();
                }

                SubirProductosADropBox();
            }
            catch (Exception exc)
            {
                BaseUtil.LogException(exc);
            }
        }

        /// <summary>
        /// Copia los archivos de productos generados a la carpeta de la sucursal y a la carpeta web.
        /// </summary>
        private void SubirProductosADropBox()
        {
            // This method has no try, so an exception from File.Copy reaches
            // SucursalesUpdateTimerElapsed, which logs it.
            string sucursalPath = Path.Combine(Cache.Configuraciones.dropbox, "ElleVex", Cache.Configuraciones.nroSucursal);
            string webPath = Path.Combine(Cache.Configuraciones.dropbox, StringResources.cg(-1435009655), StringResources.cg(-1435009564));
            bool hayCarpetaWeb = Directory.Exists(webPath);

            // Without the branch folder nothing is copied, including the web file.
            if (!Directory.Exists(sucursalPath))
            {
                BaseUtil.LogText(string.Format("La sucursal {0} no tiene una dirección de DropBox correctamente configurada: {1}", Cache.Configuraciones.nroSucursal, sucursalPath), false);
                return;
            }

            string basePath = GetAssemblyDirectory();
            // Overwrites the branch copy. If generation failed earlier and left no local file,
            // File.Copy throws FileNotFoundException.
            File.Copy(Path.Combine(basePath, ProductosSucursalFile), Path.Combine(sucursalPath, ProductosSucursalFile), true);
            BaseUtil.LogText(string.Format(StringResources.cg(-1435009483), Cache.Configuraciones.nroSucursal, sucursalPath), false);

            if (hayCarpetaWeb)
            {
                string webFile = string.Format(StringResources.cg(-1435009930), Cache.Configuraciones.nroSucursal);
                // The web file name includes nroSucursal and matches the file generated in the
                // parent of the assembly folder.
                File.Copy(Path.Combine(basePath, webFile), Path.Combine(webPath, webFile), true);
            }
        }

        /// <summary>
        /// Every two hours, configuration is reloaded. When CargarConfiguraciones returns true, the
        /// database is backed up and uploaded while lockObject is still held, so imports and other
        /// reloads wait until the backup finishes.
        /// </summary>
        private void ReloadConfigTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                lock (lockObject)
                {
                    // Only the local-database mode waits for a running import. With SQL Server,
                    // the reload runs between import lines.
                    if (!Cache.TieneSQLServer && processingFiles > 0)
                    {
                        BaseUtil.LogText(StringResources.cg(-1435009531), true);
                        return;
                    }

                    if (Cache.CargarConfiguraciones())
                    {
                        BaseUtil.LogText(StringResources.cg(-1435009436), true);
                        SaveZippedSdfDBInDropBox();
                    }
                    else
                    {
                        BaseUtil.LogText(StringResources.cg(-1435009456), true);
                    }
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Runs every four hours without lockObject or the processingFiles check. Any exception is
        /// logged.
        /// </summary>
        private void WeeklyBackupTimerElapsed(object sender, ElapsedEventArgs ea)
        {
            try
            {
                PriceTable.RealizarBackupSemanal();
            }
            catch (Exception exc)
            {
                BaseUtil.LogException(exc);
            }
        }

        /// <summary>
        /// Turns a file size into a delay in seconds: the length divided by SpecularPing kilobytes,
        /// raised to defaultValue when smaller, plus 60. Example: SpecularPing 10 means 10240
        /// bytes. A 2048000-byte file gives 200 and returns 260, while a 100 KB file gives 10, is
        /// raised to 60 and returns 120. A missing file returns defaultValue without the extra 60.
        /// </summary>
        private int GetRetraso(string file, string fileNoSDF, int defaultValue)
        {
            if (!File.Exists(file))
            {
                return defaultValue;
            }
            var fi = new FileInfo(file);

            // A missing or non-numeric SpecularPing app setting makes Int32.Parse throw, and a
            // value of 0 makes the division throw. Either exception reaches the outer catch in
            // OnStart, and the rest of start-up is skipped.
            var spPing = Int32.Parse(ConfigurationManager.AppSettings["SpecularPing"]) * 1024;
            int iterations = Convert.ToInt32(fi.Length / spPing);
            if (iterations < defaultValue)
            {
                iterations = defaultValue;
            }
            BaseUtil.LogText(String.Format(@"El archivo {0} pesa {1} kb, tiempo retraso {2} segundos", fileNoSDF, (fi.Length / 1024), iterations), true);
            return iterations + 60;
        }

        /// <summary>
        /// Every minute, when no import is running, configuration and email settings are reloaded.
        /// The email time check then runs whether or not an import is active, still inside
        /// lockObject, so sending reports holds the lock.
        /// </summary>
        private void ControlDBtimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                lock (lockObject)
                {
                    if (processingFiles == 0)
                    {
                        Cache.CargarConfiguraciones();
                        Cache.CargarConfiguracionEmails();
                    }
                    if (Cache.ConfiguracionEmails != null && Cache.ConfiguracionEmails.emailHabilitado)
                    {
                        // SignalTime is the moment the timer fired, so a handler that starts late
                        // still tests the time of its own tick.
                        CheckEmailTime(e.SignalTime);
                    }
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Checking and raising processingFiles in the same lock block lets only one import run at
        /// a time. A tick that finds the counter above zero returns without incrementing it, and
        /// every increment is matched by one decrement below, on success or in the catch.
        /// </summary>
        private void DataTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                lock (lockObject)
                {
                    if (processingFiles > 0) return;
                    Interlocked.Increment(ref processingFiles);
                    Cache.CargarConfiguraciones(false);
                }

                // The import runs outside the lock, and ProcessSucursalFiles takes lockObject for
                // each step itself. Other handlers can therefore run between lines, but they see
                // processingFiles above zero.
                ProcessSucursalFiles();

                lock (lockObject)
                {
                    Interlocked.Decrement(ref processingFiles);
                }
            }
            catch (Exception ex)
            {
                lock (lockObject)
                {
                    Interlocked.Decrement(ref processingFiles);
                }
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Procesa productos y categorias provenientes de una sucursal.
        /// </summary>
        private void ProcessSucursalFiles()
        {
            // processedLines is the 1-based number of the current line. It starts at 1 for the
            // first line, grows by one per read and also by the extra lines an Ingreso block
            // consumes. It is declared outside the file loop and needs no reset, because filePaths
            // holds at most one path.
            int processedLines = 1;
            string line = string.Empty;
            string ultimaLectura = string.Empty;

            // lastLine is the number of lines already handled in a resumed file; 0 means start
            // from the first line.
            int lastLine = 0;

            try
            {
                string sucursalPath = Path.Combine(Cache.Configuraciones.dropbox, "ElleVex", Cache.Configuraciones.nroSucursal);

                if (!Directory.Exists(sucursalPath))
                {
                    return;
                }

                // Only StockCentral_*.txt files directly inside the branch folder are imported.
                FileInfo[] files = new DirectoryInfo(sucursalPath).GetFiles("StockCentral_*.txt");

                // The two progress files live in BaseUtil.GetBasePath(). LastFileProcessedTemp.txt
                // holds the full path of the file being imported, and myline.txt holds the last
                // processedLines value saved.
                string lastFileProcessedTempFileName = Path.Combine(BaseUtil.GetBasePath().FullName, "LastFileProcessedTemp.txt");
                string myline = Path.Combine(BaseUtil.GetBasePath().FullName, "myline.txt");

                // Files are ordered oldest first by LastWriteTime. The query is lazy, so the
                // filters below are reapplied each time filePaths is enumerated, always over the
                // same files array.
                IEnumerable<string> filePaths =
                    from file in
                        files.OrderBy(f => f.LastWriteTime)
                    select file.FullName;

                // In the resume case both progress files exist and the recorded path is still
                // listed. The list is then narrowed to that path, and lastLine comes from
                // myline.txt (0 if it does not parse). Otherwise only the oldest file is kept, so
                // in every branch filePaths ends with at most one path.
                if (File.Exists(lastFileProcessedTempFileName) && File.Exists(myline) && filePaths.Contains(File.ReadAllText(lastFileProcessedTempFileName)))
                {
                    string ultimoProcesado = File.ReadAllText(lastFileProcessedTempFileName);
                    filePaths = filePaths.Where(fp => fp.CompareTo(ultimoProcesado) == 0);
                    int.TryParse(File.ReadAllText(myline), out lastLine);
                }
                else if (filePaths.Count() > 1)
                {
                        filePaths = filePaths.Take(1); //Apenas se tome el primero
                }

                // The status rows of this tick start from an empty list, so the workbook lists
                // only the lines handled in this tick.
                Cache.LogSucursales = new List<StatusSucursalesProductos>();

                foreach (string filePath in filePaths)
                {
                    try
                    {
                        string pfile = string.Empty;

                        // Each file gets a new identifier. It is replaced below by the one stored
                        // in the transaction record when that record shows the file was already
                        // partly imported.
                        var guid = Guid.NewGuid();
                        var guidString = guid.ToString();

                        lock (lockObject)
                        {
                            // Entries are removed only when the file fails, so a path taken whole
                            // is taken at most once per service run, even if a file with the
                            // same name shows up again later.
                            if (procesados.Contains(filePath)) continue;
                            procesados.Add(filePath);

                            // The path is recorded when starting fresh. On a resume, the existing
                            // record is kept.
                            if (lastLine == 0 || !File.Exists(lastFileProcessedTempFileName))
                            {
                                File.WriteAllText(lastFileProcessedTempFileName, filePath);
                            }

                            BaseUtil.LogText(string.Format("La sucursal {0} procesó: {1}", Cache.Configuraciones.nroSucursal, filePath), false);

                            // The whole file is read into memory inside the lock, so the line loop
                            // below works on that snapshot.
                            pfile = File.ReadAllText(filePath);

                            // The transaction record for this path decides where to restart. A
                            // finished record means the file was fully imported before, so it is
                            // deleted and skipped. It stays in procesados, so the end-of-tick step
                            // still counts it.
                            TranSuc transaccion = Sucursales.ComenzarTransaccionSucursales(filePath, guidString);

                            if (transaccion.finalizado)
                            {
                                File.Delete(filePath);
                                continue;
                            }

                            // A positive linea from the record overrides the value read from
                            // myline.txt. Its identifier is reused so that progress updates go to
                            // the same record.
                            if (transaccion.linea > 0)
                            {
                                lastLine = transaccion.linea;
                                guidString = transaccion.identificador;
                            }
                        }

                        StringReader sr = new StringReader(pfile);

                        try
                        {
                            this.etiquetaLog = filePath;

                            line = sr.ReadLine();

                            while (line != null)
                            {
                                // ultimaLectura keeps the last raw line read, which the outer
                                // catch writes to the log.
                                ultimaLectura = line;

                                if (lastLine > 0)
                                {
                                    if (processedLines <= lastLine)
                                    {
                                        line = sr.ReadLine();
                                        processedLines++;
                                        continue;
                                    }
                                    else
                                    {
                                        lastLine = 0;
                                        if (line == null) break;
                                    }
                                }
                                

                                try
                                {
                                    lock (lockObject)
                                    {
                                        // Blank lines are counted but neither processed nor saved
                                        // as progress.
                                        if (line.Trim().Length > 0)
                                        {
                                            // ReadLineAndProcess may read more lines from sr
                                            // itself (an Ingreso block). Those lines are added
                                            // to processedLines after the call.
                                            lineasLeidasIngreso = 0;
                                            ReadLineAndProcess(line, sr);
                                            processedLines += lineasLeidasIngreso;
                                            lineasLeidasIngreso = 0;
                                            Sucursales.ActualizarTransaccionSucursales(guidString, processedLines, false, null);
                                            File.WriteAllText(myline, processedLines.ToString());
                                        }
                                    }
                            }
                            catch (Exception ex)
                            {
                                // Lines the Ingreso block consumed before throwing are still
                                // counted, so the count matches the reader position. The error
                                // message is stored in the transaction record, the line is logged,
                                // and the loop moves on to the next line. myline.txt is not
                                // rewritten here.
                                processedLines += lineasLeidasIngreso;
                                lineasLeidasIngreso = 0;
                                Sucursales.ActualizarTransaccionSucursales(guidString, processedLines, false, ex.Message);
                                BaseUtil.LogException(ex);
                                BaseUtil.LogText(line, true);
                            }

                            // Every line read advances processedLines, whether it was skipped,
                            // blank, processed or failed.
                            line = sr.ReadLine();
                            processedLines++;
                        }
                        }
                        finally
                        {
                            sr.Dispose();
                        }

                        // Reaching the end of the text marks the transaction finished. The
                        // progress files are then removed, so the next tick chooses its file from
                        // scratch.
                        Sucursales.ActualizarTransaccionSucursales(guidString, processedLines, true, null);

                        if (File.Exists(lastFileProcessedTempFileName))
                        {
                            File.Delete(lastFileProcessedTempFileName);
                        }
                        if (File.Exists(myline))
                        {
                            File.Delete(myline);
                        }

                        BaseUtil.LogText(string.Format("La sucursal {0} finalizó de procesar: {1}", Cache.Configuraciones.nroSucursal, filePath), false);
                    }

                    #region Errores

                    catch (Exception et)
                    {
                        // An error for one file is logged and the loop moves on. The file is taken
                        // out of procesados, so it is neither archived nor deleted and the next tick
                        // takes it again from its recorded line.
                        BaseUtil.LogText(string.Format("La sucursal {0} NO procesó {1} debido al siguiente error: {2}.", Cache.Configuraciones.nroSucursal, filePath, et.Message), false);
                        procesados.Remove(filePath);
                    }
                    #endregion
                }

                // The log workbook and zip are produced only when at least one listed file is in
                // procesados, i.e. was taken in this run without failing. Files skipped through
                // procesados still count.
                List<string> tomados = filePaths.Where(procesados.Contains).ToList();
                if (tomados.Count > 0)
                {
                    CrearLogTransaccionesSucursales(tomados);
                }

                // filePaths.Count() is 0 or 1 here, so the message reports at most one file.
                BaseUtil.LogText(string.Format("La sucursal {0} procesó {1} archivos.", Cache.Configuraciones.nroSucursal, filePaths.Count()), false);

                lock(lockObject)
                {
                    // The item cache is refreshed after every tick, including ticks with no file
                    // to import.
                    Cache.RefrescarItemsCache(false);
                }
            }
            catch (Exception exc)
            {
                // Reached only by failures outside the per-file catch, such as listing the branch
                // folder. The last line number and raw line show where the import stopped.
                BaseUtil.LogText(string.Format("Error al procesar archivos de carga masiva --> línea: {0}, ultimaLectura: {1}{2}", processedLines, ultimaLectura, Environment.NewLine), true);
                BaseUtil.LogException(exc);
            }
        }

        /// <summary>
        /// Genera un archivo .zip (de Excel) de los productos y categorias procesados. Elimina los archivos txt
        /// y los zip generados (no el xlxs).
        /// </summary>
        /// <param name="filePaths"></param>
        private void CrearLogTransaccionesSucursales(IEnumerable<string> filePaths)
        {
            try
            {
                // The timestamp uses underscores instead of colons so it can appear in file names.
                // It names both the workbook and the zip.
                string date = DateTime.Now.ToString("dd-MM-yyyy HH_mm_ss");
                // nxtPath is the branch's log folder, where the zip ends up; EliminarLogsAntiguos
                // prunes it at start.
                string nxtPath = Path.Combine(Cache.Configuraciones.dropbox, "ElleVex", "Logs", Cache.Configuraciones.nroSucursal);

                List<string> paths = filePaths.ToList();

                // Without status rows no workbook is created, and only the imported text files are
                // zipped.
                if (Cache.LogSucursales.Count > 0)
                {
                    // Path.Combine with a single argument returns it unchanged, so the workbook
                    // path is a relative name saved in the process's current directory.
                    string outputLogFile = Path.Combine(string.Format(@"Log de procesamiento del {0} ({1}).xlsx", date, Environment.MachineName));

                    char[] invalidChars = Path.GetInvalidFileNameChars();

                    // Any character not allowed in a file name, for instance one coming from the
                    // machine name, is replaced by '-'.
                    if (outputLogFile.IndexOfAny(invalidChars) >= 0)
                    {
                        foreach (char ic in invalidChars)
                        {
                            outputLogFile = outputLogFile.Replace(ic, '-');
                        }
                    }

                    // SpreadsheetLight writes the eight headers in row 1 and the status rows from
                    // row 2 on, so three entries fill rows 2 to 4.
                    using (SLDocument sl = new SLDocument())
                    {
                        sl.SetCellValue("A1", "Id Sucursal");

                        sl.SetCellValue("B1", "Codigo Producto");

                        sl.SetCellValue("C1", "Producto");

                        sl.SetCellValue("D1", "Estado");

                        sl.SetCellValue("E1", "Fecha");

                        sl.SetCellValue("F1", "Sucursal Origen");

                        sl.SetCellValue("G1", "Log");

                        sl.SetCellValue("H1", "Linea");

                        int row = 2;

                        foreach (var tupla in Cache.LogSucursales)
                        {
                            sl.SetCellValue(row, 1, tupla.ProdSucId);
                            sl.SetCellValue(row, 2, tupla.Codigo);
                            sl.SetCellValue(row, 3, tupla.Producto);
                            sl.SetCellValue(row, 4, tupla.Estado);
                            sl.SetCellValue(row, 5, tupla.Fecha);
                            sl.SetCellValue(row, 6, tupla.SucursalOrigen);
                            sl.SetCellValue(row, 7, tupla.Log);
                            sl.SetCellValue(row, 8, tupla.Linea);

                            row++;
                        }

                        sl.SaveAs(outputLogFile);
                    }

                    // The workbook is added to the list of files to compress.
                    paths.Add(outputLogFile);
                }

                try
                {
                    String archivoZipPath = String.Format(@"Procesados_al_{0}.zip", date);
                    // CompressFiles returns the path of the archive it created, named
                    // Procesados_al_ followed by the timestamp. A compression failure is logged,
                    // and the cleanup below still runs.
                    string archivoZipLog = (new OrquestadorDB()).CompressFiles(paths, Path.Combine(String.Format(archivoZipPath, date)));

                    if (File.Exists(archivoZipLog))
                    {
                        try
                        {
                            // A failed move is only logged, and the zip then stays where
                            // CompressFiles created it.
                            File.Move(archivoZipLog, Path.Combine(nxtPath, archivoZipLog));
                        }
                        catch
                        {
                            BaseUtil.LogText("No se pudo copiar el archivo " + archivoZipLog + StringResources.cg(-1435010669) + nxtPath, true);
                        }
                    }
                }
                catch
                {
                    BaseUtil.LogText("No se pudo comprimir ", true);
                }

                // The imported text files are deleted even if compression failed. Each failed
                // delete is logged separately.
                foreach (string fichero in filePaths)
                {
                    try
                    {
                        File.Delete(fichero);
                    }
                    catch (Exception exc)
                    {
                        BaseUtil.LogException(exc);
                    }
                }

                try
                {
                    // LastBatchProductsUploaded.txt in the branch folder is overwritten with the
                    // time this batch finished.
                    File.WriteAllText(Path.Combine(Path.Combine(Cache.Configuraciones.dropbox, "ElleVex", Cache.Configuraciones.nroSucursal), "LastBatchProductsUploaded.txt"), DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"));
                }
                catch(Exception ex)
                {
                    BaseUtil.LogException(ex);
                }
            }
            catch (Exception exc)
            {
                BaseUtil.LogException(exc);

                // The exception is logged together with the current culture's OEM code page and
                // name.
                var thinf = Thread.CurrentThread.CurrentCulture.TextInfo;

                BaseUtil.LogText(String.Format(
                    "OEMCodePage: {0}-->CurrentCulture: {1}",
                    thinf.OEMCodePage,
                    thinf.CultureName), true);
            }
        }

        /// <summary>
        /// Parses the entity name and line number from the first two space-separated tokens. The
        /// line is then mapped into the matching entity type with BaseUtil.MapProperties and handed
        /// to a new ProcesadorSucursales. An Ingreso line also consumes its following lines from sr
        /// up to FinDefinicion and reports how many through lineasLeidasIngreso. Names that match
        /// no case are ignored.
        /// </summary>
        private void ReadLineAndProcess(string line, StringReader sr)
        {
            #region Parse
            // Example: a line starting "Entity=Producto Linea=12" gives nombreEntidad Producto and
            // linea "12". A line with fewer than two tokens, or a second token without '=', throws
            // IndexOutOfRangeException, which the caller logs as a failed line.
            var properties = line.Split(new Char[] { ' ' });
            string nombreEntidad = properties[0].Replace("Entity=", string.Empty);
            string linea = properties[1].Split(new Char[] { '=' })[1].Replace("Linea:", string.Empty);

            int nroLinea;
            var pro = new ProcesadorSucursales();

            var canConvert = Int32.TryParse(linea, out nroLinea);

            // Lines with an empty entity name are skipped. So are lines whose number does not
            // parse, except transfers, which then run with nroLinea 0.
            if (string.IsNullOrEmpty(nombreEntidad) || (nombreEntidad != "Transferencia" && !canConvert)) return;

            // The substitution is applied to the whole line before mapping, so the Linea stored in
            // the status rows also shows the replaced text.
            line = line.Replace(StringResources.cg(-1435016231), StringResources.cg(-1435016255));

            // Categories and transfers receive the branch folder as pathBase.
            string pathBase = Path.Combine(Cache.Configuraciones.dropbox, "ElleVex", Cache.Configuraciones.nroSucursal);

            switch (nombreEntidad)
            {
                #region Entidades

                case "Categoria":
                    var categoria = BaseUtil.MapProperties<Categoria>(nombreEntidad, line);
                    pro.Procesar(categoria, nroLinea, pathBase);
                    break;

                case "Producto":
                    var product = BaseUtil.MapProperties<Producto>(nombreEntidad, line);
                    var estadoProducto = new StatusSucursalesProductos()
                    {
                        ProdSucId = product.prodSucId,
                        Codigo = product.codigo,
                        Producto = product.descripcion,
                        Fecha = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"),
                        SucursalOrigen = product.sucursalOrigen,
                        Log = ("Línea: " + nroLinea.ToString() + Environment.NewLine),
                        Linea = line,
                        Estado = ""
                    };
                    // The status row is added to the shared log before Procesar runs, so the log also
                    // lists products whose processing then throws. Procesar receives the same object and
                    // can fill in Estado.
                    Cache.LogSucursales.Add(estadoProducto);
                    pro.Procesar(product, nroLinea, this.etiquetaLog, estadoProducto);
                    break;

                // Talle, Color, Material, Proveedor and Cliente are passed to Procesar with the
                // line number only.
                case "Talle":
                    var talle = BaseUtil.MapProperties<Talle>(nombreEntidad, line);
                    pro.Procesar(talle, nroLinea);
                    break;

                case "Color":
                    var color = BaseUtil.MapProperties<Color>(nombreEntidad, line);
                    pro.Procesar(color, nroLinea);
                    break;

                case "Material":
                    var material = BaseUtil.MapProperties<Material>(nombreEntidad, line);
                    pro.Procesar(material, nroLinea);
                    break;

                case "Proveedor":
                    var proveedor = BaseUtil.MapProperties<Proveedor>(nombreEntidad, line);
                    pro.Procesar(proveedor, nroLinea);
                    break;

                case "Ingreso":
                    // The header is mapped as a FacturaCompra by renaming Ingreso in the line. The
                    // Replace changes every occurrence of Ingreso in the line, not just the entity
                    // name.
                    var factura = BaseUtil.MapProperties<FacturaCompraVO>(nombreEntidad, line.Replace("Ingreso", "FacturaCompra"));

                    factura.Productos = new List<IngresoProductoVO>();
                    factura.Percepciones = new List<FacturaPercepcionVO>();

                    // Every non-null line read here counts toward lineasLeidasIngreso, including
                    // the terminator, so the caller can keep processedLines aligned with sr.
                    line = sr.ReadLine();
                    if (line != null) lineasLeidasIngreso++;

                    while (line != null && line != "FinDefinicion")
                    {
                        if (line.Trim().Length > 0)
                        {
                            // Any line containing Percepcion becomes a perception, and every other
                            // non-blank line becomes a product item. Blank lines are skipped but
                            // counted.
                            if (line.Contains("Percepcion"))
                            {
                                factura.Percepciones.Add(BaseUtil.MapProperties<FacturaPercepcionVO>("Percepcion", line));
                            }
                            else
                            {
                                factura.Productos.Add(BaseUtil.MapProperties<IngresoProductoVO>("Producto", line));
                            }
                        }

                        line = sr.ReadLine();
                        if (line != null) lineasLeidasIngreso++;
                    }
                    // line here is either "FinDefinicion" or null when the file ended before the
                    // terminator, and Procesar receives that value.
                    pro.Procesar(factura, nroLinea, line);
                    break;

                case "Transferencia":
                    var transferencia = BaseUtil.MapProperties<TransferenciaProdVO>(nombreEntidad, line);

                    BaseUtil.LogText("Transferencia de " + transferencia.codigo + StringResources.cg(-1435010669) + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), false);

                    // The transfer's user becomes Global.Usuario only if no user is set yet and
                    // the line has both a name and a positive id. This code does not reset it
                    // afterwards, so later lines keep the first user set.
                    if (!String.IsNullOrEmpty(transferencia.usuario) && transferencia.idUsuario > 0 && Global.Usuario == null)
                    {
                        Global.Usuario = new Usuario {
                            id = transferencia.idUsuario,
                            nombreUsuario = transferencia.usuario
                        };
                    }

                    // The sending branch uses Procesar and the receiving branch uses ProcesarCoordinada. A transfer
                    // naming neither side as the current branch is only logged.
                    if (transferencia.sucursalOrigen == Cache.Configuraciones.nroSucursal)
                    {
                        pro.Procesar(transferencia, pathBase, this.etiquetaLog);
                    }
                    else
                    {
                        if (transferencia.sucursalDestino == Cache.Configuraciones.nroSucursal)
                        {
                            pro.ProcesarCoordinada(transferencia, pathBase, this.etiquetaLog);
                        }
                        else
                        {
                            BaseUtil.LogText(
                                string.Format(StringResources.cg(-1435015921),
                                    transferencia.sucursalOrigen, transferencia.sucursalDestino,
                                    Cache.Configuraciones.nroSucursal), false);
                        }
                    }

                    // If no user has been set, a fixed user named Soporte with id 19 is set after
                    // the transfer, so later lines find a user already set.
                    if (Global.Usuario == null)
                    {
                        Global.Usuario = new Usuario
                        {
                            id = 19,
                            nombreUsuario = "Soporte"
                        };
                    }

                    break;

                case "Cliente":
                    var cliente = BaseUtil.MapProperties<Cliente>(nombreEntidad, line);
                    pro.Procesar(cliente, nroLinea);
                    break;

                case "PrecioPorLista":
                    var lista = BaseUtil.MapProperties<Precios_ListaPrecios>(nombreEntidad, line);
                    // As with Producto, a status row is added before processing. This object is
                    // not passed to Procesar, so its Estado stays empty in this code.
                    var estadoListas = new StatusSucursalesProductos()
                    {
                        ProdSucId = lista.prodSucId,
                        Codigo = lista.codigo,
                        Producto = lista.descripcion,
                        Fecha = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"),
                        SucursalOrigen = lista.sucursalOrigen,
                        Log = ("Línea: " + nroLinea.ToString() + Environment.NewLine),
                        Linea = line,
                        Estado = ""
                    };
                    Cache.LogSucursales.Add(estadoListas);
                    pro.Procesar(lista);
                    break;

                // Caja and Factura are processed without a line number.
                case "Caja":
                    var caja = BaseUtil.MapProperties<Caja>(nombreEntidad, line);
                    pro.Procesar(caja);
                    break;

                case "Factura":
                    var fac = BaseUtil.MapProperties<FacturaVO>(nombreEntidad, line);
                    pro.Procesar(fac);
                    break;
                    #endregion
            }

            #endregion
        }
        /// <summary>
        /// SaveZippedSdfDBInDropBox metodo para guardar sdf comprimido en carpeta dropbox
        /// </summary>
        private void SaveZippedSdfDBInDropBox()
        {
            try
            {
                string destPath = Path.Combine(Cache.Configuraciones.dropbox, "ElleVex", Cache.Configuraciones.nroSucursal);

                // Without the branch folder nothing is backed up.
                if (!Directory.Exists(destPath))
                {
                    BaseUtil.LogText(string.Format("La sucursal {0} no tiene una dirección de DropBox correctamente configurada: {1}", Cache.Configuraciones.nroSucursal, destPath), false);
                    return;
                }

                // The backup is written under the parent of the assembly folder, at a path named
                // by a resource string.
                var path = Path.Combine(GetAssemblyDirectory(), StringResources.cg(-1435015751));

                OrquestadorDB connection = new OrquestadorDB();
                string pathDB = String.Empty;
                // In SQL Server mode, the database named by a resource string is backed up.
                // Otherwise the local file ArchivoSDF is backed up.
                if (Cache.TieneSQLServer)
                {
                    pathDB = connection.BackupSQLServerDatabase(path, StringResources.cg(-1435015761), false);
                }
                else
                {
                    pathDB = connection.BackupSDFDatabase(path, ArchivoSDF, false);
                }

                // An empty result skips the upload, but the success message below is still logged.
                if (!String.IsNullOrEmpty(pathDB))
                {
                    // The backup is zipped beside itself and copied over the fixed-name file in
                    // the branch folder. Both local files are then deleted.
                    string source = connection.CompressFile(pathDB, Path.ChangeExtension(pathDB, "zip"));
                    File.Copy(source, Path.Combine(destPath, StringResources.cg(-1435015799)), true);
                    File.Delete(pathDB);
                    File.Delete(source);
                }
                BaseUtil.LogText(string.Format("La sucursal {0} actualizó su base de datos en: {1} - Archivo Guardado: {2}", Cache.Configuraciones.nroSucursal, destPath,true), false);
            }
            catch (Exception exc)
            {
                BaseUtil.LogException(exc);
                var thinf = Thread.CurrentThread.CurrentCulture.TextInfo;

                BaseUtil.LogText(String.Format(
                    "OEMCodePage: {0}-->CurrentCulture: {1}",
                    thinf.OEMCodePage,
                    thinf.CultureName), true);
            }
        }

        /// <summary>
        /// Metodo para guardar fotos en sucursales
        /// </summary>
        private void SaveLastYearSalesInDropBox()
        {
            try
            {
                // Nothing happens unless Sucursales.Habilitado is set.
                if (!Sucursales.Habilitado) return;

                // Photos go to dropbox/ElleVex/Imagenes/nroSucursal, which is created when
                // missing.
                string destPath = Path.Combine(Cache.Configuraciones.dropbox, "ElleVex", "Imagenes", Cache.Configuraciones.nroSucursal);

                if (!Directory.Exists(destPath))
                {
                    Directory.CreateDirectory(destPath);
                }

                FileInfo[] filesPhotos = new DirectoryInfo(destPath).GetFiles();

                // Only the 50 newest files by LastWriteTime are kept; for example, with 53 files
                // the 3 oldest are deleted. Contains compares FileInfo references, which works
                // because newFiles comes from the same filesPhotos array. The copy below runs
                // after pruning, so the folder can exceed 50 files until the next run.
                if (filesPhotos.Count() >= 50)
                {
                    var newFiles = filesPhotos.OrderByDescending(f => f.LastWriteTime).Take(50);

                    foreach (var file in filesPhotos.Where(f => !newFiles.Contains(f)))
                    {
                        File.Delete(file.FullName);
                    }
                }

                // The source folder Imagenes sits in the parent of the assembly folder, the same
                // base that GetAssemblyDirectory returns.
                DirectoryInfo AllPhotos2Send =
                    new DirectoryInfo(Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().Location).Parent.FullName, "Imagenes"));

                // Only today's photos are sent: day 7 of month 3 gives the mask Codigo-0703*.jpg.
                string mask = "Codigo-{0}*.jpg";

                foreach (var file in AllPhotos2Send.GetFiles(String.Format(mask, DateTime.Today.ToString("ddMM"))))
                {
                    string destFile = Path.Combine(destPath, file.Name);
                    bool exist = File.Exists(destFile);
                    // A photo is copied when the destination lacks it or holds an older copy by
                    // LastWriteTime.
                    if (!exist || (exist && file.LastWriteTime > new FileInfo(destFile).LastWriteTime))
                    {
                        File.Copy(file.FullName, destFile, true);
                    }
                }
            }
            catch (Exception exc)
            {
                BaseUtil.LogText("No se pudieron obtener las fotos para subir.", false);
                BaseUtil.LogException(exc);
            }
        }

        /// <summary>
        /// Returns the parent of the folder holding the executing assembly; an assembly in App/bin
        /// yields App. The product files, backups, email copies and photo source used here are all
        /// placed relative to that folder.
        /// </summary>
        private static string GetAssemblyDirectory()
        {
            DirectoryInfo di = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            return Path.Combine(di.Parent.FullName);
        }

        /// <summary>
        /// Stops and disposes the timers, writes today's sales file one last time when LVInforme is
        /// on, and closes the entity model. Errors are logged, and the service still stops.
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                BaseUtil.LogText("Cerrando Servicio", false);
                // A timer that a failed start never created is skipped.
                dataTimer?.Stop();
                dataTimer?.Dispose();
                weeklyBackupTimer?.Stop();
                weeklyBackupTimer?.Dispose();
                reloadConfigTimer?.Stop();
                reloadConfigTimer?.Dispose();
                controlDBtimer?.Stop();
                controlDBtimer?.Dispose();
                dailyBackupTimer?.Stop();
                dailyBackupTimer?.Dispose();
                sucursalesUpdateTimer?.Stop();
                sucursalesUpdateTimer?.Dispose();
                try
                {
                    // The null-conditional check treats missing configuration the same as
                    // LVInforme being off.
                    if (Cache.Configuraciones?.LVInforme == true)
                    {
                        refrescarProductosDeSucursalTimer?.Stop();
                        refrescarProductosDeSucursalTimer?.Dispose();
                        ExportarVentasDelDia(DateTime.Today, false);
                    }
                }
                catch (Exception exc)
                {
                    BaseUtil.LogException(exc);
                }
                // GlobalEntities.Close runs after the timers are stopped and after any final
                // export is written.
                GlobalEntities.Close();
            }
            catch (Exception exc)
            {
                BaseUtil.LogException(exc);
            }
        }

        /// <summary>
        /// Verifica si la hora actual es el horario determinado para envio de emails
        /// </summary>
        /// <param name="time"></param>
        private void CheckEmailTime(DateTime time)
        {
            try
            {
                // A value without ':' or with non-numeric parts throws, and the catch below logs
                // it without sending anything.
                string[] lasttime = Cache.ConfiguracionEmails.emailUltimoHorario.Split(':');
                DateTime ultimo = DateTime.Today.AddHours(Int32.Parse(lasttime[0])).AddMinutes(Int32.Parse(lasttime[1]));
                if (time > ultimo && time < ultimo.AddSeconds(59))
                {
                    BaseUtil.LogText("Ultimo horario permitido: " + Cache.ConfiguracionEmails.emailUltimoHorario, true);
                    DoDailyEmail();
                    // The weekly email goes out on the configured day of the week.
                    if (time.DayOfWeek == Cache.ConfiguracionEmails.emailUltimoDiaSemana)
                    {
                        DoWeeklyEmail();
                    }
                    // The monthly report goes out on the last day of the month: day 30 in a 30-day
                    // month, and day 28 or 29 in February.
                    if (time.Day == DateTime.DaysInMonth(time.Year, time.Month))
                    {
                        DoMonthlyEmail();
                    }
                    Thread.Sleep(retardo);
                }
            }
            catch (Exception exc)
            {
                BaseUtil.LogException(exc);
            }
        }

        private void DoDailyEmail()
        {
            SendDaily();
        }

        /// <summary>
        /// Crear el archivo en la ruta indicada
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string GetArchivoDestino(string fileName)
        {
            DirectoryInfo di = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            var directorio = Path.Combine(di.Parent.FullName, "Emails");
            if (!Directory.Exists(directorio))
            {
                Directory.CreateDirectory(directorio);
            }
            return Path.Combine(directorio, String.Format(StringResources.cg(-1435016032), DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss"), fileName));
        }

        /// <summary>
        /// Envia el email diario
        /// </summary>
        private void SendDaily()
        {
            try
            {
                var hastaHoy = DateTime.Today;

                // The daily report needs emails enabled and emailDiario set. The [PdeC: name] tag
                // in the subject is added only when Sucursales.Habilitado is set.
                if (Cache.Configuraciones != null && Cache.ConfiguracionEmails.emailHabilitado && Cache.ConfiguracionEmails.emailDiario)
                {
                    string puestoDeComando = String.Empty;
                    if (Sucursales.Habilitado)
                    {
                        puestoDeComando = String.Format("[PdeC: {0}]", Sucursales.ObtenerSucursalActualNombre());
                    }

                    // GetHtmlFilePath appends .html, so the template read here is
                    // Email_formato.txt.html next to the assembly.
                    using (StreamReader sr = File.OpenText(GetHtmlFilePath("Email_formato.txt")))
                    {
                        // Each #...# placeholder is replaced either with a section built by a Get*
                        // method for today only, or with a fixed caption or image name.
                        string htmlMessage = sr.ReadToEnd().
                            Replace("#CajaGrandeVariables#", GetFechaArchivo()).
                            Replace("#Titulo#", Sucursales.Habilitado ? (Sucursales.ObtenerSucursalActualNombre() + StringResources.cg(-1435015992)) : string.Empty).
                            Replace("#Facturas#", GetVentas(hastaHoy, hastaHoy)).
                            Replace("#Ganancias#", GetGanancias(hastaHoy, hastaHoy)).
                            Replace("#DeudaPorProducto#", GetDetalleDeuda(hastaHoy, hastaHoy)).
                            Replace("#DeudaPorUsuario#", GetDeudaUsuario(hastaHoy, hastaHoy)).
                            Replace("#DeudaPorCategoria#", GetDeudaCategoria(hastaHoy, hastaHoy)).
                            Replace("#DeudaPorCliente#", GetDeudaClientes(hastaHoy, hastaHoy)).
                            Replace("#CajaChica#", "MOVIMIENTOS DEL DÍA").
                            Replace("#CajaGrande#", "Movimientos de caja chica.").
                            Replace("#CajaImagen#", "Cajas.png").
                            Replace("#CuentaImagen#", "CuentasCorrientes.png").
                            Replace("#FacturasImagen#", "FacturasCliente.png").
                            Replace("#StockImagen#", "Stock.png").
                            Replace("#GraficoImagen#", "Monitoreo.png");

                        Email email = new Email
                        {
                            FriendlyFrom = StringResources.cg(-1435015484),
                            AddressesTo = Cache.ConfiguracionEmails.emailCuentas,
                            HtmlMessage = htmlMessage,
                            Subject = EmailHelper.Subject("Día " + puestoDeComando)
                        };

                        EmailHelper.SendEmail(email);

                        BaseUtil.LogText("Email diario enviado a la cuenta: " + Cache.ConfiguracionEmails.emailCuentas, true);

                        File.WriteAllText(GetArchivoDestino("Día " + puestoDeComando), htmlMessage);
                    }
                }
            }
            catch (Exception exc)
            {
                BaseUtil.LogException(exc);
            }
        }

        private void DoWeeklyEmail()
        {
            SendWeekly();
        }

        /// <summary>
        /// Follows the same template and flow as SendDaily. It is enabled by emailSemanal and
        /// covers the seven days from six days ago through today.
        /// </summary>
        private void SendWeekly()
        {
            try
            {
                if (Cache.Configuraciones != null && Cache.ConfiguracionEmails.emailHabilitado && Cache.ConfiguracionEmails.emailSemanal)
                {
                    string puestoDeComando = String.Empty;
                    if (Sucursales.Habilitado)
                    {
                        puestoDeComando = String.Format("[PdeC: {0}]", Sucursales.ObtenerSucursalActualNombre());
                    }

                    using (StreamReader sr = File.OpenText(GetHtmlFilePath("Email_formato.txt")))
                    {
                        string htmlMessage = sr.ReadToEnd().
                            Replace("#CajaGrandeVariables#", GetFechaArchivo()).
                            Replace("#Titulo#", Sucursales.Habilitado ? (Sucursales.ObtenerSucursalActualNombre() + StringResources.cg(-1435015992)) : string.Empty).
                            Replace("#Facturas#", GetVentas(DateTime.Today.AddDays(-6), DateTime.Today)).
                            Replace("#Ganancias#", GetGanancias(DateTime.Today.AddDays(-6), DateTime.Today)).
                            Replace("#DeudaPorProducto#", GetDetalleDeuda(DateTime.Today.AddDays(-6), DateTime.Today)).
                            Replace("#DeudaPorUsuario#", GetDeudaUsuario(DateTime.Today.AddDays(-6), DateTime.Today)).
                            Replace("#DeudaPorCategoria#", GetDeudaCategoria(DateTime.Today.AddDays(-6), DateTime.Today)).
                            Replace("#DeudaPorCliente#", GetDeudaClientes(DateTime.Today.AddDays(-6), DateTime.Today)).
                            Replace("#CajaChica#", "MOVIMIENTOS DE CAJA CHICA").
                            Replace("#CajaGrande#", "Movimientos de caja chica.").
                            Replace("#CajaImagen#", "Cajas.png").
                            Replace("#CuentaImagen#", "CuentasCorrientes.png").
                            Replace("#FacturasImagen#", "FacturasCliente.png").
                            Replace("#StockImagen#", "Stock.png").
                            Replace("#GraficoImagen#", "Monitoreo.png");

                        Email email = new Email
                        {
                            FriendlyFrom = StringResources.cg(-1435015484),
                            AddressesTo = Cache.ConfiguracionEmails.emailCuentas,
                            HtmlMessage = htmlMessage,
                            Subject = EmailHelper.Subject("Semana " + puestoDeComando)
                        };

                        EmailHelper.SendEmail(email);

                        BaseUtil.LogText("Email semanal enviado a la cuenta: " + Cache.ConfiguracionEmails.emailCuentas, true);

                        File.WriteAllText(GetArchivoDestino("Semana " + puestoDeComando), htmlMessage);
                    }
                }
            }
            catch (Exception exc)
            {
                BaseUtil.LogException(exc);
            }
        }

        private void DoMonthlyEmail()
        {
            SendMonthly();
        }

        /// <summary>
        /// Follows the same flow again, enabled by emailMensual, from the first day of the current
        /// month through today. The #CajaChica# heading is left empty.
        /// </summary>
        private void SendMonthly()
        {
            try
            {
                if (Cache.Configuraciones != null && Cache.ConfiguracionEmails.emailHabilitado && Cache.ConfiguracionEmails.emailMensual)
                {
                    string puestoDeComando = String.Empty;
                    if (Sucursales.Habilitado)
                    {
                        puestoDeComando = String.Format("[PdeC: {0}]", Sucursales.ObtenerSucursalActualNombre());
                    }

                    using (StreamReader sr = File.OpenText(GetHtmlFilePath("Email_formato.txt")))
                    {
                        // Example: on day 30 of a month, desdeMes is day 1 of that month, so the
                        // report covers 30 days.
                        DateTime desdeMes = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                        #region Html

                        string htmlMessage = sr.ReadToEnd().
                                Replace("#CajaGrandeVariables#", GetFechaArchivo()).
                                Replace("#Titulo#", Sucursales.Habilitado ? (Sucursales.ObtenerSucursalActualNombre() + StringResources.cg(-1435015992)) : string.Empty).
                                Replace("#Facturas#", GetVentas(desdeMes, DateTime.Today)).
                                Replace("#Ganancias#", GetGanancias(desdeMes, DateTime.Today)).
                                Replace("#DeudaPorProducto#", GetDetalleDeuda(desdeMes, DateTime.Today)).
                                Replace("#DeudaPorUsuario#", GetDeudaUsuario(desdeMes, DateTime.Today)).
                                Replace("#DeudaPorCategoria#", GetDeudaCategoria(desdeMes, DateTime.Today)).
                                Replace("#DeudaPorCliente#", GetDeudaClientes(desdeMes, DateTime.Today)).
                                Replace("#CajaChica#", "").
                                Replace("#CajaGrande#", "Movimientos de caja chica.").
                                Replace("#CajaImagen#", "Cajas.png").
                                Replace("#CuentaImagen#", "CuentasCorrientes.png").
                                Replace("#FacturasImagen#", "FacturasCliente.png").
                                Replace("#StockImagen#", "Stock.png").
                                Replace("#GraficoImagen#", "Monitoreo.png");

                        #endregion

                        Email email = new Email
                        {
                            FriendlyFrom = StringResources.cg(-1435015484),
                            AddressesTo = Cache.ConfiguracionEmails.emailCuentas,
                            HtmlMessage = htmlMessage,
                            Subject = EmailHelper.Subject("Mes " + puestoDeComando)
                        };

                        EmailHelper.SendEmail(email);

                        BaseUtil.LogText("Email mensual enviado a la cuenta: " + Cache.ConfiguracionEmails.emailCuentas, true);

                        File.WriteAllText(GetArchivoDestino("Mes " + puestoDeComando), htmlMessage);
                    }
                }
            }
            catch (Exception exc)
            {
                BaseUtil.LogException(exc);
            }
        }

        /// <summary>
        /// Timestamp for the report header. It keeps colons because it goes into HTML, not into a
        /// file name.
        /// </summary>
        private string GetFechaArchivo()
        {
            return DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");
        }

        /// <summary>
        /// Builds an HTML table of today's main cash box movements, or returns a fixed message when
        /// the result is null or empty. Only the Saldo column is formatted with
        /// BaseUtil.FormatoImporte.
        /// </summary>
        private string GetCajaGrandeMes()
        {
            var movimientosCajaDia = (new OrquestadorCaja()).ListarMovimientosCajaGrande(DateTime.Today, DateTime.Today).Valores;
            
            if (movimientosCajaDia == null || movimientosCajaDia.Count == 0)
            {
                return "No se registran movimientos en los últimos 7 días.";
            }

            StringBuilder sb = new StringBuilder("<table class='panel rounded shadow' style='width: 100%;'>" +
                                               "<thead>" +
                                                    "<th align='left' width='10%'>Fecha</th>" +
                                                    "<th align='left' width='40%'>Descripción</th>" +
                                                    "<th align='left' width='10%'>Ingreso</th>" +
                                                    "<th align='left' width='10%'>Egreso</th>" +
                                                    "<th align='left' width='10%'>Saldo</th>" +
                                            "</thead><tbody>");

            foreach (Caja caja in movimientosCajaDia)
            {
                sb.Append("<tr>");
                sb.Append(String.Format("<td>{0}</td>", caja.fecha.ToString(BaseUtil.FormatoFechaSegundos)));
                sb.Append(String.Format("<td>{0}</td>", caja.descripcion));
                sb.Append(String.Format("<td>{0}</td>", caja.ingreso));
                sb.Append(String.Format("<td>{0}</td>", caja.egreso));
                sb.Append(String.Format("<td>{0}</td>", caja.saldo.ToString(BaseUtil.FormatoImporte)));
                sb.Append("</tr>");
            }
            sb.Append("</tbody></table>");
            return sb.ToString();
        }

        /// <summary>
        /// Builds an HTML table of today's petty-cash movements. An invoice expands into one row
        /// per item from ObtenerMovimientosCajaChicaDetalles plus rows for its general discounts.
        /// Other movements take a single row.
        /// </summary>
        private string GetCajaChicaMes()
        {
            OrquestadorEstrategias or = new OrquestadorEstrategias();
            var movimientosCajaDia = or.ObtenerMovimientosCajaChica(DateTime.Today, DateTime.Today);

            if (movimientosCajaDia == null || movimientosCajaDia.Count == 0)
            {
                return "No se registran movimientos en los últimos 7 días.";
            }

            StringBuilder sb = new StringBuilder("<table class='panel rounded shadow' style='width: 100%;'>" +
                                              "<thead>" +
                                                "<th align='left' width='10%'>Fecha</th>" +
                                                "<th align='left' width='15%'>Código</th>" +
                                                "<th align='left' width='15%'>Factura</th>" +
                                                "<th align='left' width='10%'>Monto</th>" +
                                                "<th align='left' width='15%'>Usuario</th>" +
                                                "<th align='left' width='5%'>Unidades</th>" +
                                                "<th align='left' width='15%'>Descripcion</th>" +
                                                "<th align='left' width='5%'>Tipo</th>" +
                                                "<th align='left' width='10%'>Acumulado</th>" +
                                        "</thead><tbody>");

            // Details and discounts are fetched once for all invoice ids, then filtered per
            // movement inside the loop.
            var idCajas = movimientosCajaDia.Select(c => c.IdFactura).Distinct().ToList();

            var detalles = or.ObtenerMovimientosCajaChicaDetalles(idCajas);

            var descuentos = or.ObtenerDescuentosGeneralesFacturas(idCajas);

            // These remember the previous movement. isLastNotFactura is true when that movement
            // had an invoice id, and lastTotal and lastSaldo hold its amounts for the summary row.
            bool isLastNotFactura = false;
            string lastDescription = string.Empty;
            decimal lastTotal = 0;
            decimal lastSaldo = 0;

            foreach (var caja in movimientosCajaDia)
            {
                // A summary row with the previous movement's Importe and Saldo is inserted when
                // that movement was an invoice and the description has changed.
                if (isLastNotFactura && lastDescription != caja.Descripcion)
                {
                    sb.Append("<tr>");
                    sb.Append(String.Format("<td>{0}</td>", ""));
                    sb.Append(String.Format("<td>{0}</td>", ""));
                    sb.Append(String.Format("<td>{0}</td>", StringResources.cg(-1435014630)));
                    sb.Append(String.Format("<td>{0}</td>", lastTotal.ToString(BaseUtil.FormatoImporte)));
                    sb.Append(String.Format("<td>{0}</td>", ""));
                    sb.Append(String.Format("<td>{0}</td>", ""));
                    sb.Append(String.Format("<td>{0}</td>", ""));
                    sb.Append(String.Format("<td>{0}</td>", lastSaldo.ToString(BaseUtil.FormatoImporte)));
                    sb.Append("</tr>");
                }
                if (caja.IdFactura > 0)
                {
                    int i = 0;
                    foreach (Venta ventasPorFactura in detalles.Where(vpf => vpf.IdFactura == caja.IdFactura))
                    {
                        sb.Append("<tr>");
                        // Only an invoice's first item row carries its date, code, type and
                        // seller. The type is NC when the code contains "NC" and FA otherwise.
                        sb.Append(String.Format("<td>{0}</td>", (i == 0 ? caja.FechaDate.ToString(BaseUtil.FormatoFechaSegundos) : string.Empty)));
                        sb.Append(String.Format("<td>{0}</td>", (i == 0 ? caja.Codigo : string.Empty)));
                        sb.Append(String.Format("<td>{0}</td>", (i == 0 ? caja.Codigo.Contains("NC") ? "NC" : "FA" : string.Empty)));
                        sb.Append(String.Format("<td>{0}</td>", ventasPorFactura.ImporteProducto.ToString(BaseUtil.FormatoImporte)));
                        sb.Append(String.Format("<td>{0}</td>", (i == 0 ? caja.Vendedor : string.Empty)));
                        sb.Append(String.Format("<td>{0}</td>", ventasPorFactura.Unidades));
                        sb.Append(String.Format("<td>{0}</td>", ventasPorFactura.Producto));
                        sb.Append(String.Format("<td>{0}</td>", string.Empty));
                        sb.Append("</tr>");
                        i++;
                    }

                    foreach (Venta ventaPorFacturaDescuento in descuentos.Where(vpf => vpf.IdFactura == caja.IdFactura))
                    {
                        sb.Append("<tr>");
                        sb.Append(String.Format("<td>{0}</td>", string.Empty));
                        sb.Append(String.Format("<td>{0}</td>", string.Empty));
                        sb.Append(String.Format("<td>{0}</td>", ventaPorFacturaDescuento.Nombre));
                        sb.Append(String.Format("<td>{0}</td>", ventaPorFacturaDescuento.ImporteProducto.ToString(BaseUtil.FormatoImporte)));
                        sb.Append(String.Format("<td>{0}</td>", string.Empty));
                        sb.Append(String.Format("<td>{0}</td>", string.Empty));
                        sb.Append(String.Format("<td>{0}</td>", string.Empty));
                        sb.Append(String.Format("<td>{0}</td>", string.Empty));
                        sb.Append("</tr>");
                    }
                }
                else
                {
                    sb.Append("<tr>");
                    sb.Append(String.Format("<td>{0}</td>", caja.FechaDate.ToString(BaseUtil.FormatoFechaSegundos)));
                    sb.Append(String.Format("<td>{0}</td>", string.Empty));
                    sb.Append(String.Format(StringResources.cg(-1435014533), puestoComando(caja.IdTipoCaja), caja.Descripcion));
                    // Movements whose description contains Apertura show their Saldo as the
                    // amount; others show Importe.
                    sb.Append(String.Format("<td>{0}</td>", (caja.Descripcion.Contains("Apertura") ? caja.Saldo.ToString(BaseUtil.FormatoImporte) : caja.Importe.ToString(BaseUtil.FormatoImporte))));
                    sb.Append(String.Format("<td>{0}</td>", caja.Vendedor));
                    sb.Append(String.Format("<td>{0}</td>", string.Empty));
                    sb.Append(String.Format("<td>{0}</td>", string.Empty));
                    sb.Append(String.Format("<td>{0}</td>", caja.Saldo.ToString(BaseUtil.FormatoImporte)));
                    sb.Append("</tr>");
                }
                isLastNotFactura = (caja.IdFactura > 0);
                lastDescription = caja.Descripcion;
                lastTotal = caja.Importe;
                lastSaldo = caja.Saldo;
            }
            sb.Append("</tbody></table>");
            return sb.ToString();
        }

        /// <summary>
        /// Gives the prefix for a non-invoice row by cash box type: 1 gives [CG], 2 gives [CC], and
        /// any other id gives nothing.
        /// </summary>
        private string puestoComando(int tipoCajaId)
        {
            switch (tipoCajaId)
            {
                case 1:
                    return "[CG] ";
                case 2:
                    return "[CC] ";
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Builds today's customer account movements as an HTML table. The invoice number cell is
        /// empty for movements without an invoice.
        /// </summary>
        private string GetCtasCtesClientesDia()
        {
            var movimientosCajaDia = new OrquestadorCtaCte().ListarMovimientosClientes(DateTime.Today, DateTime.Today).Valores;

            if (movimientosCajaDia == null || movimientosCajaDia.Count == 0)
            {
                return "No se registran movimientos en los últimos 7 días.";
            }

            StringBuilder sb = new StringBuilder("<table class='panel rounded shadow' style='width: 100%;'>" +
                                               "<thead>" +
                                                    "<th align='left' width='20%'>Cliente</th>" +
                                                    "<th align='left' width='10%'>Fecha</th>" +
                                                    "<th align='left' width='35%'>Descripción</th>" +
                                                    "<th align='left' width='10%'>Factura</th>" +
                                                    "<th align='left' width='15%'>Importe</th>" +
                                                    "<th align='left' width='10%'>Saldo</th>" +
                                            "</thead><tbody>");

            foreach (CtaCte mov in movimientosCajaDia)
            {
                sb.Append("<tr>");
                sb.Append(String.Format("<td>{0}</td>", mov.Cliente.razonSocial));
                sb.Append(String.Format("<td>{0}</td>", mov.fecha.ToString(BaseUtil.FormatoFechaSegundos)));
                sb.Append(String.Format("<td>{0}</td>", mov.descripcion));
                sb.Append(String.Format("<td>{0}</td>", mov.Factura != null ? mov.Factura.numero : String.Empty));
                sb.Append(String.Format("<td>{0}</td>", mov.importe.ToString(BaseUtil.FormatoImporte)));
                sb.Append(String.Format("<td>{0}</td>", mov.saldo.ToString(BaseUtil.FormatoImporte)));
                sb.Append("</tr>");
            }
            sb.Append("</tbody></table>");
            return sb.ToString();
        }

        /// <summary>
        /// Uses the same layout as the customer table, for supplier account movements and their
        /// purchase invoices.
        /// </summary>
        private string GetCtasCtesProveedoresDia()
        {
            var movimientosCajaDia = new OrquestadorCtaCte().ListarMovimientosProveedores(DateTime.Today, DateTime.Today).Valores;

            if (movimientosCajaDia == null || movimientosCajaDia.Count == 0)
            {
                return "No se registran movimientos en los últimos 7 días.";
            }

            StringBuilder sb = new StringBuilder("<table class='panel rounded shadow' style='width: 100%;'>" +
                                              "<thead>" +
                                                   "<th align='left' width='20%'>Proveedor</th>" +
                                                   "<th align='left' width='10%'>Fecha</th>" +
                                                   "<th align='left' width='35%'>Descripción</th>" +
                                                   "<th align='left' width='10%'>Factura</th>" +
                                                   "<th align='left' width='15%'>Importe</th>" +
                                                   "<th align='left' width='10%'>Saldo</th>" +
                                           "</thead><tbody>");

            foreach (CtaCteProveedor mov in movimientosCajaDia)
            {
                sb.Append("<tr>");
                sb.Append(String.Format("<td>{0}</td>", mov.Proveedor.razonSocial));
                sb.Append(String.Format("<td>{0}</td>", mov.fecha.ToString(BaseUtil.FormatoFechaSegundos)));
                sb.Append(String.Format("<td>{0}</td>", mov.descripcion));
                sb.Append(String.Format("<td>{0}</td>", mov.FacturaCompra != null ? mov.FacturaCompra.numero : String.Empty));
                sb.Append(String.Format("<td>{0}</td>", mov.importe.ToString(BaseUtil.FormatoImporte)));
                sb.Append(String.Format("<td>{0}</td>", mov.saldo.ToString(BaseUtil.FormatoImporte)));
                sb.Append("</tr>");
            }
            sb.Append("</tbody></table>");
            return sb.ToString();
        }

        /// <summary>
        /// Lists today's purchase invoices. The amount of each is the sum of total over its Compra
        /// lines.
        /// </summary>
        private string GetCompras()
        {
            var compras = new OrquestadorCompra().ObtenerFacturasCompraProveedores(DateTime.Today, DateTime.Today);

            if (compras == null || compras.Count == 0)
            {
                return "No se registran movimientos en los últimos 7 días.";
            }

            StringBuilder sb = new StringBuilder("<table class='panel rounded shadow' style='width: 100%;'>" +
                                                       "<thead>" +
                                                            "<th align='left' width='20%'>Proveedor</th>" +
                                                            "<th align='left' width='10%'>Fecha</th>" +
                                                            "<th align='left' width='35%'>Factura</th>" +
                                                            "<th align='left' width='15%'>Importe</th>" +
                                                    "</thead><tbody>");

            foreach (FacturaCompra mov in compras)
            {
                sb.Append("<tr>");
                sb.Append(String.Format("<td>{0}</td>", mov.Proveedor.razonSocial));
                sb.Append(String.Format("<td>{0}</td>", mov.fecha.ToString(BaseUtil.FormatoFechaSegundos)));
                sb.Append(String.Format("<td>{0}</td>", mov.numero));
                sb.Append(String.Format("<td>{0}</td>", mov.Compra.Sum(c => c.total).ToString(BaseUtil.FormatoImporte)));
                sb.Append("</tr>");
            }
            sb.Append("</tbody></table>");
            return sb.ToString();
        }

        /// <summary>
        /// Lists today's credit notes with their date, number and total.
        /// </summary>
        private string DevolucionesParciales()
        {
            var notas = new OrquestadorFacturacion().ObtenerNCs(DateTime.Today, DateTime.Today).Valores;

            if (notas == null || notas.Count == 0)
            {
                return "No se registran movimientos en el día de la fecha.";
            }

            StringBuilder sb = new StringBuilder("<table class='panel rounded shadow' style='width: 100%;'>" +
                                                       "<thead>" +
                                                            "<th align='left' width='30%'>Fecha</th>" +
                                                            "<th align='left' width='35%'>Número NC</th>" +
                                                            "<th align='left' width='15%'>Importe</th>" +
                                                    "</thead><tbody>");

            foreach (Factura mov in notas)
            {
                sb.Append("<tr>");
                sb.Append(String.Format("<td>{0}</td>", mov.fecha.ToString(BaseUtil.FormatoFechaSegundos)));
                sb.Append(String.Format("<td>{0}</td>", mov.numero));
                sb.Append(String.Format("<td>{0}</td>", mov.total.ToString(BaseUtil.FormatoImporte)));
                sb.Append("</tr>");
            }
            sb.Append("</tbody></table>");
            return sb.ToString();
        }

        /// <summary>
        /// Lists today's invoices with total and TotalDto side by side.
        /// </summary>
        private string GetFacturasOriginales()
        {
            var notas = new OrquestadorFacturacion().ObtenerFacturasDto(DateTime.Today, DateTime.Today);

            if (notas == null || notas.Count == 0)
            {
                return "No se registran movimientos en el día de la fecha.";
            }

            StringBuilder sb = new StringBuilder("<table class='panel rounded shadow' style='width: 100%;'>" +
                                                       "<thead>" +
                                                            "<th align='left' width='20%'>Fecha</th>" +
                                                            "<th align='left' width='20%'>Número</th>" +
                                                            "<th align='left' width='30%'>Importe</th>" +
                                                            "<th align='left' width='25%'>Importe Original</th>" +
                                                    "</thead><tbody>");

            foreach (FacturaVO mov in notas)
            {
                sb.Append("<tr>");
                sb.Append(String.Format("<td>{0}</td>", mov.fecha.ToString(BaseUtil.FormatoFechaSegundos)));
                sb.Append(String.Format("<td>{0}</td>", mov.numero));
                sb.Append(String.Format("<td>{0}</td>", mov.total.ToString(BaseUtil.FormatoImporte)));
                sb.Append(String.Format("<td>{0}</td>", mov.TotalDto.ToString(BaseUtil.FormatoImporte)));
                sb.Append("</tr>");
            }
            sb.Append("</tbody></table>");
            return sb.ToString();
        }

        /// <summary>
        /// Lists voided invoices with the nombre of the user who voided each one.
        /// </summary>
        private string GetAnulacionesFactura()
        {
            var anuladas = new OrquestadorEstrategias().ObtenerFacturasAnuladas(0).Valores;

            if (anuladas == null || anuladas.Count == 0)
            {
                return "No se registran movimientos en el día de la fecha.";
            }

            StringBuilder sb = new StringBuilder("<table class='panel rounded shadow' style='width: 100%;'>" +
                                                       "<thead>" +
                                                            "<th align='left' width='15%'>Fecha</th>" +
                                                            "<th align='left' width='20%'>Número</th>" +
                                                            "<th align='left' width='35%'>Importe</th>" +
                                                            "<th align='left' width='25%'>Usuario</th>" +
                                                    "</thead><tbody>");

            foreach (FacturaAnulada mov in anuladas)
            {
                sb.Append("<tr>");
                sb.Append(String.Format("<td>{0}</td>", mov.Factura.fecha.ToString(BaseUtil.FormatoFechaSegundos)));
                sb.Append(String.Format("<td>{0}</td>", mov.Factura.numero));
                sb.Append(String.Format("<td>{0}</td>", mov.Factura.total.ToString(BaseUtil.FormatoImporte)));
                sb.Append(String.Format("<td>{0}</td>", mov.UsuarioAnula.nombre));
                sb.Append("</tr>");
            }
            sb.Append("</tbody></table>");
            return sb.ToString();
        }

        /// <summary>
        /// Builds a table of sales rows from desde to hasta, ending with a TOTAL row that sums
        /// Importe. The amounts use the default decimal formatting, not FormatoImporte.
        /// </summary>
        private string GetVentas(DateTime desde, DateTime hasta)
        {
            var ventas = new OrquestadorEstrategias().ObtenerVentas(desde, hasta, true).Valores;

            if (ventas == null || ventas.Count == 0)
            {
                return "No se registran movimientos en el día de la fecha.";
            }

            StringBuilder sb = new StringBuilder("<table class='panel rounded shadow' style='width: 100%;'>" +
                                                                  "<thead>" +
                                                                  "<th align='left' width='35%'>Usuario de Venta</th>" +
                                                                  "<th align='left' width='45%'>Importe</th>" +
                                                          "</thead><tbody>");

            foreach (Venta venta in ventas)
            {
                sb.Append("<tr>");
                sb.Append(String.Format("<td>{0}</td>", venta.Fecha));
                sb.Append(String.Format("<td>{0}</td>", venta.Importe));
                sb.Append("</tr>");
            }
            sb.Append("<tr>");
            sb.Append("<td align='left'>TOTAL:</td>");
            sb.Append(String.Format("<td>{0}</td>", ventas.Sum(v => v.Importe)));
            sb.Append("</tr>");
            sb.Append("</tbody></table>");
            return sb.ToString();
        }

        /// <summary>
        /// Shows sales per category for the range. The deposits row from ObtenerSenias is appended
        /// only when there are category sales, so an empty range returns the fixed message without
        /// deposits. Example: categories of 100 and 50 plus deposits of 20 give a total of 170.
        /// </summary>
        private string GetDeudaCategoria(DateTime desde, DateTime hasta)
        {
            var ventas = new OrquestadorEstrategias().ObtenerVentasCategoriaSinSenia(desde, hasta).Valores;

            if (ventas == null || ventas.Count == 0)
            {
                return "No se registran movimientos en el día de la fecha.";
            }
            
            ventas.Add(new OrquestadorEstrategias().ObtenerSenias(desde, hasta));

            StringBuilder sb = new StringBuilder("<table class='panel rounded shadow' style='width: 100%;'>" +
                                                                  "<thead>" +
                                                                  "<th align='left' width='35%'>Categoria</th>" +
                                                                  "<th align='left' width='25%'>Importe</th>" +
                                                          "</thead><tbody>");


            decimal total = 0;
            foreach (Venta venta in ventas)
            {
                sb.Append("<tr>");
                sb.Append(String.Format("<td>{0}</td>", venta.Categoria));
                sb.Append(String.Format("<td>{0}</td>", venta.Importe));
                sb.Append("</tr>");

                total += venta.Importe;
            }
            sb.Append("<tr>");
            sb.Append("<td align='left'>TOTAL:</td>");
            sb.Append(String.Format("<td>{0}</td>", total));
            sb.Append("</tr>");
            sb.Append("</tbody></table>");
            return sb.ToString();
        }

        /// <summary>
        /// Shows sales per seller name, ending with a TOTAL row that sums Importe.
        /// </summary>
        private string GetDeudaUsuario(DateTime desde, DateTime hasta)
        {
            var ventas = new OrquestadorEstrategias().ObtenerVentasUsuario(desde, hasta).Valores;

            if (ventas == null || ventas.Count == 0)
            {
                return "No se registran movimientos en el día de la fecha.";
            }

            StringBuilder sb = new StringBuilder("<table class='panel rounded shadow' style='width: 100%;'>" +
                                                                  "<thead>" +
                                                                  "<th align='left' width='35%'>Nombre de Vendedor</th>" +
                                                                  "<th align='left' width='25%'>Importe</th>" +
                                                          "</thead><tbody>");
            
            foreach (Venta venta in ventas)
            {
                sb.Append("<tr>");
                sb.Append(String.Format("<td>{0}</td>", venta.Nombre));
                sb.Append(String.Format("<td>{0}</td>", venta.Importe));
                sb.Append("</tr>");
            }
            sb.Append("<tr>");
            sb.Append("<td align='left'>TOTAL:</td>");
            sb.Append(String.Format("<td>{0}</td>", ventas.Sum(v => v.Importe)));
            sb.Append("</tr>");
            sb.Append("</tbody></table>");
            return sb.ToString();
        }

        /// <summary>
        /// Shows per-product amounts for the range, with the deposits row appended after the empty
        /// check, as in GetDeudaCategoria. Example: Importe 0, ImporteProducto 100 and ImporteIVA
        /// 21 show 121 and add 121 to the total.
        /// </summary>
        private string GetDetalleDeuda(DateTime desde, DateTime hasta)
        {
            var ventas = new OrquestadorEstrategias().ObtenerVentasProductoSinSenia(desde, hasta).Valores;

            if (ventas == null || ventas.Count == 0)
            {
                return "No se registran movimientos en el día de la fecha.";
            }
            
            ventas.Add(new OrquestadorEstrategias().ObtenerSenias(desde, hasta));

            StringBuilder sb = new StringBuilder("<table class='panel rounded shadow' style='width: 100%;'>" +
                                                                  "<thead>" +
                                                                  "<th align='left' width='15%'>Código</th>" +
                                                                  "<th align='left' width='50%'>Descripción</th>" +
                                                                  "<th align='left' width='35%'>Importe</th>" +
                                                          "</thead><tbody>");

            decimal total = 0;
            foreach (var venta in ventas)
            {
                sb.Append("<tr>");
                sb.Append(String.Format("<td>{0}</td>", venta.Codigo));
                sb.Append(String.Format("<td>{0}</td>", venta.Producto));
                // The amount shown and totalled per product includes IVA; the deposits row (ObtenerSenias) carries Importe.
                sb.Append(String.Format("<td>{0}</td>", (venta.Importe + venta.ImporteProducto + venta.ImporteIVA)));
                sb.Append("</tr>");
                total += venta.Importe + venta.ImporteProducto + venta.ImporteIVA;
            }
            sb.Append("<tr>");
            sb.Append("<td align='left'>TOTAL:</td>");
            sb.Append(String.Format("<td>{0}</td>", total));
            sb.Append("</tr>");
            sb.Append("</tbody></table>");
            return sb.ToString();
        }

        /// <summary>
        /// Sums Ganancia over the range and shows the sum only when it is positive; a zero or
        /// negative sum, or no data, shows 0. Example: daily values 80 and -30 give 50, while -20
        /// and 5 give 0.
        /// </summary>
        string GetGanancias(DateTime desde, DateTime hasta)
        {
            decimal ganancia = 0;

            var Ganancias = new OrquestadorFacturacion().ObtenerGananciaDiaria(desde, hasta);

            if (Ganancias != null && Ganancias.Count > 0)
            {
                if (Ganancias.Sum(d => d.Ganancia) > 0)
                    ganancia = Ganancias.Sum(d => d.Ganancia);
            }

            StringBuilder sb = new StringBuilder("<table class='panel rounded shadow' style='width: 100%;'>" +
                                                   "<thead>" +
                                                          "<th align='left' width='35%'>Ganancia Calculada</th>" +
                                                   "</thead><tbody>");

            sb.Append(String.Format("<tr><td>{0}</td></tr>", ganancia));

            return sb.ToString();
        }

        /// <summary>
        /// Lists customers with debt in the range, showing RazonSocial, CUIT and Monto.
        /// </summary>
        string GetDeudaClientes(DateTime desde, DateTime hasta)
        {
            var deudasClientes = new OrquestadorCtaCte().ListarDeudaClientes(desde, hasta).Valores;

            if (deudasClientes == null || deudasClientes.Count == 0)
            {
                return "No se registran movimientos en los últimos 7 días.";
            }

            StringBuilder sb = new StringBuilder("<table class='panel rounded shadow' style='width: 100%;'>" +
                                                   "<thead>" +
                                                        "<th align='left' width='30%'>Nombre del Cliente</th>" +
                                                        "<th align='left' width='20%'>CUIT</th>" +
                                                        "<th align='left' width='30%'>Monto</th>" +
                                                "</thead><tbody>");

            foreach (DeudaVO deuda in deudasClientes)
            {
                sb.Append("<tr>");
                sb.Append(String.Format("<td>{0}</td>", deuda.RazonSocial));
                sb.Append(String.Format("<td>{0}</td>", deuda.CUIT));
                sb.Append(String.Format("<td>{0}</td>", deuda.Monto));
                sb.Append("</tr>");
            }
            sb.Append("</tbody></table>");
            return sb.ToString();
        }

        /// <summary>
        /// CodeBase is a file URI, so it is converted to a local path before the directory is
        /// taken. The .html extension is then appended to wp.
        /// </summary>
        private String GetHtmlFilePath(string wp)
        {
            String rutaFichero = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
            return Path.Combine(rutaFichero, wp + ".html");
        }

        /// <summary>
        /// Disposes the container created in InitializeComponent, then lets the service base
        /// dispose its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
