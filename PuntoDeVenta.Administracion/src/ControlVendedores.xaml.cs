/*
 * Edits sellers together with their login users in a list-and-form panel. Selecting a row makes it
 * _actual and copies it to the form, and Nuevo starts a blank seller. GuardarDatos copies the form
 * back, updates the role, saves through OrquestadorVendedores, and then either closes the popup or
 * reloads the list. A static event tells subscribers the user name whenever the saved seller's
 * user becomes the logged one.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Sellers and the users they log in with. Opened from the wizard or a quick-add link
    /// (desdeAsistente true) it closes once a seller is saved; origen tells which screen opened it.
    /// </summary>
    public sealed partial class ControlVendedores : UserControl, IPopupChild, IPopupChildClose
    {
        /// <summary>
        /// Static, so one save announces the user to every subscriber, whichever panel instance
        /// raised it.
        /// </summary>
        private static event EventHandler<GenericEventArgs<string>> UsuarioSeCambio;

        private readonly OrquestadorVendedores _orquestador = new OrquestadorVendedores();
        private readonly bool _desdeAsistente;
        /// <summary>
        /// The seller on the form. When picked in the grid it is the grid's own object, so the
        /// values written on save change that row's object directly.
        /// </summary>
        private VendedorVO _actual;

        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        public ControlVendedores(bool desdeAsistente, int origen)
        {
            InitializeComponent();
            _desdeAsistente = desdeAsistente;
            // Roles up to the logged user's own; all of them at the first start, when nobody is logged.
            RolComboBox.ItemsSource = (Global.Usuario != null ? new OrquestadorUsuarios().ListarRoles(Global.Usuario.Roles) : new OrquestadorUsuarios().ListarRoles()).Valores;
            // Nuevo runs before the list loads, so _actual is set before any handler reads it.
            Nuevo();
            CargarVendedores();
        }

        /// <summary>
        /// Subscribes to the change of the logged user; the handler gets the user name. The login
        /// comes before the panels subscribe, so a user already logged in is announced at once.
        /// </summary>
        public static void SuscribirCambioUsuario(EventHandler<GenericEventArgs<string>> handler)
        {
            UsuarioSeCambio += handler;
            if (Global.Usuario != null)
                handler(null, new GenericEventArgs<string>(Global.Usuario.nombreUsuario));
        }

        private void CargarVendedores()
        {
            // Filtered by the search box. On error the message is shown and the grid keeps its
            // previous items.
            var res = _orquestador.ObtenerVendedoresUSuarios(FiltroTextBox.Text.Trim());
            if (res.HuboError)
            {
                Util.HandleException(res.Excepcion);
                return;
            }
            VendedoresGrid.ItemsSource = res.Valores;
        }

        private void Nuevo()
        {
            _actual = new VendedorVO { Vendedor = new Vendedor(), Usuario = new Usuario() };
            // Clearing the selection raises SelectionChanged with no item, which the handler
            // ignores, so the blank seller stays on the form.
            VendedoresGrid.SelectedItem = null;
            Mostrar();
        }

        private void Mostrar()
        {
            NombreTextBox.Text = _actual.Vendedor.nombre;
            CuilTextBox.Text = _actual.Vendedor.cuil;
            TelefonoTextBox.Text = _actual.Vendedor.telefono;
            // A seller without a commission shows an empty box, since Convert.ToString of a null
            // value gives an empty string.
            ComisionTextBox.Text = Convert.ToString(_actual.Vendedor.porcentajeComision);
            ObjetivoTextBox.Text = _actual.Vendedor.objetivoVentas;
            UsuarioTextBox.Text = _actual.Usuario != null ? _actual.Usuario.nombreUsuario : string.Empty;
            // The stored password is never shown. The box starts empty and is written back only
            // when something is typed.
            ClavePasswordBox.Password = string.Empty;
            // Only the user's first role is shown, or none when there is no user.
            RolComboBox.SelectedItem = _actual.Usuario != null ? _actual.Usuario.Roles.Select(r => r.Rol).FirstOrDefault() : null;
        }

        /// <summary>
        /// Saves the seller on screen. When it is the logged user (or nobody is logged yet, as in
        /// the first start) that user becomes the current one and the change is announced.
        /// </summary>
        public void GuardarDatos()
        {
            if (string.IsNullOrWhiteSpace(NombreTextBox.Text))
            {
                Util.ShowWarning("Vendedores", "Ingrese el nombre del vendedor.");
                return;
            }
            // The duplicate-name check runs only for new sellers, those with id 0.
            if (_actual.Vendedor.id == 0 && _orquestador.ExisteVendedorConMismoNombre(NombreTextBox.Text.Trim()))
            {
                Util.ShowWarning("Vendedores", "Ya existe un vendedor con ese nombre.");
                return;
            }
            // A seller loaded without a user gets one here, so the save always sends a user.
            if (_actual.Usuario == null)
                _actual.Usuario = new Usuario();
            _actual.Vendedor.nombre = NombreTextBox.Text.Trim();
            _actual.Vendedor.cuil = CuilTextBox.Text.Trim();
            _actual.Vendedor.telefono = TelefonoTextBox.Text.Trim();
            // An invalid or empty commission becomes null rather than 0.
            _actual.Vendedor.porcentajeComision = Util.EsDecimal(ComisionTextBox.Text) ? Util.Parse(ComisionTextBox.Text) : (decimal?)null;
            _actual.Vendedor.objetivoVentas = ObjetivoTextBox.Text.Trim();
            _actual.Usuario.nombreUsuario = UsuarioTextBox.Text.Trim();
            if (ClavePasswordBox.Password.Length > 0)
                _actual.Usuario.password = ClavePasswordBox.Password;
            Rol rol = RolComboBox.SelectedItem as Rol;
            // Roles are replaced only when the chosen role is not already among the user's roles.
            // The existing ones are deleted through OrquestadorUsuarios and a single new link is
            // added by entity key. With no role selected, the roles stay as they are.
            if (rol != null && !_actual.Usuario.Roles.Any(r => r.Rol == rol))
            {
                new OrquestadorUsuarios().BorrarRolUsuario(_actual.Usuario);
                UsuarioRol usuarioRol = new UsuarioRol();
                usuarioRol.RolReference.EntityKey = rol.EntityKey;
                _actual.Usuario.Roles.Add(usuarioRol);
            }

            ResultadoOperacion res = _orquestador.Guardar(_actual);
            if (res.HuboError)
            {
                Util.HandleException(res.Excepcion);
                return;
            }

            // With nobody logged in, as at the first start, the saved user becomes the logged one.
            if (Global.Usuario == null || Global.Usuario.id == _actual.Usuario.id)
            {
                Global.Usuario = _actual.Usuario;
                if (UsuarioSeCambio != null)
                    UsuarioSeCambio(this, new GenericEventArgs<string>(_actual.Usuario.nombreUsuario));
            }

            Util.ShowInfo("Vendedores", res.Mensaje);
            // From the wizard the panel closes after the first save, if a host listens. Otherwise
            // the list reloads and a blank form is ready for the next seller.
            if (_desdeAsistente && DebeCerrar != null)
            {
                DebeCerrar(this, new GenericEventArgs<bool>(true));
                return;
            }
            CargarVendedores();
            Nuevo();
        }

        private void Buscar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CargarVendedores();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void Nuevo_Click(object sender, RoutedEventArgs e)
        {
            Nuevo();
        }

        private void Guardar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                GuardarDatos();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void Eliminar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A seller not yet saved (id 0) can't be deleted, and nothing happens unless the
                // user confirms.
                if (_actual.Vendedor.id == 0 || !Util.ShowQuestion("Vendedores", "¿Desea eliminar el vendedor " + _actual.Vendedor.nombre + "?"))
                    return;
                ResultadoOperacion res = _orquestador.EliminarVendedor(_actual.Vendedor);
                if (res.HuboError)
                {
                    Util.HandleException(res.Excepcion);
                    return;
                }
                CargarVendedores();
                Nuevo();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void VendedoresGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            VendedorVO seleccionado = VendedoresGrid.SelectedItem as VendedorVO;
            // A null selection comes from Nuevo clearing it or from the grid reloading, and leaves
            // the form as it is.
            if (seleccionado == null)
                return;
            _actual = seleccionado;
            Mostrar();
        }
    }
}
