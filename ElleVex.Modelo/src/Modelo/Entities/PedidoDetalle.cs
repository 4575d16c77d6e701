/*
 * One order line with an integer quantity, product id and name, unit price, and a stored line
 * total that this class does not compute.
 */
namespace ElleVex.Modelo.Entities
{
    public class PedidoDetalle
    {
		#region Properties (7) 

        public int id { get; set; }
        public int idPedido { get; set; }
        public int cantidad { get; set; }
        public int idProducto { get; set; }
        public string nombreProducto { get; set; }
        public decimal precio { get; set; }
        public decimal total { get; set; }

		#endregion Properties 


	}
}
