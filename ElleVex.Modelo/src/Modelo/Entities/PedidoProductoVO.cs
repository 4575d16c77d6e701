/*
 * Product row for an order with id, code, name, unit price, integer quantity and a settable total
 * that is not derived from the others.
 */
namespace ElleVex.Modelo.Entities
{
    public class PedidoProductoVO
    {
		#region Properties (6) 

        public int IdProducto { get; set; }
        public string CodigoProducto { get; set; }
        public string NombreProducto { get; set; }
        public decimal PrecioProducto { get; set; }
        public decimal Total { get; set; }
        public int Cantidad { get; set; }

		#endregion Properties 


	}
}
