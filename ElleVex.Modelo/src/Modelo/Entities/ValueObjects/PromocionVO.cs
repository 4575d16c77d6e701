/*
 * Promotion with validity dates, last-change fields, and quantity and amount bounds. It also holds
 * lists of CondicionPromo and AccionPromo subtypes. Estado derives a label from activo.
 */
using System;
using System.Collections.Generic;
using ElleVex.Entities;

namespace ElleVex.Modelo.Entities.ValueObjects
{
    /// <summary>
    /// Value Object para exponer una promocion
    /// </summary>
    public class PromocionVO
    {
        public Int32 id { get; set; }
        public String nombre { get; set; }
        public bool activo { get; set; }
        public DateTime fechaVigenciaDesde { get; set; }
        /// <summary>
        /// Nullable, so a promotion can have no end date.
        /// </summary>
        public DateTime? fechaVigenciaHasta { get; set; }
        public Int32 idUsuarioUltimaModificacion { get; set; }
        public DateTime fechaUltimaModificacion { get; set; }
        public decimal cantidadMinima { get; set; }
        public decimal cantidadMaxima { get; set; }
        public decimal montoMinimo { get; set; }
        public decimal montoMaximo { get; set; }

        /// <summary>
        /// Holds any CondicionPromo subtype, such as product, category or supplier conditions.
        /// </summary>
        public IEnumerable<CondicionPromo> Condiciones { get; set; }

        public IEnumerable<AccionPromo> Acciones { get; set; }


        /// <summary>
        /// Computed only from activo, so true gives Activa and false gives Inactiva. With no setter
        /// it is not stored, and the validity dates do not affect it.
        /// </summary>
        public string Estado
        {
            get
            {
                if (activo)
                    return "Activa";

                return "Inactiva";
            }
        }
    }
}
