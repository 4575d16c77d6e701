/*
 * Lists the shop's branches from the numbered folders under the dropbox root, and can switch the
 * working database to another branch's folder, raising CambioSucursal when it does. It also reads
 * a branch's exported stock file and turns entities into one-line XML elements by reflection.
 * Transfers are written to and read back from per-destination folders as a header line plus one
 * element per item. A TransaccionesSucursales table records, per received file, the last line
 * applied, whether the file is finished and any error, and it must exist before
 * ComenzarTransaccionSucursales or ActualizarTransaccionSucursales are called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text;
using BaseLibrary;
using Dapper;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo.Entities.ValueObjects;

namespace ElleVex.Modelo
{
    /// <summary>
    /// The shop's branches. Each branch has a folder named by its number under
    /// dropbox\ElleVex; changes made here are written as one XML element per line
    /// (GenerarXML and friends) for the branches to apply, and goods sent to a branch go as a
    /// transfer file under dropbox\Transferencias\branch. The TransaccionesSucursales table remembers how
    /// far each received file was applied.
    /// </summary>
    public static class Sucursales
    {
        /// <summary>
        /// Folder names are combined under the configured dropbox path, so with no dropbox set they
        /// become paths relative to the current directory.
        /// </summary>
        public const string CarpetaSucursales = "ElleVex";
        public const string CarpetaTransferencias = "Transferencias";
        public const string ArchivoNombreSucursal = "sucursal.txt";
        public const string ArchivoDeshabilitada = "deshabilitada.txt";
        /// <summary>
        /// Read by GetStockCompletoSucursal from each branch folder.
        /// </summary>
        public const string ArchivoStock = "productos.csv";

        /// <summary>
        /// Raised by SeleccionarSucursal with a null sender and a message naming the branch now in
        /// use.
        /// </summary>
        public static event EventHandler<GenericEventArgs<string>> CambioSucursal;

        public static bool Habilitado
        {
            // True only when the setting, trimmed and lower-cased, is exactly "true": " True "
            // counts, while "1" or "yes" do not, and a null configuration gives false.
            get { return Cache.Configuraciones != null && !string.IsNullOrEmpty(Cache.Configuraciones.sucursales) && Cache.Configuraciones.sucursales.Trim().ToLower() == "true"; }
        }

        public static bool MostrarControlesSucursales
        {
            get { return Habilitado; }
        }

        private static string CarpetaRaiz
        {
            get { return Path.Combine(Cache.Configuraciones.dropbox ?? string.Empty, CarpetaSucursales); }
        }

        #region Sucursales
        /// <summary>Every branch folder, by number, with the name kept in its sucursal.txt.</summary>
        public static List<Sucursal> ObtenerSucursales()
        {
            var lista = new List<Sucursal>();
            // A missing root folder gives an empty list instead of an exception.
            if (!Directory.Exists(CarpetaRaiz))
                return lista;
            foreach (string carpeta in Directory.GetDirectories(CarpetaRaiz))
            {
                int id;
                // Only folders whose name parses as an integer count: "12" is kept and "backup" is
                // skipped. A folder "007" gets Id 7 but keeps its real path in Carpeta.
                if (!int.TryParse(Path.GetFileName(carpeta), out id))
                    continue;
                string archivoNombre = Path.Combine(carpeta, ArchivoNombreSucursal);
                lista.Add(new Sucursal
                {
                    Id = id,
                    Carpeta = carpeta,
                    NombreSucursal = File.Exists(archivoNombre) ? File.ReadAllText(archivoNombre).Trim() : null,
                    Habilitada = !File.Exists(Path.Combine(carpeta, ArchivoDeshabilitada))
                });
            }
            // Sorted by number, so 2 comes before 10, which a plain sort of the folder names would
            // not give.
            return lista.OrderBy(s => s.Id).ToList();
        }

        /// <summary>The enabled branches; without incluirEnUso the one in use is left out.</summary>
        public static List<Sucursal> ObtenerSucursalesHabilitadas(bool incluirEnUso)
        {
            // The branch in use is matched by comparing its Id as text with SucursalEnUso: with
            // SucursalEnUso "3", branch 3 is dropped unless incluirEnUso is true.
            return ObtenerSucursales().Where(s => s.Habilitada && (incluirEnUso || s.Id.ToString() != Cache.Configuraciones.SucursalEnUso)).ToList();
        }

        /// <summary>The shop's own branch number.</summary>
        public static string ObtenerSucursalActual()
        {
            return Cache.Configuraciones.nroSucursal;
        }

        /// <summary>The branch whose data the programs are showing now.</summary>
        public static string ObtenerSucursalEnUso()
        {
            return Cache.Configuraciones.SucursalEnUso;
        }

        private static string NombreDe(string nro)
        {
            // Re-reads the branch folders on every call.
            Sucursal sucursal = ObtenerSucursales().FirstOrDefault(s => s.Id.ToString() == nro);
            // A branch with a folder wins even when its name is null because it has no
            // sucursal.txt.
            if (sucursal != null)
                return sucursal.NombreSucursal;
            // Without a folder, the own number with a description gives "number description", for
            // example "5 Centro"; any other number gives "Sucursal 5".
            return !string.IsNullOrEmpty(Cache.Configuraciones.descripcionSucursal) && nro == Cache.Configuraciones.nroSucursal
                ? string.Format("{0} {1}", nro, Cache.Configuraciones.descripcionSucursal)
                : string.Format("Sucursal {0}", nro);
        }

        public static string ObtenerSucursalActualNombre()
        {
            return NombreDe(ObtenerSucursalActual());
        }

        public static string ObtenerSucursalEnUsoNombre()
        {
            return NombreDe(ObtenerSucursalEnUso());
        }

        /// <summary>
        /// Works with the data of another branch: its database, which it keeps in its folder,
        /// takes the place of the own one until the own number is selected again.
        /// </summary>
        public static void SeleccionarSucursal(string nroSucursal)
        {
            bool propia = nroSucursal == Cache.Configuraciones.nroSucursal;
            Cache.Configuraciones.SucursalEnUso = nroSucursal;
            // The own branch goes back to the default database path, while any other branch reads
            // the database kept in its folder under the root.
            BaseUtil.DataDirectory = propia ? BaseUtil.GetSDFPath(string.Empty) : Path.Combine(CarpetaRaiz, nroSucursal);
            // ADO.NET replaces |DataDirectory| in connection strings with this AppDomain value, so
            // connections opened after this point follow the new folder.
            AppDomain.CurrentDomain.SetData("DataDirectory", BaseUtil.DataDirectory);
            GlobalEntities.Sucursales = !propia;
            // The model is refreshed only when returning to the own branch; switching to another
            // branch only sets the flag.
            if (propia)
                GlobalEntities.RefreshModel();

            // Raised only when there are subscribers, after the data directory has already
            // changed.
            if (CambioSucursal != null)
                CambioSucursal(null, new GenericEventArgs<string>(string.Format("Trabajando con los datos de {0}", NombreDe(nroSucursal))));
        }

        /// <summary>
        /// The branch's stock as it exported it to productos.csv: one row per product with
        /// prodSucId, codigo, "descripcion", stock, anio, temporada and provSucId, separated by ';'.
        /// </summary>
        public static IEnumerable<string[]> GetStockCompletoSucursal(Sucursal sucursal)
        {
            // When the branch has no Carpeta, its folder is derived from its Id under the root.
            string archivo = Path.Combine(sucursal.Carpeta ?? Path.Combine(CarpetaRaiz, sucursal.Id.ToString()), ArchivoStock);
            if (!File.Exists(archivo))
                return new List<string[]>();
            // Blank lines are dropped and the rest are split at once, so the file is read eagerly
            // and not on each enumeration.
            return File.ReadAllLines(archivo).Where(l => l.Trim().Length > 0).Select(DividirLinea).ToList();
        }

        /// <summary>Splits on ';' outside double quotes; quoted fields keep their quotes.</summary>
        private static string[] DividirLinea(string linea)
        {
            var campos = new List<string>();
            var campo = new StringBuilder();
            bool entreComillas = false;
            foreach (char c in linea)
            {
                // The quote toggles the state and still falls through to be appended, which is why
                // quoted fields keep their quotes.
                if (c == '"')
                    entreComillas = !entreComillas;
                // With 1;"a;b";3 the middle ';' is inside quotes, giving three fields: 1, "a;b"
                // with its quotes, and 3.
                if (c == ';' && !entreComillas)
                {
                    campos.Add(campo.ToString());
                    campo.Clear();
                }
                else
                    campo.Append(c);
            }
            // The last field is always added, so a trailing ';' yields an empty final field.
            campos.Add(campo.ToString());
            return campos.ToArray();
        }
        #endregion

        #region XML
        private static bool EsEscalar(Type tipo)
        {
            // Nullable types are unwrapped first, so int? and DateTime? count as scalars just like
            // int and DateTime.
            Type t = Nullable.GetUnderlyingType(tipo) ?? tipo;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(Guid);
        }

        private static string Valor(object valor)
        {
            // Dates use BaseUtil.FormatoFecha, and everything else is converted with the invariant
            // culture, so 1.5m is always written as "1.5" and never as "1,5".
            if (valor is DateTime)
                return ((DateTime)valor).ToString(BaseUtil.FormatoFecha, CultureInfo.InvariantCulture);
            return Convert.ToString(valor, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// One line: an element named after the entity with the action and every simple property
        /// the reader can set back as attributes. With relaciones, the ids of the entities it
        /// points to go too (as idCategoria, idTalle...), so the branch can find them.
        /// </summary>
        private static string Elemento(string nombre, object entidad, AccionSucursales? accion, bool relaciones, params KeyValuePair<string, object>[] extras)
        {
            // Attributes are written in this order: Accion, then the extras, then the properties
            // in the order reflection returns them.
            var sb = new StringBuilder("<" + nombre);
            if (accion.HasValue)
                sb.AppendFormat(" Accion=\"{0}\"", accion.Value);
            foreach (var extra in extras)
                sb.AppendFormat(" {0}=\"{1}\"", extra.Key, SecurityElement.Escape(Valor(extra.Value)));
            foreach (PropertyInfo propiedad in entidad.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Read-only, write-only and indexed properties are skipped. So are the members
                // Entity Framework's EntityObject and StructuralObject base classes declare, such
                // as EntityKey and EntityState.
                if (!propiedad.CanRead || !propiedad.CanWrite || propiedad.GetIndexParameters().Length > 0 || propiedad.DeclaringType == typeof(System.Data.Objects.DataClasses.EntityObject) ||
                    propiedad.DeclaringType == typeof(System.Data.Objects.DataClasses.StructuralObject))
                    continue;
                object valor;
                // If a getter throws, only that property is left out and the rest of the line is
                // still written.
                try { valor = propiedad.GetValue(entidad, null); }
                catch { continue; }
                // Null values are left out entirely, so the reader sees no attribute rather than
                // an empty one.
                if (valor == null)
                    continue;
                if (EsEscalar(propiedad.PropertyType))
                    sb.AppendFormat(" {0}=\"{1}\"", propiedad.Name, SecurityElement.Escape(Valor(valor)));
                else if (relaciones && !(valor is IEnumerable))
                {
                    PropertyInfo id = valor.GetType().GetProperty("id");
                    if (id != null && EsEscalar(id.PropertyType))
                        sb.AppendFormat(" id{0}=\"{1}\"", propiedad.Name, SecurityElement.Escape(Valor(id.GetValue(valor, null))));
                }
            }
            sb.Append(" />");
            return sb.ToString();
        }

        public static string GenerarXML(Cliente cliente, AccionSucursales accion, bool relaciones)
        {
            return Elemento("Cliente", cliente, accion, relaciones);
        }

        public static string GenerarXML(Categoria categoria, AccionSucursales accion, bool relaciones)
        {
            return Elemento("Categoria", categoria, accion, relaciones);
        }

        public static string GenerarXML(Talle talle, AccionSucursales accion, bool relaciones)
        {
            return Elemento("Talle", talle, accion, relaciones);
        }

        /// <summary>A size together with the category (by its catSucId) it is linked to or unlinked from.</summary>
        public static string GenerarXML(Talle talle, AccionSucursales accion, bool relaciones, string catSucId)
        {
            // A null catSucId writes the size without the attribute, the same as the
            // three-argument overload.
            return catSucId == null
                ? Elemento("Talle", talle, accion, relaciones)
                : Elemento("Talle", talle, accion, relaciones, new KeyValuePair<string, object>("catSucId", catSucId));
        }

        public static string GenerarXML(Color color, AccionSucursales accion, bool relaciones)
        {
            return Elemento("Color", color, accion, relaciones);
        }

        public static string GenerarXML(Material material, AccionSucursales accion, bool relaciones)
        {
            return Elemento("Material", material, accion, relaciones);
        }

        public static string GenerarXML(Proveedor proveedor, AccionSucursales accion, bool relaciones)
        {
            return Elemento("Proveedor", proveedor, accion, relaciones);
        }

        /// <summary>A product; with precios, its price in every list goes along as precioLista{id}.</summary>
        public static string GenerarXML(Producto producto, AccionSucursales accion, bool relaciones, bool precios)
        {
            var extras = new List<KeyValuePair<string, object>>();
            if (precios)
            {
                // Each list from the cache is looked up for this product. Lists without a price
                // add nothing, and a price of 150 in list 2 becomes precioLista2="150".
                foreach (ListaPrecios lista in Cache.GetListas())
                {
                    Precios_ListaPrecios precio = Cache.GetPrecioLista(producto.id, lista.id, true);
                    if (precio != null)
                        extras.Add(new KeyValuePair<string, object>("precioLista" + lista.id, precio.precio));
                }
            }
            return Elemento("Producto", producto, accion, relaciones, extras.ToArray());
        }

        public static string GenerarXML(Precios_ListaPrecios precio, bool relaciones)
        {
            // Prices are always written with the Guardar action.
            return Elemento("Precios_ListaPrecios", precio, AccionSucursales.Guardar, relaciones);
        }

        public static string GenerarXML(FacturaPercepcionVO percepcion)
        {
            // Written with no Accion attribute and without related ids.
            return Elemento("Percepcion", percepcion, null, false);
        }

        /// <summary>Opens a purchase block: the lines that follow, up to FinDefinicion, are its items and perceptions.</summary>
        public static string AbrirXMLFacturaCompra(FacturaCompraVO factura, IEnumerable<FacturaPercepcionVO> percepciones, AccionSucursales accion)
        {
            // The supplier's provSucId comes from the loaded Proveedor when there is one, or
            // otherwise from the invoice's own field. The perceptions are enumerated once to count
            // them, and null counts as 0.
            return Elemento("Ingreso", factura, accion, false,
                new KeyValuePair<string, object>("provSucIdProveedor", factura.Proveedor != null ? factura.Proveedor.provSucId : factura.provSucId),
                new KeyValuePair<string, object>("cantidadPercepciones", percepciones != null ? percepciones.Count() : 0));
        }

        public static string CerrarXMLFacturaCompra(FacturaCompraVO factura)
        {
            // A fixed plain-text marker, not an XML element, that ends the block opened by
            // AbrirXMLFacturaCompra.
            return "FinDefinicion";
        }

        public static string GenerarXMLCompra(decimal cantidad, decimal precioUnitario, Producto producto, decimal total, AccionSucursales accion)
        {
            // Copies the product fields into the item, so the line carries the purchase quantity,
            // price and total alongside the product's current average cost and stock.
            var item = new IngresoProductoVO
            {
                idProducto = producto.id,
                prodSucId = producto.prodSucId,
                codigo = producto.codigo,
                descripcion = producto.descripcion,
                Cantidad = cantidad,
                PrecioUnitario = precioUnitario,
                Total = total,
                costoPromedio = producto.costoPromedio,
                stock = producto.stock
            };
            return Elemento("Producto", item, accion, false);
        }
        #endregion

        #region Transferencias
        private static string CarpetaTransferenciasDe(string nroSucursal)
        {
            // Each destination branch gets its own folder under dropbox\Transferencias.
            return Path.Combine(Cache.Configuraciones.dropbox ?? string.Empty, CarpetaTransferencias, nroSucursal);
        }

        /// <summary>
        /// Writes the goods sent to the destination branch as a transfer file named
        /// transferencia_yyyyMMddHHmmss_origin_destination_units.txt, as the transfers screen reads
        /// it: a header line, then one line per item.
        /// </summary>
        public static void TransferirMercaderia(List<TransferenciaProdVO> items, int nroSucursalDestino, Remito remito = null, int idVendedor = 0)
        {
            // The origin is the branch in use, not the shop's own number, so transfers made while
            // viewing another branch are recorded as coming from it.
            string origen = Cache.Configuraciones.SucursalEnUso;
            string destino = nroSucursalDestino.ToString();
            string carpeta = CarpetaTransferenciasDe(destino);
            // Does nothing when the folder already exists.
            Directory.CreateDirectory(carpeta);
            DateTime ahora = DateTime.Now;
            // The last part of the name is the sum of quantities with no decimals: items of 2 and
            // 3 units end in _5.txt. ObtenerTransferenciasRealizadas parses the name back by
            // splitting on '_'.
            string archivo = Path.Combine(carpeta, string.Format("transferencia_{0}_{1}_{2}_{3:0}.txt", ahora.ToString("yyyyMMddHHmmss"), origen, destino, items.Sum(i => i.cantidad)));

            var sb = new StringBuilder();
            // This header line is the one ObtenerMovimientosArchivo skips.
            sb.AppendLine(string.Format("Transferencia origen={0} destino={1} fecha={2} remito={3} vendedor={4}",
                origen, destino, ahora.ToString(BaseUtil.FormatoFecha), remito != null ? remito.numero : string.Empty, idVendedor));
            foreach (TransferenciaProdVO item in items)
            {
                // The caller's items are changed in place: they keep the origin, destination,
                // delivery note and user after the call.
                item.sucursalOrigen = origen;
                item.sucursalDestino = destino;
                if (remito != null)
                    item.idRemito = remito.id;
                if (Global.Usuario != null)
                {
                    item.idUsuario = Global.Usuario.id;
                    item.usuario = Global.Usuario.nombreUsuario;
                }
                // When the product is loaded, its prodSucId and codigo override whatever the item
                // already had.
                if (item.Producto != null)
                {
                    item.prodSucId = item.Producto.prodSucId;
                    item.codigo = item.Producto.codigo;
                }
                sb.AppendLine(Elemento("Producto", item, null, false));
            }
            // Overwrites any file with the same name.
            File.WriteAllText(archivo, sb.ToString());
        }

        /// <summary>The items of a transfer file (its header line is skipped).</summary>
        public static List<TransferenciaProdVO> ObtenerMovimientosArchivo(string archivo)
        {
            // Only lines starting with '<' after the header are mapped, each through the
            // "Producto" element name that TransferirMercaderia writes.
            return File.ReadAllLines(archivo).Skip(1).Where(l => l.TrimStart().StartsWith("<"))
                .Select(l => BaseUtil.MapProperties<TransferenciaProdVO>("Producto", l)).ToList();
        }

        /// <summary>The transfers sent from a branch (all when null) between the two dates.</summary>
        public static List<TransferenciaVO> ObtenerTransferenciasRealizadas(DateTime desde, DateTime hasta, string nroSucursalOrigen)
        {
            var lista = new List<TransferenciaVO>();
            string raiz = Path.Combine(Cache.Configuraciones.dropbox ?? string.Empty, CarpetaTransferencias);
            if (!Directory.Exists(raiz))
                return lista;
            hasta = BaseUtil.DiaCompleto(hasta);
            // Searches every destination folder below the transfers root.
            foreach (string archivo in Directory.GetFiles(raiz, "transferencia_*", SearchOption.AllDirectories))
            {
                // Name parts are [0] transferencia, [1] timestamp, [2] origin and [3] destination.
                // Files with fewer than four parts or an unreadable timestamp are skipped.
                string[] partes = Path.GetFileNameWithoutExtension(archivo).Split('_');
                DateTime fecha;
                if (partes.Length < 4 || !DateTime.TryParseExact(partes[1], "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha))
                    continue;
                // Both ends of the range are inclusive, and the origin is compared as text against
                // the name part.
                if (fecha < desde || fecha > hasta || (nroSucursalOrigen != null && partes[2] != nroSucursalOrigen))
                    continue;
                // Every matching file is read in full to add up its quantities, which are shown
                // with two decimals in the current culture.
                var items = ObtenerMovimientosArchivo(archivo);
                lista.Add(new TransferenciaVO
                {
                    Archivo = archivo,
                    FechaString = fecha.ToString(BaseUtil.FormatoFecha),
                    Origen = NombreDe(partes[2]),
                    Cantidad = items.Sum(i => i.cantidad).ToString("N2"),
                    Log = string.Format("Destino: {0}", NombreDe(partes[3]))
                });
            }
            return lista;
        }
        #endregion

        #region Transacciones
        /// <summary>Creates the table that records how far each received file was applied, when missing.</summary>
        public static void CrearTablaTransaccionesSucursales()
        {
            // Each call opens its own connection and disposes it at the end of the using block.
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                conn.Open();
                try
                {
                    // Any failure of this probe is taken to mean the table does not exist yet, and
                    // the table is created.
                    conn.Query("SELECT COUNT(*) FROM TransaccionesSucursales");
                }
                catch (Exception)
                {
                    conn.Execute(@"CREATE TABLE TransaccionesSucursales (identificador nvarchar(50) NOT NULL, archivo nvarchar(500) NOT NULL,
                        linea int NOT NULL, finalizado bit NOT NULL, error nvarchar(4000) NULL, fecha datetime NOT NULL)");
                }
            }
        }

        /// <summary>The record of a received file; a new one, at line 0, when the file was never seen.</summary>
        public static TranSuc ComenzarTransaccionSucursales(string archivo, string identificador)
        {
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                conn.Open();
                // The record is found by file path; the identificador passed in is only stored
                // when a new record is inserted.
                TranSuc transaccion = conn.Query<TranSuc>("SELECT identificador, linea, archivo, finalizado FROM TransaccionesSucursales WHERE archivo = @archivo",
                    new { archivo }).FirstOrDefault();
                if (transaccion == null)
                {
                    transaccion = new TranSuc { identificador = identificador, archivo = archivo, linea = 0, finalizado = false };
                    conn.Execute("INSERT INTO TransaccionesSucursales (identificador, archivo, linea, finalizado, fecha) VALUES (@identificador, @archivo, 0, 0, @fecha)",
                        new { identificador, archivo, fecha = DateTime.Now });
                }
                return transaccion;
            }
        }

        public static void ActualizarTransaccionSucursales(string identificador, int linea, bool finalizado = false, string error = null)
        {
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                conn.Open();
                // Rows are matched by identificador. COALESCE keeps the previously stored error
                // when null is passed, and fecha is refreshed on every update.
                conn.Execute("UPDATE TransaccionesSucursales SET linea = @linea, finalizado = @finalizado, error = COALESCE(@error, error), fecha = @fecha WHERE identificador = @identificador",
                    new { identificador, linea, finalizado, error, fecha = DateTime.Now });
            }
        }
        #endregion
    }
}
