/*
 * Provides a product search panel for a purchase screen. The user types a name, can narrow the
 * search by category and supplier, and picks a row from a grid; the picked product goes to
 * listeners, followed by a close request. Every search goes through FilterDataWithResults, which
 * asks OrquestadorProductos for matches, wraps them in a ListCollectionView as the grid source and
 * reports the row count. The keyboard flow runs from Enter in the search box (search, then focus
 * the grid) to Enter or a double click in the grid (choose the row), and the _DobleClick flag
 * links the two. Products without a price cannot be chosen.
 */
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Util = Wpf.Library.Util;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlCompraBuscadorProductos.xaml
    /// </summary>
    public sealed partial class ControlCompraBuscadorProductos : UserControl, Wpf.Library.IPopupChild, Wpf.Library.IPopupChildClose
    {
        #region Events
        /// <summary>
        /// Raised with the chosen product when a row with a price is picked. Listeners attach only
        /// through OnItemSelected and DetachOnItemSelected.
        /// </summary>
        private event EventHandler<GenericEventArgs<ProductoVO>> TrabajadorSeleccionado;
        /// <summary>
        /// Raised with the row count after each search that loaded rows. Listeners attach through
        /// AddCountChangedHandler and RemoveCountChangedHandler.
        /// </summary>
        private event EventHandler<GenericEventArgs<int>> Resultados;
        /// <summary>
        /// Raised with true right after TrabajadorSeleccionado when a product is chosen; that is
        /// the only place it is raised.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;
        #endregion

        #region Public Properties
        /// <summary>
        /// Follows the grid selection, and is also set to the first result when a search runs with
        /// the code-check flag, as SearchProducts does. It keeps its previous value when the
        /// selection is cleared.
        /// </summary>
        public ProductoVO SelectedProduct;
        #endregion

        #region Private Properties
        /// <summary>
        /// Source of every search; created once in the constructor.
        /// </summary>
        private OrquestadorProductos _Orquestador;
        /// <summary>
        /// Set when Enter in the search box produced rows. The next Enter in the grid or the next
        /// double click then only clears it instead of choosing a product.
        /// </summary>
        private bool _DobleClick;
        #endregion

        #region Constructors
        /// <summary>
        /// The string cast picks the single-string constructor, which searches with a null filter.
        /// Read-only mode then hides the search group, leaving only the results.
        /// </summary>
        public ControlCompraBuscadorProductos(bool esReadOnly) : this((string)null) { if (esReadOnly) searchGroupBox.Visibility = Visibility.Collapsed; }
        /// <summary>
        /// The filter is written into the search box only after the chained constructor has already
        /// searched with it, so the box shows the text that produced the rows.
        /// </summary>
        public ControlCompraBuscadorProductos(bool esReadOnly, string filtroInicial) : this(filtroInicial) { this.searchTextBox.Text = filtroInicial; if (esReadOnly) searchGroupBox.Visibility = Visibility.Collapsed; }
        public ControlCompraBuscadorProductos(string filtroInicial)
        {
            try
            {
                InitializeComponent();
                this._Orquestador = new OrquestadorProductos();
                this.titleTextBlock.Text = PrintResources.NombreDeLaDireccion;
                // Combos load before the first search because each one preselects its first entry,
                // and FilterDataWithResults sends the selected category and supplier ids, so the
                // initial results are already narrowed by them.
                CargarCombos();
                FilterData(filtroInicial);
                UpdateLayout();
                // Runs after FilterData, which may have focused the grid, so the control opens
                // with the caret in the search box.
                searchTextBox.Focus();
            }
            catch (System.Exception ex)
            {
                Util.HandleException(ex);
            }
        }
        #endregion

        #region Public Methods
        public void OnItemSelected(EventHandler<GenericEventArgs<ProductoVO>> listener)
        {
            TrabajadorSeleccionado += listener;
        }

        public void DetachOnItemSelected(EventHandler<GenericEventArgs<ProductoVO>> listener)
        {
            TrabajadorSeleccionado -= listener;
        }

        public void AddCountChangedHandler(EventHandler<GenericEventArgs<int>> listener)
        {
            Resultados += listener;
        }

        public void RemoveCountChangedHandler(EventHandler<GenericEventArgs<int>> listener)
        {
            Resultados -= listener;
        }
        #endregion

        #region Private Methods
        private bool HayDatos()
        {
            // Assumes the source is the ListCollectionView set by FilterDataWithResults. A search
            // with no matches leaves the source null, so this returns false.
            return this.productsDataGrid.ItemsSource != null && (this.productsDataGrid.ItemsSource as System.Windows.Data.ListCollectionView).Count > 0;
        }

        private void advBtx_buscarProductosPor_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                // With both flags false the search neither preselects a row nor moves focus; the
                // KeyUp handler does that instead.
                this.TrySearchProducts(false, false, this.searchTextBox.Text);
                if (HayDatos())
                {
                    this._DobleClick = true;
                }
            }
        }

        /// <summary>
        /// Selects and scrolls to the first row and gives the grid keyboard focus. It then moves
        /// focus from the first row's container to the next element in tab order, so focus lands
        /// inside the row. Does nothing when there are no rows.
        /// </summary>
        public void FocusFirstRow()
        {
            if (HayDatos())
            {
                this.productsDataGrid.SelectedIndex = 0;
                this.UpdateLayout();
                this.productsDataGrid.Focus();
                Keyboard.Focus(productsDataGrid);
                this.productsDataGrid.ScrollIntoView(this.productsDataGrid.Items[0]);
                var row = this.productsDataGrid.ItemContainerGenerator.ContainerFromItem(this.productsDataGrid.Items[0]) as Microsoft.Windows.Controls.DataGridRow;
                if (row != null)
                {
                    row.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
                else
                {
                    // The row container for the first item may not exist yet. The focus move is
                    // retried on each generator status change, and the handler is detached once
                    // the row is found or the grid has no items.
                    this.productsDataGrid.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
                }
            }
        }

        void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            if (this.productsDataGrid.Items.Count == 0)
            {
                this.productsDataGrid.ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;
                return;
            }
            var row = this.productsDataGrid.ItemContainerGenerator.ContainerFromItem(this.productsDataGrid.Items[0]) as Microsoft.Windows.Controls.DataGridRow;
            if (row != null)
            {
                // Detaching after the first success keeps later status changes, such as those from
                // a new search, from pulling focus back to the first row.
                row.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                this.productsDataGrid.ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;
            }
        }

        private void advBtx_buscarProductosPor_KeyUp(object sender, KeyEventArgs e)
        {
            // Handles the KeyUp of the same Enter whose KeyDown ran the search. By now the grid
            // holds the results, so focus moves there with the first row selected.
            if (Util.Enter(e) && HayDatos())
            {
                this.UpdateLayout();
                this.productsDataGrid.Focus();
                Keyboard.Focus(productsDataGrid);
                this.productsDataGrid.SelectedIndex = 0;
            }
        }

        public void ClearSearch()
        {
            this.searchTextBox.Clear();
        }

        public void SearchProducts(bool esInline, string fullName)
        {
            try
            {
                // The code-check flag is always true here, so when rows come back the first one
                // becomes SelectedProduct and receives focus.
                this.FilterDataWithResults(esInline, true, fullName);
            }
            catch (System.Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        public void TrySearchProducts(bool buscarViaWS, bool verficarCodigoOnKeyUp, string fullName)
        {
            try
            {
                // Forwards both flags unchanged; buscarViaWS becomes FilterDataWithResults's
                // esDobleClick.
                this.FilterDataWithResults(buscarViaWS, verficarCodigoOnKeyUp, fullName);
            }
            catch (System.Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void AplicarFiltro()
        {
            // The paging control receives the current search text as its filter tag.
            this.pagingControl.FilterTag = new FilterTagProductos()
            {
                Filtro = this.searchTextBox.Text
            };
        }

        /// <summary>
        /// Clears the grid source first, so a search that finds nothing or fails leaves the grid
        /// empty and HayDatos false. A selected combo entry contributes its id, and no selection
        /// sends null. When rows load, verficarCodigoOnKeyUp makes the first row SelectedProduct
        /// and focuses it; otherwise esDobleClick sends focus back to the search box.
        /// </summary>
        private void FilterDataWithResults(bool esDobleClick, bool verficarCodigoOnKeyUp, string fullName)
        {
            try
            {
                ResultadoOperacionGenerica<List<ProductoVO>> resultado = new ResultadoOperacionGenerica<List<ProductoVO>>(string.Empty, null);
                productsDataGrid.ItemsSource = null;

                resultado = this._Orquestador.ObtenerProductosConCriteriaCompuesta(fullName, (categoryComboBox.SelectedItem == null ? new int?() : (categoryComboBox.SelectedItem as Categoria).id), (supplierComboBox.SelectedItem == null ? new int?() : (supplierComboBox.SelectedItem as Proveedor).id));
                if (!resultado.Valores.Any())
                {
                    // An empty result shows a warning and returns before the result status is
                    // checked and before Resultados is raised.
                    Util.ShowWarning("Búsqueda de productos", "No se encontraron registros.");
                    return;
                }
                if (!Util.EvaluarResultadoOperacionSinOk(resultado, "Error cargando productos creados."))
                    return;

                var dsp = new ListCollectionView(resultado.Valores);
                productsDataGrid.ItemsSource = dsp;

                this.UpdateLayout();
                if (resultado.Valores.Count > 0 && verficarCodigoOnKeyUp)
                {
                    this.SelectedProduct = resultado.Valores.FirstOrDefault();                    
                    FocusFirstRow();
                }
                else if (esDobleClick)
                {
                    searchTextBox.Focus();
                }

                // Reached only when rows were loaded, because both early returns skip it.
                if (Resultados != null)
                {
                    Resultados(this, new GenericEventArgs<int>(resultado.Valores.Count));
                }
            }
            catch (System.Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void ProcesarEnterGrid(KeyEventArgs e)
        {
            // Needs rows and a selection, and a pending _DobleClick swallows this Enter.
            if (Util.Enter(e) &&
                this.productsDataGrid.ItemsSource != null &&
                this.productsDataGrid.SelectedIndex >= 0 &&
                !this._DobleClick)
            {
                ProcesarDobleclickGridTrabajadores(true);
            }
            // The reset runs whether or not a product was chosen, so at most one Enter or double
            // click is suppressed.
            this._DobleClick = false;
        }

        private void ProcesarDobleclickGridTrabajadores(bool verificarVenta)
        {
            // Reads the item by index from Items, so it follows the view's current order.
            var productoSeleccionado = this.productsDataGrid.Items[productsDataGrid.SelectedIndex] as ProductoVO;
            // A product with no price value counts as hidden: nothing is raised and focus returns
            // to the search box.
            if (productoSeleccionado.precio.HasValue)
            {
                if (null != TrabajadorSeleccionado)
                {
                    // Selection listeners run before the close request.
                    TrabajadorSeleccionado(this, new GenericEventArgs<ProductoVO>(productoSeleccionado));
                }

                if (DebeCerrar != null)
                {
                    DebeCerrar(this, new GenericEventArgs<bool>(true));
                }
            }
            else
            {
                Util.ShowWarning("Búsqueda de productos", "El producto esta escondido por el momento.");
                UpdateLayout();
                this.searchTextBox.Focus();
            }
        }

        private void apgd_ProductsGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                // Marking Enter as handled keeps the grid from acting on it itself, for example by
                // moving the selection down one row.
                e.Handled = true;
                ProcesarEnterGrid(e);
            }
        }

        private void apgd_ProductsGrid_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void apgd_ProductsGrid_PreviewKeyUp(object sender, KeyEventArgs e)
        {
        }

        private void apgd_ProductsGrid_KeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Case-insensitive substring match on NombreCompleto, and a null or empty query passes
        /// every item. For example, the query "BLAN" lowercases to "blan" and matches "Azúcar
        /// Blanca".
        /// </summary>
        private bool Filter(object item)
        {
            string filterQuery = this.searchTextBox.Text;

            var test = (Producto)item;

            if (!string.IsNullOrEmpty(filterQuery))
            {
                if (test.NombreCompleto.ToLower().Contains(filterQuery.ToLower()))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        private void apgd_ProductsGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                if (productsDataGrid.SelectedIndex >= 0)
                {
                    // A cleared selection (index -1) is skipped, so SelectedProduct keeps the last
                    // picked product.
                    SelectedProduct = productsDataGrid.SelectedItem as ProductoVO;
                }
            }
            catch (System.Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void apgd_ProductsGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Util.DobleClick decides whether this mouse event counts; if it does not, the event
            // is ignored.
            if (!Util.DobleClick(e))
            {
                return;
            }

            // Uses the same conditions as Enter on the grid, including the one-time suppression by
            // _DobleClick.
            if (
                this.productsDataGrid.ItemsSource != null &&
                this.productsDataGrid.SelectedIndex >= 0 &&
                !this._DobleClick)
            {
                ProcesarDobleclickGridTrabajadores(false);
            }
            this._DobleClick = false;
        }

        private void apgd_ProductsGrid_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void ControlBuscadorTrabajadores_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void ControlBuscadorTrabajadores_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void advBtx_buscarProductosPor_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Refresh re-applies the view's sort and filter to the rows already loaded; it does
            // not query for new products.
            var sd = this.productsDataGrid.ItemsSource;
            if (null != sd)
            {
                (this.productsDataGrid.ItemsSource as System.Windows.Data.ListCollectionView).Refresh();
            }
        }

        private void RefrescarPaginacion()
        {
            // The tag must be set before Refresh so the paging control sees the current text.
            this.AplicarFiltro();
            this.pagingControl.Refresh();
        }

        private void advBtx_buscarProductosPor_PreviewKeyUp1(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e))
                {
                    this.RefrescarPaginacion();
                }
            }
            catch (System.Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void apgc_PagginControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.RefrescarPaginacion();
            }
            catch (System.Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void CargarCombos()
        {
            // Each combo preselects its first entry, which every search then sends as a
            // constraint.
            categoryComboBox.ItemsSource = new OrquestadorCategorias().ListarCategoriasCombo().Valores;
            categoryComboBox.SelectedIndex = 0;
            supplierComboBox.ItemsSource = new OrquestadorProveedores().ListarProveedoresCombo().Valores;
            supplierComboBox.SelectedIndex = 0;
        }
        #endregion

        private void lbl_Buscar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Shows the category and supplier combos in place of the link. Failures here are
                // only logged, not shown to the user.
                filterLinkText.Visibility = System.Windows.Visibility.Collapsed;
                categoryComboBox.Visibility = System.Windows.Visibility.Visible;
                supplierComboBox.Visibility = System.Windows.Visibility.Visible;
            }
            catch (System.Exception ex)
            {
                BaseLibrary.BaseUtil.LogException(ex);
            }
        }

        #region Buscar
        private void FilterData(string fullName)
        {
            // Searches with esDobleClick true, which focuses the search box; when rows exist the
            // first is then selected and the grid takes focus, so focus ends on the grid.
            TrySearchProducts(true, false, fullName);
            if (HayDatos())
            {
                this.UpdateLayout();
                this.productsDataGrid.SelectedIndex = 0;
                this.productsDataGrid.Focus();
            }
        }

        private void btn_BuscarAhora_Click(object sender, RoutedEventArgs e)
        {
            // Searches with the current box text and the same combo constraints as every other
            // search.
            FilterData(searchTextBox.Text);
        }
        #endregion
    }
}
