using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Xml;

namespace ElleVex.Autoupdater
{
    /// <summary>
    /// Checks an update feed and installs what it offers. The feed is an XML document with the
    /// newest version and the address of its installer:
    /// &lt;item&gt;&lt;version&gt;2.3.0.1&lt;/version&gt;&lt;url&gt;...&lt;/url&gt;&lt;/item&gt;.
    /// </summary>
    public static class AutoUpdater
    {
        public delegate void CheckForUpdateEventHandler(UpdateInfoEventArgs args);

        /// <summary>
        /// Raised when a check started by Start has read the feed.
        /// </summary>
        public static event CheckForUpdateEventHandler CheckForUpdateEvent;

        private static UpdateInfoEventArgs _ultimaConsulta;

        /// <summary>
        /// Reads the feed at url; a feed that cannot be read throws to the caller.
        /// </summary>
        public static void Start(string url)
        {
            UpdateInfoEventArgs args = new UpdateInfoEventArgs();
            args.InstalledVersion = Assembly.GetEntryAssembly().GetName().Version;
            using (WebClient cliente = new WebClient())
            {
                XmlDocument documento = new XmlDocument();
                documento.XmlResolver = null;
                documento.LoadXml(cliente.DownloadString(url));
                args.CurrentVersion = new Version(documento.SelectSingleNode("//item/version").InnerText.Trim());
                args.DownloadURL = documento.SelectSingleNode("//item/url").InnerText.Trim();
            }
            args.IsUpdateAvailable = args.CurrentVersion > args.InstalledVersion;
            _ultimaConsulta = args;
            if (CheckForUpdateEvent != null)
                CheckForUpdateEvent(args);
        }

        /// <summary>
        /// Downloads the installer of the last update found and starts it.
        /// </summary>
        public static void DownloadUpdate()
        {
            UpdateInfoEventArgs args = _ultimaConsulta;
            if (args == null || !args.IsUpdateAvailable)
                return;
            string instalador = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(args.DownloadURL).LocalPath));
            using (WebClient cliente = new WebClient())
                cliente.DownloadFile(args.DownloadURL, instalador);
            Process.Start(instalador);
        }
    }
}
