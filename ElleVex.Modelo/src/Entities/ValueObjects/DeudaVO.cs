using System;

namespace ElleVex.Entities.ValueObjects
{
    /// <summary>
    /// A client that owes money on its current account, with the days since its last movement
    /// and its last payment.
    /// </summary>
    public class DeudaVO
    {
        public string RazonSocial { get; set; }
        public string CUIT { get; set; }
        public string Telefono { get; set; }
        public decimal Monto { get; set; }
        public DateTime FechaUltimoMovimiento { get; set; }
        public DateTime FechaUltimoPago { get; set; }
        public int DíasDesdeUltimoMovimiento { get; set; }
        public int DíasDesdeUltimoPago { get; set; }
    }
}
