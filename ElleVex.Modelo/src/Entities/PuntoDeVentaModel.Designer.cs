#pragma warning disable 1591

using System;

namespace ElleVex.Entities
{
    #region Entities
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="PuntoDeVentaModel", Name="ListaPrecios")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public partial class ListaPrecios : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new ListaPrecios object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="nombre">Initial value of the nombre property.</param>
        /// <param name="idUsuario">Initial value of the idUsuario property.</param>
        public static ListaPrecios CreateListaPrecios(global::System.Int32 id, global::System.String nombre, global::System.Int32 idUsuario)
        {
            ListaPrecios listaPrecios = new ListaPrecios();
            listaPrecios.id = id;
            listaPrecios.nombre = nombre;
            listaPrecios.idUsuario = idUsuario;
            return listaPrecios;
        }
        #endregion
        #region Primitive Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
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
                    _id = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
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
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String nombre
        {
            get
            {
                return _nombre;
            }
            set
            {
                OnnombreChanging(value);
                ReportPropertyChanging("nombre");
                _nombre = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("nombre");
                OnnombreChanged();
            }
        }
        private global::System.String _nombre;
        partial void OnnombreChanging(global::System.String value);
        partial void OnnombreChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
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
                _idUsuario = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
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
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.DateTime> fechaAnulado
        {
            get
            {
                return _fechaAnulado;
            }
            set
            {
                OnfechaAnuladoChanging(value);
                ReportPropertyChanging("fechaAnulado");
                _fechaAnulado = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("fechaAnulado");
                OnfechaAnuladoChanged();
            }
        }
        private Nullable<global::System.DateTime> _fechaAnulado;
        partial void OnfechaAnuladoChanging(Nullable<global::System.DateTime> value);
        partial void OnfechaAnuladoChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Int32> idUsuarioAnula
        {
            get
            {
                return _idUsuarioAnula;
            }
            set
            {
                OnidUsuarioAnulaChanging(value);
                ReportPropertyChanging("idUsuarioAnula");
                _idUsuarioAnula = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("idUsuarioAnula");
                OnidUsuarioAnulaChanged();
            }
        }
        private Nullable<global::System.Int32> _idUsuarioAnula;
        partial void OnidUsuarioAnulaChanging(Nullable<global::System.Int32> value);
        partial void OnidUsuarioAnulaChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.DateTime> fechaDesde
        {
            get
            {
                return _fechaDesde;
            }
            set
            {
                OnfechaDesdeChanging(value);
                ReportPropertyChanging("fechaDesde");
                _fechaDesde = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("fechaDesde");
                OnfechaDesdeChanged();
            }
        }
        private Nullable<global::System.DateTime> _fechaDesde;
        partial void OnfechaDesdeChanging(Nullable<global::System.DateTime> value);
        partial void OnfechaDesdeChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.DateTime> fechaHasta
        {
            get
            {
                return _fechaHasta;
            }
            set
            {
                OnfechaHastaChanging(value);
                ReportPropertyChanging("fechaHasta");
                _fechaHasta = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("fechaHasta");
                OnfechaHastaChanged();
            }
        }
        private Nullable<global::System.DateTime> _fechaHasta;
        partial void OnfechaHastaChanging(Nullable<global::System.DateTime> value);
        partial void OnfechaHastaChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Decimal> porcentaje
        {
            get
            {
                return _porcentaje;
            }
            set
            {
                OnporcentajeChanging(value);
                ReportPropertyChanging("porcentaje");
                _porcentaje = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("porcentaje");
                OnporcentajeChanged();
            }
        }
        private Nullable<global::System.Decimal> _porcentaje;
        partial void OnporcentajeChanging(Nullable<global::System.Decimal> value);
        partial void OnporcentajeChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Int32> idTipoLista
        {
            get
            {
                return _idTipoLista;
            }
            set
            {
                OnidTipoListaChanging(value);
                ReportPropertyChanging("idTipoLista");
                _idTipoLista = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("idTipoLista");
                OnidTipoListaChanged();
            }
        }
        private Nullable<global::System.Int32> _idTipoLista;
        partial void OnidTipoListaChanging(Nullable<global::System.Int32> value);
        partial void OnidTipoListaChanged();
        #endregion

    	#region Navigation Properties
    	
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_Precios_ListaPrecios_ListaPrecios", "Precios_ListaPrecios")]
        public global::System.Data.Objects.DataClasses.EntityCollection<Precios_ListaPrecios> Precios_ListaPrecios
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Precios_ListaPrecios>("PuntoDeVentaModel.FK_Precios_ListaPrecios_ListaPrecios", "Precios_ListaPrecios");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Precios_ListaPrecios>("PuntoDeVentaModel.FK_Precios_ListaPrecios_ListaPrecios", "Precios_ListaPrecios", value);
                }
            }
        }

    	#endregion

    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="PuntoDeVentaModel", Name="Material")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public partial class Material : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new Material object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="descripcion">Initial value of the descripcion property.</param>
        /// <param name="esModificable">Initial value of the esModificable property.</param>
        public static Material CreateMaterial(global::System.Int32 id, global::System.String descripcion, global::System.Boolean esModificable)
        {
            Material material = new Material();
            material.id = id;
            material.descripcion = descripcion;
            material.esModificable = esModificable;
            return material;
        }
        #endregion
        #region Primitive Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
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
                    _id = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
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
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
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
                _descripcion = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("descripcion");
                OndescripcionChanged();
            }
        }
        private global::System.String _descripcion;
        partial void OndescripcionChanging(global::System.String value);
        partial void OndescripcionChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean esModificable
        {
            get
            {
                return _esModificable;
            }
            set
            {
                OnesModificableChanging(value);
                ReportPropertyChanging("esModificable");
                _esModificable = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("esModificable");
                OnesModificableChanged();
            }
        }
        private global::System.Boolean _esModificable;
        partial void OnesModificableChanging(global::System.Boolean value);
        partial void OnesModificableChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String matSucId
        {
            get
            {
                return _matSucId;
            }
            set
            {
                OnmatSucIdChanging(value);
                ReportPropertyChanging("matSucId");
                _matSucId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("matSucId");
                OnmatSucIdChanged();
            }
        }
        private global::System.String _matSucId;
        partial void OnmatSucIdChanging(global::System.String value);
        partial void OnmatSucIdChanged();
        #endregion

    	#region Navigation Properties
    	
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_Producto_Material", "Producto")]
        public global::System.Data.Objects.DataClasses.EntityCollection<Producto> Productoes
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Producto>("PuntoDeVentaModel.FK_Producto_Material", "Producto");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Producto>("PuntoDeVentaModel.FK_Producto_Material", "Producto", value);
                }
            }
        }

    	#endregion

    }

    #endregion
    
}
