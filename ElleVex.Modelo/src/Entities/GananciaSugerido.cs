/*
 * Plain data holder pairing a Producto with two caller-set decimals, Ganancia and
 * PorcentajeFacturacionMesCorriente.
 */
namespace ElleVex.Entities
{
    public class GananciaSugerido
    {
        public Producto Producto { get; set; }
        public decimal Ganancia { get; set; }
        public decimal PorcentajeFacturacionMesCorriente { get; set; }
    }
}
