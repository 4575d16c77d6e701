using System;
using System.Windows;

namespace PuntoDeVenta
{
    /// <summary>
    /// Tells how an operation ended: the exception that stopped it, or that it went well when
    /// there is none.
    /// </summary>
    public partial class SplashOpCorrecta : Window
    {
        public Exception pException { get; set; }

        public SplashOpCorrecta()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (pException == null)
            {
                TitleText.Text = "Operación correcta";
                return;
            }
            TitleText.Text = "Operación incorrecta";
            MessageText.Text = pException.Message;
        }

        private void Aceptar_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
