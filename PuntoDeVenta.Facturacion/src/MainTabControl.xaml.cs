/*
 * Main tab strip that shows a command panel only in training mode and offers buttons for session
 * and cache actions. Its login and log-off buttons raise DobleClickLogin and DobleClickLogOff for
 * the hosting control to handle, and the reload button refreshes the item cache. The change-admin
 * button is limited to owners: it starts an ElleVex executable, or restores and focuses the
 * already running one through user32 calls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using BaseLibrary;
using ElleVex.Modelo;
using Wpf.Library;
using ElleVex.Entities;

namespace PuntoDeVenta
{
    public sealed partial class MainTabControl : UserControl
    {
        #region Fields

        /// <summary>
        /// Win32 ShowWindow command that restores a minimized window to its previous size and
        /// position.
        /// </summary>
        private const int SW_RESTORE = 9;

        #endregion

        #region Events
        public event EventHandler DobleClickLogin;
        public event EventHandler DobleClickLogOff;
        #endregion

        #region Constructors
        public MainTabControl()
        {
            InitializeComponent();
            // Training mode is read once here, so a later change is not reflected until the
            // control is rebuilt; Hidden still keeps the panel's layout space.
            if (Cache.EsModoEntrenamiento)
            {
                WPanelComandos.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                WPanelComandos.Visibility = System.Windows.Visibility.Hidden;
            }

        }

        #endregion

        #region Methods

        #endregion

        #region Events Handlers

        private void btnLogOffAdmin_Click(object sender, System.Windows.RoutedEventArgs e)
        {

        }

        private void btnCambio_Admin_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Requires a Duenio role; an enum's GetHashCode returns its underlying value, so
                // role ids are compared with that number.
                if (!Global.Usuario.Roles.Where(_ => _.Rol.id == RolesEnum.Duenio.GetHashCode()).Any())
                {
                    Util.ShowWarning("Falta autorizacion", "El usuario actual no posee suficiente autoridad para este cambio.");
                    return;
                }
                DirectoryInfo appDir = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                string appPath = appDir.ToString();
                // Maps a bin\Debug directory onto a Users\Admin one; the replacement is
                // case-sensitive and leaves other paths unchanged, so ElleVex.exe is then sought
                // beside this assembly.
                appPath = appPath.Replace(@"\bin\Debug", @"\Users\Admin");
                string crossPath = Path.Combine(appPath, "ElleVex.exe");
                // The current user's id is passed as the only command-line argument.
                var startInfo = new ProcessStartInfo(crossPath, Global.Usuario.id.ToString());
                bool alreadyRunning = false;
                // Any process named ElleVex counts, whichever folder it was started from.
                foreach (Process process in Process.GetProcesses())
                {
                    if (process.ProcessName == "ElleVex")
                    {
                        alreadyRunning = true;
                    }
                }
                if (!alreadyRunning)
                {
                    Process.Start(startInfo);
                }
                else
                {
                    // Restores the window first if it is minimized, then brings it to the
                    // foreground.
                    var p = Process.GetProcessesByName("ElleVex").FirstItemInList();
                    var hWnd = p.MainWindowHandle;
                    if (IsIconic(hWnd))
                    {
                        ShowWindowAsync(hWnd, SW_RESTORE);
                    }
                    SetForegroundWindow(hWnd);
                }

            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }

        }

        private void btnLogOff_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Raised only when a handler is attached.
            if (DobleClickLogOff != null)
            {
                DobleClickLogOff(this,new EventArgs());
            }
        }

        private void btnLogin_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DobleClickLogin != null)
            {
                DobleClickLogin(this, new EventArgs());
            }
        }

        private void btnReloadPermisos_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The info message appears only when the refresh did not throw; otherwise the
                // exception is reported instead.
                Cache.RefrescarItemsCache(false);
                Util.ShowInfo("Item cache refrescada", "La cache de items y controles fue refrescada");
            }
            catch (Exception ex)
            {

                Util.HandleException(ex); 
            }
        }

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll")]
        static extern bool IsIconic(IntPtr hWnd);

        #endregion

    }
}
