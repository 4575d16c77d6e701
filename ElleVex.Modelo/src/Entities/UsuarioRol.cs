/*
 * Entity Framework entity for the UsuarioRol type in PuntoDeVentaModel, linking one Usuario to one
 * Rol. Its only scalar is the key id. The two links live in the entity's RelationshipManager and
 * are reached either as the related object or as its EntityReference, both addressed by the names
 * FK_UsuariosRoles_Roles and FK_UsuariosRoles_Usuarios. Setters report to the change tracker so
 * the context knows what to save.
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
    [EdmEntityTypeAttribute(NamespaceName="PuntoDeVentaModel", Name="UsuarioRol")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class UsuarioRol : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new UsuarioRol object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        public static UsuarioRol CreateUsuarioRol(global::System.Int32 id)
        {
            // Rol and Usuario stay unset here until they are assigned through the navigation
            // properties.
            UsuarioRol usuarioRol = new UsuarioRol();
            usuarioRol.id = id;
            return usuarioRol;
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
                // Reports only when the value really changes, so assigning the same id does not
                // mark the entity modified; the change tracker refuses a new key on an entity
                // already attached to a context.
                if (_id != value)
                {
                    ReportPropertyChanging("id");
                    _id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("id");
                }
            }
        }
        private global::System.Int32 _id;

        #endregion

        #region Navigation Properties

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_UsuariosRoles_Roles", "Rol")]
        public Rol Rol
        {
            get
            {
                // Returns null when no Rol is loaded or assigned for this relationship; the
                // relationship and role name strings must match the model for the lookup to work.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Rol>("PuntoDeVentaModel.FK_UsuariosRoles_Roles", "Rol").Value;
            }
            // Assigning a Rol, or null, changes the link itself, which the context then saves as a
            // relationship change rather than a column change.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Rol>("PuntoDeVentaModel.FK_UsuariosRoles_Roles", "Rol").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Rol> RolReference
        {
            get
            {
                // Gives the EntityReference, whose Load, IsLoaded and EntityKey let callers fetch
                // or inspect the Rol without going through Value.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Rol>("PuntoDeVentaModel.FK_UsuariosRoles_Roles", "Rol");
            }
            set
            {
                // A null assignment is ignored, leaving the current reference in place; a non-null
                // one, such as one rebuilt by DataContract deserialization, is attached to this
                // entity.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Rol>("PuntoDeVentaModel.FK_UsuariosRoles_Roles", "Rol", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_UsuariosRoles_Usuarios", "Usuario")]
        public Usuario Usuario
        {
            get
            {
                // Same pattern as Rol for the Usuario side of the link: null until a Usuario is
                // loaded or assigned.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Usuario>("PuntoDeVentaModel.FK_UsuariosRoles_Usuarios", "Usuario").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Usuario>("PuntoDeVentaModel.FK_UsuariosRoles_Usuarios", "Usuario").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Usuario> UsuarioReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Usuario>("PuntoDeVentaModel.FK_UsuariosRoles_Usuarios", "Usuario");
            }
            set
            {
                // As with RolReference, null is ignored rather than clearing the link.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Usuario>("PuntoDeVentaModel.FK_UsuariosRoles_Usuarios", "Usuario", value);
                }
            }
        }

        #endregion
    }
}
