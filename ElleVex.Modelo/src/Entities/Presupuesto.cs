/*
 * Defines the Entity Framework entity for a quote header: number, date, active flag, totals, VAT
 * amounts, and optional void and user data. It links to its client, invoice and invoice type, and
 * owns collections of details and discounts. Every scalar setter brackets the assignment with
 * ReportPropertyChanging and ReportPropertyChanged, so the object context can track original and
 * current values. The navigation properties go through the relationship manager under association
 * names that must match the PuntoDeVentaModel schema. Traducir, declared in the partial
 * counterpart, fills these properties and references from an invoice value object.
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
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="PuntoDeVentaModel", Name="Presupuesto")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class Presupuesto : EntityObject {
        /// <summary>
        /// Sets every non-nullable column, including the key, through the normal setters. A null
        /// nroPresupuesto makes the NroPresupuesto setter throw, since that column does not allow
        /// null. The nullable columns and all relations are left unset.
        /// </summary>
        public static Presupuesto CreatePresupuesto(int id, global::System.DateTime fecha, string nroPresupuesto, global::System.Boolean active, decimal total, decimal subtotal, decimal iva, decimal descuento) {
            Presupuesto presupuesto = new Presupuesto();
            presupuesto.id = id;
            presupuesto.Fecha = fecha;
            presupuesto.NroPresupuesto = nroPresupuesto;
            presupuesto.Active = active;
            presupuesto.total = total;
            presupuesto.subtotal = subtotal;
            presupuesto.iva = iva;
            presupuesto.descuento = descuento;
            return presupuesto;
        }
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
                // Only a changed key is reported. Assigning the current id does nothing.
                if (_id != value)
                {
                    ReportPropertyChanging("id");
                    _id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("id");
                }
            }
        }
        /// <summary>
        /// Starts at 0 on new instances. Traducir never assigns it, so translated quotes keep 0
        /// here.
        /// </summary>
        private int _id;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime Fecha {
            get {
                return _Fecha;
            }
            set {
                // No equality check here. Reassigning the same date still marks Fecha modified for
                // the next save.
                ReportPropertyChanging("Fecha");
                _Fecha = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Fecha");
            }
        }
        private global::System.DateTime _Fecha;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string NroPresupuesto {
            get {
                return _NroPresupuesto;
            }
            set {
                ReportPropertyChanging("NroPresupuesto");
                // The false argument makes SetValidValue reject null with an exception. An empty
                // string is not null, so it passes.
                _NroPresupuesto = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("NroPresupuesto");
            }
        }
        private string _NroPresupuesto;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean Active {
            get {
                return _Active;
            }
            set {
                // Not nullable, so a new instance reads false until set. Traducir always sets it
                // to true.
                ReportPropertyChanging("Active");
                _Active = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Active");
            }
        }
        private global::System.Boolean _Active;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public decimal total {
            get {
                return _total;
            }
            set {
                // Changing is reported before _total is overwritten, so the tracker keeps the
                // prior amount as the original value.
                ReportPropertyChanging("total");
                _total = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("total");
            }
        }
        private decimal _total;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string sucursal {
            get {
                return _sucursal;
            }
            set {
                ReportPropertyChanging("sucursal");
                // The true argument lets sucursal be null. Traducir never assigns it, so
                // translated quotes leave it null.
                _sucursal = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("sucursal");
            }
        }
        private string _sucursal;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public decimal subtotal {
            get {
                return _subtotal;
            }
            set {
                // The same report, assign, report order as total. subtotal is required in the
                // schema and defaults to 0.
                ReportPropertyChanging("subtotal");
                _subtotal = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("subtotal");
            }
        }
        private decimal _subtotal;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<int> idUsuario {
            get {
                return _idUsuario;
            }
            set {
                // Nullable user id. Traducir fills idUsuarioVenta but leaves this one null.
                ReportPropertyChanging("idUsuario");
                _idUsuario = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("idUsuario");
            }
        }
        private Nullable<int> _idUsuario;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> fechaAnulacion {
            get {
                return _fechaAnulacion;
            }
            set {
                // Nullable. null is the only value that means no void date, and nothing here ties
                // it to Active.
                ReportPropertyChanging("fechaAnulacion");
                _fechaAnulacion = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("fechaAnulacion");
            }
        }
        private Nullable<global::System.DateTime> _fechaAnulacion;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<int> idUsuarioAnulacion {
            get {
                return _idUsuarioAnulacion;
            }
            set {
                // Nullable user id paired with fechaAnulacion, but neither setter checks the
                // other, so either one can be set on its own.
                ReportPropertyChanging("idUsuarioAnulacion");
                _idUsuarioAnulacion = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("idUsuarioAnulacion");
            }
        }
        private Nullable<int> _idUsuarioAnulacion;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public decimal iva {
            get {
                return _iva;
            }
            set {
                // Required decimal that CreatePresupuesto sets. Traducir leaves it at 0 and fills
                // importeIva and importeIva105 instead.
                ReportPropertyChanging("iva");
                _iva = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("iva");
            }
        }
        private decimal _iva;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<int> idUsuarioVenta {
            get {
                return _idUsuarioVenta;
            }
            set {
                // Nullable. Traducir copies idUsuarioVendedor from the value object into it.
                ReportPropertyChanging("idUsuarioVenta");
                _idUsuarioVenta = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("idUsuarioVenta");
            }
        }
        private Nullable<int> _idUsuarioVenta;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public decimal descuento {
            get {
                return _descuento;
            }
            set {
                // Required and 0 by default. The per-discount amounts live in the
                // PresupuestoDescuento collection, and nothing in this class adds them up into
                // this field.
                ReportPropertyChanging("descuento");
                _descuento = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("descuento");
            }
        }
        private decimal _descuento;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<decimal> importeIva {
            get {
                return _importeIva;
            }
            set {
                // Nullable VAT amount. Traducir fills it from ImporteIVA2.
                ReportPropertyChanging("importeIva");
                _importeIva = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("importeIva");
            }
        }
        private Nullable<decimal> _importeIva;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<decimal> importeIva105 {
            get {
                return _importeIva105;
            }
            set {
                // Nullable VAT amount. Traducir fills it from ImporteIVA1.
                ReportPropertyChanging("importeIva105");
                _importeIva105 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("importeIva105");
            }
        }
        private Nullable<decimal> _importeIva105;

        #endregion

        #region Navigation Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_Presupuesto_Cliente", "Cliente")]
        public Cliente Cliente {
            get {
                // Returns the loaded or attached Cliente, or null. A key set only through
                // ClienteReference.EntityKey does not populate this Value.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Cliente>("PuntoDeVentaModel.FK_Presupuesto_Cliente", "Cliente").Value;
            }
            set {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Cliente>("PuntoDeVentaModel.FK_Presupuesto_Cliente", "Cliente").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Cliente> ClienteReference {
            get {
                // Traducir sets EntityKey on this reference to link a client by id.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Cliente>("PuntoDeVentaModel.FK_Presupuesto_Cliente", "Cliente");
            }
            set {
                // Null is ignored, so the client link cannot be cleared through this setter.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Cliente>("PuntoDeVentaModel.FK_Presupuesto_Cliente", "Cliente", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_Presupuesto_Factura", "Factura")]
        public Factura Factura {
            get {
                // Returns the linked invoice through the FK_Presupuesto_Factura association, or
                // null when not loaded or attached.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Factura>("PuntoDeVentaModel.FK_Presupuesto_Factura", "Factura").Value;
            }
            set {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Factura>("PuntoDeVentaModel.FK_Presupuesto_Factura", "Factura").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Factura> FacturaReference {
            get {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Factura>("PuntoDeVentaModel.FK_Presupuesto_Factura", "Factura");
            }
            set {
                // Skips null, and otherwise initializes the reference under the same association
                // and role names as the getter.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Factura>("PuntoDeVentaModel.FK_Presupuesto_Factura", "Factura", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_PresupuestosDetalles_Presupuestos", "PresupuestoDetalle")]
        public EntityCollection<PresupuestoDetalle> PresupuestoDetalle {
            get {
                // Returns the tracked collection of detail rows. Adding a detail here also sets
                // that detail's link back to this quote.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<PresupuestoDetalle>("PuntoDeVentaModel.FK_PresupuestosDetalles_Presupuestos", "PresupuestoDetalle");
            }
            set {
                // A null value is skipped. A new collection is handed to
                // InitializeRelatedCollection, which Traducir relies on when it assigns empty
                // collections before adding rows.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<PresupuestoDetalle>("PuntoDeVentaModel.FK_PresupuestosDetalles_Presupuestos", "PresupuestoDetalle", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_PresupuestoDescuento_Presupuesto", "PresupuestoDescuento")]
        public EntityCollection<PresupuestoDescuento> PresupuestoDescuento {
            get {
                // Holds the quote-level discounts. Traducir fills it only with discounts whose
                // idProducto is 0.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<PresupuestoDescuento>("PuntoDeVentaModel.FK_PresupuestoDescuento_Presupuesto", "PresupuestoDescuento");
            }
            set {
                // Uses the same null guard and initialization path as PresupuestoDetalle.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<PresupuestoDescuento>("PuntoDeVentaModel.FK_PresupuestoDescuento_Presupuesto", "PresupuestoDescuento", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_Presupuesto_TipoFactura", "TipoFactura")]
        public TipoFactura TipoFactura {
            get {
                // Returns the related TipoFactura, or null when only its key is known.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TipoFactura>("PuntoDeVentaModel.FK_Presupuesto_TipoFactura", "TipoFactura").Value;
            }
            set {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TipoFactura>("PuntoDeVentaModel.FK_Presupuesto_TipoFactura", "TipoFactura").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<TipoFactura> TipoFacturaReference {
            get {
                // Traducir always sets this reference's EntityKey, so every translated quote
                // carries an invoice type id.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TipoFactura>("PuntoDeVentaModel.FK_Presupuesto_TipoFactura", "TipoFactura");
            }
            set {
                // Null is ignored here, the same as for the other reference setters.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<TipoFactura>("PuntoDeVentaModel.FK_Presupuesto_TipoFactura", "TipoFactura", value);
                }
            }
        }

        #endregion


    }
}
