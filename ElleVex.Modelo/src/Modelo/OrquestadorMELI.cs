/*
 * Coordinates the program's work with Mercado Libre. It signs in, turns local products into
 * listings and uploads them with their photos, keeps one MELIPUBLICACION row per listing and one
 * MELIPublicacionVenta row per order, and changes listing status on both sides. Session state
 * lives in the static Cache (token, user, categories, header/footer, favorite photos and a
 * uri-to-id photo map), so Authorize must run before any method that reads Cache.MELIToken or
 * Cache.MELIUser, and LogOut clears them. Upload links only photos that already carry an id, so
 * the photos that get linked are the ones UploadFotos handled beforehand. ActualizarVentas and
 * EvaluarSincronicidadPublicacion pull MELI's data back into the local tables, with estado 1, 2
 * and 3 read as active, paused and finalized, and 5 hiding a row from ObtenerPublicaciones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVex.Entities;
using ElleVex.Modelo.Entities;
using System.Data;
using Dapper;
using System.Data.SqlClient;
using BaseLibrary.MELI;
using ElleVex.Modelo.Enums;
using System.IO;
using System.Dynamic;
using Newtonsoft.Json;
using RestSharp;
using System.Net;
using BaseLibrary;

namespace ElleVex.Modelo
{
    public class OrquestadorMELI : OrquestadorBase
    {
        #region Campos
        /// <summary>
        /// Authorize reads the token and the current user from this same instance right after
        /// authorizing with it.
        /// </summary>
        private MELIAuthentication _auth = new MELIAuthentication();
        /// <summary>
        /// Listings kept in memory for this instance only. AddListingInterno appends fetched ones
        /// and GetListingInterno returns the first match by id, so adding the same id twice keeps
        /// both copies but only the first is ever found.
        /// </summary>
        private List<Listing> _listings = new List<Listing>();
        #endregion

        #region Autenticación
        /// <summary>
        /// Captures Global.Usuario once, at construction. GuardarPublicacion stores this user's id
        /// on each new row, so reassigning Global.Usuario later does not reach an existing
        /// instance.
        /// </summary>
        public OrquestadorMELI()
        {
            Usuario = Global.Usuario;
        }

        public string GetAuthenticationUrl()
        {
            return _auth.GetAuthenticationUrl();
        }

        /// <summary>
        /// Exchanges the code returned after sign-in, then stores the token and the current user in
        /// Cache. The upload, search, order and status calls in this class read them from there.
        /// GetMyUser runs only after _auth has authorized.
        /// </summary>
        public void Authorize(string code)
        {
            _auth.Authorize(code);
            Cache.MELIToken = _auth.AuthorizationToken;
            Cache.MELIUser = _auth.GetMyUser();
        }
        #endregion

        #region HeaderFooter
        /// <summary>
        /// Loads the header/footer once per process: the file is read only while the cache is
        /// empty. A null result falls back to an empty MELIHTML, so CargarHeaderFooter can
        /// dereference the cache without a null check.
        /// </summary>
        public void InicializarHeaderFooter()
        {
            if (Cache.MELIHeaderFooter == null)
            {
                Cache.MELIHeaderFooter = BaseUtil.GetJSONDecryptedValueFromFile<MELIHTML>("MELIHeaderFooter.ejson");
            }

            if (Cache.MELIHeaderFooter == null)
            {
                Cache.MELIHeaderFooter = new MELIHTML();
            }
        }

        /// <summary>
        /// Fills an empty description with the header and footer. It strips only the exact
        /// uppercase &lt;HTML&gt;&lt;BODY&gt; and &lt;/BODY&gt;&lt;/HTML&gt; wrappers and puts four
        /// line breaks between the two parts. Example: header
        /// "&lt;HTML&gt;&lt;BODY&gt;Hola&lt;/BODY&gt;&lt;/HTML&gt;" and footer "Chau" give
        /// "Hola&lt;br /&gt;&lt;br /&gt;&lt;br /&gt;&lt;br /&gt;Chau". A description the user
        /// already wrote is left as is, and nothing happens unless both parts are set.
        /// Cache.MELIHeaderFooter must be non-null, which InicializarHeaderFooter ensures.
        /// </summary>
        public void CargarHeaderFooter(ProductoVO producto)
        {
            if (String.IsNullOrEmpty(producto.MELIHTMLDescription) 
                && Cache.MELIHeaderFooter.Header != null
                && Cache.MELIHeaderFooter.Footer != null)
            {
                producto.MELIHTMLDescription = String.Format("{0}<br /><br /><br /><br />{1}",
                    Cache.MELIHeaderFooter.Header.Replace("<HTML><BODY>", "").Replace("</BODY></HTML>", ""),
                    Cache.MELIHeaderFooter.Footer.Replace("<HTML><BODY>", "").Replace("</BODY></HTML>", ""));
            }
        }

        /// <summary>
        /// Writes the cached header/footer back to the same encrypted file that
        /// InicializarHeaderFooter reads.
        /// </summary>
        public void GuardarHeaderFooter()
        {
            BaseUtil.SaveJSONEncryptedValueToFile("MELIHeaderFooter.ejson", Cache.MELIHeaderFooter);
        }
        #endregion

        #region Favoritos
        public void GuardarFotosFavoritas()
        {
            BaseUtil.SaveJSONEncryptedValueToFile("MELIFavoritasFotos.ejson", Cache.MELIFotosFavoritas);
        }

        public void GuardarCategoriasFavoritas()
        {
            BaseUtil.SaveJSONEncryptedValueToFile("MELIFavoritas.ejson", Cache.MELICategoriasFavoritas);
        }

        /// <summary>
        /// Uses the same load-once pattern as the header/footer, for both favorite lists.
        /// YaExisteConID consults favorites and GuardarIDFotoFavorita updates them only when these
        /// lists are non-null; without this call both skip the favorites.
        /// </summary>
        public void InicializarFavoritos()
        {
            if (Cache.MELICategoriasFavoritas == null)
            {
                Cache.MELICategoriasFavoritas = BaseUtil.GetJSONDecryptedValueFromFile<List<Category>>("MELIFavoritas.ejson");
            }

            if (Cache.MELICategoriasFavoritas == null)
            {
                Cache.MELICategoriasFavoritas = new List<Category>();
            }

            if (Cache.MELIFotosFavoritas == null)
            {
                Cache.MELIFotosFavoritas = BaseUtil.GetJSONDecryptedValueFromFile<List<Picture>>("MELIFavoritasFotos.ejson");
            }

            if (Cache.MELIFotosFavoritas == null)
            {
                Cache.MELIFotosFavoritas = new List<Picture>();
            }
        }
        #endregion
        #region Carga y validación de publicaciones
        /// <summary>
        /// True when any product still lacks a category; SetItemCategoryFromSearch or SetCategory
        /// fill it in.
        /// </summary>
        public bool HayProductosSinCategoria(IEnumerable<ProductoVO> productos)
        {
            return productos.Where(p => p.MELICategory == null).Any();
        }

        /// <summary>
        /// Flags any product that would produce an invalid listing: a quantity of zero or less, a
        /// missing or non-positive price, or no listing type. TranslateToListing casts cantidad to
        /// uint and reads MELIListingType.id, and GetListingPrice reads precio.Value; all of these
        /// assume the values are present.
        /// </summary>
        public bool HayProductoSinCantidadPrecioTipoPublicacion(IEnumerable<ProductoVO> productos)
        {
            return productos.Where(p => p.cantidad <= 0 || p.precio == null || p.precio <= 0 || p.MELIListingType == null).Any();
        }

        /// <summary>
        /// Returns free listings with more than one unit. MELIListingType must be non-null for
        /// every product, so this belongs after HayProductoSinCantidadPrecioTipoPublicacion returns
        /// false. The query is lazy and runs again on each enumeration, so enumerating it after
        /// CorregirPublicacionesGratuitas yields nothing.
        /// </summary>
        public IEnumerable<ProductoVO> PublicacionesGratuitasNoValidas(IEnumerable<ProductoVO> productos)
        {
            return productos.Where(p => p.MELIListingType.id == "free" && p.cantidad > 1);
        }

        /// <summary>
        /// Caps each given product at one unit; for example, a free listing with cantidad 3 becomes
        /// 1.
        /// </summary>
        public void CorregirPublicacionesGratuitas(IEnumerable<ProductoVO> gratuitasError)
        {
            foreach (var p in gratuitasError)
            {
                p.cantidad = 1;
            }
        }

        /// <summary>
        /// Returns products whose category offers sizes or colors (as SetCategory filled
        /// MELIAvailableTalles or MELIAvailableColores) but have none chosen. A null or empty list
        /// means no choice is needed.
        /// </summary>
        public IEnumerable<ProductoVO> ProductoSinTalleColor(IEnumerable<ProductoVO> productos)
        {
            return productos.Where(p =>
                (p.MELIAvailableTalles != null && p.MELIAvailableTalles.Count() > 0 && p.MELITalle == null)
                ||
                (p.MELIAvailableColores != null && p.MELIAvailableColores.Count() > 0 && p.MELIColor == null));
        }

        /// <summary>
        /// Publishes one product and records the outcome in MELIObservaciones instead of throwing:
        /// the OK text with the new id on success, or "Error: " plus the message on any exception,
        /// which is also logged. The steps run in order: build the listing, upload it, insert the
        /// local row, copy the id and permalink onto the product, link the photos that already hold
        /// an id, then save those ids on the row. If a step after the insert fails, the row stays
        /// and the product shows the error.
        /// </summary>
        public void Upload(ProductoVO producto)
        {
            try
            {
                Listing listing = Listing.Upload(Cache.MELIToken.access_token, TranslateToListing(producto));
                //Guardar en la tabla de publicaciones
                GuardarPublicacion(listing, producto);
                //Acá actualizar el ID que tendrá la publicación
                producto.MELIListingId = listing.id;
                producto.MELIListingPermalink = listing.permalink;
                producto.MELIObservaciones = String.Format("OK. Id publicación: {0}", listing.id);

                //Antes de asociar las fotos le digo si alguna de las fotos ya viene con ID
                listing.pictures = producto.MELIFotos.ToArray();

                //Ahora vinculamos a la publicación las fotos que ya tienen ID
                foreach (Picture foto in producto.MELIFotos)
                {
                    if (!String.IsNullOrEmpty(foto.id))
                    {
                        // Only photos with an id get linked. A photo that neither UploadFotos nor
                        // YaExisteConID gave an id is skipped here and in AsociarFotos.
                        foto.LinkToListing(Cache.MELIToken.access_token, listing.id, foto.id);
                    }
                }

                // AsociarFotos reads listing.pictures, which was set just above to the product's
                // photos, not to what the API returned.
                AsociarFotos(listing);
            }
            catch (Exception ex)
            {
                producto.MELIObservaciones = String.Format("Error: {0}", ex.Message);
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Copies an uploaded photo's id onto the favorite with the same uri and rewrites the whole
        /// favorites file. A photo that is not already a favorite is not added. Nothing happens
        /// before InicializarFavoritos has filled the list.
        /// </summary>
        public void GuardarIDFotoFavorita(Picture foto)
        {
            if (Cache.MELIFotosFavoritas == null)
                return;

            Picture picture = Cache.MELIFotosFavoritas.Where(f => f.uri == foto.uri).FirstOrDefault();

            if (picture != null)
            {
                picture.id = foto.id;
                BaseUtil.SaveJSONEncryptedValueToFile("MELIFavoritasFotos.ejson", Cache.MELIFotosFavoritas);
            }
        }

        /// <summary>
        /// Uploads each product photo that has no known id, reading its bytes from the photo's
        /// local path. Each photo has its own try/catch, so a failed read or upload is logged and
        /// the loop moves on. That photo keeps no id and is later skipped by Upload and
        /// AsociarFotos.
        /// </summary>
        public void UploadFotos(ProductoVO producto)
        {
            if (Cache.MELIFotosIDs == null)
            {
                // Created on first use. Because the map lives in Cache, ids found here survive a
                // reload of the product's photos during the session.
                Cache.MELIFotosIDs = new Dictionary<Uri, string>();
            }

            //Ahora subimos las fotos que no tengan ID
            foreach (Picture foto in producto.MELIFotos)
            {
                //Nos fijamos si existe la foto en servidor
                try
                {
                    //Si ya existe, no volvemos a subir
                    if (YaExisteConID(foto))
                    {
                        // YaExisteConID may have copied a known id onto the photo, so a skipped
                        // photo is still ready to link.
                        continue;
                    }

                    // The MIME type comes from the file extension: "foto.jpg" gives "image/jpg"
                    // and "a.png" gives "image/png".
                    foto.Upload(Cache.MELIToken.access_token,
                        File.ReadAllBytes(foto.uri.LocalPath),
                        String.Format("image/{0}", Path.GetExtension(foto.fileName).Replace(".", "")));
                    //Acá tengo que poder guardar el Id de la foto
                    if (!String.IsNullOrEmpty(foto.id))
                    {
                        //Esto lo hacemos por si más adelante el usuario quiere cambiar las fotos. 
                        //En ese caso se vuelven a cargar y no tenemos los IDs.
                        //Nunca hay que borrar uno de estos IDs una vez que se guardan.
                        //Para estar lo más seguro posible, dejamos que siempre se actualicen, pero no que se borren.
                        if (!Cache.MELIFotosIDs.ContainsKey(foto.uri))
                        {
                            // The first id stored for a uri is kept; a later upload of the same
                            // uri does not replace it.
                            Cache.MELIFotosIDs.Add(foto.uri, foto.id);
                        }

                        //También cada vez que se sube una foto correctamente, la agregamos a la lista de 
                        //fotos favoritas
                        GuardarIDFotoFavorita(foto);
                    }
                }
                catch (Exception ex)
                {
                    BaseUtil.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Busca la categoria más acertada en Mercado Libre para un producto determinado
        /// Si no encuentra la categoria, devuelve la cadena vacía
        /// </summary>
        /// <param name="descripcion">La descripción del producto</param>
        /// <returns>El ID de la categoría o una cadena vacía si no encuentra uno válido</returns>
        public string BuscarCategoriaMELI(string descripcion)
        {
            return Search.GetItemCategory(Cache.MELIUser.site_id, descripcion);
        }

        /// <summary>
        /// Only categories whose attribute_types is exactly "variations" get size and color
        /// handling in SetCategory.
        /// </summary>
        private Boolean HayVariaciones(Category category)
        {
            return category.attribute_types == "variations";
        }

        /// <summary>
        /// Asks MELI for the fees for this price and listing type and stores them as display
        /// strings. precio must have a value and MELIListingType must be set, or this throws. Each
        /// amount is placed after "$" using the current culture's default formatting.
        /// </summary>
        public void GetListingPrice(ProductoVO producto)
        {
            ListingPrice listPrice = Listing.GetListingPrice(Cache.MELIUser.site_id, producto.precio.Value, producto.MELIListingType.id);
            producto.MELICostoPublicacion = "$" + listPrice.listing_fee_amount;
            producto.MELICostoVenta = "$" + listPrice.sale_fee_amount;
        }

        /// <summary>
        /// Setea el CategoryID de un producto del API de MELI, obteniéndolo del buscador
        /// </summary>
        /// <param name="producto">El producto a setear</param>
        public void SetItemCategoryFromSearch(ProductoVO producto)
        {
            // A product that already has a category keeps it. An empty search result also leaves
            // the category unset, so HayProductosSinCategoria still reports that product.
            if (producto.MELICategory != null)
                return;
            string categoryID = Search.GetItemCategory(Cache.MELIUser.site_id, producto.descripcion);
            if (!String.IsNullOrEmpty(categoryID))
            {
                SetCategory(producto, categoryID);
            }
        }

        public bool HayProductosSinDescripcion(IEnumerable<ProductoVO> productos)
        {
            return productos.Where(p => String.IsNullOrEmpty(p.MELIHTMLDescription)).Any();
        }

        public bool HayProductosSinFoto(IEnumerable<ProductoVO> productos)
        {
            return productos.Where(p => p.MELIFotosFalta).Any();
        }

        /// <summary>
        /// Looks up the category through Cache and asks MELI which listing types the signed-in user
        /// can use in it.
        /// </summary>
        public IEnumerable<ListingType> GetAvailableListingTypes(string category_id)
        {
            return Cache.GetMELICategory(category_id).GetAvailableListingTypes(Cache.MELIToken.access_token);
        }

        /// <summary>
        /// Returns fixed choices for relisting without any API call. Relist sends the chosen id as
        /// listing_type_id, so these ids go to MELI unchanged.
        /// </summary>
        public IEnumerable<ListingType> GetAvailableListingTypesRelist()
        {
            return new List<ListingType>
                {
                    new ListingType { id = "silver", name = "Plata" },
                    new ListingType { id = "gold", name = "Oro" },
                    new ListingType { id = "gold_premium", name = "Oro Premium" }
                };
        }

        /// <summary>
        /// Establece la categoría del producto
        /// </summary>
        /// <param name="producto">El producto a setear</param>
        /// <param name="MELICategoryId">El ID de la categoría MELI</param>
        public void SetCategory(ProductoVO producto, string MELICategoryId)
        {
            Category category = Cache.GetMELICategory(MELICategoryId);
            producto.MELICategory = category;
            producto.CategoriaDesc = category.GetPathDescription();
            producto.CategoriaDescShort = category.GetPathDescription(1);
            producto.MELIAvailableListingTypes = category.GetAvailableListingTypes(Cache.MELIToken.access_token);

            // Size and color choices are cleared first, so switching to a category without
            // variations leaves no stale values for TranslateToListing to send.
            producto.MELIAvailableTalles = null;
            producto.MELIAvailableColores = null;
            producto.MELITalle = null;
            producto.MELIColor = null;

            if (HayVariaciones(category))
            {
                // Attributes are loaded from MELI only when the category has none loaded yet.
                if (category.attributes == null || category.attributes.Count == 0)
                {
                    category.LoadAttributes();
                }
                // Only a size attribute that is both required and allowed in variations counts,
                // and the first match is used; the color lookup below follows the same rule.
                // TranslateToListing applies these filters again to pick the attribute ids it
                // pairs with the value ids chosen here.
                BaseLibrary.MELI.Attribute t = category.attributes.Where(a => a.type == "size" && a.tags.required && a.tags.allow_variations).FirstOrDefault();
                BaseLibrary.MELI.Attribute c = category.attributes.Where(a => a.type == "color" && a.tags.required && a.tags.allow_variations).FirstOrDefault();

                producto.MELIAvailableTalles = t != null ? t.values : null;
                // Colors are offered sorted by name; sizes keep MELI's order.
                producto.MELIAvailableColores = c != null ? c.values
                                                            .OrderBy(c1 => c1.name) : null;

                // The product's own size is matched to a MELI value by name, ignoring case: Talle
                // "M" picks the value named "m". No match leaves MELITalle null, which
                // ProductoSinTalleColor then reports.
                if (producto.Talle != null && t != null)
                {
                    //Si no exite el talle del producto dentro de los talles disponibles para MELI, queda en blanco
                    Value talleMELI = producto.MELIAvailableTalles.Where(t1 => t1.name.ToLower() == producto.Talle.descripcion.ToLower()).FirstOrDefault();
                    if (talleMELI != null)
                        producto.MELITalle = talleMELI;
                }

                if (producto.Color != null && c != null)
                {
                    // Uses the same case-insensitive name match for the color.
                    Value colorMELI = producto.MELIAvailableColores.Where(c1 => c1.name.ToLower() == producto.Color.descripcion.ToLower()).FirstOrDefault();
                    if (colorMELI != null)
                        producto.MELIColor = colorMELI;
                }
            }
        }

        /// <summary>
        /// Finds an id for a photo without uploading it. It checks, in order, the photo itself, the
        /// session's uri map and the saved favorites. When either cache has the id, the id is
        /// copied onto the photo so later steps see it. Returns false only when all three lack it.
        /// </summary>
        private bool YaExisteConID(Picture foto)
        {
            if (!String.IsNullOrEmpty(foto.id))
            {
                return true;
            }

            if (Cache.MELIFotosIDs != null)
            {
                if (Cache.MELIFotosIDs.ContainsKey(foto.uri))
                {
                    foto.id = Cache.MELIFotosIDs[foto.uri];
                    return true;
                }
            }
            //Ahora busco esta foto en el listado de favoritas
            if (Cache.MELIFotosFavoritas != null)
            {
                Picture picture = Cache.MELIFotosFavoritas.Where(f => f.uri == foto.uri).FirstOrDefault();

                if (picture != null && !String.IsNullOrEmpty(picture.id))
                {
                    foto.id = picture.id;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Traduce un producto en su posible publicación MELi (persistida o no)
        /// </summary>
        private Listing TranslateToListing(ProductoVO producto)
        {
            // Builds the listing sent to MELI: the title from descripcion, the description from
            // the HTML description, a fixed buy-it-now mode, new condition and ARS currency.
            // cantidad is cast to uint, so it is expected to be positive, as
            // HayProductoSinCantidadPrecioTipoPublicacion checks.
            Listing listing = new Listing
            {
                site_id = Cache.MELIUser.site_id,
                title = producto.descripcion,
                description = producto.MELIHTMLDescription,
                category_id = producto.MELICategory.id,
                available_quantity = (uint)producto.cantidad,
                buying_mode = "buy_it_now", //Compra MELI inmediata
                condition = "new", //Nuevo
                currency_id = "ARS",
                price = producto.precio,
                listing_type_id = producto.MELIListingType.id,
                non_mercado_pago_payment_methods = new NonMercadoPagoPaymentMethods[]
                {
                    new NonMercadoPagoPaymentMethods { id = "MLAWC" }, //Wester Union. No necesitamos más.
                    new NonMercadoPagoPaymentMethods { id = "MLAMO" } //Dinero en efectivo
                }
            };

            // Attributes are sent only when a size or color was chosen. Each one pairs the
            // category attribute id with the chosen value id, using the same
            // required-and-variations filter as SetCategory.
            if (producto.MELITalle != null || producto.MELIColor != null)
            {
                List<BaseLibrary.MELI.Attribute> attributes = new List<BaseLibrary.MELI.Attribute>();
                Category category = Cache.GetMELICategory(producto.MELICategory.id);
                if (category.attributes == null || category.attributes.Count == 0)
                {
                    category.LoadAttributes();
                }
                BaseLibrary.MELI.Attribute t = category.attributes.Where(a => a.type == "size" && a.tags.required && a.tags.allow_variations).FirstOrDefault();
                BaseLibrary.MELI.Attribute c = category.attributes.Where(a => a.type == "color" && a.tags.required && a.tags.allow_variations).FirstOrDefault();

                if (t != null)
                {
                    attributes.Add(new BaseLibrary.MELI.Attribute { id = t.id, value_id = producto.MELITalle.id });
                }
                if (c != null)
                {
                    attributes.Add(new BaseLibrary.MELI.Attribute { id = c.id, value_id = producto.MELIColor.id });
                }
                listing.attributes = attributes.ToArray();
            }

            return listing;
        }

        #endregion
        #region Sincronización de publicaciones

        /// <summary>
        /// Asks MELI for the ids of the signed-in user's items, using the cached token.
        /// </summary>
        public List<String> GetUserItems(string access_token)
        {
            return Cache.MELIUser.GetUserItems(Cache.MELIToken.access_token);
        }

        public Listing GetListing(string id)
        {
            // Fetches a listing by id without a token.
            return Listing.Get(id);
        }

        public Listing GetListingInterno(string id)
        {
            return _listings.Where(l => l.id == id).FirstOrDefault();
        }

        public void AddListingInterno(string id)
        {
            // Fetches the listing from MELI on each call and appends it to the in-memory list.
            _listings.Add(GetListing(id));
        }
        /// <summary>
        /// Evalua la sincronicidad entre la publicacion y la publicacion de MELI
        /// </summary>
        /// <param name="p">La publicación local</param>
        /// <param name="meliP">La publicación de MELI</param>
        public void EvaluarSincronicidadPublicacion(MELIPublicacion p, Listing meliP)
        {
            // Compares status, quantity, title (ignoring case), price, listing type and category.
            // If any of them differs, the local row is overwritten with MELI's values and its
            // status is translated back; when all match, nothing is written. Example: a local
            // price of 100 against MELI's 120 rewrites the row with 120. meliP.price must have a
            // value. A local estado outside 1 to 3 translates to an empty string, so it counts as
            // different from any non-empty status.
            var isSync = false;
            if (!(TranslateStatus(p.estado) == meliP.status
                && p.cantidad == meliP.available_quantity
                && p.titulo.ToLower() == meliP.title.ToLower()
                && p.precio == meliP.price.Value
                && p.tipoPublicacion == meliP.listing_type_id
                && p.categoria == meliP.category_id))
                isSync = true;

            if (isSync)
                ActualizarCambios(meliP, TranslateBackStatus(meliP.status));
        }

        public void Modificar(MELIPublicacion publicacion)
        {
            var response = Listing.Modify(Cache.MELIToken.access_token, publicacion.idMELI, publicacion.precio, (uint)publicacion.cantidad);
            // The description is sent only after the price and quantity change returns OK. Any
            // other status skips it, and no error is raised. The local row then takes the new
            // price and quantity, as the other actions record theirs.
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                Listing.ModifyDescription(Cache.MELIToken.access_token, publicacion.idMELI, publicacion.MELIHTMLDescription);
                // The local row is rewritten from the publication's own values, including title,
                // category and type, not from a MELI response.
                ActualizarCambios(new Listing { id = publicacion.idMELI, title = publicacion.titulo, category_id = publicacion.categoria, listing_type_id = publicacion.tipoPublicacion,
                    price = publicacion.precio, available_quantity = (uint)publicacion.cantidad }, publicacion.estado);
            }
        }

        /// <summary>
        /// Relists with a new quantity, price and type, then switches the local row's idMeli to the
        /// id MELI returned. Only idMeli changes locally; precio, cantidad and tipoPublicacion keep
        /// their old values. If the response has no id, nothing is written.
        /// </summary>
        public void Relist(Listing listing, uint cantidad, decimal precio, string listing_type_id)
        {
            // Keeps the old id before listing is replaced by the deserialized response below.
            string oldId = listing.id.Clone().ToString();
            listing.available_quantity = cantidad;
            listing.price = precio;
            listing.listing_type_id = listing_type_id;
            listing = JsonConvert.DeserializeObject<Listing>(Listing.Relist(Cache.MELIToken.access_token, listing).Content);

            //Esto es para no tener que guardar/borrar nada, sino cambiar simplemente el ID.
            if (listing != null && !String.IsNullOrEmpty(listing.id))
            {
                UpdateListingNewID(oldId, listing.id);
            }
        }

        public void EliminarPublicacion(MELIPublicacion publicacion)
        {
            using (IDbConnection connection = GlobalEntities.Connection)
            {
                connection.Open();
                GlobalEntities.Execute(connection, @"UPDATE MELIPUBLICACION SET estado = 5
                                     WHERE id = @id", publicacion);
                connection.Close();
            }
        }
        #endregion
        #region Acciones Meli/Sincronización
        /// <summary>
        /// Changes every row that holds the old MELI id, so each row keeps its data and photo ids
        /// under the new id.
        /// </summary>
        private void UpdateListingNewID(string oldId, string newId)
        {
            using (IDbConnection connection = GlobalEntities.Connection)
            {
                connection.Open();
                GlobalEntities.Execute(connection, @"UPDATE MELIPUBLICACION SET idMeli = @newId 
                                     WHERE idMeli = @oldId", new { oldId, newId });
                connection.Close();
            }
        }

        /// <summary>
        /// Moves the sold units of one sale to a branch. It loads the sale, builds a one-item
        /// transfer with the cached product and the sold quantity, transfers it, records the stock
        /// decrease, and only then writes the branch number on the sale. If the transfer or the
        /// stock step throws, the sale stays without nroSucursal. idVenta must exist, since a
        /// missing sale comes back null.
        /// </summary>
        public void TransferirItemASucursal(int idVenta, int nroSucursal)
        {
            var venta = ObtenerVenta(idVenta);
            var res = TranslateToTransferencia(venta);
            Sucursales.TransferirMercaderia(res, nroSucursal);
            new OrquestadorStock().AsentarDisminucionTransferenciaMercaderia(res);

            using (IDbConnection connection = GlobalEntities.Connection)
            {
                connection.Open();
                GlobalEntities.Execute(connection, @"UPDATE MELIPUBLICACIONVENTA SET nroSucursal = @nroSucursal 
                                     WHERE id = @id", new { id = idVenta, nroSucursal });
                connection.Close();
            }
        }

        private List<ElleVex.Entities.ValueObjects.TransferenciaProdVO> TranslateToTransferencia(MELIPublicacionVenta venta)
        {
            // Builds a single transfer line from the sale's product and quantity; the product
            // comes from Cache, not from the database.
            return new List<ElleVex.Entities.ValueObjects.TransferenciaProdVO> {
            new ElleVex.Entities.ValueObjects.TransferenciaProdVO { 
                Producto = Cache.GetProducto(venta.idProducto),
                cantidad = venta.cantidad } };
        }

        /// <summary>
        /// Runs a status action on MELI: 1 reactivates, 2 pauses and 3 finalizes, matching the
        /// estado values TranslateStatus reads. Only a 200 OK updates the row by MELI id and the
        /// matching in-memory publication, which must be present in publicaciones. Any other status
        /// code, or an accion outside 1 to 3, returns the generic error text. Example: accion 2
        /// with OK sets estado 2 and returns the paused message.
        /// </summary>
        public string EjecutarAccionMELI(IEnumerable<MELIPublicacion> publicaciones, string item_id, int accion)
        {
            IRestResponse listingActionResponse = null;
            string message = "No se ha ejecutado ninguna acción.";
            switch (accion)
            {
                case 1:
                    listingActionResponse = Listing.Reactivate(Cache.MELIToken.access_token, item_id);
                    message = "La publicación se ha activado.";
                    break;
                case 2:
                    listingActionResponse = Listing.Pause(Cache.MELIToken.access_token, item_id);
                    message = "La publicación se ha pausado.";
                    break;
                case 3:
                    listingActionResponse = Listing.Finalize(Cache.MELIToken.access_token, item_id);
                    message = "La publicación se ha finalizado.";
                    break;
            }

            if (listingActionResponse != null && listingActionResponse.StatusCode == HttpStatusCode.OK)
            {
                ActualizarEstadoPublicacion(item_id, accion);
                publicaciones.Where(p => p.idMELI == item_id).FirstOrDefault().estado =
                    accion;
                return message;
            }
            return "Ha ocurrido un error. Por favor intente nuevamente.";
        }

        public void GuardarPublicacion(Listing listing, ProductoVO producto)
        {
            using (IDbConnection connection = GlobalEntities.Connection)
            {
                connection.Open();
                dynamic publicacion = new ExpandoObject();
                publicacion.id = listing.id;
                publicacion.title = listing.title;
                publicacion.category_id = listing.category_id;
                publicacion.listing_type_id = listing.listing_type_id;
                publicacion.price = listing.price;
                publicacion.currency_id = listing.currency_id;
                publicacion.available_quantity = (int)listing.available_quantity;
                publicacion.buying_mode = listing.buying_mode;
                publicacion.condition = listing.condition;
                publicacion.description = listing.description;
                publicacion.idUsuario = Usuario.id;
                publicacion.idProducto = producto.id;
                publicacion.codigo = producto.codigo;
                publicacion.payment_methods = listing.PaymentMethodsAsString;
                publicacion.permalink = listing.permalink;

                SqlMapper.Execute(connection, @"INSERT INTO MELIPUBLICACION (idMeli, fecha, titulo, descripcion, idUsuario, 
                                             idProducto, cantidad, precio, categoria, moneda, tipoPublicacion, nuevoUsado,
                                             tipoVenta, metodosPago, envios, estado, permalink, codigo) VALUES (@id, GETDATE(), 
                                             @title, @description, @idUsuario, @idProducto, @available_quantity, @price, @category_id, 
                                             @currency_id, @listing_type_id, @condition, @buying_mode, @payment_methods, 0, 1, 
                                             @permalink, @codigo)", publicacion);
                connection.Close();
            }
        }

        /// <summary>
        /// Writes the ids of the first six pictures into columns urlFoto1 to urlFoto6, one per
        /// position. A picture without an id leaves its column unchanged. Example: with eight
        /// pictures and the second lacking an id, urlFoto2 is skipped and pictures seven and eight
        /// are not stored. A listing with no id or no pictures writes nothing.
        /// </summary>
        public void AsociarFotos(Listing listing)
        {
            if (String.IsNullOrEmpty(listing.id)
                || listing.pictures == null
                || listing.pictures.Count() == 0)
            {
                return;
            }

            using (IDbConnection connection = GlobalEntities.Connection)
            {
                connection.Open();
                for (int i = 1; i <= 6; i++)
                {
                    if (listing.pictures.Length >= i && listing.pictures[i - 1] != null
                        && !String.IsNullOrEmpty(listing.pictures[i - 1].id))
                    {
                        GlobalEntities.Execute(connection, String.Format(@"UPDATE MELIPUBLICACION SET urlFoto{0} = @urlFoto ", i)
                        + @"WHERE idMeli = @idMeli",
                        new { idMeli = listing.id, urlFoto = listing.pictures[i - 1].id });
                    }
                }
                connection.Close();
            }
        }

        /// <summary>
        /// Returns every row except those with estado 5, sorted by estado in memory. Dapper buffers
        /// results by default, so the list is complete before the connection is disposed.
        /// </summary>
        public IEnumerable<MELIPublicacion> ObtenerPublicaciones()
        {
            using (IDbConnection c = GlobalEntities.Connection)
            {
                return c.Query<MELIPublicacion>(@"SELECT * FROM MELIPublicacion WHERE estado <> 5")
                    .OrderBy(p => p.estado);
            }
        }

        /// <summary>
        /// Changes only the local row, found by its local id; unlike EjecutarAccionMELI, it does
        /// not contact MELI.
        /// </summary>
        public void PausarPublicacion(int id)
        {
            using (IDbConnection c = GlobalEntities.Connection)
            {
                c.Open();
                GlobalEntities.Execute(c, @"UPDATE MELIPUBLICACION SET estado = 2 WHERE id = @id", new { id });
                c.Close();
            }
        }

        /// <summary>
        /// Works like PausarPublicacion, with estado 3.
        /// </summary>
        public void FinalizarPublicacion(int id)
        {
            using (IDbConnection c = GlobalEntities.Connection)
            {
                c.Open();
                GlobalEntities.Execute(c, @"UPDATE MELIPUBLICACION SET estado = 3 WHERE id = @id", new { id });
                c.Close();
            }
        }

        /// <summary>
        /// Maps a local estado to a MELI status; any value other than 1, 2 or 3 gives an empty
        /// string.
        /// </summary>
        public static string TranslateStatus(int estado)
        {
            switch (estado)
            {
                case 1: return "active";
                case 2: return "paused";
                case 3: return "finalized";
                default: return String.Empty;
            }
        }

        /// <summary>
        /// Traduci un estado legible por el usuario a su entero correspondiente
        /// </summary>
        /// <param name="status">El estado de la publicación en MELI</param>
        public static int TranslateBackStatus(string status)
        {
            // MELI's "closed" maps to Finalizada, and any unknown status maps to 0.
            switch (status)
            {
                case "active":
                    return (int)EnumEstadoPublicacion.Activa;
                case "paused":
                    return (int)EnumEstadoPublicacion.Pausada;
                case "closed":
                    return (int)EnumEstadoPublicacion.Finalizada;
                case "payment_required":
                    return (int)EnumEstadoPublicacion.PagoNecesario;
                default:
                    return 0;
            }
        }


        /// <summary>
        /// Actualiza los cambios en la publicacion (título, categoría, tipo, precio);
        /// </summary>
        /// <param name="listing">La publicación de MELI</param>
        /// <param name="estado">El estado a guardar</param>
        public void ActualizarCambios(Listing listing, int estado)
        {
            // Overwrites status, title, category, type, price and quantity on every row with this
            // MELI id; the description and photo columns are untouched.
            dynamic parametros = new ExpandoObject();
            parametros.id = listing.id;
            parametros.title = listing.title;
            parametros.category_id = listing.category_id;
            parametros.listing_type_id = listing.listing_type_id;
            parametros.price = listing.price;
            parametros.available_quantity = listing.available_quantity;
            parametros.estado = estado;

            using (IDbConnection c = GlobalEntities.Connection)
            {
                c.Open();

                SqlMapper.Execute(c, @"UPDATE MELIPUBLICACION SET estado = @estado, titulo = @title, 
                                                categoria = @category_id, tipoPublicacion = @listing_type_id, precio = @price,
                                                cantidad = @available_quantity 
                                                WHERE idMeli = @id", parametros);
                c.Close();
            }
        }

        public IEnumerable<MELIPublicacionVenta> ObtenerVentas(string idMeli)
        {
            using (IDbConnection con = GlobalEntities.Connection)
            {
                // Returns the sales of one listing, newest first.
                return con.Query<MELIPublicacionVenta>(@"SELECT * FROM MELIPublicacionVenta 
                                                                WHERE idMeli = @idMeli
                                                                ORDER BY fecha DESC",
                    new { idMeli });
            }
        }

        public MELIPublicacionVenta ObtenerVenta(int id)
        {
            using (IDbConnection con = GlobalEntities.Connection)
            {
                // Returns null when no sale has this id.
                return con.Query<MELIPublicacionVenta>(@"SELECT * FROM MELIPublicacionVenta WHERE id = @id",
                    new { id }).FirstOrDefault();
            }
        }

        public IEnumerable<MELIPublicacionVenta> ObtenerVentas()
        {
            using (IDbConnection con = GlobalEntities.Connection)
            {
                return con.Query<MELIPublicacionVenta>(@"SELECT * FROM MELIPublicacionVenta ORDER BY fecha DESC");
            }
        }

        /// <summary>
        /// Pulls the user's orders from MELI and reconciles them with local sales by order_id.
        /// Known orders are refreshed. A new order is inserted only when its first item matches a
        /// local listing not hidden with estado 5; orders for other items are skipped. A new order
        /// also lowers that listing's local quantity by the first item's quantity, so 5 on hand
        /// with 2 sold leaves 3. The whole loop shares one try, so an error is logged and stops the
        /// remaining orders.
        /// </summary>
        public void ActualizarVentas()
        {
            try
            {
                //Obtenemos las venta
                var ventasMeli = Cache.MELIUser.GetUserOrders(Cache.MELIToken.access_token);
                // Both local lists are read once before the loop, so sales inserted during the
                // loop are not in ventasLocales.
                var publicaciones = this.ObtenerPublicaciones();
                var ventasLocales = ObtenerVentas();

                foreach (var order in ventasMeli)
                {
                    //Si la venta ya está registrada, 
                    if (ventasLocales.Where(v => v.order_id == order.id).FirstOrDefault() != null)
                    {
                        //Hay que actualizarla
                        UpdateOrder(order);

                    }
                    else
                    {
                        var p = publicaciones.Where(pub => pub.idMELI == order.order_items[0].item.id).FirstOrDefault();
                        if (p != null)
                        {
                            InsertarOrder(order, p);
                            //Descontamos la cantidad vendida de la publicación
                            p.cantidad -= order.order_items[0].quantity;
                            // The new quantity is written by MELI id, so every row with that id
                            // gets it.
                            this.ActualizarCantidadPublicacion(p.idMELI, (int)p.cantidad);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Used by EjecutarAccionMELI; it updates every row with this MELI id.
        /// </summary>
        private void ActualizarEstadoPublicacion(string idMELI, int estado)
        {
            using (IDbConnection con = GlobalEntities.Connection)
            {
                con.Open();
                Dapper.SqlMapper.Execute(con, @"UPDATE MELIPublicacion SET estado = @estado
                                                WHERE idMELI = @idMELI",
                    new { estado, idMELI });
                con.Close();
            }
        }

        private void ActualizarCantidadPublicacion(string idMELI, int cantidad)
        {
            using (IDbConnection con = GlobalEntities.Connection)
            {
                con.Open();
                Dapper.SqlMapper.Execute(con, @"UPDATE MELIPublicacion SET cantidad = @cantidad
                                                WHERE idMELI = @idMELI",
                    new { cantidad, idMELI });
                con.Close();
            }
        }

        /// <summary>
        /// Refreshes the buyer, amounts, payment and status of an existing sale matched by
        /// order_id. idPublicacion, idMELI, idProducto and fecha keep the values from the first
        /// insert.
        /// </summary>
        private void UpdateOrder(Order order)
        {
            var o = ObtenerVenta(order);
            using (IDbConnection con = GlobalEntities.Connection)
            {
                con.Open();
                Dapper.SqlMapper.Execute(con, @"UPDATE MELIPublicacionVenta SET comprador = @comprador, cantidad = @cantidad, 
                                                precio = @precio, total = @total, doc_type = @doc_type, doc_number = @doc_number, 
                                                nickname = @nickname, date_last_updated = @date_last_updated, phone = @phone, 
                                                payment_id = @payment_id, payment_status = @payment_status, order_status = @order_status,
                                                transaction_amount = @transaction_amount, currency_id = @currency_id
                                                WHERE order_id = @order_id",
                    o);
                con.Close();
            }
        }

        /// <summary>
        /// Inserts a new sale linked to the local listing and its product; metodoPago is stored as
        /// an empty string.
        /// </summary>
        private void InsertarOrder(Order order, MELIPublicacion publicacion)
        {
            var o = (ObtenerVenta(order, publicacion));
            using (IDbConnection con = GlobalEntities.Connection)
            {
                con.Open();
                Dapper.SqlMapper.Execute(con, @"INSERT INTO MELIPublicacionVenta (idPublicacion, idMELI, comprador, cantidad, precio, 
                                                total, metodoPago, envio, idProducto, order_id, doc_type, doc_number, nickname, 
                                                title, fecha, phone, payment_id, payment_status, transaction_amount, currency_id, order_status)
                                                VALUES (@idPublicacion, @idMELI, @comprador, @cantidad, @precio, @total, @metodoPago, 
                                                @envio, @idProducto, @order_id, @doc_type, @doc_number, @nickname, @title, @fecha,
                                                @phone, @payment_id, @payment_status, @transaction_amount, @currency_id, @order_status)",
                                                    o);

                con.Close();
            }
        }

        /// <summary>
        /// Flattens an order into a sale row, using only its first item and first payment. Missing
        /// billing info gives null document fields, and the payment fields stay unset when there
        /// are no payments. buyer.phone must be present. Example: area 11, phone 4444-5555 and no
        /// extension give "(11) 4444-5555 " with a trailing space.
        /// </summary>
        private MELIPublicacionVenta ObtenerVenta(Order order, MELIPublicacion publicacion = null)
        {
            MELIPublicacionVenta o = new MELIPublicacionVenta
                {
                    comprador = String.Format("{0} {1}", order.buyer.first_name, order.buyer.last_name),
                    nickname = order.buyer.nickname,
                    doc_type = order.billing_info == null ? null : order.billing_info.doc_type,
                    doc_number = order.billing_info == null ? null : order.billing_info.doc_number,
                    fecha = order.date_created,
                    date_last_updated = order.date_last_updated,
                    title = order.order_items[0].item.title,
                    cantidad = order.order_items[0].quantity,
                    precio = order.order_items[0].unit_price,
                    total = order.total_amount,
                    order_id = order.id,
                    order_status = order.status,
                    metodoPago = String.Empty,
                    phone = String.Format("({0}) {1} {2}",
                                order.buyer.phone.area_code, order.buyer.phone.phone, String.IsNullOrEmpty(order.buyer.phone.extension) ? String.Empty : "ext. " + order.buyer.phone.extension)
                };
            // The link ids are filled only for inserts; UpdateOrder passes no publication, and its
            // SQL does not use them.
            if (publicacion != null)
            {
                o.idPublicacion = publicacion.id;
                o.idMELI = publicacion.idMELI;
                o.idProducto = publicacion.idProducto;
            }
            if (order.payments != null && order.payments.Count() > 0)
            {
                o.payment_id = order.payments[0].id;
                o.payment_status = order.payments[0].status;
                o.transaction_amount = order.payments[0].transaction_amount;
                o.currency_id = order.payments[0].currency_id;
            }
            return o;
        }
        /// <summary>
        /// Cierra la sesión de MELI
        /// </summary>
        public static void LogOut()
        {
            // After this, any call that reads Cache.MELIToken or Cache.MELIUser fails until
            // Authorize runs again; the header/footer and favorites stay cached.
            Cache.MELIUser = null;
            Cache.MELIToken = null;
        }
        #endregion

        /// <summary>
        /// Agrega las nuevas columnas a la BD
        /// </summary>
        public static void HabilitarMELI()
        {
            // Adds the listing and sale columns this class reads and writes, one statement each.
            // It then replaces the meli and usarMeli parameters: deleting before inserting leaves
            // one row per name, with value True, when both statements succeed.
            OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE MELIPUBLICACION ADD estado INT;", null, true);
            OrquestadorDB
                .EjecutarScriptNoCatch("ALTER TABLE MELIPUBLICACION ADD permalink NVARCHAR(500);", null, true);
            OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE MELIPUBLICACION ADD codigo NVARCHAR(50);", null, true);

            OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE MELIPUBLICACIONVENTA ADD order_id NVARCHAR(20);", null, true);
            OrquestadorDB
                .EjecutarScriptNoCatch("ALTER TABLE MELIPUBLICACIONVENTA ADD order_status NVARCHAR(20);", null, true);
            OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE MELIPUBLICACIONVENTA ADD doc_type NVARCHAR(10);", null, true);
            OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE MELIPUBLICACIONVENTA ADD doc_number NVARCHAR(20);", null, true);
            OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE MELIPUBLICACIONVENTA ADD nickname NVARCHAR(50);", null, true);
            OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE MELIPUBLICACIONVENTA ADD title NVARCHAR(500);", null, true);
            OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE MELIPUBLICACIONVENTA ADD fecha DATETIME;", null, true);
            OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE MELIPUBLICACIONVENTA ADD phone NVARCHAR(100);", null, true);
            OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE MELIPUBLICACIONVENTA ADD payment_id INT;", null, true);
            OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE MELIPUBLICACIONVENTA ADD payment_status NVARCHAR(50);", null, true);
            OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE MELIPUBLICACIONVENTA ADD transaction_amount DECIMAL(10,2);", null, true);
            OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE MELIPUBLICACIONVENTA ADD currency_id NVARCHAR(10);", null, true);
            OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE MELIPUBLICACIONVENTA ADD date_last_updated DATETIME;", null, true);
            OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE MELIPUBLICACIONVENTA ADD idFactura INT;", null, true);
            OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE MELIPUBLICACIONVENTA ADD nroSucursal INT;", null, true);

            OrquestadorDB.EjecutarScriptNoCatch("DELETE FROM PARAMETRO WHERE PARAMETRO = 'meli';", null, true);
            OrquestadorDB.EjecutarScriptNoCatch("DELETE FROM PARAMETRO WHERE PARAMETRO = 'usarMeli';", null, true);
            OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO PARAMETRO (PARAMETRO, VALOR) VALUES ('meli', 'True');", null,
                                                true);
            OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO PARAMETRO (PARAMETRO, VALOR) VALUES ('usarMeli', 'True');", null, true);
        }
    }
}
