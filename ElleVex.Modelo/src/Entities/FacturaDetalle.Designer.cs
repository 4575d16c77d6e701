using System;
using System.Collections.Generic;
namespace ElleVex.Entities {
    
    
    #region Entities
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="PuntoDeVentaModel", Name="FacturaDetalle")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public partial class FacturaDetalle : global::System.Data.Objects.DataClasses.EntityObject {
        
        private int _id;

        private decimal _cantidad;

        private string _nombreProducto;

        private string _descripcion;
        
        private decimal _precio;
        
        private decimal _total;
        
        private bool _fueSugerido;
        
        private decimal _descuento;
        
        private global::System.Nullable<decimal> _iva;
        
        private global::System.Nullable<decimal> _importeIva;
        
        private global::System.Nullable<decimal> _costo;
        
        private global::System.Nullable<decimal> _ganancia;
        
        private global::System.Nullable<int> _idListaPrecio;
        
        private global::System.Nullable<decimal> _precioSenia;
        
        private global::System.Nullable<global::System.DateTime> _fecha;
        
        private global::System.Nullable<int> _idTipoFactura;
        
        private global::System.Nullable<int> _idUsuario;
        
        private global::System.Nullable<int> _idUsuarioAnulacion;
        
        private global::System.Nullable<int> _idUsuarioVenta;
        
        private global::System.String _origen;

        public List<Producto> ProductosList
        {
            get { return new List<Producto>() { this.Producto }; }
        }

        public bool EsDescuento { get; set; }

        public int idProducto { get; set; }

        public string ProductoDescripcion { get; set; }

        /// <summary>
        /// The day the line was sold: its own date, else the invoice's.
        /// </summary>
        public global::System.DateTime fechaAlta
        {
            get { return this.fecha ?? (this.Factura != null ? this.Factura.fecha : default(global::System.DateTime)); }
        }
        
        /// <summary>
        /// Create a new FacturaDetalle object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="cantidad">Initial value of the cantidad property.</param>
        /// <param name="precio">Initial value of the precio property.</param>
        /// <param name="total">Initial value of the total property.</param>
        /// <param name="fueSugerido">Initial value of the fueSugerido property.</param>
        /// <param name="descuento">Initial value of the descuento property.</param>
        public static FacturaDetalle CreateFacturaDetalle(int id, decimal cantidad, decimal precio, decimal total, bool fueSugerido, decimal descuento) {
            FacturaDetalle facturaDetalle = new FacturaDetalle();
            facturaDetalle.id = id;
            facturaDetalle.cantidad = cantidad;
            facturaDetalle.precio = precio;
            facturaDetalle.total = total;
            facturaDetalle.fueSugerido = fueSugerido;
            facturaDetalle.descuento = descuento;
            return facturaDetalle;
        }
        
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
        public decimal cantidad {
            get {
                return this._cantidad;
            }
            set {
                this.OncantidadChanging(value);
                this.ReportPropertyChanging("cantidad");
                this._cantidad = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("cantidad");
                this.OncantidadChanged();
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string nombreProducto {
            get 
            { 
                return this._nombreProducto;
            }
            set {
                this.OnnombreProductoChanging(value);
                this.ReportPropertyChanging("nombreProducto");
                this._nombreProducto = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("nombreProducto");
                this.OnnombreProductoChanged();
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string descripcion {
            get 
            { 
                return this._descripcion;
            }
            set {
                this.OndescripcionChanging(value);
                this.ReportPropertyChanging("descripcion");
                this._descripcion = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("descripcion");
                this.OndescripcionChanged();
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public decimal precio {
            get {
                return this._precio;
            }
            set {
                this.OnprecioChanging(value);
                this.ReportPropertyChanging("precio");
                this._precio = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("precio");
                this.OnprecioChanged();
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public decimal total {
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
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool fueSugerido {
            get {
                return this._fueSugerido;
            }
            set {
                this.OnfueSugeridoChanging(value);
                this.ReportPropertyChanging("fueSugerido");
                this._fueSugerido = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("fueSugerido");
                this.OnfueSugeridoChanged();
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public decimal descuento {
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
        public global::System.Nullable<decimal> costo {
            get {
                return this._costo;
            }
            set {
                this.OncostoChanging(value);
                this.ReportPropertyChanging("costo");
                this._costo = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("costo");
                this.OncostoChanged();
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<decimal> ganancia {
            get {
                return this._ganancia;
            }
            set {
                this.OngananciaChanging(value);
                this.ReportPropertyChanging("ganancia");
                this._ganancia = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ganancia");
                this.OngananciaChanged();
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<int> idListaPrecio {
            get {
                return this._idListaPrecio;
            }
            set {
                this.OnidListaPrecioChanging(value);
                this.ReportPropertyChanging("idListaPrecio");
                this._idListaPrecio = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("idListaPrecio");
                this.OnidListaPrecioChanged();
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<decimal> precioSenia {
            get {
                return this._precioSenia;
            }
            set {
                this.OnprecioSeniaChanging(value);
                this.ReportPropertyChanging("precioSenia");
                this._precioSenia = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("precioSenia");
                this.OnprecioSeniaChanged();
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.DateTime> fecha {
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
        public global::System.Nullable<int> idTipoFactura {
            get {
                return this._idTipoFactura;
            }
            set {
                this.OnidTipoFacturaChanging(value);
                this.ReportPropertyChanging("idTipoFactura");
                this._idTipoFactura = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("idTipoFactura");
                this.OnidTipoFacturaChanged();
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<int> idUsuario {
            get {
                return this._idUsuario;
            }
            set {
                this.OnidUsuarioChanging(value);
                this.ReportPropertyChanging("idUsuario");
                this._idUsuario = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("idUsuario");
                this.OnidUsuarioChanged();
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<int> idUsuarioAnulacion {
            get {
                return this._idUsuarioAnulacion;
            }
            set {
                this.OnidUsuarioAnulacionChanging(value);
                this.ReportPropertyChanging("idUsuarioAnulacion");
                this._idUsuarioAnulacion = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("idUsuarioAnulacion");
                this.OnidUsuarioAnulacionChanged();
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<int> idUsuarioVenta {
            get {
                return this._idUsuarioVenta;
            }
            set {
                this.OnidUsuarioVentaChanging(value);
                this.ReportPropertyChanging("idUsuarioVenta");
                this._idUsuarioVenta = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("idUsuarioVenta");
                this.OnidUsuarioVentaChanged();
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string origen {
            get {
                return this._origen;
            }
            set {
                this.OnorigenChanging(value);
                this.ReportPropertyChanging("origen");
                this._origen = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("origen");
                this.OnorigenChanged();
            }
        }
        #endregion
        
        #region Navigation Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_FacturasDetalles_Facturas", "Factura")]
        public Factura Factura {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Factura>("PuntoDeVentaModel.FK_FacturasDetalles_Facturas", "Factura").Value;
            }
            set {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Factura>("PuntoDeVentaModel.FK_FacturasDetalles_Facturas", "Factura").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<Factura> FacturaReference {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Factura>("PuntoDeVentaModel.FK_FacturasDetalles_Facturas", "Factura");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Factura>("PuntoDeVentaModel.FK_FacturasDetalles_Facturas", "Factura", value);
                }
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_Descuentos_FacturasDetalles", "FacturaDescuento")]
        public global::System.Data.Objects.DataClasses.EntityCollection<Descuento> Descuentos {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Descuento>("PuntoDeVentaModel.FK_Descuentos_FacturasDetalles", "FacturaDescuento");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Descuento>("PuntoDeVentaModel.FK_Descuentos_FacturasDetalles", "FacturaDescuento", value);
                }
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_FacturasDetalles_Productos", "Producto")]
        public Producto Producto {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Producto>("PuntoDeVentaModel.FK_FacturasDetalles_Productos", "Producto").Value;
            }
            set {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Producto>("PuntoDeVentaModel.FK_FacturasDetalles_Productos", "Producto").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<Producto> ProductoReference {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Producto>("PuntoDeVentaModel.FK_FacturasDetalles_Productos", "Producto");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Producto>("PuntoDeVentaModel.FK_FacturasDetalles_Productos", "Producto", value);
                }
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_FacturasDetalles_Promociones", "Promocion")]
        public Promocion Promocion {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Promocion>("PuntoDeVentaModel.FK_FacturasDetalles_Promociones", "Promocion").Value;
            }
            set {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Promocion>("PuntoDeVentaModel.FK_FacturasDetalles_Promociones", "Promocion").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<Promocion> PromocionReference {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Promocion>("PuntoDeVentaModel.FK_FacturasDetalles_Promociones", "Promocion");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Promocion>("PuntoDeVentaModel.FK_FacturasDetalles_Promociones", "Promocion", value);
                }
            }
        }
        #endregion
        
        #region Methods
        public override string ToString()
        {
            return string.Format("{0}   {1}                             {2}", this.cantidad, this.descripcion, this.precio.ToString("N2"));
        }
        #endregion

        #region Partial Methods

        partial void OnidChanging(int value);
        partial void OnidChanged();
        partial void OncantidadChanging(decimal value);
        partial void OncantidadChanged();
        partial void OnnombreProductoChanging(string value);
        partial void OnnombreProductoChanged();
        partial void OndescripcionChanging(string value);
        partial void OndescripcionChanged();
        partial void OnprecioChanging(decimal value);
        partial void OnprecioChanged();
        partial void OntotalChanging(decimal value);
        partial void OntotalChanged();
        partial void OnfueSugeridoChanging(bool value);
        partial void OnfueSugeridoChanged();
        partial void OndescuentoChanging(decimal value);
        partial void OndescuentoChanged();
        partial void OnivaChanging(global::System.Nullable<decimal> value);
        partial void OnivaChanged();
        partial void OnimporteIvaChanging(global::System.Nullable<decimal> value);
        partial void OnimporteIvaChanged();
        partial void OncostoChanging(global::System.Nullable<decimal> value);
        partial void OncostoChanged();
        partial void OngananciaChanging(global::System.Nullable<decimal> value);
        partial void OngananciaChanged();
        partial void OnidListaPrecioChanging(global::System.Nullable<int> value);
        partial void OnidListaPrecioChanged();
        partial void OnprecioSeniaChanging(global::System.Nullable<decimal> value);
        partial void OnprecioSeniaChanged();
        partial void OnfechaChanging(global::System.Nullable<global::System.DateTime> value);
        partial void OnfechaChanged();
        partial void OnidTipoFacturaChanging(global::System.Nullable<int> value);
        partial void OnidTipoFacturaChanged();
        partial void OnidUsuarioChanging(global::System.Nullable<int> value);
        partial void OnidUsuarioChanged();
        partial void OnidUsuarioAnulacionChanging(global::System.Nullable<int> value);
        partial void OnidUsuarioAnulacionChanged();
        partial void OnidUsuarioVentaChanging(global::System.Nullable<int> value);
        partial void OnidUsuarioVentaChanged();
        partial void OnorigenChanging(string value);
        partial void OnorigenChanged();

        #endregion
    }

}
