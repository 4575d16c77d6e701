/*
 * Exercises the notification service (ServicioNotificaciones) by invoking its private start, stop
 * and timer handlers through reflection. The checks look at the files, zips, table rows and
 * e-mails those calls leave. Each test instance creates a unique temporary dropbox folder with
 * branch 1's subfolder, and Dispose deletes it. Servicio resets the database into that folder,
 * seeds products 5 and 621, and saves the dropbox and branch settings, so the handlers take their
 * paths from there. Some file and field names are read from the service's own private static
 * fields, and others are used as they stand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Timers;
using BaseLibrary;
using Dapper;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using ElleVex.Notificaciones;
using Xunit;

namespace PuntoDeVenta.Tests
{
    [Collection("BaseDeDatos")]
    public class ServicioNotificacionesTests : IDisposable
    {
        /// <summary>
        /// Private instance members: OnStart, OnStop, the handlers and the Timer fields are all
        /// reached with these flags.
        /// </summary>
        static readonly BindingFlags Privado = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// Read before and after OnStop, so that only the lines written in between are checked.
        /// </summary>
        static readonly string Logs = BaseUtil.GetLogsDir();
        /// <summary>
        /// Parent of the base path; the handlers use folders beside it here (Imagenes, Backups and
        /// others).
        /// </summary>
        static readonly string Carpeta = BaseUtil.GetBasePath().Parent.FullName;
        readonly BaseDeDatos db;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a folder of its own and no
        /// branch files are shared.
        /// </summary>
        readonly string dropbox = Path.Combine(Path.GetTempPath(), "dropbox-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Branch 1's folder, matching the nroSucursal "1" that Servicio saves.
        /// </summary>
        string Sucursal => Path.Combine(dropbox, "ElleVex", "1");

        /// <summary>
        /// Files are joined in name order. The result is empty when the folder is missing, so
        /// Substring(antes.Length) still works on the later read.
        /// </summary>
        static string LeerLogs() =>
            Directory.Exists(Logs) ? string.Concat(Directory.GetFiles(Logs).OrderBy(f => f).Select(File.ReadAllText)) : string.Empty;

        /// <summary>
        /// Reads a private static string of the service by field name, so the test uses exactly the
        /// file name the service uses.
        /// </summary>
        static string Archivo(string campo) =>
            (string)typeof(ServicioNotificaciones).GetField(campo, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        public ServicioNotificacionesTests(BaseDeDatos db)
        {
            this.db = db;
            // Created before any handler runs, because the handlers look for branch files in it.
            Directory.CreateDirectory(Sucursal);
        }

        public void Dispose()
        {
            Directory.Delete(dropbox, true);
        }

        /// <summary>A sale of the product on screen, paid in cash.</summary>
        static FacturaVO VentaEnEfectivo(OrquestadorFacturacion facturacion, TipoFacturaEnum tipo, Producto producto, decimal cantidad, decimal precio)
        {
            FacturaVO venta = facturacion.CrearFactura((int)tipo);
            facturacion.CrearFacturaDetalle(cantidad, producto.descripcion, venta, producto.codigo, precio, producto, false, producto.descripcion, null, 21);
            venta.Recalcular();
            // A single cash payment covering the whole sale, cantidad × precio: 2 × 1000 gives
            // 2000.
            venta.Pagos = new List<PagoVO> { new PagoVO { IdTipoPago = (int)TipoPagoEnum.Efectivo, Importe = cantidad * precio } };
            return venta;
        }

        /// <summary>
        /// On a database made from the schema, in the file the service names beside its folder,
        /// with a branch's settings and no products file yet, the start passes and starts its timers.
        /// </summary>
        [Fact]
        public void Start_OnTheSchemaDatabase_StartsItsTimers()
        {
            string carpeta = BaseUtil.GetBasePath().Parent.FullName;
            // Puts the database in the file the service names (field ArchivoSDF), under the same
            // parent folder the service uses.
            db.Reiniciar(Path.Combine(carpeta, Archivo("ArchivoSDF")));
            // Removes the products file, so the start runs with none present.
            File.Delete(Path.Combine(carpeta, Archivo("ProductosSucursalFile")));
            OrquestadorParametros.GuardarConfiguracion("dropbox", Path.Combine(carpeta, "Dropbox"));
            OrquestadorParametros.GuardarConfiguracion("nroSucursal", "1");
            var servicio = new ServicioNotificaciones();

            // OnStart takes the service's argument array; an empty one stands for a start with no
            // arguments.
            typeof(ServicioNotificaciones).GetMethod("OnStart", Privado).Invoke(servicio, new object[] { new string[0] });
            // Collects every Timer field that is non-null after the start; OnStop runs before the
            // assertion.
            var timers = typeof(ServicioNotificaciones).GetFields(Privado).Where(f => f.FieldType == typeof(Timer))
                .Select(f => (Timer)f.GetValue(servicio)).Where(t => t != null).ToList();
            typeof(ServicioNotificaciones).GetMethod("OnStop", Privado).Invoke(servicio, null);

            // Six timers are expected to be set up by the start.
            Assert.Equal(6, timers.Count);
        }

        [Fact]
        public void Stop_WithoutTimers_LogsNoError()
        {
            string antes = LeerLogs();

            // A fresh service never started, so its timer fields are still null when OnStop runs.
            typeof(ServicioNotificaciones).GetMethod("OnStop", Privado).Invoke(new ServicioNotificaciones(), null);

            // Keeps only what was logged after "antes"; this relies on the log files only growing
            // during the call.
            string log = LeerLogs().Substring(antes.Length);
            Assert.DoesNotContain("OnStop", log);
        }

        /// <summary>
        /// A fresh database with products 5 and 621 and a branch's settings (and the ones given,
        /// name then value), in a branch folder of its own.
        /// </summary>
        ServicioNotificaciones Servicio(params string[] parametros)
        {
            // The database lives in the test's own folder, so later tests can compare backups and
            // zips against this file's size.
            db.Reiniciar(Path.Combine(dropbox, "Datos_v2.sdf"));
            // Inserts products 5 and 621 with the prodSucId values "1-5" and "1-621".
            using (var conexion = GlobalEntities.Connection)
                conexion.Execute("INSERT INTO Producto (id, codigo, descripcion, prodSucId, esProductoPadre, estampado, activo) VALUES (@id, @codigo, @descripcion, @prodSucId, 0, 0, 1)",
                    new[] { new { id = 5, codigo = "P5", descripcion = "Viejo", prodSucId = "1-5" }, new { id = 621, codigo = "P621", descripcion = "Remera", prodSucId = "1-621" } });
            OrquestadorParametros.GuardarConfiguracion("dropbox", dropbox);
            OrquestadorParametros.GuardarConfiguracion("nroSucursal", "1");
            // Settings come in name/value pairs: parametros[i] is the name and parametros[i + 1]
            // its value, so an odd count throws IndexOutOfRangeException.
            for (int i = 0; i < parametros.Length; i += 2)
                OrquestadorParametros.GuardarConfiguracion(parametros[i], parametros[i + 1]);
            // Reloads the cached settings so that the new service sees the values just saved.
            Cache.CargarConfiguraciones(true);
            return new ServicioNotificaciones();
        }

        /// <summary>Runs a method of the service, a timer's handler with no event data.</summary>
        static void Llamar(ServicioNotificaciones servicio, string metodo) =>
            typeof(ServicioNotificaciones).GetMethod(metodo, Privado).Invoke(servicio,
                typeof(ServicioNotificaciones).GetMethod(metodo, Privado).GetParameters().Length == 0 ? null : new object[2]);

        [Fact]
        public void DataTimer_ImportsTheBranchFileAndArchivesIt()
        {
            var servicio = Servicio();
            // Creates the table where the import records each branch file and whether it finished.
            ElleVex.Modelo.Sucursales.CrearTablaTransaccionesSucursales();
            string archivo = Path.Combine(Sucursal, "StockCentral_1.txt");
            File.WriteAllText(archivo, "<Talle Accion=\"0\" descripcion=\"XL\" />\n");
            // Branch 1's log folder, where the processed file is expected to be archived in a zip.
            string logs = Directory.CreateDirectory(Path.Combine(dropbox, "ElleVex", "Logs", "1")).FullName;

            // While the sync still holds the file, the tick cannot read it: it stays for the next tick.
            using (new FileStream(archivo, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                Llamar(servicio, "DataTimerElapsed");
            Assert.True(File.Exists(archivo));
            Llamar(servicio, "DataTimerElapsed");

            // After the second tick the file is gone from the branch folder, archived in the zip
            // and marked finalizado.
            Assert.False(File.Exists(archivo));
            using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(Assert.Single(Directory.GetFiles(logs, "Procesados_al_*.zip"))))
                Assert.NotNull(zip.GetEntry("StockCentral_1.txt"));
            using (var conexion = GlobalEntities.Connection)
                Assert.True(conexion.QuerySingle<bool>("SELECT finalizado FROM TransaccionesSucursales WHERE archivo = @archivo", new { archivo }));
            Assert.True(File.Exists(Path.Combine(Sucursal, "LastBatchProductsUploaded.txt")));
        }

        [Fact]
        public void ReloadConfigTimer_CopiesTheZippedDatabaseToTheBranch()
        {
            var servicio = Servicio();
            // The folder beside the base path is created under the name used as it stands.
            Directory.CreateDirectory(Path.Combine(Carpeta, "-1435015751"));

            Llamar(servicio, "ReloadConfigTimerElapsed");

            // The zip in the branch folder holds the database entry, uncompressed at the same size
            // as Datos_v2.sdf.
            using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(Path.Combine(Sucursal, "-1435015799")))
                Assert.Equal(new FileInfo(Path.Combine(dropbox, "Datos_v2.sdf")).Length, zip.GetEntry("-1435010149.sdf").Size);
        }

        [Fact]
        public void DailyAndUpdateTimers_UploadTodaysPhotosAndTheProductsFile()
        {
            var servicio = Servicio("sucursales", "true");
            string imagenes = Directory.CreateDirectory(Path.Combine(Carpeta, "Imagenes")).FullName;
            // The names carry the day and month as ddMM, for today and for yesterday; only today's
            // photo is expected to be uploaded.
            string hoy = "Codigo-" + DateTime.Today.ToString("ddMM") + "-1.jpg", otroDia = "Codigo-" + DateTime.Today.AddDays(-1).ToString("ddMM") + "-1.jpg";
            File.WriteAllText(Path.Combine(imagenes, hoy), "jpg");
            File.WriteAllText(Path.Combine(imagenes, otroDia), "jpg");

            Llamar(servicio, "DailyBackupTimerElapsed");
            Llamar(servicio, "SucursalesUpdateTimerElapsed");
            // The photos are deleted before the assertions, so a failing assert does not leave
            // them in the shared Imagenes folder.
            File.Delete(Path.Combine(imagenes, hoy));
            File.Delete(Path.Combine(imagenes, otroDia));

            Assert.Equal(new[] { hoy }, Directory.GetFiles(Path.Combine(dropbox, "ElleVex", "Imagenes", "1")).Select(Path.GetFileName));
            // One line for product 621: the first 620 ids are left out.
            Assert.Single(File.ReadAllLines(Path.Combine(Sucursal, "-1435010380")));
        }

        [Fact]
        public void InformaProductos_ExportsTheProductsToTheBranch()
        {
            var servicio = Servicio();

            Llamar(servicio, "InformaProductosDeSucursal");

            // Each line is tab-separated: prodSucId, code, then description.
            Assert.Contains("1-621\tP621\tRemera", File.ReadAllLines(Path.Combine(Sucursal, "-1435010336")));
        }

        [Fact]
        public void WeeklyBackupTimer_CopiesTheDatabaseToBackups()
        {
            var servicio = Servicio();

            // The copy's name holds the time to the minute in 12-hour form (hh). Both the minute
            // before and the minute after the call are tried, in case the call crosses into a new
            // minute; First throws if neither file exists.
            DateTime antes = DateTime.Now;

            Llamar(servicio, "WeeklyBackupTimerElapsed");

            var copia = new[] { antes, DateTime.Now }.Select(t => new FileInfo(Path.Combine(Carpeta, "Backups", "QualaTix " + t.ToString("yyyy-MM-dd hh-mm") + ".sdf"))).First(f => f.Exists);
            Assert.Equal(new FileInfo(Path.Combine(dropbox, "Datos_v2.sdf")).Length, copia.Length);
        }

        /// <summary>
        /// A branch file's change (action 1) to this branch's own product 621, as ProcesadorSucursales hands it on,
        /// naming a size, colour and material this branch does not have.
        /// </summary>
        [Fact]
        public void ProcProducto_ChangesTheOwnProductAndAddsNone()
        {
            Servicio();
            // Stock is set to 3 and saved first, so that the stock movement records 3 as the
            // previous amount.
            GlobalEntities.Modelo.Producto.Single(p => p.id == 621).stock = 3;
            GlobalEntities.SaveChanges();
            // Comes from branch "1" (this branch); its size, colour and material ids are ones this
            // branch lacks.
            var linea = new Producto { prodSucId = "1-621", codigo = "P621", descripcion = "Remera lisa", stock = 7, sucursalOrigen = "1", talleSucId = "2-1", colSucId = "2-1", matSucId = "2-1" };

            new Orquestadores().ProcProducto(linea, 1, "1", new ElleVex.Modelo.Entities.ValueObjects.StatusSucursalesProductos());

            using (var conexion = GlobalEntities.Connection)
            {
                // Still two products: the size, colour and material the line names do not add
                // anything here.
                Assert.Equal(2, conexion.QuerySingle<int>("SELECT COUNT(*) FROM Producto"));
                Assert.Equal("Remera lisa", conexion.QuerySingle<string>("SELECT descripcion FROM Producto WHERE id = 621"));
                Assert.Equal(7, conexion.QuerySingle<decimal>("SELECT stock FROM Producto WHERE id = 621"));
                object[] movimiento = ((IDictionary<string, object>)conexion.QuerySingle("SELECT idProducto, cantidad, cantidadAnterior, stockActual FROM Stock")).Values.ToArray();
                // The movement for product 621: quantity 4 (7 − 3), previous 3, current 7.
                Assert.Equal(new decimal[] { 621, 4, 3, 7 }, movimiento.Select(Convert.ToDecimal));
            }
        }

        /// <summary>
        /// The daily report, sent as the service sends it at its hour with its own settings (the
        /// pickup folder Correo beside the program), after a sale of the day at the till.
        /// </summary>
        [Fact]
        public void EmailDiario_LlegaALaCarpetaDeRetiroConLaVentaDelDia()
        {
            Servicio("emailHabilitado", "true", "emailDiario", "true", "emailCuentas", "duenio@example.com", "pais", "ARG", "condicionFiscal", "Monotributo");
            Producto remera = GlobalEntities.Modelo.Producto.Single(p => p.id == 621);
            remera.precio = 1000;
            remera.costoPromedio = 400;
            var facturacion = new OrquestadorFacturacion();
            FacturaVO venta = VentaEnEfectivo(facturacion, TipoFacturaEnum.B, remera, 2, 1000);
            // The sale is saved through the same path the till uses, and it must report no error.
            Assert.False(facturacion.AgregarFactura(venta, null, "1").HuboError);
            // Closes the shared connection before the other AppDomain opens the same database
            // file.
            GlobalEntities.Close();
            string dir = Path.GetDirectoryName(typeof(ServicioNotificaciones).Assembly.Location), correo = Path.Combine(dir, "Correo");
            if (Directory.Exists(correo))
                Directory.Delete(correo, true);

            // The new domain uses the service's own configuration file, which sets where the mail
            // is written.
            AppDomain dominio = AppDomain.CreateDomain("Servicio", null, new AppDomainSetup { ApplicationBase = dir, ConfigurationFile = Path.Combine(dir, "ElleVex.Notificaciones.exe.config") });
            try
            {
                // Static fields are separate in each AppDomain, so the database path is handed
                // over through SetData and read back with GetData.
                dominio.SetData("sdf", Path.Combine(dropbox, "Datos_v2.sdf"));
                dominio.DoCallBack(EnviarDiario);
            }
            finally
            {
                AppDomain.Unload(dominio);
            }
            string email = File.ReadAllText(Directory.GetFiles(correo, "*.eml").Single());
            // The body after the first blank line is decoded from base64 as UTF-8 HTML.
            string html = Encoding.UTF8.GetString(Convert.FromBase64String(email.Substring(email.IndexOf("\r\n\r\n"))));
            Assert.Contains("To: duenio@example.com", email);
            // The line total is 2 × 1000 = 2000.
            Assert.Contains("<td>P621</td><td>Remera</td><td>2000</td>", html);
            // The profit of the day: two at 1000 bought at 400.
            Assert.Contains("<tr><td>1200</td></tr>", html);
        }

        static void EnviarDiario()
        {
            // Runs in the new domain: points it at the test database, loads the settings and
            // e-mail settings, then invokes DoDailyEmail.
            BaseUtil.DataDirectory = (string)AppDomain.CurrentDomain.GetData("sdf");
            Cache.CargarConfiguraciones(true);
            Cache.CargarConfiguracionEmails();
            Llamar(new ServicioNotificaciones(), "DoDailyEmail");
        }

        /// <summary>A branch line for one of two products sharing a code, as the service hands a file's line on.</summary>
        [Fact]
        public void ProcProducto_CodigoCompartido_CambiaElDeLaDescripcion()
        {
            Servicio();
            // Products 630 and 631 share the code DUP, both priced at 100.
            using (var conexion = GlobalEntities.Connection)
                conexion.Execute("INSERT INTO Producto (id, codigo, descripcion, precio, esProductoPadre, estampado, activo) VALUES (@id, 'DUP', @descripcion, 100, 0, 0, 1)",
                    new[] { new { id = 630, descripcion = "Buzo azul" }, new { id = 631, descripcion = "Buzo rojo" } });

            // A line from branch 2 with code DUP, description "Buzo rojo" and price 900.
            new ProcesadorSucursales().Procesar(new Producto { prodSucId = "2-9", codigo = "DUP", descripcion = "Buzo rojo", precio = 900, sucursalOrigen = "2" }, 1, "1", new ElleVex.Modelo.Entities.ValueObjects.StatusSucursalesProductos());

            using (var conexion = GlobalEntities.Connection)
                Assert.Equal(new decimal[] { 100, 900 }, conexion.Query<decimal>("SELECT precio FROM Producto WHERE codigo = 'DUP' ORDER BY id"));
        }

        /// <summary>A branch's big-box income while the big box is closed, as a branch file's cash line hands it on.</summary>
        [Fact]
        public void ProcCajaGrande_AbreLaCajaGrandeYAsientaElIngreso()
        {
            Servicio();

            // An income of 200 from another user while no big box is open.
            new Orquestadores().ProcCajaGrande(new Caja { idTipoCaja = (int)TipoCajaEnum.Ingreso, monto = 200, descripcion = "Ingreso sucursal", nombreUsuario = "otro" });

            // Two big-box rows: first the box's opening row, then the income.
            using (var conexion = GlobalEntities.Connection)
                Assert.Equal(new[] { (int)TipoCajaEnum.CajaGrande, (int)TipoCajaEnum.Ingreso }, conexion.Query<int>("SELECT idTipoCaja FROM Caja WHERE cajaGrande = 1 ORDER BY id"));
            // The balance equals the single income of 200.
            Assert.Equal(200, new OrquestadorCaja().ObtenerSaldoCajaGrande());
        }

        /// <summary>The reports' e-mail lists an A sale (its lines kept without VAT) per product with its VAT, as the sales total has it.</summary>
        [Fact]
        public void EmailVentasPorProducto_UnaFacturaALlevaSuIva()
        {
            Servicio("pais", "ARG", "condicionFiscal", "Monotributo");
            Producto remera = GlobalEntities.Modelo.Producto.Single(p => p.id == 621);
            var facturacion = new OrquestadorFacturacion();
            // A type A sale of one unit at 1210, paid in cash.
            FacturaVO venta = VentaEnEfectivo(facturacion, TipoFacturaEnum.A, remera, 1, 1210);
            Assert.False(facturacion.AgregarFactura(venta, null, "1").HuboError);

            string html = (string)typeof(ServicioNotificaciones).GetMethod("GetDetalleDeuda", Privado).Invoke(new ServicioNotificaciones(), new object[] { DateTime.Today, DateTime.Today });

            // The row shows 1210, the amount with its VAT.
            Assert.Contains("<td>P621</td><td>Remera</td><td>1210", html);
        }

        /// <summary>The same section's deposits row (ObtenerSenias) shows the deposits taken that day.</summary>
        [Fact]
        public void EmailVentasPorProducto_LaFilaDeSeniasLlevaSuImporte()
        {
            Servicio("pais", "ARG", "condicionFiscal", "Monotributo");
            Producto remera = GlobalEntities.Modelo.Producto.Single(p => p.id == 621);
            var cliente = new Cliente { razonSocial = "Cliente", nroCliente = 1, idUsuario = 1 };
            GlobalEntities.Modelo.AddToCliente(cliente);
            // The customer is saved first, so that its id exists for the deposit.
            GlobalEntities.SaveChanges();
            // A cash deposit of 100, valid for 30 days, for one unit of product 621.
            var seniaVO = new SeniaVO { idCliente = cliente.id, idTipoPago = (int)TipoPagoEnum.Efectivo, monto = 100, fecha = DateTime.Now, esVigente = true, Duracion = 30,
                productos = new List<SeniaProductoVO> { new SeniaProductoVO { Producto = remera, Cantidad = 1 } } };
            Senia senia = new OrquestadorSenia().CrearSenia(seniaVO).Valores;
            var facturacion = new OrquestadorFacturacion();
            FacturaVO venta = VentaEnEfectivo(facturacion, TipoFacturaEnum.B, remera, 1, 100);
            // The sale closes the deposit through AgregarFacturaDesdeSenia, which must report no
            // error.
            Assert.False(facturacion.AgregarFacturaDesdeSenia(venta, 21, null, "1", senia, seniaVO).HuboError);

            string html = (string)typeof(ServicioNotificaciones).GetMethod("GetDetalleDeuda", Privado).Invoke(new ServicioNotificaciones(), new object[] { DateTime.Today, DateTime.Today });

            // The Señas row carries the 100 deposit taken today.
            Assert.Contains("<td>Señas</td><td>100", html);
        }
}
}
