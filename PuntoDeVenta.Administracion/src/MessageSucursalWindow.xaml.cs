using System.Windows;

namespace PuntoDeVenta
{
    /// <summary>
    /// Shows a notice about the branches (a change of branch, sent by ElleVex.Modelo.Sucursales).
    /// </summary>
    public partial class MessageSucursalWindow : Window
    {
        public MessageSucursalWindow()
        {
            InitializeComponent();
        }

        public void SetMessage(string mensaje)
        {
            MessageText.Text = mensaje;
        }

        private void Aceptar_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
