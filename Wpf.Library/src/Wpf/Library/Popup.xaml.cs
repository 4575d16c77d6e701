/*
 * Hosts content in a draggable dialog with a settable title. Every close goes through Cerrar,
 * which sets DialogResult, raises PopupCerrado with the result and then closes the window. The
 * close buttons and Escape pass false, while DebeCerrar passes the value from another object's
 * event. A help button opens the video named by Video in a maximized nested popup. Both a
 * WM_GETOBJECT hook and a null automation peer keep the window from answering accessibility
 * queries.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Input;
using System.Windows.Interop;
using BaseLibrary;
using Size = System.Windows.Size;
using System.IO;

namespace Wpf.Library
{
    public partial class Popup : Window
    {
        private enum WindowMessage
        {
            WM_GETOBJECT = 0x3D
        }

        /// <summary>
        /// Evento que se lanza al cerrar el popup.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> PopupCerrado;

        public string Video { get; set; }

        /// <summary>
        /// When true, Escape asks for confirmation before it closes the popup.
        /// </summary>
        public bool ConfirmarESC { get; set; }

        public Popup()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == (int)WindowMessage.WM_GETOBJECT)
            {
                handled = true;
            }
            return IntPtr.Zero;
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Returning null gives the window no UI Automation peer.
            return null;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch
            {
            }
        }

        private void closeButtonRectangle_Click(object sender, RoutedEventArgs e)
        {
            Cerrar(false);
        }

        private void Cerrar(bool resultado)
        {
            try
            {
                // This throws if the window was not shown with ShowDialog, and then PopupCerrado
                // is not raised. The catch also swallows handler exceptions, so Close below still
                // runs.
                this.DialogResult = resultado;

                if (PopupCerrado != null)
                    PopupCerrado(this, new GenericEventArgs<bool>(resultado));
            }
            catch
            {
            }

            this.Close();
        }

        public string Titulo
        {
            get { return this.lblTitulo.Text; }
            set { this.lblTitulo.Text = value; }
        }

        private void btnCerrar_Click(object sender, RoutedEventArgs e)
        {
            Cerrar(false);
        }

        /// <summary>
        /// Its signature matches EventHandler&lt;GenericEventArgs&lt;bool&gt;&gt;, so it can be
        /// subscribed to another object's event to close the popup with e.Valor.
        /// </summary>
        public void DebeCerrar(object sender, GenericEventArgs<bool> e)
        {
            Cerrar(e.Valor);
        }

        private void btnVideo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(this.Video))
                {
                    Util.ShowWarning("Video ayuda", "No hay video definido.");
                    return;
                }

                // Videos is looked up one folder above this assembly's folder. For example, an
                // assembly in App/bin reads App/Videos/<Video>.
                var path = Assembly.GetExecutingAssembly().Location;
                var directory = System.IO.Path.GetDirectoryName(path);
                var info = new DirectoryInfo(directory);
                var videoPath = System.IO.Path.Combine(info.Parent.FullName, "Videos", this.Video);

                Popup p = Util.CrearPopupMaxVideo(SystemParameters.WorkArea.Width, SystemParameters.WorkArea.Height, new ControlVideo(videoPath));

                p.ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }

            // Reached after success or after a handled exception, but not after the early return
            // for a missing video.
            e.Handled = true;
        }
        
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // Confirmation is asked only when ConfirmarESC is true, and a No answer keeps the
            // popup open.
            if (e.Key == Key.Escape && (!this.ConfirmarESC || (this.ConfirmarESC && Util.ShowQuestion("Cerrar", "Al cerrar la pantalla perderá los datos cargados. ¿Está seguro?", null))))
            {
                Cerrar(false);
            }
        }

    }
}
