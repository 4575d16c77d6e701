/*
 * Checks that the back office's MercadoLibre and Colppy calls send the expected HTTP requests, and
 * that two e-mails land in the pickup folder. For the HTTP tests, the API base URLs and cached
 * tokens are pointed at a local listener (Servidor), and the assertions read back the requests it
 * recorded. That state is static (Meli.ApiUrl, Cache.MELIToken, Cache.ColppyToken,
 * Cache.Configuraciones), and each test sets it right before its call. The e-mail tests run the
 * sending code in a separate AppDomain, so that a program's own settings file decides where the
 * message goes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using BaseLibrary;
using BaseLibrary.MELI;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using ElleVex.Modelo.Colppy;
using ElleVex.Modelo.Entities;
using Xunit;

namespace PuntoDeVenta.Tests
{
    /// <summary>
    /// The back office's outside services: MercadoLibre and Colppy against a listener on this
    /// machine, and the campaign e-mail left in the back office's pickup folder.
    /// </summary>
    [Collection("BaseDeDatos")]
    public class IntegracionesTests
    {
        /// <summary>
        /// Shared database fixture from the "BaseDeDatos" collection; tests that read or write
        /// tables call Reiniciar on it first.
        /// </summary>
        readonly BaseDeDatos db;

        public IntegracionesTests(BaseDeDatos db)
        {
            this.db = db;
        }

        /// <summary>An HTTP listener on 127.0.0.1 that keeps each request (line and body) and gives one answer
        /// (a 404 to a request whose path starts with rutaFallida).</summary>
        sealed class Servidor : IDisposable
        {
            readonly HttpListener listener = new HttpListener();
            /// <summary>
            /// Filled on the listener's background task, under a lock on the list itself. An entry
            /// is added before the response is written, so once the client's call returns, its
            /// request is already here.
            /// </summary>
            public readonly List<string> Pedidos = new List<string>();
            /// <summary>
            /// Ends with a slash, as HttpListener prefixes require; the MercadoLibre tests trim it,
            /// while Colppy gets it as it is.
            /// </summary>
            public readonly string Url;

            public Servidor(int estado, string respuesta, string rutaFallida = null)
            {
                // Binding to port 0 lets the system pick a free port; the socket is stopped at
                // once so that HttpListener can take that port.
                var libre = new TcpListener(IPAddress.Loopback, 0);
                libre.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)libre.LocalEndpoint).Port + "/";
                libre.Stop();
                listener.Prefixes.Add(Url);
                listener.Start();
                // GetContext blocks until a request arrives; closing the listener in Dispose
                // unblocks it and ends the loop.
                Task.Run(() =>
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext c = listener.GetContext();
                        // The body is read to the end before answering, so each entry reads
                        // "METHOD rawurl\nbody".
                        using (var lector = new StreamReader(c.Request.InputStream))
                            lock (Pedidos) Pedidos.Add(c.Request.HttpMethod + " " + c.Request.RawUrl + "\n" + lector.ReadToEnd());
                        byte[] cuerpo = Encoding.UTF8.GetBytes(respuesta);
                        // With rutaFallida "/categories/MLA2", a request to /categories/MLA2 gets
                        // 404 (still with the same body), and /categories/MLA1 gets estado.
                        c.Response.StatusCode = rutaFallida != null && c.Request.RawUrl.StartsWith(rutaFallida) ? 404 : estado;
                        c.Response.OutputStream.Write(cuerpo, 0, cuerpo.Length);
                        c.Response.Close();
                    }
                });
            }

            public void Dispose() => listener.Close();
        }

        [Fact]
        public void PublicacionMELI_LlevaTokenPrecioTipoYCategoria()
        {
            // A 201 carrying the new listing's id and permalink, the same for any path.
            using (var servidor = new Servidor(201, "{\"id\":\"MLA9\",\"permalink\":\"http://127.0.0.1/MLA9\"}"))
            {
                // No trailing slash, because the request paths the test expects already start with
                // "/", as in "/items".
                MercadoLibre.SDK.Meli.ApiUrl = servidor.Url.TrimEnd('/');
                Cache.MELIToken = new MercadoLibre.SDK.AuthorizationToken { access_token = "TOKEN-1" };
                Cache.MELIUser = new User { site_id = "MLA" };
                var producto = new ProductoVO { descripcion = "Remera lisa", precio = 1500, cantidad = 2,
                    MELICategory = new Category { id = "MLA1234" }, MELIListingType = new ListingType { id = "gold_special" } };

                new OrquestadorMELI().Upload(producto);

                // Single also asserts that the upload made exactly one request to the API.
                string pedido = servidor.Pedidos.Single();
                Assert.StartsWith("POST /items?access_token=TOKEN-1", pedido);
                Assert.Contains("\"price\":1500", pedido);
                Assert.Contains("\"listing_type_id\":\"gold_special\"", pedido);
                Assert.Contains("\"category_id\":\"MLA1234\"", pedido);
            }
        }

        /// <summary>MercadoLibre category tree: a subcategory whose request fails fails the walk as a failed root does.</summary>
        [Fact]
        public void ArbolCategoriasMELI_UnaSubcategoriaFallidaDevuelveNullComoLaRaiz()
        {
            // Every path gets a root answer listing MLA2 as its child, except the child's own
            // path, which gets 404.
            using (var servidor = new Servidor(200, "{\"id\":\"MLA1\",\"children_categories\":[{\"id\":\"MLA2\"}]}", "/categories/MLA2"))
            {
                MercadoLibre.SDK.Meli.ApiUrl = servidor.Url.TrimEnd('/');

                Assert.Null(Category.GetCategoryTree("MLA1", null));
                // Two requests: the root, then the failing child, after which the walk returns
                // null without asking again.
                Assert.Equal(2, servidor.Pedidos.Count);
            }
        }

        [Fact]
        public void FacturaColppy_LlevaElLoginYElComprobante()
        {
            // A single body answers both the login and the invoice: claveSesion serves the
            // session, idFactura the invoice.
            using (var servidor = new Servidor(200, "{\"response\":{\"success\":true,\"data\":{\"claveSesion\":\"SESION-1\",\"idFactura\":\"7\"}}}"))
            {
                // With no cached token, a login comes first, so pedidos[0] is iniciar_sesion and
                // pedidos[1] is the invoice.
                Cache.ColppyToken = null;
                Cache.Configuraciones = new ConfiguracionesVO { urlColppy = servidor.Url, usuarioColppy = "tienda@example.com",
                    passwordColppy = "clave", passwordApiColppy = "api", idEmpresaColppy = "11", idClienteColppy = "22" };

                ColppyAPI.GenerarComprobante(new FacturaVO { numero = "0001-00000042", fecha = DateTime.Today, total = 121,
                    TipoFactura = new TipoFactura { codigo = "B" },
                    Detalles = new List<FacturaDetalleVO> { new FacturaDetalleVO { descripcion = "Remera", precio = 121, iva = 21 } } });

                string[] pedidos = servidor.Pedidos.ToArray();
                Assert.Equal(2, pedidos.Length);
                Assert.Contains("iniciar_sesion", pedidos[0]);
                Assert.Contains("tienda@example.com", pedidos[0]);
                Assert.Contains("fbc71ce36cc20790f2eeed2197898e71", pedidos[0]); // MD5 of "clave"
                Assert.Contains("alta_facturaventa", pedidos[1]);
                Assert.Contains("SESION-1", pedidos[1]);
                // numeroventa is the part after the dash: "0001-00000042" gives "00000042".
                Assert.Contains("\"numeroventa\":\"00000042\"", pedidos[1]);

                // A customer's invoice: the customer is looked up on the same session.
                ColppyAPI.GenerarComprobante(new FacturaVO { numero = "0001-00000043", fecha = DateTime.Today, total = 121,
                    TipoFactura = new TipoFactura { codigo = "B" }, Cliente = new Cliente { razonSocial = "Gomez SA", cuit = "30712345678" },
                    Detalles = new List<FacturaDetalleVO> { new FacturaDetalleVO { descripcion = "Remera", precio = 121, iva = 21 } } });
                // The second invoice reuses the session from the first: the customer lookup
                // carries SESION-1 with no new login in between.
                Assert.Contains("\"sesion\":{\"usuario\":\"tienda@example.com\",\"claveSesion\":\"SESION-1\"}",
                    servidor.Pedidos.First(p => p.Contains("listar_cliente")));
            }
        }

        [Fact]
        public void Campania_QuedaEnLaCarpetaDeRetiroConSuPlantilla()
        {
            // The back office's own settings (ElleVex.exe.config), as the program runs with them.
            string correo = Correo("ElleVex.exe.config", EnviarCampania);
            Assert.Contains("cliente@example.com", correo);
            Assert.Contains("Liquidacion de invierno", correo);
            Assert.Contains("http://127.0.0.1/logo.jpg", correo);
        }

        /// <summary>Runs envio with a program's settings file and gives the one e-mail it left in the pickup folder.</summary>
        static string Correo(string configuracion, CrossAppDomainDelegate envio)
        {
            // The pickup folder Correo sits beside the test assembly; it is deleted first so that
            // Single sees only this test's message.
            string dir = Path.GetDirectoryName(typeof(IntegracionesTests).Assembly.Location), carpeta = Path.Combine(dir, "Correo");
            if (Directory.Exists(carpeta))
                Directory.Delete(carpeta, true);
            // The domain's configuration file is the program's own, so EmailHelper reads that
            // program's settings instead of the test runner's.
            AppDomain dominio = AppDomain.CreateDomain(configuracion, null, new AppDomainSetup { ApplicationBase = dir, ConfigurationFile = Path.Combine(dir, configuracion) });
            try
            {
                // The callback runs in the new domain; the methods passed in are static and
                // capture nothing, so nothing has to cross the domain boundary.
                dominio.DoCallBack(envio);
            }
            finally
            {
                // Unloading in finally releases the domain even when the send throws.
                AppDomain.Unload(dominio);
            }
            // Fails when the send left no .eml file, or more than one.
            return File.ReadAllText(Directory.GetFiles(carpeta, "*.eml").Single());
        }

        /// <summary>What ControlCampanias sends: the shipped template with its placeholders filled.</summary>
        static void EnviarCampania()
        {
            // BaseDirectory here is the ApplicationBase given to the new domain, which is the test
            // assembly's folder.
            string plantilla = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ArchivosEmail", "template.htm"));
            // Fills the three placeholders; the test then finds the description and the logo URL
            // in the message.
            EmailHelper.SendEmail(new Email { FriendlyFrom = "tienda@example.com", AddressesTo = "cliente@example.com", Subject = "Campania",
                HtmlMessage = plantilla.Replace("{#Logo}", "http://127.0.0.1/logo.jpg").Replace("{#Promo}", "http://127.0.0.1/promo.jpg").Replace("{#Description}", "Liquidacion de invierno") });
        }

        [Fact]
        public void RetiroDeCaja_ElCorreoDeLaCajaQuedaEnLaCarpetaDeRetiro()
        {
            // The till's own settings (AdministracionCC.exe.config).
            string correo = Correo("AdministracionCC.exe.config", EnviarRetiro);
            Assert.Contains("cuentas@example.com", correo);
            Assert.Contains("Retiro de dinero", correo);
        }

        /// <summary>What ControlCaja sends on a withdrawal (EnviarEmailCierreCajaParcialCaja).</summary>
        static void EnviarRetiro()
        {
            EmailHelper.SendEmail(new Email { FriendlyFrom = "Tienda", AddressesTo = "cuentas@example.com",
                HtmlMessage = "<p><h1><center>Retiro de dinero</center></b><p>Usuario Cajero <p><h4>Monto: 500,00</ br></ table></b>", Subject = EmailHelper.Subject("Retiro de dinero") });
        }

        /// <summary>MELIModify: the new price and quantity go to MercadoLibre and stay in the listing the grid reloads.</summary>
        [Fact]
        public void ModificarMELI_LaPublicacionGuardaElPrecioYLaCantidadNuevos()
        {
            // Resets the database, switches MercadoLibre on, then inserts listing MLA9 directly
            // with quantity 3 and price 1500.
            db.Reiniciar();
            OrquestadorMELI.HabilitarMELI();
            OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO MELIPUBLICACION (idMeli, titulo, cantidad, precio, estado) VALUES ('MLA9', 'Remera', 3, 1500, 1)", null);
            using (var servidor = new Servidor(200, "{}"))
            {
                MercadoLibre.SDK.Meli.ApiUrl = servidor.Url.TrimEnd('/');
                Cache.MELIToken = new MercadoLibre.SDK.AuthorizationToken { access_token = "TOKEN-1" };
                // Reads the listing through the orchestrator, so the object is the one a reload
                // would show.
                MELIPublicacion publicacion = new OrquestadorMELI().ObtenerPublicaciones().Single();
                publicacion.precio = 1600;
                publicacion.cantidad = 5;

                new OrquestadorMELI().Modificar(publicacion);

                // The price goes out as a decimal ("1600.0") and the quantity as an integer (5),
                // with the token in the query string.
                Assert.StartsWith("PUT /items/MLA9?access_token=TOKEN-1\n{\"price\":1600.0,\"available_quantity\":5}", servidor.Pedidos.First());
            }
            // Read after the listener is gone: the new values come from the local table, not from
            // MercadoLibre.
            MELIPublicacion leida = new OrquestadorMELI().ObtenerPublicaciones().Single();
            Assert.Equal(new decimal[] { 1600, 5 }, new[] { leida.precio, leida.cantidad });
        }

        /// <summary>The till's sale of two units (ControlFacturacion.EnviarAColppy): Colppy gets the line's quantity with its unit price.</summary>
        [Fact]
        public void FacturaColppy_LlevaLaCantidadDeCadaLinea()
        {
            db.Reiniciar();
            // Only claveSesion is needed here; the same body serves the login and the invoice.
            using (var servidor = new Servidor(200, "{\"response\":{\"success\":true,\"data\":{\"claveSesion\":\"SESION-1\"}}}"))
            {
                Cache.ColppyToken = null;
                Cache.Configuraciones = new ConfiguracionesVO { pais = "ARG", urlColppy = servidor.Url, usuarioColppy = "tienda@example.com",
                    passwordColppy = "clave", passwordApiColppy = "api", idEmpresaColppy = "11", idClienteColppy = "22" };
                var facturacion = new OrquestadorFacturacion();
                // A type B sale with one line of 2 units at 121 and VAT 21; Recalcular then sets
                // its totals before it is sent.
                FacturaVO venta = facturacion.CrearFactura((int)TipoFacturaEnum.B);
                facturacion.CrearFacturaDetalle(2, "Remera", venta, "R-1", 121, null, false, "Remera", null, 21);
                venta.Recalcular();
                venta.numero = "0001-00000043";

                ColppyAPI.GenerarComprobante(venta);

                // The last request is the invoice; the line carries cantidad 2 with importe 121,
                // the unit price, not 242.
                Assert.Contains("\"cantidad\":2,\"importe\":121,", servidor.Pedidos.Last());
            }
        }
    }
}
