using System;
using ElleVex.Entities;

namespace ElleVex.Modelo.Entities.ValueObjects
{
    /// <summary>
    /// Value Object para mapear el egreso proveedor con sus detalles
    /// </summary>
    public class EgresoProveedorVO
    {
        /// <summary>
        /// Monto is always set; the cheque, credit and debit parts are nullable because a payment
        /// may not use every method.
        /// </summary>
        public DateTime Fecha { get; set; }
        public string Descripcion { get; set; }
        public Decimal Monto { get; set; }
        public Nullable<Decimal> MontoCheque { get; set; }
        public Nullable<Decimal> MontoCredito { get; set; }
        public Nullable<Decimal> MontoDebito { get; set; }
        public Proveedor Proveedor { get; set; }
    }
}
