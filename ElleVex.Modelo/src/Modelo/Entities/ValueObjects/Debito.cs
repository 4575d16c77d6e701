/*
 * One debit line holding a CBU, an amount, a client and an error text.
 */
namespace ElleVex.Modelo.Entities.ValueObjects
{
    public class Debito
    {

        public string cbu { get; set; }

        public decimal importe { get; set; }

        public string error { get; set; }

        public string cliente { get; set; }

    }
}
