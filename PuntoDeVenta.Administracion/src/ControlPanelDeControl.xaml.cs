/*
 * Drives the administration control panel's startup popups and its menu popups. On startup it
 * shows either the first-run setup wizard or, for returning users, an optional training popup and
 * news popup. Its buttons open the news, strategies and campaigns popups. Each popup is modal, so
 * the code after ShowDialog runs only once the user closes it. Outside code learns that setup or
 * training has ended only through the handlers kept in the private setupCompleted and
 * trainingFinished delegates, which are added and removed through the public Add/Remove methods.
 */
namespace PuntoDeVenta {
    using BaseLibrary;
    using Wpf.Library;
    using System;
    using System.Configuration;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    
    
    /// <summary>
    /// Lógica de interacción para ControlPanelDeControl.xaml
    /// </summary>
    public sealed partial class ControlPanelDeControl : System.Windows.Controls.UserControl
    {
        
        private ControlInicioConfiguracionesGeneral configuracionesGeneral;
        
        private ControlAsistentePaso1 asistente;
        
        private Popup popupAsistente;
        
        /// <summary>
        /// Raised with true only after the setup wizard popup closes. It is a private delegate, so
        /// outsiders can subscribe only through the Add/Remove methods and cannot invoke it.
        /// </summary>
        private System.EventHandler<GenericEventArgs<bool>> setupCompleted;
        
        private System.EventHandler<GenericEventArgs<bool>> trainingFinished;

        public ControlPanelDeControl()
        {
            this.InitializeComponent();
        }

        public void AddSetupCompletedHandler(System.EventHandler<GenericEventArgs<bool>> handler)
        {
            this.setupCompleted += handler;
        }

        public void RemoveSetupCompletedHandler(System.EventHandler<GenericEventArgs<bool>> handler)
        {
            this.setupCompleted -= handler;
        }

        public void AddTrainingFinishedHandler(System.EventHandler<GenericEventArgs<bool>> handler)
        {
            this.trainingFinished += handler;
        }

        public void RemoveTrainingFinishedHandler(System.EventHandler<GenericEventArgs<bool>> handler)
        {
            this.trainingFinished -= handler;
        }
        
        private void btnNovedades_Click(object sender, RoutedEventArgs e)
        {
            this.MostrarNovedades();
        }

        public void ShowStartupDialogs()
        {
            try
            {
                bool dev;
                // TryParse leaves dev false when the setting is missing or is not a boolean, and
                // the news popup is then skipped. The two bool.Parse calls below instead throw on
                // such values, which lands in the catch.
                bool.TryParse(ConfigurationManager.AppSettings["EntrenarSistemaSinDatos"], out dev);

                // The wizard runs only when both the administration and billing modules are still
                // on their first run; in every other case the training and news popups are
                // considered instead.
                if (bool.Parse(ElleVex.Modelo.Cache.Configuraciones.esPrimeraEjecucionAdministracion) && bool.Parse(ElleVex.Modelo.Cache.Configuraciones.esPrimeraEjecucionFacturacion))
                {
                    this.MostrarAsistente();
                }
                else
                {
                    // The training popup appears only if the per-user file built from the
                    // logged-in user's name exists.
                    string iniEntrenamiento = BaseUtil.GetIniEntrenamiento(ElleVex.Modelo.Global.Usuario.nombreUsuario);
                    if (System.IO.File.Exists(iniEntrenamiento))
                    {
                        ControlInicioEntrenamiento item = new ControlInicioEntrenamiento();
                        // Forwards the training control's mode-applied signal to trainingFinished
                        // subscribers through ControlInicioEntrenamiento_DebeCerrar.
                        item.AgregarModoEntrenamientoAplicado(new System.EventHandler<GenericEventArgs<bool>>(ControlInicioEntrenamiento_DebeCerrar));
                        Popup popup = Util.CrearPopup("Entrenamiento", 800, 400, item);
                        popup.ShowDialog();
                    }
                    if(dev)
                        this.MostrarNovedades();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        public void ShowStrategies()
        {
            try
            {
                ControlEstrategias item = new ControlEstrategias();
                Popup pop = Util.CrearPopup("Estrategias", 1000, 560, item);
                pop.ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void ControlInicioEntrenamiento_DebeCerrar(object sender, GenericEventArgs<bool> e)
        {
            // Re-raises with this control as sender and passes the training control's own
            // arguments unchanged.
            if (this.trainingFinished != null)
                this.trainingFinished(this, e);
        }
        
        private void MostrarAsistente()
        {
            // ShowDialog blocks until the wizard closes, so the module is marked as run and
            // subscribers are notified only afterwards. An exception here is logged rather than
            // shown, and setupCompleted is then not raised.
            try
            {
                this.asistente = new ControlAsistentePaso1();
                this.popupAsistente = Util.CrearPopup("Asistente inicial del sistema", 1120, 640, this.asistente);
                this.popupAsistente.ShowDialog();

                ElleVex.Modelo.OrquestadorParametros op = new ElleVex.Modelo.OrquestadorParametros();
                op.ActualizarModuloAdministracionEjecutado();
                
                if (this.setupCompleted != null)
                    this.setupCompleted(this, new GenericEventArgs<bool>(true));
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }
        
        private void Asistente_DebeCerrar(object sender, GenericEventArgs<bool> e)
        {
            this.popupAsistente.Close();
            if (this.setupCompleted != null)
                this.setupCompleted(this, new GenericEventArgs<bool>(true));
        }
        
        /// <summary>
        /// Reached from the news button and from ShowStartupDialogs, which calls it only when the
        /// EntrenarSistemaSinDatos setting is true.
        /// </summary>
        private void MostrarNovedades()
        {
            ControlNovedades item = new ControlNovedades();
            Popup pop = Util.CrearPopup("Novedades", 1000, 560, item);
            pop.ShowDialog();
        }

        private void btnEstrategias_Click(object sender, RoutedEventArgs e)
        {
            this.ShowStrategies();
        }

        private void btnCampañas_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ControlCampanias item = new ControlCampanias();
                Popup pop = Util.CrearPopup("Campañas", 800, 380, item);
                pop.ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
    }
}
