/*
 * Entity Framework entity for the Vendedor type in PuntoDeVentaModel. CreateVendedor fills the
 * four non-nullable columns (id, nombre, idUsuario, idUsuarioRelacionado); the rest are optional
 * text, dates and a decimal. Every scalar setter wraps the write in ReportPropertyChanging and
 * ReportPropertyChanged so the context's change tracker records it, with
 * StructuralObject.SetValidValue checking nullability on the way. The Provincia link is not a
 * column here but lives in the RelationshipManager under FK_Vendedor_Provincia, reachable as the
 * object or as its EntityReference.
 */
using System;
using System.ComponentModel;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ElleVex.Entities
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="PuntoDeVentaModel", Name="Vendedor")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class Vendedor : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new Vendedor object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="nombre">Initial value of the nombre property.</param>
        /// <param name="idUsuario">Initial value of the idUsuario property.</param>
        /// <param name="idUsuarioRelacionado">Initial value of the idUsuarioRelacionado property.</param>
        public static Vendedor CreateVendedor(global::System.Int32 id, global::System.String nombre, global::System.Int32 idUsuario, global::System.Int32 idUsuarioRelacionado)
        {
            // Only the non-nullable columns are parameters; a null nombre makes its setter throw,
            // while the optional properties stay null until set.
            Vendedor vendedor = new Vendedor();
            vendedor.id = id;
            vendedor.nombre = nombre;
            vendedor.idUsuario = idUsuario;
            vendedor.idUsuarioRelacionado = idUsuarioRelacionado;
            return vendedor;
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
                // Unlike the other setters, this one skips everything when the value is unchanged,
                // so reassigning the same id leaves the entity unmodified; on an entity attached
                // to a context the tracker refuses any new key.
                if (_id != value)
                {
                    ReportPropertyChanging("id");
                    _id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("id");
                }
            }
        }
        private global::System.Int32 _id;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String nombre
        {
            get
            {
                return _nombre;
            }
            set
            {
                ReportPropertyChanging("nombre");
                // The false flag makes null illegal, so assigning null throws here, after
                // ReportPropertyChanging has already run and before the field changes.
                _nombre = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("nombre");
            }
        }
        private global::System.String _nombre;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String cuil
        {
            get
            {
                return _cuil;
            }
            set
            {
                ReportPropertyChanging("cuil");
                // The true flag lets cuil be null; any other text, empty included, is stored as
                // given.
                _cuil = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("cuil");
            }
        }
        private global::System.String _cuil;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String direccion
        {
            get
            {
                return _direccion;
            }
            set
            {
                // Optional like cuil; both change reports are raised even when the new text equals
                // the old one.
                ReportPropertyChanging("direccion");
                _direccion = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("direccion");
            }
        }
        private global::System.String _direccion;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String telefono
        {
            get
            {
                return _telefono;
            }
            set
            {
                // Nullable text, checked the same way as cuil.
                ReportPropertyChanging("telefono");
                _telefono = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("telefono");
            }
        }
        private global::System.String _telefono;
    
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
                ReportPropertyChanging("idUsuario");
                // An Int32 has no null to check, so SetValidValue passes it through;
                // CreateVendedor requires it, but nothing here checks that a matching user exists.
                _idUsuario = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("idUsuario");
            }
        }
        private global::System.Int32 _idUsuario;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> fechaAnulado
        {
            get
            {
                return _fechaAnulado;
            }
            set
            {
                // Null is a valid state for this nullable DateTime, and setting it back to null is
                // reported to the tracker like any other change.
                ReportPropertyChanging("fechaAnulado");
                _fechaAnulado = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("fechaAnulado");
            }
        }
        private Nullable<global::System.DateTime> _fechaAnulado;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String localidad
        {
            get
            {
                return _localidad;
            }
            set
            {
                // Nullable text like the other address fields.
                ReportPropertyChanging("localidad");
                _localidad = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("localidad");
            }
        }
        private global::System.String _localidad;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String codigoPostal
        {
            get
            {
                return _codigoPostal;
            }
            set
            {
                // Kept as text rather than a number, so leading zeros and letters are preserved.
                ReportPropertyChanging("codigoPostal");
                _codigoPostal = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("codigoPostal");
            }
        }
        private global::System.String _codigoPostal;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String email
        {
            get
            {
                return _email;
            }
            set
            {
                // SetValidValue checks only for null here, not for length or address format.
                ReportPropertyChanging("email");
                _email = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("email");
            }
        }
        private global::System.String _email;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> fechaNacimiento
        {
            get
            {
                return _fechaNacimiento;
            }
            set
            {
                // Nullable date stored as passed, with no range check against fechaIngreso or the
                // current date.
                ReportPropertyChanging("fechaNacimiento");
                _fechaNacimiento = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("fechaNacimiento");
            }
        }
        private Nullable<global::System.DateTime> _fechaNacimiento;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> fechaIngreso
        {
            get
            {
                return _fechaIngreso;
            }
            set
            {
                // Nullable like fechaNacimiento; the two dates are independent of each other.
                ReportPropertyChanging("fechaIngreso");
                _fechaIngreso = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("fechaIngreso");
            }
        }
        private Nullable<global::System.DateTime> _fechaIngreso;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Decimal> porcentajeComision
        {
            get
            {
                return _porcentajeComision;
            }
            set
            {
                // No bounds check: any decimal value or null is kept as given.
                ReportPropertyChanging("porcentajeComision");
                _porcentajeComision = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("porcentajeComision");
            }
        }
        private Nullable<global::System.Decimal> _porcentajeComision;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String objetivoVentas
        {
            get
            {
                return _objetivoVentas;
            }
            set
            {
                // Declared as text, so any number it holds is neither parsed nor validated at this
                // level.
                ReportPropertyChanging("objetivoVentas");
                _objetivoVentas = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("objetivoVentas");
            }
        }
        private global::System.String _objetivoVentas;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 idUsuarioRelacionado
        {
            get
            {
                return _idUsuarioRelacionado;
            }
            set
            {
                // Required like idUsuario and set by CreateVendedor; as with every setter except
                // the one for id, assigning the same value still reports a change.
                ReportPropertyChanging("idUsuarioRelacionado");
                _idUsuarioRelacionado = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("idUsuarioRelacionado");
            }
        }
        private global::System.Int32 _idUsuarioRelacionado;

        #endregion

        #region Navigation Properties

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_Vendedor_Provincia", "Provincia")]
        public Provincia Provincia
        {
            get
            {
                // Returns null when no Provincia is loaded or assigned for FK_Vendedor_Provincia;
                // the relationship and role names must match the model for the lookup to work.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Provincia>("PuntoDeVentaModel.FK_Vendedor_Provincia", "Provincia").Value;
            }
            // Assigning changes the link held by the RelationshipManager, which the context treats
            // as a relationship change, not as a change to a column of Vendedor.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Provincia>("PuntoDeVentaModel.FK_Vendedor_Provincia", "Provincia").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Provincia> ProvinciaReference
        {
            get
            {
                // Exposes the EntityReference so callers can Load the Provincia, test IsLoaded or
                // read its EntityKey without going through Value.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Provincia>("PuntoDeVentaModel.FK_Vendedor_Provincia", "Provincia");
            }
            set
            {
                // A null assignment does nothing, so this setter cannot clear the link; a non-null
                // reference, such as one rebuilt by DataContract deserialization, is attached to
                // this entity.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Provincia>("PuntoDeVentaModel.FK_Vendedor_Provincia", "Provincia", value);
                }
            }
        }

        #endregion
    }
}
