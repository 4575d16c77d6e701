/*
 * Runs the start-up checks behind a splash window. On load, a background STA thread checks the
 * licence, then database availability, then runs a one-time data migration keyed by a stored
 * parameter, and finally closes the window. The worker never touches controls directly; status
 * text goes through Dispatcher.Invoke with the StatusTextDelegate, which sets the text block and
 * plays a storyboard. The outcome is left in the connected and error flags. Licence refusals close
 * the window themselves and return a sentinel string that makes the worker stop.
 */
using System;
using System.Drawing.Printing;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Wpf.Library;
using BaseLibrary;
using ElleVex.Modelo;
using System.Windows.Media.Animation;
using ElleVex.Entities;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for Splash.xaml
    /// </summary>
    public partial class Splash : Window
    {
        /// <summary>
        /// Set to true only after Cache.EstaConexionDisponible succeeds on the worker thread. It
        /// stays false when the licence is refused or the database is unavailable.
        /// </summary>
        public bool IsConnected()
        {
            return _estaConectado;
        }

        public void SetConnected(bool value)
        {
            _estaConectado = value;
        }

        /// <summary>
        /// True when ControlarConexion refused the licence: not installed, error, invalid, pending
        /// without activation, failed validation or blocked.
        /// </summary>
        public bool HasError()
        {
            return _tieneError;
        }

        public void SetError(bool value)
        {
            _tieneError = value;
        }

        /// <summary>
        /// Marshals a status text onto the UI thread and is built in the constructor from
        /// NotificacionStatusActividad.
        /// </summary>
        private Splash.StatusTextDelegate _doOpSplash;
        private Splash.PlayCloseDelegate _doCloseOpSplash;
        private Thread _tOpercacionesLongRun;

        #region Constructor y Eventos

        bool _estaConectado;
        bool _tieneError;


        public Splash()
        {
            try
            {
                InitializeComponent();
                this._doOpSplash = new Splash.StatusTextDelegate(this.NotificacionStatusActividad);
                this._doCloseOpSplash = new Splash.PlayCloseDelegate(this.CloseWindow);
                miStoryTextChange = Resources["sbTextChangeSplash"] as Storyboard;
                miStoryTextDisap = Resources["sbTextDisaparSplash"] as Storyboard;
            }
            catch (Exception ex)
            {
                // If the window or its storyboards cannot be set up, the error is reported and the
                // whole application shuts down.
                Util.HandleException(ex);
                Application.Current.Shutdown();
            }
        }

        #endregion Constructor y Eventos

        #region Metodos

        Storyboard miStoryTextChange;
        Storyboard miStoryTextDisap;

        private bool ValidarConexion()
        {
            // This warning is shown on every call, before the check is made.
            Util.ShowWarningTopMost("Hola", "Usted está usando un servidor de base de datos local. Por favor cuéntenos su experiencia. El servicio de asistencia técnica no abona por estos casos, es decir que no podemos dedicarle tanto tiempo en solucionar el problema como a un usuario en la nube. Ofrecemos este servicio porque queremos que se vaya ambientando con el Software y le vayamos ayudando a solucionar los problemas a medida que se le presenten. Así coincide en el momento de la subida del servidor. Si tiene alguna objeción no lo utilice. De todas formas le guardamos el backup hasta este momento en el siguiente directorio.");

            try
            {
                ConnectionCheckContext context = new ConnectionCheckContext();
                // The check's input is the machine key, a table string and the licence data,
                // joined in that order.
                context.connectionInfo = global::LicenseManager.ReadRawMachineKey() + global::StringTable.Lookup(-210775733) + global::LicenseManager.ReadLicenseData();
                context.isConnectionValid = false;
                // Dispatcher.Invoke is synchronous, so CheckConnection has finished on the UI
                // thread before isConnectionValid is read below. The flag starts false, so a check
                // that sets nothing counts as failed.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(context.CheckConnection));

                return context.isConnectionValid;
            }
            catch (Exception ex)
            {
                Exception exception = ex;
                // Any failure shows the exception in SplashOpCorrecta on the UI thread and shuts
                // the application down, and false is returned to the caller.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    SplashOpCorrecta splashOpCorrecta = new SplashOpCorrecta();
                    splashOpCorrecta.pException = exception;
                    splashOpCorrecta.ShowDialog();
                }));
                Application.Current.Shutdown();
                return false;
            }
        }


        /// <summary>
        /// Target of _doOpSplash. It runs on the UI thread, replaces the status text and replays
        /// the text-change storyboard.
        /// </summary>
        void NotificacionStatusActividad(string pStatus)
        {
            statusTextBlock.Text = pStatus;

            this.BeginStoryboard(miStoryTextChange);
        }

        void CloseWindow()
        {
            this.BeginStoryboard(miStoryTextDisap);
        }

        #endregion Metodos

        #region Eventos

        void WindowSplash_Loaded(object sender, RoutedEventArgs e)
        {
            // The long work runs off the UI thread so the splash keeps animating. STA is needed
            // because the work can open WPF windows such as Validacion with ShowDialog.
            _tOpercacionesLongRun = new Thread(new ThreadStart(OpMenosDosSegundosUnaVes));
            _tOpercacionesLongRun.SetApartmentState(ApartmentState.STA);
            _tOpercacionesLongRun.Start(); //Iniciar el Thread.
        }

        [STAThread]
        private void OpMenosDosSegundosUnaVes()
        {
            try
            {
                this.Dispatcher.Invoke(this._doOpSplash, "Conectando...");
                // ControlarConexion returns the sentinel only after it has closed the window
                // itself, which is why returning here skips the final Close.
                string resultadoConexion = ControlarConexion(false);
                if (resultadoConexion == "No necesita ingresar a los operaciones generales de conexion")
                    return;


                this.Dispatcher.Invoke(this._doOpSplash, "Chequeando...");
                Thread.Sleep(2000);
                // The two-second pauses keep each status readable. When the database is
                // unavailable, the window closes with IsConnected false and HasError unchanged,
                // and the migration below is skipped.
                if (!Cache.EstaConexionDisponible())
                {
                    this.Dispatcher.Invoke(this._doOpSplash, "Operacion backup");
                    Thread.Sleep(2000);
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => Close()));
                    SetConnected(false);
                    return;
                }
                else
                {
                    SetConnected(true);
                }

                this.Dispatcher.Invoke(this._doOpSplash, "Actualizando valores en la Base de Datos");
                // The parameter read here acts as the migration marker. A read that reports
                // HuboError skips the migration without stopping start-up.
                var parametro = new OrquestadorParametros().GetValor(global::StringTable.Lookup(-210847441));

                if (!parametro.HuboError)
                {
                    if (parametro.Valores != null && parametro.Valores.valor == global::StringTable.Lookup(-210823117))
                    {
                        this.Dispatcher.Invoke(this._doOpSplash, "Actualizando tablas de Facturas DetallesMigracion");
                        // All three migrations run even when an earlier one fails, since each
                        // result is kept separately.
                        bool resultado1 = new OrquestadorFacturacion().ActualizarFacturasDetallesMigracion();
                        bool resultado2 = new OrquestadorSenia().ActualizarSeniasMigracion();
                        bool resultado3 = new OrquestadorCategorias().ActualizarCategoriasMigracion();
                        if (resultado1 && resultado2 && resultado3)
                        {
                            // The marker only changes when all three succeed. Otherwise it keeps
                            // its value and the migrations run again on the next start.
                            parametro.Valores.valor = global::StringTable.Lookup(-210804878);
                            GlobalEntities.SaveChanges();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Exception exception = ex;
                // Errors are shown on the UI thread, and start-up still reaches the Close below.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => System.Windows.MessageBox.Show("Error en: OpMenosDosSegundosUnaVes() Ex: " + exception.Message, "Operación Incorrecta")));
            }

            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => Close()));
        }

        /// <summary>
        /// Maps the licence status either to the sentinel, meaning stop, or to another string,
        /// meaning carry on. Statuses without a case, and Valid or Demo licences that pass
        /// ValidarLicencia, reach the final return.
        /// </summary>
        private string ControlarConexion(bool err)
        {
            // Every refusal path sets the error flag, closes the window and returns the sentinel.
            // A missing licence, or one that could not be checked, is refused like an invalid one.
            global::LicenseStatus estadoLicencia = global::LicenseManager.ValidateLicense();
            switch (estadoLicencia)
            {
                case global::LicenseStatus.NotInstalled:
                case global::LicenseStatus.Error:
                case global::LicenseStatus.Invalid:
                    Util.ShowWarningTopMost(global::StringTable.Lookup(-210847404), global::StringTable.Lookup(-210847393));
                    SetError(true);
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => Close()));
                    return "No necesita ingresar a los operaciones generales de conexion";

                case global::LicenseStatus.Pending:
                    string codigoActivacion = global::LicenseManager.ReadActivationCode();
                    // When the stored activation status matches the table value, the licence is
                    // checked again from the start by calling this method once more.
                    if (global::LicenseManager.ReadActivationStatus(false) == global::StringTable.Lookup(-210853574))
                    {
                        return ControlarConexion(true);
                    }
                    // Otherwise the activation code is formatted into the warning text and
                    // start-up stops.
                    Util.ShowWarningTopMost(global::StringTable.Lookup(-210847319), String.Format(global::StringTable.Lookup(-210847302), codigoActivacion));
                    SetError(true);
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => Close()));
                    return "No necesita ingresar a los operaciones generales de conexion";

                case global::LicenseStatus.Valid:
                case global::LicenseStatus.Demo:
                    if (!ValidarLicencia(estadoLicencia))
                    {
                        SetError(true);
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => Close()));
                        return "No necesita ingresar a los operaciones generales de conexion";
                    }
                    break;

                // Blocked licences are refused without showing a message.
                case global::LicenseStatus.Blocked:
                    SetError(true);
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => Close()));
                    return "No necesita ingresar a los operaciones generales de conexion";
            }

            return global::StringTable.Lookup(-210847135);
        }

        private bool ValidarLicencia(global::LicenseStatus estadoLicencia)
        {
            // Only an invalid result leads to the demo dialog or the connection check. A valid
            // licence is just logged and accepted.
            if (!global::LicenseManager.IsLicenseValid())
            {
                if (BaseUtil.EsDemo)
                {
                    Util.ShowWarningTopMost("Hola", "Es muy importante el recuerdo del correo electrónico que le enviamos. Podrá obtener otros 15 días más utilizando la versión completa.");
                    Validacion oValidacion = new Validacion(null);
                    oValidacion.Topmost = true;

                    oValidacion.ShowDialog();
                    // In demo mode, the outcome is whatever the Validacion dialog reports, with no
                    // connection check.
                    return oValidacion.Activated;
                }

                BaseUtil.LogText(estadoLicencia.ToString() + global::StringTable.Lookup(-210847058), true);
                // When the connection check fails, start-up still goes on while days remain. With
                // 3 days left, a warning formatted with 3 is shown and true is returned; 0 or
                // fewer refuses.
                if (!ValidarConexion())
                {
                    int diasRestantes = global::LicenseManager.GetRemainingDays();
                    if (diasRestantes <= 0)
                    {
                        Util.ShowWarningTopMost(global::StringTable.Lookup(-210847023), global::StringTable.Lookup(-210846998));
                        return false;
                    }
                    Util.ShowWarningTopMost(String.Format(global::StringTable.Lookup(-210846907), diasRestantes), String.Format(global::StringTable.Lookup(-210846877), diasRestantes));
                }
                else
                {
                    BaseUtil.LogText(estadoLicencia.ToString() + global::StringTable.Lookup(-210846826), false);
                }
            }
            else
            {
                BaseUtil.LogText(estadoLicencia.ToString() + global::StringTable.Lookup(-210846780), false);
            }

            return true;
        }

        /// <summary>
        /// Signature used with Dispatcher.Invoke(_doOpSplash, text) so a string can be passed to
        /// the UI thread.
        /// </summary>
        private delegate void StatusTextDelegate(string pStatus);

        private delegate void PlayCloseDelegate();

        private sealed partial class ConnectionCheckContext
        {
            /// <summary>
            /// ConnectionCheckContext carries the input and the result across the Dispatcher call:
            /// connectionInfo is set before CheckConnection runs, and isConnectionValid is read
            /// after it.
            /// </summary>
            public string connectionInfo;
            public bool isConnectionValid;
        }

        #endregion Eventos
    }
}
