using System.Collections.Generic;

namespace ElleVex.Entities.ValueObjects
{
    /// <summary>
    /// One line of a purchase: the product, its unit price, quantity, discount and tags.
    /// </summary>
    public class IngresoProductoVO
    {
        public Producto Producto { get; set; }
        public int idProducto { get; set; }
        public string prodSucId { get; set; }
        public string codigo { get; set; }
        public string descripcion { get; set; }
        public decimal Cantidad { get; set; }
        public decimal PrecioUnitario { get; set; }
        public decimal Dto { get; set; }
        public decimal Total { get; set; }
        public decimal ImporteIVA { get; set; }
        public decimal? costoPromedio { get; set; }
        public decimal? stock { get; set; }
        public List<TagRFID> TagsRFID { get; set; }
    }
}
