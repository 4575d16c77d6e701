namespace PuntoDeVenta
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using ElleVex.Entities;
    using Wpf.Library;
    using ElleVex.Entities.ValueObjects;
    using System.Windows.Input;
    using ElleVex.Modelo;
    using System.Text;
    using BaseLibrary;

    /// <summary>
    /// Interaction logic for ControlConfiguracionSeguridad.xaml
    /// </summary>
    public sealed partial class ControlConfiguracionSeguridad : System.Windows.Controls.UserControl, IPopupChild
    {
        //Entidades
        private Rol rol;

        //Componentes VO
        private OrquestadorUsuarios orquestador = new OrquestadorUsuarios();

        //Incializar variables de control 
        private List<string> lst_permisos_actuales = new List<string>();
        private List<string> lst_permisos_nuevos = new List<string>();
        private string old_nombre_rol = string.Empty;

        public ControlConfiguracionSeguridad()
        {
            // Named elements exist only after InitializeComponent, so loading roles and
            // functionalities must come after it.
            this.InitializeComponent();
            CargarRoles();
            InitConfiguracion();
        }

        public ControlConfiguracionSeguridad(string busqueda)
        {
            this.InitializeComponent();
            CargarRoles();
            InitConfiguracion();
            // PrepararNuevoRol clears the name box, so the search term must be assigned after it
            // or it would be wiped.
            PrepararNuevoRol();
            NameTextBox.Text = busqueda;
        }

        /// <summary>
        /// Carga los roles existentes y los asigna a la lista de roles
        /// </summary>
        private void CargarRoles()
        {
            try
            {
                ResultadoOperacionGenerica<List<Rol>> resultado = this.orquestador.ListarRoles();
                // On a failed result the list keeps whatever roles it already showed.
                if (!Util.EvaluarResultadoOperacionSinOk(resultado, "Cargar roles"))
                {
                    return;
                }
                RolesListBox.ItemsSource = resultado.Valores;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Carga el rol seleccionado de la lista y sus permisos, y hace que la interfaz pueda acceder a editar el rol
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lsv_roles_SelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loading a role for editing requires a selected role.
                if (RolesListBox.SelectedItem == null)
                {
                    Util.ShowWarning("Seleccionar Rol", "Debe seleccionar un rol");
                    return;
                }

                this.rol = RolesListBox.SelectedItem as Rol;
                this.NameTextBox.Text = this.rol.descripcion;
                this.ObtenerPermisosActuales(this.rol);
                // Locks the role list and opens the name, checklist and save panels for editing.
                this.HabilitarInterfaz(false);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Obtiene los permisos actuales y los asigna a la lista correspondiente.
        /// </summary>
        /// <param name="r"></param>
        private void ObtenerPermisosActuales(Rol r)
        {
            List<GenericItemVO> lstActuales = new List<GenericItemVO>();
                     
            IEnumerable<GenericItemVO> lstGenerica = this.obtenerListaGenerica();
            // A fresh list is assigned each time, so every functionality starts unchecked and
            // earlier ticks are not carried over.
            this.FunctionsGrid.ItemsSource = lstGenerica;
            this.lst_permisos_nuevos = new List<string>();
        }

        /// <summary>
        /// Pregunta si se desea eliminar el rol seleccionado
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_editar_info_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Requires a selected role before asking about deletion.
                if (this.RolesListBox.SelectedItem == null)
                {
                    Util.ShowWarning("Editar información", "Seleccionar un rol para poder editar su información");
                    return;
                }
                Util.ShowQuestion("Editar rol", "¿Desea eliminar el rol?", null);
                
            }
            catch (Exception exception)
            {
                Util.HandleException(exception);
            }
        }

        /// <summary>
        /// Valida el nombre del rol y, si no hay modificaciones, reinicia la interfaz
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_guardar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Trimming first makes a name of only spaces count as empty.
                if (String.IsNullOrEmpty(this.NameTextBox.Text.Trim()))
                {
                    Util.ShowWarning("Guardar rol", "Al menos debe ingresar el nombre del rol");
                    return;
                }
                if (!Util.EsNombreValido(this.NameTextBox.Text.Trim()))
                {
                    Util.ShowWarning("Guardar rol", "El nombre ingresado contiene caracteres inválidos");
                    return;
                }              
                // NuevoRol runs only when an existing role is loaded and nothing changed; in every
                // other case the method ends after validation.
                if (this.rol != null && !this.HayModificaciones())
                {
                   
                    this.NuevoRol();
                }
                
            }
            catch (Exception exception)
            {
                Util.HandleException(exception);
            }
        }

        /// <summary>
        /// Libera todos los campos en la interfaz para agregar un rol nuevo
        /// </summary>
        private void NuevoRol()
        {
            // rol is cleared first so nothing below acts on the previous role.
            this.rol = null;
            this.HabilitarInterfaz(true);
            this.lst_permisos_nuevos = new List<string>();
            this.lst_permisos_actuales = new List<string>();
            CargarRoles();
            InitConfiguracion();
            this.NameTextBox.Clear();
            // cargarEnUI reassigns rol from the list's current selection; with nothing selected it
            // returns, leaving rol null and the name empty.
            this.cargarEnUI();
        }

        private string GenerarStringPermisos(int levels, bool equals)
        {
            StringBuilder strb = new StringBuilder();
            return strb.ToString();
        }

        /// <summary>
        /// Habilita/Deshabilita los botones y campos segun lo necesario
        /// </summary>
        /// <param name="b"></param>
        private void HabilitarInterfaz(bool b)
        {
            // True enables the role list and its buttons and disables the detail side; false does
            // the reverse, so the two sides are never enabled together.
            this.EditButton.IsEnabled = b;
            this.DeleteButton.IsEnabled = b;
            this.NewButton.IsEnabled = b;
            this.RolesListBox.IsEnabled = b;

            this.EditPanel.IsEnabled = !b;
            this.ActionsPanel.IsEnabled = !b;
            this.FunctionsGrid.IsEnabled = !b;
        }

        /// <summary>
        /// Obtiene la lista de funcionalidades de seguridad como elementos genéricos
        /// </summary>
        /// <returns></returns>
        private IEnumerable<GenericItemVO> obtenerListaGenerica()
        {
            List<FuncionalidadSeguridad> funcionalidades = Cache.FuncionalidadesSeguridad;

            List<GenericItemVO> lista = new List<GenericItemVO>();

            foreach (FuncionalidadSeguridad funcionalidad in funcionalidades)
            {
                // Clave holds the functionality's Nombre, which is the key stored in the
                // permission lists.
                lista.Add(new GenericItemVO()
                {
                    Clave = funcionalidad.Nombre,
                    Valor = funcionalidad.Descripcion,
                    Selected = false
                });
            }

            return lista;
        }

        /// <summary>
        /// Comprueba si ha habido cambios en el rol actual seleccionado comparando los permisos actuales y los nuevos.
        /// Tambien comprueba si ha cambiado el nombre del rol.
        /// </summary>
        /// <returns></returns>
        private bool HayModificaciones()
        {
            // The name is compared without trimming, so added spaces count as a change. Except
            // alone misses keys only in the new list; the count check catches them, e.g. current
            // {A} and new {A, B} give an empty Except but counts 1 and 2. Requires rol to be
            // non-null.
            if ((this.rol.descripcion != this.NameTextBox.Text) || (this.lst_permisos_actuales.Count != this.lst_permisos_nuevos.Count) || lst_permisos_actuales.Except(lst_permisos_nuevos).Any())
                return true;
            return false;
        }

        /// <summary>
        /// Habilita la lista de permisos para poder modificarlos.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_modificar_permisos(object sender, RoutedEventArgs e)
        {
            this.PrepararNuevoRol();
        }

        /// <summary>
        /// Limpia el nombre y habilita los campos de edición para ingresar un rol
        /// </summary>
        private void PrepararNuevoRol()
        {
            try
            {
                this.NameTextBox.Clear();
                this.HabilitarInterfaz(false);
                // Disabled elements cannot take focus, so the layout is updated after enabling the
                // panels and before focusing the name box.
                this.UpdateLayout();
                this.NameTextBox.Focus();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void txt_nombre_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter moves focus to the save button rather than saving.
            if (Util.Enter(e,this.NameTextBox))
            {
                // Brings layout up to date before moving focus, as in PrepararNuevoRol.
                this.UpdateLayout();
                this.SaveButton.Focus();
            }
        }

        /// <summary>
        /// Hace el foco hacia el nombre del rol al abrir la interfaz
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Focus failures on load are ignored so they cannot stop the control from opening.
                NameTextBox.Focus();
            }
            catch { }
        }

        private void btn_limpiar_Click(object sender, RoutedEventArgs e)
        {
            NuevoRol();
        }

        private void InitConfiguracion()
        {
            this.FunctionsGrid.ItemsSource = this.obtenerListaGenerica();
        }

        /// <summary>
        /// Modifica la lista de permisos para el rol. Si se ha seleccionado el checkbox, lo mete en la colección al rol, si no, lo saca de la colección
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkBox_permisos_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox chkBoxSender = sender as CheckBox;
                // The key comes from the row that holds this checkbox.
                string claveElemento = (chkBoxSender.DataContext as GenericItemVO).Clave;

                // Only an explicit false removes the key; a null IsChecked falls through and adds
                // it like a check. Remove drops just the first matching key.
                if (chkBoxSender.IsChecked.HasValue)
                    if (!chkBoxSender.IsChecked.Value)
                    {
                        this.lst_permisos_nuevos.Remove(claveElemento);
                        return;
                    }

                this.lst_permisos_nuevos.Add(claveElemento);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Loads the selected role's name and checklist without changing which side of the screen
        /// is enabled.
        /// </summary>
        private void lbx_roles_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                cargarEnUI();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void cargarEnUI()
        {
            // rol follows the selection even when it is cleared, so it becomes null here without a
            // selection.
            rol = RolesListBox.SelectedItem as Rol;

            if (rol == null)
            {
                return;
            }

            this.NameTextBox.Text = this.rol.descripcion;
            this.ObtenerPermisosActuales(this.rol);
        }
    }
}
