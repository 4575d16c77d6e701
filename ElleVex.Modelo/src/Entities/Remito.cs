/*
 * Maps a delivery-note row of PuntoDeVentaModel: a change-tracked key, a date, a number and a
 * nullable cancellation date, linked to one Cliente, one Factura and a collection of RemitoDetalle
 * lines. Mapped setters wrap SetValidValue in ReportPropertyChanging/ReportPropertyChanged, so the
 * object context sees every edit. SucursalOrigen is the only plain auto-property, kept outside
 * mapping and tracking. Navigation properties store nothing themselves; each goes through the
 * RelationshipManager with a relationship name and role that must match the model. CreateRemito
 * fills the three required values, and related entities are attached afterwards through the
 * navigation properties.
 */
using System;
using System.ComponentModel;
using System.Data.Objects.DataClasses;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace ElleVex.Entities
{
    [Serializable]
    [EdmEntityType(NamespaceName = "PuntoDeVentaModel", Name = "Remito")]
    [DataContract(IsReference = true)]
    public partial class Remito : EntityObject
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
                // Only id skips an assignment equal to the current value, which avoids change
                // notifications for a key that has not changed. The other setters always report.
                if (_id != value)
                {
                    this.ReportPropertyChanging("id");
                    _id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("id");
                }
            }
        }

        private System.DateTime _fecha;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public System.DateTime fecha
        {
            get
            {
                return _fecha;
            }
            set
            {
                this.ReportPropertyChanging("fecha");
                // The DateTime overload has no null case. A Remito built without CreateRemito
                // keeps DateTime.MinValue until fecha is set.
                _fecha = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("fecha");
            }
        }

        private string _numero;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public string numero
        {
            get
            {
                return _numero;
            }
            set
            {
                this.ReportPropertyChanging("numero");
                // numero is non-nullable: SetValidValue with false throws ConstraintException on
                // null, including from CreateRemito.
                _numero = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("numero");
            }
        }

        /// <summary>
        /// Not mapped, not change-tracked, and not serialized by DataContractSerializer because it
        /// has no DataMember. It only lives on the in-memory instance.
        /// </summary>
        public string SucursalOrigen { get; set; }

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
                // Null is a valid value here; nothing in this class sets or reads fechaAnulado.
                _fechaAnulado = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("fechaAnulado");
            }
        }
        #endregion
        #region Factory Method

        /// <summary>
        /// Create a new Remito object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="fecha">Initial value of the fecha property.</param>
        /// <param name="numero">Initial value of the numero property.</param>
        public static Remito CreateRemito(int id, global::System.DateTime fecha, string numero)
        {
            // The initializer runs each setter, so a null numero throws here. Cliente, Factura and
            // the detail lines are left unset.
            return new Remito
            {
                id = id,
                fecha = fecha,
                numero = numero
            };
        }
        #endregion
        #region Navigation Properties

        /// <summary>
        /// Single related customer, read through FK_Remito_Cliente. XmlIgnore and SoapIgnore keep
        /// it out of XML and SOAP output, while DataMember keeps it in data contracts.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty("PuntoDeVentaModel", "FK_Remito_Cliente", "Cliente")]
        public Cliente Cliente
        {
            get
            {
                // Returns null when no Cliente is related or when the reference has not been
                // loaded.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Cliente>("PuntoDeVentaModel.FK_Remito_Cliente", "Cliente").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Cliente>("PuntoDeVentaModel.FK_Remito_Cliente", "Cliente").Value = value;
            }
        }
        
        /// <summary>
        /// Deprecated Method for setting the property ''ClienteReference''.
        /// This method is deprecated because it uses EntityReference, which is not supported by POCO entities.
        /// EntityReference is used to support lazy loading and this feature works differently for POCO entities.
        /// To support lazy loading in POCO entities please refer to http://go.microsoft.com/fwlink/?LinkId=267933.
        /// </summary>
        [Browsable(false)]
        [DataMember]
        public EntityReference<Cliente> ClienteReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Cliente>("PuntoDeVentaModel.FK_Remito_Cliente", "Cliente");
            }
            set
            {
                // Only a non-null EntityReference is passed to InitializeRelatedReference; a null
                // is ignored.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Cliente>("PuntoDeVentaModel.FK_Remito_Cliente", "Cliente", value);
                }
            }
        }

        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty("PuntoDeVentaModel", "FK_Remito_Factura", "Factura")]
        public Factura Factura
        {
            get
            {
                // Value is null when the delivery note has no related Factura or it has not been
                // loaded.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Factura>("PuntoDeVentaModel.FK_Remito_Factura", "Factura").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Factura>("PuntoDeVentaModel.FK_Remito_Factura", "Factura").Value = value;
            }
        }
        
        /// <summary>
        /// Deprecated Method for setting the property ''FacturaReference''.
        /// This method is deprecated because it uses EntityReference, which is not supported by POCO entities.
        /// EntityReference is used to support lazy loading and this feature works differently for POCO entities.
        /// To support lazy loading in POCO entities please refer to http://go.microsoft.com/fwlink/?LinkId=267933.
        /// </summary>
        [Browsable(false)]
        [DataMember]
        public EntityReference<Factura> FacturaReference
        {
            get
            {
                // Gives access to the EntityReference for loading the invoice or reading its key
                // without materializing it.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Factura>("PuntoDeVentaModel.FK_Remito_Factura", "Factura");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Factura>("PuntoDeVentaModel.FK_Remito_Factura", "Factura", value);
                }
            }
        }

        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty("PuntoDeVentaModel", "FK_RemitoDetalle_Remito", "RemitoDetalle")]
        public EntityCollection<RemitoDetalle> RemitoDetalle
        {
            get
            {
                // Detail lines come from the RelationshipManager collection for
                // FK_RemitoDetalle_Remito; adding to it relates a line to this delivery note.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<RemitoDetalle>("PuntoDeVentaModel.FK_RemitoDetalle_Remito", "RemitoDetalle");
            }
            set
            {
                // A null assignment is ignored. A non-null collection goes to
                // InitializeRelatedCollection, which is the path DataContractSerializer uses
                // through this DataMember setter.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<RemitoDetalle>("PuntoDeVentaModel.FK_RemitoDetalle_Remito", "RemitoDetalle", value);
                }
            }
        }

        #endregion
    }
}
