using ElleVex.Entities;

namespace ElleVex.Modelo.Entities.ValueObjects
{
    /// <summary>
    /// A product line of an order being put together.
    /// </summary>
    public class ProductoPedidoVO
    {
        public Producto producto { get; set; }
        public string NombreProducto { get; set; }
        public string DescripcionProducto { get; set; }
        public decimal Cantidad { get; set; }
        public decimal PrecioUnitario { get; set; }
        public decimal PrecioTotal { get; set; }
    }
}
