/*
 * Settings hub that opens the email and general settings popups and starts an update check against
 * a server address taken from the message catalog. Listeners added through AddUpdateListener are
 * called once the general settings dialog closes. The update check subscribes to a static updater
 * event only while Start runs, and the callback either downloads the update or tells the user what
 * it found.
 */
#region UsingDirectives

using System;
using System.Windows;
using System.Windows.Controls;
using ElleVex.Autoupdater;
using Wpf.Library;
using ElleVex.Modelo;
using BaseLibrary;
using System.Threading;
using System.Windows.Threading;

#endregion

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlConfiguraciones.xaml
    /// </summary>
    public partial class ControlConfiguraciones : UserControl, IPopupChild
    {
        /// <summary>
        /// Listeners called with this control and null arguments after the general settings dialog
        /// closes.
        /// </summary>
        private EventHandler<EventArgs> _alCerrarAutomatico;

        public ControlConfiguraciones()
        {
            InitializeComponent();            
        }

        /// <summary>
        /// Adds a listener without a lock: it combines the read delegate with the new one and swaps
        /// it in only if the field still holds what was read, retrying otherwise so a concurrent
        /// change is not lost.
        /// </summary>
        public void AddUpdateListener(EventHandler<EventArgs> value)
        {
            EventHandler<EventArgs> handler = _alCerrarAutomatico;
            EventHandler<EventArgs> previous;
            do {
                previous = handler;
                EventHandler<EventArgs> combined = (EventHandler<EventArgs>)Delegate.Combine(previous, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref _alCerrarAutomatico, combined, previous);
            } while (handler != previous);
        }

        /// <summary>
        /// Same compare-and-swap loop as AddUpdateListener, removing the delegate instead of adding
        /// it.
        /// </summary>
        public void RemoveUpdateListener(EventHandler<EventArgs> value)
        {
            EventHandler<EventArgs> handler = _alCerrarAutomatico;
            EventHandler<EventArgs> previous;
            do {
                previous = handler;
                EventHandler<EventArgs> removed = (EventHandler<EventArgs>)Delegate.Remove(previous, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref _alCerrarAutomatico, removed, previous);
            } while (handler != previous);
        }

        private void Configurar_Click(object sender, RoutedEventArgs e)
        {
            try {
                var popup = Util.CrearPopup(MensajeCommerce.ObtenerMensaje(MensajesCommerce.popup_configurar_correo), 600, Util.PopupMaxHeight, new ControlConfiguracionesEmail());
                popup.ShowDialog();
            }
            catch (Exception ex) { Util.HandleException(ex); }
        }

        private void GeneralButton_Click(object sender, RoutedEventArgs e)
        {
            try {
                ControlConfiguracionesGeneral control = new ControlConfiguracionesGeneral();

                var popup = Util.CrearPopup(MensajeCommerce.ObtenerMensaje(MensajesCommerce.popup_config_generales), Util.PopupMaxWidth * .9, Util.PopupMaxHeight, control);
                // ShowDialog blocks until the popup closes, so listeners run only after the user
                // leaves general settings.
                popup.ShowDialog();

                if (_alCerrarAutomatico != null) {
                    _alCerrarAutomatico(this, null);
                }

            }
            catch (Exception ex) { Util.HandleException(ex); }
        }

        private void buttonActualizacion_Click(object sender, RoutedEventArgs e)
        {
            try {

                // In demo mode the check is refused with a warning.
                if (BaseUtil.EsDemo) {
                    Util.ShowWarning(MensajeCommerce.ObtenerMensaje(MensajesCommerce.ok), MensajeCommerce.ObtenerMensaje(MensajesCommerce.funcionalidadNoDisponibleEnDemo));
                    return;
                }

                string url = MensajeCommerce.ObtenerMensaje(MensajesCommerce.urlActualizacion);
                // The result of this check arrives through the static event, heard only while it runs.
                AutoUpdater.CheckForUpdateEvent += AutoUpdater_CheckForUpdate;
                try {
                    AutoUpdater.Start(url);
                }
                finally {
                    // Unsubscribes even if Start throws, so the handler never stays attached to
                    // the static event.
                    AutoUpdater.CheckForUpdateEvent -= AutoUpdater_CheckForUpdate;
                }
            }
            catch (Exception ex) {
                // Any failure, including an unreachable server, is reported as an informational
                // message and logged rather than shown as an error.
                Util.ShowInfo(MensajeCommerce.ObtenerMensaje(MensajesCommerce.ok), MensajeCommerce.ObtenerMensaje(MensajesCommerce.informeActualizacionSinServidor));
                BaseUtil.LogException(ex);
            }
        }

        private void AutoUpdater_CheckForUpdate(UpdateInfoEventArgs e)
        {

            try {
                if (e.IsUpdateAvailable) {
                    // Downloads directly only when the available and installed versions share the
                    // minor number: installed 2.3 and available 2.3 downloads, while available 2.4
                    // only informs the user.
                    if (e.CurrentVersion.Minor == e.InstalledVersion.Minor) {
                        AutoUpdater.DownloadUpdate();
                    }
                    else {
                        // Messages go through the control's Dispatcher, so they reach the UI
                        // thread even if the updater raises this event from another thread.
                        Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate {
                            Util.ShowInfo(MensajeCommerce.ObtenerMensaje(MensajesCommerce.ok), MensajeCommerce.ObtenerMensaje(MensajesCommerce.informeActualizacionDisponible));
                        });

                    }
                }
                else {
                    Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate {
                        Util.ShowInfo(MensajeCommerce.ObtenerMensaje(MensajesCommerce.ok), MensajeCommerce.ObtenerMensaje(MensajesCommerce.informeSinActualizacionDisponible));
                    });
                }
            }
            catch (Exception ex) {
                // Errors in the callback are handled on the UI thread as well.
                Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate {
                    Util.HandleException(ex);

                });

            }

        }
    }
}
