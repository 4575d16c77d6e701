/*
 * Lets the user choose branches and publishes an update zip to them by copying it into a
 * per-branch folder under the Dropbox path's adm/actualizaciones/esperando_revision. The
 * constructor builds one checkbox per branch, keeping each branch id in CommandParameter.
 * btnAceptar_Click first checks the security and training modes, then the Dropbox processes, and
 * only then calls PublicarCambiosSucursales. That method reads the checked boxes back, stores the
 * selection in Cache, copies the zip, keeps a compressed backup, deletes the source and raises
 * DebeCerrar. The two select-all handlers set the state of every other checkbox in BranchPanel.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;
using ElleVex.Autoupdater;
using ElleVex.Modelo;
using Wpf.Library;
using BaseLibrary;
using Microsoft.Win32;
using System.Reflection;
using System.Diagnostics;

namespace PuntoDeVenta
{
    /// <summary>
    /// Lógica de interacción para ControlPublicarCambiosSucursales.xaml
    /// </summary>
    public sealed partial class ControlPublicarCambiosSucursales : System.Windows.Controls.UserControl, IPopupChild,IPopupChildClose
    {
        /// <summary>
        /// Path of the zip to publish. PublicarCambiosSucursales copies, backs up and finally
        /// deletes it.
        /// </summary>
        string archivoAPublicar;
        public event EventHandler<BaseLibrary.GenericEventArgs<bool>> DebeCerrar;
        public ControlPublicarCambiosSucursales(string archivoAPublicar, bool esUltimaActualizacion = false)
        {
            try
            {
                InitializeComponent();
                this.archivoAPublicar = archivoAPublicar;
                var sucursales = ElleVex.Modelo.Sucursales.ObtenerSucursales();

                foreach (var item in sucursales)
                {
                    // The branch in use at this moment ends up checked, disabled and collapsed, so
                    // it is hidden but still published, because PublicarCambiosSucursales reads
                    // IsChecked and ignores visibility. Other enabled branches are visible and
                    // start checked only if their id is in
                    // Cache.SucursalesSeleccionadasPublicacion. Disabled branches are collapsed
                    // and cannot be changed.
                    this.BranchPanel.Children.Add(new System.Windows.Controls.CheckBox() { Content = item.NombreSucursal, CommandParameter = item.Id.ToString(), IsEnabled = item.Habilitada && !EsSucursalEnUsoEnEsteMomento(item.Id.ToString()), IsChecked = EsSucursalEnUsoEnEsteMomento(item.Id.ToString()) || Cache.SucursalesSeleccionadasPublicacion.Contains(item.Id.ToString()), Visibility = DebeMostrarSucursal(item), Margin=new Thickness(5) });
                }
                InfoTextBlock.Text = string.Format("Decido publicar los cambios en {0}{1}para que estén presentes en la próxima apertura de caja de:", Cache.Configuraciones.SucursalEnUso, Environment.NewLine);


            }
            catch (Exception e)
            {

                Util.HandleException(e);
            }
        }

        /// <summary>
        /// A branch is shown only when it is enabled and is not the branch in use. Every other
        /// branch is collapsed.
        /// </summary>
        private Visibility DebeMostrarSucursal(Sucursal sucursal)
        {
            if (sucursal.Habilitada)
            {
                if (!EsSucursalEnUsoEnEsteMomento(sucursal.Id.ToString()))
                {
                    return Visibility.Visible;
                }
            }
            return Visibility.Collapsed;
        }

        /// <summary>
        /// True only when the id equals SucursalEnUso and the local nroSucursal differs from it.
        /// For example, with nroSucursal "1" and SucursalEnUso "3", only branch "3" matches. When
        /// both are "3", no branch matches.
        /// </summary>
        private bool EsSucursalEnUsoEnEsteMomento(string nroSucursal)
        {
            return nroSucursal == Cache.Configuraciones.SucursalEnUso && Cache.Configuraciones.nroSucursal != Cache.Configuraciones.SucursalEnUso;
        }

        void btnAceptar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // These mode checks come before the Dropbox checks. Extended security raises
                // DebeCerrar with false, and training mode warns and raises it with true. Neither
                // publishes anything.
                if (Cache.Configuraciones.UsaSeguridadExtendida)
                {
                    if (DebeCerrar != null)
                    {
                        DebeCerrar(this, new BaseLibrary.GenericEventArgs<bool>(false));
                    }
                    return;
                }
                else if (Cache.EsModoEntrenamiento)
                {
                    Util.ShowWarning("Publicar cambios sucursales", "Se está en modo entrenamiento por lo que no se publicarán los cambios.");
                    if (DebeCerrar != null)
                    {
                        DebeCerrar(this, new BaseLibrary.GenericEventArgs<bool>(true));
                    }
                    return;
                }


                // Publishing continues only if both Dropbox checks pass. Otherwise the user sees a
                // warning and the control stays open.
                if (!ChequearDropBoxInstalado())
                {
                    Util.ShowWarning("Publicar cambios sucursales", "Para comenzar la actualización, es necesario tener DropBox instalado.");
                    return;
                }

                if (!ChequearDropBoxEnEjecución())
                {
                    Util.ShowWarning("Publicar cambios sucursales", "Para comenzar la actualización, es necesario abrir DropBox. El programa se abrirá automaticamente después de cerrar este mensaje.");
                    return;
                }

                PublicarCambiosSucursales();
            }
            catch (Exception exc)
            {

                Util.HandleException(exc);
            }
        }

        /// <summary>
        /// True when at least one process named Dropbox is running.
        /// </summary>
        private bool ChequearDropBoxInstalado()
        {
            return Process.GetProcessesByName("Dropbox").Length > 0;
        }

        /// <summary>
        /// When no DropboxUpdate process exists, it tries to start "dropbox". It returns false only
        /// if that start throws, and true when the start succeeds or DropboxUpdate was already
        /// running.
        /// </summary>
        private bool ChequearDropBoxEnEjecución()
        {
            if (Process.GetProcessesByName("DropboxUpdate").Length == 0)
            {
                try
                {
                    Process.Start("dropbox", "");
                }
                catch (Exception e)
                {
                    BaseUtil.LogException(e);
                    return false;
                }
            }
            return true;
        }
        private void PublicarCambiosSucursales()
        {

            // The destination root must exist before any branch folder is used. If it is missing,
            // nothing is copied or deleted.
            if (!Directory.Exists(Path.Combine(Cache.Configuraciones.dropbox, "adm/actualizaciones/esperando_revision")))
            {
                Util.ShowWarning("Publicar cambios sucursales", "No se encontró el directorio destino adm/actualizaciones/esperando_revision. Verifique si dropbox está abierto y que el directorio existe.");
                return;
            }

            if (!File.Exists(archivoAPublicar))
            {
                Util.ShowWarning("Publicar cambios sucursales", "El archivo a publicar no existe. No se publicaron los cambios");
                return;
            }



            // Branch ids taken from the CommandParameter of each checked box.
            List<string> nroSucursales = new List<string>();


            // Every child is read as a CheckBox. The select-all box is excluded by name, and a box
            // whose IsChecked is null is skipped.
            foreach (var item in this.BranchPanel.Children)
            {
                var checkBox = (item as System.Windows.Controls.CheckBox);
                if (checkBox.IsChecked.HasValue)
                {
                    if (checkBox.IsChecked.Value && checkBox.Name != "ActivarDesactivarTodosCheckBox")
                    {
                        nroSucursales.Add(checkBox.CommandParameter.ToString());
                    }
                }

            }

            if (nroSucursales.Count == 0)
            {
                Util.ShowWarning("Publicar cambios sucursales", "Es necesario seleccionarse al menos una sucursal.");
                return;
            }

            // Saving the selection before copying lets the next instance of this control preselect
            // the same branches in its constructor.
            Cache.SucursalesSeleccionadasPublicacion = nroSucursales;
            //Publico la actualización en cada sucursal
            foreach (var sucursal in nroSucursales)
            {
                // The file name is "<yyyyMMddHHmmss>_<nroSucursal padded to 2>_<file published>_AppWeb.zip". For
                // example, nroSucursal "7" gives "..._07_...", while "123" stays unpadded.
                string rutaDestino = Path.Combine(Cache.Configuraciones.dropbox, "adm/actualizaciones/esperando_revision", sucursal,
                        string.Format("{0}_{1}_{2}_AppWeb.zip", DateTime.Now.ToString("yyyyMMddHHmmss"), Cache.Configuraciones.nroSucursal.PadLeft(2, '0'), Path.GetFileName(archivoAPublicar)));

                // If a copy throws, earlier branches keep their copy, and the backup and
                // delete below are skipped.
                File.Copy(archivoAPublicar, rutaDestino, true);
            }

            //Performo un backup del zip y lo elimino
            var dir = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            // The backup folder is UpdatesPublicados, inside the parent of the directory that
            // holds the running assembly. It is created on first use.
            string dirToCreate = Path.Combine(dir.Parent.FullName, "UpdatesPublicados");
            if (!Directory.Exists(dirToCreate))
            {
                Directory.CreateDirectory(dirToCreate);
            }

            // The backup name uses the current timestamp, AppWeb_yyyyMMddHHmmss.zip. The path
            // returned by CompressFile is moved into UpdatesPublicados, and only then is the
            // source zip deleted.
            string compressedFile = new OrquestadorDB().CompressFile(archivoAPublicar, Path.Combine(new[] { string.Format("AppWeb_{0}.zip", DateTime.Now.ToString("yyyyMMddHHmmss")) }));
            File.Move(compressedFile, Path.Combine(dirToCreate, compressedFile));
            File.Delete(archivoAPublicar);
            // DebeCerrar(true) is raised only after every copy, the backup and the delete have
            // completed.
            if (DebeCerrar != null)
            {
                DebeCerrar(this, new BaseLibrary.GenericEventArgs<bool>(true));
            }
        }

        /// <summary>
        /// Cancel only raises DebeCerrar(true). Nothing is copied and the cached selection is not
        /// changed.
        /// </summary>
        void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            if (DebeCerrar != null)
            {
                DebeCerrar(this, new BaseLibrary.GenericEventArgs<bool>(true));
            }
        }

        /// <summary>
        /// Checks every other checkbox, including disabled and collapsed ones. Any exception is
        /// ignored.
        /// </summary>
        void ActivarDesactivarTodosCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (var item in this.BranchPanel.Children)
                {
                    if (item is System.Windows.Controls.CheckBox && (item as System.Windows.Controls.CheckBox).Name != "ActivarDesactivarTodosCheckBox")
                    {
                        (item as System.Windows.Controls.CheckBox).IsChecked = true;
                    }
                }
            }
            catch
            {

            }
      
        }

        /// <summary>
        /// Unchecks every other checkbox, including the hidden branch-in-use box that the
        /// constructor had checked, so that branch is left out of the next publish. Exceptions are
        /// ignored.
        /// </summary>
        void ActivarDesactivarTodosCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {

            
            foreach (var item in this.BranchPanel.Children)
            {
                if (item is System.Windows.Controls.CheckBox && (item as System.Windows.Controls.CheckBox).Name != "ActivarDesactivarTodosCheckBox")
                {
                    (item as System.Windows.Controls.CheckBox).IsChecked = false;
                }
            }
            }
            catch
            {

            }
        }

    }
}
