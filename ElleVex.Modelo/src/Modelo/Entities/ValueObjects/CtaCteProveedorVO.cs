using System;
using ElleVex.Entities;

namespace ElleVex.Modelo.Entities.ValueObjects
{
    /// <summary>
    /// Value Object con el resultado de la cuenta corriente de un proveedor
    /// </summary>
    public class CtaCteProveedorVO
    {
        /// <summary>
        /// Supplier account row; saldo follows saldoAnterior after applying importe.
        /// </summary>
        public Int32 id { get; set; }
        public Decimal importe { get; set; }
        public Decimal saldo { get; set; }
        public Decimal saldoAnterior { get; set; }
    }
}
