using System;

namespace ElleVex.Entities.ValueObjects
{
    /// <summary>
    /// A cash difference found when closing the till.
    /// </summary>
    public class DiferenciaCajaVO
    {
        public DateTime Fecha { get; set; }
        public decimal Diferencia { get; set; }
        public decimal SaldoCaja { get; set; }
        public string Usuario { get; set; }
    }
}
