using System;
using ElleVex.Entities;

namespace ElleVex.Modelo.Entities.ValueObjects
{
    /// <summary>
    /// Value Object para exponer una percepcion
    /// </summary>
    public class PercepcionVO
    {
        /// <summary>
        /// Perception name with the percentage applied.
        /// </summary>
        public Int32 id { get; set; }
        public String nombre { get; set; }
        public Decimal porcentaje { get; set; }
    }
}
