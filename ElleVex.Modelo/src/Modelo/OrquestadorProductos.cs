namespace ElleVex.Modelo
{
    using BaseLibrary;
    using Dapper;
    using ElleVex.Entities;
    using ElleVex.Entities.ValueObjects;
    using RestSharp;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Reflection;
    using System.Text;

    /// <summary>
    /// The product catalogue: lookups by id, code, name, branch id or RFID tag, the stock
    /// listings, and the bulk changes (prices, activation, deletion). Reads go through Cache;
    /// writes through GlobalEntities, after which the product cache is refreshed.
    /// </summary>
    public class OrquestadorProductos : OrquestadorBase
    {
        public OrquestadorProductos()
        {
            this.Usuario = Global.Usuario;
        }

        private static IEnumerable<Producto> Vigentes()
        {
            return Cache.GetProductos().Where(p => !p.idUsuarioAnula.HasValue);
        }

        #region Consultas
        public ResultadoOperacionGenerica<Producto> ObtenerProducto(int id)
        {
            return Resultado(() => Cache.GetProducto(id), "El producto se ha obtenido correctamente.", "No se ha podido obtener el producto.");
        }

        /// <summary>The active product with exactly that code.</summary>
        public ResultadoOperacionGenerica<Producto> ObtenerProducto(string codigo)
        {
            return Resultado(() => Vigentes().FirstOrDefault(p => p.codigo != null && p.codigo.Trim().ToUpper() == codigo.Trim().ToUpper()),
                "El producto se ha obtenido correctamente.", "No se ha podido obtener el producto.");
        }

        /// <summary>The product with its category, size, colour, material and supplier loaded.</summary>
        public ResultadoOperacionGenerica<Producto> ObtenerProductoCompletoByCodigo(string codigo)
        {
            return Resultado(() => GlobalEntities.Modelo.Producto.Include("Categoria").Include("Talle").Include("Color").Include("Material").Include("Proveedor")
                    .Where(p => p.codigo == codigo && p.idUsuarioAnula == null).FirstOrDefault(),
                "El producto se ha obtenido correctamente.", "No se ha podido obtener el producto.");
        }

        /// <summary>The product known to the branches by prodSucId; failing that, the one with that description.</summary>
        public ResultadoOperacionGenerica<Producto> ObtenerProductoCompletoBySucId(string prodSucId, string descripcion)
        {
            return Resultado(() => GlobalEntities.Modelo.Producto.Include("Categoria").Include("Talle").Include("Color").Include("Proveedor")
                    .Where(p => p.prodSucId == prodSucId).FirstOrDefault()
                    ?? (string.IsNullOrEmpty(descripcion) ? null : GlobalEntities.Modelo.Producto.Where(p => p.descripcion == descripcion && p.idUsuarioAnula == null).FirstOrDefault()),
                "El producto se ha obtenido correctamente.", "No se ha podido obtener el producto.");
        }

        public ResultadoOperacionGenerica<Producto> ObtenerProductoPorNombre(string nombre)
        {
            return Resultado(() => Vigentes().FirstOrDefault(p => p.descripcion != null && p.descripcion.Trim().ToUpper() == (nombre ?? string.Empty).Trim().ToUpper()),
                "El producto se ha obtenido correctamente.", "No se ha podido obtener el producto.");
        }

        public ResultadoOperacionGenerica<Producto> ObtenerProductoPorTagRFID(string tag)
        {
            return Resultado(() =>
            {
                RFID rfid = GlobalEntities.Modelo.RFID.Where(r => r.tag == tag).FirstOrDefault();
                return rfid != null ? Cache.GetProducto(rfid.idProducto) : null;
            }, "El producto se ha obtenido correctamente.", "No se ha podido obtener el producto.");
        }

        /// <summary>Active products whose code or description contains filtro (all with an empty one).</summary>
        public ResultadoOperacionGenerica<List<Producto>> ObtenerProductos(string filtro)
        {
            filtro = (filtro ?? string.Empty).Trim().ToUpper();
            return Resultado(() => Vigentes().Where(p => filtro.Length == 0 ||
                    (p.codigo != null && p.codigo.ToUpper().Contains(filtro)) || (p.descripcion != null && p.descripcion.ToUpper().Contains(filtro))).ToList(),
                "Los productos se han obtenido correctamente.", "No se han podido obtener los productos.");
        }

        /// <summary>
        /// The products with that code; when none has it exactly, the variants whose code starts
        /// with it.
        /// </summary>
        public IEnumerable<Producto> ObtenerProductosCodigo(string codigo)
        {
            codigo = (codigo ?? string.Empty).Trim().ToUpper();
            var exactos = Vigentes().Where(p => p.codigo != null && p.codigo.Trim().ToUpper() == codigo).ToList();
            return exactos.Count > 0 ? exactos : Vigentes().Where(p => p.codigo != null && p.codigo.Trim().ToUpper().StartsWith(codigo)).ToList();
        }

        /// <summary>The product with that code and its variants.</summary>
        public ResultadoOperacionGenerica<List<Producto>> ObtenerProductoConHijos(string codigo)
        {
            return Resultado(() =>
            {
                Producto producto = Vigentes().FirstOrDefault(p => p.codigo == codigo);
                return producto == null ? new List<Producto>() : Cache.GetProductoConHijos(producto.id).Where(p => !p.idUsuarioAnula.HasValue).ToList();
            }, "Los productos se han obtenido correctamente.", "No se han podido obtener los productos.");
        }

        /// <summary>The price and stock list's products; the list "Principal" and the combos' "all" entries (id 0) filter nothing.</summary>
        public List<Producto> ObtenerProductosConCategoria(ListaPrecios lista, int? idCategoria, int? idProveedor)
        {
            return Vigentes().Where(p => !p.esProductoPadre &&
                    (!(idCategoria > 0) || (p.Categoria != null && p.Categoria.id == idCategoria.Value)) &&
                    (!(idProveedor > 0) || p.idProveedor == idProveedor.Value) &&
                    (lista == null || lista.id == 0 || Cache.GetPrecioLista(p.id, lista.id, true) != null))
                .OrderBy(p => p.CategoriaDescripcion).ThenBy(p => p.descripcion).ToList();
        }

        public ResultadoOperacionGenerica<List<Producto>> ObtenerProductosConCategoria(string filtro)
        {
            var resultado = ObtenerProductos(filtro);
            if (!resultado.HuboError)
                resultado.Valores = resultado.Valores.Where(p => !p.esProductoPadre).OrderBy(p => p.CategoriaDescripcion).ThenBy(p => p.descripcion).ToList();
            return resultado;
        }

        /// <summary>Products of a category (all when null or 0, the combo's "(Todas las categorías)") that have both a year and a season.</summary>
        public ResultadoOperacionGenerica<List<Producto>> ObtenerProductosConCategoriaAnioTemporada(int? idCategoria)
        {
            return Resultado(() => Vigentes().Where(p => p.anio.HasValue && p.temporada.HasValue &&
                    (!(idCategoria > 0) || (p.Categoria != null && p.Categoria.id == idCategoria.Value)))
                .OrderBy(p => p.anio).ThenBy(p => p.temporada).ThenBy(p => p.descripcion).ToList(),
                "Los productos se han obtenido correctamente.", "No se han podido obtener los productos.");
        }

        /// <summary>
        /// The purchase search: one word looks in code and description, two or more words must
        /// all be in the description.
        /// </summary>
        public ResultadoOperacionGenerica<List<ProductoVO>> ObtenerProductosConCriteriaCompuesta(string texto, int? idCategoria, int? idProveedor)
        {
            return Resultado(() =>
            {
                string[] palabras = (texto ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                using (IDbConnection conn = GlobalEntities.Connection)
                {
                    if (palabras.Length > 1)
                        return conn.Query<ProductoVO>(SQL.BusquedaProductosCompraCriteria, new
                        {
                            Criteria1 = "%" + palabras[0] + "%",
                            Criteria2 = "%" + string.Join("%", palabras.Skip(1)) + "%",
                            idCategoria = idCategoria ?? 0,
                            idProveedor = idProveedor ?? 0
                        }).ToList();
                    return conn.Query<ProductoVO>(SQL.BusquedaProductosCompra, new
                    {
                        Filtro = "%" + (palabras.Length == 1 ? palabras[0] : string.Empty) + "%",
                        idCategoria = idCategoria ?? 0,
                        idProveedor = idProveedor ?? 0
                    }).ToList();
                }
            }, "Los productos se han obtenido correctamente.", "No se han podido obtener los productos.");
        }

        /// <summary>The products to export; a category or supplier id of 0 or less (the combos' "all" entries) takes them all.</summary>
        public List<ProductoVO> GetProductosExportar(int? idCategoria, int? idProveedor)
        {
            return Vigentes().Where(p => !p.esProductoPadre &&
                    (!(idCategoria > 0) || (p.Categoria != null && p.Categoria.id == idCategoria.Value)) &&
                    (!(idProveedor > 0) || p.idProveedor == idProveedor.Value))
                .OrderBy(p => p.codigo).Select(Translate).ToList();
        }

        public bool HayProductosRegistrados()
        {
            return Vigentes().Any();
        }

        /// <summary>Whether any active product is below its minimum stock (or out of stock when the minimum is not used).</summary>
        public bool HayProductosSinStock(bool usarStockMinimo)
        {
            return Vigentes().Any(p => !p.esProductoPadre && p.stock.HasValue && (usarStockMinimo ? p.stock < (p.stockMinimo ?? 0) : p.stock <= 0));
        }

        /// <summary>The stock reports' products of a category; none or the combo's "(Todas las categorías)" (id 0) takes them all.</summary>
        public ResultadoOperacionGenerica<List<Producto>> ListarStockPorProducto(Categoria categoria)
        {
            return Resultado(() => Vigentes().Where(p => !p.esProductoPadre && (categoria == null || categoria.id == 0 || (p.Categoria != null && p.Categoria.id == categoria.id))).ToList(),
                "Los productos se han obtenido correctamente.", "No se han podido obtener los productos.");
        }

        /// <summary>As ListarStockPorProducto, with each product's RFID tags counted.</summary>
        public IEnumerable<ProductoVO> ListarStockPorProductoRFID(Categoria categoria)
        {
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                return conn.Query<ProductoVO>(SQL.InformeStockRFID, new { IdCategoria = categoria != null && categoria.id != 0 ? (int?)categoria.id : null }).ToList();
            }
        }

        public List<ProductoVO> ListarControlStockPorProductoRFID(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                return conn.Query<ProductoVO>(SQL.InformeControlStockRFID, new
                {
                    fechaDesde = fechaDesde ?? new DateTime(1900, 1, 1),
                    fechaHasta = BaseUtil.DiaCompleto(fechaHasta ?? DateTime.Today)
                }).ToList();
            }
        }

        /// <summary>The stock by supplier report's products; none or the combo's "(Todos los proveedores)" (id 0) takes them all.</summary>
        public ResultadoOperacionGenerica<List<Producto>> ListarStockPorProveedor(int? idProveedor)
        {
            return Resultado(() => Vigentes().Where(p => !p.esProductoPadre && (!(idProveedor > 0) || p.idProveedor == idProveedor.Value)).OrderBy(p => p.descripcion).ToList(),
                "Los productos se han obtenido correctamente.", "No se han podido obtener los productos.");
        }

        public ResultadoOperacionGenerica<List<Producto>> ListarStockTalleColor()
        {
            return Resultado(() => Vigentes().Where(p => p.Talle != null && p.Color != null).OrderBy(p => p.descripcion).ThenBy(p => p.Talle.descripcion).ToList(),
                "Los productos se han obtenido correctamente.", "No se han podido obtener los productos.");
        }

        /// <summary>The product as a ProductoVO: every property of the same name and type is copied.</summary>
        public ProductoVO Translate(Producto producto)
        {
            var vo = new ProductoVO();
            foreach (PropertyInfo destino in typeof(ProductoVO).GetProperties())
            {
                PropertyInfo origen = typeof(Producto).GetProperty(destino.Name);
                if (origen == null || !origen.CanRead || !destino.CanWrite || origen.GetIndexParameters().Length > 0 || !destino.PropertyType.IsAssignableFrom(origen.PropertyType))
                    continue;
                destino.SetValue(vo, origen.GetValue(producto, null), null);
            }
            vo.talle = producto.Talle != null ? producto.Talle.descripcion : null;
            vo.color = producto.Color != null ? producto.Color.descripcion : null;
            return vo;
        }
        #endregion

        #region Cambios
        private static void Guardar()
        {
            GlobalEntities.SaveChanges();
            Cache.RefrescarCacheProductos(false);
        }

        /// <summary>
        /// Saves the product edited (adding it when new, and then to the price lists), so that the
        /// searches find it.
        /// </summary>
        public void GuardarProducto(Producto producto)
        {
            bool nuevo = producto.EntityState == EntityState.Detached || producto.EntityState == EntityState.Added;
            if (producto.EntityState == EntityState.Detached)
                GlobalEntities.Modelo.AddToProducto(producto);
            Guardar();
            if (nuevo)
                new OrquestadorListaPrecios().AgregarProductoAListasDePrecios(producto.id);
        }

        /// <summary>
        /// Price import: the product with that code takes the cost and price read; null when no
        /// product has the code.
        /// </summary>
        public Producto ActualizarPrecio(ProductoVO leido)
        {
            Producto producto = ObtenerProducto(leido.codigo).Valores;
            if (producto == null)
                return null;
            if (leido.costoPromedio.HasValue)
                producto.costoPromedio = leido.costoPromedio;
            if (leido.precio.HasValue)
                producto.precio = leido.precio;
            GlobalEntities.SaveChanges();
            return producto;
        }

        /// <summary>
        /// Changes every active product's price: by valor percent, or by valor as an amount.
        /// </summary>
        public ResultadoOperacion ModificarPrecios(bool porcentaje, decimal valor)
        {
            try
            {
                int cambios = 0;
                foreach (Producto p in Vigentes().Where(p => p.precio.HasValue))
                {
                    p.precio = BaseUtil.Round(porcentaje ? p.precio.Value * (1 + valor / 100) : p.precio.Value + valor);
                    cambios++;
                }
                Guardar();
                return new ResultadoOperacion("Los precios se han modificado correctamente.", cambios);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacion(true, "No se han podido modificar los precios.", ex);
            }
        }

        /// <summary>
        /// Raises by valor percent the cost (when atributo names the cost) or the price of the
        /// products of a category and supplier (0: any) and season (null: any; 0, the combo's "Sin
        /// temporada definida": the products without one). listaUtilidad is the
        /// screen's 0-2 choice (2 by default), no price list id. Returns how many products changed.
        /// </summary>
        public int ActualizarMasivamente(string atributo, decimal valor, int idCategoria, int idProveedor, int? idTemporada, int listaUtilidad)
        {
            bool esCosto = (atributo ?? string.Empty).ToLower().Contains("costo");
            decimal factor = 1 + valor / 100;
            int cambios = 0;
            foreach (Producto p in Vigentes().Where(p => (idCategoria <= 0 || (p.Categoria != null && p.Categoria.id == idCategoria)) &&
                (idProveedor <= 0 || p.idProveedor == idProveedor) && (!idTemporada.HasValue || (p.temporada ?? 0) == idTemporada.Value)).ToList())
            {
                if (esCosto)
                {
                    if (!p.costoPromedio.HasValue) continue;
                    p.costoPromedio = BaseUtil.Round(p.costoPromedio.Value * factor);
                }
                else
                {
                    if (!p.precio.HasValue) continue;
                    p.precio = BaseUtil.Round(p.precio.Value * factor);
                }
                cambios++;
            }
            Guardar();
            return cambios;
        }

        /// <summary>Annuls the product (it stays, with the user who annulled it) and tells the branches.</summary>
        public ResultadoOperacion EliminarProducto(Producto producto)
        {
            try
            {
                producto.idUsuarioAnula = Usuario != null ? Usuario.id : 0;
                producto.activo = false;
                GlobalEntities.SaveChanges();
                var resultado = new ResultadoOperacion("El producto ha sido eliminado correctamente.", producto.id);
                if (Sucursales.Habilitado)
                    resultado.XmlSucursales = Sucursales.GenerarXML(producto, AccionSucursales.Eliminar, false, false);
                return resultado;
            }
            catch (Exception ex)
            {
                return new ResultadoOperacion(true, "No se ha podido eliminar el producto.", ex);
            }
        }

        /// <summary>Annuls the products without stock; the codes of those that keep stock come back, one per line.</summary>
        public string EliminarProductos(IEnumerable<Producto> productos)
        {
            var noEliminados = new StringBuilder();
            foreach (Producto p in productos.ToList())
            {
                if (p.stock.HasValue && p.stock.Value != 0)
                {
                    noEliminados.AppendLine(string.Format("{0} - {1}", p.codigo, p.descripcion));
                    continue;
                }
                p.idUsuarioAnula = Usuario != null ? Usuario.id : 0;
                p.activo = false;
            }
            Guardar();
            return noEliminados.ToString();
        }

        public void EliminarFoto(IEnumerable<Producto> productos)
        {
            foreach (Producto p in productos.ToList())
                p.foto = null;
            Guardar();
        }

        public void ActivarProductos(IEnumerable<Producto> productos)
        {
            foreach (Producto p in productos.ToList())
                p.activo = true;
            Guardar();
        }

        public void HabilitarTodosLosProductos()
        {
            foreach (Producto p in Vigentes().Where(p => !p.activo).ToList())
                p.activo = true;
            Guardar();
        }

        /// <summary>
        /// Gives each variant the code of its parent followed by its size and colour, and a code
        /// made from its id to any product left without one.
        /// </summary>
        public void RegenerarCodigos()
        {
            foreach (Producto p in Vigentes().ToList())
            {
                if (p.idProductoPadre.HasValue)
                {
                    Producto padre = Cache.GetProducto(p.idProductoPadre.Value);
                    if (padre != null && !string.IsNullOrEmpty(padre.codigo))
                        p.codigo = string.Format("{0}{1}{2}", padre.codigo, p.Talle != null ? p.Talle.descripcion : string.Empty, p.idColor).Replace(" ", string.Empty);
                }
                if (string.IsNullOrEmpty(p.codigo))
                    p.codigo = p.id.ToString("000000");
            }
            Guardar();
        }

        /// <summary>Marks now as the date the prices last changed.</summary>
        public void SetearFechaCambioPrecio()
        {
            OrquestadorParametros.GuardarConfiguracion("fechaCambioPrecio", DateTime.Now.ToString(BaseUtil.FormatoFecha));
        }

        /// <summary>Sends a product's stock and price to the address in the httppostproductos setting.</summary>
        public void HttpPOST(string codigo, decimal? stock, decimal? precio)
        {
            try
            {
                var client = new RestClient(Cache.Configuraciones.httppostproductos);
                var request = new RestRequest(Method.POST);
                request.AddParameter("codigo", codigo);
                request.AddParameter("stock", stock.HasValue ? stock.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : string.Empty);
                request.AddParameter("precio", precio.HasValue ? precio.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : string.Empty);
                client.Execute(request);
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }
        #endregion
    }
}
