/*
 * Modal alert dialog. The constructor fills in the message and title and, for a question, shows
 * Cancel and relabels Accept as "Si"; otherwise it removes the second child of wrapBotones. It
 * also picks an icon by AlertType. Accept ends with DialogResult true and Cancel with false. An
 * optional third button forwards its click to the caller's handler, and the dialog closes with
 * false when the caller raises Close. A window hook swallows WM_GETOBJECT, Util.SetNoResize runs
 * on load, and a left-button press anywhere drags the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;


namespace Wpf.Library
{
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    public partial class MessageWindow : Window
    {
        public MessageWindow(string message, string title, bool esPregunta, AlertType alertType, IThirdButton thirdButton)
            : this(message, title, esPregunta, alertType)
        {
            // Without a third button, the window is left exactly as the four-argument constructor
            // set it up.
            if (thirdButton == null) return;
            Button button = new Button { Content = thirdButton.ButtonText };
            button.Click += thirdButton.ThirdButtonClick;
            thirdButton.Close += thirdButton_Close;
            // The extra button is appended after the buttons already in wrapBotones.
            wrapBotones.Children.Add(button);

        }

        void thirdButton_Close(object sender, EventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        public MessageWindow(string message, string title, bool esPregunta, AlertType alertType)
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(MessageWindow_Loaded);
            this.txtMessage.Text = message;
            this.txtTitle.Text = title;
            if (esPregunta)
            {
                this.btnCancelar.Visibility = System.Windows.Visibility.Visible;
                this.btnAceptar.Content = "Si";
            }
            else
                wrapBotones.Children.RemoveAt(1);
            switch (alertType)
            {
                case AlertType.Information:
                    imgAlertType.Source = Util.GetImage("03-informacion.png");
                    break;
                case AlertType.Warning:
                    imgAlertType.Source = Util.GetImage("12-warning.png");
                    break;
                case AlertType.Error:
                    // The Error case reuses the warning image.
                    imgAlertType.Source = Util.GetImage("12-warning.png");
                    break;
                case AlertType.Question:
                    imgAlertType.Source = Util.GetImage("11-pregunta.png");
                    break;
                // Any other value leaves imgAlertType.Source untouched by this code.
                default:
                    break;
            }
            btnAceptar.Focus();
        }
        #region
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            // The window's HwndSource only exists once its handle has been created, which is why
            // the hook is added here and not in the constructor.
            source.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == (int)WindowMessage.WM_GETOBJECT)
            {
                // Marking the message handled and returning zero keeps WPF from answering
                // WM_GETOBJECT itself, so no automation object is supplied for this window.
                handled = true;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// This message was defined by MSAA to get the automation peer.
        /// </summary>
        private enum WindowMessage
        {
            WM_GETOBJECT = 0x003D
        }

        #endregion

        private void MessageWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Util.SetNoResize(this);
        }
        private void btnAceptar_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws InvalidOperationException when the left button is not pressed,
                // and the empty catch ignores that.
                this.DragMove();
            }
            catch { }
        }
        private void closeButtonRectangle_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false.
            this.Close();
        }
    }
}
