/*
 * Keeps process-wide state in static members: settings read from Parametro through the model,
 * e-mail settings through OrquestadorParametros, security functionalities through a Dapper query,
 * entity lists loaded when first used, and marketplace data. Each getter checks its list field for
 * null and, when it is null, calls the matching RefrescarCacheX with desdeBase false, so a first
 * read uses AppendOnly. An explicit refresh defaults to OverwriteChanges. CargarConfiguraciones
 * builds the settings under the lock and then, outside it, refreshes every item list unless told
 * not to. The lists are plain fields shared by all callers, and the settings load is the only code
 * here that takes the lock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Objects;
using System.IO;
using System.Linq;
using System.Reflection;
using BaseLibrary;
using BaseLibrary.MELI;
using Dapper;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo.Entities;
using ElleVex.Modelo.Entities.ValueObjects;

namespace ElleVex.Modelo
{
    /// <summary>
    /// What the programs keep in memory: the settings read from the Parametro table, the
    /// e-mail and security settings, and the lists of products, categories, colours, sizes,
    /// suppliers, price lists and prices. Each list is read from the model on first use and again
    /// after its RefrescarCacheX; desdeBase = true makes the read overwrite the values the model
    /// holds with those in the database.
    /// </summary>
    public static class Cache
    {
        /// <summary>
        /// Only CargarConfiguraciones takes this lock; list refreshes and getters run without it.
        /// </summary>
        private static readonly object bloqueo = new object();
        /// <summary>
        /// Set on the first read of TieneSQLServer, so SQLServer.txt is looked at no more than once
        /// per process, even when the file does not exist.
        /// </summary>
        private static bool sqlServerLeido;

        /// <summary>
        /// Each list is null until it is first requested or refreshed. A refresh assigns a new list
        /// built from the model's query results and does not change the old list.
        /// </summary>
        private static List<Producto> productos;
        private static List<Categoria> categorias;
        private static List<Color> colores;
        private static List<Talle> talles;
        private static List<Proveedor> proveedores;
        private static List<ListaPrecios> listas;
        /// <summary>
        /// Each entry pairs the list id and the product id with the price entity, so look-ups
        /// compare ints instead of walking navigation properties.
        /// </summary>
        private static List<CachePrecioListaVO> preciosListas;
        private static List<TipoPago> tiposPago;
        /// <summary>
        /// Filled only by GetMELICategory; nothing in this class removes entries.
        /// </summary>
        private static readonly Dictionary<string, Category> categoriasMELI = new Dictionary<string, Category>();

        #region Configuraciones
        public static ConfiguracionesVO Configuraciones { get; set; }

        public static ConfiguracionEmailVO ConfiguracionEmails { get; set; }

        public static List<FuncionalidadSeguridad> FuncionalidadesSeguridad { get; set; }

        /// <summary>
        /// Keys that the actions of the general settings screen save for a member of another name;
        /// their other dotted keys name the member without the dots ("remito.solo.duenio").
        /// </summary>
        private static readonly Dictionary<string, string> clavesAcciones = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "activa.validar.saldocuentacorriente.disponible", "validarSaldoCtaCteCliente" }, { "activa.recargo.en.ctacte", "recargoCtaCte" },
            { "calculadtoafinal", "dtoAFinal" }, { "zebra.fuente.codigo.chica", "zebraFuenteChica" }, { "zebra.codigo.barras.fino", "zebraCodigoFino" },
            { "mantiene.precioventa.sucursales", "mantenerPrecioSucursales" }, { "activa.envia.fisico.comprobante", "fechaEntrega" },
            { "activa.nc.por.fecha", "fechaNC2904" }, { "activa.pintureria", "pintureria" }, { "retencion.por.monto", "retencionMayorPorMonto" },
            { "retencion.por.monto.monto", "retencionMayorPorMontoMonto" }, { "retencion.por.monto.porcentaje", "retencionMayorPorMontoPorcentaje" },
            { "email.cierre.shopping", "emailCierreIRSA" }, { "pwd.sespassword", "sespassword" }, { "activar.agrega.factura.colppy.rs", "colppy" }
        };

        /// <summary>
        /// Reads every setting from the Parametro table into Configuraciones: each text property
        /// takes the value stored under its own name or under the key a settings action saves it
        /// with (that one wins), "si" and "no" read as "true" and "false"; keys starting with
        /// "fechaCache" fill fechasCache. With no setting stored at all Configuraciones is left null
        /// (the programs then ask for the configuration to be run first) and the answer is false.
        /// </summary>
        public static bool CargarConfiguraciones(bool desdeBase = false, bool refrescarItems = true)
        {
            lock (bloqueo)
            {
                // With AppendOnly, Parametro entities already tracked keep their in-memory values,
                // so an unsaved edit wins over the database unless desdeBase is true.
                var parametros = Leer(GlobalEntities.Modelo.Parametro, desdeBase);
                if (parametros.Count == 0)
                {
                    Configuraciones = null;
                    return false;
                }

                // Rows with an empty name are skipped. When two names differ only in case, the row
                // read last wins.
                var valores = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var p in parametros.Where(p => !string.IsNullOrEmpty(p.nombre)))
                    valores[p.nombre] = p.valor;

                // Starts as a copy, so every property can still match a row stored under its own
                // plain name. Aliases are then written over it, which lets the action key win no
                // matter where its row falls in the loop. Example: "remito.solo.duenio" = "si"
                // also sets "remitosoloduenio".
                var miembros = new Dictionary<string, string>(valores, StringComparer.OrdinalIgnoreCase);
                foreach (var v in valores)
                {
                    string miembro;
                    // A mapped key skips the second test. On a miss, miembro becomes the key
                    // without dots, and it is used only when that differs from the key, i.e. when
                    // the key had dots.
                    if (clavesAcciones.TryGetValue(v.Key, out miembro) || (miembro = v.Key.Replace(".", string.Empty)) != v.Key)
                        miembros[miembro] = v.Value;
                }

                var configuraciones = new ConfiguracionesVO();
                // Only writable string properties are filled. Properties with no matching key keep
                // their defaults, and fechasCache is filled separately below.
                foreach (PropertyInfo propiedad in typeof(ConfiguracionesVO).GetProperties())
                {
                    string valor;
                    if (propiedad.PropertyType == typeof(string) && propiedad.CanWrite && miembros.TryGetValue(propiedad.Name, out valor))
                    {
                        // " Si " or "NO" are normalised to "true"/"false". Any other value is
                        // stored untouched, with its original case and blanks, and a null value
                        // stays null.
                        string texto = (valor ?? string.Empty).Trim().ToLower();
                        propiedad.SetValue(configuraciones, texto == "si" ? "true" : texto == "no" ? "false" : valor, null);
                    }
                }
                // Read from valores, not miembros, so keys keep their full stored names and no
                // alias is involved.
                configuraciones.fechasCache = valores.Where(v => v.Key.StartsWith("fechaCache", StringComparison.OrdinalIgnoreCase))
                    .ToDictionary(v => v.Key, v => BaseUtil.ParseFecha(v.Value));
                // The new object is built completely before this assignment, so readers see either
                // the previous settings or the complete new ones.
                Configuraciones = configuraciones;
            }

            // Runs outside the lock and refreshes every list with the same desdeBase.
            if (refrescarItems)
                RefrescarItemsCache(desdeBase);
            return true;
        }

        public static void RecargarConfiguraciones()
        {
            // Rereads the settings over the model's values and leaves the item lists as they are.
            CargarConfiguraciones(true, false);
        }

        /// <summary>
        /// The e-mail settings are stored in Parametro under the names of ConfiguracionEmailVO's
        /// properties; a flag is on when its text is "true".
        /// </summary>
        public static void CargarConfiguracionEmails()
        {
            // A fresh object on every call, so a property with no stored value goes back to its
            // default instead of keeping the last load's value.
            var configuracion = new ConfiguracionEmailVO();
            foreach (PropertyInfo propiedad in typeof(ConfiguracionEmailVO).GetProperties())
            {
                string valor = OrquestadorParametros.GetConfig(propiedad.Name);
                if (string.IsNullOrEmpty(valor))
                    continue;
                // Example: "True " reads as true, and "si" or "yes" read as false. Types other
                // than bool and DayOfWeek receive the text as it is.
                if (propiedad.PropertyType == typeof(bool))
                    propiedad.SetValue(configuracion, valor.Trim().ToLower() == "true", null);
                else if (propiedad.PropertyType == typeof(DayOfWeek))
                {
                    DayOfWeek dia;
                    // Accepts day names in any case, such as "monday", and numeric text such as
                    // "1". Text that does not parse leaves the default, Sunday.
                    if (Enum.TryParse(valor, true, out dia))
                        propiedad.SetValue(configuracion, dia, null);
                }
                else
                    propiedad.SetValue(configuracion, valor, null);
            }
            ConfiguracionEmails = configuracion;
        }

        /// <summary>
        /// Reads the functionalities and the lowest role allowed to use each one. Without the
        /// table the list stays null, and every functionality stays visible.
        /// </summary>
        public static void CargarConfiguracionesSeguridad()
        {
            try
            {
                // The connection is disposed when the query ends, and the column aliases match the
                // property names.
                using (IDbConnection conn = GlobalEntities.Connection)
                {
                    FuncionalidadesSeguridad = conn.Query<FuncionalidadSeguridad>(
                        "SELECT nombre Nombre, descripcion Descripcion, idRolMinimo IdRolMinimo FROM FuncionalidadSeguridad").ToList();
                }
            }
            catch (Exception ex)
            {
                // Any exception ends here, not only a missing table.
                BaseUtil.LogException(ex);
                FuncionalidadesSeguridad = null;
            }
        }

        public static bool EsIndumentaria
        {
            // Only the text "true" counts, ignoring case and blanks. The settings load has already
            // turned "si" into "true".
            get { return Configuraciones != null && !string.IsNullOrEmpty(Configuraciones.indumentaria) && Configuraciones.indumentaria.Trim().ToLower() == "true"; }
        }

        public static bool EsModuloChequesDisponible
        {
            get { return true; }
        }

        public static string Titulo
        {
            // Trim removes the stray space when either the shop name or the version is empty.
            get { return Configuraciones == null ? string.Empty : string.Format("{0} {1}", Configuraciones.comercio, Configuraciones.version).Trim(); }
        }

        public static string NombreUsuarioAdmin
        {
            get { return "ADMIN_USER_PLACEHOLDER"; }
        }

        public static decimal[] IVAs
        {
            get { return OrquestadorRegionalizacion.ObtenerIVAs(); }
        }

        public static decimal IvaDefault
        {
            get { return OrquestadorRegionalizacion.ObtenerIva1ByPais(); }
        }
        #endregion

        #region Base de datos y sesión
        /// <summary>
        /// A SQL Server is in use when SQLServer.txt, in the folder above the program, names one:
        /// the file is read once and its first line becomes BaseUtil.SQLServer. After that the
        /// answer follows BaseUtil.SQLServer, which the programs clear when the server fails.
        /// </summary>
        public static bool TieneSQLServer
        {
            get
            {
                if (!sqlServerLeido)
                {
                    sqlServerLeido = true;
                    string archivo = BaseUtil.ArchivoCarpetaCC("SQLServer.txt");
                    // A server already in BaseUtil.SQLServer is kept and the file is not read.
                    // Blank lines are skipped, and a file with no other lines leaves the value
                    // null.
                    if (string.IsNullOrEmpty(BaseUtil.SQLServer) && File.Exists(archivo))
                        BaseUtil.SQLServer = File.ReadAllLines(archivo).Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0);
                }
                return !string.IsNullOrEmpty(BaseUtil.SQLServer);
            }
        }

        /// <summary>True when the connection goes to a SQL Server (remote or local) instead of the .sdf file.</summary>
        public static bool UsandoSQLServer
        {
            // Unlike TieneSQLServer, this never reads the file, and it also counts the local
            // server option.
            get { return !string.IsNullOrEmpty(BaseUtil.SQLServer) || BaseUtil.UsarSQLServerLocal; }
        }

        public static bool EstaConexionDisponible()
        {
            return OrquestadorDB.ConectaOK();
        }

        public static bool EsModoEntrenamiento { get; set; }

        /// <summary>Training mode is on while the user's training marker file exists.</summary>
        public static void VerificarModoEntrenamiento()
        {
            // Checked again on every call. Without a logged-in user, training mode is off.
            EsModoEntrenamiento = Global.Usuario != null && File.Exists(BaseUtil.GetIniEntrenamiento(Global.Usuario.nombreUsuario));
        }

        public static List<StatusSucursalesProductos> LogSucursales { get; set; }

        public static List<string> SucursalesSeleccionadasPublicacion = new List<string>();

        public static Dictionary<string, bool> LogOnce = new Dictionary<string, bool>
        {
            { "TiempoGuardadoFactura", true },
            { "TiempoImpresionFactura", true },
            { "TiempoComprobantesFactura", true }
        };
        #endregion

        #region Items
        private static List<T> Leer<T>(ObjectSet<T> conjunto, bool desdeBase) where T : class
        {
            // OverwriteChanges replaces the values of entities already tracked, losing unsaved
            // edits. AppendOnly leaves tracked entities as they are and only adds new ones. Either
            // way, the query runs now and the results go into a list.
            return conjunto.Execute(desdeBase ? MergeOption.OverwriteChanges : MergeOption.AppendOnly).ToList();
        }

        public static void RefrescarItemsCache(bool desdeBase = true)
        {
            // The lists are replaced one after another, so an exception part-way leaves the
            // earlier lists new and the later ones as they were.
            RefrescarCacheProductos(desdeBase);
            RefrescarCacheCategorias(desdeBase);
            RefrescarCacheColores(desdeBase);
            RefrescarCacheTalles(desdeBase);
            RefrescarCacheProveedores(desdeBase);
            RefrescarCacheListas(desdeBase);
            RefrescarCachePreciosListas(desdeBase);
        }

        public static void RefrescarCacheProductos(bool desdeBase = true)
        {
            productos = Leer(GlobalEntities.Modelo.Producto, desdeBase);
        }

        public static void RefrescarCacheCategorias(bool desdeBase = true)
        {
            categorias = Leer(GlobalEntities.Modelo.Categoria, desdeBase);
        }

        public static void RefrescarCacheColores(bool desdeBase = true)
        {
            colores = Leer(GlobalEntities.Modelo.Color, desdeBase);
        }

        public static void RefrescarCacheTalles(bool desdeBase = true)
        {
            talles = Leer(GlobalEntities.Modelo.Talle, desdeBase);
        }

        public static void RefrescarCacheProveedores(bool desdeBase = true)
        {
            proveedores = Leer(GlobalEntities.Modelo.Proveedor, desdeBase);
        }

        public static void RefrescarCacheListas(bool desdeBase = true)
        {
            listas = Leer(GlobalEntities.Modelo.ListaPrecios, desdeBase);
        }

        public static void RefrescarCachePreciosListas(bool desdeBase = true)
        {
            // The two Includes load each price's list and product in the same query, so the filter
            // below can read them.
            var query = GlobalEntities.Modelo.Precios_ListaPrecios.Include("ListaPrecios").Include("Producto");
            preciosListas = query.Execute(desdeBase ? MergeOption.OverwriteChanges : MergeOption.AppendOnly)
                .Where(p => p.ListaPrecios != null && p.Producto != null)
                .Select(p => new CachePrecioListaVO { idLista = p.ListaPrecios.id, idProducto = p.Producto.id, precio = p })
                .ToList();
        }

        public static List<Producto> GetProductos()
        {
            // The first use reads with AppendOnly; later calls return the same list until a
            // refresh replaces it.
            if (productos == null) RefrescarCacheProductos(false);
            return productos;
        }

        public static Producto GetProducto(int id)
        {
            // Linear scan; null when no product has that id.
            return GetProductos().FirstOrDefault(p => p.id == id);
        }

        public static IEnumerable<Producto> GetProducto(string codigo)
        {
            // Deferred: the filter runs on enumeration, over the list that was current at the
            // call. It can yield several products, because codes are compared and not assumed
            // unique.
            return GetProductos().Where(p => p.codigo == codigo);
        }

        public static Producto GetProductoSuc(string prodSucId)
        {
            return GetProductos().FirstOrDefault(p => p.prodSucId == prodSucId);
        }

        public static List<Producto> GetProductoConHijos(int id)
        {
            // The product itself plus its direct children; children of children are not included.
            // An unknown id gives an empty list.
            return GetProductos().Where(p => p.id == id || p.idProductoPadre == id).ToList();
        }

        public static IEnumerable<Producto> GetProductosHijos(int idPadre)
        {
            return GetProductos().Where(p => p.idProductoPadre == idPadre);
        }

        public static IEnumerable<Producto> GetProductosPadre()
        {
            return GetProductos().Where(p => p.esProductoPadre);
        }

        public static IEnumerable<Producto> GetProductosSinPadre()
        {
            // Products that are neither parents nor children of another product.
            return GetProductos().Where(p => !p.esProductoPadre && !p.idProductoPadre.HasValue);
        }

        public static List<Categoria> GetCategorias()
        {
            if (categorias == null) RefrescarCacheCategorias(false);
            return categorias;
        }

        public static Categoria GetCategoria(int id)
        {
            return GetCategorias().FirstOrDefault(c => c.id == id);
        }

        public static List<Color> GetColores()
        {
            if (colores == null) RefrescarCacheColores(false);
            return colores;
        }

        public static Color GetColor(string id)
        {
            return GetColores().FirstOrDefault(c => c.id == id);
        }

        public static List<Talle> GetTalles()
        {
            if (talles == null) RefrescarCacheTalles(false);
            return talles;
        }

        public static Talle GetTalle(int id)
        {
            return GetTalles().FirstOrDefault(t => t.id == id);
        }

        public static List<Proveedor> GetProveedores()
        {
            if (proveedores == null) RefrescarCacheProveedores(false);
            return proveedores;
        }

        public static Proveedor GetProveedor(int id)
        {
            return GetProveedores().FirstOrDefault(p => p.id == id);
        }

        public static List<ListaPrecios> GetListas()
        {
            if (listas == null) RefrescarCacheListas(false);
            return listas;
        }

        private static List<CachePrecioListaVO> GetPreciosListas()
        {
            if (preciosListas == null) RefrescarCachePreciosListas(false);
            return preciosListas;
        }

        /// <summary>
        /// A price just added to the model joins the loaded prices, so the next look-up finds it before a refresh.
        /// </summary>
        public static void AgregarPrecioLista(int idProducto, Precios_ListaPrecios precio)
        {
            // When the prices are not loaded yet, nothing is added and the first load reads the
            // price from the model. precio.ListaPrecios must be set.
            if (preciosListas != null)
                preciosListas.Add(new CachePrecioListaVO { idLista = precio.ListaPrecios.id, idProducto = idProducto, precio = precio });
        }

        /// <summary>
        /// The price of a product in a list; soloVigentes leaves out prices that were annulled.
        /// </summary>
        public static Precios_ListaPrecios GetPrecioLista(int idProducto, int idLista, bool soloVigentes)
        {
            // When several entries match, the first in load order is returned, so with
            // soloVigentes false this can be an annulled price.
            return GetPreciosListas()
                .Where(p => p.idProducto == idProducto && p.idLista == idLista && (!soloVigentes || !p.precio.fechaAnulado.HasValue))
                .Select(p => p.precio)
                .FirstOrDefault();
        }

        public static List<int> GetIdsProductosEnLista(int idLista)
        {
            // Distinct makes a product count once even when it has several current prices in the
            // list.
            return GetPreciosListas().Where(p => p.idLista == idLista && !p.precio.fechaAnulado.HasValue).Select(p => p.idProducto).Distinct().ToList();
        }

        public static void CargarTiposPago()
        {
            // Unlike the other lists, this one is always read with OverwriteChanges, and only
            // calling this method again reloads it.
            tiposPago = Leer(GlobalEntities.Modelo.TipoPago, true);
        }

        public static TipoPago GetTipoPago(int id)
        {
            if (tiposPago == null) CargarTiposPago();
            // Null when no payment type has that id.
            return tiposPago.FirstOrDefault(t => t.id == id);
        }
        #endregion

        #region Colppy
        public static string ColppyToken { get; set; }

        public static DateTime? ColppyTokenTimeout { get; set; }
        #endregion

        #region MercadoLibre
        public static MercadoLibre.SDK.AuthorizationToken MELIToken { get; set; }

        public static User MELIUser { get; set; }

        public static List<Category> MELICategoriasFavoritas { get; set; }

        public static List<Picture> MELIFotosFavoritas { get; set; }

        public static Dictionary<Uri, string> MELIFotosIDs { get; set; }

        public static MELIHTML MELIHeaderFooter { get; set; }

        public static List<Sucursal> MELISucursales { get; set; }

        public static bool IsMELITokenValid()
        {
            // Checks only that the token text and the user are present; the token's expiry is not
            // looked at.
            return MELIToken != null && !string.IsNullOrEmpty(MELIToken.access_token) && MELIUser != null;
        }

        /// <summary>Each marketplace category is asked for once and then kept.</summary>
        public static Category GetMELICategory(string id)
        {
            Category categoria;
            // Whatever GetCategory returns, null included, is stored, so each id is asked for only
            // once.
            if (!categoriasMELI.TryGetValue(id, out categoria))
            {
                categoria = Category.GetCategory(id);
                categoriasMELI[id] = categoria;
            }
            return categoria;
        }
        #endregion
    }
}
