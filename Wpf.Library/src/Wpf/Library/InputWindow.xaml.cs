/*
 * Shows a prompt with a message, a title and one input box that is built in code as a TextBox or a
 * DecimalTextBox. Enter or the accept button sets DialogResult to true, closes the window, and
 * then raises InputOk with the text, which GetInputField can also return. A window hook handles
 * WM_GETOBJECT, and dragging the window moves it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using BaseLibrary;
using Window = System.Windows.Window;
using System.Windows.Controls;

namespace Wpf.Library
{
    /// <summary>
    /// Lógica de interacción para InputWindow.xaml
    /// </summary>
    public partial class InputWindow : Window
    {
        /// <summary>
        /// Created in the constructor, where noDecimal picks its type, and then added to wpInput.
        /// </summary>
        private TextBox txtInputField;
        private enum WindowMessage
        {
            WM_GETOBJECT = 0x3D
        }
        
        /// <summary>
        /// Evento que se lanza al aceptar el valor ingresado.
        /// </summary>
        public event EventHandler<GenericEventArgs<string>> InputOk;

        public InputWindow(string message, string title, string defaultValue = null, bool noDecimal = false)
        {
            InitializeComponent();

            Util.SetNoResize(this);

            // When noDecimal is true, this creates a wide plain TextBox. When it is false, it
            // creates a narrower, left-aligned DecimalTextBox.
            if (noDecimal)
            {
                txtInputField = new TextBox()
                {
                    Name = "txtInputField",
                    Margin = new Thickness(5.0),
                    Width = 360
                };
            }
            else
            {
                txtInputField = new DecimalTextBox()
                {
                    Name = "txtInputField",
                    Margin = new Thickness(5.0),
                    Width = 120,
                    HorizontalAlignment = HorizontalAlignment.Left
                };
            }

            // Routes Enter in the box to Aceptar through txtInputField_KeyDown.
            txtInputField.KeyDown += txtInputField_KeyDown;
            wpInput.Children.Add(txtInputField);

            txtMessage.Text = message;
            txtTitle.Text = title;

            if (!string.IsNullOrEmpty(defaultValue))
                txtInputField.Text = defaultValue;

            UpdateLayout();

            txtInputField.Focus();

        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var source = PresentationSource.FromVisual(this) as HwndSource;
            // The hook is added here because the window's HwndSource exists once
            // OnSourceInitialized runs.
            source.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == (int)WindowMessage.WM_GETOBJECT)
            {
                // Marking the message handled stops WPF's default processing of it. Zero is
                // returned for every message.
                handled = true;
            }
            return IntPtr.Zero;
        }

        public string GetInputField()
        {
            return txtInputField.Text;
        }
        
        private void btnAceptar_Click(object sender, RoutedEventArgs e)
        {
            Aceptar();
        }

        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }

        /// <summary>
        /// Setting DialogResult requires the window to have been opened with ShowDialog. InputOk is
        /// raised after Close and still reads the box's text.
        /// </summary>
        private void Aceptar()
        {
            this.DialogResult = true;
            Close();

            if (this.InputOk != null)
                this.InputOk(this, new GenericEventArgs<string>(txtInputField.Text));
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws unless the left button is down, and the empty catch swallows
                // that exception.
                DragMove();
            }
            catch
            {
            }
        }

        private void closeButtonRectangle_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void txtInputField_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e, txtInputField))
                Aceptar();
        }
    }
}
