/*
 * Pushes local invoices and stock changes to a remote web API, and bulk-uploads catalog entities
 * to it, logging in once per instance and reusing the token. UploadFactura and UploadStock each
 * start a new thread that calls CheckToken and posts the data. On a non-OK status or an exception,
 * that thread saves the data as an encrypted .ejson file in the sync folder. After a successful
 * post, CheckFiles reads each saved file back, deletes it and queues it again through the same
 * upload methods. DownloadData runs a two-request exchange in which the first reply supplies an id
 * sent with the second. UploadEntidades posts colors, sizes, categories, price lists and
 * suppliers, then clients and products in pages, and collects server observations through
 * EvaluateResults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using Newtonsoft.Json;
using RestSharp;

namespace ElleVex.Modelo {
    /// <summary>
    /// Instances hold the login token and user, and the background threads started by UploadFactura
    /// and UploadStock read and set these same fields through CheckToken.
    /// </summary>
    public class SincronizadorWeb {
        /// <summary>
        /// Base address that every RestClient in this class is built from; all endpoints below are
        /// relative to it.
        /// </summary>
        private const string _api = "https://api.commerce-sync.example/";
        /// <summary>
        /// Folder name passed to BaseUtil.ArchivoCarpetaCC to locate the directory where failed
        /// uploads are saved and later retried.
        /// </summary>
        private const string _carpeta = "sincronizacion";
        /// <summary>
        /// Value of ResultUpload.code that EvaluateResults treats as success; any other code makes
        /// it parse message as a list of observations.
        /// </summary>
        public const string SUCCESS = "SUCCESS";
        /// <summary>
        /// Static, so CheckFiles calls from the threads of every instance are serialized over the
        /// one shared folder.
        /// </summary>
        private static readonly object _lockArchivos = new object();

        /// <summary>
        /// Null until the first successful CheckToken; once set it is never cleared, so later calls
        /// skip the login request.
        /// </summary>
        private string _token;
        private UsuarioWeb _usuario;

        /// <summary>
        /// Creates the sync folder up front so GuardarArchivo and CheckFiles can assume it exists.
        /// </summary>
        public SincronizadorWeb() {
            string carpetaSincronizacion = BaseUtil.ArchivoCarpetaCC(_carpeta);

            if (!Directory.Exists(carpetaSincronizacion))
                Directory.CreateDirectory(carpetaSincronizacion);
        }

        /// <summary>
        /// Returns immediately; the upload, the fallback save and any retry happen on a new thread,
        /// and the caller gets no result or error.
        /// </summary>
        public void UploadFactura(FacturaVO fac) {
            Thread t = new Thread(DoUploadFactura);

            t.Start(fac);
        }

        /// <summary>
        /// Wraps code and stock in a StockSincronizacionVO so the thread start takes a single
        /// object; a null stock is passed through as is.
        /// </summary>
        public void UploadStock(string codigo, decimal? stock) {
            Thread t = new Thread(DoUploadStock);

            t.Start(new StockSincronizacionVO { codigo = codigo, stock = stock });
        }

        /// <summary>
        /// Runs synchronously on the caller's thread; any failure, including a failed login, is
        /// logged and swallowed rather than rethrown.
        /// </summary>
        public void DownloadData() {
            try {
                CheckToken();

                string endpoint = "sincronizacion/start";

                string endpoint2 = "sincronizacion/start";

                RestClient client = new RestClient(_api);
                var request = new RestRequest(endpoint, Method.POST);

                request.AddHeader("Content-Type", "multipart/form-data");
                // Parameters are sent in the query string without encoding, so values go into the
                // URL as their string forms.
                request.AddParameter(new Parameter(null, null, ParameterType.GetOrPost) {
                    Name = "token",
                    Type = ParameterType.QueryStringWithoutEncode,
                    Value = _token
                });

                request.AddParameter(new Parameter(null, null, ParameterType.GetOrPost) {
                    Name = "nombrePc",
                    Type = ParameterType.QueryStringWithoutEncode,
                    Value = Sucursales.ObtenerSucursalEnUsoNombre()
                });

                // Sent as the local time of this machine.
                request.AddParameter(new Parameter(null, null, ParameterType.GetOrPost) {
                    Name = "fechaPc",
                    Type = ParameterType.QueryStringWithoutEncode,
                    Value = DateTime.Now
                });

                var response = client.Execute(request);

                if (response.StatusCode != HttpStatusCode.OK)
                    throw new ApplicationException("Error sincronización: " + response.ErrorMessage);

                // The returned id identifies this exchange and is required by the second request;
                // the datos list is not read here.
                var rs = JsonConvert.DeserializeObject<ResultSincronizacion>(response.Content);

                // Finalizar sincronizacion
                request = new RestRequest(endpoint2, Method.POST);

                request.AddHeader("Content-Type", "multipart/form-data");
                request.AddParameter(new Parameter(null, null, ParameterType.GetOrPost) {
                    Name = "token",
                    Type = ParameterType.QueryStringWithoutEncode,
                    Value = _token
                });

                request.AddParameter(new Parameter(null, null, ParameterType.GetOrPost) {
                    Name = "idSincronizacion",
                    Type = ParameterType.QueryStringWithoutEncode,
                    Value = rs.id
                });

                // A non-OK reply here is reported with its own message, so a failure in the
                // closing step can be told apart from one in the first.
                response = client.Execute(request);

                if (response.StatusCode != HttpStatusCode.OK)
                    throw new ApplicationException("Error final sincronización: " + response.ErrorMessage);
            }
            catch (Exception e) {
                BaseUtil.LogException(e);
            }
        }

        /// <summary>
        /// Thread entry for UploadFactura; the argument arrives as object, so it is cast back to
        /// FacturaVO before saving.
        /// </summary>
        private void DoUploadFactura(object fac) {
            try {
                CheckToken();

                string endpoint = "sincronizacion/uploadfactura";

                RestClient client = new RestClient(_api);
                var request = new RestRequest(endpoint, Method.POST);

                request.AddParameter(new Parameter(null, null, ParameterType.GetOrPost) {
                    Name = "token",
                    Type = ParameterType.QueryStringWithoutEncode,
                    Value = _token
                });

                // The whole invoice is serialized to JSON and added as the body, while the token
                // still goes in the query string.
                request.AddBody(JsonConvert.SerializeObject(fac));

                var response = client.Execute(request);

                // A failed post is kept on disk for retry; a successful one is the trigger to
                // flush any previously saved files.
                if (response.StatusCode != HttpStatusCode.OK) {
                    GuardarArchivo((FacturaVO)fac);
                }
                else {
                    CheckFiles();
                }
            }
            catch (Exception e) {
                // Exceptions, including a failed login in CheckToken, also save the invoice so it
                // is not lost.
                GuardarArchivo((FacturaVO)fac);
                BaseUtil.LogException(e);
            }
        }

        /// <summary>
        /// Thread entry for UploadStock; the cast happens outside the try so svo is available to
        /// the catch block.
        /// </summary>
        private void DoUploadStock(object st) {
            StockSincronizacionVO svo = (StockSincronizacionVO)st;

            try {
                CheckToken();

                string endpoint = "sincronizacion/uploadstock";

                RestClient client = new RestClient(_api);
                var request = new RestRequest(endpoint, Method.POST);

                request.AddHeader("Content-Type", "multipart/form-data");
                request.AddParameter(new Parameter(null, null, ParameterType.GetOrPost) {
                    Name = "token",
                    Type = ParameterType.QueryStringWithoutEncode,
                    Value = _token
                });

                request.AddParameter(new Parameter(null, null, ParameterType.GetOrPost) {
                    Name = "codigo",
                    Type = ParameterType.QueryStringWithoutEncode,
                    Value = svo.codigo
                });

                request.AddParameter(new Parameter(null, null, ParameterType.GetOrPost) {
                    Name = "stock",
                    Type = ParameterType.QueryStringWithoutEncode,
                    Value = svo.stock
                });

                var response = client.Execute(request);

                if (response.StatusCode != HttpStatusCode.OK) {
                    GuardarArchivo(svo);
                }
                else {
                    CheckFiles();
                }
            }
            catch (Exception e) {
                GuardarArchivo(svo);
                BaseUtil.LogException(e);
            }
        }

        /// <summary>
        /// The name starts with "stock", which CheckFiles uses to tell stock files from invoice
        /// files, e.g. code A12 gives "stock A12 " followed by the yyyy-MM-dd-HH-mm-ss timestamp
        /// and ".ejson".
        /// </summary>
        private void GuardarArchivo(StockSincronizacionVO svo) {
            string carpetaSincronizacion = BaseUtil.ArchivoCarpetaCC(_carpeta);
            string archivo = String.Format("stock {0} {1}.ejson", svo.codigo, DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss"));

            BaseUtil.SaveJSONEncryptedValueToFile(Path.Combine(carpetaSincronizacion, archivo), svo);
        }

        /// <summary>
        /// Invoice names start with "fc" followed by the invoice type code and number with no
        /// separator, e.g. type A number 15 gives "fc A15 " and then the timestamp.
        /// </summary>
        private void GuardarArchivo(FacturaVO fac) {
            string carpetaSincronizacion = BaseUtil.ArchivoCarpetaCC(_carpeta);
            string archivo = String.Format("fc {0}{1} {2}.ejson", fac.TipoFactura.codigo, fac.numero, DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss"));

            BaseUtil.SaveJSONEncryptedValueToFile(Path.Combine(carpetaSincronizacion, archivo), fac);
        }

        /// <summary>
        /// Each saved file is decrypted, deleted and handed back to UploadStock or UploadFactura,
        /// which start new threads; if those uploads fail they save a fresh file, so a record keeps
        /// cycling until a post succeeds.
        /// </summary>
        private void CheckFiles() {
            lock (_lockArchivos) {
                string[] files = Directory.GetFiles(BaseUtil.ArchivoCarpetaCC(_carpeta));

                foreach (string file in files) {
                    try {
                        // Only .ejson files are processed; anything else in the folder is left
                        // alone.
                        if (Path.GetExtension(file) != ".ejson")
                            continue;

                        // Any .ejson file without "stock" in its path is read as an invoice.
                        if (file.Contains("stock")) {
                            StockSincronizacionVO st = BaseUtil.GetJSONDecryptedValueFromFile<StockSincronizacionVO>(file);

                            // The file is deleted before re-queuing; the new upload thread saves
                            // it again if it fails.
                            File.Delete(file);
                            UploadStock(st.codigo, st.stock);
                        }
                        else {
                            FacturaVO fac = BaseUtil.GetJSONDecryptedValueFromFile<FacturaVO>(file);

                            File.Delete(file);
                            UploadFactura(fac);
                        }
                    }
                    catch (Exception ex) {
                        // An unreadable file is logged and skipped so the remaining files are
                        // still processed.
                        BaseUtil.LogException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Logs in only when no token is held and otherwise returns the cached user; on a non-OK
        /// reply it throws and leaves _token null, so the next call tries again.
        /// </summary>
        private UsuarioWeb CheckToken() {
            if (_token != null)
                return _usuario;

            string usuario = "usuario@commerce-sync.example";
            string password = "<password>";
            string endpoint = "home/login";

            RestClient client = new RestClient(_api);
            var request = new RestRequest(endpoint, Method.POST);

            request.AddHeader("Content-Type", "multipart/form-data");
            request.AddParameter(new Parameter(null, null, ParameterType.GetOrPost) {
                Name = "usuario",
                Type = ParameterType.QueryStringWithoutEncode,
                Value = usuario
            });

            // The password is sent as the hex digest from GetMD5String, not as plain text.
            request.AddParameter(new Parameter(null, null, ParameterType.GetOrPost) {
                Name = "password",
                Type = ParameterType.QueryStringWithoutEncode,
                Value = GetMD5String(password)
            });

            var response = client.Execute(request);

            if (response.StatusCode != HttpStatusCode.OK)
                throw new ApplicationException("Error login: " + response.ErrorMessage);

            var rt = JsonConvert.DeserializeObject<ResultToken>(response.Content);

            _token = rt.token;
            _usuario = rt.results;

            return rt.results;
        }

        /// <summary>
        /// Hashes the ASCII bytes of the input and writes each of the 16 digest bytes as two
        /// uppercase hex digits, giving a 32-character string; non-ASCII characters become '?'
        /// before hashing.
        /// </summary>
        string GetMD5String(string input) {
            byte[] data = Encoding.ASCII.GetBytes(input);
            data = new System.Security.Cryptography.MD5CryptoServiceProvider().ComputeHash(data);

            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < data.Length; i++)
                sb.Append(data[i].ToString("X2"));

            return sb.ToString();
        }

        /// <summary>
        /// Runs synchronously and lets exceptions from CheckToken or UploadEntities propagate, so
        /// each step only runs if the previous post returned OK; one StringBuilder collects
        /// observations across all steps.
        /// </summary>
        public void UploadEntidades() {
            var sb = new StringBuilder();
            var usuario = CheckToken();
            // take is the offset and limit the page size for the paged client and product uploads
            // further down.
            int take = 0;
            int limit = 100;

            // Every payload carries the client, company and user ids from the login result
            // alongside the entity list.
            var result = UploadEntities("CargarColores", new {
                idCliente = usuario.idCliente,
                idEmpresa = usuario.idEmpresa,
                idUsuario = usuario.id,
                colores = Cache.GetColores().Select(c => new {
                    Color = c.descripcion
                })
            });

            EvaluateResults(result, sb);

            result = UploadEntities("CargarTalles", new {
                idCliente = usuario.idCliente,
                idEmpresa = usuario.idEmpresa,
                idUsuario = usuario.id,
                talles = Cache.GetTalles().Select(t => new {
                    Descripcion = t.descripcion
                })
            });

            EvaluateResults(result, sb);

            result = UploadEntities("CargarCategorias", new {
                idCliente = usuario.idCliente,
                idEmpresa = usuario.idEmpresa,
                idUsuario = usuario.id,
                categorias = Cache.GetCategorias().Select(c => new {
                    Descripcion = c.descripcion,
                    Talles = c.CategoriaTalle.Select(t => new {
                        Descripcion = t.Talle.descripcion
                    })
                })
            });

            EvaluateResults(result, sb);

            // The price lists are kept in a local so the client entries below can refer to them by
            // name.
            var listas = Cache.GetListas();
            result = UploadEntities("CargarListaPrecios", new {
                idCliente = usuario.idCliente,
                idEmpresa = usuario.idEmpresa,
                idUsuario = usuario.id,
                listaPrecios = listas.Select(c => new {
                    Descripcion = c.nombre,
                    PorcentajeGanancia = c.porcentaje
                })
            });

            EvaluateResults(result, sb);

            result = UploadEntities("CargarProveedores", new {
                idCliente = usuario.idCliente,
                idEmpresa = usuario.idEmpresa,
                idUsuario = usuario.id,
                proveedores = Cache.GetProveedores().Select(p => new {
                    RazonSocial = p.razonSocial,
                    IdCondicionFiscal = p.idCondicionFiscal,
                    Telefono = p.telefono,
                    Localidad = p.localidad,
                    CodigoPostal = p.codigoPostal,
                    Email = p.email,
                    IdTipoPago = p.idTipoPago,
                    Cuit = p.cuit,
                    Direccion = p.direccion,
                    IdProvincia = p.idProvincia,
                    Contacto = p.contacto,
                    WEB = p.web
                })
            });

            EvaluateResults(result, sb);

            // Clients are sent in pages of 100 at offsets 0, 100, 200 and so on until Skip returns
            // nothing, e.g. 250 clients make three posts of 100, 100 and 50.
            var clientes = new OrquestadorClientes().ObtenerClientes(null).Valores;
            var clis = clientes.Skip(take).Take(limit);
            while (clis.Any()) {
                // Each client's price list is sent by name, looked up in the lists loaded above,
                // or null when the client has none.
                result = UploadEntities("CargarClientes", new {
                    idCliente = usuario.idCliente,
                    idEmpresa = usuario.idEmpresa,
                    idUsuario = usuario.id,
                    Clientes = clis.Select(p => new {
                        RazonSocial = p.razonSocial,
                        IdCondicionFiscal = p.idCondicionFiscal,
                        Telefono = p.telefono,
                        Localidad = p.localidad,
                        CodigoPostal = p.codigoPostal,
                        Email = p.email,
                        IdTipoPago = p.idTipoPago,
                        Cuit = p.cuit,
                        Direccion = p.direccion,
                        IdProvincia = p.idProvincia,
                        Contacto = p.contacto,
                        WEB = p.web,
                        ListaPrecios = p.idListaPrecios.HasValue ? listas.Where(l => l.id == p.idListaPrecios.Value).FirstOrDefault().nombre : null
                    })
                });

                EvaluateResults(result, sb);

                take += limit;
                clis = clientes.Skip(take).Take(limit);
            }

            // Only products with a category are uploaded, since each entry reads
            // Categoria.descripcion; they go in pages of 50.
            var productos = Cache.GetProductos().Where(p => p.Categoria != null);

            take = 0;
            limit = 50;

            var pros = productos.Skip(take).Take(limit);
            while (pros.Any()) {
                // The supplier is sent by its razonSocial only when idProveedor has a value,
                // otherwise as null.
                result = UploadEntities("CargarProductos", new {
                    idCliente = usuario.idCliente,
                    idEmpresa = usuario.idEmpresa,
                    idUsuario = usuario.id,
                    Productos = pros.Select(p => new {
                        Id = p.id,
                        Codigo = p.codigo,
                        Descripcion = p.descripcion,
                        Temporada = p.temporada,
                        Anio = p.anio,
                        PrecioCosto = p.costoPromedio,
                        PrecioNeto = p.precioNeto,
                        PrecioLista = p.precio,
                        IVA = p.iva,
                        Stock = p.stock,
                        Categoria = p.Categoria.descripcion,
                        Proveedor = p.idProveedor.HasValue ? p.Proveedor.razonSocial : null
                    })
                });

                EvaluateResults(result, sb);

                take += limit;
                pros = productos.Skip(take).Take(limit);
            }
        }

        /// <summary>
        /// On any code other than SUCCESS, the message is parsed as a JSON array of entity and
        /// observation pairs and appended to sb, and the whole buffer is written to the console, so
        /// earlier observations are printed again.
        /// </summary>
        private void EvaluateResults(ResultUpload result, StringBuilder sb) {
            if (result.code != SUCCESS) {
                var obs = JsonConvert.DeserializeObject<ResultUploadEntitiesObservacion[]>(result.message);
                foreach (var o in obs) {
                    sb.AppendLine($"{o.Entidad} - {o.Observacion}");
                }

                Console.WriteLine(sb.ToString());
            }
        }

        /// <summary>
        /// Unlike the other requests, the token is appended to the URL by hand and the data goes as
        /// a JSON body; a non-OK status throws with the response content as the message.
        /// </summary>
        private ResultUpload UploadEntities(string endpoint, object data) {
            string endpointUrl = "sincronizacion/" + endpoint + "?token=" + _token;

            RestClient client = new RestClient(_api);
            var request = new RestRequest(endpointUrl);

            request.AddHeader("Content-Type", "application/json");
            request.AddParameter("application/json", JsonConvert.SerializeObject(data), ParameterType.RequestBody);

            var response = client.Post(request);

            if (response.StatusCode != HttpStatusCode.OK)
                throw new ApplicationException(response.Content);

            return JsonConvert.DeserializeObject<ResultUpload>(response.Content);
        }
    }

    /// <summary>
    /// Reply to UploadEntities; code and message are what EvaluateResults reads.
    /// </summary>
    public class ResultUpload : ResultBase {
        public string results { get; set; }
    }

    /// <summary>
    /// Login reply; results holds the user whose ids are stamped on every entity upload.
    /// </summary>
    public class ResultToken : ResultBase {
        public UsuarioWeb results { get; set; }
    }

    /// <summary>
    /// Common envelope shared by the login and entity upload replies.
    /// </summary>
    public class ResultBase {
        public string token { get; set; }
        public string code { get; set; }
        public string message { get; set; }
        public int totalRecords { get; set; }
    }

    public class UsuarioWeb {
        public int id { get; set; }
        public int idCliente { get; set; }
        public int idEmpresa { get; set; }
        public string email { get; set; }
        public string nombre { get; set; }
        public string nombreUsuario { get; set; }
    }

    /// <summary>
    /// Reply to the first DownloadData request, whose id is sent back in the second.
    /// </summary>
    public class ResultSincronizacion {
        public long id { get; set; }
        public List<EntidadSincronizacion> datos { get; set; }
    }

    public class EntidadSincronizacion {
        public long id { get; set; }
        public int? idCliente { get; set; }
        public bool activo { get; set; }
        public long idEmpresa { get; set; }
        public int? idSucursal { get; set; }
    }

    /// <summary>
    /// What a stock upload carries, both as request values and as the content of a saved stock
    /// file.
    /// </summary>
    public class StockSincronizacionVO {
        public string codigo { get; set; }
        public decimal? stock { get; set; }
    }

    /// <summary>
    /// One server observation on an entity, as parsed by EvaluateResults.
    /// </summary>
    public class ResultUploadEntitiesObservacion {
        public string Entidad { get; set; }
        public string Observacion { get; set; }
    }

    /// <summary>
    /// Marker attribute with no members, allowed once per class, struct or interface and not
    /// inherited.
    /// </summary>
    [AssemblyNeutral]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
    internal sealed class AssemblyNeutralAttribute : Attribute {
    }
}
