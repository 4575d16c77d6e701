/*
 * Signs a user in before the rest of the program runs. The constructor first shows Splash modally,
 * and shuts the application down if it reports an error (after showing SplashContratacion) or no
 * connection. The two boxes show prompt text that the focus handlers clear and restore.
 * HandleLogin authenticates through OrquestadorUsuarios and stores the user in both Global.Usuario
 * and _usuario before setting DialogResult. The caller reads the user through GetCurrentUser.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.ComponentModel;
using ElleVex.Entities;
using BaseLibrary;
using ElleVex.Modelo;
using Wpf.Library;

namespace PuntoDeVenta
{
   public sealed partial class Login : Window
   {
      #region Fields

      /// <summary>
      /// Set only after a sign-in succeeds. Login_Closing cancels any close while it is still null.
      /// </summary>
      private Usuario _usuario;

      #endregion // Fields

      #region Constructors

      public Login()
      {
         InitializeComponent();
         // Each failed check shuts down and returns before Loaded is wired, so the login fields
         // are never prepared in those cases.
         var splash = new Splash();
         splash.ShowDialog();
         if (splash.HasError())
         {
             var splashContratacion = new SplashContratacion();
             splashContratacion.ShowDialog();
             Application.Current.Shutdown();
             return;
         }

         if (!splash.IsConnected())
         {
             BaseUtil.LogText("No puede ingresar la aplicacion", true);
             Application.Current.Shutdown();
             return;
         }

         Util.SetNoResize(this); // No hace falta maximizar esta ventana
            try
            {
                // These prompt strings act as placeholders. The focus and key handlers compare
                // against the same strings to clear them, restore them in dark gray, or refuse
                // them as input.
                UserNameBox.Text = Lenguajes.Esp_Spa__Ingrese_Usuario;
                PasswordInput.Password = Lenguajes.Esp_Spa__Ingrese_Clave;
                TitleText.Text = Cache.Titulo;

                // Focus is set in Loaded, after the window is shown and laid out, rather than in
                // the constructor.
                Loaded += Login_Loaded;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
                Application.Current.Shutdown();
            }
        }

        #endregion // Ctor

        #region Methods

        public Usuario GetCurrentUser()
      {
        return _usuario;
      }

        private void Login_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateLayout();
            UserNameBox.Focus();
        }

        private void passwordBox1_GotFocus(object sender, RoutedEventArgs e)
        {
            if (PasswordInput.Password == Lenguajes.Esp_Spa__Ingrese_Clave)
            {
                PasswordInput.Password = string.Empty;
                PasswordInput.Foreground = new SolidColorBrush(Colors.Black);
            }

            if (UserNameBox.Text.Trim().Length > 0)
            {
                OnUserNameEntered(UserNameBox.Text.Trim());
            }
        }

        private void OnUserNameEntered(string username)
        {
        }

        private void passwordBox1_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(PasswordInput.Password))
            {
                PasswordInput.Password = Lenguajes.Esp_Spa__Ingrese_Clave;
                PasswordInput.Foreground = new SolidColorBrush(Colors.DarkGray);
            }
        }

        private void textBox1_GotFocus(object sender, RoutedEventArgs e)
        {
            if (UserNameBox.Text == Lenguajes.Esp_Spa__Ingrese_Usuario)
            {
                UserNameBox.Text = string.Empty;
                UserNameBox.Foreground = new SolidColorBrush(Colors.Black);
            }
        }

        private void textBox1_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(UserNameBox.Text))
            {
                UserNameBox.Text = Lenguajes.Esp_Spa__Ingrese_Usuario;
                UserNameBox.Foreground = new SolidColorBrush(Colors.DarkGray);
            }
        }

        private void passwordBox1_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter signs in only when the user box holds real text and the password is not the
            // placeholder. An empty password still passes this check.
            if (Util.Enter(e) &&
                !string.IsNullOrEmpty(UserNameBox.Text) && UserNameBox.Text != Lenguajes.Esp_Spa__Ingrese_Usuario &&
                PasswordInput.Password != Lenguajes.Esp_Spa__Ingrese_Clave)
            {
                HandleLogin();
            }
        }

        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
            // The exact name "admin" signs in straight from the user box without moving to the
            // password box. Any other name only moves focus to the password.
            if (Util.Enter(e) && UserNameBox.Text == "admin")
                {
                    HandleLogin();
                }
            else if (Util.Enter(e) && !string.IsNullOrEmpty(UserNameBox.Text) && UserNameBox.Text != Lenguajes.Esp_Spa__Ingrese_Usuario)
            {
                PasswordInput.Focus();
            }
        }

        private void HandleLogin()
        {
            try
            {
                Usuario usr = new Usuario
                {
                    nombreUsuario = UserNameBox.Text.Trim(),
                    password = PasswordInput.Password.Trim()
                };

                OrquestadorUsuarios orq = new OrquestadorUsuarios();


                // The name "admin" is tried first. If it authenticates, the record from
                // ObtenerAdmin becomes the user. If it fails, control falls through and the same
                // credentials are authenticated again on the normal path.
                var resAdmin = usr.nombreUsuario == "admin" ? orq.ObtenerUsuarioAutenticado(usr) : null;
                if (resAdmin != null && !resAdmin.HuboError && resAdmin.Valores != null)
                {
                    Global.Usuario = orq.ObtenerAdmin();
                    _usuario = Global.Usuario;
                    if (Global.Usuario == null)
                    {
                        throw new ApplicationException("El usuario no existe");
                    }

                    Cache.VerificarModoEntrenamiento();
                    DialogResult = true;
                    return;
                }

                var res =  orq.ObtenerUsuarioAutenticado(usr);
                // On failure the exception is shown if there is one, otherwise the message. The
                // password is then cleared and the window stays open for another try.
                if (res.HuboError || res.Valores == null)
                {
                    if (res.Excepcion != null)
                    {
                        Util.HandleException(res.Excepcion);
                    }
                    else 
                    {
                        Util.ShowWarning("Mensaje", res.Mensaje);
                    }

                    PasswordInput.Clear();

                    return;
                }

                //Por ahora esto no esta permitido. Se busca ser restrictivo.
                if (!Global.EsUsuarioRolOMayor(res.Valores, RolesEnum.Supervisor) && !Cache.Configuraciones.BloqueoPreciosNoAdmin)
                {
                    Util.ShowWarning("Mensaje", "Por medida de seguridad solo está permitido el uso de esta aplicación para Administradores y Encargados, salvo haber habilitado el control de precios");
                    return;
                }

                // The user is stored before DialogResult is set, so Login_Closing sees it and lets
                // the window close.
                _usuario = res.Valores;
                Global.Usuario = res.Valores;
                Cache.VerificarModoEntrenamiento();
                DialogResult = true;
           }
            catch (Exception ex)
            {
                Util.HandleException(ex);
                DialogResult = false;
            }
        }

        private void Login_Closing(object sender, CancelEventArgs e)
        {
            // This also blocks the title-bar close button until someone has signed in.
            if (_usuario == null)
                e.Cancel = true;
        }

        private void BtnCancelar_OnClick(object sender, RoutedEventArgs e)
        {
            // Cancel ends the whole application rather than just this window.
            Application.Current.Shutdown();
        }

        #endregion // Methods

        private void btnLogIn_Click(object sender, RoutedEventArgs e)
        {
            HandleLogin();
        }
    }
}
