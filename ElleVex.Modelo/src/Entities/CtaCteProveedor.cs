/*
 * Defines an Entity Framework entity for a CtaCteProveedor row in PuntoDeVentaModel. It has the
 * same scalar columns as CtaCte, but its navigations point to a Proveedor and a FacturaCompra.
 * Setters report changes to the ObjectContext before and after writing through
 * StructuralObject.SetValidValue, and the navigations resolve through the RelationshipManager. The
 * IMovimientoCtaCte flags are inverted relative to CtaCte. EsFacturaCliente is fixed false, and
 * EsFacturaProveedor depends on both navigations being present and on the FacturaCompra number
 * text. This lets code that handles IMovimientoCtaCte tell supplier-invoice movements apart from
 * other movements without knowing the concrete type.
 */
using System;
using System.ComponentModel;
using System.Data.Objects.DataClasses;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ElleVex.Entities;

namespace ElleVex.Entities
{
    /// <summary>
    /// DataContract with IsReference = true preserves object identity, so cycles between this
    /// entity and its related Proveedor or FacturaCompra serialize as references.
    /// </summary>
    [Serializable]
    [EdmEntityType(NamespaceName = "PuntoDeVentaModel", Name = "CtaCteProveedor")]
    [DataContract(IsReference = true)]
    public class CtaCteProveedor : EntityObject, IMovimientoCtaCte
    {
        /// <summary>
        /// Each field is changed only through its property setter, so that the ObjectContext sees
        /// every modification.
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
        /// A supplier movement never counts as a customer invoice here.
        /// </summary>
        public bool EsFacturaCliente { get { return false; } }
        public bool EsFacturaProveedor
        {
            get
            {
                // All three conditions must hold. Both references must hold entities, and
                // numeroFactura must not contain "ANULA". The check is case-sensitive and matches
                // anywhere in the text: "FC 0012 ANULA" gives false, while "fc 0012 anula" still
                // gives true.
                return (Proveedor != null && FacturaCompra != null && !FacturaCompra.numeroFactura.Contains("ANULA"));
            }
        }

        /// <summary>
        /// This negates EsFacturaProveedor, not EsFacturaCliente. A movement whose FacturaCompra
        /// number contains "ANULA" therefore reports NoEsFacturaCliente as true.
        /// </summary>
        public bool NoEsFacturaCliente { get { return !EsFacturaProveedor; } }

        #endregion

        /// <summary>
        /// The factory sets the required non-nullable scalars through their setters.
        /// idUsuarioAnula, saldoAnterior, Proveedor and FacturaCompra are left null.
        /// </summary>
        public static CtaCteProveedor CreateCtaCteProveedor(int id, string descripcion, decimal importe, DateTime fecha, int idUsuario, decimal saldo)
        {
            return new CtaCteProveedor { id = id, descripcion = descripcion, importe = importe, fecha = fecha, idUsuario = idUsuario, saldo = saldo };
        }

        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        [DataMember]
        public int id
        {
            get { return _id; }
            set
            {
                // The key is reported as changed only when the new value differs. The other
                // setters report on every assignment.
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
                // Passing false marks descripcion as non-nullable, so assigning null throws a
                // ConstraintException.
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
            // idUsuarioAnula may be null, and the factory never sets it.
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
            // saldoAnterior is optional and stays null after CreateCtaCteProveedor.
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
        [EdmRelationshipNavigationProperty("PuntoDeVentaModel", "FK_CtaCte_Proveedor", "Proveedor")]
        public Proveedor Proveedor
        {
            // The getter returns the Value of the FK_CtaCte_Proveedor reference. It is null when
            // no Proveedor is attached, which makes EsFacturaProveedor false.
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Proveedor>("PuntoDeVentaModel.FK_CtaCte_Proveedor", "Proveedor").Value; }
            set { ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Proveedor>("PuntoDeVentaModel.FK_CtaCte_Proveedor", "Proveedor").Value = value; }
        }

        [Browsable(false)]
        [DataMember]
        public EntityReference<Proveedor> ProveedorReference
        {
            // This returns the underlying EntityReference, so callers can Load the Proveedor or
            // work with its EntityKey.
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Proveedor>("PuntoDeVentaModel.FK_CtaCte_Proveedor", "Proveedor"); }
            set
            {
                // Null is ignored. Otherwise InitializeRelatedReference attaches the supplied
                // reference, for instance one rebuilt by deserialization.
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Proveedor>("PuntoDeVentaModel.FK_CtaCte_Proveedor", "Proveedor", value);
                }
            }
        }

        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty("PuntoDeVentaModel", "FK_CtaCteProveedor_FacturaCompra", "FacturaCompra")]
        public FacturaCompra FacturaCompra
        {
            // The getter uses the FK_CtaCteProveedor_FacturaCompra relationship. Its numeroFactura
            // is read by EsFacturaProveedor.
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<FacturaCompra>("PuntoDeVentaModel.FK_CtaCteProveedor_FacturaCompra", "FacturaCompra").Value; }
            set { ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<FacturaCompra>("PuntoDeVentaModel.FK_CtaCteProveedor_FacturaCompra", "FacturaCompra").Value = value; }
        }

        [Browsable(false)]
        [DataMember]
        public EntityReference<FacturaCompra> FacturaCompraReference
        {
            // This exposes the FacturaCompra EntityReference for explicit loading and key access.
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<FacturaCompra>("PuntoDeVentaModel.FK_CtaCteProveedor_FacturaCompra", "FacturaCompra"); }
            set
            {
                // A null value leaves the existing reference untouched, and a non-null one is
                // initialized into the RelationshipManager.
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<FacturaCompra>("PuntoDeVentaModel.FK_CtaCteProveedor_FacturaCompra", "FacturaCompra", value);
                }
            }
        }
    }
}
