/*
 * Shows status text in a window: callers pass a message to UpdateStatus, which sets StatusText on
 * the UI thread and then pauses the caller two seconds. A hook added once the native handle exists
 * swallows one window message.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Threading;

namespace PuntoDeVenta
{
    /// <summary>
    /// Lógica de interacción para Actualizaciones.xaml
    /// </summary>
    public sealed partial class Actualizaciones : Window
    {
        Storyboard sbApertura;
        Storyboard sbCierre;
        delegate void SetTextCallback(string message);
        SetTextCallback updateAction;
        NotifyCallback destacarAction;
        delegate void NotifyCallback();
        public Actualizaciones()
        {
            InitializeComponent();
            this.updateAction = new SetTextCallback(this.UpdateLabel);
            this.destacarAction = new NotifyCallback(this.DestacarTexto);
            // The storyboards come from the window's resources; the as cast leaves a field null if
            // the entry is not a Storyboard.
            this.sbApertura = this.Resources[global::StringTable.Lookup(-210817584)] as Storyboard;
            this.sbCierre = this.Resources[global::StringTable.Lookup(-210817563)] as Storyboard;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The native handle exists only from OnSourceInitialized on, so the hook is attached
            // here rather than in the constructor.
            IntPtr handle = ((HwndSource)PresentationSource.FromVisual(this)).Handle;
            HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WindowProc));
        }
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg) 
            {
                case 0x003D:
                    {
                        // Message 0x003D is marked handled and answered with zero, so default
                        // processing never sees it.
                        handled = true;
                        break;
                    }
            }
            return IntPtr.Zero;
        }

        public void UpdateStatus(string mensaje)
        {
            Dispatcher.Invoke(updateAction, mensaje);
            // Invoke has already updated the label, so this pause blocks the calling thread and
            // keeps each message on screen for two seconds.
            Thread.Sleep(2000);

        }
        private void UpdateLabel(string mensaje)
        {
            this.StatusText.Text = mensaje;
        }
        void DestacarTexto()
        {
        }
    }
}
