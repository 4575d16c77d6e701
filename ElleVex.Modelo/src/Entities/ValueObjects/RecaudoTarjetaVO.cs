using System;

namespace ElleVex.Entities.ValueObjects
{
    /// <summary>
    /// A card settlement on screen, and the filter of the settlement list (FechaDesde, FechaHasta,
    /// TieneAsociadoComprobantes).
    /// </summary>
    public class RecaudoTarjetaVO
    {
        public int IdRecaudo { get; set; }
        public Tarjeta Tarjeta { get; set; }
        public DateTime Fecha { get; set; }
        public string FechaFormateada
        {
            get { return Fecha.ToString("dd/MM/yyyy"); }
        }
        public string Periodo { get; set; }
        public decimal Monto { get; set; }
        public decimal? Comision { get; set; }
        public string NumeroLote { get; set; }
        public bool? TieneAsociadoComprobantes { get; set; }
        public string VisibilitadVerComprobantes { get; set; }
        public DateTime FechaDesde { get; set; }
        public DateTime FechaHasta { get; set; }
    }
}
