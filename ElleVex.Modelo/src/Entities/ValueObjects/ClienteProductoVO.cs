/*
 * Holds one client's product line with its quantity and amount, builds a "code - description"
 * label, and treats the product as active while no annulling user id is set.
 */
namespace ElleVex.Entities.ValueObjects
{
    public class ClienteProductoVO
    {
        public int? IdUsuarioAnula { get; set; }
        public string Cliente { get; set; }
        public string Codigo { get; set; }
        public string Descripcion { get; set; }
        public string Producto {
            get
            {
                return string.Format("{0} - {1}", Codigo, Descripcion);
            }
        }
        public decimal Cantidad { get; set; }
        public decimal Importe { get; set; }
        public bool EsProductoActivo {
            get
            {
                return !IdUsuarioAnula.HasValue;
            }
        }
    }
}
