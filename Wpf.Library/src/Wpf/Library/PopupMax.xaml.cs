/*
 * Shows a popup window that hides itself from UI Automation: it offers no automation peer, and a
 * window hook marks WM_GETOBJECT as handled. It can be dragged, and it closes with a dialog result
 * of false from its close button or Escape, or with a result passed in through DebeCerrar.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Media;
using BaseLibrary;

namespace Wpf.Library
{
    /// <summary>
    /// Lógica de interacción para PopupMax.xaml
    /// </summary>
    public partial class PopupMax : Window
    {
       
        enum WindowMessage
        {
            WM_GETOBJECT = 0x003D
        };

     
        public PopupMax()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            (PresentationSource.FromVisual(this) as HwndSource).AddHook(WndProc);
        }
        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Accessibility clients then get no object for this window.
            if ((WindowMessage)msg == WindowMessage.WM_GETOBJECT)
            {
                handled = true;
            }

            return IntPtr.Zero;
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return null;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws if the left button is no longer pressed, and that error is
                // ignored.
                this.DragMove();
            }
            catch { }
        }

        private void closeButtonRectangle_Click(object sender, RoutedEventArgs e)
        {
            Cerrar(false);
        }

        private void Cerrar(bool resultado)
        {
          
            try
            {
                // Setting DialogResult throws when the window was not opened with ShowDialog, so
                // the error is ignored and Close still runs.
                this.DialogResult = resultado;
            }
            catch { }

            this.Close();
        }

        /// <summary>
        /// Has an event-handler signature so it can be subscribed to an event that carries the
        /// dialog result.
        /// </summary>
        public void DebeCerrar(object sender, GenericEventArgs<bool> e)
        {
            Cerrar(e.Valor);
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Cerrar(false);
        }


    }
}
