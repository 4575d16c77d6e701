using System;
using System.Web;
using System.Windows;
using System.Windows.Navigation;
using ElleVex.Modelo;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Signs in to MercadoLibre in the marketplace's own page; the code it sends back to the
    /// redirect address is exchanged for the token kept in Cache. With cambiarUsuario the window
    /// is opened to sign in as another user.
    /// </summary>
    public partial class MELILogin : Window
    {
        private readonly OrquestadorMELI _orquestador = new OrquestadorMELI();
        private readonly bool _cambiarUsuario;

        public MELILogin(bool cambiarUsuario)
        {
            InitializeComponent();
            _cambiarUsuario = cambiarUsuario;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                StatusText.Text = _cambiarUsuario
                    ? "Ingrese con el usuario de MercadoLibre que desea usar."
                    : "Ingrese con su usuario de MercadoLibre.";
                LoginBrowser.Navigate(new Uri(_orquestador.GetAuthenticationUrl()));
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void LoginBrowser_Navigated(object sender, NavigationEventArgs e)
        {
            try
            {
                if (e.Uri == null)
                    return;
                string code = HttpUtility.ParseQueryString(e.Uri.Query)["code"];
                if (string.IsNullOrEmpty(code))
                    return;
                _orquestador.Authorize(code);
                Close();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
    }
}
