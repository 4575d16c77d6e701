/*
 * Keeps price lists and their per-product price rows. Lists are read from Cache and created or
 * annulled through the shared GlobalEntities context. Price rows are written either as tracked
 * entities saved with SaveChanges or as direct SQL run with Dapper on GlobalEntities.Connection. A
 * row's price comes from the product's price minus a discount when the list's idTipoLista is 1,
 * and otherwise from its average cost plus a margin, with optional rounding. After writing, most
 * methods refresh the matching Cache section, and several skip the price refresh when
 * Cache.UsandoSQLServer is set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Objects;
using System.Linq;
using System.Text;
using BaseLibrary;
using ElleVex.Entities;
using Dapper;

namespace ElleVex.Modelo
{
    public class OrquestadorListaPrecios : OrquestadorBase
    {
        /// <summary>
        /// The user is taken once, at construction. DoAgregarProductoListaPrecios and the static
        /// methods read Global.Usuario at call time instead.
        /// </summary>
        public OrquestadorListaPrecios() { this.Usuario = Global.Usuario; }

        public ResultadoOperacionGenerica<List<ListaPrecios>> ObtenerListasPrecios()
        {
            try
            {
                // A list counts as annulled when idUsuarioAnula is set. ToList returns a new list,
                // so later changes to it leave the cache's collection alone.
                var res = Cache.GetListas().Where(lp => !lp.idUsuarioAnula.HasValue).ToList();

                return new ResultadoOperacionGenerica<List<ListaPrecios>>("Las listas de precios se han obtenido correctamente", res);
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<List<ListaPrecios>>(true, "Las listas de precios no se ha podido obtener", e);
            }
        }

        public ResultadoOperacionGenerica<List<ListaPrecios>> ObtenerListasPreciosComboReportes()
        {
            try
            {
                var res = Cache.GetListas().Where(lp => !lp.idUsuarioAnula.HasValue).ToList();
                // The placeholder is inserted at index 0 and keeps the default id 0, so it matches
                // no stored list. Callers can tell "Principal" apart by that id.
                res.Insert(0, new ListaPrecios {nombre = "Principal"});

                return new ResultadoOperacionGenerica<List<ListaPrecios>>("Las listas de precios se han obtenido correctamente", res);
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<List<ListaPrecios>>(true, "Las listas de precios no se ha podido obtener", e);
            }
        }

        /// <summary>
        /// Pre:  La lista debe estar completa, con todos sus datos y relaciones establecidas.
        ///       El IList deberá tener un objeto ProductoVO establecido
        /// </summary>
        public ResultadoOperacion GuardarListaPrecios(ListaPrecios lista, IList<Precios_ListaPrecios> precios)
        {
            try
            {
                // An id of 0 marks a list that is not yet stored. A list that already has an id
                // skips creation, and only its price rows are processed.
                if (lista.id == 0)
                {
                    // The name check is an exact, case-sensitive string comparison against cached
                    // lists that have no fechaAnulado. The ApplicationException is caught below,
                    // and its message is returned to the caller.
                    if (Cache.GetListas().Where(lp => lp.nombre == lista.nombre && !lp.fechaAnulado.HasValue).FirstOrDefault() != null)
                        throw new ApplicationException("Ya existe una lista con ese nombre.");

                    lista.idUsuario = Usuario.id;

                    GlobalEntities.Modelo.AddToListaPrecios(lista);
                    // Saving here gives lista its database id before the price rows point to it.
                    // Refreshing the list cache makes the new name visible to the next duplicate
                    // check.
                    GlobalEntities.SaveChanges();
                    Cache.RefrescarCacheListas(false);
                }

                // With no price rows, the method returns success with an empty message and no id.
                if (precios == null || precios.Count == 0)
                    return new ResultadoOperacion("");

                int i = 0;
                foreach (Precios_ListaPrecios precio in precios)
                {
                    precio.ListaPrecios = lista;
                    // The product foreign key is set through an EntityKey built from
                    // ProductoVO.id, so the Producto entity never has to be loaded. ProductoVO
                    // must therefore be set on every row.
                    precio.ProductoReference.EntityKey = new EntityKey("PuntoDeVentaEntities.Producto", "id", precio.ProductoVO.id);

                    // Saves happen when i is 0, 99, 198 and so on. For 250 rows, that means saves
                    // after rows 1, 100 and 199, plus the final save below for the rest.
                    if ((i % 99) == 0)
                        GlobalEntities.SaveChanges();

                    i++;
                }

                GlobalEntities.SaveChanges();
                if (!Cache.UsandoSQLServer)
                    Cache.RefrescarCachePreciosListas(false);

                return new ResultadoOperacion("La lista de precios se ha creado correctamente", lista.id);
            }
            catch (ApplicationException excApp)
            {
                return new ResultadoOperacion(true, excApp.Message, excApp);
            }
            catch (Exception e)
            {
                return new ResultadoOperacion(true, "La lista de precios no se ha podido crear", e);
            }
        }

        /// <summary>
        /// Only SaveChanges runs, so the caller must already have changed tracked entities. The
        /// lista argument supplies nothing except the id in the result.
        /// </summary>
        public ResultadoOperacion ActualizarListaPrecios(ListaPrecios lista)
        {
            try
            {
                GlobalEntities.SaveChanges();
                if (!Cache.UsandoSQLServer)
                    Cache.RefrescarCachePreciosListas(false);

                return new ResultadoOperacion("La lista de precios se ha creado correctamente", lista.id);
            }
            catch (ApplicationException excApp)
            {
                return new ResultadoOperacion(true, excApp.Message, excApp);
            }
            catch (Exception e)
            {
                return new ResultadoOperacion(true, "La lista de precios no se ha podido crear", e);
            }
        }

        /// <summary>
        /// Rows go straight to the database through Dapper, bypassing the object context. Only rows
        /// flagged changed are written, unless guardarCompleta is true. An id of 0 means INSERT;
        /// any other id means UPDATE by id.
        /// </summary>
        public ResultadoOperacion GuardarPrecios(List<Precios_ListaPrecios> lista, bool guardarCompleta, int idListaPrecios)
        {
            StringBuilder sbXML = new StringBuilder();

            try
            {
                // Each Execute is a separate statement with no transaction. If a later row fails,
                // the rows written before it stay in the table, and the catch returns an error
                // result.
                using (IDbConnection conn = GlobalEntities.Connection)
                {
                    conn.Open();

                    foreach (var item in lista)
                    {
                        if (item.changed || guardarCompleta)
                        {
                            // The user is stamped on the item before Sucursales.GenerarXML runs,
                            // so the generated XML carries the modifier.
                            item.idUsuarioUltimaModificacion = Usuario.id;

                            if (Sucursales.Habilitado)
                                sbXML.AppendLine(Sucursales.GenerarXML(item, true));

                            if (item.id == 0)
                            {
                                conn.Execute(@"INSERT INTO precios_listaprecios (idProducto, precio, margen, descuento, idUsuario, idlistaprecios, idUsuarioUltimaModificacion)
                                               VALUES (@idProducto, @precio, @margen, @descuento, @idUsuario, @idlistaprecios, @idUsuarioUltimaModificacion)",
                                               new
                                               {
                                                   idProducto = item.ProductoVO.id,
                                                   precio = item.precio,
                                                   margen = item.margen,
                                                   descuento = item.descuento,
                                                   idUsuario = item.idUsuario,
                                                   idlistaprecios = idListaPrecios,
                                                   idUsuarioUltimaModificacion = Usuario.id
                                               });

                            }
                            else
                            {
                                // The UPDATE changes only precio, margen, descuento and the
                                // modifier. Product, list and creating user keep their stored
                                // values.
                                conn.Execute(@"UPDATE precios_listaprecios SET
                                             precio=@precio, margen=@margen, descuento=@descuento, idUsuarioUltimaModificacion=@idUsuarioUltimaModificacion WHERE id=@id",
                                             new
                                             {
                                                 id = item.id,
                                                 idProducto = item.ProductoVO.id,
                                                 precio = item.precio,
                                                 margen = item.margen,
                                                 descuento = item.descuento,
                                                 idUsuario = item.idUsuario,
                                                 idlistaprecios = idListaPrecios,
                                                 idUsuarioUltimaModificacion = Usuario.id
                                             });
                            }
                        }
                    }

                    conn.Close();
                }

                if (!Cache.UsandoSQLServer)
                    Cache.RefrescarCachePreciosListas(false);

                // XmlSucursales is empty when Sucursales is disabled or no row was saved. The
                // result id is always 0.
                return new ResultadoOperacion("La lista de precios se ha creado correctamente", 0) { XmlSucursales = sbXML.ToString()};
            }
            catch (Exception e)
            {
                return new ResultadoOperacion(true, "La lista de precios no se ha podido crear", e);
            }
        }

        /// <summary>
        /// With precio 200 and porcentaje 15, the result is 200 × (1 − 0.15) = 170. A null precio
        /// gives 0, and a porcentaje of 0 returns the price unchanged.
        /// </summary>
        public decimal ObtenerPrecioPorDescuento(decimal? precio, decimal porcentaje)
        {
            if (precio.HasValue)
                return (precio.Value) * (1 - porcentaje / 100);

            return default(decimal);
        }
        /// <summary>
        /// With cost 80 and porcentaje 25, the result is 80 × 1.25 = 100. A porcentaje of zero or
        /// below returns the cost unchanged, and a null cost gives 0.
        /// </summary>
        public decimal ObtenerPrecioPorMargenDeCosto(decimal? costoPromedio, decimal porcentaje)
        {
            if (costoPromedio.HasValue)
            {
                if(porcentaje > 0)
                    return (costoPromedio.Value) * (1 + porcentaje / 100);
                else 
                    return costoPromedio.Value;
            }

            return default(decimal);
        }

        public IEnumerable<ProductoVO> ObtenerPreciosDapper(int idLista)
        {
            IEnumerable<ProductoVO> precios;
            // The column aliases map idProducto onto ProductoVO.id and precio onto precioLista.
            // Annulled rows are excluded.
            string queryPrecios = @"SELECT idProducto id, precio precioLista, idListaPrecios FROM PRECIOS_LISTAPRECIOS 
                          WHERE IDLISTAPRECIOS = @idLista AND fechaAnulado IS NULL ";

            using (IDbConnection conn = GlobalEntities.Connection)
            {
                conn.Open();

                // The fourth argument, true, buffers the results, so they are fully read before
                // the connection closes. The returned sequence stays usable after the using block.
                precios = conn.Query<ProductoVO>(queryPrecios, new { idLista }, null, true);

                conn.Close();
            }

            return precios;
        }

        public ResultadoOperacionGenerica<List<Precios_ListaPrecios>> ObtenerPrecios(int idLista, string filtro = null)
        {
            try
            {
                // Only spaces are removed from filtro. The compared columns are lowercased, so a
                // filtro with capital letters will not match.
                if (filtro != null)
                    filtro = filtro.Replace(" ", "");

                // OverwriteChanges reloads rows already tracked by the context from the database.
                // Unsaved in-memory edits on those rows are discarded.
                GlobalEntities.Modelo.Precios_ListaPrecios.MergeOption = MergeOption.OverwriteChanges;

                IOrderedQueryable<Precios_ListaPrecios> q;
                if (string.IsNullOrEmpty(filtro))
                {
                    // Excludes parent products, annulled products, annulled rows, and rows whose
                    // list is annulled.
                    q = from p in GlobalEntities.Modelo.Precios_ListaPrecios.Include("Producto").Include("Producto.Categoria").Include("Producto.Proveedor")
                        where p.ListaPrecios.id == idLista && !p.Producto.esProductoPadre && p.Producto.idUsuarioAnula == null && p.ListaPrecios.idUsuarioAnula == null && p.fechaAnulado == null
                        orderby p.Producto.Categoria.descripcion, p.Producto.descripcion
                        select p;
                }
                else
                {
                    q = from p in GlobalEntities.Modelo.Precios_ListaPrecios.Include("Producto").Include("Producto.Categoria").Include("Producto.Proveedor")
                        where p.ListaPrecios.id == idLista && !p.Producto.esProductoPadre && p.Producto.idUsuarioAnula == null && p.ListaPrecios.idUsuarioAnula == null && p.fechaAnulado == null
                           && ((p.Producto.codigo != null && p.Producto.codigo.ToLower().Replace(" ", "").Contains(filtro)) ||
                               (p.Producto.descripcion != null && p.Producto.descripcion.ToLower().Replace(" ", "").Contains(filtro)) ||
                               (p.Producto.Categoria != null && p.Producto.Categoria.descripcion.ToLower().Replace(" ", "").Contains(filtro)))
                        orderby p.Producto.Categoria.descripcion, p.Producto.descripcion
                        select p;
                }

                List<Precios_ListaPrecios> l = q.ToList();

                var orq = new OrquestadorProductos();

                // Each row gets its ProductoVO from OrquestadorProductos.Translate, which
                // GuardarPrecios and GuardarListaPrecios later read the product id from.
                l.ForEach(l1 => l1.ProductoVO = orq.Translate(l1.Producto));
                // This in-memory sort by NombreCompleto replaces the database ordering. Because
                // OrderBy is stable, rows with equal names keep their category order.
                l = l.OrderBy(p => p.Producto.NombreCompleto).ToList();

                return new ResultadoOperacionGenerica<List<Precios_ListaPrecios>>("La lista de precios se ha obtenido correctamente", l);
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<List<Precios_ListaPrecios>>(true, "La lista de precios no se ha podido obtener", e);
            }
        }

        /// <summary>
        /// Every non-annulled cached product whose id is missing from the list gets a row through
        /// DoAgregarProductoListaPrecios. All the new rows are saved together in one SaveChanges
        /// call.
        /// </summary>
        public void ValidarProductosSinLista(int idLista)
        {
            var idsLista = Cache.GetIdsProductosEnLista(idLista);
            var productosSin = Cache.GetProductos().Where(p => !p.idUsuarioAnula.HasValue && !idsLista.Contains(p.id)).ToList();
            
            if (productosSin.Count > 0)
            {
                var lista = Cache.GetListas().Where(l => l.id == idLista).FirstOrDefault();
                // A missing rounding setting defaults to "0", and DoAgregarProductoListaPrecios
                // treats that as no rounding.
                string tipoRedondeo = Cache.Configuraciones.redondeoListaPrecios ?? "0";

                foreach (var prod in productosSin)
                {
                    DoAgregarProductoListaPrecios(tipoRedondeo, lista, prod);
                }

                GlobalEntities.SaveChanges();

                if (!Cache.UsandoSQLServer)
                    Cache.RefrescarCachePreciosListas(false);
            }
        }

        /// <summary>
        /// A list cannot be annulled while any non-annulled client points to it. Otherwise it is
        /// soft-deleted by setting fechaAnulado and idUsuarioAnula, not removed.
        /// </summary>
        public ResultadoOperacion Anular(ListaPrecios lista)
        {
            try
            {
                var clientes = GlobalEntities.Modelo.Cliente.Where(c => c.idListaPrecios == lista.id && c.fechaAnulado == null);

                if (clientes != null && clientes.Count() > 0)
                    throw new ApplicationException("No se puede eliminar la lista de precios ya que tiene clientes asignados.");

                lista.fechaAnulado = DateTime.Now;
                lista.idUsuarioAnula = Usuario.id;
                GlobalEntities.SaveChanges();

                Cache.RefrescarCacheListas(false);

                return new ResultadoOperacion("La lista de precios se ha anulado correctamente", lista.id);
            }
            catch (ApplicationException excApp)
            {
                return new ResultadoOperacion(true, excApp.Message, excApp);
            }
            catch (Exception e)
            {
                return new ResultadoOperacion(true, "La lista de precios no se ha podido anular", e);
            }
        }

        /// <summary>
        /// Builds one new row for each product returned by ObtenerProductos with an empty filter.
        /// Each row has no list, a margin of 0, and the average cost (or 0) as its price. Nothing
        /// is added to the context.
        /// </summary>
        public List<Precios_ListaPrecios> ObtenerPrecios_ListaPrecios()
        { 
            var oOrq = new OrquestadorProductos();
            List<Precios_ListaPrecios> lPrecios = new List<Precios_ListaPrecios>();

            var lProductos = oOrq.ObtenerProductos(string.Empty).Valores.ToList();
            List<ProductoVO> PVOs = new List<ProductoVO>();
            lProductos.ForEach(p => PVOs.Add(oOrq.Translate(p)));

            foreach (ProductoVO pv in PVOs)
            {
                var o = new Precios_ListaPrecios
                {
                    idUsuario = Usuario.id, 
                    ListaPrecios = null,
                    precio = pv.costoPromedio ?? default(decimal), 
                    ProductoVO = pv,
                    idUsuarioUltimaModificacion = Usuario.id,
                    margen = default(decimal)
                };

                lPrecios.Add(o);
            }

            return lPrecios.ToList().OrderBy(o => o.ProductoVO.NombreCompleto).ToList();
        }

        /// <summary>
        /// Same as ObtenerPrecios_ListaPrecios, except that the price comes from the product's
        /// price. A discount of 0 leaves it unchanged (150 stays 150), and a null price gives 0.
        /// </summary>
        public List<Precios_ListaPrecios> ObtenerPrecios_ListaPreciosDto()
        {
            var oOrq = new OrquestadorProductos();
            List<Precios_ListaPrecios> lPrecios = new List<Precios_ListaPrecios>();

            var lProductos = oOrq.ObtenerProductos(string.Empty).Valores.ToList();
            List<ProductoVO> PVOs = new List<ProductoVO>();
            lProductos.ForEach(p => PVOs.Add(oOrq.Translate(p)));

            foreach (ProductoVO pv in PVOs)
            {
                var o = new Precios_ListaPrecios { idUsuario = Usuario.id, ListaPrecios = null, precio = ObtenerPrecioPorDescuento(pv.precio, decimal.Zero), ProductoVO = pv, idUsuarioUltimaModificacion = Usuario.id, margen = default(decimal) };

                lPrecios.Add(o);
            }

            return lPrecios.ToList().OrderBy(o => o.ProductoVO.NombreCompleto).ToList();
        }

        public ResultadoOperacion AgregarProductoAListasDePrecios(ProductoVO producto)
        {
            return AgregarProductoAListasDePrecios(producto.id, true);
        }

        /// <summary>
        /// Unlike ObtenerListasPrecios, no idUsuarioAnula filter is applied to the cached lists
        /// here. An empty cache returns success without adding anything.
        /// </summary>
        public ResultadoOperacion AgregarProductoAListasDePrecios(int productoId, bool refrescar = true)
        {
            try
            {
                var listas = Cache.GetListas();
                if (listas.Count == 0)
                    return new ResultadoOperacion("No hay listas de precios activas", productoId);

                StringBuilder sbXML = new StringBuilder();

                // Pending context changes are saved before the products are read from Cache.
                GlobalEntities.SaveChanges();
                var productos = Cache.GetProductoConHijos(productoId);
                string tipoRedondeo = Cache.Configuraciones.redondeoListaPrecios ?? "0";

                // One price row is created or recomputed for every pair of cached list and product
                // returned by GetProductoConHijos.
                foreach (var lista in listas)
                    foreach (var prod in productos)
                    {
                        var precioLista = DoAgregarProductoListaPrecios(tipoRedondeo, lista, prod);

                        if (Sucursales.Habilitado)
                            sbXML.AppendLine(Sucursales.GenerarXML(precioLista, true));
                    }

                GlobalEntities.SaveChanges();
                // Passing refrescar as false lets a caller add several products and refresh the
                // price cache once. This path does not check UsandoSQLServer.
                if (refrescar)
                    Cache.RefrescarCachePreciosListas(false);

                return new ResultadoOperacion("El producto se ha agregado correctamente a la(s) lista(s) de precios", productoId) { XmlSucursales = sbXML.ToString() };
            }
            catch (Exception exc)
            {
                // The exception is logged and also returned inside the result.
                BaseUtil.LogException(exc);
                return new ResultadoOperacion(true, "El producto no se ha podido agregar a la(s) lista(s) de precios", exc);
            }
        }

        /// <summary>
        /// Creates or updates a row without saving; callers run SaveChanges. A new row takes the
        /// list's porcentaje as its discount or margin. An existing row is repriced from its own
        /// stored descuento or margen, so changing the list's porcentaje does not affect it. For
        /// example, with porcentaje 10, a type 1 list and a product price of 200 give 180, while a
        /// cost of 80 on another list type gives 88.
        /// </summary>
        public Precios_ListaPrecios DoAgregarProductoListaPrecios(string tipoRedondeo, ListaPrecios lista, Producto prod)
        {
            var precioLista = Cache.GetPrecioLista(prod.id, lista.id, true);

            if (precioLista == null)
            {
                var margen = lista.porcentaje ?? default(decimal);

                // The initial precio is replaced in both branches below. It only sets up the other
                // fields.
                var precioListaNuevo = new Precios_ListaPrecios {ListaPrecios = lista, precio=prod.precio ?? 0, idUsuario = Global.Usuario.id, idUsuarioUltimaModificacion = Global.Usuario.id};
                if (lista.idTipoLista == 1)
                {
                    precioListaNuevo.descuento = margen;
                    precioListaNuevo.precio = ObtenerPrecioPorDescuento(prod.precio ?? 0, margen);
                }
                else
                {
                    precioListaNuevo.margen = margen;
                    precioListaNuevo.precio = ObtenerPrecioPorMargenDeCosto(prod.costoPromedio, margen);
                }

                if (tipoRedondeo != "0")
                {
                    precioListaNuevo.precio = ObtenerPrecioRedondeado(tipoRedondeo, precioListaNuevo.precio);
                }

                // Only products with a positive id are linked, added to the context and added to
                // Cache. For any other id, the row is returned without being tracked.
                if (prod.id > 0)
                {
                    precioListaNuevo.ProductoReference.EntityKey = new EntityKey("PuntoDeVentaEntities.Producto", "id", prod.id);
                    GlobalEntities.Modelo.AddToPrecios_ListaPrecios(precioListaNuevo);
                    Cache.AgregarPrecioLista(prod.id, precioListaNuevo);
                }

                return precioListaNuevo;
            }

            if (lista.idTipoLista == 1)
                precioLista.precio = ObtenerPrecioPorDescuento(prod.precio ?? 0, precioLista.descuento ?? 0);
            else
                precioLista.precio = ObtenerPrecioPorMargenDeCosto(prod.costoPromedio, precioLista.margen ?? 0);

            if (tipoRedondeo != "0")
                precioLista.precio = ObtenerPrecioRedondeado(tipoRedondeo, precioLista.precio);

            // Recomputing an existing row also stamps the current global user as its last
            // modifier.
            precioLista.idUsuarioUltimaModificacion = Global.Usuario.id;

            return precioLista;
        }

        /// <summary>
        /// The checks run in a fixed order: 10-unit rounding wins over 5-unit, and both override
        /// tipoRedondeo. With 10-unit rounding, 127 becomes 130. Math.Round on decimal rounds
        /// halves to even, so 125 becomes 12.5, then 12, then 120. When neither flag is set, "1"
        /// rounds to whole units and any other value rounds to one decimal.
        /// </summary>
        private decimal ObtenerPrecioRedondeado(string tipoRedondeo, decimal precio)
        {
            if (Cache.Configuraciones.Redondeo10Pesos)
                return 10 * (int) Math.Round(precio/10);

            if (Cache.Configuraciones.Redondeo5Pesos)
                return 5 * (int)Math.Round(precio / 5);

            if (tipoRedondeo == "1")
                return Math.Round(precio);
            
            return Math.Round(precio, 1);
        }

        /// <summary>
        /// porcentaje is set on the instance Cache holds, and SaveChanges runs even when the id is
        /// not found. Only rows created later by DoAgregarProductoListaPrecios use the new value.
        /// </summary>
        public void ActualizarPorcentajeLista(int idLista, decimal porcentaje)
        {
            var lista = Cache.GetListas().Where(l => l.id == idLista).FirstOrDefault();
            if (lista != null)
                lista.porcentaje = porcentaje;

            GlobalEntities.SaveChanges();

            Cache.RefrescarCacheListas(false);
        }

        /// <summary>
        /// Marks the product's cached row in every list as annulled but calls no SaveChanges. A
        /// later save by the caller is what persists it.
        /// </summary>
        public static void AnularProductoEnListasSinGuardar(int idProducto)
        {
            foreach (var lista in Cache.GetListas())
            {
                var pStored = Cache.GetPrecioLista(idProducto, lista.id, true);
                if (pStored != null)
                    pStored.fechaAnulado = DateTime.Now;
            }
        }

        /// <summary>
        /// Looks up the active row in the database. If one exists, its price, margin and discount
        /// are copied from item and item itself is not stored. If none exists, item is linked to
        /// the list and the product and then added. Either way the change is saved immediately.
        /// </summary>
        public static void ActualizarProductoEnLista(Producto producto, ListaPrecios lista, Precios_ListaPrecios item)
        {
            var itemBD = GlobalEntities.Modelo.Precios_ListaPrecios.Where(p => p.ListaPrecios.id == lista.id && p.Producto.id == producto.id && p.fechaAnulado == null).FirstOrDefault();
            if (itemBD != null)
            {
                itemBD.precio = item.precio;
                itemBD.margen = item.margen;
                itemBD.descuento = item.descuento;
            }
            else
            {
                item.ListaPrecios = lista;

                item.Producto = producto;
                GlobalEntities.Modelo.AddToPrecios_ListaPrecios(item);
            }

            GlobalEntities.SaveChanges();
        }
    }
}
