/*
 * Applies incoming records to the local store through the shared GlobalEntities.Modelo context.
 * The records are clients, price-list entries, categories, sizes, colors, materials, products,
 * suppliers, purchase invoices, stock transfers, invoice voids and cash movements. Most Proc
 * methods take an opc code: 0, 1 and 3 insert or update, and 2 removes (ProcTalle adds 4, which
 * unlinks a size from a category). Each method first resolves the local row by its SucId key, or
 * by a description, code, CUIT or name fallback, then edits tracked entities and calls
 * GlobalEntities.SaveChanges. Many also stamp a cache date through
 * OrquestadorParametros.GuardarFechaCache and then refresh the matching Cache list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Data;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using ElleVex.Modelo.Entities.ValueObjects;

namespace ElleVex.Notificaciones {
    /// <summary>
    /// Holds no fields of its own, so every method works only on the shared GlobalEntities.Modelo
    /// context, Cache and the helper orchestrators it creates per call.
    /// </summary>
    public sealed class Orquestadores {

        public Orquestadores() {
            // Every new instance overwrites the process-wide Global.Usuario with a fixed user
            // whose id is 19, so any code that reads Global.Usuario afterwards sees this user.
            Global.Usuario = new Usuario() { id = 19, nombreUsuario = h.bu(-2082097216) };
        }

        #region CLIENTE

        /// <summary>
        /// Upserts or removes a client matched by razonSocial, then saves. Codes 0, 1 and 3 share
        /// one path. Code 2 removes the client through OrquestadorClientes. Any other code changes
        /// nothing but still reaches SaveChanges.
        /// </summary>
        public void ProcCliente(Cliente cliente, int opc) {
            PuntoDeVentaEntities punVenEnt = GlobalEntities.Modelo;

            switch (opc) {
                case 0:
                case 1:
                case 3:
                    // Matching trims and lower-cases both sides and ignores voided rows, so an
                    // incoming ' Textil Sur ' finds a stored 'textil sur' whose fechaAnulado is
                    // null.
                    var clienteGra = punVenEnt.Cliente.Where(x => x.razonSocial.Trim().ToLower() == cliente.razonSocial.Trim().ToLower()).Where(x => x.razonSocial.Trim().ToLower() == cliente.razonSocial.Trim().ToLower() && x.fechaAnulado == null).FirstOrDefault();

                    if (clienteGra == null) {
                        // The EntityKey (qualified entity set name, key name, key value) points
                        // the reference at the related row by id without loading it. When the id
                        // is null, the reference is left unset.
                        if (cliente.idCondicionFiscal != null) {
                            cliente.CondicionFiscalReference.EntityKey = new EntityKey(h.bu(-2082097156), h.bu(-2082097273), cliente.idCondicionFiscal.Value);
                        }
                        if (cliente.idProvincia != null) {
                            cliente.ProvinciaReference.EntityKey = new EntityKey(h.bu(-2082097272), h.bu(-2082097273), cliente.idProvincia.Value);
                        }
                        punVenEnt.AddToCliente(cliente);
                    }
                    else {
                        // Copies every shown field except razonSocial, which is the match key. A
                        // null idCondicionFiscal or idProvincia leaves the stored reference as it
                        // was instead of clearing it.
                        clienteGra.codigoPostal = cliente.codigoPostal;
                        if (cliente.idCondicionFiscal != null) {
                            clienteGra.CondicionFiscalReference.EntityKey = new EntityKey(h.bu(-2082097156), h.bu(-2082097273), cliente.idCondicionFiscal.Value);
                        }
                        clienteGra.contacto = cliente.contacto;
                        clienteGra.cuit = cliente.cuit;
                        clienteGra.direccion = cliente.direccion;
                        clienteGra.email = cliente.email;
                        // Copying fechaAnulado means an incoming record that carries a void date
                        // voids the local client as well.
                        clienteGra.fechaAnulado = cliente.fechaAnulado;
                        clienteGra.idTipoPago = cliente.idTipoPago;
                        clienteGra.idUsuario = cliente.idUsuario;
                        clienteGra.localidad = cliente.localidad;
                        clienteGra.nombre = cliente.nombre;
                        clienteGra.idListaPrecios = cliente.idListaPrecios;
                        if (cliente.idProvincia != null) {
                            clienteGra.ProvinciaReference.EntityKey = new EntityKey(h.bu(-2082097272), h.bu(-2082097273), cliente.idProvincia.Value);
                        }
                        clienteGra.telefono = cliente.telefono;
                        clienteGra.web = cliente.web;
                    }
                    break;
                case 2:
                    // Unlike the upsert path, this lookup compares razonSocial exactly, with no
                    // trimming or case folding, so ' Textil Sur ' and 'textil sur' do not match
                    // here.
                    Cliente clienteG = punVenEnt.Cliente.Where(x => x.razonSocial == cliente.razonSocial && x.fechaAnulado == null).FirstOrDefault();

                    // Returning here skips SaveChanges, so a missing client ends the call with
                    // nothing saved by this method.
                    if (clienteG == null) { return; }

                    new OrquestadorClientes().EliminarCliente(clienteG);

                    break;
                default:
                    break;
            }

            GlobalEntities.SaveChanges();
        }
        #endregion

        #region LISTA DE PRECIOS

        /// <summary>
        /// Updates one product inside one named price list. It logs and stops when the list, the
        /// product or an active product is missing, and it does not call SaveChanges itself.
        /// </summary>
        public void ProcListaDePrecios(Precios_ListaPrecios prodList) {
            // The list is matched by exact name against the cached lists. An unknown name falls to
            // the else branch, which only logs.
            ListaPrecios lista = Cache.GetListas().Where(x => x.nombre == prodList.NombreLista).FirstOrDefault();
            if (lista != null) {
                // Looks up the product first by prodSucId in the store. Only when that fails does
                // it try the first cached product with the incoming codigo.
                Producto producto = GlobalEntities.Modelo.Producto.Where(x => x.prodSucId == prodList.prodSucId).FirstOrDefault();

                if (producto == null) {
                    producto = Cache.GetProducto(prodList.codigo).FirstOrDefault();
                }

                if (producto == null) {
                    BaseUtil.LogText(String.Format(h.bu(-2082097579), prodList.codigo), false);
                    return;
                }

                // A product with idUsuarioAnula set counts as voided and is skipped with a log
                // entry, so its list price is left untouched.
                if (producto.idUsuarioAnula != null) {
                    BaseUtil.LogText(String.Format(h.bu(-2082097565), producto.NombreCompleto), false);
                    return;
                }

                // The list update runs before the cache date is stamped, so the date marks a
                // change that has already been applied to the tracked entities.
                OrquestadorListaPrecios.ActualizarProductoEnLista(producto, lista, prodList);
                OrquestadorParametros.GuardarFechaCache(h.bu(-2082097613));
            }
            else {
                BaseUtil.LogText(String.Format(h.bu(-2082097455), prodList.NombreLista), false);
            }
        }
        #endregion

        #region CATEGORIA

        /// <summary>
        /// Upserts or soft-deletes a category, then stamps the cache date, saves and rebuilds the
        /// category cache in that order. The prodSuc argument is not read.
        /// </summary>
        public void ProcCategoria(Categoria categoria, int opc, string prodSuc) {
            PuntoDeVentaEntities punVenEnt = ElleVex.Entities.GlobalEntities.Modelo;
            Categoria categoriaG = null;
            // The lookup narrows in steps. Active rows with the same catSucId come first. If two
            // share catSucId 'C1' as 'Remeras' and 'Pantalones', an incoming 'remeras' narrows the
            // set to one by case-insensitive description. If no row has the catSucId, the search
            // falls back to description alone.
            List<Categoria> categorias = punVenEnt.Categoria.Where(x => x.catSucId == categoria.catSucId && x.fechaAnulacion == null).ToList();

            if (categorias.Count > 1) {
                categorias = punVenEnt.Categoria.Where(x => x.catSucId == categoria.catSucId && x.descripcion.ToLower() == categoria.descripcion.ToLower() && x.fechaAnulacion == null).ToList();
            }
            else if (categorias.Count == 0) {
                categorias = punVenEnt.Categoria.Where(x => x.descripcion.ToLower() == categoria.descripcion.ToLower() && x.fechaAnulacion == null).ToList();
            }
            categoriaG = categorias.FirstOrDefault();
            // A second description-only lookup catches the case where several rows shared the
            // catSucId but none had the same description, which leaves the narrowed list empty.
            if (categoriaG == null) {
                categoriaG = punVenEnt.Categoria.Where(x => x.descripcion.ToLower() == categoria.descripcion.ToLower() && x.fechaAnulacion == null).FirstOrDefault();
            }

            switch (opc) {
                case 0:
                case 1:
                case 3:
                    // An update overwrites both catSucId and descripcion, so a row found only by
                    // description takes on the incoming key.
                    if (categoriaG != null) {
                        categoriaG.catSucId = categoria.catSucId;
                        categoriaG.descripcion = categoria.descripcion;
                    }
                    else {
                        punVenEnt.AddToCategoria(categoria);
                    }
                    break;
                case 2:
                    if (categoriaG == null) {
                        return;
                    }
                    // Code 2 is a soft delete. The category-size links are marked for deletion
                    // first, and then the category only gets a fechaAnulacion stamp and stays in
                    // the table.
                    EliminoTalles(punVenEnt, categoriaG);

                    categoriaG.fechaAnulacion = DateTime.Now;
                    break;
                default:
                    break;
            }
            // Cache date, save and refresh run for every opc, including codes with no match and
            // unknown codes.
            OrquestadorParametros.GuardarFechaCache(h.bu(-2082097435));
            GlobalEntities.SaveChanges();
            Cache.RefrescarCacheCategorias(false);
        }

        /// <summary>
        /// Marks for deletion every CategoriaTalle whose category has the same catSucId, so all
        /// categories sharing that key lose their size links. The rows go only when SaveChanges
        /// runs.
        /// </summary>
        private void EliminoTalles(PuntoDeVentaEntities punVenEnt, Categoria categoria) {
            var categoriaTalles = punVenEnt.CategoriaTalle.Where(x => x.Categoria.catSucId == categoria.catSucId);
            foreach (CategoriaTalle categoriaTalle in categoriaTalles) {
                punVenEnt.DeleteObject(categoriaTalle);
            }
        }

        #endregion

        #region TALLE

        /// <summary>
        /// Applies a size change by code. Codes 0 and 3 add a size or relink one found by
        /// description. Code 1 edits one found by talleSucId. Code 2 deletes it outright when
        /// allowed. Code 4 only removes its link to the category named in catSucId. Every path that
        /// does not return early ends with SaveChanges and a size-cache refresh.
        /// </summary>
        public void ProcTalle(Talle talle, int opc) {
            PuntoDeVentaEntities punVenEnt = GlobalEntities.Modelo;

            switch (opc) {
                case 0:
                    // Existence is decided by description. When a size is already there, it is
                    // relinked to the incoming talleSucId and catSucId instead of being added
                    // twice.
                    if (!(new OrquestadorTalles().ExisteTalle(talle.descripcion))) {
                        punVenEnt.AddToTalle(talle);
                        if (!string.IsNullOrEmpty(talle.catSucId)) {
                            AsignoCategoria(punVenEnt, talle);
                        }
                        OrquestadorParametros.GuardarFechaCache(h.bu(-2082097536));
                    }
                    else {
                        Talle talleG = new OrquestadorTalles().ObtenerTalleByDescripcion(talle.descripcion);
                        if (talleG != null) {
                            talleG.talleSucId = talle.talleSucId;
                            talleG.catSucId = talle.catSucId;
                            if (!string.IsNullOrEmpty(talle.catSucId)) {
                                AsignoCategoria(punVenEnt, talleG);
                            }
                            OrquestadorParametros.GuardarFechaCache(h.bu(-2082097536));
                        }
                        else {
                            // Logged when ExisteTalle reported the description but
                            // ObtenerTalleByDescripcion returned nothing, so no row is changed.
                            BaseUtil.LogText(String.Format(h.bu(-2082097473), talle.descripcion), false);
                        }
                    }
                    break;
                case 1:
                    // Code 1 finds the size only by talleSucId. An unknown key returns before
                    // SaveChanges.
                    Talle talleModificar = punVenEnt.Talle.Where(x => x.talleSucId == talle.talleSucId).FirstOrDefault();
                    if (talleModificar == null) { return; }
                    talleModificar.descripcion = talle.descripcion;
                    talleModificar.catSucId = talle.catSucId;
                    // AsignoCategoria only adds links, so a link to the size's previous category
                    // is left in place.
                    if (!string.IsNullOrEmpty(talle.catSucId)) {
                        AsignoCategoria(punVenEnt, talleModificar);
                    }
                    OrquestadorParametros.GuardarFechaCache(h.bu(-2082097536));
                    break;
                case 2: //Hago el borrado real
                    {
                        Talle talleE = punVenEnt.Talle.Where(x => x.talleSucId == talle.talleSucId).FirstOrDefault(); ;
                        if (talleE == null) { return; }

                        var ot = new OrquestadorTalles();
                        // PuedeBorrarTalle decides whether the delete may go ahead. When it
                        // refuses, the method returns before SaveChanges.
                        if (!(ot.PuedeBorrarTalle(talleE.id))) { return; }
                        // The size's category links are marked for deletion before the size
                        // itself, so no CategoriaTalle row is left pointing at the removed size.
                        EliminoTalles(punVenEnt, talleE);

                        punVenEnt.DeleteObject(talleE);
                        OrquestadorParametros.GuardarFechaCache(h.bu(-2082097536));
                        break;
                    }
                case 4:
                    // Code 4 keeps the size and removes only its links to categories whose
                    // catSucId equals talle.catSucId. No cache date is stamped for it.
                    EliminoTalles(punVenEnt, talle, talle.catSucId);
                    break;
                case 3:
                    {
                        // Same flow as code 0, except that adding a new size here stamps no cache
                        // date. Only the relink branch stamps one.
                        if (!(new OrquestadorTalles().ExisteTalle(talle.descripcion))) {
                            punVenEnt.AddToTalle(talle);
                            if (!string.IsNullOrEmpty(talle.catSucId)) {
                                AsignoCategoria(punVenEnt, talle);
                            }
                        }
                        else {
                            Talle talleG = new OrquestadorTalles().ObtenerTalleByDescripcion(talle.descripcion);
                            if (talleG != null) {
                                talleG.talleSucId = talle.talleSucId;
                                talleG.catSucId = talle.catSucId;
                                if (!string.IsNullOrEmpty(talle.catSucId)) {
                                    AsignoCategoria(punVenEnt, talleG);
                                }
                                OrquestadorParametros.GuardarFechaCache(h.bu(-2082097536));
                            }
                            else {
                                BaseUtil.LogText(String.Format(h.bu(-2082097473), talle.descripcion), false);
                            }
                        }
                        break;
                    }
                default:
                    break;
            }
            GlobalEntities.SaveChanges();
            Cache.RefrescarCacheTalles(false);
        }

        /// <summary>
        /// Marks for deletion the links between sizes with this talleSucId and categories with the
        /// given catSucId.
        /// </summary>
        private void EliminoTalles(PuntoDeVentaEntities punVenEnt, Talle talle, string catSucId) {
            var categoriaTalles = punVenEnt.CategoriaTalle.Where(x => x.Talle.talleSucId == talle.talleSucId && x.Categoria.catSucId == catSucId);
            foreach (CategoriaTalle categoriaTalle in categoriaTalles) {
                punVenEnt.DeleteObject(categoriaTalle);
            }
        }

        /// <summary>
        /// Marks for deletion every category link of sizes with this talleSucId, whatever the
        /// category.
        /// </summary>
        private void EliminoTalles(PuntoDeVentaEntities punVenEnt, Talle talle) {
            var categoriaTalles = punVenEnt.CategoriaTalle.Where(x => x.Talle.talleSucId == talle.talleSucId);
            foreach (CategoriaTalle categoriaTalle in categoriaTalles) {
                punVenEnt.DeleteObject(categoriaTalle);
            }
        }

        /// <summary>
        /// Adds a CategoriaTalle link between the size and the category whose catSucId matches
        /// talle.catSucId, unless the store already has a link for that pair. An unknown catSucId
        /// adds nothing.
        /// </summary>
        private void AsignoCategoria(PuntoDeVentaEntities punVenEnt, Talle talle) {
            Categoria categoriaT = punVenEnt.Categoria.Where(x => x.catSucId == talle.catSucId).FirstOrDefault();
            if (categoriaT != null) {
                if (punVenEnt.CategoriaTalle.Where(x => x.Talle.talleSucId == talle.talleSucId && x.Categoria.catSucId == talle.catSucId).FirstOrDefault() == null) {
                    punVenEnt.AddToCategoriaTalle(new CategoriaTalle() { Categoria = categoriaT, Talle = talle });
                }
            }
        }

        #endregion

        #region COLOR

        /// <summary>
        /// Applies a color change by code and then saves and rebuilds the color cache. Codes 0 and
        /// 3 add a color or relink one. Code 1 edits it. Code 2 deletes it outright when the guards
        /// allow.
        /// </summary>
        public void ProcColor(Color color, int opc) {
            PuntoDeVentaEntities punVenEnt = GlobalEntities.Modelo;

            switch (opc) {
                case 0:
                    {
                        bool existe = true;
                        // Code 0 checks existence by numeric id. An id with no local row means the
                        // incoming color is added as a new entity.
                        if (punVenEnt.Color.Where(x => x.id == color.id).Count() == 0) {
                            existe = false;
                        }

                        if (existe == false) {
                            punVenEnt.AddToColor(color);
                            OrquestadorParametros.GuardarFechaCache(h.bu(-2082098877));
                        }
                        else {
                            // When the id already exists, the row to relink is found by
                            // description, not by id, and only its colSucId is replaced.
                            ElleVex.Entities.Color colorG = new OrquestadorColores().ObtenerColorByDescripcion(color.descripcion);
                            if (colorG != null) {
                                colorG.colSucId = color.colSucId;
                                OrquestadorParametros.GuardarFechaCache(h.bu(-2082098877));
                            }
                            else {
                                BaseUtil.LogText(String.Format(h.bu(-2082098821), color.descripcion), false);
                            }
                        }
                        break;
                    }
                case 1:
                    {
                        ElleVex.Entities.Color colorModificar = punVenEnt.Color.Where(x => x.colSucId == color.colSucId).FirstOrDefault();
                        if (colorModificar == null) { return; }
                        colorModificar.descripcion = color.descripcion;
                        // Besides the description, the parent color id is copied, so an edit can
                        // move a color under a different parent.
                        colorModificar.idColorPadre = color.idColorPadre;
                        OrquestadorParametros.GuardarFechaCache(h.bu(-2082098877));
                        break;
                    }
                case 2: //Hago el borrado real
                    {
                        ElleVex.Entities.Color colorE = punVenEnt.Color.Where(x => x.colSucId == color.colSucId).FirstOrDefault(); ;
                        if (colorE == null) { return; }

                        OrquestadorColores oc = new OrquestadorColores();
                        // A color with associated products or one flagged as primary is never
                        // deleted. The method returns before SaveChanges.
                        if (oc.TieneProductosAsociados(colorE.id) || oc.EsColorPrimario(colorE.id)) { return; }

                        punVenEnt.DeleteObject(colorE);
                        OrquestadorParametros.GuardarFechaCache(h.bu(-2082098877));
                        break;
                    }
                case 3:
                    {
                        // Code 3 looks up by id like code 0, but an existing row only gets the new
                        // colSucId and no description lookup is made.
                        ElleVex.Entities.Color colorG = punVenEnt.Color.Where(x => x.id == color.id).FirstOrDefault();
                        if (colorG == null) {
                            punVenEnt.AddToColor(color); ;
                        }
                        else {
                            colorG.colSucId = color.colSucId;
                        }
                        OrquestadorParametros.GuardarFechaCache(h.bu(-2082098877));
                        break;
                    }
                default:
                    break;
            }
            GlobalEntities.SaveChanges();
            Cache.RefrescarCacheColores(false);
        }
        #endregion

        #region MATERIAL

        /// <summary>
        /// Applies a material change by code and saves. Unlike the other catalogs, it stamps no
        /// cache date and refreshes no cache.
        /// </summary>
        public void ProcMaterial(Material material, int opc) {
            PuntoDeVentaEntities punVenEnt = GlobalEntities.Modelo;

            switch (opc) {
                case 0:
                    // Codes 0 and 3 run the same logic. A material is added when its description
                    // is unknown. Otherwise the row found by description takes the incoming
                    // matSucId.
                    if (!(new OrquestadorMateriales().ExisteMaterial(material.descripcion))) {
                        punVenEnt.AddToMaterial(material);
                    }
                    else {
                        Material materialG = new OrquestadorMateriales().ObtenerMaterialByDescripcion(material.descripcion);
                        if (materialG != null) {
                            materialG.matSucId = material.matSucId;
                        }
                        else {
                            BaseUtil.LogText(String.Format(h.bu(-2082098929), material.descripcion), false);
                        }
                    }
                    break;
                case 1:
                    // Code 1 edits only the description of the material matched by matSucId.
                    Material materialModificar = punVenEnt.Material.Where(x => x.matSucId == material.matSucId).FirstOrDefault();
                    if (materialModificar == null) { return; }
                    materialModificar.descripcion = material.descripcion;
                    break;
                case 2: //Hago el borrado real
                    {
                        Material materialE = punVenEnt.Material.Where(x => x.matSucId == material.matSucId).FirstOrDefault(); ;
                        if (materialE == null) { return; }

                        var om = new OrquestadorMateriales();
                        // PuedeBorrarMaterial decides whether the delete goes ahead. When it
                        // refuses, the method returns before SaveChanges.
                        if (!(om.PuedeBorrarMaterial(materialE.id))) { return; }
                        punVenEnt.DeleteObject(materialE);
                        break;
                    }
                case 3:
                    if (!(new OrquestadorMateriales().ExisteMaterial(material.descripcion))) {
                        punVenEnt.AddToMaterial(material);
                    }
                    else {
                        Material materialG = new OrquestadorMateriales().ObtenerMaterialByDescripcion(material.descripcion);
                        if (materialG != null) {
                            materialG.matSucId = material.matSucId;
                        }
                        else {
                            BaseUtil.LogText(String.Format(h.bu(-2082098929), material.descripcion), false);
                        }
                    }
                    break;
                default:
                    break;
            }
            GlobalEntities.SaveChanges();
        }
        #endregion

        #region PRODUCTO

        /// <summary>
        /// Applies a product change by code and returns the incoming producto object. Codes 0, 1
        /// and 3 update the stored match or add the incoming product, then add the product to every
        /// cached price list. Code 2 removes the match. Progress notes are appended to status.Log
        /// along the way.
        /// </summary>
        public Producto ProcProducto(Producto producto, int opc, String prodSuc, StatusSucursalesProductos status) {
            PuntoDeVentaEntities punVenEnt = GlobalEntities.Modelo;
            Producto productoG;
            bool tieneQueAsentarStock = true;
            // Stock sent from another branch is ignored. For example, sucursalOrigen 'B' while
            // SucursalEnUso is 'A' nulls the stock and turns off stock posting. An empty
            // sucursalOrigen keeps it.
            if (!String.IsNullOrEmpty(producto.sucursalOrigen) && Cache.Configuraciones.SucursalEnUso != producto.sucursalOrigen) {
                producto.stock = null;
                tieneQueAsentarStock = false;
            }
            // The lookup order used here (prodSucId, then description or code) is shared with the
            // delete path, so code 2 removes the same row an update would modify.
            productoG = ProcObtenerProducto(producto, prodSuc, status, opc);

            switch (opc) {
                case 0:
                case 1:
                case 3:
                    if (productoG != null) {
                        status.Log += h.bu(-2082099112) + Environment.NewLine;
                        // For opc 0 the stock field may be copied, but no stock movement is
                        // recorded. Only opc 1 and 3 post one, on the stored product before the
                        // line's stock replaces its own.
                        if (opc != 0 && tieneQueAsentarStock && producto.stock != null) {
                            status.Log += h.bu(-2082099089) + Environment.NewLine;
                            new OrquestadorStock().IngresarAumentoControlStock(productoG, producto.stock.Value, "Sucursales");
                        }
                        // Field copying happens after the stock movement. The movement therefore
                        // sees the stored product's previous stock, and only then does the
                        // incoming stock overwrite it.
                        ProcAsentoOModificoProducto(producto, productoG, tieneQueAsentarStock);
                    }
                    else {
                        status.Log += h.bu(-2082099200) + Environment.NewLine;
                        productoG = ProcAsentarNuevoProducto(producto, punVenEnt);
                    }

                    // listaPred keeps only the result of the last list processed. That value is
                    // handed to DeshacerCambios if any list fails.
                    Precios_ListaPrecios listaPred = null;
                    try {
                        if (Cache.GetListas().Count > 0 && productoG != null) {
                            // Saving before the price-list loop persists the product first, so a
                            // newly added product is stored before list entries are built for it.
                            GlobalEntities.SaveChanges();
                            // A null redondeoListaPrecios setting falls back to a fixed default
                            // rounding string.
                            String redondeo = (Cache.Configuraciones.redondeoListaPrecios ?? h.bu(-2082099159));
                            foreach (ListaPrecios lista in Cache.GetListas()) {
                                listaPred = new OrquestadorListaPrecios().DoAgregarProductoListaPrecios(redondeo, lista, productoG);
                            }
                            OrquestadorParametros.GuardarFechaCache(h.bu(-2082098991));
                            OrquestadorParametros.GuardarFechaCache(h.bu(-2082097613));
                            GlobalEntities.SaveChanges();
                        }
                    }
                    catch (Exception ex) {
                        // A failure while building list prices is rolled back through
                        // DeshacerCambios and logged, then swallowed. The final SaveChanges and
                        // cache refresh below still run.
                        GlobalEntities.DeshacerCambios(listaPred);
                        BaseUtil.LogException(ex, true);
                    }

                    break;
                case 2:
                    ProcBorroProducto(producto, prodSuc, productoG, status);
                    break;
                default:
                    break;
            }
            GlobalEntities.SaveChanges();
            Cache.RefrescarCacheProductos(false);
            // Returns the argument, not productoG. On the update path the caller gets the incoming
            // object, while the values were written to the stored row.
            return producto;
        }

        /// <summary>
        /// Removes the resolved product through OrquestadorProductos. When none was found, it only
        /// logs and sets status.Estado so the caller can see the delete did not happen.
        /// </summary>
        private static void ProcBorroProducto(Producto producto, string prodSuc, Producto productoG, StatusSucursalesProductos status) {
            if (productoG != null) {
                status.Log += h.bu(-2082098997) + Environment.NewLine;
                new OrquestadorProductos().EliminarProducto(productoG);
            }
            else {
                status.Log += h.bu(-2082099054) + Environment.NewLine;
                status.Estado = h.bu(-2082099016);
            }
        }

        /// <summary>
        /// Copies the incoming product onto the stored one and resolves its related rows by SucId.
        /// A relation whose SucId is empty or unknown keeps its current value, except the supplier,
        /// which takes whatever the lookup returns.
        /// </summary>
        private static void ProcAsentoOModificoProducto(Producto producto, Producto productoG, bool tieneQueAsentarStock) {
            productoG.prodSucId = producto.prodSucId;
            productoG.descripcion = producto.descripcion;
            productoG.codigo = producto.codigo;
            productoG.precio = producto.precio;
            productoG.precioNeto = producto.precioNeto;
            productoG.iva = producto.iva;
            productoG.costoPromedio = producto.costoPromedio;
            // Clearing idUsuarioAnula reactivates a product that was voided locally whenever an
            // update for it arrives.
            productoG.idUsuarioAnula = null;
            if (!String.IsNullOrEmpty(producto.foto)) {
                // Photos are copied from a folder under Cache.Configuraciones.dropbox into a
                // folder beside the parent of the running assembly's directory. The same file name
                // is used on both ends, and an existing file is overwritten.
                DirectoryInfo sucDi = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                string pathFotosSuc = Path.Combine(sucDi.Parent.FullName, h.bu(-2082099028));
                string pathFotosPadre = Path.Combine(Cache.Configuraciones.dropbox, h.bu(-2082098361));
                string origen = Path.Combine(pathFotosPadre, producto.foto);
                string destino = Path.Combine(pathFotosSuc, producto.foto);
                // The copy happens only when both resolved paths stay inside their folders and the
                // source exists. A foto value such as '..\\x.jpg' is therefore refused while the
                // name is still stored.
                if (EstaDentroDeCarpeta(pathFotosPadre, origen) && EstaDentroDeCarpeta(pathFotosSuc, destino) && File.Exists(origen)) {
                    File.Copy(origen, destino, true);
                }
            }
            productoG.foto = producto.foto;
            // Stock is written only when it survived the origin check in ProcProducto. In that
            // case both stock and StockReal receive the same value.
            if (producto.stock != null && tieneQueAsentarStock) {
                productoG.stock = producto.stock;
                productoG.StockReal = producto.stock;
            }
            productoG.stockMinimo = producto.stockMinimo;
            productoG.shortcutMod = producto.shortcutMod;
            productoG.shortcutKey = producto.shortcutKey;
            productoG.estampado = producto.estampado;
            productoG.anio = producto.anio;
            productoG.temporada = producto.temporada;
            productoG.esProductoPadre = producto.esProductoPadre;
            if (!String.IsNullOrEmpty(producto.prodSucIdProductoPadre)) {
                Producto productoPadre = new OrquestadorProductos().ObtenerProductoCompletoBySucId(producto.prodSucIdProductoPadre, producto.descProductoPadre).Valores;
                if (productoPadre != null) { productoG.idProductoPadre = productoPadre.id; }
            }
            if (!String.IsNullOrEmpty(producto.provSucId)) {
                Proveedor prov = new OrquestadorProveedores().ObtenerProveedor(producto.provSucId).Valores;
                // The supplier is assigned straight from the lookup, so an unknown provSucId can
                // leave the product with a null Proveedor.
                productoG.Proveedor = prov;
            }
            if (!String.IsNullOrEmpty(producto.catSucId)) {
                Categoria catG = new OrquestadorCategorias().ObtenerCategoriaPorSucId(producto.catSucId);
                if (catG != null) {
                    productoG.Categoria = catG;
                }
                else {
                    BaseUtil.LogText(String.Format(h.bu(-2082098314), producto.catSucId), false);
                }
            }
            if (!String.IsNullOrEmpty(producto.talleSucId)) {
                Talle talleG = new OrquestadorTalles().ObtenerTalleBySucId(producto.talleSucId);
                if (talleG != null) { productoG.idTalle = talleG.id; }
            }
            if (!String.IsNullOrEmpty(producto.colSucId)) {
                ElleVex.Entities.Color colorG = new OrquestadorColores().ObtenerColorBySucId(producto.colSucId);
                if (colorG != null) { productoG.idColor = colorG.id; }
            }
            if (!String.IsNullOrEmpty(producto.matSucId)) {
                Material matG = new OrquestadorMateriales().ObtenerMaterialBySucId(producto.matSucId);
                if (matG != null) { productoG.idMaterial = matG.id; }
            }
            // Stamps the product cache date on every update, whether or not any related lookup
            // succeeded.
            OrquestadorParametros.GuardarFechaCache(h.bu(-2082098991));
        }

        /// <summary>
        /// Resolves parent, supplier, category, size, color and material for a brand-new product by
        /// their SucIds, copies the photo under the same path guard, and queues the product for
        /// insert. The insert is not saved here.
        /// </summary>
        private Producto ProcAsentarNuevoProducto(Producto producto, PuntoDeVentaEntities punVenEnt) {
            if (!String.IsNullOrEmpty(producto.prodSucIdProductoPadre)) {
                Producto productoPadre = new OrquestadorProductos().ObtenerProductoCompletoBySucId(producto.prodSucIdProductoPadre, producto.descProductoPadre).Valores;
                if (productoPadre != null) { producto.idProductoPadre = productoPadre.id; }
            }
            if (!String.IsNullOrEmpty(producto.provSucId)) {
                Proveedor prov = new OrquestadorProveedores().ObtenerProveedor(producto.provSucId).Valores;
                producto.Proveedor = prov;
            }
            if (!String.IsNullOrEmpty(producto.catSucId)) {
                Categoria catG = new OrquestadorCategorias().ObtenerCategoriaPorSucId(producto.catSucId);
                if (catG != null) {
                    producto.Categoria = catG;
                }
                else {
                    BaseUtil.LogText(String.Format(h.bu(-2082098314), producto.catSucId), false);
                }
            }
            if (!String.IsNullOrEmpty(producto.foto)) {
                DirectoryInfo sucDi = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                string pathFotosSuc = Path.Combine(sucDi.Parent.FullName, h.bu(-2082099028));
                string pathFotosPadre = Path.Combine(Cache.Configuraciones.dropbox, h.bu(-2082098361));
                string origen = Path.Combine(pathFotosPadre, producto.foto);
                string destino = Path.Combine(pathFotosSuc, producto.foto);
                if (EstaDentroDeCarpeta(pathFotosPadre, origen) && EstaDentroDeCarpeta(pathFotosSuc, destino) && File.Exists(origen)) {
                    File.Copy(origen, destino, true);
                }
            }
            if (!String.IsNullOrEmpty(producto.talleSucId)) {
                Talle talleG = new OrquestadorTalles().ObtenerTalleBySucId(producto.talleSucId);
                if (talleG != null) {
                    producto.idTalle = talleG.id;
                }
            }
            if (!String.IsNullOrEmpty(producto.colSucId)) {
                ElleVex.Entities.Color colorG = new OrquestadorColores().ObtenerColorBySucId(producto.colSucId);
                if (colorG != null) {
                    producto.idColor = colorG.id;
                }
            }
            if (!String.IsNullOrEmpty(producto.matSucId)) {
                Material matG = new OrquestadorMateriales().ObtenerMaterialBySucId(producto.matSucId);
                if (matG != null) {
                    producto.idMaterial = matG.id;
                }
            }
            // The product is only added to the context. ProcProducto saves it, either before the
            // price-list loop or at its own end.
            punVenEnt.AddToProducto(producto);
            return producto;
        }

        /// <summary>
        /// Checks that a path resolves inside a folder, ignoring case. The folder gets exactly one
        /// trailing separator, so 'C:\\fotos\\a.jpg' passes for 'C:\\fotos' while
        /// 'C:\\fotos2\\a.jpg' and 'C:\\fotos\\..\\a.jpg' do not.
        /// </summary>
        private static bool EstaDentroDeCarpeta(string carpeta, string ruta) {
            string carpetaCompleta = Path.GetFullPath(carpeta).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(ruta).StartsWith(carpetaCompleta, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Finds the stored product for an incoming one, or null when no single match is found. A
        /// null result makes ProcProducto add a new product on the upsert codes. opc only changes
        /// what is logged.
        /// </summary>
        private Producto ProcObtenerProducto(Producto producto, string prodSuc, StatusSucursalesProductos status, int opc) {
            PuntoDeVentaEntities punVenEnt = GlobalEntities.Modelo;
            Producto productoG = null;
            // prodSucId is tried first and matches voided products too.
            productoG = punVenEnt.Producto.Where(x => x.prodSucId == producto.prodSucId).FirstOrDefault();

            if (productoG == null) {
                // Without a code, or for a parent product, the first product with the same
                // trimmed, lower-cased description is taken, whether voided or not.
                if (String.IsNullOrEmpty(producto.codigo) || producto.esProductoPadre) {
                    status.Log += h.bu(-2082098722) + Environment.NewLine;
                    productoG = punVenEnt.Producto
                            .Where(x => x.descripcion.Trim().ToLower() == producto.descripcion.Trim().ToLower())
                            .FirstOrDefault();
                }
                else {
                    List<Producto> productosG = punVenEnt.Producto
                            .Where(x => x.codigo == producto.codigo)
                            .ToList();
                    int cantProds = productosG.Count();
                    // A code with exactly one product resolves directly, even when that product is
                    // voided.
                    if (cantProds == 1) {
                        productoG = productosG.FirstOrDefault();
                    }
                    else if (cantProds > 1) {
                        cantProds = productosG.Where(x => x.descripcion.Trim().ToLower() == producto.descripcion.Trim().ToLower())
                            .Where(x => x.descripcion.Trim().ToLower() == producto.descripcion.Trim().ToLower() && x.idUsuarioAnula == null)
                            .Count();
                        if (cantProds == 1) {
                            productoG = productosG.FirstOrDefault(x => x.descripcion.Trim().ToLower() == producto.descripcion.Trim().ToLower() && x.idUsuarioAnula == null);
                        }
                    }

                    if (productoG != null) {
                        status.Log += h.bu(-2082098798) + Environment.NewLine;
                        // A voided match is still returned. The extra log entry appears only when
                        // the call is not a delete.
                        if (productoG.idUsuarioAnula != null && opc != 2) {
                            status.Log += h.bu(-2082098760) + Environment.NewLine;
                        }
                    }
                }
            }


            return productoG;
        }

        private bool DescripcionesSimilares(Producto producto, Producto productoG) {
            if (producto == null || productoG == null) {
                return true;
            }
            string descripcionG = productoG.descripcion.ToLower().Replace(h.bu(-2082098416), String.Empty);
            string descripcion = producto.descripcion.ToLower().Replace(h.bu(-2082098416), String.Empty);
            if (LevenshteinDistance(descripcionG, descripcion) > 1) {
                return false;
            }
            return true;
        }

        #endregion

        #region PROVEEDOR
        /// <summary>
        /// Upserts or removes a supplier matched by provSucId among non-voided rows, then saves and
        /// rebuilds the supplier cache.
        /// </summary>
        public void ProcProveedor(Proveedor proveedor, int opc) {
            PuntoDeVentaEntities punVenEnt = GlobalEntities.Modelo;

            switch (opc) {
                case 0:
                case 1:
                case 3:
                    var proveedorGra = punVenEnt.Proveedor.Where(x => x.provSucId == proveedor.provSucId).Where(x => x.provSucId == proveedor.provSucId && x.fechaAnulado == null).FirstOrDefault();

                    if (proveedorGra == null) {
                        // An unmatched provSucId does not always insert. ProcInsertoProveedor
                        // first tries to adopt an existing supplier by CUIT or name.
                        ProcInsertoProveedor(proveedor, punVenEnt);
                    }
                    else {
                        // Unlike the client update, razonSocial is copied too, because matching
                        // here is by provSucId. A null idCondicionFiscal or idProvincia keeps the
                        // stored reference.
                        proveedorGra.codigoPostal = proveedor.codigoPostal;
                        if (proveedor.idCondicionFiscal != null) {
                            proveedorGra.CondicionFiscalReference.EntityKey = new EntityKey(h.bu(-2082097156), h.bu(-2082097273), proveedor.idCondicionFiscal.Value);
                        }
                        proveedorGra.contacto = proveedor.contacto;
                        proveedorGra.cuit = proveedor.cuit;
                        proveedorGra.direccion = proveedor.direccion;
                        proveedorGra.email = proveedor.email;
                        proveedorGra.fechaAnulado = proveedor.fechaAnulado;
                        proveedorGra.idTipoPago = proveedor.idTipoPago;
                        proveedorGra.idUsuario = proveedor.idUsuario;
                        proveedorGra.localidad = proveedor.localidad;
                        proveedorGra.nombre = proveedor.nombre;
                        if (proveedor.idProvincia != null) {
                            proveedorGra.ProvinciaReference.EntityKey = new EntityKey(h.bu(-2082097272), h.bu(-2082097273), proveedor.idProvincia.Value);
                        }
                        proveedorGra.razonSocial = proveedor.razonSocial;
                        proveedorGra.telefono = proveedor.telefono;
                        proveedorGra.web = proveedor.web;

                        OrquestadorParametros.GuardarFechaCache(h.bu(-2082098408));
                    }
                    break;
                case 2:
                    var proveedorG = punVenEnt.Proveedor.Where(x => x.provSucId == proveedor.provSucId)
                                                       .Where(x => x.provSucId == proveedor.provSucId && x.fechaAnulado == null).FirstOrDefault();

                    // A supplier that is missing or already voided ends the call before
                    // SaveChanges.
                    if (proveedorG == null) { return; }


                    // Removal goes through OrquestadorProveedores, and then the supplier cache
                    // date is stamped.
                    new OrquestadorProveedores().EliminarProveedor(proveedorG);
                    OrquestadorParametros.GuardarFechaCache(h.bu(-2082098408));

                    break;
                default:
                    break;
            }
            GlobalEntities.SaveChanges();
            Cache.RefrescarCacheProveedores(false);
        }

        /// <summary>
        /// Adds a supplier unless one already exists under the same CUIT or, when there is no CUIT,
        /// under the same nombre and razonSocial. An existing match only takes the incoming
        /// provSucId and keeps all its other fields.
        /// </summary>
        private static void ProcInsertoProveedor(Proveedor proveedor, PuntoDeVentaEntities punVenEnt) {
            if (!String.IsNullOrEmpty(proveedor.cuit)) {
                // Existence is tested by CUIT first. A match relinks the stored supplier instead
                // of adding a second row with the same CUIT.
                if (!(new OrquestadorProveedores().ExisteCUITProveedor(proveedor.cuit).Valores)) {
                    if (proveedor.idCondicionFiscal != null) {
                        proveedor.CondicionFiscalReference.EntityKey = new EntityKey(h.bu(-2082097156), h.bu(-2082097273), proveedor.idCondicionFiscal.Value);
                    }
                    if (proveedor.idProvincia != null) {
                        proveedor.ProvinciaReference.EntityKey = new EntityKey(h.bu(-2082097272), h.bu(-2082097273), proveedor.idProvincia.Value);
                    }
                    punVenEnt.AddToProveedor(proveedor);
                }
                else {
                    Proveedor proveedorG = new OrquestadorProveedores().ObtenerProveedorByCUIT(proveedor.cuit);
                    if (proveedorG != null) {
                        proveedorG.provSucId = proveedor.provSucId;
                    }
                }
            }
            else {
                // Without a CUIT, the fallback match uses nombre together with razonSocial.
                Proveedor proveedorG = new OrquestadorProveedores().ObtenerProveedorByNombre(proveedor.nombre, proveedor.razonSocial);
                if (proveedorG != null) {
                    proveedorG.provSucId = proveedor.provSucId;
                }
                else {
                    if (proveedor.idCondicionFiscal != null) {
                        proveedor.CondicionFiscalReference.EntityKey = new EntityKey(h.bu(-2082097156), h.bu(-2082097273), proveedor.idCondicionFiscal.Value);
                    }
                    if (proveedor.idProvincia != null) {
                        proveedor.ProvinciaReference.EntityKey = new EntityKey(h.bu(-2082097272), h.bu(-2082097273), proveedor.idProvincia.Value);
                    }
                    punVenEnt.AddToProveedor(proveedor);
                }
            }
            // The cache date is stamped on every path, including a relink that changed only
            // provSucId.
            OrquestadorParametros.GuardarFechaCache(h.bu(-2082098408));
        }
        #endregion

        #region FACTURA

        /// <summary>
        /// Code 0 records a purchase invoice after resolving its supplier, invoice type and line
        /// products. Code 2 deletes the stored invoice and its purchase lines. Any exception is
        /// logged and swallowed, and the save then does not run.
        /// </summary>
        public void ProcFacturaCompra(FacturaCompraVO factura, int opc) {
            PuntoDeVentaEntities punVenEnt = GlobalEntities.Modelo;
            try {
                switch (opc) {
                    case 0:
                        OrquestadorCompra orquestadorCompra = new OrquestadorCompra();
                        OrquestadorProductos oProd = new OrquestadorProductos();
                        factura.Proveedor = new OrquestadorProveedores().ObtenerProveedor(factura.provSucId).Valores;
                        factura.TipoFactura = new OrquestadorFacturacion().ObtenerTipoFactura(factura.IdTipoFactura).Valores;
                        // Nothing is recorded unless the supplier and invoice type both resolve
                        // and at least one product line exists.
                        if (factura.Proveedor != null && factura.TipoFactura != null && factura.Productos != null && factura.Productos.Count > 0) {
                            foreach (IngresoProductoVO ipvo in factura.Productos) {
                                // Each line's product is resolved from its prodSucId and
                                // description. Lines that fail to resolve keep a null Producto and
                                // stay in the list.
                                ipvo.Producto = oProd.ObtenerProductoCompletoBySucId(ipvo.prodSucId, ipvo.descripcion).Valores;
                            }
                            // The invoice is passed on when at least one line resolved. For
                            // example, three lines with one resolved product are still handed to
                            // IngresarFacturaCompra.
                            if (factura.Productos.Where(x => x.Producto != null).Count() > 0) {
                                orquestadorCompra.IngresarFacturaCompra(factura, null, true);
                            }
                        }
                        break;
                    case 2:
                        // The invoice is loaded with an eager-loaded navigation path and matched
                        // by facCSucId. An unknown key returns before SaveChanges.
                        var facCompra = punVenEnt.FacturaCompra.Include(h.bu(-2082098372)).Where(x => x.facCSucId == factura.facCSucId).FirstOrDefault();
                        if (facCompra == null) { return; }

                        // Purchase lines are marked for deletion before their invoice, so the
                        // invoice is never removed while lines still point at it.
                        foreach (Compra compra in facCompra.Compra) {
                            punVenEnt.DeleteObject(compra);
                        }

                        punVenEnt.DeleteObject(facCompra);
                        break;
                    default:
                        break;
                }

                GlobalEntities.SaveChanges();
            }
            catch (Exception ex) {
                BaseUtil.LogText(h.bu(-2082098399), true);
                BaseUtil.LogException(ex, true);
            }
        }
        #endregion

        #region STOCK

        /// <summary>
        /// Subtracts transferred units from a local product. It logs through
        /// BaseUtil.LogEnDropboxSucursal and stops when no product matches.
        /// </summary>
        public void ProcTransferenciaStock(TransferenciaProdVO producto, string strEsMaquinaDelPadre, string strProdIdSuc) {
            PuntoDeVentaEntities entities = GlobalEntities.Modelo;
            // An active product with the same prodSucId is tried first.
            Producto productoBase = entities.Producto.Where(x => x.prodSucId == producto.prodSucId && x.idUsuarioAnula == null).FirstOrDefault();

            if (productoBase == null) {
                // Fallback by trimmed, lower-cased description for code-less or parent products.
                // Only active rows are considered here.
                if (String.IsNullOrEmpty(producto.codigo) || producto.esProductoPadre) {
                    productoBase = entities.Producto.Where(x => x.descripcion.Trim().ToLower() == producto.prod.Trim().ToLower())
                                .Where(x => x.descripcion.Trim().ToLower() == producto.prod.Trim().ToLower() && x.idUsuarioAnula == null)
                                .FirstOrDefault();
                }
                else {
                    productoBase = entities.Producto.Where(x => x.codigo == producto.codigo)
                                .Where(x => x.codigo == producto.codigo && x.idUsuarioAnula == null)
                                .FirstOrDefault();
                    // When no active product has the code, any product with that code is taken,
                    // including a voided one, which is reactivated below.
                    if (productoBase == null) {
                        productoBase = entities.Producto.Where(x => x.codigo == producto.codigo).FirstOrDefault();
                    }
                }
            }
            if (productoBase == null) {
                BaseUtil.LogEnDropboxSucursal(String.Format(h.bu(-2082098229), producto.codigo, producto.nombreProducto), strEsMaquinaDelPadre);
                return;
            }
            // A product with no stock starts from stockInicialTransferencia when one was sent, or
            // from 0 otherwise. It is saved before the subtraction.
            if (productoBase.stock == null) {
                if (producto.stockInicialTransferencia != null) {
                    productoBase.stock = producto.stockInicialTransferencia;
                }
                else {
                    productoBase.stock = 0;
                }
                GlobalEntities.SaveChanges();
            }
            // A voided product is reactivated and saved before its stock changes.
            if (productoBase.idUsuarioAnula != null) {
                productoBase.idUsuarioAnula = null;
                GlobalEntities.SaveChanges();
            }
            // There is no lower bound: stock 10 with cantidad 3 gives 7, and stock 2 with cantidad
            // 5 gives -3.
            decimal resto = productoBase.stock.Value - producto.cantidad;
            // StockReal is set to the result before the decrease is recorded through
            // AsentarDisminucionTransferenciaItem, and stock only after it. The recorder therefore
            // runs while stock still holds the previous value.
            productoBase.StockReal = resto;
            new OrquestadorStock().AsentarDisminucionTransferenciaItem(productoBase, producto.cantidad);
            productoBase.stock = resto;
            GlobalEntities.SaveChanges();
        }

        /// <summary>
        /// Adds received transfer units to a local product using the same product lookup as
        /// ProcTransferenciaStock. tempStr is only the log target used when no product matches.
        /// </summary>
        public void ProcTransferenciaStockCoordinada(TransferenciaProdVO producto, string tempStr, string aTempDestino) {
            PuntoDeVentaEntities entities = GlobalEntities.Modelo;
            Producto productoBase = entities.Producto.Where(x => x.prodSucId == producto.prodSucId && x.idUsuarioAnula == null).FirstOrDefault();

            if (productoBase == null) {
                if (String.IsNullOrEmpty(producto.codigo) || producto.esProductoPadre) {
                    productoBase = entities.Producto.Where(x => x.descripcion.Trim().ToLower() == producto.prod.Trim().ToLower())
                                .Where(x => x.descripcion.Trim().ToLower() == producto.prod.Trim().ToLower() && x.idUsuarioAnula == null)
                                .FirstOrDefault();
                }
                else {
                    productoBase = entities.Producto.Where(x => x.codigo == producto.codigo)
                                .Where(x => x.codigo == producto.codigo && x.idUsuarioAnula == null)
                                .FirstOrDefault();
                    if (productoBase == null) {
                        productoBase = entities.Producto.Where(x => x.codigo == producto.codigo).FirstOrDefault();
                    }
                }
            }
            if (productoBase == null) {
                BaseUtil.LogEnDropboxSucursal(String.Format(h.bu(-2082098229), producto.codigo, producto.nombreProducto), tempStr);
                return;
            }
            // Here reactivation runs before the null-stock check, and a null stock always starts
            // at 0, with no initial transfer value used.
            if (productoBase.idUsuarioAnula != null) {
                productoBase.idUsuarioAnula = null;
                GlobalEntities.SaveChanges();
            }
            if (productoBase.stock == null) {
                productoBase.stock = 0;
                GlobalEntities.SaveChanges();
            }
            // For example, stock 10 plus cantidad 3 gives 13.
            decimal resto = productoBase.stock.Value + producto.cantidad;
            // The stock recorder receives the resulting total, 13 in the example, so the returned
            // movement's cantidad is then overwritten with the units actually received, 3.
            StockProducto sp = new OrquestadorStock().IngresarAumentoControlStock(productoBase, resto, h.bu(-2082098634));
            sp.cantidad = producto.cantidad;
            productoBase.stock = resto;
            GlobalEntities.SaveChanges();
        }

        #endregion

        #region Funciones auxiliares

        /// <summary>
        /// Returns a case-insensitive edit distance that also counts swapping two adjacent
        /// characters as one step. For example, 'abc' and 'acb' give 1. A null string counts as
        /// empty.
        /// </summary>
        public int LevenshteinDistance(string first, string second) {
            // Equal strings, ignoring case, return 0 right away.
            if (first != null && second != null && first.ToLower().Equals(second.ToLower())) { return 0; }
            // When either side is null or empty, the result is the other side's length, so null
            // and 'abc' give 3 and two nulls give 0.
            if (String.IsNullOrEmpty(first) || String.IsNullOrEmpty(second)) {
                return (first ?? String.Empty).Length + (second ?? String.Empty).Length;
            }
            // Swapping puts the shorter string in first, so the containment shortcut below checks
            // the right direction.
            if (first.Length > second.Length) {
                string temp = first;
                first = second;
                second = temp;
            }
            // If the shorter string appears inside the longer one, the distance is just the number
            // of extra characters. For example, 'rem' in 'remera' gives 3.
            if (second.ToLower().Contains(first.ToLower())) { return second.Length - first.Length; }
            int m = first.Length;
            int n = second.Length;
            // d[i,j] holds the distance between the first i characters of first and the first j
            // characters of second. Row 0 and column 0 are seeded with 0..m and 0..n.
            int[,] d = new int[m + 1, n + 1];
            for (int i = 0; i <= d.GetUpperBound(0); i++) {
                d[i, 0] = i;
            }
            for (int j = 0; j <= d.GetUpperBound(1); j++) {
                d[0, j] = j;
            }
            for (int i = 1; i <= d.GetUpperBound(0); i++) {
                int jMenos1 = i - 1;
                int jMenos2 = i - 2;

                for (int j = 1; j <= d.GetUpperBound(1); j++) {
                    int iMenos1 = j - 1;
                    int iMenos2 = j - 2;
                    // Cost 0 when the current characters match ignoring case, otherwise 1.
                    int cost = (first.ToLower()[jMenos1] == second.ToLower()[iMenos1]) ? 0 : 1;
                    int m1 = d[jMenos1, j] + 1;
                    int m2 = d[i, iMenos1] + 1;
                    int m3 = d[jMenos1, iMenos1] + cost;
                    // Takes the cheapest of deletion (m1), insertion (m2) and substitution or
                    // match (m3).
                    d[i, j] = ((m1 <= m2) && (m1 <= m3)) ? m1 : ((m2 <= m3) ? m2 : m3);
                    // When the last two characters appear swapped between the strings, a
                    // transposition from d[i-2,j-2] is also allowed.
                    if ((i > 1) && (j > 1) && (first.ToLower()[jMenos1] == second.ToLower()[iMenos2]) && (first.ToLower()[jMenos2] == second.ToLower()[iMenos1])) {
                        d[i, j] = Math.Min(d[i, j], d[jMenos2, iMenos2] + cost);
                    }
                }
            }
            // The bottom-right cell holds the distance for the full strings.
            return d[d.GetUpperBound(0), d.GetUpperBound(1)];
        }
        #endregion

        #region Factura

        /// <summary>
        /// Voids this branch's copy of an invoice that another branch voided: the one with its
        /// number and type, when there is one.
        /// </summary>
        public void AnularFactura(FacturaVO factura) {
            // Matches on number and invoice type id and voids only the first match. Nothing is
            // saved in this method unless AnularFactura does so.
            Factura local = GlobalEntities.Modelo.Factura.FirstOrDefault(f => f.numero == factura.numero && f.TipoFactura.id == factura.idTipoFactura);
            if (local != null)
                new OrquestadorFacturacion().AnularFactura(local.id);
        }

        #endregion

        #region Caja
        /// <summary>
        /// Records a movement in the main cash box. The main box is opened first if none is open,
        /// and the movement's balance is computed from the current main-box balance.
        /// </summary>
        public void ProcCajaGrande(Caja caja) {
            var o = new OrquestadorCaja();
            // The user is looked up by name. When no user is found, the opening record gets
            // idUsuario 0, and the movement keeps the idUsuario and identificador it arrived with.
            var u = new OrquestadorUsuarios().ObtenerUsuario(caja.nombreUsuario);
            if (!o.EstaCajaGrandeAbierta()) {
                // The opening record gets a new Guid, the current time and the CajaGrande type.
                Caja cajaGrande = new Caja {
                    descripcion = h.bu(-2082098654),
                    identificador = Guid.NewGuid(),
                    fecha = DateTime.Now,
                    cajaGrande = true,
                    TipoCaja = GlobalEntities.Modelo.TipoCaja.Where(x => x.id == (int)TipoCajaEnum.CajaGrande).FirstOrDefault(),
                    idUsuario = u != null ? u.id : 0,
                    nombreUsuario = caja.nombreUsuario
                };

                GlobalEntities.Modelo.AddToCaja(cajaGrande);
                // The new main box is saved before the movement is built, so the identifier and
                // balance lookups below run after it is stored.
                GlobalEntities.SaveChanges();
            }

            // The incoming movement is always marked as a main-box entry and dated now, replacing
            // any date it carried.
            caja.cajaGrande = true;
            caja.fecha = DateTime.Now;
            // The type is resolved from idTipoCaja, and the same id selects the balance rule in
            // the switch below.
            caja.TipoCaja = GlobalEntities.Modelo.TipoCaja.Where(x => x.id == caja.idTipoCaja).FirstOrDefault();

            if (u != null) {
                caja.idUsuario = u.id;
                // The identifier comes from ObtenerIdentificadorGrande for the found user, which
                // ties the movement to that main-box identifier.
                caja.identificador = o.ObtenerIdentificadorGrande(u.id);
            }

            // Ingreso adds to the current balance and Egreso subtracts. For example, balance 1000
            // and monto 200 give 1200 or 800. Any other type keeps the incoming saldo.
            switch (caja.idTipoCaja) {
                case (int)TipoCajaEnum.Ingreso:
                    caja.saldo = o.ObtenerSaldoCajaGrande() + caja.monto;
                    break;
                case (int)TipoCajaEnum.Egreso:
                    caja.saldo = o.ObtenerSaldoCajaGrande() - caja.monto;
                    break;
            }

            // The movement is added and saved last, after its saldo has been computed.
            GlobalEntities.Modelo.AddToCaja(caja);
            GlobalEntities.SaveChanges();
        }
        #endregion
    }
}
