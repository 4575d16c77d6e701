/*
 * Abstract base for promotion actions, each linked to a promotion by id with an amount range.
 */
namespace ElleVex.Modelo.Entities.ValueObjects
{
    public abstract class AccionPromo
    {
        public int id { get; set; }
        public int idPromocion { get; set; }
        public decimal montoMinimo { get; set; }
        public decimal montoMaximo { get; set; }
    }
}
