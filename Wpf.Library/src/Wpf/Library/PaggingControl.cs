/*
 * Pages through records supplied by an IPageControlContract. Each navigation asks the contract for
 * the filter's total count, works out the page count and the current page, then fetches only that
 * page's slice and replaces ItemsSource with it. The contract is PageContract when that is set;
 * otherwise it is the DataContext, if the DataContext implements the interface.
 * AdvancedPaggingControl adds a page-size selector to the same button bar through the protected
 * Panel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Wpf.Library
{
    /// <summary>
    /// Origen de los datos de un PaggingControl: la cantidad de registros del filtro y una página
    /// de ellos.
    /// </summary>
    public interface IPageControlContract
    {
        int GetTotalCount(object filterTag);

        /// <summary>
        /// startingIndex is zero-based and numberOfRecords is the page size; Navegar treats a null
        /// result as an empty page.
        /// </summary>
        ICollection<object> GetRecordsBy(int startingIndex, int numberOfRecords, object filterTag);
    }

    /// <summary>
    /// Paginador: pide al contrato (PageContract, o el DataContext si lo implementa) la página
    /// actual del filtro FilterTag y la deja en ItemsSource, al que se enlaza la grilla.
    /// </summary>
    public class PaggingControl : UserControl
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(ObservableCollection<object>), typeof(PaggingControl));

        public static readonly DependencyProperty PageContractProperty =
            DependencyProperty.Register("PageContract", typeof(IPageControlContract), typeof(PaggingControl));

        public static readonly DependencyProperty FilterTagProperty =
            DependencyProperty.Register("FilterTag", typeof(object), typeof(PaggingControl));

        /// <summary>
        /// Twenty records per page unless set; values below 1 are treated as 1 when paging.
        /// </summary>
        public static readonly DependencyProperty PageSizeProperty =
            DependencyProperty.Register("PageSize", typeof(int), typeof(PaggingControl), new PropertyMetadata(20));

        private readonly TextBlock _pagina = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(6, 0, 6, 0) };
        /// <summary>
        /// One-based current page, kept between 1 and _totalPaginas after every navigation.
        /// </summary>
        private int _paginaActual = 1;
        private int _totalPaginas = 1;

        public PaggingControl()
        {
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            panel.Children.Add(Boton("|<", PageChanges.First));
            panel.Children.Add(Boton("<", PageChanges.Previous));
            panel.Children.Add(_pagina);
            panel.Children.Add(Boton(">", PageChanges.Next));
            panel.Children.Add(Boton(">|", PageChanges.Last));
            Panel = panel;
            Content = panel;
            // Until Refresh or a button runs, the list is empty and the label reads Página 1 de 1,
            // because the constructor never queries a contract.
            ItemsSource = new ObservableCollection<object>();
            MostrarPagina();
        }

        protected StackPanel Panel { get; private set; }

        public ObservableCollection<object> ItemsSource
        {
            get { return (ObservableCollection<object>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public IPageControlContract PageContract
        {
            get { return (IPageControlContract)GetValue(PageContractProperty); }
            set { SetValue(PageContractProperty, value); }
        }

        public object FilterTag
        {
            get { return GetValue(FilterTagProperty); }
            set { SetValue(FilterTagProperty, value); }
        }

        public int PageSize
        {
            get { return (int)GetValue(PageSizeProperty); }
            set { SetValue(PageSizeProperty, value); }
        }

        /// <summary>
        /// Vuelve a la primera página del filtro actual.
        /// </summary>
        public void Refresh()
        {
            Navegar(PageChanges.First);
        }

        internal void Navegar(PageChanges cambio)
        {
            // Without a contract nothing changes: the list and the label keep their last state.
            IPageControlContract contrato = PageContract ?? DataContext as IPageControlContract;
            if (contrato == null)
                return;

            int total = contrato.GetTotalCount(FilterTag);
            int tamanio = Math.Max(1, PageSize);
            // Ceiling division: 45 records at 20 per page give (45 + 19) / 20 = 3 pages, and 0
            // records still count as one page.
            _totalPaginas = Math.Max(1, (total + tamanio - 1) / tamanio);
            switch (cambio)
            {
                case PageChanges.First: _paginaActual = 1; break;
                case PageChanges.Previous: _paginaActual--; break;
                case PageChanges.Next: _paginaActual++; break;
                case PageChanges.Last: _paginaActual = _totalPaginas; break;
            }
            // The clamp keeps Previous on page 1 and Next on the last page in place, and it pulls
            // the page back into range when the filter now yields fewer pages.
            _paginaActual = Math.Min(Math.Max(1, _paginaActual), _totalPaginas);

            // Page 3 with a size of 20 starts at index 40.
            ICollection<object> registros = contrato.GetRecordsBy((_paginaActual - 1) * tamanio, tamanio, FilterTag);
            // A new collection is assigned instead of refilling the old one, so bindings to
            // ItemsSource see a property change.
            ItemsSource = new ObservableCollection<object>(registros ?? new List<object>());
            MostrarPagina();
        }

        private void MostrarPagina()
        {
            _pagina.Text = string.Format("Página {0} de {1}", _paginaActual, _totalPaginas);
        }

        private Button Boton(string texto, PageChanges cambio)
        {
            Button boton = new Button { Content = texto, MinWidth = 30, Margin = new Thickness(2) };
            boton.Click += (s, e) => Navegar(cambio);
            return boton;
        }
    }

    /// <summary>
    /// PaggingControl que además deja elegir la cantidad de registros por página.
    /// </summary>
    public class AdvancedPaggingControl : PaggingControl
    {
        public AdvancedPaggingControl()
        {
            // The list starts on the current PageSize, 20 by default, which is one of the offered
            // sizes.
            ComboBox tamanios = new ComboBox { ItemsSource = new[] { 10, 20, 50, 100 }, SelectedItem = PageSize, Margin = new Thickness(6, 2, 2, 2) };
            tamanios.SelectionChanged += (s, e) =>
            {
                PageSize = (int)tamanios.SelectedItem;
                // Re-queries the count and the records with the new size.
                Navegar((PageChanges)AdvancedPageChanges.First);
            };
            Panel.Children.Insert(0, new TextBlock { Text = "Registros por página:", VerticalAlignment = VerticalAlignment.Center });
            Panel.Children.Insert(1, tamanios);
        }
    }
}
