/*
 * Maps a supplier row of PuntoDeVentaModel, with change-tracked scalars and relationship accessors
 * to its expenses, product links, account entries, purchases, purchase invoices, products, fiscal
 * condition and province. Every mapped scalar setter goes through StructuralObject.SetValidValue
 * between ReportPropertyChanging and ReportPropertyChanged, so the object context records each
 * edit. Navigation properties hold no fields of their own. They go through the entity's
 * RelationshipManager using the relationship name and target role from their
 * EdmRelationshipNavigationProperty attribute. DataContract with IsReference keeps shared
 * references intact when the object graph is serialized. CreateProveedor sets only the three
 * required values.
 */
using System;
using System.ComponentModel;
using System.Data.Objects.DataClasses;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace ElleVex.Entities
{
    [Serializable]
    [EdmEntityType(NamespaceName = "PuntoDeVentaModel", Name = "Proveedor")]
    [DataContract(IsReference = true)]
    public partial class Proveedor : EntityObject, ICtaCte
    {
        #region Primitive Properties
        private int _id;
        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        [DataMember]
        public int id
        {
            get
            {
                return _id;
            }
            set
            {
                // Only the key setter skips equal values. Re-assigning the current id therefore
                // raises no change notifications, while every other setter reports even when the
                // value is the same.
                if (_id != value)
                {
                    this.ReportPropertyChanging("id");
                    _id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("id");
                }
            }
        }

        private string _nombre;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public string nombre
        {
            get
            {
                return _nombre;
            }
            set
            {
                this.ReportPropertyChanging("nombre");
                // nombre is non-nullable: SetValidValue with false throws ConstraintException on
                // null. CreateProveedor takes it as a parameter.
                _nombre = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("nombre");
            }
        }

        private string _contacto;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public string contacto
        {
            get
            {
                return _contacto;
            }
            set
            {
                this.ReportPropertyChanging("contacto");
                // Passing true lets contacto, and every other optional string here, accept null
                // without an exception.
                _contacto = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("contacto");
            }
        }

        private int _idUsuario;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public int idUsuario
        {
            get
            {
                return _idUsuario;
            }
            set
            {
                this.ReportPropertyChanging("idUsuario");
                // idUsuario is a required int, so an unset instance holds 0 rather than null.
                _idUsuario = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("idUsuario");
            }
        }

        private string _razonSocial;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public string razonSocial
        {
            get
            {
                return _razonSocial;
            }
            set
            {
                this.ReportPropertyChanging("razonSocial");
                _razonSocial = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("razonSocial");
            }
        }

        private string _cuit;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public string cuit
        {
            get
            {
                return _cuit;
            }
            set
            {
                this.ReportPropertyChanging("cuit");
                _cuit = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("cuit");
            }
        }

        private string _direccion;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public string direccion
        {
            get
            {
                return _direccion;
            }
            set
            {
                this.ReportPropertyChanging("direccion");
                _direccion = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("direccion");
            }
        }

        private string _telefono;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public string telefono
        {
            get
            {
                return _telefono;
            }
            set
            {
                this.ReportPropertyChanging("telefono");
                _telefono = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("telefono");
            }
        }

        private Nullable<System.DateTime> _fechaAnulado;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public Nullable<System.DateTime> fechaAnulado
        {
            get
            {
                return _fechaAnulado;
            }
            set
            {
                this.ReportPropertyChanging("fechaAnulado");
                // fechaAnulado is a nullable date. Nothing in this class sets it or reads it.
                _fechaAnulado = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("fechaAnulado");
            }
        }

        private string _localidad;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public string localidad
        {
            get
            {
                return _localidad;
            }
            set
            {
                this.ReportPropertyChanging("localidad");
                _localidad = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("localidad");
            }
        }

        private string _codigoPostal;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public string codigoPostal
        {
            get
            {
                return _codigoPostal;
            }
            set
            {
                this.ReportPropertyChanging("codigoPostal");
                _codigoPostal = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("codigoPostal");
            }
        }

        private string _email;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public string email
        {
            get
            {
                return _email;
            }
            set
            {
                this.ReportPropertyChanging("email");
                _email = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("email");
            }
        }

        private string _web;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public string web
        {
            get
            {
                return _web;
            }
            set
            {
                this.ReportPropertyChanging("web");
                _web = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("web");
            }
        }

        private Nullable<decimal> _saldoCtaCte;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public Nullable<decimal> saldoCtaCte
        {
            get
            {
                return _saldoCtaCte;
            }
            set
            {
                this.ReportPropertyChanging("saldoCtaCte");
                // saldoCtaCte is nullable, so code reading it has to handle null separately from a
                // zero balance.
                _saldoCtaCte = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("saldoCtaCte");
            }
        }

        private Nullable<int> _idTipoPago;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public Nullable<int> idTipoPago
        {
            get
            {
                return _idTipoPago;
            }
            set
            {
                this.ReportPropertyChanging("idTipoPago");
                // idTipoPago is a mapped nullable int with no navigation property here; it is
                // stored as a plain number.
                _idTipoPago = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("idTipoPago");
            }
        }

        private string _provSucId;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public string provSucId
        {
            get
            {
                return _provSucId;
            }
            set
            {
                this.ReportPropertyChanging("provSucId");
                // provSucId is a nullable string stored as given; SetValidValue does not check its
                // format.
                _provSucId = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("provSucId");
            }
        }

        /// <summary>
        /// Unlike the fields above, these two auto-properties have no EdmScalarProperty or
        /// DataMember. They are not mapped or change-tracked, and DataContractSerializer skips
        /// them. Their setters also leave the CondicionFiscal and Provincia references untouched.
        /// </summary>
        public int? idCondicionFiscal { get; set; }
        public int? idProvincia { get; set; }

        #endregion
        #region Factory Method

        /// <summary>
        /// Create a new Proveedor object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="nombre">Initial value of the nombre property.</param>
        /// <param name="idUsuario">Initial value of the idUsuario property.</param>
        public static Proveedor CreateProveedor(int id, string nombre, int idUsuario)
        {
            // The initializer runs the setters, so a null nombre throws ConstraintException here.
            // Optional strings, saldoCtaCte, idTipoPago and the untracked ids stay null.
            return new Proveedor
            {
                id = id,
                nombre = nombre,
                idUsuario = idUsuario
            };
        }
        #endregion
        #region Navigation Properties

        /// <summary>
        /// XmlIgnore and SoapIgnore keep XML and SOAP serializers away from this collection, while
        /// DataMember keeps it in data-contract serialization. IsReference on the class prevents an
        /// endless cycle through the Gasto side.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty("PuntoDeVentaModel", "FK_Gastos_Proveedores", "Gasto")]
        public EntityCollection<Gasto> Gasto
        {
            get
            {
                // GetRelatedCollection returns the collection the RelationshipManager keeps for
                // this relationship and role. Every read yields the manager's collection, not a
                // field of this class.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Gasto>("PuntoDeVentaModel.FK_Gastos_Proveedores", "Gasto");
            }
            set
            {
                // A null assignment is ignored and the existing collection stays in place. A
                // non-null collection is handed to InitializeRelatedCollection, which is how
                // DataContractSerializer restores the collection through this DataMember setter.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Gasto>("PuntoDeVentaModel.FK_Gastos_Proveedores", "Gasto", value);
                }
            }
        }

        /// <summary>
        /// Links to the ProductoProveedor rows through the relationship whose name ends in
        /// "Proveedores1". The string must match the model exactly, or the RelationshipManager
        /// cannot resolve it.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty("PuntoDeVentaModel", "FK_ProductosProveedores_Proveedores1", "ProductoProveedor")]
        public EntityCollection<ProductoProveedor> ProductoProveedor
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ProductoProveedor>("PuntoDeVentaModel.FK_ProductosProveedores_Proveedores1", "ProductoProveedor");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ProductoProveedor>("PuntoDeVentaModel.FK_ProductosProveedores_Proveedores1", "ProductoProveedor", value);
                }
            }
        }

        /// <summary>
        /// A single-valued navigation: its getter and setter both work through the same
        /// EntityReference that CondicionFiscalReference exposes.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty("PuntoDeVentaModel", "FK_Proveedor_CondicionFiscal", "CondicionFiscal")]
        public CondicionFiscal CondicionFiscal
        {
            get
            {
                // Value is null when no related CondicionFiscal is attached or loaded.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<CondicionFiscal>("PuntoDeVentaModel.FK_Proveedor_CondicionFiscal", "CondicionFiscal").Value;
            }
            // This setter does not check for null, unlike the collection setters. Assigning null
            // clears the reference, and assigning an entity attaches it.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<CondicionFiscal>("PuntoDeVentaModel.FK_Proveedor_CondicionFiscal", "CondicionFiscal").Value = value;
            }
        }
        
        /// <summary>
        /// Deprecated Method for setting the property ''CondicionFiscalReference''.
        /// This method is deprecated because it uses EntityReference, which is not supported by POCO entities.
        /// EntityReference is used to support lazy loading and this feature works differently for POCO entities.
        /// To support lazy loading in POCO entities please refer to http://go.microsoft.com/fwlink/?LinkId=267933.
        /// </summary>
        [Browsable(false)]
        [DataMember]
        public EntityReference<CondicionFiscal> CondicionFiscalReference
        {
            get
            {
                // Returns the EntityReference itself, so callers can call Load or read its
                // EntityKey when the related object is not in memory.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<CondicionFiscal>("PuntoDeVentaModel.FK_Proveedor_CondicionFiscal", "CondicionFiscal");
            }
            set
            {
                // A null is ignored. A non-null reference is handed to InitializeRelatedReference,
                // matching what the collection setters do.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<CondicionFiscal>("PuntoDeVentaModel.FK_Proveedor_CondicionFiscal", "CondicionFiscal", value);
                }
            }
        }

        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty("PuntoDeVentaModel", "FK_Proveedor_Provincia", "Provincia")]
        public Provincia Provincia
        {
            get
            {
                // Returns null when no Provincia is related or loaded. The idProvincia
                // auto-property plays no part in this lookup.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Provincia>("PuntoDeVentaModel.FK_Proveedor_Provincia", "Provincia").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Provincia>("PuntoDeVentaModel.FK_Proveedor_Provincia", "Provincia").Value = value;
            }
        }
        
        /// <summary>
        /// Deprecated Method for setting the property ''ProvinciaReference''.
        /// This method is deprecated because it uses EntityReference, which is not supported by POCO entities.
        /// EntityReference is used to support lazy loading and this feature works differently for POCO entities.
        /// To support lazy loading in POCO entities please refer to http://go.microsoft.com/fwlink/?LinkId=267933.
        /// </summary>
        [Browsable(false)]
        [DataMember]
        public EntityReference<Provincia> ProvinciaReference
        {
            get
            {
                // Exposes the EntityReference behind Provincia. Browsable(false) hides it from
                // designers and property grids.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Provincia>("PuntoDeVentaModel.FK_Proveedor_Provincia", "Provincia");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Provincia>("PuntoDeVentaModel.FK_Proveedor_Provincia", "Provincia", value);
                }
            }
        }

        /// <summary>
        /// Account entries for this supplier, reached through FK_CtaCte_Proveedor.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty("PuntoDeVentaModel", "FK_CtaCte_Proveedor", "CtaCteProveedor")]
        public EntityCollection<CtaCteProveedor> CtaCteProveedor
        {
            get
            {
                // The role name CtaCteProveedor is the same as the property name, unlike
                // Productoes further down.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<CtaCteProveedor>("PuntoDeVentaModel.FK_CtaCte_Proveedor", "CtaCteProveedor");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<CtaCteProveedor>("PuntoDeVentaModel.FK_CtaCte_Proveedor", "CtaCteProveedor", value);
                }
            }
        }

        /// <summary>
        /// Purchases made from this supplier. They are read through the RelationshipManager like
        /// every other navigation here, so they are attached only once loaded or added.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty("PuntoDeVentaModel", "FK_Compra_Proveedor", "Compra")]
        public EntityCollection<Compra> Compra
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Compra>("PuntoDeVentaModel.FK_Compra_Proveedor", "Compra");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Compra>("PuntoDeVentaModel.FK_Compra_Proveedor", "Compra", value);
                }
            }
        }

        /// <summary>
        /// Purchase invoices from this supplier. Setting the property to null leaves the current
        /// collection attached.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty("PuntoDeVentaModel", "FK_FacturaCompra_Proveedor", "FacturaCompra")]
        public EntityCollection<FacturaCompra> FacturaCompra
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<FacturaCompra>("PuntoDeVentaModel.FK_FacturaCompra_Proveedor", "FacturaCompra");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<FacturaCompra>("PuntoDeVentaModel.FK_FacturaCompra_Proveedor", "FacturaCompra", value);
                }
            }
        }

        /// <summary>
        /// The property is named Productoes while the role string inside is "Producto". Renaming
        /// one of them does not change the other.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty("PuntoDeVentaModel", "FK_Producto_Proveedor", "Producto")]
        public EntityCollection<Producto> Productoes
        {
            get
            {
                // Both the relationship name and the role string must match the conceptual model,
                // or GetRelatedCollection throws at runtime.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Producto>("PuntoDeVentaModel.FK_Producto_Proveedor", "Producto");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Producto>("PuntoDeVentaModel.FK_Producto_Proveedor", "Producto", value);
                }
            }
        }

        #endregion
    }
}
