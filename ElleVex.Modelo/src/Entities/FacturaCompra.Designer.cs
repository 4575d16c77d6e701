namespace ElleVex.Entities {
        #region Entities
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="PuntoDeVentaModel", Name="FacturaCompra")]
        [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
        [global::System.Serializable()]
        public partial class FacturaCompra : global::System.Data.Objects.DataClasses.EntityObject {

            private int _id;

            private global::System.DateTime _fecha;

            private global::System.String _numeroFactura;

            private global::System.Nullable<decimal> _total;

            private global::System.Nullable<decimal> _iva;

            private global::System.Nullable<decimal> _importeIva;

            private global::System.Nullable<decimal> _descuento;

            private global::System.Nullable<decimal> _otrosImpuestos;

            private global::System.Nullable<int> _idTipoPago;

            private global::System.String _facCSucId;
    
            /// <summary>
            /// Create a new FacturaCompra object.
            /// </summary>
            /// <param name="id">Initial value of the id property.</param>
            /// <param name="fecha">Initial value of the fecha property.</param>
            public static FacturaCompra CreateFacturaCompra(int id, global::System.DateTime fecha) {
                FacturaCompra facturaCompra = new FacturaCompra();
                facturaCompra.id = id;
                facturaCompra.fecha = fecha;
                return facturaCompra;
            }

            public string numero
            {
                get { return this.numeroFactura; }
            }

            #region Primitive Properties
            
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
            [global::System.Runtime.Serialization.DataMemberAttribute()]
            public int id {
                get {
                    return this._id;
                }
                set {
                    if (this._id != value) {
                        this.OnidChanging(value);
                        this.ReportPropertyChanging("id");
                        this._id = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                        this.ReportPropertyChanged("id");
                        this.OnidChanged();
                    }
                }
            }
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
            [global::System.Runtime.Serialization.DataMemberAttribute()]
            public global::System.DateTime fecha {
                get {
                    return this._fecha;
                }
                set {
                    this.OnfechaChanging(value);
                    this.ReportPropertyChanging("fecha");
                    this._fecha = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("fecha");
                    this.OnfechaChanged();
                }
            }
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
            [global::System.Runtime.Serialization.DataMemberAttribute()]
            public global::System.String numeroFactura {
                get {
                    return this._numeroFactura;
                }
                set {
                    this.OnnumeroFacturaChanging(value);
                    this.ReportPropertyChanging("numeroFactura");
                    this._numeroFactura = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                    this.ReportPropertyChanged("numeroFactura");
                    this.OnnumeroFacturaChanged();
                }
            }
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
            [global::System.Runtime.Serialization.DataMemberAttribute()]
            public global::System.Nullable<decimal> total {
                get {
                    return this._total;
                }
                set {
                    this.OntotalChanging(value);
                    this.ReportPropertyChanging("total");
                    this._total = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("total");
                    this.OntotalChanged();
                }
            }
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
            [global::System.Runtime.Serialization.DataMemberAttribute()]
            public global::System.Nullable<decimal> iva {
                get {
                    return this._iva;
                }
                set {
                    this.OnivaChanging(value);
                    this.ReportPropertyChanging("iva");
                    this._iva = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("iva");
                    this.OnivaChanged();
                }
            }
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
            [global::System.Runtime.Serialization.DataMemberAttribute()]
            public global::System.Nullable<decimal> importeIva {
                get {
                    return this._importeIva;
                }
                set {
                    this.OnimporteIvaChanging(value);
                    this.ReportPropertyChanging("importeIva");
                    this._importeIva = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("importeIva");
                    this.OnimporteIvaChanged();
                }
            }
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
            [global::System.Runtime.Serialization.DataMemberAttribute()]
            public global::System.Nullable<decimal> descuento {
                get {
                    return this._descuento;
                }
                set {
                    this.OndescuentoChanging(value);
                    this.ReportPropertyChanging("descuento");
                    this._descuento = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("descuento");
                    this.OndescuentoChanged();
                }
            }
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
            [global::System.Runtime.Serialization.DataMemberAttribute()]
            public global::System.Nullable<decimal> otrosImpuestos {
                get {
                    return this._otrosImpuestos;
                }
                set {
                    this.OnotrosImpuestosChanging(value);
                    this.ReportPropertyChanging("otrosImpuestos");
                    this._otrosImpuestos = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("otrosImpuestos");
                    this.OnotrosImpuestosChanged();
                }
            }
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
            [global::System.Runtime.Serialization.DataMemberAttribute()]
            public global::System.Nullable<int> idTipoPago {
                get {
                    return this._idTipoPago;
                }
                set {
                    this.OnidTipoPagoChanging(value);
                    this.ReportPropertyChanging("idTipoPago");
                    this._idTipoPago = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("idTipoPago");
                    this.OnidTipoPagoChanged();
                }
            }
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
            [global::System.Runtime.Serialization.DataMemberAttribute()]
            public global::System.String facCSucId {
                get {
                    return this._facCSucId;
                }
                set {
                    this.OnfacCSucIdChanging(value);
                    this.ReportPropertyChanging("facCSucId");
                    this._facCSucId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                    this.ReportPropertyChanged("facCSucId");
                    this.OnfacCSucIdChanged();
                }
            }

            public string XmlSucursales { get; set; }
            public string NombreProveedor { get; set; }
            #endregion

            #region Navigation Properties

            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [global::System.Xml.Serialization.XmlIgnoreAttribute()]
            [global::System.Xml.Serialization.SoapIgnoreAttribute()]
            [global::System.Runtime.Serialization.DataMemberAttribute()]
            [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_FacturaCompra_Proveedor", "Proveedor")]
            public Proveedor Proveedor {
                get {
                    return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Proveedor>("PuntoDeVentaModel.FK_FacturaCompra_Proveedor", "Proveedor").Value;
                }
                set {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Proveedor>("PuntoDeVentaModel.FK_FacturaCompra_Proveedor", "Proveedor").Value = value;
                }
            }
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [global::System.ComponentModel.BrowsableAttribute(false)]
            [global::System.Runtime.Serialization.DataMemberAttribute()]
            public global::System.Data.Objects.DataClasses.EntityReference<Proveedor> ProveedorReference {
                get {
                    return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Proveedor>("PuntoDeVentaModel.FK_FacturaCompra_Proveedor", "Proveedor");
                }
                set {
                    if ((value != null)) {
                        ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Proveedor>("PuntoDeVentaModel.FK_FacturaCompra_Proveedor", "Proveedor", value);
                    }
                }
            }

            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [global::System.Xml.Serialization.XmlIgnoreAttribute()]
            [global::System.Xml.Serialization.SoapIgnoreAttribute()]
            [global::System.Runtime.Serialization.DataMemberAttribute()]
            [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_FacturaCompra_TipoFactura", "TipoFactura")]
            public TipoFactura TipoFactura {
                get {
                    return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TipoFactura>("PuntoDeVentaModel.FK_FacturaCompra_TipoFactura", "TipoFactura").Value;
                }
                set {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TipoFactura>("PuntoDeVentaModel.FK_FacturaCompra_TipoFactura", "TipoFactura").Value = value;
                }
            }
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [global::System.ComponentModel.BrowsableAttribute(false)]
            [global::System.Runtime.Serialization.DataMemberAttribute()]
            public global::System.Data.Objects.DataClasses.EntityReference<TipoFactura> TipoFacturaReference {
                get {
                    return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TipoFactura>("PuntoDeVentaModel.FK_FacturaCompra_TipoFactura", "TipoFactura");
                }
                set {
                    if ((value != null)) {
                        ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<TipoFactura>("PuntoDeVentaModel.FK_FacturaCompra_TipoFactura", "TipoFactura", value);
                    }
                }
            }

            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [global::System.Xml.Serialization.XmlIgnoreAttribute()]
            [global::System.Xml.Serialization.SoapIgnoreAttribute()]
            [global::System.Runtime.Serialization.DataMemberAttribute()]
            [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_Compra_FacturaCompra", "Compra")]
            public global::System.Data.Objects.DataClasses.EntityCollection<Compra> Compra {
                get {
                    return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Compra>("PuntoDeVentaModel.FK_Compra_FacturaCompra", "Compra");
                }
                set {
                    if ((value != null)) {
                        ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Compra>("PuntoDeVentaModel.FK_Compra_FacturaCompra", "Compra", value);
                    }
                }
            }

            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [global::System.Xml.Serialization.XmlIgnoreAttribute()]
            [global::System.Xml.Serialization.SoapIgnoreAttribute()]
            [global::System.Runtime.Serialization.DataMemberAttribute()]
            [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_CtaCteProveedor_FacturaCompra", "CtaCteProveedor")]
            public global::System.Data.Objects.DataClasses.EntityCollection<CtaCteProveedor> CtaCteProveedor {
                get {
                    return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<CtaCteProveedor>("PuntoDeVentaModel.FK_CtaCteProveedor_FacturaCompra", "CtaCteProveedor");
                }
                set {
                    if ((value != null)) {
                        ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<CtaCteProveedor>("PuntoDeVentaModel.FK_CtaCteProveedor_FacturaCompra", "CtaCteProveedor", value);
                    }
                }
            }

            #endregion

            #region Partial Methods

            partial void OnidChanging(int value);
            partial void OnidChanged();
            partial void OnfechaChanging(global::System.DateTime value);
            partial void OnfechaChanged();
            partial void OnnumeroFacturaChanging(global::System.String value);
            partial void OnnumeroFacturaChanged();
            partial void OntotalChanging(global::System.Nullable<decimal> value);
            partial void OntotalChanged();
            partial void OnivaChanging(global::System.Nullable<decimal> value);
            partial void OnivaChanged();
            partial void OnimporteIvaChanging(global::System.Nullable<decimal> value);
            partial void OnimporteIvaChanged();
            partial void OndescuentoChanging(global::System.Nullable<decimal> value);
            partial void OndescuentoChanged();
            partial void OnotrosImpuestosChanging(global::System.Nullable<decimal> value);
            partial void OnotrosImpuestosChanged();
            partial void OnidTipoPagoChanging(global::System.Nullable<int> value);
            partial void OnidTipoPagoChanged();
            partial void OnfacCSucIdChanging(global::System.String value);
            partial void OnfacCSucIdChanged();

            #endregion

        }

       
        #endregion

}
