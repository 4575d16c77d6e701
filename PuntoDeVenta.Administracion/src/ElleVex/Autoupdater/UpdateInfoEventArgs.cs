/*
 * Holds the result of one feed check, which AutoUpdater.Start fills in, hands to
 * CheckForUpdateEvent and keeps for DownloadUpdate.
 */
using System;

namespace ElleVex.Autoupdater
{
    public class UpdateInfoEventArgs : EventArgs
    {
        public bool IsUpdateAvailable { get; set; }

        public Version CurrentVersion { get; set; }

        public Version InstalledVersion { get; set; }

        public string DownloadURL { get; set; }
    }
}
