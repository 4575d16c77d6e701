using System;
using System.ComponentModel;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ElleVex.Entities
{
    #region Entities

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="PuntoDeVentaModel", Name="Recibo")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class Recibo : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new Recibo object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="numero">Initial value of the Numero property.</param>
        /// <param name="fecha">Initial value of the Fecha property.</param>
        public static Recibo CreateRecibo(global::System.Int32 id, global::System.String numero, global::System.DateTime fecha)
        {
            Recibo recibo = new Recibo();
            recibo.Id = id;
            recibo.Numero = numero;
            recibo.Fecha = fecha;
            return recibo;
        }
        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if (_Id != value)
                {
                    OnIdChanging(value);
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                    OnIdChanged();
                }
            }
        }
        private global::System.Int32 _Id;
        partial void OnIdChanging(global::System.Int32 value);
        partial void OnIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Numero
        {
            get
            {
                return _Numero;
            }
            set
            {
                OnNumeroChanging(value);
                ReportPropertyChanging("Numero");
                _Numero = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Numero");
                OnNumeroChanged();
            }
        }
        private global::System.String _Numero;
        partial void OnNumeroChanging(global::System.String value);
        partial void OnNumeroChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime Fecha
        {
            get
            {
                return _Fecha;
            }
            set
            {
                OnFechaChanging(value);
                ReportPropertyChanging("Fecha");
                _Fecha = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Fecha");
                OnFechaChanged();
            }
        }
        private global::System.DateTime _Fecha;
        partial void OnFechaChanging(global::System.DateTime value);
        partial void OnFechaChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> IdFactura
        {
            get
            {
                return _IdFactura;
            }
            set
            {
                OnIdFacturaChanging(value);
                ReportPropertyChanging("IdFactura");
                _IdFactura = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IdFactura");
                OnIdFacturaChanged();
            }
        }
        private Nullable<global::System.Int32> _IdFactura;
        partial void OnIdFacturaChanging(Nullable<global::System.Int32> value);
        partial void OnIdFacturaChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> IdCliente
        {
            get
            {
                return _IdCliente;
            }
            set
            {
                OnIdClienteChanging(value);
                ReportPropertyChanging("IdCliente");
                _IdCliente = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IdCliente");
                OnIdClienteChanged();
            }
        }
        private Nullable<global::System.Int32> _IdCliente;
        partial void OnIdClienteChanging(Nullable<global::System.Int32> value);
        partial void OnIdClienteChanged();

        #endregion

    
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_Recibo_Cliente", "Cliente")]
        public Cliente Cliente
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Cliente>("PuntoDeVentaModel.FK_Recibo_Cliente", "Cliente").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Cliente>("PuntoDeVentaModel.FK_Recibo_Cliente", "Cliente").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Cliente> ClienteReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Cliente>("PuntoDeVentaModel.FK_Recibo_Cliente", "Cliente");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Cliente>("PuntoDeVentaModel.FK_Recibo_Cliente", "Cliente", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_Recibo_Factura", "Factura")]
        public Factura Factura
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Factura>("PuntoDeVentaModel.FK_Recibo_Factura", "Factura").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Factura>("PuntoDeVentaModel.FK_Recibo_Factura", "Factura").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Factura> FacturaReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Factura>("PuntoDeVentaModel.FK_Recibo_Factura", "Factura");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Factura>("PuntoDeVentaModel.FK_Recibo_Factura", "Factura", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_Pago_Recibo", "Pago")]
        public EntityCollection<Pago> Pago
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Pago>("PuntoDeVentaModel.FK_Pago_Recibo", "Pago");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Pago>("PuntoDeVentaModel.FK_Pago_Recibo", "Pago", value);
                }
            }
        }

        #endregion

    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="PuntoDeVentaModel", Name="RFID")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class RFID : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new RFID object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="tag">Initial value of the tag property.</param>
        /// <param name="idProducto">Initial value of the idProducto property.</param>
        /// <param name="codigo">Initial value of the codigo property.</param>
        /// <param name="fechaCreacion">Initial value of the fechaCreacion property.</param>
        /// <param name="idUsuario">Initial value of the idUsuario property.</param>
        public static RFID CreateRFID(global::System.Int32 id, global::System.String tag, global::System.Int32 idProducto, global::System.String codigo, global::System.DateTime fechaCreacion, global::System.Int32 idUsuario)
        {
            RFID rFID = new RFID();
            rFID.id = id;
            rFID.tag = tag;
            rFID.idProducto = idProducto;
            rFID.codigo = codigo;
            rFID.fechaCreacion = fechaCreacion;
            rFID.idUsuario = idUsuario;
            return rFID;
        }
        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 id
        {
            get
            {
                return _id;
            }
            set
            {
                if (_id != value)
                {
                    OnidChanging(value);
                    ReportPropertyChanging("id");
                    _id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("id");
                    OnidChanged();
                }
            }
        }
        private global::System.Int32 _id;
        partial void OnidChanging(global::System.Int32 value);
        partial void OnidChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String tag
        {
            get
            {
                return _tag;
            }
            set
            {
                OntagChanging(value);
                ReportPropertyChanging("tag");
                _tag = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("tag");
                OntagChanged();
            }
        }
        private global::System.String _tag;
        partial void OntagChanging(global::System.String value);
        partial void OntagChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 idProducto
        {
            get
            {
                return _idProducto;
            }
            set
            {
                OnidProductoChanging(value);
                ReportPropertyChanging("idProducto");
                _idProducto = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("idProducto");
                OnidProductoChanged();
            }
        }
        private global::System.Int32 _idProducto;
        partial void OnidProductoChanging(global::System.Int32 value);
        partial void OnidProductoChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String codigo
        {
            get
            {
                return _codigo;
            }
            set
            {
                OncodigoChanging(value);
                ReportPropertyChanging("codigo");
                _codigo = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("codigo");
                OncodigoChanged();
            }
        }
        private global::System.String _codigo;
        partial void OncodigoChanging(global::System.String value);
        partial void OncodigoChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime fechaCreacion
        {
            get
            {
                return _fechaCreacion;
            }
            set
            {
                OnfechaCreacionChanging(value);
                ReportPropertyChanging("fechaCreacion");
                _fechaCreacion = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("fechaCreacion");
                OnfechaCreacionChanged();
            }
        }
        private global::System.DateTime _fechaCreacion;
        partial void OnfechaCreacionChanging(global::System.DateTime value);
        partial void OnfechaCreacionChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 idUsuario
        {
            get
            {
                return _idUsuario;
            }
            set
            {
                OnidUsuarioChanging(value);
                ReportPropertyChanging("idUsuario");
                _idUsuario = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("idUsuario");
                OnidUsuarioChanged();
            }
        }
        private global::System.Int32 _idUsuario;
        partial void OnidUsuarioChanging(global::System.Int32 value);
        partial void OnidUsuarioChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> idProveedor
        {
            get
            {
                return _idProveedor;
            }
            set
            {
                OnidProveedorChanging(value);
                ReportPropertyChanging("idProveedor");
                _idProveedor = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("idProveedor");
                OnidProveedorChanged();
            }
        }
        private Nullable<global::System.Int32> _idProveedor;
        partial void OnidProveedorChanging(Nullable<global::System.Int32> value);
        partial void OnidProveedorChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Decimal> stockMinimo
        {
            get
            {
                return _stockMinimo;
            }
            set
            {
                OnstockMinimoChanging(value);
                ReportPropertyChanging("stockMinimo");
                _stockMinimo = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("stockMinimo");
                OnstockMinimoChanged();
            }
        }
        private Nullable<global::System.Decimal> _stockMinimo;
        partial void OnstockMinimoChanging(Nullable<global::System.Decimal> value);
        partial void OnstockMinimoChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> idTalle
        {
            get
            {
                return _idTalle;
            }
            set
            {
                OnidTalleChanging(value);
                ReportPropertyChanging("idTalle");
                _idTalle = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("idTalle");
                OnidTalleChanged();
            }
        }
        private Nullable<global::System.Int32> _idTalle;
        partial void OnidTalleChanging(Nullable<global::System.Int32> value);
        partial void OnidTalleChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String idColor
        {
            get
            {
                return _idColor;
            }
            set
            {
                OnidColorChanging(value);
                ReportPropertyChanging("idColor");
                _idColor = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("idColor");
                OnidColorChanged();
            }
        }
        private global::System.String _idColor;
        partial void OnidColorChanging(global::System.String value);
        partial void OnidColorChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> temporada
        {
            get
            {
                return _temporada;
            }
            set
            {
                OntemporadaChanging(value);
                ReportPropertyChanging("temporada");
                _temporada = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("temporada");
                OntemporadaChanged();
            }
        }
        private Nullable<global::System.Int32> _temporada;
        partial void OntemporadaChanging(Nullable<global::System.Int32> value);
        partial void OntemporadaChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> idCategoria
        {
            get
            {
                return _idCategoria;
            }
            set
            {
                OnidCategoriaChanging(value);
                ReportPropertyChanging("idCategoria");
                _idCategoria = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("idCategoria");
                OnidCategoriaChanged();
            }
        }
        private Nullable<global::System.Int32> _idCategoria;
        partial void OnidCategoriaChanging(Nullable<global::System.Int32> value);
        partial void OnidCategoriaChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> idProductoPadre
        {
            get
            {
                return _idProductoPadre;
            }
            set
            {
                OnidProductoPadreChanging(value);
                ReportPropertyChanging("idProductoPadre");
                _idProductoPadre = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("idProductoPadre");
                OnidProductoPadreChanged();
            }
        }
        private Nullable<global::System.Int32> _idProductoPadre;
        partial void OnidProductoPadreChanging(Nullable<global::System.Int32> value);
        partial void OnidProductoPadreChanged();

        #endregion

    
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="PuntoDeVentaModel", Name="Rol")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class Rol : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new Rol object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        public static Rol CreateRol(global::System.Int32 id)
        {
            Rol rol = new Rol();
            rol.id = id;
            return rol;
        }
        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 id
        {
            get
            {
                return _id;
            }
            set
            {
                if (_id != value)
                {
                    OnidChanging(value);
                    ReportPropertyChanging("id");
                    _id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("id");
                    OnidChanged();
                }
            }
        }
        private global::System.Int32 _id;
        partial void OnidChanging(global::System.Int32 value);
        partial void OnidChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String descripcion
        {
            get
            {
                return _descripcion;
            }
            set
            {
                OndescripcionChanging(value);
                ReportPropertyChanging("descripcion");
                _descripcion = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("descripcion");
                OndescripcionChanged();
            }
        }
        private global::System.String _descripcion;
        partial void OndescripcionChanging(global::System.String value);
        partial void OndescripcionChanged();

        #endregion

    
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_UsuariosRoles_Roles", "UsuarioRol")]
        public EntityCollection<UsuarioRol> UsuarioRol
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<UsuarioRol>("PuntoDeVentaModel.FK_UsuariosRoles_Roles", "UsuarioRol");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<UsuarioRol>("PuntoDeVentaModel.FK_UsuariosRoles_Roles", "UsuarioRol", value);
                }
            }
        }

        #endregion

    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="PuntoDeVentaModel", Name="Senia")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class Senia : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new Senia object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="idCliente">Initial value of the idCliente property.</param>
        /// <param name="idTipoPago">Initial value of the idTipoPago property.</param>
        /// <param name="monto">Initial value of the monto property.</param>
        /// <param name="fecha">Initial value of the fecha property.</param>
        /// <param name="esVigente">Initial value of the esVigente property.</param>
        public static Senia CreateSenia(global::System.Int32 id, global::System.Int32 idCliente, global::System.Int32 idTipoPago, global::System.Decimal monto, global::System.DateTime fecha, global::System.Boolean esVigente)
        {
            Senia senia = new Senia();
            senia.id = id;
            senia.idCliente = idCliente;
            senia.idTipoPago = idTipoPago;
            senia.monto = monto;
            senia.fecha = fecha;
            senia.esVigente = esVigente;
            return senia;
        }
        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 id
        {
            get
            {
                return _id;
            }
            set
            {
                if (_id != value)
                {
                    OnidChanging(value);
                    ReportPropertyChanging("id");
                    _id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("id");
                    OnidChanged();
                }
            }
        }
        private global::System.Int32 _id;
        partial void OnidChanging(global::System.Int32 value);
        partial void OnidChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 idCliente
        {
            get
            {
                return _idCliente;
            }
            set
            {
                OnidClienteChanging(value);
                ReportPropertyChanging("idCliente");
                _idCliente = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("idCliente");
                OnidClienteChanged();
            }
        }
        private global::System.Int32 _idCliente;
        partial void OnidClienteChanging(global::System.Int32 value);
        partial void OnidClienteChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 idTipoPago
        {
            get
            {
                return _idTipoPago;
            }
            set
            {
                OnidTipoPagoChanging(value);
                ReportPropertyChanging("idTipoPago");
                _idTipoPago = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("idTipoPago");
                OnidTipoPagoChanged();
            }
        }
        private global::System.Int32 _idTipoPago;
        partial void OnidTipoPagoChanging(global::System.Int32 value);
        partial void OnidTipoPagoChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Decimal monto
        {
            get
            {
                return _monto;
            }
            set
            {
                OnmontoChanging(value);
                ReportPropertyChanging("monto");
                _monto = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("monto");
                OnmontoChanged();
            }
        }
        private global::System.Decimal _monto;
        partial void OnmontoChanging(global::System.Decimal value);
        partial void OnmontoChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime fecha
        {
            get
            {
                return _fecha;
            }
            set
            {
                OnfechaChanging(value);
                ReportPropertyChanging("fecha");
                _fecha = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("fecha");
                OnfechaChanged();
            }
        }
        private global::System.DateTime _fecha;
        partial void OnfechaChanging(global::System.DateTime value);
        partial void OnfechaChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean esVigente
        {
            get
            {
                return _esVigente;
            }
            set
            {
                OnesVigenteChanging(value);
                ReportPropertyChanging("esVigente");
                _esVigente = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("esVigente");
                OnesVigenteChanged();
            }
        }
        private global::System.Boolean _esVigente;
        partial void OnesVigenteChanging(global::System.Boolean value);
        partial void OnesVigenteChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> duracion
        {
            get
            {
                return _duracion;
            }
            set
            {
                OnduracionChanging(value);
                ReportPropertyChanging("duracion");
                _duracion = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("duracion");
                OnduracionChanged();
            }
        }
        private Nullable<global::System.Int32> _duracion;
        partial void OnduracionChanging(Nullable<global::System.Int32> value);
        partial void OnduracionChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> idFactura
        {
            get
            {
                return _idFactura;
            }
            set
            {
                OnidFacturaChanging(value);
                ReportPropertyChanging("idFactura");
                _idFactura = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("idFactura");
                OnidFacturaChanged();
            }
        }
        private Nullable<global::System.Int32> _idFactura;
        partial void OnidFacturaChanging(Nullable<global::System.Int32> value);
        partial void OnidFacturaChanged();

        #endregion

    
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_Senia_Cliente", "Cliente")]
        public Cliente Cliente
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Cliente>("PuntoDeVentaModel.FK_Senia_Cliente", "Cliente").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Cliente>("PuntoDeVentaModel.FK_Senia_Cliente", "Cliente").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Cliente> ClienteReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Cliente>("PuntoDeVentaModel.FK_Senia_Cliente", "Cliente");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Cliente>("PuntoDeVentaModel.FK_Senia_Cliente", "Cliente", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_Senia_TipoPago", "TipoPago")]
        public TipoPago TipoPago
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TipoPago>("PuntoDeVentaModel.FK_Senia_TipoPago", "TipoPago").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TipoPago>("PuntoDeVentaModel.FK_Senia_TipoPago", "TipoPago").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<TipoPago> TipoPagoReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TipoPago>("PuntoDeVentaModel.FK_Senia_TipoPago", "TipoPago");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<TipoPago>("PuntoDeVentaModel.FK_Senia_TipoPago", "TipoPago", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_SeniaProducto_Senia", "SeniaProducto")]
        public EntityCollection<SeniaProducto> SeniaProductos
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<SeniaProducto>("PuntoDeVentaModel.FK_SeniaProducto_Senia", "SeniaProducto");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<SeniaProducto>("PuntoDeVentaModel.FK_SeniaProducto_Senia", "SeniaProducto", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_Caja_Senia", "Caja")]
        public EntityCollection<Caja> Caja
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Caja>("PuntoDeVentaModel.FK_Caja_Senia", "Caja");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Caja>("PuntoDeVentaModel.FK_Caja_Senia", "Caja", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_Pago_Senia", "Pago")]
        public EntityCollection<Pago> Pago
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Pago>("PuntoDeVentaModel.FK_Pago_Senia", "Pago");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Pago>("PuntoDeVentaModel.FK_Pago_Senia", "Pago", value);
                }
            }
        }

        #endregion

    }

    #endregion
    
}
