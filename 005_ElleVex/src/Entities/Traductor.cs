using System.Collections.Generic;

namespace ElleVex.Entities
{
    public class Traductor
    {
        /// <summary>
        /// Keys are payment-type codes 1 to 5; reading an unlisted code with the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public static Dictionary<int, string> TipoPagoDescripciones = new Dictionary<int, string>() 
        {
            {4, "Cheque" },
            {3, "Crédito" },
            {2, "Débito" },
            {1, "Efectivo" },
            {5, "Cta. Cte." }
        };
    }
}
