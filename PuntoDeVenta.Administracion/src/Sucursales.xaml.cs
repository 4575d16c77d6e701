/*
 * Lets the user switch between single-location mode and branch mode, pick the active branch, and
 * watch that branch's status text. The constructor sets two mode radios from
 * Sucursales.Habilitado, adds one radio per branch from ObtenerSucursales, then polls the status
 * file every five seconds. Choosing a branch runs GetCheckedCommandParam and SeleccionarSucursal,
 * then raises DebeCerrar so the host can close. Mode changes are saved by setting
 * Cache.Configuraciones.sucursales and persisting the whole configuration through
 * OrquestadorParametros.
 */
#region

using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using BaseLibrary;
using ElleVex.Modelo;
using Wpf.Library;
using Timer = System.Windows.Forms.Timer;

#endregion

namespace PuntoDeVenta
{
    public sealed partial class Sucursales : IPopupChild, IPopupChildClose
    {
        #region fields

        /// <summary>
        /// Windows Forms timer: Tick is raised on the thread that created it, so TimerRefresh can
        /// write DetailsText without dispatching.
        /// </summary>
        private readonly Timer _refreshTimer = new Timer();

        #endregion

        #region *** Initialization ***

        public Sucursales()
        {
            InitializeComponent();

            try
            {
                if (ElleVex.Modelo.Sucursales.Habilitado) EnabledRadio.IsChecked = true;
                else DisabledRadio.IsChecked = true;

                SetupRadios();
                // Fills the status box right away instead of waiting for the first five-second
                // tick.
                TimerRefresh();

                _refreshTimer.Interval = 5000;
                _refreshTimer.Tick += refreshTimer_Tick;
                _refreshTimer.Start();
            }
            catch (Exception exc)
            {
                // A failure only warns and logs; if it happened before Start, the status is never
                // polled.
                Util.ShowWarning(Strings.Common_Advertencia, Strings.Sucursales_Icono1);
                exc.LogException();
            }
        }

        private void refreshTimer_Tick(object sender, EventArgs e)
        {
            TimerRefresh();
        }

        /// <summary>
        /// Reads dropbox/FolderSucursales/SucursalEnUso/ArchSucursales into DetailsText. A missing
        /// file keeps the current text, so a box cleared by btnBorrarStatus_Click stays empty; a
        /// read error replaces the text with Sucursales_Ajuste carrying the exception message.
        /// </summary>
        private void TimerRefresh()
        {
            try
            {
                string arch = Path.Combine(Path.Combine(Path.Combine(Cache.Configuraciones.dropbox, Strings.Common_FolderSucursales),
                    Cache.Configuraciones.SucursalEnUso), Strings.Common_ArchSucursales);
                if (!File.Exists(arch)) return;
                DetailsText.Text = File.ReadAllText(arch);
            }
            catch (Exception ex)
            {
                DetailsText.Text = String.Format(Strings.Sucursales_Ajuste, ex.Message);
            }
        }

        /// <summary>
        /// All radios share one group, so only one can be checked, and each carries its branch id
        /// in CommandParameter. The branch in use is checked; if it is also this machine's
        /// nroSucursal, it is disabled and tagged. Example: SucursalEnUso and nroSucursal both "2"
        /// gives branch 2 checked, disabled and tagged; SucursalEnUso "3" with nroSucursal "2"
        /// gives branch 3 checked, enabled and untagged.
        /// </summary>
        private void SetupRadios()
        {
            foreach (var sucursal in ElleVex.Modelo.Sucursales.ObtenerSucursales())
            {
                BranchPanel.Children.Add(new RadioButton
                {
                    Content = string.Format(Strings.Sucursales_Radio, sucursal.NombreSucursal, IsCurrentSucursal(sucursal.Id.ToString()) ? Strings.Sucursales_Radio_Nota : string.Empty),
                    GroupName = Strings.Sucursales_grpOptions,
                    CommandParameter = sucursal.Id.ToString(),
                    IsEnabled = !IsCurrentSucursal(sucursal.Id.ToString()),
                    IsChecked = sucursal.Id.ToString() == Cache.Configuraciones.SucursalEnUso
                });
            }
        }

        /// <summary>
        /// Ids are compared as strings; both conditions must hold.
        /// </summary>
        private bool IsCurrentSucursal(string sucursalId)
        {
            return sucursalId == Cache.Configuraciones.SucursalEnUso && Cache.Configuraciones.SucursalEnUso == Cache.Configuraciones.nroSucursal;
        }

        #endregion

        #region eventos yon

        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        #endregion

        #region eventos locales

        /// <summary>
        /// When the chosen branch is the local nroSucursal and SQL Server is in use with an
        /// existing SDF file, BaseUtil.SQLServer is cleared if the server can't be reached or the
        /// user declines Sucursales_basededatos. Otherwise it stays set.
        /// </summary>
        private void btnSeleccionar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var nroSucursal = GetCheckedCommandParam();
                if (nroSucursal == null) return;

                if (nroSucursal == Cache.Configuraciones.nroSucursal)
                {
                    string path = BaseUtil.GetSDFPath(string.Empty);
                    if (Cache.TieneSQLServer && File.Exists(path))
                        if (OrquestadorDB.ConectaOK())
                        {
                            if (!Util.ShowQuestion(Strings.Sucursales_basededatos, Strings.Sucursales_basededatos_title, null)) BaseUtil.SQLServer = null;
                        }
                        else BaseUtil.SQLServer = null;
                }

                ElleVex.Modelo.Sucursales.SeleccionarSucursal(nroSucursal);
                Util.ShowInfo(Strings.Common_Advertencia, String.Format(Strings.Sucursales_chgSucursal, nroSucursal));

                if (DebeCerrar != null) DebeCerrar(this, new GenericEventArgs<bool>(true));
            }
            catch (Exception exc)
            {
                Util.HandleException(exc);
            }
        }

        /// <summary>
        /// Returns the first checked radio's id, or warns and returns null when none is checked. A
        /// checked but disabled radio still counts.
        /// </summary>
        private string GetCheckedCommandParam()
        {
            var selected = string.Empty;
            foreach (var control in BranchPanel.Children)
            {
                var rb = control as RadioButton;
                if (rb.IsChecked != null)
                    if (rb.IsChecked.Value)
                    {
                        selected = rb.CommandParameter.ToString();
                        break;
                    }
            }

            if (String.IsNullOrEmpty(selected))
            {
                Util.ShowWarning(Strings.Common_Advertencia, Strings.Sucursales_st);
                return null;
            }

            return selected;
        }

        private bool puedeProcesarEnServer()
        {
            return Process.GetProcessesByName(Strings.tsrvSQLEXE).Length != 0;
        }

        /// <summary>
        /// Returns false only when the launch throws; it returns true when the launch was skipped
        /// because an ElleVexCerradorupdateEXE process is running.
        /// </summary>
        private bool ArrancarServiceSQL()
        {
            if (Process.GetProcessesByName(Strings.ElleVexCerradorupdateEXE).Length == 0)
                try
                {
                    Process.Start(Strings.Common_EnableSQLServer, Strings.Common_EnableSQLServerParams);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                    return false;
                }

            return true;
        }

        /// <summary>
        /// Handler for a child's close request: a true value plus confirmation of
        /// Sucursales_DesDemo turns branch mode off and passes the request up.
        /// </summary>
        private void DebeCerrarChild(object sender, GenericEventArgs<bool> e)
        {
            try
            {
                if (e.Valor)
                    if (Util.ShowQuestion(Strings.Common_Advertencia, Strings.Sucursales_DesDemo, null))
                    {
                        DesvioEjecucionamoSingleLoc();

                        if (DebeCerrar != null) DebeCerrar(this, new GenericEventArgs<bool>(true));
                    }
            }
            catch (Exception exc)
            {
                Util.HandleException(exc);
            }
        }

        private void btnRedirDrop_Click(object sender, RoutedEventArgs e)
        {
            RedirigirDropbox();
        }

        /// <summary>
        /// Saves branch mode on only when the model still reports it off and EnabledRadio is
        /// checked.
        /// </summary>
        private void RedirigirDropbox()
        {
            try
            {
                OptionsGroup.IsEnabled = true;
                if (!ElleVex.Modelo.Sucursales.Habilitado)
                    if (EnabledRadio.IsChecked.Value)
                    {
                        Cache.Configuraciones.sucursales = Strings.TrueString;
                        new OrquestadorParametros().GuardarConfiguraciones(Cache.Configuraciones);
                    }
            }
            catch (Exception exc)
            {
                Util.HandleException(exc);
            }
        }

        private void RedirigirSingle(object sender, RoutedEventArgs e)
        {
            RedirigirSingleLoc();
        }

        /// <summary>
        /// Mirror of RedirigirDropbox: it saves branch mode off only when the model still has it on
        /// and DisabledRadio is checked.
        /// </summary>
        private void RedirigirSingleLoc()
        {
            try
            {
                OptionsGroup.IsEnabled = false;
                if (ElleVex.Modelo.Sucursales.Habilitado)
                    if (DisabledRadio.IsChecked.Value)
                        DesvioEjecucionamoSingleLoc();
            }
            catch (Exception exc)
            {
                Util.HandleException(exc);
            }
        }

        private void DesvioEjecucionamoSingleLoc()
        {
            Cache.Configuraciones.sucursales = Strings.FalseString;
            new OrquestadorParametros().GuardarConfiguraciones(Cache.Configuraciones);
        }

        /// <summary>
        /// TimerRefresh skips a missing file, so the box stays empty until the file appears again.
        /// </summary>
        private void btnBorrarStatus_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string arch = Path.Combine(Path.Combine(Path.Combine(Cache.Configuraciones.dropbox, Strings.Common_FolderSucursales),
                    Cache.Configuraciones.SucursalEnUso), Strings.Common_ArchSucursales);
                if (File.Exists(arch)) File.Delete(arch);
                DetailsText.Text = string.Empty;
                Util.ShowInfo(Strings.Common_Informacion, Strings.Sucursales_Icono2);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        #endregion
    }
}
