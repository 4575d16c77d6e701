using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Modelo.Entities.ValueObjects;
using RestSharp;
using Dapper;

namespace ElleVex.Modelo
{
    /// <summary>
    /// Provee acceso a las funciones para gestionar clientes.
    /// </summary>
    public class OrquestadorClientes : OrquestadorBase
    {
        public OrquestadorClientes()
        {
            Usuario = Global.Usuario;
        }

        /// <summary>
        /// Guarda un cliente y lo agrega al origen de datos
        /// </summary>
        /// <param name="p">La entidad Cliente a guardar</param>
        /// <returns>Resultado de la operación</returns>
        public ResultadoOperacion Guardar(Cliente p)
        {
            try
            {
                var sbXmlSucurs = new StringBuilder();
                var isNew = false;
                // An id of 0 marks a new client; existing clients are already tracked by the
                // context, so SaveChanges alone stores their changes.
                if (p.id == 0)
                {
                    isNew = true;
                    // A null CUIT is stored as empty text on insert.
                    if (p.cuit == null) p.cuit = string.Empty;
                    p.idUsuario = Usuario.id;
                    GlobalEntities.Modelo.AddToCliente(p);
                }

                // The save must come before the extended data and the branch XML, because both
                // need the id assigned by the database.
                GlobalEntities.SaveChanges();

                if (Cache.Configuraciones.IngresosBrutosVentas)
                {
                    GuardarDatosExtendidos(p);
                }

                if (Sucursales.Habilitado)
                {
                    // The branch action depends on whether the client was new before the save,
                    // which is why isNew is captured before SaveChanges.
                    sbXmlSucurs.AppendLine(Sucursales.GenerarXML(p, isNew ? AccionSucursales.Agregar : AccionSucursales.Modificar, true));
                }

                return new ResultadoOperacion("El cliente ha sido guardado correctamente.", p.id) {XmlSucursales = sbXmlSucurs.ToString()};
            }
            catch (Exception ex)
            {
                return new ResultadoOperacion(true, "No se ha podido guardar el cliente.", ex);
            }
        }

        /// <summary>
        /// Inserts or updates the client's single CLIENTE_EXT row, keyed by the client id.
        /// </summary>
        private void GuardarDatosExtendidos(Cliente cliente)
        {
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                conn.Open();

                //Si no existe, lo inserto
                if (conn.Query<ClienteVendedorVO>("SELECT * FROM CLIENTE_EXT WHERE IDCLIENTE = @id", cliente).Count() == 0)
                {
                    GlobalEntities.Execute(conn, "INSERT INTO CLIENTE_EXT (IDCLIENTE, IDIIBB, CONVENIOMULTILATERAL) VALUES (@id, @IdIIBB, @ConvenioMultilateral)", cliente);
                }
                else
                {
                    GlobalEntities.Execute(conn, "UPDATE CLIENTE_EXT SET IDIIBB = @IdIIBB, CONVENIOMULTILATERAL = @ConvenioMultilateral WHERE IDCLIENTE = @id", cliente);
                }

                conn.Close();
            }
        }

        /// <summary>
        /// Obtiene un cliente filtrado por su CUIT
        /// </summary>
        /// <param name="cuit">Cuit del cliente</param>
        /// <returns>El cliente encontrado</returns>
        public Cliente ObtenerCliente(string cuit)
        {
            return GlobalEntities.Modelo.Cliente.Include("Provincia").Include("CondicionFiscal").Where(p => p.cuit == cuit).FirstOrDefault();
        }

        /// <summary>
        /// Obtiene un cliente filtrado por su id
        /// </summary>
        /// <param name="id">Id del cliente</param>
        /// <returns>El cliente encontrado</returns>
        public ResultadoOperacionGenerica<Cliente> ObtenerCliente(int id)
        {
            try
            {
                var cliente = GlobalEntities.Modelo.Cliente.Include("Provincia").Include("CondicionFiscal").Where(p => p.id == id).FirstOrDefault();
                
                return new ResultadoOperacionGenerica<Cliente>("El cliente se ha obtenido correctamente", cliente);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<Cliente>(true, "No se ha podido obtener el cliente.", ex);
            }
        }

        /// <summary>
        /// Crea un cliente para descargar las facturas de otro sucursal
        /// </summary>
        /// <param name="nroSucursalDestino">Nro de sucursal destino</param>
        /// <param name="nroSucursalOrigen">Nro de sucursal origen</param>
        /// <returns>Retorna el cliente, caso contrario, un null si la operación no se pudo realizar.</returns>
        public Cliente CrearClienteSucursal(int nroSucursalDestino, int nroSucursalOrigen)
        {
            // This name is also the lookup key in ObtenerClienteSucursal, and it matches the
            // "SUCURSAL%ORIGEN" filter in the printed list, so both format strings, including the
            // double space, must stay the same.
            string nombreCliente = string.Format("Sucursal {0}  ORIGEN: {1}", nroSucursalDestino, nroSucursalOrigen);

            Cliente c = new Cliente
                            {
                                razonSocial = nombreCliente,
                                cuit = "20-00000000-0",
                                idUsuario = Usuario.id
                            };

            // Saved immediately so that c.id holds the key assigned by the database when it is
            // returned.
            GlobalEntities.Modelo.AddToCliente(c);
            GlobalEntities.SaveChanges();

            return c;
        }

        /// <summary>
        /// Obtiene un cliente para descargar las facturas de otro sucursal
        /// </summary>
        /// <param name="nroSucursalDestino">Nro de sucursal destino</param>
        /// <param name="nroSucursalOrigen">Nro de sucursal origen</param>
        /// <returns>Retorna el cliente, caso contrario, un null si la operación no se pudo realizar.</returns>
        public Cliente ObtenerClienteSucursal(int nroSucursalDestino, int nroSucursalOrigen)
        {
            string nombreCliente = string.Format("Sucursal {0}  ORIGEN: {1}", nroSucursalDestino, nroSucursalOrigen);

            return GlobalEntities.Modelo.Cliente.Where(c => c.razonSocial == nombreCliente).FirstOrDefault();
        }

        /// <summary>
        /// Obtiene los clientes filtrados por la denominación
        /// </summary>
        /// <param name="filtro">Filtro querido</param>
        /// <returns>Lista conteniendo clientes</returns>
        public ResultadoOperacionGenerica<List<Cliente>> ObtenerClientes(string filtro)
        {
            try
            {
                // Rows whose name starts with "Sucursal " are the per-branch clients made by
                // CrearClienteSucursal and are kept out of the normal list, along with voided
                // clients.
                var b = GlobalEntities.Modelo.Cliente.Include("Provincia").Include("CondicionFiscal").Where(p => p.fechaAnulado == null && !p.razonSocial.StartsWith("Sucursal ")); //Filtra los que no estén anulados y los de sucursales
                if (!string.IsNullOrEmpty(filtro))
                    b = b.Where(p => p.razonSocial.Contains(filtro) || p.cuit.Contains(filtro));

                // The query has not run yet at this point; each AsEnumerable call, and then
                // ToList, runs it again. Values set on the entities here are only visible in the
                // returned list because the context tracks them and hands back the same instances.
                ObtenerVendedoresAsociados(b.AsEnumerable());

                if (Cache.Configuraciones.IngresosBrutosVentas)
                {
                    ObtenerDatosExtendidos(b.AsEnumerable());
                }

                return new ResultadoOperacionGenerica<List<Cliente>>("Los clientes se han obtenido correctamente", b.ToList());
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<Cliente>>(true, "No se han podido obtener los clientes.", ex);
            }
        }

        private void ObtenerDatosExtendidos(IEnumerable<Cliente> clientes)
        {
            IEnumerable<ClienteExtendidoVO> iiBBCliSerie;
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                conn.Open();

                iiBBCliSerie = conn.Query<ClienteExtendidoVO>("SELECT * FROM Cliente_ext", null);

                conn.Close();
            }

            // When the table has no rows, the clients keep their current IdIIBB and
            // ConvenioMultilateral values.
            if (iiBBCliSerie == null || iiBBCliSerie.Count() == 0)
                return; //Salgo de la función si no hay clientes con IIBB

            foreach (Cliente cli in clientes)
            {
                ClienteExtendidoVO ccs = (from v in iiBBCliSerie where v.IdCliente == cli.id select v).FirstOrDefault();
                if (ccs != null)
                {
                    cli.IdIIBB = ccs.IdIIBB;
                    cli.ConvenioMultilateral = ccs.ConvenioMultilateral;
                }
            }
        }

        /// <summary>
        /// Obtiene los clientes para imprimir la lista
        /// </summary>
        /// <param name="idVendedor">Id de vendedor</param>
        /// <returns>Lista conteniendo clientes</returns>
        public IEnumerable<ClienteVendedorVO> ObtenerClientesConListasyVendedores(int idVendedor)
        {
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                conn.Open();

                // Passing idVendedor 0 returns every client that is not voided and not a branch
                // client. The LEFT JOIN gives one row per client and salesperson link.
                IEnumerable<ClienteVendedorVO> rta = conn.Query<ClienteVendedorVO>(@"SELECT RAZONSOCIAL, CUIT, C.DIRECCION, C.TELEFONO, C.LOCALIDAD, L.NOMBRE LISTAPRECIOS, V.NOMBRE VENDEDOR, C.EMAIL, cf.descripcion CondicionFiscal, c.web Observaciones
                                                                     FROM CLIENTE C
                                                                     LEFT JOIN CLIENTES_VENDEDORES CV ON CV.IDCLIENTE = C.ID
                                                                     LEFT JOIN VENDEDOR V ON V.ID = CV.IDVENDEDOR
                                                                     LEFT JOIN LISTAPRECIOS L ON L.ID = C.IDLISTAPRECIOS
                                                                     LEFT JOIN CondicionFiscal CF on CF.id = c.idcondicionfiscal
                                                                     WHERE C.FECHAANULADO IS NULL AND C.RAZONSOCIAL NOT LIKE '%SUCURSAL%ORIGEN%' 
                                                                     AND (@idVendedor = 0 OR CV.IDVENDEDOR = @idVendedor)", new { idVendedor });
                // Dapper fills the list by default before returning, so closing the connection
                // here leaves the result usable.
                conn.Close();

                return rta;
            }
        }

        /// <summary>
        /// Asocia un cliente a un vendedor.
        /// </summary>
        /// <param name="cliente">Objeto de tipo Cliente</param>
        /// <param name="vendedor">Objeto de tipo ElleVex.Entities.Vendedor</param>
        public void AsociarVendedor(Cliente cliente, Vendedor vendedor)
        {
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                conn.Open();

                //Si no existe, lo inserto
                if (conn.Query<ClienteVendedorVO>("SELECT * FROM CLIENTES_VENDEDORES WHERE IDCLIENTE = @id", cliente).Count() == 0)
                {
                    GlobalEntities.Execute(conn, "INSERT INTO CLIENTES_VENDEDORES (IDCLIENTE, IDVENDEDOR, IDUSUARIOVENTA) VALUES (@idCliente, @idVendedor, @idUsuarioVenta)", new { idCliente = cliente.id, idVendedor = vendedor.id, idUsuarioVenta = vendedor.idUsuario });
                }
                else
                {
                    GlobalEntities.Execute(conn, "UPDATE CLIENTES_VENDEDORES SET IDVENDEDOR = @idVendedor, IDUSUARIOVENTA = @idUsuarioVenta WHERE IDCLIENTE = @idCliente", new { idCliente = cliente.id, idVendedor = vendedor.id, idUsuarioVenta = vendedor.idUsuario });
                }

                conn.Close();
            }
        }

        private void ObtenerVendedoresAsociados(IEnumerable<Cliente> clientes)
        {
            IEnumerable<ClienteVendedorVO> ccs;
            try
            {
                ccs = ObtenerClientesVendedores();
            }
            catch (System.Data.Common.DbException)
            {
                // A database error while reading the link table is taken to mean the table does
                // not exist; the table is created and the read is tried once more. If it fails
                // again, the exception reaches ObtenerClientes, which reports an error result.
                OrquestadorDB.EjecutarScriptNoCatch(@"CREATE TABLE CLIENTES_VENDEDORES(
                                                      [id] int IDENTITY (18,1) NOT NULL,
                                                      [idCliente] int NOT NULL,
                                                      [idVendedor] int NOT NULL,
                                                      [idUsuarioVenta] int NOT NULL);");
                ccs = ObtenerClientesVendedores();
            }



            // With no links there is nothing to fill in, and the salesperson list is not loaded.
            if (ccs == null || ccs.Count() == 0)
                return; //Salgo de la función si no hay vendedores distintos a 0

            var vendedores = new OrquestadorVendedores().ObtenerVendedores(string.Empty).Valores;

            foreach (Cliente cli in clientes)
            {
                // A client with several links takes the first one returned; if no link matches, or
                // the linked salesperson is not in the list, Vendedor and IdUsuarioVenta are left
                // as they were.
                ClienteVendedorVO vendedorAsociado = (from v in ccs where v.IdCliente == cli.id select v).FirstOrDefault();
                if (vendedorAsociado != null)
                {
                    var objVendedor = (from v in vendedores where v.id == vendedorAsociado.IdVendedor select v).FirstOrDefault();
                    if (objVendedor != null)
                    {
                        cli.Vendedor = objVendedor.nombre;
                        cli.IdUsuarioVenta = objVendedor.idUsuario;
                    }
                }
            }
        }

        private static IEnumerable<ClienteVendedorVO> ObtenerClientesVendedores()
        {
            IEnumerable<ClienteVendedorVO> ccs;
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                conn.Open();

                ccs = conn.Query<ClienteVendedorVO>("SELECT * FROM CLIENTES_VENDEDORES", null);

                conn.Close();
            }
            return ccs;
        }

        /// <summary>
        /// Obtiene los clientes filtrados por la denominación
        /// </summary>
        /// <returns>Lista conteniendo clientes</returns>
        public ResultadoOperacionGenerica<List<Cliente>> ListarClientesCombo()
        {
            try
            {
                var clientes = GlobalEntities.Modelo.Cliente.Include("Provincia").Include("CondicionFiscal").Where(p => p.fechaAnulado == null).ToList();
                // The first item is a placeholder with id 0 that stands for "all clients" in the
                // combo; callers must not treat it as a real client.
                clientes.Insert(0, new Cliente { razonSocial = "(Todos los clientes)" });

                return new ResultadoOperacionGenerica<List<Cliente>>("Los clientes se han obtenido correctamente", clientes);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<Cliente>>(true, "No se han podido obtener los clientes.", ex);
            }
        }

        /// <summary>
        /// Elimina un cliente del origen de datos
        /// </summary>
        /// <param name="p">La entidad Cliente a eliminar</param>
        /// <returns>Resultado de la operación</returns>
        public ResultadoOperacion EliminarCliente(Cliente p)
        {
            try
            {
                // Voiding only sets the date. The row stays in the table and is filtered out by
                // the fechaAnulado checks.
                p.fechaAnulado = DateTime.Now;
                GlobalEntities.SaveChanges();

                var sbXmlSucurs = new StringBuilder();
                if (Sucursales.Habilitado)
                {
                    sbXmlSucurs.AppendLine(Sucursales.GenerarXML(p, AccionSucursales.Eliminar, true));
                }

                return new ResultadoOperacion("El cliente ha sido eliminado correctamente.", p.id) {XmlSucursales = sbXmlSucurs.ToString()};
            }
            catch (Exception ex)
            {
                return new ResultadoOperacion(true, "No se ha podido eliminar el cliente.", ex);
            }
        }

        /// <summary>
        /// Verifica que si cuit exite
        /// </summary>
        /// <param name="cliente">La entidad Cliente</param>
        /// <returns>Retorna True si existe caso contrario False</returns>
        public ResultadoOperacionGenerica<bool> ExisteCUITCliente(Cliente cliente)
        {
            try
            {
                // si esta vacio y cond fiscal es consumidor final no verifico
                if (string.IsNullOrEmpty(cliente.cuit) && cliente.CondicionFiscal.id == (int)CondicionFiscalEnum.ConsumidorFinal)
                    return new ResultadoOperacionGenerica<bool>("La evaluación de CUIT cliente se han obtenido correctamente", false);

                // The client itself and voided clients are not counted as duplicates.
                bool result = GlobalEntities.Modelo.Cliente.Where(c => c.cuit == cliente.cuit && c.id != cliente.id && c.fechaAnulado == null).Any();
                return new ResultadoOperacionGenerica<bool>("La evaluación de CUIT cliente se han obtenido correctamente", result);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<bool>(true, "No se han podido obtener el CUIT cliente.", ex);
            }
        }

        /// <summary>
        /// Verifica que si razon social exite
        /// </summary>
        /// <param name="cliente">La entidad Cliente</param>
        /// <returns>Retorna True si existe caso contrario False</returns>
        public ResultadoOperacionGenerica<bool> ExisteRazonSocialCliente(Cliente cliente)
        {
            try
            {
                bool result = GlobalEntities.Modelo.Cliente.Where(c => c.razonSocial == cliente.razonSocial && c.id != cliente.id && c.fechaAnulado == null).Any();
                return new ResultadoOperacionGenerica<bool>("La evaluación de Razón Social cliente se han obtenido correctamente", result);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<bool>(true, "No se han podido obtener la Razón Social cliente.", ex);
            }
        }

        /// <summary>
        /// Calcula el digito verificador del CUIT
        /// </summary>
        /// <param name="cuit">El CUIT a verificar en forma de cadena (sin puntos ni guiones)</param>
        /// <returns>El dígito verificador de la cadena</returns>
        private static int CalcularDigitoCuit(string cuit)
        {
            //Adaptado desde sitio de AFIP
            //http://www.afip.gob.ar/genericos/activaCuit/

            //Defino el Arreglo de base
            int[] resta = new[] { 5, 4, 3, 2, 7, 6, 5, 4, 3, 2 };

            //Elemento donde almaceno los caracteres del CUIT
            char[] rCadena = cuit.ToCharArray();

            //Acumulador
            int acumulador = 0;

            // Only the first ten characters are weighted; the caller must pass at least ten
            // digits, or int.Parse or the index will throw.
            for (int i = 0; i < resta.Length; i++)
            {
                acumulador += (int.Parse(rCadena[i].ToString()) * resta[i]);
            }
            // Worked example for the digits 2012345678: 2*5+0*4+1*3+2*2+3*7+4*6+5*5+6*4+7*3+8*2 =
            // 148; 148 % 11 = 5, so the digit is 11 - 5 = 6. A remainder of 1 would give 10, which
            // is mapped to 9, and a remainder of 0 gives 0 instead of 11.
            int div = acumulador % 11;
            switch (div)
            {
                case 1:
                    return 9;
                case 0:
                    return 0;
                default:
                    return 11 - div;
            }
        }

        /// <summary>
        /// Indica si un cuit es válido o no
        /// </summary>
        /// <param name="cuit">El CUIT a verificar en forma de cadena</param>
        /// <returns>Verdadero / falso según la validez del cuit</returns>
        public static bool EsCUITValido(string cuit)
        {
            //Adaptado desde sitio de AFIP
            //http://www.afip.gob.ar/genericos/activaCuit/

            if (string.IsNullOrEmpty(cuit)) return false;

            //Quito los guiones, en caso de que tenga.
            cuit = cuit.Replace("-", string.Empty);

            // Checked after the dashes are removed, so both "20-12345678-6" and "20123456786" are
            // accepted, while spaces or dots make the length wrong.
            if (cuit.Length != 11) return false;

            // 1: Separar cadena en Array
            // 2: Asignar constante a cada dígito
            // 3: Multiplicar cada dígito de la cadena por su constante
            // 4: Sumar los dígitos así obtenidos
            // 5: Dividir por 11 y tomar el resto
            // 6: Restar 11 menos el resto
            // 7: Si el resultado es 10, el dígito de control es 9
            // 8: Si el resultado es 11, el dígito de control es 0
            // 9: En otro caso nos queda 11 - Resto.

            if (cuit == "20000000000" || cuit == "20000000001")
                return false;

            // By this point the length is exactly 11, but a non-digit character makes int.Parse
            // throw, and this method lets that exception propagate.
            int resultado = CalcularDigitoCuit(cuit);
            // The eleventh character is the check digit that is compared with the computed one.
            var verificador = int.Parse(cuit.Substring(10));

            return resultado == verificador;
        }

        /// <summary>
        /// Returns a two-element array: index 0 is the perception rate and index 1 the withholding
        /// rate. Exceptions are logged and never reach the caller.
        /// </summary>
        public decimal[] GetAlicuotaARBACliente(string cuit)
        {
            // Both rates start at -1 and stay there on any error or exception, so callers must
            // treat -1 as "no rate obtained" rather than as a real rate.
            decimal alicPercepcion = decimal.MinusOne;
            decimal alicRetencion = decimal.MinusOne;
            try
            {
                var client = new RestClient("https://dfe.arba.gov.ar");
                var rqPadrones = new RestRequest("/DomicilioElectronico/SeguridadCliente/dfeServicioConsulta.do", Method.POST);
                rqPadrones.AddHeader("Content-Type", "multipart/form-data");
                rqPadrones.AddParameter(new Parameter(null, null, ParameterType.GetOrPost) { Name = "user", Type = ParameterType.GetOrPost, Value = Cache.Configuraciones.ARBAUser });
                rqPadrones.AddParameter(new Parameter(null, null, ParameterType.GetOrPost) { Name = "password", Type = ParameterType.GetOrPost, Value = Cache.Configuraciones.ARBAPassword });

                var fechaDesde = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                const string tmplt = @"<CONSULTA-ALICUOTA><fechaDesde>{0}</fechaDesde><fechaHasta>{1}</fechaHasta><cantidadContribuyentes>1</cantidadContribuyentes><contribuyentes class=""list""><contribuyente><cuitContribuyente>{2}</cuitContribuyente></contribuyente></contribuyentes></CONSULTA-ALICUOTA>";
                // The query covers the whole current month: for example, on 15 March 2024 it asks
                // from 20240301 to 20240331, the day before the first of the next month. Dashes
                // and spaces are removed from the CUIT before it is sent.
                string xmlRequest = string.Format(tmplt, fechaDesde.ToString("yyyyMMdd"), fechaDesde.AddMonths(1).AddDays(-1).ToString("yyyyMMdd"), cuit.Replace("-", "").Replace(" ", ""));
                // The file name carries the MD5 of the exact request body, so it changes whenever
                // the month or the CUIT changes.
                var hash = CalculateMD5Hash(xmlRequest);
                var xmlFileName = "DFEServicioConsulta_" + hash + ".xml";

                rqPadrones.AddFile("file", Encoding.UTF8.GetBytes(xmlRequest), xmlFileName);
                byte[] responseBytes = client.DownloadData(rqPadrones);
                string responseText = Encoding.UTF8.GetString(responseBytes);
                // Any occurrence of the word ERROR in the response, in any case, is taken as a
                // failure; the rates then stay at -1 and only the response text is logged.
                if (responseText.ToUpper().Contains("ERROR"))
                {
                    BaseUtil.LogText("ERROR ARBA: " + responseText);
                }
                else
                {
                    // The rate is read as the four characters right after the opening tag (20
                    // characters long for percepcion, 19 for retencion); a value written with more
                    // or fewer characters is cut or runs into the closing tag. If the tag is
                    // absent, IndexOf gives -1 and the start lands at 19 or 18, so text from the
                    // start of the response is parsed instead.
                    alicPercepcion = BaseUtil.ParseIntelligent(responseText.Substring(responseText.IndexOf("<alicuotaPercepcion>") + 20, 4));
                    alicRetencion = BaseUtil.ParseIntelligent(responseText.Substring(responseText.IndexOf("<alicuotaRetencion>") + 19, 4));
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
            return new[] { alicPercepcion, alicRetencion };
        }

        /// <summary>
        /// Returns the hash as 32 uppercase hexadecimal characters, two per byte, computed over the
        /// UTF-8 bytes of the input.
        /// </summary>
        public string CalculateMD5Hash(string input)
        {
            var sb = new StringBuilder();

            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));

                for (int i = 0; i < hash.Length; i++)
                {
                    sb.Append(hash[i].ToString("X2"));
                }
            }

            return sb.ToString();
        }

        public static void CrearTablaExtendida()
        {
            // idCliente allows null but is indexed, because lookups by client go through it.
            OrquestadorDB.EjecutarScriptNoCatch(@"CREATE TABLE [Cliente_ext](
                                                   [id] INT IDENTITY (1,1) NOT NULL,
                                                   [idCliente] int NULL,
                                                   [idIIBB] int NOT NULL,
                                                   [convenioMultilateral] int NOT NULL
                                                   );");
            OrquestadorDB.EjecutarScriptNoCatch("CREATE INDEX [idxClienteExt] ON [Cliente_ext] ([idCliente] ASC)");
        }
    }
}
