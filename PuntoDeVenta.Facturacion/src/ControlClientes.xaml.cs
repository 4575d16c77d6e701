/*
 * A WPF user control that lists clients in a filterable, sorted grid and edits one client at a
 * time in a panel bound through its DataContext. The constructor loads the combos and the client
 * list, then opens the panel for a new client. Several handlers choose between acting on the
 * selected grid row or on the panel's DataContext, so those two share state. Saving runs a chain
 * of validations, persists through the orquestador, applies any pending seller, reloads the grid
 * and raises ClienteSeleccionado and then DebeCerrar so a hosting popup can take the client and
 * close. Boolean flags set in LostFocus handlers send focus back to a field that failed when the
 * next control in the Enter/Down chain receives focus.
 */
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Modelo;
using static ElleVex.Modelo.Cache;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Objects.DataClasses;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlClientes.xaml
    /// </summary>
    public sealed partial class ControlClientes : UserControl, IPopupChild, IPopupChildClose, IPopupParentClose
    {
        /// <summary>
        /// Source list wrapped by lcvClientes; it is replaced on every successful cargarClientes.
        /// </summary>
        private List<Cliente> listaClientes;
        /// <summary>
        /// View rebuilt on each reload with the razón social filter and sort; it is the grid's
        /// ItemsSource, so txtCliente_TextChanged refreshes this view.
        /// </summary>
        private ListCollectionView lcvClientes;
        /// <summary>
        /// Shared orquestador used for loading, saving, deleting and associating sellers.
        /// </summary>
        private OrquestadorClientes oc;
        /// <summary>
        /// Private delegate field exposed only through the add/remove methods below; it is invoked
        /// with the saved client after a successful save.
        /// </summary>
        private EventHandler<GenericEventArgs<Cliente>> ClienteSeleccionado;
        /// <summary>
        /// Focus flags: each is set by a LostFocus warning and cleared by the GotFocus handler of
        /// the following control, which moves focus back to the failing field.
        /// </summary>
        private bool focusCUIT = false;
        private bool focusCP = false;
        private bool focusNroFacturador = false;
        private bool focusEmail = false;
        private bool focusTelefono = false;
        /// <summary>
        /// Seller chosen while the panel holds a client; it is associated only after that client
        /// saves successfully, and LimpiarControles drops it.
        /// </summary>
        private Vendedor vendedorAsociar;

        /// <summary>
        /// Filled by setearEtiquetasPorPais and read by cargarCombos to load country-specific
        /// fiscal conditions and provinces.
        /// </summary>
        private string paisConfigurado = string.Empty;

        /// <summary>
        /// Raised with true after a successful save so the host can close the popup.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        public ControlClientes()
        {
            InitializeComponent();

            // Must run before cargarCombos, because it sets paisConfigurado, which the combo
            // queries read.
            setearEtiquetasPorPais();

            oc = new OrquestadorClientes();
            cargarCombos();
            cargarClientes();

            tbTotalClientes.Text = Labels.TOTAL_CLIENTES;

            // Leaves the control in create mode with an empty Cliente in the panel and focus on
            // razón social.
            mostrarPopupAgregarCliente(null);
        }

        /// <summary>
        /// Hosts subscribe here to receive the client once it has been saved.
        /// </summary>
        public void agregarAlEventoClienteSeleccionado(EventHandler<GenericEventArgs<Cliente>> eventDelegate)
        {
            ClienteSeleccionado += eventDelegate;
        }

        public void removerDelEventoClienteSeleccionado(EventHandler<GenericEventArgs<Cliente>> eventDelegate)
        {
            ClienteSeleccionado -= eventDelegate;
        }

        private void setearEtiquetasPorPais()
        {
            paisConfigurado = Configuraciones.pais;
            // The grid column header template is chosen per country.
            APDataGridTemplateColumn.HeaderTemplate = (new ValueDataTemplateHeaderConvert()).ObtenerHeaderByPais(true);

            // The postal code label takes its text from the same regional header source and
            // appends the required-field marker.
            lblCP.Text = ElleVex.Modelo.OrquestadorRegionalizacion.ObtenerValorDataTemplateHeaderByPais(true) + " (*):";

            if (ElleVex.Modelo.OrquestadorRegionalizacion.EsFacturacionUruguay())
            {
                // For Uruguayan billing the CUIT box accepts up to 12 characters; other countries
                // keep the XAML setting.
                txtCUIT.MaxLength = 12;
            }
        }

        private void cargarCombos()
        {
            try
            {
                cmbTipoCliente.ItemsSource = new OrquestadorCondicionFiscal().GetCondicionesFiscales(paisConfigurado);

                cmbProvincia.ItemsSource = new OrquestadorProvincias().GetProvincias(paisConfigurado);

                // The first valid payment type is preselected.
                cmbTipoPago.ItemsSource = new OrquestadorFacturacion().ObtenerTiposPagoValidoClienteDefault().Valores;
                cmbTipoPago.SelectedIndex = 0;

                var listasPrecios = new OrquestadorListaPrecios().ObtenerListasPrecios().Valores;
                // A placeholder entry is inserted at index 0 and selected, so the list offers a
                // choice for no price list.
                listasPrecios.Insert(0, new ListaPrecios() { nombre = Labels.NINGUNA_LIST_PRECIOS });
                cmbListaPrecios.ItemsSource = listasPrecios;
                cmbListaPrecios.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                // Combos assigned before a failure keep their items; later ones stay unloaded.
                Util.HandleException(ex);
            }
        }

        private void cargarClientes() 
        {
            try
            {
                ResultadoOperacionGenerica<List<Cliente>> resultado = oc.ObtenerClientes(string.Empty);
                // On a failed result the method returns and the previous list and view stay in the
                // grid.
                if (!Util.EvaluarResultadoOperacionSinOk(resultado, Labels.CLIENTES))
                {
                    return;
                }

                listaClientes = resultado.Valores;
                
                // Builds a new view over the new list so the filter and sort apply to it.
                aplicarFiltroCollectionView();

                dataGridClientes.ItemsSource = lcvClientes;

                // Forces a layout pass so the refreshed grid and the text box are measured before
                // focus moves.
                this.UpdateLayout();

                txtCliente.Focus();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void txtCliente_TextChanged(object sender, TextChangedEventArgs e)
        {
            // ItemsSource stays null until the first successful load; Refresh re-runs
            // clienteFilter on every item.
            if (dataGridClientes.ItemsSource != null)
            {
                var clienteCollectionView = (ListCollectionView)dataGridClientes.ItemsSource;
                clienteCollectionView.Refresh();
            }
        }

        private bool clienteFilter(object item)
        {
            // Case-insensitive substring match on razonSocial; an empty filter shows every client.
            // For example, filter "ana" keeps a client named "Mariana SA".
            var filter = txtCliente.Text;
            var itemCliente = (Cliente)item;

            if (String.IsNullOrEmpty(filter) ||
                itemCliente.razonSocial.ToLower().Contains(filter.ToLower()))
            {
                return true;
            }
            return false;
        }

        private void aplicarFiltroCollectionView() 
        {
            // The view wraps listaClientes directly instead of a copy.
            lcvClientes = new ListCollectionView(listaClientes);
            lcvClientes.Filter = clienteFilter;
            // Rows are sorted ascending by the property named by NameConstant.RAZON_SOCIAL.
            lcvClientes.SortDescriptions.Add(new SortDescription(NameConstant.RAZON_SOCIAL, ListSortDirection.Ascending));
        }

        private void btnGuardar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // After LimpiarControles the DataContext is null, so saving needs Nuevo or Editar
                // first.
                if (!(panelCliente.DataContext is Cliente))
                {
                    Util.ShowWarning(Labels.CLIENTES, Labels.ELIJA_LA_OPCION);
                    return;
                }

                Cliente cliente = panelCliente.DataContext as Cliente;

                // Demo limit applies only to new clients (id 0) and counts clients without
                // fechaAnulado. With 5 active clients, 5 + 1 > 5 blocks the save; with 4, 4 + 1 =
                // 5 lets it through.
                if (BaseLibrary.BaseUtil.EsDemo && cliente.id == 0
                    && GlobalEntities.Modelo.Cliente.Where(clienteReal => clienteReal.fechaAnulado == null).Count() + 1 > 5)
                {
                    Util.ShowWarningTopMost(Constants.LIMITE_EXCEDIDO_CLIENTE_DEMO, Labels.COMPRAXCOMPRA);
                    return;
                }

                if (cmbTipoCliente.SelectedItem == null)
                {
                    Util.ShowWarning(Labels.CLIENTES, Labels.SELECCIONE_TIPO_CLIENTE);
                    cmbTipoCliente.Focus();
                    return;
                }

                int idCondicionFiscalSeleccionada = (cmbTipoCliente.SelectedItem as CondicionFiscal).id;

                // When the country requires CUIT validation, any condition other than consumidor
                // final needs a CUIT.
                if (ElleVex.Modelo.OrquestadorRegionalizacion.RequiereValidarCuitClienteByPais() && txtCUIT.Text.Trim().Length == 0 && idCondicionFiscalSeleccionada != (int)CondicionFiscalEnum.ConsumidorFinal)
                {
                    Util.ShowWarning(Labels.CLIENTES, Labels.DEBE_COMPLETAR_CUIT);
                    txtCUIT.Focus();
                    return;
                }

                // Independently of country, a non consumidor final client must have a CUIT; its
                // format is checked only when the country requires validation.
                if (idCondicionFiscalSeleccionada != (int)CondicionFiscalEnum.ConsumidorFinal)
                {
                    if (txtCUIT.Text.Trim().Length == 0)
                    {
                        Util.ShowWarning(Labels.CLIENTES, Labels.DEBE_COMPLETAR_CUIT);
                        return;
                    }

                    if (ElleVex.Modelo.OrquestadorRegionalizacion.RequiereValidarCuitClienteByPais() && !Util.EsCUITValido(txtCUIT.Text))
                    {
                        Util.ShowWarning(Labels.CLIENTES, Labels.CUIT_NO_VALIDO);
                        return;
                    }
                }

                // A missing CUIT is stored as an empty string instead of null.
                if (String.IsNullOrEmpty(cliente.cuit))
                {
                    cliente.cuit = String.Empty;
                }

                if (txtRazonSocial.Text.Trim().Length == 0)
                {
                    Util.ShowWarning(Labels.CLIENTES, Labels.DEBE_COMPLETAR_RAZON);
                    return;
                }

                // Assigned before ValidarClientePais, which reads cliente.CondicionFiscal.id.
                cliente.CondicionFiscal = cmbTipoCliente.SelectedItem as CondicionFiscal;

                if (!ValidarClientePais(cliente))
                {
                    return;
                }

                // Responsable clients need an address; the check reads the bound entity's
                // direccion, not the text box.
                if (cliente.CondicionFiscal.id == (int)CondicionFiscalEnum.Responsable && String.IsNullOrEmpty(cliente.direccion))
                {
                    txtDireccion.Focus();
                    Util.ShowWarning(Labels.CLIENTES, Labels.DEBE_COMPLETAR_DIRECCION);
                    return;
                }

                // Stays null when no province is selected.
                cliente.Provincia = cmbProvincia.SelectedItem as Provincia;

                // Price list and payment type are overwritten only when the combo has a value, so
                // an empty combo keeps the client's previous value.
                if (cmbListaPrecios.SelectedValue != null)
                {
                    cliente.idListaPrecios = (int)cmbListaPrecios.SelectedValue;
                }

                if (cmbTipoPago.SelectedValue != null)
                {
                    cliente.idTipoPago = (int)cmbTipoPago.SelectedValue;
                }

                // Checkbox states are stored as 1 or 0.
                cliente.IdIIBB = cbIIBB.IsChecked.Value ? 1 : 0;
                cliente.ConvenioMultilateral = cbConvenioMultilateral.IsChecked.Value ? 1 : 0;

                if (Util.EvaluarResultadoOperacion(oc.Guardar(cliente), Labels.CLIENTE))
                {
                    // The pending seller is associated only after the save has succeeded.
                    if(this.vendedorAsociar != null)
                    {
                        oc.AsociarVendedor(cliente, this.vendedorAsociar);
                    }

                    // Clearing comes before reload, so the panel no longer points at the saved
                    // instance when the grid is rebuilt.
                    LimpiarControles();

                    cargarClientes();

                    habilitarPanelPersonnal(false);

                    btnIngresarPago.IsEnabled = false;
                    btnVendedor.IsEnabled = false;

                    // Subscribers receive the instance that was just saved, and DebeCerrar follows
                    // only after them.
                    if (ClienteSeleccionado != null)
                    {
                        ClienteSeleccionado(this, new GenericEventArgs<Cliente>(cliente));
                    }

                    if (DebeCerrar != null)
                    {
                        DebeCerrar(this, new GenericEventArgs<bool>(true));
                    }
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private bool ValidarClientePais(Cliente cliente)
        {
            // Uses its own orquestador instance for the duplicate lookups.
            OrquestadorClientes oc = new OrquestadorClientes();

            if (ElleVex.Modelo.OrquestadorRegionalizacion.RequiereValidarDatosClienteByPais())
            {
                // Duplicate CUIT check runs only for countries that require it and never for
                // consumidor final.
                if (cliente.CondicionFiscal.id != (int)CondicionFiscalEnum.ConsumidorFinal && oc.ExisteCUITCliente(cliente).Valores)
                {
                    txtCUIT.Focus();
                    Util.ShowWarning(Labels.ADVERTENCIA, Labels.EL_CUIT_YA_EXISTE);
                    return false;
                }
            }
            // A CUIT that fails the orquestador's check prompts a question. When ShowQuestion
            // returns true the save stops and focus returns to the CUIT box; otherwise validation
            // continues.
            if (!string.IsNullOrEmpty(cliente.cuit) && !OrquestadorClientes.EsCUITValido(cliente.cuit)
                && Util.ShowQuestion(Labels.CLIENTES, Labels.CLIENTE_CUIT_NO_VALIDO, null))
            {
                txtCUIT.Focus();
                return false;
            }

            // The duplicate razón social check runs for every country and fiscal condition. The
            // method returns true only when all checks pass.
            if(oc.ExisteRazonSocialCliente(cliente).Valores)
            {
                txtRazonSocial.Focus();
                Util.ShowWarning(Labels.ADVERTENCIA, Labels.RAZON_SOCIAL_YA_EXISTE);
                return false;
            }

            return true;
        }

        private void LimpiarControles()
        {
            txtCUIT.Clear();
            txtDireccion.Clear();
            txtRazonSocial.Clear();
            txtTelefono.Clear();
            txtNroFacturador.Clear();
            txtLocalidad.Clear();
            txtEmail.Clear();
            txtObservacion.Clear();
            txtCp.Clear();
            
            cmbProvincia.SelectedItem = null;
            cmbTipoCliente.SelectedItem = null;
            cmbListaPrecios.SelectedItem = null;
            cmbTipoPago.SelectedItem = null;

            // A null DataContext is what btnGuardar rejects and what ObtenerVendedor uses to
            // associate a seller immediately instead of holding it.
            panelCliente.DataContext = null;
            panelCliente.IsEnabled = false;

            vendedorAsociar = null;

            cbIIBB.IsChecked = false;
            cbConvenioMultilateral.IsChecked = false;
        }

        private void dataGridClientes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any selection change, including clearing the selection, enables payment and seller
            // actions.
            btnIngresarPago.IsEnabled = true;
            btnVendedor.IsEnabled = true;
        }

        private void btnNuevo_Click(object sender, RoutedEventArgs e)
        {
            this.mostrarPopupAgregarCliente();
        }

        private void btnEditar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!(dataGridClientes.SelectedItem is Cliente))
                {
                    Util.ShowWarning(Labels.CLIENTES, Labels.ELIJA_LA_OPCION);
                    return;
                }

                habilitarPanelPersonnal(true);

                // Discards unsaved changes on the panel's current client before the DataContext is
                // replaced; reversing these steps would undo the newly selected client instead.
                cancelar();

                Cliente cliente = dataGridClientes.SelectedItem as Cliente;

                // The panel edits the same object shown in the grid, so edits remain on that
                // instance until saved or undone with cancelar.
                panelCliente.DataContext = cliente;

                // The combos and checkboxes are set by hand from the entity, mirroring how
                // btnGuardar copies them back.
                cmbTipoCliente.SelectedItem = cliente.CondicionFiscal;
                cmbProvincia.SelectedItem = cliente.Provincia;
                cmbListaPrecios.SelectedValue = cliente.idListaPrecios;
                cmbTipoPago.SelectedValue = cliente.idTipoPago;

                cbIIBB.IsChecked = cliente.IdIIBB == 1;
                cbConvenioMultilateral.IsChecked = cliente.ConvenioMultilateral == 1;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Habilita el panel para cargar un cliente nuevo
        /// </summary>
        /// <param name="valorParametro">Texto inicial para la razón social</param>
        public void mostrarPopupAgregarCliente(string valorParametro = null)
        {
            try
            {
                habilitarPanelPersonnal(true);

                panelCliente.IsEnabled = true;

                // A fresh Cliente, so Guardar treats the panel as holding a client to create.
                panelCliente.DataContext = new Cliente();

                // The combos are cleared so nothing from a previous client carries over.
                cmbTipoCliente.SelectedItem = null;
                cmbListaPrecios.SelectedItem = null;
                cmbProvincia.SelectedItem = null;
                cmbTipoPago.SelectedItem = null;

                if (!string.IsNullOrEmpty(valorParametro))
                {
                    // Pre-fills razón social with text passed by the caller, such as a search
                    // term.
                    txtRazonSocial.Text = valorParametro;
                }

                txtRazonSocial.Focus();
            }
            catch (Exception ex)
            {
                // Even after a failure the panel still gets a Cliente, so Guardar's type check can
                // pass.
                panelCliente.DataContext = new Cliente();
                Util.HandleException(ex);
            }
        }

        private void btnEliminar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Deletion needs confirmation and targets the panel's client, not the grid
                // selection.
                if (Util.ShowQuestion(Labels.CLIENTES, Labels.ELIMINAR_CLIENTE, null))
                {
                    // On a failed delete the method returns and leaves the panel and grid
                    // unchanged.
                    if (!Util.EvaluarResultadoOperacion(oc.EliminarCliente(panelCliente.DataContext as Cliente), Labels.CLIENTE))
                    {
                        return;
                    }

                    LimpiarControles();

                    cargarClientes();

                    habilitarPanelPersonnal(false);
                    
                    btnIngresarPago.IsEnabled = false;
                    btnVendedor.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnIngresarPago_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!(dataGridClientes.SelectedItem is Cliente))
                {
                    Util.ShowWarning(Labels.CLIENTES, Labels.ELIJA_LA_OPCION);
                    return;
                }

                // Opens a modal current-account payment popup for the selected client; execution
                // waits until it closes.
                ControlIngresoPagoCtaCte ctrlIngresoPagoCtaCte = new ControlIngresoPagoCtaCte(dataGridClientes.SelectedItem as Cliente);
                Window popup = Util.CrearPopup(Labels.INGRESAR_PAGO,
                                                Util.PopupMaxWidth,
                                                Util.PopupMaxHeight,
                                                ctrlIngresoPagoCtaCte);
                popup.ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnVendedor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Proceeds when either a grid row is selected or the panel holds a client.
                if (!(dataGridClientes.SelectedItem is Cliente) && panelCliente.DataContext == null)
                {
                    Util.ShowWarning(Labels.CLIENTES, Labels.ELIJA_LA_OPCION);
                    return;
                }

                ControlSeleccionarVendedor ctrlSeleccionarVendedor = new ControlSeleccionarVendedor();
                // The picker reports its choice through ObtenerVendedor.
                ctrlSeleccionarVendedor.ObtenerVendedor += this.ObtenerVendedor;
                Window popup = Util.CrearPopup(Labels.VENDEDOR, 
                                               320, 345, ctrlSeleccionarVendedor);
                popup.ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void ObtenerVendedor(object sender, GenericEventArgs<Vendedor> eventArgs)
        {
            try
            {
                // With no client in the panel the seller is associated with the selected grid row
                // at once and the grid reloads; otherwise it waits in vendedorAsociar until
                // Guardar succeeds.
                if (panelCliente.DataContext == null)
                {
                    oc.AsociarVendedor(dataGridClientes.SelectedItem as Cliente, eventArgs.Valor);
                    cargarClientes();
                }
                else
                {
                    this.vendedorAsociar = eventArgs.Valor;
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            // cancelar reads the DataContext, so it must run before LimpiarControles sets it to
            // null.
            cancelar();
            LimpiarControles();
        }

        public void PopupCerrado(object sender, GenericEventArgs<bool> eventArgs)
        {
            try
            {
                // When the hosting popup closes, unsaved changes on the panel's client are undone.
                GlobalEntities.DeshacerCambios(panelCliente.DataContext as Cliente);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void txtNroFacturador_LostFocus(object sender, RoutedEventArgs e)
        {
            // A non-empty, non-decimal value warns and sets the flag that txtCp_GotFocus uses to
            // send focus back.
            if (!string.IsNullOrEmpty(txtNroFacturador.Text) && !Util.EsDecimal(txtNroFacturador.Text))
            {
                focusNroFacturador = true;
                Util.ShowWarning(Labels.ADVERTENCIA, Labels.EL_NRO_FACTURADOR_DEBE_SER_NUMERICO);
                return;
            }
        }

        private void txtEmail_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(txtEmail.Text) 
                && !Regex.IsMatch(txtEmail.Text, @"[a-z]+(\.[a-z]+)*@[a-z]+(\.[a-z]+)+"))
            {
                focusEmail = true;
                Util.ShowWarning(Labels.ADVERTENCIA, Labels.FORMATO_EMAIL_INCORRECTO);
                return;
            }
        }
        
        private void txtCUIT_LostFocus(object sender, RoutedEventArgs e)
        {
            CondicionFiscal condicionFiscalSeleccionada = cmbTipoCliente.SelectedItem as CondicionFiscal;

            // The numeric CUIT check applies only where the country requires CUIT validation.
            if (ElleVex.Modelo.OrquestadorRegionalizacion.RequiereValidarCuitClienteByPais() && !String.IsNullOrEmpty(txtCUIT.Text) && !Util.EsDecimal(txtCUIT.Text))
            {
                // It warns when no fiscal condition is chosen yet or it is not consumidor final;
                // cmbTipoCliente, next in the Enter chain, then returns focus to the CUIT box.
                if (condicionFiscalSeleccionada == null || condicionFiscalSeleccionada.id != (int)CondicionFiscalEnum.ConsumidorFinal)
                {
                    focusCUIT = true;
                    Util.ShowWarning(Labels.ADVERTENCIA, Labels.EL_CUIT_DEBE_SER_NUMERICO);
                    return;
                }
            }
            
        }

        private void txtEmail_GotFocus(object sender, RoutedEventArgs e)
        {
            // Each GotFocus handler redirects focus once and clears its flag, so the next normal
            // entry into the control is not redirected.
            if (focusCP)
            {
                txtCp.Focus();
                focusCP = false;
                return;
            }
        }

        private void txtCp_GotFocus(object sender, RoutedEventArgs e)
        {
            if (focusNroFacturador)
            {
                txtNroFacturador.Focus();
                focusNroFacturador = false;
                return;
            }
        }

        private void cmbTipoCliente_GotFocus(object sender, RoutedEventArgs e)
        {
            if (focusCUIT)
            {
                txtCUIT.Focus();
                focusCUIT = false;
                return;
            }
        }

        private void cmbProvincia_GotFocus(object sender, RoutedEventArgs e)
        {
            if (focusTelefono)
            {
                txtTelefono.Focus();
                focusTelefono = false;
                return;
            }
        }

        private void cmbListaPrecios_GotFocus(object sender, RoutedEventArgs e)
        {
            if (focusEmail)
            {
                txtEmail.Focus();
                focusEmail = false;
                return;
            }
        }

        private void habilitarPanelPersonnal(bool habilitado)
        {
            // Payment and seller buttons are enabled only while the panel is not in edit mode.
            panelCliente.IsEnabled = habilitado;
            btnGuardar.IsEnabled = habilitado;
            btnCancelar.IsEnabled = habilitado;
            btnIngresarPago.IsEnabled = !habilitado;
            btnVendedor.IsEnabled = !habilitado;
            lblTipoPago.IsEnabled = habilitado;
            cmbTipoPago.IsEnabled = habilitado;
        }	

        /// <summary>
        /// Permite desechar los cambios realizados sobre el DataContext
        /// </summary>
        private void cancelar()
        {
            GlobalEntities.DeshacerCambios(panelCliente.DataContext as Cliente);
        }

        private void txtRazonSocial_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter or Down moves through the form in this order: razón social, CUIT, tipo,
            // dirección, teléfono, provincia, observación, localidad, nro facturador, CP, email,
            // lista de precios, tipo de pago, Guardar.
            if (Util.Enter(e) || e.Key == Key.Down)
            {
                this.UpdateLayout();
                txtCUIT.Focus();
            }
        }

        private void txtCUIT_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e) || e.Key == Key.Down)
            {
                this.UpdateLayout();
                cmbTipoCliente.Focus();
            }
        }

        private void cmbTipoCliente_KeyDown(object sender, KeyEventArgs e)
        {
            // Combo handlers react only to Enter, leaving Down to the combo itself.
            if (Util.Enter(e))
            {
                this.UpdateLayout();
                txtDireccion.Focus();
            }
        }

        private void txtDireccion_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e) || e.Key == Key.Down)
            {
                this.UpdateLayout();
                txtTelefono.Focus();
            }
        }

        private void txtTelefono_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e) || e.Key == Key.Down)
            {
                this.UpdateLayout();
                cmbProvincia.Focus();
            }
        }

        private void cmbProvincia_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                this.UpdateLayout();
                txtObservacion.Focus();
            }
        }

        private void txtObservacion_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e) || e.Key == Key.Down)
            {
                this.UpdateLayout();
                txtLocalidad.Focus();
            }
        }

        private void txtLocalidad_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e) || e.Key == Key.Down)
            {
                this.UpdateLayout();
                txtNroFacturador.Focus();
            }
        }

        private void txtNroFacturador_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e) || e.Key == Key.Down)
            {
                this.UpdateLayout();
                txtCp.Focus();
            }
        }

        private void txtCp_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e) || e.Key == Key.Down)
            {
                this.UpdateLayout();
                txtEmail.Focus();
            }
        }

        private void txtEmail_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e) || e.Key == Key.Down)
            {
                this.UpdateLayout();
                cmbListaPrecios.Focus();
            }
        }

        private void cmbListaPrecios_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                this.UpdateLayout();
                cmbTipoPago.Focus();
            }
        }

        private void cmbTipoPago_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                this.UpdateLayout();
                // The chain ends on Guardar, so one more Enter on the button saves.
                btnGuardar.Focus();
            }
        }
                                                       
        private void APCadenaDeTexto_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // On load, focus goes to razón social and SelectedIndex -1 clears the grid
                // selection; any exception here is ignored.
                txtRazonSocial.Focus();
                dataGridClientes.SelectedIndex = -1;
            }
            catch 
            {
                
            }
        }

    } // Clase
} // Namespace
