/*
 * Switches the point of sale for the current user between training mode and normal mode. The
 * constructor removes the user's training marker file. The training button writes that file, while
 * the cancel button deletes it. Both buttons then repoint the data directory, set the cache flag
 * and rebuild the entity model and caches. Finally they raise modoEntrenamientoAplicado (true for
 * training, false for normal) and ask the popup to close. If switching to training fails, the
 * error is shown and the cancel path runs to return to normal mode.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Modelo;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlInicioEntrenamiento.xaml
    /// </summary>
    public partial class ControlInicioEntrenamiento : UserControl, IPopupChild, IPopupChildClose
    {
        /// <summary>
        /// Private event, reachable only through AgregarModoEntrenamientoAplicado and
        /// QuitarModoEntrenamientoAplicado. Its argument is true after training mode is applied and
        /// false after it is cancelled.
        /// </summary>
        event EventHandler<GenericEventArgs<bool>> modoEntrenamientoAplicado;
        /// <summary>
        /// Constructor.
        /// </summary>
        public ControlInicioEntrenamiento()
        {
            InitializeComponent();

            // The marker file name depends on the logged-in user, so opening this control clears
            // only that user's marker.
            var fileName = BaseUtil.GetIniEntrenamiento(ElleVex.Modelo.Global.Usuario.nombreUsuario);
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }

        /// <summary>
        /// Metodo para agregar funcionalidad al evento de modo entrenamiento aplicado.
        /// </summary>
        /// <param name="evento">Delegado a ejecutar cuando se aplica o se cancela el modo entrenamiento.</param>
        public void AgregarModoEntrenamientoAplicado(EventHandler<GenericEventArgs<bool>> evento)
        {
            modoEntrenamientoAplicado += evento;
        }

        /// <summary>
        /// Metodo para quitar funcionalidad al evento de modo entrenamiento aplicado.
        /// </summary>
        /// <param name="evento">Delegado a ser removido del evento.</param>
        public void QuitarModoEntrenamientoAplicado(EventHandler<GenericEventArgs<bool>> evento)
        {
            modoEntrenamientoAplicado -= evento;
        }

        // Summary:
        //     Evento que indica que el control debe cerrarse.
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        #region Event Handlers
        private void buttonModoEntrenamiento_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Creates or overwrites the user's marker file with a single fixed line of text.
                using (StreamWriter sW = File.CreateText(BaseUtil.GetIniEntrenamiento(ElleVex.Modelo.Global.Usuario.nombreUsuario)))
                {
                    sW.WriteLine("Modo de Entrenamiento");
                }

                // The "Cache_Entrenamiento" name selects the training database location instead of
                // the normal one.
                string connectionString = BaseUtil.GetSDFPath("Cache_Entrenamiento");

                // Both the AppDomain "DataDirectory" value and BaseUtil.DataDirectory are updated,
                // so code reading either one sees the same location. They are set before
                // RefreshModel so the rebuilt model and reloaded caches use the new location.
                AppDomain.CurrentDomain.SetData("DataDirectory", connectionString);
                BaseUtil.DataDirectory = connectionString;
                Cache.EsModoEntrenamiento = true;
                ElleVex.Entities.GlobalEntities.RefreshModel();
                Cache.CargarConfiguraciones();
                Cache.CargarConfiguracionEmails();
                Cache.RefrescarItemsCache(false);

                // Checked for null because the event may have no subscribers.
                if (modoEntrenamientoAplicado != null)
                    modoEntrenamientoAplicado(this, new GenericEventArgs<bool>(true));

                if (DebeCerrar != null)
                    DebeCerrar(this, new GenericEventArgs<bool>(true));
            }
            catch (Exception ex)
            {
                // On any failure the user sees the message, and the cancel handler then resets the
                // marker file, directory and caches to normal mode.
                MessageBox.Show(ex.Message);
                buttonCancelarModoEntrenamiento_Click(sender, e);
            }
        }

        private void buttonCancelarModoEntrenamiento_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var fileName = BaseUtil.GetIniEntrenamiento(ElleVex.Modelo.Global.Usuario.nombreUsuario);
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }

                // The path obtained with an empty name is the one used when training mode is off.
                string connectionString = BaseUtil.GetSDFPath(String.Empty);

                AppDomain.CurrentDomain.SetData("DataDirectory", connectionString);
                BaseUtil.DataDirectory = connectionString;
                Cache.EsModoEntrenamiento = false;
                ElleVex.Entities.GlobalEntities.RefreshModel();
                Cache.CargarConfiguraciones();
                Cache.CargarConfiguracionEmails();
                Cache.RefrescarItemsCache(false);

                // Raised with false so subscribers know normal mode is active again; DebeCerrar
                // still receives true.
                if (modoEntrenamientoAplicado != null)
                    modoEntrenamientoAplicado(this, new GenericEventArgs<bool>(false));

                if (DebeCerrar != null)
                    DebeCerrar(this, new GenericEventArgs<bool>(true));
            }
            catch (Exception ex)
            {
                // Failures here are only shown; nothing further is attempted.
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
    }
}
