/*
 * Authenticates a user in a modal login window once a splash dialog has checked the connection,
 * and hands the result back through GetUsuario. The constructor shuts the application down if the
 * splash reports an error or no connection. Otherwise it fills the user box with placeholder text
 * and the password box with the default password, and the focus handlers swap those placeholders
 * for empty text with black or grey brushes. Enter in either box, or the menu icon, leads to
 * btnIniciar_Click, which on success stores the user in both the login field and Global.Usuario
 * and sets a true dialog result.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Modelo;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public sealed partial class Login : Window
    {
        #region Fields

        /// <summary>
        /// Authenticated user; stays null until btnIniciar_Click succeeds, and Window_Closing
        /// relies on that null to refuse closing.
        /// </summary>
        Usuario login;

        #endregion

        #region Properties



        #endregion

        #region Constructors

        public Login()
        {
            try
            {
                InitializeComponent();
                var splash = new Splash();
                // The splash runs modally, so nothing below executes until it closes; Shutdown
                // plus return skips the rest of the setup when its checks fail.
                splash.ShowDialog();
                if (splash.HasError() || !splash.IsConnected())
                {
                    Application.Current.Shutdown();
                    return;
                }
                Util.SetNoResize(this);
                txtUsuario.Text = "Codigo o Email";
                // The default password doubles as a placeholder; the focus handlers and the Enter
                // check in pwbPassword_KeyUp compare against this same value.
                pwbPassword.Password = SeguridadSistema.ContraseñaDefault;
                titulo.Text = Cache.Titulo;
                Loaded += Login_Loaded;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
                Application.Current.Shutdown();
            }
        }

        #endregion

        #region Methods

        public Usuario GetUsuario()
        {
            // Returns null when no login has succeeded.
            return login;
        }
        #endregion

        void Login_Loaded(object sender, RoutedEventArgs e)
        {
            // Forces a layout pass before asking for keyboard focus on the user box.
            UpdateLayout();
            txtUsuario.Focus();
        }

        #region Events Handlers

        private void iconoMenu_Click(object sender, RoutedEventArgs e)
        {
            btnIniciar_Click();
        }

        private void pwbPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears only the placeholder; a password already typed is left in place.
            if (pwbPassword.Password == SeguridadSistema.ContraseñaDefault)
            {
                pwbPassword.Password = string.Empty;
                pwbPassword.Foreground = new SolidColorBrush(Colors.Black);
            }
            if (txtUsuario.Text.Trim().Length > 0)
            {
                OnFiltroChanged(txtUsuario.Text.Trim());
            }
        }

        private void OnFiltroChanged(string filtro)
        {
        }

        private void pwbPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(pwbPassword.Password))
            {
                pwbPassword.Password = SeguridadSistema.ContraseñaDefault;
                pwbPassword.Foreground = new SolidColorBrush(Colors.DarkGray);
            }

        }

        private void txtUsuario_GotFocus(object sender, RoutedEventArgs e)
        {
            if (txtUsuario.Text == "Codigo o Email")
            {
                txtUsuario.Text = string.Empty;
                txtUsuario.Foreground = new SolidColorBrush(Colors.Black);
            }
        }

        private void txtUsuario_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtUsuario.Text))
            {
                txtUsuario.Text = "Codigo o Email";
                txtUsuario.Foreground = new SolidColorBrush(Colors.DarkGray);
            }

        }

        private void pwbPassword_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter submits only when a user has been typed and the password box no longer holds
            // the placeholder value.
            if (Util.Enter(e) && !string.IsNullOrEmpty(txtUsuario.Text) && txtUsuario.Text != "Codigo o Email" && pwbPassword.Password != SeguridadSistema.ContraseñaDefault)
            {
                btnIniciar_Click();
            }
        }

        private void txtUsuario_KeyUp(object sender, KeyEventArgs e)
        {
            // The admin name submits on Enter straight from the user box, sending the password box
            // as it currently stands; any other non-empty name moves focus to the password box
            // instead.
            if (Util.Enter(e) && txtUsuario.Text == Cache.NombreUsuarioAdmin)
            {
                btnIniciar_Click();
            }
            else if (Util.Enter(e) && !string.IsNullOrEmpty(txtUsuario.Text) && txtUsuario.Text != "Codigo o Email")
            {
                pwbPassword.Focus();
            }
        }

        void btnIniciar_Click()
        {
            try
            {
                // Both values are trimmed, so leading or trailing spaces in a password are not
                // sent.
                var usuario = new Usuario()
                {
                    nombreUsuario = txtUsuario.Text.Trim(),
                    password = pwbPassword.Password.Trim(),
                };
                var orquestadorUsuario = new OrquestadorUsuarios();
                ResultadoOperacionGenerica<Usuario> resultado =
                    orquestadorUsuario.ObtenerUsuarioAutenticado(usuario);
                // The admin name, once authenticated by ObtenerUsuarioAutenticado, loads the
                // admin user directly. A null admin is treated as an invalid system state.
                if (usuario.nombreUsuario == Cache.NombreUsuarioAdmin && !resultado.HuboError && resultado.Valores != null)
                {
                    Global.Usuario = orquestadorUsuario.ObtenerAdmin(null);
                    login = Global.Usuario;
                    if (Global.Usuario == null)
                    {
                        throw new ApplicationException(@"El sistema se encuentra en un estado inválido, por favor consulte a su administrador.");
                    }
                    Cache.VerificarModoEntrenamiento();
                    DialogResult = true;
                }
                else
                {
                    // A failed result shows its exception if it carries one, otherwise its
                    // message, then clears the password so a retry starts empty.
                    if (resultado.HuboError || resultado.Valores == null)
                    {
                        if (resultado.Excepcion != null)
                        {
                            Util.HandleException(resultado.Excepcion);
                        }
                        else
                        {
                            Util.ShowWarning("No se pudo autenticar el usuario", resultado.Mensaje);
                        }

                        pwbPassword.Clear();
                    }
                    else
                    {
                        // Success stores the user in the field and in Global.Usuario before the
                        // training-mode check, then sets a true dialog result.
                        login = resultado.Valores;
                        ElleVex.Modelo.Global.Usuario = resultado.Valores;
                        ElleVex.Modelo.Cache.VerificarModoEntrenamiento();
                        this.DialogResult = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the invalid-state one thrown above, is reported and the
                // dialog result set to false.
                Util.HandleException(ex);
                this.DialogResult = false;
            }
        }


        void Window_Closing(object sender, CancelEventArgs e)
        {
            // Keeps the window open while nobody is authenticated; CloseSplashScreen ends the
            // whole application instead.
            if (login == null)
                e.Cancel = true;
        }
        #endregion

        private void CloseSplashScreen(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
    }
}
