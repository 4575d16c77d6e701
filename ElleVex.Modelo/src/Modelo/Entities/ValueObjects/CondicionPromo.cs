/*
 * Abstract base for promotion conditions, linked to a promotion by id and bounding both quantity
 * and amount with a minimum and a maximum.
 */
namespace ElleVex.Modelo.Entities.ValueObjects
{
    public abstract class CondicionPromo
    {
        public int id { get; set; }
        public int idPromocion { get; set; }
        public decimal cantidadMinima { get; set; }
        public decimal cantidadMaxima { get; set; }
        public decimal montoMinimo { get; set; }
        public decimal montoMaximo { get; set; }
    }
}
