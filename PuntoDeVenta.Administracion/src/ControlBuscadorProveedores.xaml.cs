/*
 * Provides a supplier search control for a popup. Enter (ConBuscarPorEnter) or the search button
 * queries OrquestadorProveedores with the typed criterion, refreshes the returned suppliers from
 * the store, and shows them in a grid through a filtered ListCollectionView. Typing afterwards
 * narrows the loaded list locally through FiltrarProveedor without a new query. After a search,
 * focus moves to the first row so a keyboard user can press Enter, or double-click, to pick a
 * supplier. Picking raises the selection event and then DebeCerrar so the host closes the popup,
 * and result subscribers receive the count after each successful search.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using ElleVex.Entities;
using ElleVex.Modelo;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlBuscadorProveedores.xaml
    /// </summary>
    public sealed partial class ControlBuscadorProveedores : UserControl, IPopupChild, IPopupChildClose
    {
        public ControlBuscadorProveedores(string s)
            : this()
        {
            // Setting Text here raises TextChanged, but the grid has no ItemsSource yet, so no
            // filtering or search happens until the user triggers one.
            textBoxSearch.Text = s;
        }

        public ControlBuscadorProveedores()
        {
            try
            {
                InitializeComponent();

                // The orchestrator is created once and reused by every search.
                mOrquestador = new OrquestadorProveedores();

                // The layout pass runs before Focus so the search box is ready to take keyboard
                // focus when the control first appears.
                this.UpdateLayout();
                textBoxSearch.Focus();
            }
            catch (Exception ex)
            {
                Wpf.Library.Util.HandleException(ex);
            }

        }

        private event EventHandler<BaseLibrary.GenericEventArgs<Proveedor>> ProveedorSeleccionado;
        private event EventHandler<BaseLibrary.GenericEventArgs<int>> ResultadosDeLaBusqueda;

        public event EventHandler<BaseLibrary.GenericEventArgs<bool>> DebeCerrar;

        public void SubscribeProveedorSelected(EventHandler<BaseLibrary.GenericEventArgs<Proveedor>> handler)
        {
            ProveedorSeleccionado += handler;
        }

        public void UnsubscribeProveedorSelected(EventHandler<BaseLibrary.GenericEventArgs<Proveedor>> handler)
        {
            ProveedorSeleccionado -= handler;
        }

        /// <summary>
        /// This overload is chosen by the handler's argument type: an int handler attaches to the
        /// result-count event, not to supplier selection.
        /// </summary>
        public void SubscribeProveedorSelected(EventHandler<BaseLibrary.GenericEventArgs<int>> handler)
        {
            ResultadosDeLaBusqueda += handler;
        }

        public void UnsubscribeProveedorSelected(EventHandler<BaseLibrary.GenericEventArgs<int>> handler)
        {
            ResultadosDeLaBusqueda -= handler;
        }

        private void ConBuscarPorEnter(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (Wpf.Library.Util.Enter(e))
            {
                // Passing false means an empty result leaves focus where it already is.
                Search(false);
            }
        }
        public void FocusFirstRow()
        {
            // The count is taken from the filtered view, so a load whose rows are all hidden by
            // the filter leaves focus untouched.
            if (!(dataGridResults.ItemsSource != null && (dataGridResults.ItemsSource as ListCollectionView).Count > 0))
                return;
            dataGridResults.SelectedIndex = 0;

            // The layout pass lets the grid generate row containers before the code looks up the
            // first one.
            this.UpdateLayout();

            dataGridResults.Focus();
            System.Windows.Input.Keyboard.Focus(dataGridResults);
            dataGridResults.ScrollIntoView(dataGridResults.Items[0]);

            // With row virtualization the container may not exist yet. In that case the focus move
            // is deferred until the generator reports a status change.
            Microsoft.Windows.Controls.DataGridRow row1 = (Microsoft.Windows.Controls.DataGridRow)dataGridResults.ItemContainerGenerator.ContainerFromItem(dataGridResults.Items[0]);
            if (row1 != null)
            {
                // Moving focus forward from the row container puts keyboard focus inside the first
                // row rather than on the grid as a whole.
                row1.MoveFocus(
                    new System.Windows.Input.TraversalRequest(
                        System.Windows.Input.FocusNavigationDirection.Next));
            }
            else
            {
                dataGridResults.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
            }
        }

        void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            if (dataGridResults.Items.Count == 0)
            {
                // The handler stays subscribed here and retries on the next status change.
                return;
            }
            Microsoft.Windows.Controls.DataGridRow row1 = (Microsoft.Windows.Controls.DataGridRow)dataGridResults.ItemContainerGenerator.ContainerFromItem(dataGridResults.Items[0]);
            if (row1 != null)
            {
                row1.MoveFocus(
                    new System.Windows.Input.TraversalRequest(
                        System.Windows.Input.FocusNavigationDirection.Next));
                // The handler unsubscribes only after it succeeds, so the deferred focus happens
                // once per FocusFirstRow call.
                dataGridResults.ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;

            }
        }

        private void ConFocusEnGrillaPorEnter(object sender, System.Windows.Input.KeyEventArgs e)
        {

            if (Wpf.Library.Util.Enter(e) && dataGridResults.ItemsSource != null && (dataGridResults.ItemsSource as ListCollectionView).Count > 0)
            {
                this.UpdateLayout();

                dataGridResults.Focus();
                System.Windows.Input.Keyboard.Focus(dataGridResults);
                // Unlike FocusFirstRow, this only selects row 0 and focuses the grid, without
                // moving focus into the row.
                dataGridResults.SelectedIndex = 0;
            }
        }

        public void ClearSearchText()
        {
            textBoxSearch.Clear();
        }

        public void Search(bool buscarFoco)
        {
            try
            {
                // ObtenerProveedoresPorCriterioInternal already catches its own exceptions, so
                // this outer handler only covers failures outside that block.
                ObtenerProveedoresPorCriterioInternal(buscarFoco);
            }
            catch (Exception ex)
            {

                Wpf.Library.Util.HandleException(ex);
            }

        }

        private void ObtenerProveedoresPorCriterioInternal(bool buscarFoco)
        {
            try
            {
                // Clearing first leaves the grid empty if the query fails, and keeps TextChanged
                // from refreshing the old view during the search.
                dataGridResults.ItemsSource = null;

                var res = mOrquestador.ObtenerProveedores(textBoxSearch.Text);

                // A result that is not OK stops here, so the grid stays empty and no result count
                // is raised.
                if (!Wpf.Library.Util.EvaluarResultadoOperacionSinOk(res, global::StringTable.Lookup(-210816752)))
                    return;
                // StoreWins reloads these entities from the database and overwrites any in-memory
                // values the shared context held for them.
                GlobalEntities.Modelo.Refresh(System.Data.Objects.RefreshMode.StoreWins, res.Valores);

                var vistaProveedores = new ListCollectionView(res.Valores);
                // The filter reapplies the search text on every Refresh, so later typing narrows
                // this list without calling the orchestrator again.
                vistaProveedores.Filter = FiltrarProveedor;

                dataGridResults.ItemsSource = vistaProveedores;

                this.UpdateLayout();

                // This uses the unfiltered count; FocusFirstRow checks the filtered view again
                // before it acts.
                if (res.Valores.Count > 0)
                {
                    FocusFirstRow();

                }
                else
                {
                    if (buscarFoco)
                        textBoxSearch.Focus();
                }

                // Subscribers receive the number of suppliers returned, not the number left
                // visible after filtering.
                if (ResultadosDeLaBusqueda != null)
                    ResultadosDeLaBusqueda(this, new BaseLibrary.GenericEventArgs<int>(res.Valores.Count));
            }
            catch (Exception ex)
            {
                Wpf.Library.Util.HandleException(ex);
            }
        }


        private void btnBuscar_Click(object sender, RoutedEventArgs e)
        {
            Search(true);

                // After the search, the first row is selected again and the grid focused, even
                // when FocusFirstRow was deferred.
                if (dataGridResults.ItemsSource != null && (dataGridResults.ItemsSource as ListCollectionView).Count > 0)
                {
                    this.UpdateLayout();

                    dataGridResults.SelectedIndex = 0;
                    dataGridResults.Focus();
                }
        }

        private void seleccionarProductoDeLaGrilla(bool mostrarSeleccionUnica)
        {
            if (dataGridResults.ItemsSource != null && dataGridResults.SelectedIndex >= 0)
            {
                // Indexing Items uses the view's filtered order, so the pick matches the row the
                // user sees.
                Proveedor productoSeleccionado = dataGridResults.Items[dataGridResults.SelectedIndex] as Proveedor;
                if (ProveedorSeleccionado != null)
                    ProveedorSeleccionado(this, new BaseLibrary.GenericEventArgs<Proveedor>(productoSeleccionado));
                if (DebeCerrar != null)
                {
                    // The selection is raised before DebeCerrar, so handlers read the supplier
                    // while the popup is still open.
                    DebeCerrar(this, new BaseLibrary.GenericEventArgs<bool>(true));
                }
            }
        }

        private void ConSeleccionarProductoKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (Wpf.Library.Util.Enter(e))
            {
                // Marking Enter handled stops the grid and ancestor elements from processing the
                // same key after the pick.
                e.Handled = true;
                seleccionarProductoDeLaGrilla(true);
            }
        }


        private void dgProveedores_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void dgProveedores_KeyUp(object sender, KeyEventArgs e)
        {
        }

        private bool FiltrarProveedor(object o)
        {
            string criterioBusqueda = textBoxSearch.Text;
            Proveedor proveedor = (Proveedor)o;

            if (!string.IsNullOrEmpty(criterioBusqueda))
            {
                // A supplier passes when the criterion appears case-insensitively in razonSocial
                // or nombre, or equals cuit exactly. For example, "sur" matches "Distribuidora Sur
                // SA", while a cuit needs the full string. An empty criterion lets every supplier
                // through.
                if ((proveedor.razonSocial != null && proveedor.razonSocial.ToLower().Contains(criterioBusqueda.ToLower())) ||
                     (proveedor.nombre != null && proveedor.nombre.ToLower().Contains(criterioBusqueda.ToLower())) ||
                     proveedor.cuit == criterioBusqueda)
                    return true;
                else
                    return false;
            }
            else
                return true;
        }

        private void dgProveedores_LostFocus(object sender, RoutedEventArgs e)
        {
        }
    
        private void ConSeleccionarProductoMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only a press that Util.DobleClick accepts as a double click picks the row.
            if (!Wpf.Library.Util.DobleClick(e))
                return;

            if (dataGridResults.ItemsSource != null && dataGridResults.SelectedIndex >= 0)
            {
                seleccionarProductoDeLaGrilla(false);
            }
        }

        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
        }


        private void tbCriterioBusquedaTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (dataGridResults.ItemsSource != null)
                (dataGridResults.ItemsSource as ListCollectionView).Refresh();
        }

        private ElleVex.Modelo.OrquestadorProveedores mOrquestador;

        private void dgProveedores_PreviewKeyUp(object sender, KeyEventArgs e)
        {
        }
    }
}
