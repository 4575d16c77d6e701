/*
 * Lists deposits (señas), filtered by an optional client and a date range, in a grid. From there
 * the user can create, annul or invoice them, or open a product-detail popup for one. The client
 * is chosen through a modal search popup whose selection fills clienteSeleccionado and the name
 * textbox. Creating and annulling deposits both require an open cash register, checked through
 * OrquestadorCaja; invoicing does not check it. Enter and Up-arrow key handlers move focus along a
 * chain of fields. FocusPestania is raised to subscribers when a deposit is saved with an emitted
 * invoice.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlListaSenia.xaml
    /// </summary>
    public partial class ControlListaSenia : UserControl, IPopupChild
    {
        #region Variables
        /// <summary>
        /// Client filter for the list. It is set when a client is chosen in the search popup and
        /// cleared when the name textbox loses focus while empty. While null, the list is not
        /// filtered by client.
        /// </summary>
        private Cliente clienteSeleccionado;
        private OrquestadorSenia orquestadorSenia;
        private OrquestadorCaja orquestadorCaja;
        #endregion

        #region Eventos
        /// <summary>
        /// Private event, raised from ControlSenia_onSeniaGuardada; subscribers attach through
        /// AgregarFocusPestania and QuitarFocusPestania.
        /// </summary>
        private event EventHandler FocusPestania;
        #endregion

        #region Variables Publicas
        /// <summary>
        /// Toggles the meaning of Enter in the name textbox. It starts false, so the first Enter
        /// moves focus to the start date and sets it true. A later Enter with text opens the client
        /// search and sets it back to false.
        /// </summary>
        public bool evitaBusqueda;
        #endregion
        /// <summary>
        /// Constructor.
        /// </summary>
        public ControlListaSenia()
        {
            InitializeComponent();

            orquestadorSenia = new OrquestadorSenia();
            orquestadorCaja = new OrquestadorCaja();
            // The first load runs with no client and empty date pickers, so the range is
            // DateTime.MinValue to DateTime.MaxValue.
            RefrescarSenias();
            textBoxRazonSocial.Focus();
        }

        #region Eventos Públicos
        public void AgregarFocusPestania(EventHandler focusPestania)
        {
            FocusPestania += focusPestania;
        }

        public void QuitarFocusPestania(EventHandler focusPestania)
        {
            FocusPestania -= focusPestania;
        }
        #endregion

        #region Metodos Privados
        private void buttonListaSenias_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The search popup opens with the typed text as its initial query.
                ControlBuscadorClientes buscador = new ControlBuscadorClientes(textBoxRazonSocial.Text);
                MostrarBuscadorClientes(buscador);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void MostrarBuscadorClientes(ControlBuscadorClientes buscador)
        {
            Popup popup = Util.CrearPopup("Seleccionar Cliente", 730, 450, buscador, false);
            // Handlers and the initial search are set up before ShowDialog, which blocks until the
            // popup closes.
            buscador.clienteHallado += new EventHandler<GenericEventArgs<Cliente>>(OnClientItemChosen);
            this.UpdateLayout();
            buscador.textoBuscar.Focus();
            buscador.Buscar(true);
            popup.ShowDialog();
        }

        private void OnClientItemChosen(object sender, GenericEventArgs<Cliente> e)
        {
            // Only the chosen client's razonSocial is shown; its id is used by the next refresh.
            clienteSeleccionado = e.Valor;
            textBoxRazonSocial.Text = e.Valor.razonSocial;
        }

        private void buttonRefrescar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RefrescarSenias();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void buttonAgregarSenia_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Creating a deposit is refused with a warning when no cash register is open.
                if (!orquestadorCaja.EstaCajaAbierta())
                {
                    Util.ShowWarning("Señas", "No se puede realizar seña sin tener una caja abierta.");
                    return;
                }
                ControlSenia control = new ControlSenia();
                // This handler forwards ControlSenia's invoice-emitted notification as
                // FocusPestania.
                control.SeniaConFacturaEmitida += ControlSenia_onSeniaGuardada;
                Popup popup = Util.CrearPopup("Señas", 940, 608, control, false);
                popup.ShowDialog();
                // Runs after the modal popup closes, reloading with the default filter, which
                // starts at today.
                RefrescarSeniasDefault();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void ControlSenia_onSeniaGuardada(object sender, EventArgs e)
        {
            if (FocusPestania != null)
                FocusPestania(this, new EventArgs());
        }

        private void buttonBorrarSenia_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!orquestadorCaja.EstaCajaAbierta())
                {
                    Util.ShowWarning("Señas", "No se puede anular una seña sin tener una caja abierta.");
                    return;
                }
                // Checks run in order: open register, a selected row, then a still-valid deposit;
                // any failure warns and returns.
                SeniaVO seniaSeleccionada = dataGridSenias.SelectedItem as SeniaVO;
                if (seniaSeleccionada == null)
                {
                    Util.ShowWarning("Señas", "Debe seleccionar una seña.");
                    return;
                }
                if (!seniaSeleccionada.esVigente)
                {
                    Util.ShowWarning("Señas", "No se puede anular una seña no vigente.");
                    return;
                }
                // The answer to this question decides whether the removal is requested as
                // administrator.
                bool esAdmin = Util.ShowQuestion("Señas", "Desea realizar la operación como administrador?");
                orquestadorSenia.EliminarSenia(seniaSeleccionada.id.Value, esAdmin);
                Util.ShowWarning("Señas", "Seña Eliminada con éxito.");
                // If the name textbox has text, the full filter is used; otherwise the default
                // filter from today is used.
                if (!String.IsNullOrEmpty(textBoxRazonSocial.Text))
                    RefrescarSenias();
                else
                    RefrescarSeniasDefault();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void buttonFacturar_Click(object sender, RoutedEventArgs e)
        {
            SeniaVO seniaSeleccionada = dataGridSenias.SelectedItem as SeniaVO;
            try
            {
                if (seniaSeleccionada == null)
                {
                    Util.ShowWarning("Señas", "Debe seleccionar una seña.");
                    return;
                }
                if (!seniaSeleccionada.esVigente)
                {
                    Util.ShowWarning("Señas", "No se puede facturar una seña no vigente.");
                    return;
                }
                // A deposit past its validity date can still be invoiced, but only after the user
                // confirms.
                if (!seniaSeleccionada.esVigenteFecha)
                {
                    if (!Util.ShowQuestion("Señas", "Esta seña se encuentra fuera de la fecha de vigencia.\nPuede perder el precio especial si la factura.\n¿Desea Continuar?"))
                        return;
                }
                Popup popup = Util.CrearPopup("Facturacíon", Util.PopupMaxWidth, Util.PopupMaxHeight, new ControlFacturacion(seniaSeleccionada), false);
                popup.ShowDialog();
                // The list is reloaded after the invoicing popup closes so the deposit's new state
                // is shown.
                RefrescarSenias();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void RefrescarSenias()
        {
            // An empty picker leaves that bound open: Desde becomes MinValue and Hasta becomes
            // MaxValue. A filled picker's text is parsed with DateTime.Parse under the current
            // culture.
            SeniaVO parametros = new SeniaVO()
            {
                idCliente = clienteSeleccionado != null ? (int?)clienteSeleccionado.id : null,
                fechaDesde = string.IsNullOrEmpty(datePickerFechaDesde.Text) ? DateTime.MinValue : DateTime.Parse(datePickerFechaDesde.Text),
                fechaHasta = string.IsNullOrEmpty(datePickerFechaHasta.Text) ? DateTime.MaxValue : DateTime.Parse(datePickerFechaHasta.Text)
            };

            var result = orquestadorSenia.ObtenerSenias(parametros);
            // Setting ItemsSource to null first makes the grid rebind even if the same collection
            // instance comes back.
            dataGridSenias.ItemsSource = null;
            dataGridSenias.ItemsSource = result.Valores;
            // When rows exist, the last one (index Count - 1) is selected and put into edit.
            if (result != null && result.Valores.Any())
                SetearSiguienteItem(result.Valores.Count() - 1);
        }

        private void SetearSiguienteItem(int siguienteIndex)
        {
            int index = siguienteIndex;
            dataGridSenias.Focus();
            dataGridSenias.SelectedItem = dataGridSenias.Items[index];
            // Moves the current cell to the column at index 7 of the selected row before editing
            // starts.
            dataGridSenias.CurrentCell = new Microsoft.Windows.Controls.DataGridCellInfo(null, dataGridSenias.Columns[7]);
            dataGridSenias.BeginEdit();
        }

        private void RefrescarSeniasDefault()
        {
            // Same as RefrescarSenias except the start date is fixed to today at midnight
            // (DateTime.Now.Date), whatever the start picker shows.
            SeniaVO parametros = new SeniaVO()
            {
                idCliente = clienteSeleccionado != null ? (int?)clienteSeleccionado.id : null,
                fechaDesde = DateTime.Now.Date,
                fechaHasta = string.IsNullOrEmpty(datePickerFechaHasta.Text) ? DateTime.MaxValue : DateTime.Parse(datePickerFechaHasta.Text)
            };

            var result = orquestadorSenia.ObtenerSenias(parametros);
            dataGridSenias.ItemsSource = null;
            dataGridSenias.ItemsSource = result.Valores;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The link's CommandParameter must hold a boxed int deposit id; the cast throws
            // otherwise.
            int idSenia = (int)(sender as Hyperlink).CommandParameter;
            Popup popup = Util.CrearPopup("Detalle de Productos", 520, 380, new ControlDetalleProductosSenia(idSenia), false);
            popup.ShowDialog();
        }

        private void textBoxRazonSocial_LostFocus(object sender, RoutedEventArgs e)
        {
            // Clearing the name drops the client filter only when the textbox loses focus, not
            // while typing.
            if (String.IsNullOrEmpty(textBoxRazonSocial.Text))
            {
                clienteSeleccionado = null;
            }
        }

        private void textBoxRazonSocial_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e))
                {
                    if (!String.IsNullOrEmpty(textBoxRazonSocial.Text) && evitaBusqueda)
                    {
                        ControlBuscadorClientes buscador = new ControlBuscadorClientes(textBoxRazonSocial.Text);
                        MostrarBuscadorClientes(buscador);
                        evitaBusqueda = false;
                    }
                    else
                    {
                        this.UpdateLayout();
                        datePickerFechaDesde.Focus();
                        evitaBusqueda = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }


        private void datePickerFechaDesde_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter or Up arrow moves focus forward: start date, then end date, then the
                // refresh button.
                if (Util.Enter(e) || e.Key == Key.Up)
                {
                    this.UpdateLayout();
                    datePickerFechaHasta.Focus();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void datePickerFechaHasta_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e) || e.Key == Key.Up)
                {
                    this.UpdateLayout();
                    buttonRefrescar.Focus();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void dataGridSenias_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // From the grid, Enter or Up arrow moves focus to the invoice button.
                if (Util.Enter(e) || e.Key == Key.Up)
                {
                    this.UpdateLayout();
                    buttonFacturar.Focus();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
        #endregion

        /// <summary>
        /// Focus is requested again once the control is loaded; any exception from this is ignored.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                textBoxRazonSocial.Focus();
            }
            catch { }
        }
    }
}
