/*
 * Lets the user look up a client by text, pick one from a grid and hand it back to a host popup.
 * Search asks OrquestadorClientes for clients matching the box text, refreshes them from the
 * store, and shows them through a ListCollectionView. The view's filter re-checks the box text, so
 * typing afterwards narrows the loaded list without a new query. Enter in the box runs the search
 * on key down and moves focus to the grid on key up. Enter or a double click in the grid raises
 * clienteSelected, then DebeCerrar. Each accepted search also reports the returned count through
 * searchCompleted.
 */
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Modelo;
using System;
using System.Collections.Generic;
using System.Data.Objects;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Wpf.Library;

namespace PuntoDeVenta
{
    public sealed partial class ControlBuscadorClientes : UserControl, IPopupChild, IPopupChildClose
    {
        /// <summary>
        /// Subscribers for the picked client; SelectCurrent raises them before the close request.
        /// </summary>
        private EventHandler<GenericEventArgs<Cliente>> clienteSelected;
        /// <summary>
        /// Receives the number of clients returned by each accepted search; filled through the int
        /// overloads of AddClienteSelected and RemoveClienteSelected.
        /// </summary>
        private EventHandler<GenericEventArgs<int>> searchCompleted;
        private EventHandler<GenericEventArgs<bool>> debeCerrar;
        /// <summary>
        /// Source of client lists; created once in the constructor and reused by every search.
        /// </summary>
        private OrquestadorClientes orquestador;

        /// <summary>
        /// Only prefills the search box; no search runs until Search is called.
        /// </summary>
        public ControlBuscadorClientes(string codigoCliente) : this()
        {
            this.searchTextBox.Text = codigoCliente;
        }

        public ControlBuscadorClientes()
        {
            try
            {
                this.InitializeComponent();
                this.orquestador = new OrquestadorClientes();
                // UpdateLayout runs before Focus so the box has already been laid out when focus
                // is requested.
                this.UpdateLayout();
                this.searchTextBox.Focus();
            }
            catch (Exception exception)
            {
                Util.HandleException(exception);
            }
        }

        public void AddClienteSelected(EventHandler<GenericEventArgs<Cliente>> handler)
        {
            // Lock-free add: combine the handler into the list that was read, and swap it in only
            // if the field still holds that list; otherwise retry with the value CompareExchange
            // returned.
            EventHandler<GenericEventArgs<Cliente>> clienteSelected = this.clienteSelected;
            while (true)
            {
                EventHandler<GenericEventArgs<Cliente>> objB = clienteSelected;
                EventHandler<GenericEventArgs<Cliente>> objA = (EventHandler<GenericEventArgs<Cliente>>) Delegate.Combine(objB, handler);
                clienteSelected = Interlocked.CompareExchange<EventHandler<GenericEventArgs<Cliente>>>(ref this.clienteSelected, objA, objB);
                if (ReferenceEquals(clienteSelected, objB))
                {
                    return;
                }
            }
        }

        public void RemoveClienteSelected(EventHandler<GenericEventArgs<Cliente>> handler)
        {
            EventHandler<GenericEventArgs<Cliente>> clienteSelected = this.clienteSelected;
            while (true)
            {
                EventHandler<GenericEventArgs<Cliente>> objB = clienteSelected;
                EventHandler<GenericEventArgs<Cliente>> objA = (EventHandler<GenericEventArgs<Cliente>>) Delegate.Remove(objB, handler);
                clienteSelected = Interlocked.CompareExchange<EventHandler<GenericEventArgs<Cliente>>>(ref this.clienteSelected, objA, objB);
                if (ReferenceEquals(clienteSelected, objB))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Despite its name, this overload subscribes to searchCompleted; the handler's argument
        /// type decides which field changes.
        /// </summary>
        public void AddClienteSelected(EventHandler<GenericEventArgs<int>> handler)
        {
            EventHandler<GenericEventArgs<int>> searchCompleted = this.searchCompleted;
            while (true)
            {
                EventHandler<GenericEventArgs<int>> objB = searchCompleted;
                EventHandler<GenericEventArgs<int>> objA = (EventHandler<GenericEventArgs<int>>) Delegate.Combine(objB, handler);
                searchCompleted = Interlocked.CompareExchange<EventHandler<GenericEventArgs<int>>>(ref this.searchCompleted, objA, objB);
                if (ReferenceEquals(searchCompleted, objB))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Removes from searchCompleted, matching the int overload of AddClienteSelected.
        /// </summary>
        public void RemoveClienteSelected(EventHandler<GenericEventArgs<int>> handler)
        {
            EventHandler<GenericEventArgs<int>> searchCompleted = this.searchCompleted;
            while (true)
            {
                EventHandler<GenericEventArgs<int>> objB = searchCompleted;
                EventHandler<GenericEventArgs<int>> objA = (EventHandler<GenericEventArgs<int>>) Delegate.Remove(objB, handler);
                searchCompleted = Interlocked.CompareExchange<EventHandler<GenericEventArgs<int>>>(ref this.searchCompleted, objA, objB);
                if (ReferenceEquals(searchCompleted, objB))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Raised with true after a client has been forwarded; add and remove use the same
        /// compare-and-swap loop.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar
        {
            add
            {
                EventHandler<GenericEventArgs<bool>> debeCerrar = this.debeCerrar;
                while (true)
                {
                    EventHandler<GenericEventArgs<bool>> objB = debeCerrar;
                    EventHandler<GenericEventArgs<bool>> objA = (EventHandler<GenericEventArgs<bool>>) Delegate.Combine(objB, value);
                    debeCerrar = Interlocked.CompareExchange<EventHandler<GenericEventArgs<bool>>>(ref this.debeCerrar, objA, objB);
                    if (ReferenceEquals(debeCerrar, objB))
                    {
                        return;
                    }
                }
            }
            remove
            {
                EventHandler<GenericEventArgs<bool>> debeCerrar = this.debeCerrar;
                while (true)
                {
                    EventHandler<GenericEventArgs<bool>> objB = debeCerrar;
                    EventHandler<GenericEventArgs<bool>> objA = (EventHandler<GenericEventArgs<bool>>) Delegate.Remove(objB, value);
                    debeCerrar = Interlocked.CompareExchange<EventHandler<GenericEventArgs<bool>>>(ref this.debeCerrar, objA, objB);
                    if (ReferenceEquals(debeCerrar, objB))
                    {
                        return;
                    }
                }
            }
        }

        private void SearchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Key down runs the query with focusSearchOnEmpty false, so focus is not pulled back
            // to the box. The key up handler below then moves focus into the grid if rows exist.
            if (Util.Enter(e))
            {
                this.Search(false);
            }
        }

        public void FocusFirstRow()
        {
            // Acts only when the view has rows; Count here is the count after the filter, not the
            // raw result count.
            if ((this.clientesGrid.ItemsSource != null) && ((this.clientesGrid.ItemsSource as ListCollectionView).Count > 0))
            {
                this.clientesGrid.SelectedIndex = 0;
                this.UpdateLayout();
                this.clientesGrid.Focus();
                Keyboard.Focus(this.clientesGrid);
                this.clientesGrid.ScrollIntoView(this.clientesGrid.Items[0]);
                // The row container may not exist yet if the grid has not generated it. In that
                // case, focus is moved later from the StatusChanged handler.
                Microsoft.Windows.Controls.DataGridRow item = (Microsoft.Windows.Controls.DataGridRow) this.clientesGrid.ItemContainerGenerator.ContainerFromItem(this.clientesGrid.Items[0]);
                if (item != null)
                {
                    item.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
                else
                {
                    this.clientesGrid.ItemContainerGenerator.StatusChanged += new EventHandler(this.ItemContainerGenerator_StatusChanged);
                }
            }
        }

        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            // The grid may have been emptied before generation finished. There is then nothing to
            // focus, and the handler stays subscribed.
            if (this.clientesGrid.Items.Count == 0)
            {
                return;
            }
            Microsoft.Windows.Controls.DataGridRow item = (Microsoft.Windows.Controls.DataGridRow) this.clientesGrid.ItemContainerGenerator.ContainerFromItem(this.clientesGrid.Items[0]);
            if (item != null)
            {
                item.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                // Unsubscribes only once the row is found, so the handler runs on every status
                // change until then. Removal with a new delegate works because delegates compare
                // equal by target and method.
                this.clientesGrid.ItemContainerGenerator.StatusChanged -= new EventHandler(this.ItemContainerGenerator_StatusChanged);
            }
        }

        private void SearchTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Runs after the key down search, so the grid already holds the new results when focus
            // moves to it and row 0 is selected.
            if ((Util.Enter(e) && (this.clientesGrid.ItemsSource != null)) && ((this.clientesGrid.ItemsSource as ListCollectionView).Count > 0))
            {
                this.UpdateLayout();
                this.clientesGrid.Focus();
                Keyboard.Focus(this.clientesGrid);
                this.clientesGrid.SelectedIndex = 0;
            }
        }

        public void ClearSearch()
        {
            this.searchTextBox.Clear();
        }

        public void Search(bool focusSearchOnEmpty)
        {
            try
            {
                this.DoSearch(focusSearchOnEmpty);
            }
            catch (Exception exception)
            {
                Util.HandleException(exception);
            }
        }

        private void DoSearch(bool focusSearchOnEmpty)
        {
            try
            {
                // Clearing first means that if the query throws or its result is rejected, the
                // grid stays empty instead of showing earlier results.
                this.clientesGrid.ItemsSource = null;
                ResultadoOperacionGenerica<List<Cliente>> genericaod = this.orquestador.ObtenerClientes(this.searchTextBox.Text);
                // Results are used only when this evaluation returns true. Otherwise, the grid
                // stays cleared and searchCompleted is not raised.
                if (Util.EvaluarResultadoOperacionSinOk(genericaod, global::StringTable.Lookup(-210813395)))
                {
                    ((ObjectContext) GlobalEntities.Modelo).Refresh(RefreshMode.StoreWins, genericaod.Valores);
                    ListCollectionView view1 = new ListCollectionView(genericaod.Valores) {
                        Filter = new Predicate<object>(this.FilterCliente)
                    };
                    this.clientesGrid.ItemsSource = view1;
                    this.UpdateLayout();
                    // Decides on the raw result count. With 3 clients returned, FocusFirstRow runs
                    // and checks the filtered count itself. With 0, focus returns to the box only
                    // when focusSearchOnEmpty is true.
                    if (genericaod.Valores.Count > 0)
                    {
                        this.FocusFirstRow();
                    }
                    else if (focusSearchOnEmpty)
                    {
                        this.searchTextBox.Focus();
                    }
                    if (this.searchCompleted != null)
                    {
                        // Reports the raw count from the orchestrator, not the view count. If 5
                        // clients come back and the filter keeps 2, subscribers get 5.
                        this.searchCompleted(this, new GenericEventArgs<int>(genericaod.Valores.Count));
                    }
                }
            }
            catch (Exception exception)
            {
                Util.HandleException(exception);
            }
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            // Passing true returns focus to the box when nothing is found. When rows exist, the
            // first row is selected and the grid is focused after the search.
            this.Search(true);
            if ((this.clientesGrid.ItemsSource != null) && ((this.clientesGrid.ItemsSource as ListCollectionView).Count > 0))
            {
                this.UpdateLayout();
                this.clientesGrid.SelectedIndex = 0;
                this.clientesGrid.Focus();
            }
        }

        private void SelectOnEnter(KeyEventArgs e)
        {
            // Requires a loaded grid and a selected row, so Enter on an empty or unselected grid
            // does nothing.
            if ((Util.Enter(e) && (this.clientesGrid.ItemsSource != null)) && (this.clientesGrid.SelectedIndex >= 0))
            {
                this.SelectCurrent(true);
            }
        }

        private void SelectCurrent(bool fromKeyboard)
        {
            // Items reflects the filtered view, so SelectedIndex maps to the visible row. The cast
            // yields null for a non-Cliente item, and that null is forwarded as is.
            Cliente objB = this.clientesGrid.Items[this.clientesGrid.SelectedIndex] as Cliente;
            if (this.clienteSelected != null)
            {
                this.clienteSelected(this, new GenericEventArgs<Cliente>(objB));
            }
            if (this.debeCerrar != null)
            {
                this.debeCerrar(this, new GenericEventArgs<bool>(true));
            }
        }

        private void ClientesGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                // Marked handled in the preview phase so the grid's own Enter handling does not
                // run after the selection.
                e.Handled = true;
                this.SelectOnEnter(e);
            }
        }

        private void ClientesGrid_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void ClientesGrid_PreviewKeyUp(object sender, KeyEventArgs e)
        {
        }

        private void ClientesGrid_KeyUp(object sender, KeyEventArgs e)
        {
        }

        private bool FilterCliente(object item)
        {
            string text = this.searchTextBox.Text;
            Cliente cliente = (Cliente) item;
            if (!string.IsNullOrEmpty(text))
            {
                // Matches when the name contains the text, ignoring case, or when the CUIT equals
                // the text exactly. With the text sur, a client named Distribuidora Sur passes,
                // but a CUIT matches only when typed in full.
                return ((cliente.razonSocial.ToLower().Contains(text.ToLower()) || (cliente.cuit == text)) ? true : false);
            }
            // An empty box keeps every loaded client.
            return true;
        }

        private void ClientesGrid_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void ClientesGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Same preconditions as SelectOnEnter: a loaded grid and a selected row.
            if (Util.DobleClick(e) && ((this.clientesGrid.ItemsSource != null) && (this.clientesGrid.SelectedIndex >= 0)))
            {
                this.SelectCurrent(false);
            }
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Refreshing re-runs FilterCliente over the clients already loaded, so typing narrows
            // or widens the shown rows without querying the orchestrator. Before any search,
            // ItemsSource is null and nothing happens.
            if (this.clientesGrid.ItemsSource != null)
            {
                (this.clientesGrid.ItemsSource as ListCollectionView).Refresh();
            }
        }

        private void NewClientButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // ShowDialog blocks until the client form closes. The title uses the same string
                // table entry that DoSearch passes to the result evaluation.
                Util.CrearPopup(global::StringTable.Lookup(-210813395), Util.PopupMaxWidth, Util.PopupMaxHeight, new ControlClientes(), false, false).ShowDialog();
            }
            catch (Exception exception)
            {
                Util.HandleException(exception);
            }
        }
    }
}
