using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using BaseLibrary;

namespace PuntoDeVenta
{
    /// <summary>
    /// Downloads of the installers the set-up assistant offers: the Brother QL-700 label driver
    /// (setting "urlInstaladorBrotherQL700").
    /// </summary>
    public static class DescargasHelper
    {
        public static event EventHandler<GenericEventArgs<bool>> PreparadoInstalar;

        public static bool HayConexionInternet()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// Downloads the installer into the temporary folder, starts it and then tells the
        /// subscribers it is running.
        /// </summary>
        public static void ProcesoInstalacionEjecutableEtiquetaBrotherQL700()
        {
            string url = ConfigurationManager.AppSettings["urlInstaladorBrotherQL700"];
            if (string.IsNullOrWhiteSpace(url))
                throw new ApplicationException("No está configurada la dirección del instalador de la Brother QL-700.");

            string destino = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(url).LocalPath));
            using (WebClient cliente = new WebClient())
            {
                cliente.DownloadFile(url, destino);
            }

            Process.Start(destino);

            if (PreparadoInstalar != null)
                PreparadoInstalar(null, new GenericEventArgs<bool>(true));
        }
    }
}
