/*
 * Shows a small window while a database backup runs on a background thread, then closes itself.
 * Loading the window starts the thread. The thread posts status texts onto the UI thread through
 * the StatusTextDelegate, with pauses so each text stays readable. It calls
 * OrquestadorDB.RealizarBackup(true) and finally closes the window through the dispatcher. A
 * window-procedure hook, installed once the native handle exists, swallows one message id.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Drawing.Printing;
using ElleVex.Modelo;
using System.Net.NetworkInformation;
using System.Threading;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for SplashBackup.xaml
    /// </summary>
    public partial class SplashBackup : Window
    {
        private Storyboard miStoryTextChange;
        private Storyboard miStoryTextDisap;
        private StatusTextDelegate _doOpSplash;
        private PlayCloseDelegate _doCloseOpSplash;
        public SplashBackup()
        {
            InitializeComponent();
            this._doOpSplash = new StatusTextDelegate(this.NotificacionStatusActividad);
            this._doCloseOpSplash = new PlayCloseDelegate(this.CloseWindow);
            miStoryTextChange = Resources["sbTextChangeSplash"] as Storyboard;
            miStoryTextDisap = Resources["sbTextDisaparSplash"] as Storyboard;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            HwndSourceHook hook = new HwndSourceHook(this.WndProc);
            // The hook can only be attached after the native window exists, which is why it is
            // added here and not in the constructor.
            source.AddHook(hook);
        }

        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Messages with id 0x3d are marked handled so default processing never sees them.
            // Every other message passes through, and IntPtr.Zero is returned in both cases.
            if (msg == 0x3d)
                handled = true;

            return IntPtr.Zero;
        }

        void NotificacionStatusActividad(string pStatus)
        {
            backupStatusTextBlock.Text = pStatus;

            this.BeginStoryboard(miStoryTextChange);
        }

        void CloseWindow()
        {
            this.BeginStoryboard(miStoryTextDisap);
        }

        private void WindowSplash_Loaded(object sender, RoutedEventArgs e)
        {
            // The backup runs off the UI thread so the window stays responsive and its storyboards
            // keep playing.
            Thread tCopyDb = new Thread(new ThreadStart(EjecutarBackup));
            tCopyDb.Start();
        }

        private void EjecutarBackup()
        {
            try
            {
                Dispatcher.Invoke(_doOpSplash, "Saliendo");
                // Five seconds pass with "Saliendo" on screen before the backup starts.
                Thread.Sleep(5000);
                Dispatcher.Invoke(_doOpSplash, "Iniciando el backup");

                OrquestadorDB o = new OrquestadorDB();
                o.RealizarBackup(true);

                Dispatcher.Invoke(_doOpSplash, "Se han guardado los datos exitosamente. Gracias!");
                System.Threading.Thread.Sleep(4000);
            }
            catch (Exception ex)
            {
                // A failed backup is logged and its message is shown for 3.5 seconds, and the
                // window still closes.
                BaseLibrary.BaseUtil.LogException(ex);
                Dispatcher.Invoke(_doOpSplash, ex.Message);
                System.Threading.Thread.Sleep(3500);
            }

            try
            {
                // Closing sits in its own try, so a failure there is only logged.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.Close()));
            }
            catch (Exception ex)
            {
                BaseLibrary.BaseUtil.LogException(ex);
            }
        }

        private delegate void PlayCloseDelegate();
        private delegate void StatusTextDelegate(string pStatus);
    }
}
