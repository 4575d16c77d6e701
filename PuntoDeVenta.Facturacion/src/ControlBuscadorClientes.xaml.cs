/*
 * Customer search control hosted in a popup. Enter or a refresh action asks OrquestadorClientes
 * for customers matching the typed text. The results are refreshed from the store, their
 * current-account limits are overridden from a JSON file, and they are shown in a grid. The grid's
 * ListCollectionView re-filters locally on each keystroke. Picking a row raises DebeCerrar and
 * then clienteHallado, while adding a customer in a nested popup raises ObjetoSeleccionado and
 * DebeCerrar; cantidadClientesHallada reports each query's raw count.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Modelo;
using ElleVex.Modelo.Entities.ValueObjects;
using Wpf.Library;
using System.Linq;



namespace PuntoDeVenta
{
    /// <summary>
    /// Description for ControlBuscadorClientes.
    /// </summary>
    public sealed partial class ControlBuscadorClientes : UserControl, IPopupChild, IPopupChildClose
    {
        /// <summary>
        /// Carga el buscador con el texto indicado
        /// </summary>
        public ControlBuscadorClientes(string textoABuscar)
            : this()
        {
            // Only fills the search box; no query runs until Enter or a refresh action.
            this.textoBuscar.Text = textoABuscar;
        }

        /// <summary>
        /// Backing delegate for ObjetoSeleccionado, invoked directly by
        /// ControlEmpresas_cerrarVentana.
        /// </summary>
        private event EventHandler<GenericEventArgs<Cliente>> _objectSelected;

        /// <summary>
        /// Retorna el cliente seleccionado
        /// </summary>
        public event EventHandler<GenericEventArgs<Cliente>> ObjetoSeleccionado
        {
            // Lock-free subscription: read the current delegate, build the combined one, and swap
            // it in only if the field still holds what was read. If another thread changed the
            // field meanwhile, CompareExchange returns the newer value and the loop retries with
            // it. Every event below uses the same pattern.
            add
            {
                EventHandler<GenericEventArgs<Cliente>> handler = this._objectSelected;
                EventHandler<GenericEventArgs<Cliente>> handler2;
                do
                {
                    handler2 = handler;
                    EventHandler<GenericEventArgs<Cliente>> value2 = (EventHandler<GenericEventArgs<Cliente>>)Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this._objectSelected, value2, handler2);
                }
                while (handler != handler2);
            }
            // Mirrors add using Delegate.Remove; removing a handler that was never added leaves
            // the invocation list unchanged.
            remove
            {
                EventHandler<GenericEventArgs<Cliente>> handler = this._objectSelected;
                EventHandler<GenericEventArgs<Cliente>> handler2;
                do
                {
                    handler2 = handler;
                    EventHandler<GenericEventArgs<Cliente>> value2 = (EventHandler<GenericEventArgs<Cliente>>)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this._objectSelected, value2, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Backing delegate for clienteHallado, raised when a row is picked with Enter or a double
        /// click.
        /// </summary>
        private event EventHandler<GenericEventArgs<Cliente>> _objectFound;

        /// <summary>
        /// Retorna la empresa hallada
        /// </summary>
        public event EventHandler<GenericEventArgs<Cliente>> clienteHallado
        {
            add
            {
                EventHandler<GenericEventArgs<Cliente>> handler = this._objectFound;
                EventHandler<GenericEventArgs<Cliente>> handler2;
                do
                {
                    handler2 = handler;
                    EventHandler<GenericEventArgs<Cliente>> value2 = (EventHandler<GenericEventArgs<Cliente>>)Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this._objectFound, value2, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                EventHandler<GenericEventArgs<Cliente>> handler = this._objectFound;
                EventHandler<GenericEventArgs<Cliente>> handler2;
                do
                {
                    handler2 = handler;
                    EventHandler<GenericEventArgs<Cliente>> value2 = (EventHandler<GenericEventArgs<Cliente>>)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this._objectFound, value2, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Raised after each successful query with the number of customers the query returned,
        /// counted before the grid filter is applied.
        /// </summary>
        private event EventHandler<GenericEventArgs<int>> _cantidadObjetosHallada;

        /// <summary>
        /// Retorna la cantidad de empresas halladas
        /// </summary>
        public event EventHandler<GenericEventArgs<int>> cantidadClientesHallada
        {
            add
            {
                EventHandler<GenericEventArgs<int>> handler = this._cantidadObjetosHallada;
                EventHandler<GenericEventArgs<int>> handler2;
                do
                {
                    handler2 = handler;
                    EventHandler<GenericEventArgs<int>> value2 = (EventHandler<GenericEventArgs<int>>)Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this._cantidadObjetosHallada, value2, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                EventHandler<GenericEventArgs<int>> handler = this._cantidadObjetosHallada;
                EventHandler<GenericEventArgs<int>> handler2;
                do
                {
                    handler2 = handler;
                    EventHandler<GenericEventArgs<int>> value2 = (EventHandler<GenericEventArgs<int>>)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this._cantidadObjetosHallada, value2, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Raised with true to ask the hosting popup to close.
        /// </summary>
        private event EventHandler<GenericEventArgs<bool>> _debeCerrar;

        /// <summary>
        /// IPopupChildClose Members
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar
        {
            add
            {
                EventHandler<GenericEventArgs<bool>> handler = this._debeCerrar;
                EventHandler<GenericEventArgs<bool>> handler2;
                do
                {
                    handler2 = handler;
                    EventHandler<GenericEventArgs<bool>> value2 = (EventHandler<GenericEventArgs<bool>>)Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this._debeCerrar, value2, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                EventHandler<GenericEventArgs<bool>> handler = this._debeCerrar;
                EventHandler<GenericEventArgs<bool>> handler2;
                do
                {
                    handler2 = handler;
                    EventHandler<GenericEventArgs<bool>> value2 = (EventHandler<GenericEventArgs<bool>>)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this._debeCerrar, value2, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Created once in the constructor and reused for every query.
        /// </summary>
        private OrquestadorClientes orquestadorClientes;

        /// <summary>
        /// ControlBuscadorClientes
        /// </summary>
        public ControlBuscadorClientes()
        {
            // Construction errors go to Util.HandleException, so creating the control does not
            // throw.
            try
            {
                // Required to initialize variables
                InitializeComponent();

                this.orquestadorClientes = new OrquestadorClientes();

                UpdateLayout();

                textoBuscar.Focus();

                tlbCUIT.HeaderTemplate = new ValueDataTemplateHeaderConvert().ObtenerHeaderByPais(true);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the search box queries without forcing focus back to the box when nothing
            // is found.
            if (Util.Enter(e))
            {
                Buscar(false);
            }
        }

        /// <summary>
        /// Buscar
        /// </summary>
        public void Buscar()
        {
            // ItemsSource is only ever set to null or a ListCollectionView in this control, so the
            // cast holds. Count is the filtered count: a query returning 3 customers that the
            // filter hides entirely moves no focus.
            if ((this.dg.ItemsSource != null) && (this.dg.ItemsSource as ListCollectionView).Count > 0)
            {
                this.dg.SelectedIndex = 0;
                UpdateLayout();
                this.dg.Focus();
                System.Windows.Input.Keyboard.Focus(dg);
                this.dg.ScrollIntoView(this.dg.Items[0]);

                // The row container is null when the grid has not generated it yet; focus is then
                // moved later, from the generator's StatusChanged.
                var row = dg.ItemContainerGenerator.ContainerFromItem(this.dg.Items[0]) as Microsoft.Windows.Controls.DataGridRow;

                if (row != null)
                {
                    // Moves keyboard focus from the row into its content.
                    row.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
                else
                {
                    this.dg.ItemContainerGenerator.StatusChanged += new EventHandler(ItemContainerGenerator_StatusChanged);
                }
            }

        }
 
        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            // With no items it returns while still subscribed, so it tries again on the next
            // generator status change.
            if (this.dg.Items.Count == 0)
            {
                return;
            }
            var row = dg.ItemContainerGenerator.ContainerFromItem(this.dg.Items[0]) as Microsoft.Windows.Controls.DataGridRow;

            if (row != null)
            {
                row.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                this.dg.ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;
            }
        }

        /// <summary>
        /// HandleDataGridKeyDown
        /// </summary>
        private void HandleDataGridKeyDown(Object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                // Same cast and filtered-count check as in Buscar().
                if ((this.dg.ItemsSource != null) && (this.dg.ItemsSource as ListCollectionView).Count > 0)
                {
                    this.UpdateLayout();
                    this.dg.Focus();
                    System.Windows.Input.Keyboard.Focus(this.dg);
                    this.dg.SelectedIndex = 0;

                }
            }
        }

        /// <summary>
        /// Limpiar
        /// </summary>
        public void LimpiarBuscador()
        {
            this.textoBuscar.Clear();
        }

        /// <summary>
        /// Buscar
        /// </summary>
        public void Buscar(bool forzarCarga)
        {
            try
            {
                BuscarClientes(forzarCarga);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Buscar
        /// </summary>
        private void BuscarClientes(bool forzarCarga)
        {
            try
            {
                // Cleared before querying, so a failed query leaves no stale rows behind and
                // TextChanged has no view to refresh meanwhile.
                this.dg.ItemsSource = null;

                var resultado = this.orquestadorClientes.ObtenerClientes(this.textoBuscar.Text);
                // When EvaluarResultadoOperacionSinOk returns false, the method stops with the
                // grid empty and no count event raised.
                if (!resultado.EvaluarResultadoOperacionSinOk(Wpf.Library.RS.Sistema_debeSeleccionarClienteValido))
                    return;

                // RefreshMode.StoreWins overwrites in-memory values of these entities with the
                // database values before the JSON override is applied.
                GlobalEntities.Modelo.Refresh(System.Data.Objects.RefreshMode.StoreWins, resultado.Valores);

                // complemento el limite de ctacte con el json
                var clientesCtaCteVO = BaseUtil.GetJSONDecryptedValueFromFile<List<ClienteCtaCteVO>>(BaseUtil.ArchivoCarpetaCC(ConstantesArchivos.rutaClientesEditadosJSON));
                // When the JSON helper returns null, every customer keeps its stored limit.
                if (clientesCtaCteVO != null)
                {
                    foreach (var cliente in resultado.Valores)
                    {
                        // The first entry with a matching IdCliente wins. For example, customer id
                        // 7 stored with limit 1000 and a JSON entry for id 7 with 5000 ends up at
                        // 5000.
                        var clienteCtaCte = clientesCtaCteVO.Where(c => c.IdCliente.Equals(cliente.id)).FirstOrDefault();

                        if (clienteCtaCte != null)
                        {
                            cliente.LimiteCtaCte = clienteCtaCte.LimiteCtaCte;
                        }
                    }
                }

                var listaObjetos = new ListCollectionView(resultado.Valores);
                // Filtrar runs over every item when the view is built and again on each Refresh,
                // narrowing the query results by the current text.
                listaObjetos.Filter = this.Filtrar;

                this.dg.ItemsSource = listaObjetos;

                this.UpdateLayout();

                // Branches on the unfiltered count. With results, Buscar() focuses the first
                // visible row; with none, a forced search puts focus back in the search box.
                if (resultado.Valores.Count > 0)
                {
                    Buscar();
                }
                else if (forzarCarga)
                {
                    textoBuscar.Focus();
                }

                if (_cantidadObjetosHallada != null)
                {
                    // Reports resultado.Valores.Count: 5 customers returned with 2 shown by the
                    // filter still reports 5.
                    _cantidadObjetosHallada(this, new GenericEventArgs<int>(resultado.Valores.Count));
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void HandleControlKeyDown(object sender, RoutedEventArgs e)
        {
            // Buscar(true) runs synchronously, so the grid already holds the new view when the
            // first row is selected below.
            Buscar(true);
            if ((this.dg.ItemsSource != null) && (this.dg.ItemsSource as ListCollectionView).Count > 0)
            {
                this.UpdateLayout();
                this.dg.SelectedIndex = 0;
                this.dg.Focus();
            }
        }

        private void Buscar(KeyEventArgs e)
        {
            if (Util.Enter(e) &&
                (this.dg.ItemsSource != null) &&
                (this.dg.SelectedIndex >= 0))
            {

                // Only reached with Enter and a selected row; this picks the customer and closes.
                CompletarEmpresaYSalir(true);
            }
        }

        private void CompletarEmpresaYSalir(bool esEnter)
        {
            // Items is the filtered view, so SelectedIndex maps to the visible row the user
            // picked.
            var entidadCliente = this.dg.Items[this.dg.SelectedIndex] as Cliente;

            // DebeCerrar is raised before clienteHallado, so a host that closes the popup on the
            // first event receives the customer afterwards.
            if (_debeCerrar != null)
            {
                _debeCerrar(this, new GenericEventArgs<bool>(true));
            }

            if (_objectFound != null)
            {
                _objectFound(this, new GenericEventArgs<Cliente>(entidadCliente));
            }
        }

        private void dg_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                // Marked handled so the Enter key event stops bubbling to the grid's ancestors.
                e.Handled = true;
                this.Buscar(e);
            }
        }

        private void dg_KeyUp(object sender, KeyEventArgs e)
        {

        }

        private void dg_PreviewKeyDown(object sender, KeyEventArgs e)
        {

        }

        private void dg_PreviewKeyUp(Object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// Case-insensitive substring match on razonSocial, or an exact match on cuit; an empty box
        /// keeps every row. For example, the text "sur" keeps razonSocial "Del Sur SA" because both
        /// sides are lower-cased before Contains.
        /// </summary>
        private bool Filtrar(object o)
        {

            var buscador = this.textoBuscar.Text;
            var cliente = ((Cliente)o);

            if (!string.IsNullOrEmpty(buscador))
            {
                if (cliente.razonSocial.ToLower().Contains(buscador.ToLower()) || cliente.cuit == buscador)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        private void dg_Loaded(Object sender, RoutedEventArgs e)
        {

        }

        private void dg_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            bool doubleClicked = Util.DobleClick(e);

            if (!doubleClicked)
                return;

            if ((this.dg.ItemsSource != null) &&
                (this.dg.SelectedIndex >= 0))
            {
                CompletarEmpresaYSalir(false);
            }
        }

        private void dg_RowDetailsVisibilityChanged(object sender, RoutedEventArgs e)
        {

        }
        private void textoBuscar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Re-runs Filtrar over the rows already loaded without querying again; the server is
            // queried only on Enter or a refresh.
            if (this.dg.ItemsSource != null)
            {
                (this.dg.ItemsSource as ListCollectionView).Refresh();
            }
        }

        private void btnActualizar_Click(object sender, RoutedEventArgs e)
        {
            Buscar(forzarCarga: true);

            if ((this.dg.ItemsSource != null) && (this.dg.ItemsSource as ListCollectionView).Count > 0)
            {
                this.UpdateLayout();
                this.dg.SelectedIndex = 0;
                this.dg.Focus();
            }
        }

        private void btnAgregarEmpresa_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var controlClientes = new ControlClientes();
                // The handler forwards the customer chosen in the nested control through
                // ObjetoSeleccionado and also closes this popup.
                controlClientes.agregarAlEventoClienteSeleccionado(new EventHandler<GenericEventArgs<Cliente>>(ControlEmpresas_cerrarVentana));

                var ventanaPopup = Util.CrearPopup(Wpf.Library.RS.Sistema_debeSeleccionarClienteValido, 1000d, 650d, controlClientes, false, false);
                // ShowDialog blocks until the nested popup closes; the list is then reloaded so a
                // newly added customer appears.
                ventanaPopup.ShowDialog();

                Buscar(true);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void ControlEmpresas_cerrarVentana(object sender, GenericEventArgs<Cliente> e)
        {
            // Passes the nested control's event args on unchanged, then asks the host to close.
            if (_objectSelected != null)
            {
                _objectSelected(this, e);
            }

            if (_debeCerrar != null)
            {
                _debeCerrar(this, new GenericEventArgs<bool>(true));
            }
        }

        private void btnIngresoCtaCte_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var clienteSeleccionado = this.dg.SelectedItem as Cliente;

                // Without a selected row, a warning is shown and no payment popup opens.
                if (clienteSeleccionado == null)
                {
                    Util.ShowWarning(Wpf.Library.RS.CbteVentaCtaCte_mensajeIngresePagos, BaseLibrary.RSValidarUsuario.Advertencia);
                    return;
                }

                var controlPagoCtaCte = new ControlIngresoPagoCtaCte(clienteSeleccionado);

                // The payment popup is sized to 80% of Util's maximum popup width and height.
                var popup = Util.CrearPopup(BaseLibrary.RSValidarUsuario.IngresoPagosCtaCte, Util.PopupMaxWidth * 0.8, Util.PopupMaxHeight * 0.8, controlPagoCtaCte, false, false);
                popup.ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
    }
}
