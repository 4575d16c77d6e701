/*
 * Defines an Entity Framework entity for a CtaCte row in PuntoDeVentaModel: an amount, a date, a
 * running saldo and an optional previous saldo, linked to a Cliente and a Factura. Each scalar
 * setter wraps its write in ReportPropertyChanging and ReportPropertyChanged, so the
 * ObjectContext's state manager records the change, and passes the value through
 * StructuralObject.SetValidValue. The navigation properties keep no fields of their own. They
 * resolve through the RelationshipManager by relationship and role name, so they return whatever
 * the context has attached or loaded. The IMovimientoCtaCte flags are derived from those
 * navigations.
 */
using System;
using System.ComponentModel;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ElleVex.Entities;

namespace ElleVex.Entities
{
    /// <summary>
    /// IsReference = true makes DataContract serialization write repeated or cyclic references (for
    /// example a Factura reached from several movements) as references instead of duplicating them.
    /// </summary>
    [Serializable]
    [EdmEntityType(NamespaceName = "PuntoDeVentaModel", Name = "CtaCte")]
    [DataContract(IsReference = true)]
    public class CtaCte : EntityObject, IMovimientoCtaCte
    {
        /// <summary>
        /// The backing fields are written only through the property setters, because those setters
        /// raise the change notifications that tracking depends on. Assigning a field directly
        /// would leave the change unrecorded.
        /// </summary>
        private int _id;
        private string _descripcion;
        private decimal _importe;
        private DateTime _fecha;
        private int _idUsuario;
        private int? _idUsuarioAnula;
        private decimal _saldo;
        private decimal? _saldoAnterior;

        #region IMovimientoCtaCte

        /// <summary>
        /// This is true only when the entity holds both a Cliente and a Factura. If either
        /// reference has no entity, for instance one not yet loaded, the flag is false even if the
        /// database row has the foreign key.
        /// </summary>
        public bool EsFacturaCliente { get { return Cliente != null && Factura != null; } }
        /// <summary>
        /// A CtaCte movement is never a supplier invoice. The member exists so the type satisfies
        /// IMovimientoCtaCte alongside CtaCteProveedor.
        /// </summary>
        public bool EsFacturaProveedor { get { return false; } }

        /// <summary>
        /// This negates EsFacturaCliente. In CtaCteProveedor the same member negates
        /// EsFacturaProveedor instead.
        /// </summary>
        public bool NoEsFacturaCliente { get { return !EsFacturaCliente; } }

        #endregion

        /// <summary>
        /// The factory takes every non-nullable scalar. It assigns them through the setters, so
        /// each one raises change notifications. idUsuarioAnula, saldoAnterior and both navigations
        /// stay null.
        /// </summary>
        public static CtaCte CreateCtaCte(int id, string descripcion, decimal importe, DateTime fecha, int idUsuario, decimal saldo)
        {
            return new CtaCte { id = id, descripcion = descripcion, importe = importe, fecha = fecha, idUsuario = idUsuario, saldo = saldo };
        }

        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        [DataMember]
        public int id
        {
            get { return _id; }
            set
            {
                // Unlike the other setters, the key setter reports a change only when the value
                // differs. Reassigning the same id therefore does not signal a modification.
                if (_id != value)
                {
                    ReportPropertyChanging("id");
                    _id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("id");
                }
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public string descripcion
        {
            get { return _descripcion; }
            set
            {
                ReportPropertyChanging("descripcion");
                // Passing false declares descripcion non-nullable, so SetValidValue rejects null
                // with a ConstraintException instead of storing it.
                _descripcion = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("descripcion");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public decimal importe
        {
            get { return _importe; }
            set
            {
                ReportPropertyChanging("importe");
                _importe = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("importe");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public DateTime fecha
        {
            get { return _fecha; }
            set
            {
                ReportPropertyChanging("fecha");
                _fecha = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("fecha");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public int idUsuario
        {
            get { return _idUsuario; }
            set
            {
                ReportPropertyChanging("idUsuario");
                _idUsuario = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("idUsuario");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public int? idUsuarioAnula
        {
            // idUsuarioAnula is nullable, and it stays null unless set, because the factory does
            // not take it.
            get { return _idUsuarioAnula; }
            set
            {
                ReportPropertyChanging("idUsuarioAnula");
                _idUsuarioAnula = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("idUsuarioAnula");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public decimal saldo
        {
            get { return _saldo; }
            set
            {
                ReportPropertyChanging("saldo");
                _saldo = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("saldo");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public decimal? saldoAnterior
        {
            // saldoAnterior is nullable and is not set by CreateCtaCte, so new rows start without
            // a previous saldo.
            get { return _saldoAnterior; }
            set
            {
                ReportPropertyChanging("saldoAnterior");
                _saldoAnterior = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("saldoAnterior");
            }
        }

        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty("PuntoDeVentaModel", "FK_CtaCte_Cliente", "Cliente")]
        public Cliente Cliente
        {
            // The getter reads Value from the EntityReference for FK_CtaCte_Cliente. Setting it
            // updates that relationship in the context rather than a field.
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Cliente>("PuntoDeVentaModel.FK_CtaCte_Cliente", "Cliente").Value; }
            set { ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Cliente>("PuntoDeVentaModel.FK_CtaCte_Cliente", "Cliente").Value = value; }
        }

        [Browsable(false)]
        [DataMember]
        public EntityReference<Cliente> ClienteReference
        {
            // This exposes the EntityReference itself, so callers can Load the related Cliente or
            // inspect its EntityKey without fetching the entity.
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Cliente>("PuntoDeVentaModel.FK_CtaCte_Cliente", "Cliente"); }
            set
            {
                // A null assignment is ignored. A non-null reference is adopted through
                // InitializeRelatedReference, which is how a deserialized reference is attached
                // back to this entity.
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Cliente>("PuntoDeVentaModel.FK_CtaCte_Cliente", "Cliente", value);
                }
            }
        }

        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty("PuntoDeVentaModel", "FK_CtaCte_Factura", "Factura")]
        public Factura Factura
        {
            // The getter goes through the same RelationshipManager path as Cliente, using the
            // FK_CtaCte_Factura relationship. Together with Cliente it decides EsFacturaCliente.
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Factura>("PuntoDeVentaModel.FK_CtaCte_Factura", "Factura").Value; }
            set { ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Factura>("PuntoDeVentaModel.FK_CtaCte_Factura", "Factura").Value = value; }
        }

        [Browsable(false)]
        [DataMember]
        public EntityReference<Factura> FacturaReference
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Factura>("PuntoDeVentaModel.FK_CtaCte_Factura", "Factura"); }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Factura>("PuntoDeVentaModel.FK_CtaCte_Factura", "Factura", value);
                }
            }
        }
    }
}
