/*
 * Order summary with number, date, supplier and client names, plus a fechaDesde–fechaHasta range.
 */
using System;

namespace ElleVex.Modelo.Entities.ValueObjects
{
    public class PedidoVO
    {
        public Int32 idPedido { get; set; }
        public String numero { get; set; }
        public DateTime fecha { get; set; }
        public String proveedor { get; set; }
        public String cliente { get; set; }
        public DateTime fechaDesde { get; set; }
        public DateTime fechaHasta { get; set; }
        /// <summary>
        /// Nullable, so the supplier and client ids can be left unset.
        /// </summary>
        public Int32? idProveedor { get; set; }
        public Int32? idCliente { get; set; }
    }
}
