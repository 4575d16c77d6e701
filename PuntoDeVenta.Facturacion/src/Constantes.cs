using System.Configuration;

namespace PuntoDeVenta
{
    /// <summary>
    /// Formats and names of the payment screens.
    /// </summary>
    public static class Constantes
    {
        public const string FormatoDecimalSinSeparadorMil = "0.00";
        public const string FormatoPago = "0.00";
        public const string FormatoTotalFactura = "C2";
        public const decimal CeroDecimal = 0m;
        public const decimal UnoDecimal = 1m;

        /// <summary>
        /// File, in the CC folder, with the current-account limits of the customers.
        /// </summary>
        public const string CacheClientesCtaCte = "ClientesCtaCte.json";

        /// <summary>
        /// Product code of the instalment surcharge lines: they are built without one.
        /// </summary>
        public const string GenericoCuotaCodigo = null;

        /// <summary>
        /// Address of the card administration site, from the CardsManagerURL setting.
        /// </summary>
        public static string CardsManagerURL
        {
            get { return ConfigurationManager.AppSettings["CardsManagerURL"]; }
        }
    }
}
