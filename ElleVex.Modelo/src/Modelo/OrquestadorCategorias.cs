/*
 * Manages product categories and their links to sizes (CategoriaTalle). Lookups and lists mostly
 * read from Cache, while saves go through the GlobalEntities context and SaveChanges. Save and
 * delete methods turn exceptions into ResultadoOperacion error results instead of throwing, and
 * carry a Sucursales XML string for the caller. A second group works on the database directly
 * through GetData and Execute, each opening its own connection: it puts uncategorised products
 * into a REVISION category, merges categories that share a description, and then refreshes the
 * category and product caches. Deleting a category only sets fechaAnulacion, and most cache
 * lookups skip rows where it is set.
 */
namespace ElleVex.Modelo
{
    using BaseLibrary;
    using ElleVex.Entities;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Data;
    using Dapper;

    public class OrquestadorCategorias : OrquestadorBase
    {
        /// <summary>
        /// Usuario is copied from Global.Usuario once, at construction. The product annulment
        /// methods below stamp its id, so a later reassignment of Global.Usuario is not seen by
        /// this instance.
        /// </summary>
        public OrquestadorCategorias()
        {
            this.Usuario = Global.Usuario;
        }

        public ResultadoOperacion GuardarCategoria(Categoria categoria)
        {
            try
            {
                // This is the private overload. It trims and ignores case, and it skips the
                // category itself when its id is nonzero, so saving an edited category under its
                // own name passes.
                if (this.ExisteCategoria(categoria))
                    throw new ApplicationException("La categoría ya existe.");

                StringBuilder xml = new StringBuilder();

                // Only a new category (id 0) gets a generated catSucId if it has none, and is
                // added to the context. For a nonzero id nothing is added, and SaveChanges
                // persists whatever changes the context is tracking.
                if (categoria.id == 0)
                {
                    if (String.IsNullOrEmpty(categoria.catSucId))
                    {
                        categoria.catSucId = Guid.NewGuid().ToString();
                    }
                    GlobalEntities.Modelo.AddToCategoria(categoria);
                }

                GlobalEntities.SaveChanges();

                // When Sucursales is disabled, XmlSucursales ends up as an empty string.
                if (Sucursales.Habilitado)
                {
                    xml.AppendLine(Sucursales.GenerarXML(categoria, AccionSucursales.AgregarSiNoExiste, true));
                }

                // categoria.id is read after SaveChanges, so the result carries the id as it
                // stands after the save.
                return new ResultadoOperacion("La categoría ha sido ingresada correctamente.", categoria.id) { XmlSucursales = xml.ToString() };
            }
            catch (ApplicationException ex)
            {
                return new ResultadoOperacion(true, ex.Message, ex);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacion(true, "No se ha podido ingresar la categoría.", ex);
            }
        }

        public Categoria ObtenerCategoriaPorSucId(string catSucId)
        {
            // Returns null when no category that is not annulled has that catSucId.
            return Cache.GetCategorias().Where(c => c.catSucId == catSucId && !c.fechaAnulacion.HasValue).FirstOrDefault();
        }

        public bool ExisteCategoria(string descripcion)
        {
            // Lowercases both sides but does not trim, unlike the private overload. A null
            // descripcion throws on ToLower.
            return Cache.GetCategorias().Where(c => c.descripcion.ToLower() == descripcion.ToLower() && !c.fechaAnulacion.HasValue).Any();
        }

        public Categoria GetCategoria(string descripcion)
        {
            // An exact, case-sensitive match. "Ropa" does not find "ROPA".
            return Cache.GetCategorias().Where(c => c.descripcion == descripcion && !c.fechaAnulacion.HasValue).FirstOrDefault();
        }

        public bool HayProductosConCategoriaAsociada(Categoria categoria)
        {
            // Counts only products that are not annulled and whose stock is zero or more. A
            // product with null stock fails the lifted comparison stock >= 0, so it does not block
            // deleting the category.
            return Cache.GetProductos().Where(p => p.Categoria != null && p.Categoria.id == categoria.id && !p.idUsuarioAnula.HasValue && p.stock >= 0).Any();
        }

        public void PasarProductosACategoria(Categoria desde, Categoria hasta)
        {
            // Uses the same filter as HayProductosConCategoriaAsociada. Products with null stock,
            // or annulled ones, stay in the old category.
            foreach (Producto p in Cache.GetProductos().Where(p => p.Categoria != null && p.Categoria.id == desde.id && !p.idUsuarioAnula.HasValue && p.stock >= 0))
                p.Categoria = hasta;

            GlobalEntities.SaveChanges();
        }

        public ResultadoOperacion EliminarCategoria(Categoria categoria)
        {
            try
            {
                StringBuilder xml = new StringBuilder();

                if (HayProductosConCategoriaAsociada(categoria))
                    throw new ApplicationException("No se puede eliminar la categoría porque hay productos que la están utilizando.");

                // A soft delete: the row stays in the table, and the cache-based lookups and lists
                // filter it out by fechaAnulacion.
                categoria.fechaAnulacion = DateTime.Now;

                GlobalEntities.SaveChanges();

                if (Sucursales.Habilitado)
                {
                    xml.AppendLine(Sucursales.GenerarXML(categoria, AccionSucursales.Eliminar, true));
                }

                return new ResultadoOperacion("La categoría ha sido eliminada correctamente.", categoria.id) { XmlSucursales = xml.ToString() };
            }
            catch (ApplicationException ex)
            {
                return new ResultadoOperacion(true, ex.Message, ex);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacion(true, "No se ha podido eliminar la categoría.", ex);
            }
        }

        public Categoria CrearCategoria(string nombre)
        {
            // The name is cut to 20 characters, so a 25-character name keeps its first 20. The
            // entity returned is not added to the context or saved.
            if (!string.IsNullOrEmpty(nombre) && nombre.Length > 20)
                nombre = nombre.Substring(0, 20);

            return new Categoria { descripcion = nombre };
        }

        public ResultadoOperacionGenerica<List<Categoria>> ListarCategorias()
        {
            try
            {
                List<Categoria> listaCategorias = Cache.GetCategorias().Where(c => !c.fechaAnulacion.HasValue).OrderBy(c => c.descripcion).ToList();
                return new ResultadoOperacionGenerica<List<Categoria>>("Las categorías se han obtenido correctamente.", listaCategorias);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<Categoria>>(true, "No se han podido obtener las categorías.", ex);
            }
        }

        public ResultadoOperacionGenerica<List<Categoria>> ListarCategoriasCombo()
        {
            try
            {
                List<Categoria> listaCategorias = Cache.GetCategorias().Where(c => !c.fechaAnulacion.HasValue).OrderBy(c => c.descripcion).ToList();
                // The placeholder keeps its default id of 0, which a caller can use to tell "all
                // categories" apart from a real one.
                listaCategorias.Insert(0, new Categoria { descripcion = "(Todas las categorías)" });
                return new ResultadoOperacionGenerica<List<Categoria>>("Las categorías se han obtenido correctamente.", listaCategorias);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<Categoria>>(true, "No se han podido obtener las categorías.", ex);
            }
        }

        private bool ExisteCategoria(Categoria categoria)
        {
            // Trims and uppercases both sides, so " ropa " matches "ROPA". For a new category (id
            // 0) any match counts. Otherwise the row with the same id is ignored.
            Categoria categoriafirstOrDefault = Cache.GetCategorias().Where(c => c.descripcion.Trim().ToUpper() == categoria.descripcion.Trim().ToUpper() && !c.fechaAnulacion.HasValue &&
                                                                    (categoria.id == 0 || c.id != categoria.id)).FirstOrDefault();

            return categoriafirstOrDefault != null;
        }

        public Categoria ObtenerCategoriaById(int id)
        {
            return Cache.GetCategoria(id);
        }

        public Categoria ObtenerCategoriaByNombre(string nombre)
        {
            Categoria categoria = null;
            // Truncates to 20 characters, the same limit as CrearCategoria. A null nombre throws
            // here.
            if (nombre.Length > 20)
                nombre = nombre.Substring(0, 20);

            // Queries the database through the context first, then falls back to the cache.
            // Neither query filters on fechaAnulacion, so an annulled category can be returned.
            categoria = GlobalEntities.Modelo.Categoria.Where(c => c.descripcion.ToLower() == nombre.ToLower()).FirstOrDefault();

            if (categoria == null)
                categoria = Cache.GetCategorias().Where(c => c.descripcion.ToLower() == nombre.ToLower()).FirstOrDefault();

            return categoria;
        }

        /// <summary>
        /// Para la categoria Talle
        /// </summary>
        public ResultadoOperacion GuardarTalleCategoria(CategoriaTalle categoriaTalle)
        {
            // Unlike GuardarCategoria, this does no duplicate check. It builds the XML whether or
            // not Sucursales.Habilitado is set, tagged with the category's catSucId.
            try
            {
                StringBuilder xml = new StringBuilder();

                GlobalEntities.Modelo.AddToCategoriaTalle(categoriaTalle);
                GlobalEntities.SaveChanges();

                xml.Append(Sucursales.GenerarXML(categoriaTalle.Talle, AccionSucursales.AgregarSiNoExiste, true, categoriaTalle.Categoria.catSucId));

                return new ResultadoOperacion("Ha sido ingresado correctamente.", categoriaTalle.id) { XmlSucursales = xml.ToString() };
            }
            catch (ApplicationException ex)
            {
                return new ResultadoOperacion(true, ex.Message, ex);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacion(true, "No se ha podido ingresar.", ex);
            }
        }

        public string BorrarTalleCategoria(Categoria categoria)
        {
            try
            {
                StringBuilder xml = new StringBuilder();
                // Iterating a ToList copy keeps the loop independent of any change that
                // DeleteObject makes to categoria.CategoriaTalle. The XML for each size is built
                // before its link is deleted.
                foreach (CategoriaTalle ct in categoria.CategoriaTalle.ToList())
                {
                    xml.Append(Sucursales.GenerarXML(ct.Talle, AccionSucursales.Desasociar, false, categoria.catSucId));
                    GlobalEntities.Modelo.DeleteObject(ct);
                }

                // All deletions are saved at once. The catch only rethrows, so failures reach the
                // caller, unlike the methods that return ResultadoOperacion.
                GlobalEntities.SaveChanges();
                return xml.ToString();
            }
            catch
            {
                throw;
            }

        }

        public ResultadoOperacionGenerica<List<CategoriaTalle>> ListarTallesByCategoria(int idCategoria)
        {
            try
            {
                // Reads from the context rather than the cache, eager-loading Categoria and Talle
                // with Include.
                List<CategoriaTalle> data = GlobalEntities.Modelo.CategoriaTalle.Include("Categoria").Include("Talle").Where(ct => ct.Categoria.id == idCategoria).ToList();

                return new ResultadoOperacionGenerica<List<CategoriaTalle>>("Los talles by categoría se han obtenido correctamente.", data);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<CategoriaTalle>>(true, "No se han podido obtener los talles by categoría.", ex);
            }
        }

        /// <summary>
        /// Metodo para comprobar que no exista ningun producto vigente asociado a esta categoria y talle que tenga stock
        /// </summary>
        public bool PuedeRemoverTalleEnCategoria(int idCategoria, int idTalle)
        {
            // Any product that is not annulled and has a stock value in this category and size
            // blocks removal, including a stock of 0, because only null stock passes.
            var productoAsociado = Cache.GetProductos().Where(p => p.Categoria != null && p.Categoria.id == idCategoria && p.idTalle == idTalle && p.stock.HasValue && !p.idUsuarioAnula.HasValue).FirstOrDefault();
            return productoAsociado == null;
        }

        public void ActualizarProductosSinStockByCategoriaTalle(int idCategoria, int idTalle)
        {
            // Selects products in this category and size that have null stock and are not
            // annulled, then marks each as annulled by the current user.
            var productos = Cache.GetProductos().Where(p => p.Categoria != null && p.Categoria.id == idCategoria && p.idTalle == idTalle && !p.stock.HasValue && !p.idUsuarioAnula.HasValue).ToList();
            foreach (var p in productos)
            {
                p.idUsuarioAnula = Usuario.id;
            }
            GlobalEntities.SaveChanges();
        }

        public void AnularProductosSinStockByCategoriaTalle(int idCategoria, int idTalle)
        {
            // The same selection and update as ActualizarProductosSinStockByCategoriaTalle.
            var productos = Cache.GetProductos().Where(p => p.Categoria != null && p.Categoria.id == idCategoria && p.idTalle == idTalle && !p.stock.HasValue && !p.idUsuarioAnula.HasValue).ToList();
            foreach (var p in productos)
            {
                p.idUsuarioAnula = Usuario.id;
            }
            GlobalEntities.SaveChanges();
        }

        public void HabilitarProductosSinStockByCategoriaTalle(int idCategoria, int idTalle)
        {
            // Picks every annulled product in this category and size whatever its stock. It clears
            // the annulment and also sets stock and stockMinimo to null, so a restored product
            // with stock 5 comes back with no stock value.
            var productos = Cache.GetProductos().Where(p => p.Categoria != null && p.Categoria.id == idCategoria && p.idTalle == idTalle && p.idUsuarioAnula.HasValue).ToList();
            foreach (var p in productos)
            {
                p.idUsuarioAnula = null;
                p.stock = null;
                p.stockMinimo = null;
            }
            GlobalEntities.SaveChanges();
            // The product cache is refreshed only when at least one product changed.
            if (productos.Count() > 0)
                Cache.RefrescarCacheProductos(false);
        }

        public bool ActualizarCategoriasMigracion()
        {
            try
            {
                // Loads every category, annulled ones included, and every size from the context.
                List<Categoria> listaCategorias = GlobalEntities.Modelo.Categoria.ToList();
                List<int?> talles = new List<int?>();
                List<Talle> listaTalles = GlobalEntities.Modelo.Talle.ToList();

                BaseUtil.LogText(string.Format("ACTUALIZACIÓN CATEGORÍAS: SE ACTUALIZARAN {0} CATEGORÍAS", listaCategorias.Count), false);

                foreach (var categoria in listaCategorias)
                {
                    // Runs one database query per category for the distinct non-null size ids used
                    // by its products.
                    talles = GlobalEntities.Modelo.Producto.Where(p => p.Categoria.id == categoria.id && p.idTalle != null).Select(p => p.idTalle).Distinct().ToList();
                    foreach (var talle in listaTalles)
                    {
                        // Looping over listaTalles means only size ids that exist in the Talle
                        // table get linked. Each link is saved separately through
                        // GuardarTalleCategoria, whose returned XML is discarded.
                        if (talles.Contains(talle.id))
                            this.GuardarTalleCategoria(new CategoriaTalle { Categoria = categoria, Talle = talle });
                    }
                }

                // GuardarTalleCategoria reports its own failures as results rather than throwing,
                // so those do not reach the catch below, and true is still returned.
                return true;
            }
            catch (Exception ex)
            {
                BaseUtil.LogText("ERROR ACTUALIZACION CATEGORÍAS", false);
                BaseUtil.LogException(ex);
                return false;
            }
        }

        public void AsignarCategoriaRevision()
        {
            // This connection is used only for the first query. GetData and Execute each open
            // their own connection.
            using (IDbConnection enlace = GlobalEntities.Connection)
            {
                enlace.Open();
                List<int> listaProductos = enlace.Query<int>("SELECT ID FROM PRODUCTO WHERE IDCATEGORIA IS NULL").ToList();
                enlace.Close();
                if (listaProductos.Count > 0)
                {
                    List<CategoriaVO> categorias = GetData("SELECT * FROM CATEGORIA WHERE DESCRIPCION = 'REVISION'");
                    // If no REVISION category exists, one is inserted with a new catSucId GUID and
                    // then read back, so categorias is expected to hold at least one row.
                    if (categorias.Count == 0)
                    {
                        Execute("INSERT INTO CATEGORIA (DESCRIPCION, CATSUCID) VALUES ('REVISION', @CatSucId)", new { CatSucId = Guid.NewGuid().ToString() });
                        categorias = GetData("SELECT * FROM CATEGORIA WHERE DESCRIPCION = 'REVISION'");
                    }
                    // The REVISION rows read back are passed as the parameter object, supplying
                    // @id. Both caches are refreshed afterwards, because the direct SQL bypassed
                    // them.
                    Execute("UPDATE PRODUCTO SET IDCATEGORIA = @id WHERE IDCATEGORIA IS NULL", categorias);
                    Cache.RefrescarCacheCategorias(false);
                    Cache.RefrescarCacheProductos(false);
                }
            }
        }

        public void VerificarCategorias()
        {
            // Runs first so that products with no category are already in REVISION before
            // duplicates are checked.
            AsignarCategoriaRevision();

            List<CategoriaVO> descrpCategoriasDuplicadas = GetData("SELECT DESCRIPCION FROM CATEGORIA GROUP BY DESCRIPCION HAVING COUNT(ID) > 1");
            if (descrpCategoriasDuplicadas.Count > 0)
            {
                foreach (CategoriaVO descrCat in descrpCategoriasDuplicadas)
                {
                    List<CategoriaVO> categorias = GetData("SELECT ID FROM CATEGORIA WHERE DESCRIPCION = @Descripcion", new { Descripcion = descrCat.descripcion });
                    // Counts products of any state, annulled ones included, when deciding that a
                    // copy has no products.
                    List<CategoriaVO> categoriasSinProductosAsociados = GetData(@"SELECT ID FROM CATEGORIA C WHERE DESCRIPCION = @Descripcion AND NOT EXISTS (SELECT * FROM PRODUCTO WHERE IDCATEGORIA = C.ID);", new { Descripcion = descrCat.descripcion });
                    List<int> idCategoriasSinProductosAsociados = categoriasSinProductosAsociados.Select(c => c.id).ToList();
                    // If no copy has products, one copy is kept so the description survives. For
                    // ids 4, 7 and 9 with no products, the first row returned (say 4) is kept and
                    // 7 and 9 are deleted. If 7 has products, 4 and 9 are deleted.
                    if (categoriasSinProductosAsociados.Count() == categorias.Count())
                        idCategoriasSinProductosAsociados.Remove(categorias.First().id);

                    if (idCategoriasSinProductosAsociados.Count > 0)
                    {
                        // Size links are deleted before the categories, so no CATEGORIATALLE row
                        // is left pointing at a removed category.
                        Execute("DELETE FROM CATEGORIATALLE WHERE IDCATEGORIA IN @Ids", new { Ids = idCategoriasSinProductosAsociados });
                        Execute("DELETE FROM CATEGORIA WHERE ID IN @Ids", new { Ids = idCategoriasSinProductosAsociados });
                    }
                }

                // Verificar que no queden duplicados
                descrpCategoriasDuplicadas = GetData("SELECT DESCRIPCION FROM CATEGORIA GROUP BY DESCRIPCION HAVING COUNT(ID) > 1");
                if (descrpCategoriasDuplicadas.Count > 0)
                {
                    foreach (CategoriaVO descrCat in descrpCategoriasDuplicadas)
                    {
                        string sql =
                            @"SELECT C.ID, COUNT(P.IDCATEGORIA) PRODSCOUNT
                                             FROM CATEGORIA C
                                             INNER JOIN PRODUCTO P ON P.IDCATEGORIA = C.ID
                                             WHERE C.DESCRIPCION = @Descripcion AND P.IDUSUARIOANULA IS NULL
                                             GROUP BY C.ID";

                        List<CategoriaVO> catProdsAsociados = GetData(sql, new { Descripcion = descrCat.descripcion });
                        // The copy with the most products that are not annulled is kept. With
                        // counts 3, 8 and 8, the first of the two 8s in the result is chosen.
                        CategoriaVO seleccionada = catProdsAsociados.Where(ca => ca.prodsCount == catProdsAsociados.Max(c => c.prodsCount)).FirstOrDefault();

                        foreach (CategoriaVO cat in catProdsAsociados.Where(c => c.id != seleccionada.id))
                        {
                            // The update has no IDUSUARIOANULA filter, so annulled products also
                            // move to the chosen category.
                            Execute("UPDATE PRODUCTO SET IDCATEGORIA = @IdNuevo WHERE IDCATEGORIA = @IdAnterior", new { IdNuevo = seleccionada.id, IdAnterior = cat.id });
                            Execute("DELETE FROM CATEGORIATALLE WHERE IDCATEGORIA = @Id", new { Id = cat.id });
                            Execute("DELETE FROM CATEGORIA WHERE ID = @Id", new { Id = cat.id });
                        }
                    }
                }

                // Both caches are refreshed only when the first check found duplicates.
                Cache.RefrescarCacheCategorias(false);
                Cache.RefrescarCacheProductos(true);
            }
        }

        private List<CategoriaVO> GetData(string sql, object param = null)
        {
            // Each call opens and disposes its own connection. Dapper maps columns such as
            // PRODSCOUNT to CategoriaVO properties by name, ignoring case.
            using (IDbConnection enlace = GlobalEntities.Connection)
            {
                enlace.Open();
                List<CategoriaVO> temporal = enlace.Query<CategoriaVO>(sql, param).ToList();
                enlace.Close();
                return temporal;
            }
        }

        private void Execute(string sql, object param = null)
        {
            // Like GetData, this uses a fresh connection per statement, so successive Execute
            // calls do not share a transaction.
            using (IDbConnection enlace = GlobalEntities.Connection)
            {
                enlace.Open();
                GlobalEntities.Execute(enlace, sql, param);
                enlace.Close();
            }
        }
    }
}
