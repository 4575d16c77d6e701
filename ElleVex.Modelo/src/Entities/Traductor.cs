/*
 * Static lookup tables: payment type codes to labels and message keys to Spanish texts, with
 * Traducir falling back to the key itself.
 */
using System.Collections.Generic;

namespace ElleVex.Entities
{
    public class Traductor
    {
        /// <summary>
        /// Public and mutable, so any caller can add or change entries for every user of the class.
        /// </summary>
        public static Dictionary<int, string> TipoPagoDescripciones = new Dictionary<int, string>() 
        {
            {4, "Cheque" },
            {3, "Crédito" },
            {2, "Débito" },
            {1, "Efectivo" },
            {5, "Cta. Cte." }
        };

        /// <summary>
        /// The text of a message key; a key with no text comes back as it is.
        /// </summary>
        public static string Traducir(string clave)
        {
            string texto;
            // Lookup is case-sensitive with the default comparer, and a null clave makes
            // TryGetValue throw ArgumentNullException.
            return Textos.TryGetValue(clave, out texto) ? texto : clave;
        }

        private static readonly Dictionary<string, string> Textos = new Dictionary<string, string>()
        {
            { "Ventas.AltaFacturacion_Fallida", "No se pudo facturar" },
            { "Ventas.AltaFacturacion_ImporteFacturacionDistintoAImporteCobros", "El importe facturado es distinto del importe cobrado." }
        };
    }
}
