using System.Configuration;

namespace PuntoDeVenta
{
    internal static partial class Constantes
    {
        /// <summary>
        /// Folder, next to the program's folder, where ImpresionHelper writes the invoices' PDFs.
        /// </summary>
        public const string CARPETA_EXPORTACION = "Comprobantes";
        public const string CONTROLADOR_FACTURAELECTRONICA_AFIP = "true";
        public const string DIRECTORIO_TEXTO_AUTOMATIC_MAIL = "TextoAutomaticoMail.txt";
        public const string FORMATO_EXPORTACION_RESPALDO_VENTA_NODO = "RespaldoVenta_{0}.txt";
        public const string FORMATO_IMPORTE_STD = "N2";
        public const string FORMATO_NOMBRE_ARCHIVO_EXPORTACION_FACTURA = "Comprobante {0} {1}.pdf";
        public const string FORMATO_NOMBRE_ARCHIVO_EXPORTACION_FACTURA_F5 = "Comprobante {0} {1} manual.pdf";
        public const string TituloError = "Error";
        public const string TituloFelicitaciones = "Felicitaciones";

        // The payment detail linked from the till reads these, with the till's values.
        public const string FormatoDecimalSinSeparadorMil = "0.00";
        public const string CacheClientesCtaCte = "ClientesCtaCte.json";
        public const string GenericoCuotaCodigo = null;

        public static string CardsManagerURL
        {
            get { return ConfigurationManager.AppSettings["CardsManagerURL"]; }
        }
    }
}
