using System;
using System.Drawing.Printing;
using ElleVex.Modelo;

namespace PuntoDeVenta
{
    public static class ImpresoraEtiquetas
    {
        /// <summary>
        /// Name of the label printer: the configured Zebra printer, else the first installed one
        /// whose name holds the configured brand, else the default printer.
        /// </summary>
        public static string ObtenerNombreImpresora()
        {
            if (!string.IsNullOrEmpty(Cache.Configuraciones.impresoraZebra))
                return Cache.Configuraciones.impresoraZebra;

            string marca = Cache.Configuraciones.impresoraEtiquetasMarca;
            if (!string.IsNullOrEmpty(marca))
            {
                foreach (string impresora in PrinterSettings.InstalledPrinters)
                {
                    if (impresora.IndexOf(marca, StringComparison.OrdinalIgnoreCase) >= 0)
                        return impresora;
                }
            }
            return new PrinterSettings().PrinterName;
        }
    }
}
