/*
 * Wraps the auto-updater for the program's self-update. Callers first check the feed, then run the
 * download and listen to the two static events for progress text and the ready-to-install signal.
 * The version and the folder come from the entry assembly.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;
using BaseLibrary;
using ElleVex.Autoupdater;

namespace PuntoDeVenta
{
    /// <summary>
    /// The program's own update at start: the installed version, the update feed (setting
    /// "urlActualizacion") and the download and start of the installer.
    /// </summary>
    public static class ActualizacionesHelper
    {
        public static event EventHandler<GenericEventArgs<bool>> PreparadoInstalar;

        public static event EventHandler<GenericEventArgs<string>> Notificacion;

        public static string GetVersionActual()
        {
            // The full version string of the entry assembly, not of this library.
            return Assembly.GetEntryAssembly().GetName().Version.ToString();
        }

        public static string ObtenerDirectorioAplicacion()
        {
            return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        }

        public static bool HayConexionInternet()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// With no URL set, no check is made. Otherwise the answer is whatever the update event
        /// reports while Start runs, and false if the event never fires.
        /// </summary>
        public static bool HayActualizacionDisponible()
        {
            string url = ConfigurationManager.AppSettings["urlActualizacion"];
            if (string.IsNullOrWhiteSpace(url))
                return false;
            bool disponible = false;
            AutoUpdater.CheckForUpdateEventHandler consulta = args => disponible = args.IsUpdateAvailable;
            AutoUpdater.CheckForUpdateEvent += consulta;
            try
            {
                AutoUpdater.Start(url);
            }
            finally
            {
                // Removed even when Start throws, so handlers do not pile up across checks.
                AutoUpdater.CheckForUpdateEvent -= consulta;
            }
            return disponible;
        }

        public static void CorrerProcesoActualizacion()
        {
            Notificar("Descargando la nueva versión...");
            AutoUpdater.DownloadUpdate();
            Notificar("Instalando la nueva versión...");
            // Raised with a null sender and the value true after the download; nothing happens
            // when there are no subscribers.
            if (PreparadoInstalar != null)
                PreparadoInstalar(null, new GenericEventArgs<bool>(true));
        }

        private static void Notificar(string mensaje)
        {
            if (Notificacion != null)
                Notificacion(null, new GenericEventArgs<string>(mensaje));
        }
    }
}
