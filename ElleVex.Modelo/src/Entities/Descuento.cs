/*
 * Defines an Entity Framework entity for a Descuento row in PuntoDeVentaModel, holding a valor, an
 * importe and an optional descuento text, with links to a Factura, a FacturaDetalle and a
 * TipoDescuento. Scalar setters report changes to the ObjectContext around a write through
 * StructuralObject.SetValidValue. The three navigations resolve through the RelationshipManager by
 * relationship and role name. A separate Tipo property holds a TipoDescuentoEnum that is neither
 * mapped nor tracked. The shown code does not keep it in step with the TipoDescuento navigation,
 * so callers must set it themselves.
 */
using System;
using System.ComponentModel;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ElleVex.Entities
{
    /// <summary>
    /// IsReference = true lets DataContract serialization emit shared or cyclic graphs, such as a
    /// Factura reachable both directly and through its FacturaDetalle, as references.
    /// </summary>
    [Serializable]
    [EdmEntityType(NamespaceName = "PuntoDeVentaModel", Name = "Descuento")]
    [DataContract(IsReference = true)]
    public class Descuento : EntityObject
    {
        /// <summary>
        /// The fields are written only by their setters, so that every change reaches the state
        /// manager.
        /// </summary>
        private int _id;
        private string _descuento;
        private decimal _valor;
        private int _idUsuario;
        private decimal _importe;

        /// <summary>
        /// Tipo has no EdmScalarProperty, so it is not persisted. It has no DataMember, so
        /// DataContract serialization drops it, and XmlIgnore keeps it out of XML too. Its value
        /// lives only in memory on this instance.
        /// </summary>
        [XmlIgnore]
        public TipoDescuentoEnum Tipo { get; set; }

        /// <summary>
        /// The factory omits descuento, which is nullable, and Tipo. Both therefore start null or
        /// default, and all three navigations start empty.
        /// </summary>
        public static Descuento CreateDescuento(int id, decimal valor, int idUsuario, decimal importe)
        {
            return new Descuento { id = id, valor = valor, idUsuario = idUsuario, importe = importe };
        }

        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        [DataMember]
        public int id
        {
            get { return _id; }
            set
            {
                // Only the key setter skips reporting when the value is unchanged.
                if (_id != value)
                {
                    ReportPropertyChanging("id");
                    _id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("id");
                }
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public string descuento
        {
            get { return _descuento; }
            set
            {
                ReportPropertyChanging("descuento");
                // Passing true allows null, which matches IsNullable = true on this column.
                _descuento = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("descuento");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public decimal valor
        {
            get { return _valor; }
            set
            {
                ReportPropertyChanging("valor");
                // valor is non-nullable and is stored separately from importe. This code does not
                // compute either one from the other.
                _valor = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("valor");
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

        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty("PuntoDeVentaModel", "FK_Descuentos_Facturas", "Factura")]
        public Factura Factura
        {
            // The getter reads the FK_Descuentos_Facturas reference. Assigning it changes that
            // relationship in the context.
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Factura>("PuntoDeVentaModel.FK_Descuentos_Facturas", "Factura").Value; }
            set { ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Factura>("PuntoDeVentaModel.FK_Descuentos_Facturas", "Factura").Value = value; }
        }

        [Browsable(false)]
        [DataMember]
        public EntityReference<Factura> FacturaReference
        {
            // This returns the EntityReference so the Factura can be loaded explicitly or
            // identified by key.
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Factura>("PuntoDeVentaModel.FK_Descuentos_Facturas", "Factura"); }
            set
            {
                // Null assignments do nothing. A non-null reference is attached through
                // InitializeRelatedReference.
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Factura>("PuntoDeVentaModel.FK_Descuentos_Facturas", "Factura", value);
                }
            }
        }

        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty("PuntoDeVentaModel", "FK_Descuentos_FacturasDetalles", "FacturaDetalle")]
        public FacturaDetalle FacturaDetalle
        {
            // The getter uses the separate FK_Descuentos_FacturasDetalles relationship, so a
            // Descuento can hold a FacturaDetalle independently of its Factura.
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<FacturaDetalle>("PuntoDeVentaModel.FK_Descuentos_FacturasDetalles", "FacturaDetalle").Value; }
            set { ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<FacturaDetalle>("PuntoDeVentaModel.FK_Descuentos_FacturasDetalles", "FacturaDetalle").Value = value; }
        }

        [Browsable(false)]
        [DataMember]
        public EntityReference<FacturaDetalle> FacturaDetalleReference
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<FacturaDetalle>("PuntoDeVentaModel.FK_Descuentos_FacturasDetalles", "FacturaDetalle"); }
            set
            {
                // As with the other reference setters, null is ignored and only a non-null value
                // is initialized.
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<FacturaDetalle>("PuntoDeVentaModel.FK_Descuentos_FacturasDetalles", "FacturaDetalle", value);
                }
            }
        }

        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty("PuntoDeVentaModel", "FK_Descuentos_TiposDescuento", "TipoDescuento")]
        public TipoDescuento TipoDescuento
        {
            // This navigation is the persisted discount type. The unmapped Tipo enum is not
            // derived from it here.
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TipoDescuento>("PuntoDeVentaModel.FK_Descuentos_TiposDescuento", "TipoDescuento").Value; }
            set { ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TipoDescuento>("PuntoDeVentaModel.FK_Descuentos_TiposDescuento", "TipoDescuento").Value = value; }
        }

        [Browsable(false)]
        [DataMember]
        public EntityReference<TipoDescuento> TipoDescuentoReference
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TipoDescuento>("PuntoDeVentaModel.FK_Descuentos_TiposDescuento", "TipoDescuento"); }
            set
            {
                // A non-null TipoDescuento reference is attached through
                // InitializeRelatedReference, and null is ignored.
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<TipoDescuento>("PuntoDeVentaModel.FK_Descuentos_TiposDescuento", "TipoDescuento", value);
                }
            }
        }
    }
}
