/*
 * A product reserved by a deposit, with its quantity, prices and optional price list.
 */
namespace ElleVex.Entities.ValueObjects
{
    public class SeniaProductoVO
    {
        public Producto Producto { get; set; }
        public decimal Cantidad { get; set; }
        public decimal PrecioUnitario { get; set; }
        public decimal PrecioTotal { get; set; }
        public int? IdListaPrecio { get; set; }
    }
}
