/*
 * Holds the settings for connecting to a fiscal printer and the catalog of supported printer
 * models. Each catalog entry pairs a display name (Value) with a driver key (Key) and a brand
 * group (Padre). GetModeloDriver turns a chosen display name back into its driver key. Several
 * display names share one key, so the mapping only runs from name to key.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO.Ports;
using ElleVex.Entities.ValueObjects;

namespace ElleVex.ImpresoraFiscal
{
    public class ConexionImpresora
    {
        public string Marca { get; set; }
        public string Modelo { get; set; }
        public string Puerto { get; set; }
        public int Velocidad { get; set; }

        /// <summary>
        /// Returns the driver key for an exact, case-sensitive display-name match, or null when
        /// nothing matches, including for null input. For example, "TMU950" returns "TM2000" and
        /// "SMH/PT-250F" returns "1000F". No two entries share a Value, so FirstOrDefault never has
        /// to choose between matches.
        /// </summary>
        public static string GetModeloDriver(string modeloImpresora)
        {
            var item = ModelosImpresoraFiscal.Where(m => m.Value == modeloImpresora).FirstOrDefault();
            return (item != null) ? item.Key : null;
        }

        /// <summary>
        ///   Lista de los modelos de impresoras fiscales soportados
        /// </summary>
        public static List<ItemConfiguracionVO> ModelosImpresoraFiscal
        {
            // A new list is built on every read, so callers may change the returned list without
            // affecting later reads. This also means each GetModeloDriver call rebuilds the list.
            // The "Ninguno" entry has no Padre, so code that groups entries by brand will find it
            // with an unset parent.
            get
            {
          return new List<ItemConfiguracionVO>() {
                    new ItemConfiguracionVO() { Key = "Ninguno", Value = "Ninguno"},
                    new ItemConfiguracionVO() { Padre = "HASAR", Key = "1000F", Value = "SMH/PT-1000F"},
                    new ItemConfiguracionVO() { Padre = "HASAR", Key = "1000F", Value = "SMH/PT-250F"},
                    new ItemConfiguracionVO() { Padre = "HASAR", Key = "H715", Value = "SMH/P-715F"},
                    new ItemConfiguracionVO() { Padre = "HASAR", Key = "441F", Value = "SMH/P-441F"},
                    new ItemConfiguracionVO() { Padre = "HASAR", Key = "H615", Value = "SMH/P-615F"},
                    new ItemConfiguracionVO() { Padre = "HASAR", Key = "HPR4", Value = "SMH/P-PR4F/PR5F"},
                    new ItemConfiguracionVO() { Padre = "HASAR", Key = "H930", Value = "SMH/P-930F"},
                    new ItemConfiguracionVO() { Padre = "HASAR", Key = "H951", Value = "SMH/P-951F"},
                    new ItemConfiguracionVO() { Padre = "EPSON", Key = "TM2000", Value = "TM2000AF/TM2000AF+"},
                    new ItemConfiguracionVO() { Padre = "EPSON", Key = "TM2000", Value = "TM2002AF/TM2002AF+"},
                    new ItemConfiguracionVO() { Padre = "EPSON", Key = "TM2000", Value = "TMU-220AF"},
                    new ItemConfiguracionVO() { Padre = "EPSON", Key = "TM2000", Value = "TMU950"},
                    new ItemConfiguracionVO() { Padre = "EPSON", Key = "TM2000", Value = "TM300AF"},
                    new ItemConfiguracionVO() { Padre = "EPSON", Key = "TM2000", Value = "TM T285F"},
                    new ItemConfiguracionVO() { Padre = "EPSON", Key = "TM-T900FA", Value = "TM-T900FA"},
                    new ItemConfiguracionVO() { Padre = "SAMSUNG", Key = "TM2000", Value = "Samsung Bixolon SRP-250DF/SRP-270F"},
                    new ItemConfiguracionVO() { Padre = "NCR (MODO EPSON)", Key = "TM2000", Value = "NCR 3140 (MODO EPSON)"},
                    new ItemConfiguracionVO() { Padre = "NCR (MODO HASAR)", Key = "H715", Value = "NCR 3140 (MODO H715)"},
                    new ItemConfiguracionVO() { Padre = "NCR (MODO HASAR)", Key = "H615", Value = "NCR 3140 (MODO H615)"},
                    };
            }
        }
    }
}
