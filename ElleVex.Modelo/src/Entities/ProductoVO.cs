/*
 * Holds one product as a bindable object: some properties raise PropertyChanged through
 * OnPropertyChanged, while most are plain auto-properties that notify nobody. The MELI members
 * keep listing data (category, talles, colores, fotos, HTML description, listing id) and derive
 * yes/no flags from it. Those flags are computed on each read, so the setters and photo methods
 * also raise the names of the flags that depend on the field they change. Child products live in
 * ProductosHijos and are managed by add, replace-by-id and remove methods, and NombreSinTalle
 * drops the last word of a child's description. Clone copies a subset of fields into a fresh
 * instance, and two small carrier classes close the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ElleVex;
using System.ComponentModel;
using ElleVex.Entities.ValueObjects;
using BaseLibrary;
using BaseLibrary.MELI;

namespace ElleVex.Entities
{
    public class ProductoVO : INotifyPropertyChanged, ICloneable, IDataErrorInfo
    {
        /// <summary>
        /// Stored apart from EsProductoPadre further down; setting one leaves the other unchanged.
        /// </summary>
        public bool esProductoPadre { get; set; }

        public int? idUsuarioAnula { get; set; }

        public Proveedor Proveedor { get; set; }

        [FieldTranslation]
        public int id { get; set; }

        /// <summary>
        /// _costo backs costoPromedio, while the other three fields back the property of the same
        /// name.
        /// </summary>
        private decimal? _costo;
        private decimal? _precio;
        private decimal? _precioNeto;
        private decimal? _stock;

        public decimal precioLista { get; set; }

        [FieldTranslation]
        public string codigo { get; set; }

        public string codigoAutogenerado { get; set; }
        public string codigoPadreImportadorLince { get; set; }

        [FieldTranslation]
        public string descripcion { get; set; }

        [FieldTranslation]
        public decimal? costoPromedio
        {
            get
            {
                return _costo;
            }
            set
            {
                _costo = value;
                // The event fires on every set, even when the value is the same, so bound views
                // refresh each time.
                OnPropertyChanged("costoPromedio");
            }
        }

        [FieldTranslation]
        public decimal? precio
        {
            get
            {
                return _precio;
            }
            set
            {
                _precio = value;
                OnPropertyChanged("precio");
            }
        }

        [FieldTranslation]
        public decimal? precioNeto
        {
            get
            {
                return _precioNeto;
            }
            set
            {
                _precioNeto = value;
                OnPropertyChanged("precioNeto");
            }
        }

        [FieldTranslation]
        public decimal? stock
        {
            get
            {
                return _stock;
            }
            set
            {
                _stock = value;
                OnPropertyChanged("stock");
            }
        }

        [FieldTranslation]
        public Categoria Categoria { get; set; }

        public string CategoriaDesc
        {
            get
            {
                return _categoriaDesc;
            }
            set
            {
                _categoriaDesc = value;
                OnPropertyChanged("CategoriaDesc");
            }
        }

        public string CategoriaDescShort
        {
            get
            {
                return _categoriaDescShort;
            }
            set
            {
                _categoriaDescShort = value;
                OnPropertyChanged("CategoriaDescShort");
            }
        }
        private string _categoriaDesc;
        private string _categoriaDescShort;

        public BaseLibrary.MELI.Category MELICategory
        {
            get
            {
                return _MELICategory;
            }
            set
            {
                _MELICategory = value;
                OnPropertyChanged("MELICategory");
                // HayMELICategory reads _MELICategory, so its event is raised here too; without it
                // a view bound to the flag would keep showing the old answer.
                OnPropertyChanged("HayMELICategory");
            }
        }

        public IEnumerable<ListingType> MELIAvailableListingTypes
        {
            get
            {
                return _MELIAvailableListingTypes;
            }
            set
            {
                _MELIAvailableListingTypes = value;
                OnPropertyChanged("MELIAvailableListingTypes");
            }
        }

        public BaseLibrary.MELI.Value MELITalle
        {
            get
            {
                return _MELITalle;
            }
            set
            {
                _MELITalle = value;
                OnPropertyChanged("MELITalle");
            }
        }

        public IEnumerable<BaseLibrary.MELI.Value> MELIAvailableTalles
        {
            get
            {
                return _MELIAvailableTalles;
            }
            set
            {
                _MELIAvailableTalles = value;
                OnPropertyChanged("MELIAvailableTalles");
                // MELIHayTalle and MELINoHayTalle only test this field for null, so both are
                // raised here; an empty but non-null sequence still counts as having talles.
                OnPropertyChanged("MELIHayTalle");
                OnPropertyChanged("MELINoHayTalle");
            }
        }
        private BaseLibrary.MELI.Category _MELICategory;
        private IEnumerable<ListingType> _MELIAvailableListingTypes;
        private BaseLibrary.MELI.Value _MELITalle;
        private IEnumerable<BaseLibrary.MELI.Value> _MELIAvailableTalles;

        public BaseLibrary.MELI.Value MELIColor
        {
            get
            {
                return _MELIColor;
            }
            set
            {
                _MELIColor = value;
                OnPropertyChanged("MELIColor");
            }
        }

        public IEnumerable<BaseLibrary.MELI.Value> MELIAvailableColores
        {
            get
            {
                return _MELIAvailableColores;
            }
            set
            {
                _MELIAvailableColores = value;
                OnPropertyChanged("MELIAvailableColores");
                // Same pattern as MELIAvailableTalles: the two color flags depend only on this
                // field being non-null.
                OnPropertyChanged("MELIHayColor");
                OnPropertyChanged("MELINoHayColor");
            }
        }
        private BaseLibrary.MELI.Value _MELIColor;
        private IEnumerable<BaseLibrary.MELI.Value> _MELIAvailableColores;

        public bool MELIDescripcionFalta
        {
            get
            {
                // True for null and for empty text; a description made only of spaces counts as
                // present.
                return string.IsNullOrEmpty(_MELIHTMLDescription);
            }
        }

        public bool MELIDescripcionOK
        {
            get
            {
                return !MELIDescripcionFalta;
            }
        }

        public bool MELIFotosFalta
        {
            get
            {
                // A new product starts with an empty list, so this stays true until MELIAddFoto
                // adds a picture.
                return _MELIFotos == null || _MELIFotos.Count == 0;
            }
        }

        public bool MELIFotosOK
        {
            get
            {
                return !MELIFotosFalta;
            }
        }

        public bool MELINoHayTalle
        {
            get
            {
                return !MELIHayTalle;
            }
        }

        public bool MELIHayTalle
        {
            get
            {
                // Only null counts as having no talles; see the MELIAvailableTalles setter.
                return _MELIAvailableTalles != null;
            }
        }

        public bool MELINoHayColor
        {
            get
            {
                return !MELIHayColor;
            }
        }

        public bool MELIHayColor
        {
            get
            {
                return _MELIAvailableColores != null;
            }
        }

        public string MELIHTMLDescription
        {
            get
            {
                return _MELIHTMLDescription;
            }
            set
            {
                _MELIHTMLDescription = value;
                OnPropertyChanged("MELIHTMLDescription");
                // MELIDescripcionOK and MELIDescripcionFalta are computed from the field, so their
                // events are raised alongside the property's own.
                OnPropertyChanged("MELIDescripcionOK");
                OnPropertyChanged("MELIDescripcionFalta");
            }
        }
        /// <summary>
        /// Public field: writing it directly stores the text without raising any of the three
        /// events of the property setter, so views bound to the flags are not told.
        /// </summary>
        public string _MELIHTMLDescription;

        private List<Picture> _MELIFotos = new List<Picture>();
        public IEnumerable<Picture> MELIFotos
        {
            get
            {
                // Returns the live list, not a copy; changes made through MELIAddFoto and
                // MELIRemoveFoto are the ones that notify the list and both photo flags.
                return _MELIFotos;
            }
        }

        public string MELIListingId
        {
            get
            {
                return _MELIListingId;
            }
            set
            {
                _MELIListingId = value;
                OnPropertyChanged("MELIListingId");
            }
        }
        private string _MELIListingId;

        public string MELIListingPermalink
        {
            get
            {
                return _MELIListingPermalink;
            }
            set
            {
                _MELIListingPermalink = value;
                OnPropertyChanged("MELIListingPermalink");
            }
        }
        private string _MELIListingPermalink;

        public void MELIAddFoto(Picture foto)
        {
            // Adds without checking for duplicates or null, then notifies the list and both flags,
            // since a first photo turns MELIFotosFalta from true to false.
            _MELIFotos.Add(foto);
            OnPropertyChanged("MELIFotos");
            OnPropertyChanged("MELIFotosOK");
            OnPropertyChanged("MELIFotosFalta");
        }

        public void MELIRemoveFoto(string uriFoto)
        {
            // Matches on the text of each picture's uri; with duplicates only the first match is
            // removed, and an unknown uri returns early without raising any event.
            Picture foto = _MELIFotos.Where(f => f.uri.ToString() == uriFoto).FirstOrDefault();
            if (foto == null) return;

            _MELIFotos.Remove(foto);
            OnPropertyChanged("MELIFotos");
            OnPropertyChanged("MELIFotosOK");
            OnPropertyChanged("MELIFotosFalta");
        }

        public string MELIHTMLDescriptionCorta
        {
            get
            {
                if (string.IsNullOrEmpty(MELIHTMLDescription)) return null;
                // Cut at 10 characters plus an ellipsis: "<p>Remera de algodon</p>" gives
                // "<p>Remera ...", while a text of exactly 10 characters comes back whole; null or
                // empty yields null.
                if (MELIHTMLDescription.Length > 10)
                {
                    return MELIHTMLDescription.Substring(0, 10) + "...";
                }
                return MELIHTMLDescription;
            }
        }

        public ListingType MELIListingType { get; set; }

        public string MELIObservaciones
        {
            get
            {
                return _MELIObservaciones;
            }
            set
            {
                _MELIObservaciones = value;
                OnPropertyChanged("MELIObservaciones");
            }
        }
        string _MELIObservaciones;

        public List<BaseLibrary.MELI.Category> MELICategoriasFavoritas
        {
            get
            {
                // Reads Modelo.Cache on each get instead of keeping a list per product, and no
                // event here announces changes to that list.
                return Modelo.Cache.MELICategoriasFavoritas;
            }
        }

        public bool HayMELICategoriasFavoritas
        {
            get
            {
                // Null-safe: a missing list and an empty one both give false.
                return MELICategoriasFavoritas != null && MELICategoriasFavoritas.Count > 0;
            }
        }

        public bool HayMELICategory
        {
            get
            {
                return _MELICategory != null;
            }
        }

        public string MELICostoPublicacion { get; set; }
        public string MELICostoVenta { get; set; }

        [FieldTranslation]
        public decimal? iva { get; set; }

        [FieldTranslation]
        public string foto { get; set; }

        [FieldTranslation]
        public byte[] fotoBytes
        {
            get
            {
                return _fotoBytes;
            }
            set
            {
                _fotoBytes = value;
                OnPropertyChanged("fotoBytes");
            }
        }
        private byte[] _fotoBytes;

        [FieldTranslation]
        public string shortcutMod { get; set; }

        [FieldTranslation]
        public string shortcutKey { get; set; }

        [FieldTranslation]
        public bool precargado { get; set; }

        public decimal cantidad { get; set; }

        /// <summary>
        /// Starts null; AgregarProductoHijo creates it on first use, while the update and remove
        /// methods do nothing until then.
        /// </summary>
        public IList<ProductoVO> ProductosHijos { get; set; }

        public string idColor { get; set; }
        public string color { get; set; }

        [FieldTranslation]
        public Color Color { get; set; }

        public int? idTalle { get; set; }
        public int[] idTalles { get; set; }
        public decimal[] stockTalles { get; set; }
        public string talle { get; set; }
        public Talle Talle { get; set; }

        public int? idProductoPadre { get; set; }

        public Material material { get; set; }
        public bool estampado { get; set; }
        public int? anio { get; set; }
        public int? temporada { get; set; }

        public string temporadaDesc { get; set; }
        public int? idProveedor { get; set; }
        public decimal promedio { get; set; }
        public decimal desvio { get; set; }

        public string precioString { get; set; }
        public string precio2String { get; set; }
        public string prodSucId { get; set; }
        public string provSucId { get; set; }

        [FieldTranslation]
        public decimal? stockMinimo { get; set; }

        public List<TagRFID> TagsRFID { get; set; }

        public int CantidadTags { get; set; }

        public int DiferenciaTags { get; set; }

        #region Auditoria

        public DateTime fecha { get; set; }

        public string fechaString { get; set; }

        public decimal stockAnterior { get; set; }

        public decimal diferencia { get; set; }
        public decimal diferenciaPesos { get; set; }
        #endregion

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot cause a NullReferenceException.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // Only the fields assigned below reach the copy; id, Proveedor, parent and child
            // links, color, talle, RFID tags and all MELI data keep their defaults. The notifying
            // setters fire on the new object, which has no subscribers yet.
            ProductoVO producto = new ProductoVO();
            producto.codigo = this.codigo;
            producto.codigoAutogenerado = this.codigoAutogenerado;
            producto.descripcion = this.descripcion;
            producto.costoPromedio = this.costoPromedio;
            producto.precio = this.precio;
            producto.precioNeto = this.precioNeto;
            producto.stock = this.stock;
            producto.stockMinimo = this.stockMinimo;
            producto.Categoria = this.Categoria;
            producto.iva = this.iva;
            producto.foto = this.foto;
            producto.precargado = this.precargado;
            producto.cantidad = this.cantidad;
            producto.material = this.material;
            producto.estampado = this.estampado;
            producto.anio = this.anio;
            producto.temporada = this.temporada;
            producto.idProveedor = this.idProveedor;
            return producto;
        }

        public void AgregarProductoHijo(ProductoVO producto)
        {
            // Creates the list lazily, so the first child added also brings ProductosHijos into
            // being.
            if (ProductosHijos == null)
            {
                ProductosHijos = new List<ProductoVO>();
            }

            ProductosHijos.Add(producto);
        }

        public void ActualizarProductoHijo(ProductoVO producto)
        {
            if (ProductosHijos == null)
            {
                return;
            }

            // Works as replace-or-add by id: with children 1, 2, 3 and an update for id 2 the list
            // becomes 1, 3, 2, so the updated child moves to the end. An id not present is simply
            // appended, but while the list is still null nothing is stored.
            var prod = ProductosHijos.Where(p => p.id == producto.id).FirstOrDefault();
            if (prod != null)
            {
                ProductosHijos.Remove(prod);
            }

            ProductosHijos.Add(producto);
        }

        public void EliminarProductoHijo(ProductoVO producto)
        {
            if (ProductosHijos == null)
            {
                return;
            }

            // Remove uses reference equality, since ProductoVO does not override Equals; passing a
            // different object with the same id removes nothing.
            ProductosHijos.Remove(producto);
        }

        public string NombreCompleto
        {
            get
            {
                // A null part formats as empty text: codigo null and descripcion "Remera" gives "
                // - Remera".
                return String.Format("{0} - {1}", this.codigo, this.descripcion);
            }
        }

        public int Sucursal { get; set; }
        public string SucursalNombre { get; set; }

        /// <summary>
        /// Es producto padre (ya que los productos que se muestran pueden ser hijos)
        /// </summary>
        public bool EsProductoPadre { get; set; }

        /// <summary>
        /// Indica si el producto es migrado.
        /// </summary>
        public bool EsMigrado { get; set; }

        public string nombreMigracion { get; set; }

        #endregion

        #region IDataErrorInfo Members

        public string Error
        {
            get
            {
                // No field is checked, so this text comes back whatever the object's state.
                return "Por favor complete los campos obligatorios.";
            }
        }

        /// <summary>
        /// columnName is ignored; every property asked about gets the same message as Error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                return "Por favor complete los campos obligatorios.";
            }
        }

        #endregion

        public string NombreSinTalle
        {
            get
            {
                if (!string.IsNullOrEmpty(this.descripcion))
                {
                    // A product with no idProductoPadre keeps its whole description; for a child
                    // the last space-separated word is dropped, so "Remera Lisa M" becomes "Remera
                    // Lisa" and a one-word description becomes empty.
                    if (idProductoPadre == null)
                    {
                        return this.descripcion;
                    }

                    var sb = new StringBuilder();
                    var tokens = this.descripcion.Split(' ');
                    // total is the token count minus one, so the loop stops before the last token;
                    // empty tokens from doubled spaces keep those spaces inside the result, and
                    // TrimEnd removes only the trailing one.
                    for (int i = 0, total = tokens.Length - 1; i < total; i++)
                    {
                        sb.Append(tokens[i]);
                        sb.Append(' ');
                    }
                    return sb.ToString().TrimEnd();
                }
                // A null or empty description gives an empty string, not null.
                return string.Empty;
            }
        }

        public string NombreProductoPadre { get; set; }
    }

    /// <summary>
    /// Pairs a Producto with the HuboCambioCostoOPrecio flag; nothing in this class sets either.
    /// </summary>
    public class ResultadoGuardarProductoVO
    {
        public Producto Producto { get; set; }
        public bool HuboCambioCostoOPrecio { get; set; }
    }

    public class ProductoVOExtended
    {
        public string Observaciones { get; set; }
        public DateTime? FechaEntrega { get; set; }
    }
    
}
