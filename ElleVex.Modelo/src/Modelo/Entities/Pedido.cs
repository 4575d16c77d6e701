/*
 * Order header with number, date, total, nullable client, supplier and invoice links, emitted and
 * deleted flags, and the creating user's id; each PedidoDetalle carries an idPedido for its order.
 */
using System;


namespace ElleVex.Modelo.Entities
{
    public class Pedido
    {
		#region Properties (10) 

        public int id { get; set; }
        public string numero { get; set; }
        public DateTime fecha { get; set; }
        public decimal total { get; set; }
        public int? idCliente { get; set; }
        public int? idProveedor { get; set; }
        public bool emitido { get; set; }
        public bool borrado { get; set; }
        public int? idFactura { get; set; }
        public int idUsuarioCreacion { get; set; }

		#endregion Properties 


	}
}
