/*
 * Shows products with safety stock data in a grid bound to a ListCollectionView that filters by a
 * search text and a category combo and sorts by category, then description. The user gives a
 * number of days, typed or derived from a from/to date pair, and BtClick recomputes each product's
 * average over that many days before rebinding the grid. Typing in the search box or changing the
 * category refreshes the view, and Enter in the search box moves focus to the first row.
 * SetProductos must run before filtering or recalculating, since both work on the list it stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using BaseLibrary;
using Wpf.Library;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using ElleVex.Entities;
using ElleVex.Modelo;
namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlProductosAReponer.xaml
    /// </summary>
    public sealed partial class ControlProductosAReponer : UserControl, IPopupChild
    {
        /// <summary>
        /// Filtered, sorted view over lista; this is what the grid binds to.
        /// </summary>
        private ListCollectionView _lista;
        /// <summary>
        /// Underlying product list; BtClick updates its items directly.
        /// </summary>
        private List<ProductoStockSeguridad> lista;
     
        /// <summary>
        /// Captured by PosibleTB_Loaded; SetDiasDesde writes the computed day count into it.
        /// </summary>
        private TextBox tbxDias;

        /// <summary>
        /// Leaves lista and the view unset until SetProductos is called.
        /// </summary>
        public ControlProductosAReponer()
        {
            this.InitializeComponent();
        }

        public ControlProductosAReponer(List<ProductoStockSeguridad> list)
        {
            this.InitializeComponent();
            SetProductos(list);
        }

        public ControlProductosAReponer(List<ProductoStockSeguridad> list, string filterKeyword)
            : this(list)
        {
            // Set after the chained constructor has loaded products, so the view already exists
            // when the text changes.
            this.filtroTextBox.Text = filterKeyword;
        }

        public void SetProductos(List<ProductoStockSeguridad> list)
        {
            this.lista = list;

            SetListViewDataSource();
            this.productosGrid.ItemsSource = _lista;
            this.tituloTextBlock.Text = PrintResources.TituloProductosAReponer();
            this.categoriaComboBox.ItemsSource = new OrquestadorCategorias().ListarCategoriasCombo().Valores;
            // FilterCollection ignores a null category or one with id 0, so if the first entry has
            // id 0 all products show at start.
            this.categoriaComboBox.SelectedIndex = 0;
            this.UpdateLayout();
            this.filtroTextBox.Focus();
        }

        private void SetListViewDataSource()
        {
            _lista = new ListCollectionView(lista);
            // The predicate reads the current search text and category each time the view is
            // refreshed.
            _lista.Filter = new Predicate<object>(FilterCollection);
            _lista.SortDescriptions.Add(new SortDescription("categoria", ListSortDirection.Ascending));
            _lista.SortDescriptions.Add(new SortDescription("descripcion", ListSortDirection.Ascending));
        }

        private void BtClick(object sender, RoutedEventArgs e)
        {
            try
            {
                int dias;
                // Days are read from the second child of the WrapPanel holding the button, so the
                // layout must keep the days TextBox at index 1; non-numeric, zero or negative
                // values are rejected.
                if (!int.TryParse((((sender as FrameworkElement).Parent as WrapPanel).Children[1] as TextBox).Text, out dias) || dias <= 0)
                {
                    Util.ShowWarning("Aviso", "Debe indicar una cantidad válida de días.");
                    return;
                }
                foreach (var p in lista)
                {
                    try
                    {
                        // A failure on one product is logged and skipped, so the remaining
                        // products are still recalculated.
                        p.SetPromedioXDias(dias);
                    }
                    catch (Exception ex)
                    {
                        BaseUtil.LogException(ex);
                    }
                }
                // Rebinding the same view makes the grid re-read the updated averages.
                this.productosGrid.ItemsSource = null;
                this.productosGrid.ItemsSource = _lista;
                this.productosGrid.Items.SortDescriptions.Add(new SortDescription("categoria", ListSortDirection.Ascending));
                this.productosGrid.Items.SortDescriptions.Add(new SortDescription("descripcion", ListSortDirection.Ascending));
                this.UpdateLayout();
                this.filtroTextBox.Focus();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void search_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter only moves focus when the filtered view has at least one row; the first row is
            // then selected.
            if (Util.Enter(e) && this.productosGrid.ItemsSource != null && (this.productosGrid.ItemsSource as ListCollectionView).Count > 0)
            {
                this.UpdateLayout();
                this.productosGrid.Focus();
                Keyboard.Focus(this.productosGrid);
                this.productosGrid.SelectedIndex = 0;
            }
        }

        private void search_TextChanged(object sender, TextChangedEventArgs e)
        {
            // apply new filter
            if (this.productosGrid.ItemsSource != null)
                ((ListCollectionView)this.productosGrid.ItemsSource).Refresh();
        }

        // Filter listings
        bool FilterCollection(object value)
        {
            // A product passes when its description contains the search text ignoring case and its
            // category equals the selected category's description; e.g. search "lec" matches
            // "Leche entera".
            string filter = filtroTextBox.Text;
            ProductoStockSeguridad p = (ProductoStockSeguridad)value;
            Categoria cat = categoriaComboBox.SelectedItem as Categoria;
            if ((string.IsNullOrEmpty(filter) || p.descripcion.ToLower().Contains(filter.ToLower())) &&       
                (cat == null || cat.id == 0 || p.categoria == cat.descripcion))
                return true;

            return false;
        }

        private void cat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Re-runs FilterCollection over every item with the new category.
            if (this.productosGrid.ItemsSource != null)
                ((ListCollectionView)this.productosGrid.ItemsSource).Refresh();
        }

        private void desde_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                SetDiasDesde();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void SetDiasDesde()
        {
            // Acts only when both dates are chosen; e.g. from the 1st to the 8th of a month gives
            // 7. A from date later than the to date clears the box, and a missing date leaves it
            // unchanged.
            if (desdeDatePicker.SelectedDate.HasValue)
                if (hastaDatePicker.SelectedDate.HasValue)
                    if (desdeDatePicker.SelectedDate.Value <= hastaDatePicker.SelectedDate.Value)
                        tbxDias.Text = (hastaDatePicker.SelectedDate.Value - desdeDatePicker.SelectedDate.Value).TotalDays.ToString();
                    else
                        tbxDias.Clear();
        }

        private void hasta_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                SetDiasDesde();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void PosibleTB_Loaded(object sender, RoutedEventArgs e)
        {
            // Stores the TextBox that raised Loaded; the cast uses as, so a sender of another type
            // stores null.
            tbxDias = sender as TextBox;
        }
    }
}
