using System;

namespace ElleVex.Entities.ValueObjects
{
    /// <summary>
    /// A row of the sales summaries (per day, per month, per invoice type).
    /// </summary>
    public class VentasVO
    {
        public string Dia { get; set; }
        public string Fecha { get; set; }
        public DateTime FechaDate { get; set; }
        public decimal Importe { get; set; }
        public decimal Unidades { get; set; }
        public int idTipoFactura { get; set; }
        public decimal descuentos { get; set; }
        public decimal senias { get; set; }
    }
}
