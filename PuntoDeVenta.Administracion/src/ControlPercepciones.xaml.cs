/*
 * Lists the perceptions returned by OrquestadorPercepciones in a grid and lets the user create or
 * rename them through a single name box, or, in selection mode, pick one by double-click. The
 * field percepcion holds the edit target: id 0 means a new record, any other id means an update of
 * the item chosen in the grid. Nuevo and Modificar switch to editing by disabling the grid and
 * enabling the input panel, and Aceptar or Cancelar switch back, with Aceptar also reloading the
 * grid. In selection mode the editing panels are hidden, and a double-click reports the row to the
 * registered handlers and then raises DebeCerrar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BaseLibrary;
using ElleVex.Modelo.Entities.ValueObjects;
using Wpf.Library;
using ElleVex.Modelo;

namespace PuntoDeVenta
{
    public sealed partial class ControlPercepciones : UserControl, IPopupChild, IPopupChildClose
    {
        /// <summary>
        /// Current edit target; a fresh instance has id 0, which btnAceptar_Click treats as an
        /// insert, and in selection mode it receives the double-clicked row.
        /// </summary>
        private PercepcionVO percepcion = new PercepcionVO();
        /// <summary>
        /// When true, the constructor hides the input panel, the management grid and the form dock,
        /// leaving only the list for picking.
        /// </summary>
        private bool modoSeleccion = false;

        public ControlPercepciones(bool modoSeleccion = false)
        {
            this.modoSeleccion = modoSeleccion;
            this.InitializeComponent();
            this.CargarPercepciones();
            if (this.modoSeleccion)
            {
                this.inputPanel.Visibility = Visibility.Collapsed;
                grillaAbmPercepcion.Visibility = Visibility.Collapsed;
                formDock.Visibility = Visibility.Collapsed;
                // The double-click handler is attached here, and only when selection mode is on.
                this.percepcionesGrid.MouseDoubleClick += this.dg_MouseDoubleClick;
            }
        }

        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;
        /// <summary>
        /// Kept private and exposed through the two methods below, so outside code can only add or
        /// remove handlers for the picked perception.
        /// </summary>
        private event EventHandler<GenericEventArgs<PercepcionVO>> percepcionSeleccionada;
        public void AddPercepcionSelectedHandler(EventHandler<GenericEventArgs<PercepcionVO>> handler)
        {
            this.percepcionSeleccionada += handler;
        }
        public void RemovePercepcionSelectedHandler(EventHandler<GenericEventArgs<PercepcionVO>> handler)
        {
            this.percepcionSeleccionada -= handler;
        }

        private void dg_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // When there is no selected PercepcionVO, the method returns without notifying
                // handlers or raising DebeCerrar.
                this.percepcion = percepcionesGrid.SelectedItem as PercepcionVO;
                if (this.percepcion == null)
                    return;
                if (percepcionSeleccionada != null)
                    percepcionSeleccionada(this, new GenericEventArgs<PercepcionVO>(this.percepcion));
                // Raised with true after the selection handlers have run, so listeners receive the
                // pick before the close request.
                if (this.DebeCerrar != null)
                    this.DebeCerrar(this, new GenericEventArgs<bool>(true));
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void CargarPercepciones()
        {
            try
            {
                // Clearing first makes the grid drop its old binding before the freshly fetched
                // list is assigned.
                this.percepcionesGrid.ItemsSource = null;
                this.percepcionesGrid.ItemsSource = new OrquestadorPercepciones().ObtenerPercepciones();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void NuevoClick(object sender, RoutedEventArgs e)
        {
            try
            {
                this.percepcion = new PercepcionVO();
                this.nombreTextBox.Clear();
                // Passing false disables the grid and enables the input panel, holding the user in
                // the edit form until Aceptar or Cancelar.
                this.PermitirModificarPercepciones(false);
                this.nombreTextBox.Focus();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void ModificarClick(object sender, RoutedEventArgs e)
        {
            try
            {
                PercepcionVO per = this.percepcionesGrid.SelectedItem as PercepcionVO;
                if (per == null)
                {
                    Util.ShowWarning("Aviso", "Debe seleccionar una percepcion.");
                    return;
                }
                this.percepcion = per;
                // The grid item itself becomes the edit target; its nombre is only overwritten
                // when Aceptar runs, just before ModificarPercepcion.
                this.nombreTextBox.Text = per.nombre;
                this.PermitirModificarPercepciones(false);
                this.nombreTextBox.Focus();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// false enables the input panel and disables the grid (editing); true does the reverse
        /// (browsing). This method never leaves both enabled.
        /// </summary>
        private void PermitirModificarPercepciones(bool nuevo)
        {
            grillaAbmPercepcion.IsEnabled = nuevo;
            inputPanel.IsEnabled = !nuevo;
        }

        private void btnAceptar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Rejects empty and whitespace-only names, e.g. "   " trims to length 0; the
                // trimmed text is what gets stored.
                if (string.IsNullOrEmpty(this.nombreTextBox.Text) || this.nombreTextBox.Text.Trim().Length == 0)
                {
                    Util.ShowWarning("Aviso", "Debe completar el campo 'Nombre'.");
                    this.nombreTextBox.Focus();
                    return;
                }

                OrquestadorPercepciones orq = new OrquestadorPercepciones();
                // Inserts send only the trimmed name; updates write the name into the existing
                // object and send the whole object.
                if (this.percepcion.id == 0)
                    orq.AgregarPercepcion(this.nombreTextBox.Text.Trim());
                else
                {
                    this.percepcion.nombre = this.nombreTextBox.Text.Trim();
                    orq.ModificarPercepcion(this.percepcion);
                }

                Util.ShowInfo("Exito", "La operación ha finalizado exitosamente");

                // After success the form is cleared, browsing mode restored and the grid reloaded
                // so the new or renamed item shows.
                this.nombreTextBox.Clear();
                this.PermitirModificarPercepciones(true);
                this.CargarPercepciones();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cancelling before Aceptar leaves the grid item unchanged, since its nombre is
                // only written on accept.
                this.percepcion = new PercepcionVO();
                this.nombreTextBox.Clear();
                this.PermitirModificarPercepciones(true);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
    }
}
