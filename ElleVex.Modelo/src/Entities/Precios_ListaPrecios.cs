/*
 * Defines the Entity Framework entity for one price row: a product's price on a price list, with
 * margin, discount, the creating and last-modifying users, and a void date. The scalar properties
 * under the primitive region report each change to the change tracker. Other code can then tell
 * what to write back. The two navigation pairs reach the linked price list and product through the
 * relationship manager, keyed by association names that must match the PuntoDeVentaModel schema.
 * The plain auto-properties at the top, and DeshacerCambios, carry screen-side values and undo
 * logic that the mapping does not cover.
 */
namespace ElleVex.Entities {
    using System;
    using System.ComponentModel;
    using System.Data.EntityClient;
    using System.Data.Objects;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="PuntoDeVentaModel", Name="Precios_ListaPrecios")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class Precios_ListaPrecios : EntityObject {
        /// <summary>
        /// These auto-properties have no EdmScalarProperty or DataMember attribute. The entity
        /// mapping therefore ignores them, DataContractSerializer leaves them out, and setting them
        /// never calls ReportPropertyChanging, so the tracker does not see them as modified.
        /// </summary>
        public ProductoVO ProductoVO { get; set; }
        public bool changed { get; set; }
        public string NombreLista { get; set; }
        public string prodSucId { get; set; }
        public string codigo { get; set; }
        public string descripcion { get; set; }
        public string sucursalOrigen { get; set; }
        public bool activo { get; set; }
        public decimal? stock { get; set; }

        /// <summary>
        /// The columns of the price grid, named as its properties.
        /// </summary>
        public enum Descripcion_Conceptos
        {
            /// <summary>
            /// margen is spelled exactly as the margen property below, so code that turns an enum
            /// value into a string gets the matching property name.
            /// </summary>
            margen
        }

        /// <summary>
        /// Passes this entity to GlobalEntities.DeshacerCambios and returns nothing. What gets
        /// undone is decided there, not in this class.
        /// </summary>
        public void DeshacerCambios()
        {
            GlobalEntities.DeshacerCambios(this);
        }
        #region Factory Method
        /// <summary>
        /// Create a new Precios_ListaPrecios object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="precio">Initial value of the precio property.</param>
        /// <param name="idUsuario">Initial value of the idUsuario property.</param>
        /// <param name="idUsuarioUltimaModificacion">Initial value of the idUsuarioUltimaModificacion property.</param>
        public static Precios_ListaPrecios CreatePrecios_ListaPrecios(int id, decimal precio, int idUsuario, int idUsuarioUltimaModificacion) {
            // Sets the four non-nullable properties through their setters, so each assignment
            // reports a change like any other edit. margen, descuento, fechaAnulado and both
            // relations stay null until set separately.
            Precios_ListaPrecios precios_ListaPrecios = new Precios_ListaPrecios();
            precios_ListaPrecios.id = id;
            precios_ListaPrecios.precio = precio;
            precios_ListaPrecios.idUsuario = idUsuario;
            precios_ListaPrecios.idUsuarioUltimaModificacion = idUsuarioUltimaModificacion;
            return precios_ListaPrecios;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// Key property that is set during object creation.  It is immutable, and cannot be modified after object creation.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int id {
            get {
                return _id;
            }
            set {
                // Only a different value is reported and stored. Reassigning the same id is a
                // no-op and does not touch the key of a tracked entity.
                if (_id != value)
                {
                    ReportPropertyChanging("id");
                    // For an int, SetValidValue hands back the same value. The call is kept for
                    // symmetry with the nullable and string setters.
                    _id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("id");
                }
            }
        }
        /// <summary>
        /// Backing store for the entity key. It is 0 on a new instance until set, through id or
        /// CreatePrecios_ListaPrecios.
        /// </summary>
        private int _id;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public decimal precio {
            get {
                return _precio;
            }
            set {
                // Unlike id, there is no equality check. Assigning the current price still raises
                // Changing then Changed and marks precio modified. Changing must come first so the
                // tracker can record the original value before _precio is overwritten.
                ReportPropertyChanging("precio");
                _precio = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("precio");
            }
        }
        private decimal _precio;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int idUsuario {
            get {
                return _idUsuario;
            }
            set {
                // Not nullable in the schema, so an instance that never had this set carries 0,
                // and that 0 is what gets saved.
                ReportPropertyChanging("idUsuario");
                _idUsuario = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("idUsuario");
            }
        }
        private int _idUsuario;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int idUsuarioUltimaModificacion {
            get {
                return _idUsuarioUltimaModificacion;
            }
            set {
                // Follows the same Changing, assign, Changed order as every other scalar setter.
                // Reordering those steps would break original-value tracking for this column.
                ReportPropertyChanging("idUsuarioUltimaModificacion");
                _idUsuarioUltimaModificacion = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("idUsuarioUltimaModificacion");
            }
        }
        private int _idUsuarioUltimaModificacion;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> fechaAnulado {
            get {
                return _fechaAnulado;
            }
            set {
                // Nullable. null means the row has no void date, and any DateTime value is stored
                // as given.
                ReportPropertyChanging("fechaAnulado");
                _fechaAnulado = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("fechaAnulado");
            }
        }
        private Nullable<global::System.DateTime> _fechaAnulado;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<decimal> margen {
            get {
                return _margen;
            }
            set {
                // Nullable, so a row can have a price with no margin recorded. margen is the only
                // name listed in Descripcion_Conceptos.
                ReportPropertyChanging("margen");
                _margen = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("margen");
            }
        }
        private Nullable<decimal> _margen;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<decimal> descuento {
            get {
                return _descuento;
            }
            set {
                // Nullable like margen. null and 0 are distinct values here, and nothing in this
                // class converts one into the other.
                ReportPropertyChanging("descuento");
                _descuento = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("descuento");
            }
        }
        private Nullable<decimal> _descuento;

        #endregion

        #region Navigation Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_Precios_ListaPrecios_ListaPrecios", "ListaPrecios")]
        public ListaPrecios ListaPrecios {
            get {
                // Returns the Value of the EntityReference for the
                // FK_Precios_ListaPrecios_ListaPrecios association. It is null when the related
                // list is not loaded or not attached, even if ListaPreciosReference already holds
                // its EntityKey.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ListaPrecios>("PuntoDeVentaModel.FK_Precios_ListaPrecios_ListaPrecios", "ListaPrecios").Value;
            }
            // Setting the object replaces the related end on the shared EntityReference, the same
            // one ListaPreciosReference returns.
            set {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ListaPrecios>("PuntoDeVentaModel.FK_Precios_ListaPrecios_ListaPrecios", "ListaPrecios").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<ListaPrecios> ListaPreciosReference {
            get {
                // Gives direct access to the reference, so callers can set its EntityKey, or call
                // Load, without fetching the price list.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ListaPrecios>("PuntoDeVentaModel.FK_Precios_ListaPrecios_ListaPrecios", "ListaPrecios");
            }
            set {
                // A null assignment is ignored, so this setter can never clear the reference. A
                // non-null value is handed to InitializeRelatedReference under the same
                // association and role names used by the getter.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<ListaPrecios>("PuntoDeVentaModel.FK_Precios_ListaPrecios_ListaPrecios", "ListaPrecios", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_Precios_ListaPrecios_Producto", "Producto")]
        public Producto Producto {
            get {
                // Same pattern as ListaPrecios, for the FK_Precios_ListaPrecios_Producto
                // association. Gives null until the product is loaded or attached.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Producto>("PuntoDeVentaModel.FK_Precios_ListaPrecios_Producto", "Producto").Value;
            }
            set {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Producto>("PuntoDeVentaModel.FK_Precios_ListaPrecios_Producto", "Producto").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Producto> ProductoReference {
            get {
                // Callers set this reference's EntityKey to link a product by id alone.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Producto>("PuntoDeVentaModel.FK_Precios_ListaPrecios_Producto", "Producto");
            }
            set {
                // As with ListaPreciosReference, null is skipped and anything else goes to
                // InitializeRelatedReference.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Producto>("PuntoDeVentaModel.FK_Precios_ListaPrecios_Producto", "Producto", value);
                }
            }
        }

        #endregion


    }
}
