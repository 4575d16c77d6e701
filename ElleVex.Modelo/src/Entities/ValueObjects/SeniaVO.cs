/*
 * Carries one deposit between screens and queries: who paid, by what means, how much and when, its
 * validity flags, its products and the linked invoice. The id array and the two nullable dates act
 * as filters of the deposit list.
 */
using System;
using System.Collections.Generic;

namespace ElleVex.Entities.ValueObjects
{
    /// <summary>
    /// Deposit on screen, and the filter of the deposit list (idsSenias, fechaDesde, fechaHasta).
    /// </summary>
    public class SeniaVO
    {
        public int? id { get; set; }
        public int? idCliente { get; set; }
        public string cliente { get; set; }
        public int idTipoPago { get; set; }
        public string tipoPago { get; set; }
        public decimal monto { get; set; }
        public DateTime fecha { get; set; }
        public int? Duracion { get; set; }
        public string NumeroComprobante { get; set; }
        public bool esVigente { get; set; }
        public bool esVigenteFecha { get; set; }
        public string vigente { get; set; }
        public int? idFactura { get; set; }
        public IList<SeniaProductoVO> productos { get; set; }
        public int[] idsSenias { get; set; }
        public DateTime? fechaDesde { get; set; }
        public DateTime? fechaHasta { get; set; }
    }
}
