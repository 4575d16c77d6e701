/*
 * Provides a WPF popup for building or editing a price list by applying a percentage discount to
 * each product's base price. A constructor loads the rows, either by fetching an existing list by
 * id or by building fresh rows that are immediately discounted, and shows them through a filtered
 * view driven by the search box and the category and supplier combos. Cell edits and the apply
 * button change row prices in memory. Only the save handler persists them, creating the list first
 * when it has no id. It then raises the price-changed and close events for the hosting popup.
 */
namespace PuntoDeVenta
{
    using BaseLibrary;
    using ElleVex.Entities;
    using ElleVex.Modelo;
    using static ElleVex.Modelo.Cache;
    using Wpf.Library;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;

    public sealed partial class ControlEditarListaPreciosByDescuentos : UserControl, IPopupChild, IPopupChildClose
    {
        /// <summary>
        /// Rows bound to the grid. Filtering only hides rows in the view, and discounting and
        /// saving work on the row objects held here.
        /// </summary>
        private List<Precios_ListaPrecios> listaPreciosOriginal;
        /// <summary>
        /// Data-access orchestrator, created in CargarControl and used for loading, discount math
        /// and saving.
        /// </summary>
        private OrquestadorListaPrecios orquestador;
        /// <summary>
        /// Zero means the list has not been stored yet, so the save handler creates it and writes
        /// the new id back here.
        /// </summary>
        private int id_listaPrecios;
        /// <summary>
        /// Must be set before CargarControl runs, because CargarListaOriginal branches on it to
        /// decide whether to fetch by id or build fresh rows.
        /// </summary>
        private bool esNuevaLista;
        private string nombreNuevaLista;
        /// <summary>
        /// Percentage parsed once at construction; it becomes the porcentaje of the list record
        /// created on first save.
        /// </summary>
        private decimal porcentajeInicialStockdot;
        /// <summary>
        /// Listeners added through AddPriceChangedHandler; invoked after a successful save with the
        /// chosen percentage mapped to the saved rows.
        /// </summary>
        private EventHandler<GenericEventArgs<Dictionary<decimal, List<Precios_ListaPrecios>>>> cambioporcentajeInicial;
        /// <summary>
        /// Backing delegate for the DebeCerrar event; raised with true at the end of a save so the
        /// host can close the popup.
        /// </summary>
        private EventHandler<GenericEventArgs<bool>> debeSerCerrado;

        /// <summary>
        /// New-list constructor. The percentage box must be filled before CargarListaNueva, which
        /// reads its text to compute the discounted prices.
        /// </summary>
        public ControlEditarListaPreciosByDescuentos(string nombreLista, string porcentaje)
        {
            this.esNuevaLista = true;
            this.nombreNuevaLista = nombreLista;
            this.porcentajeInicialStockdot = Util.ParseIntelligent(porcentaje);
            this.CargarControl();
            this.SetearPorcentajeInicial(porcentaje);
            this.CargarListaNueva();
        }

        /// <summary>
        /// Existing-list constructor. It loads stored prices and only shows the percentage, without
        /// recomputing any price.
        /// </summary>
        public ControlEditarListaPreciosByDescuentos(int idLista, string nombreLista, string porcentaje)
        {
            this.id_listaPrecios = idLista;
            this.nombreNuevaLista = nombreLista;
            this.porcentajeInicialStockdot = Util.ParseIntelligent(porcentaje);
            this.CargarControl();
            this.SetearPorcentajeInicial(porcentaje);
        }

        /// <summary>
        /// Adds a listener by combining delegates on the private field, so several handlers can be
        /// chained.
        /// </summary>
        public void AddPriceChangedHandler(EventHandler<GenericEventArgs<Dictionary<decimal, List<Precios_ListaPrecios>>>> eventHandler)
        {
            this.cambioporcentajeInicial = (EventHandler<GenericEventArgs<Dictionary<decimal, List<Precios_ListaPrecios>>>>)Delegate.Combine(this.cambioporcentajeInicial, eventHandler);
        }

        public void RemovePriceChangedHandler(EventHandler<GenericEventArgs<Dictionary<decimal, List<Precios_ListaPrecios>>>> eventHandler)
        {
            this.cambioporcentajeInicial = (EventHandler<GenericEventArgs<Dictionary<decimal, List<Precios_ListaPrecios>>>>)Delegate.Remove(this.cambioporcentajeInicial, eventHandler);
        }

        /// <summary>
        /// Replaces commas with dots before parsing, so an input such as "12,5" is read as 12.5;
        /// the box then shows the parsed value.
        /// </summary>
        private void SetearPorcentajeInicial(string numpercentaje)
        {
            decimal numPorcentaje = BaseUtil.Parse(numpercentaje.Replace(',', '.'));

            this.percentageTextBox.Text = numPorcentaje.ToString();
        }

        private void CargarControl()
        {
            // Must run first: the named controls used below are null until the XAML is loaded.
            this.InitializeComponent();
            this.orquestador = new OrquestadorListaPrecios();
            // The grid is bound before the combos get their items. The SelectionChanged refreshes
            // that follow then re-filter the rows that are already loaded.
            this.CargarListaOriginal();

            //importante para aumentar todos los precios.
            this.categoryComboBox.ItemsSource = new OrquestadorCategorias().ListarCategoriasCombo().Valores;
            // Index 0 is selected so each filter starts at its first entry. An entry with id 0
            // disables that filter in FiltrarElementos and CargarListaNueva.
            this.categoryComboBox.SelectedIndex = 0;

            this.supplierComboBox.ItemsSource = new OrquestadorProveedores().ListarProveedoresCombo().Valores;
            this.supplierComboBox.SelectedIndex = 0;

            this.UpdateLayout();
            this.searchTextBox.Focus();

            this.titleTextBlock.Text = ReportResources.StockDotUltimoDolar;
        }

        private void CargarListaOriginal()
        {
            if (this.esNuevaLista)
            {
                this.listaPreciosOriginal = this.DevolverListaPreciosIncicial();

                // The view wraps the same list instance, so edits to the rows are reflected in
                // listaPreciosOriginal.
                this.pricesDataGrid.ItemsSource = new System.Windows.Data.ListCollectionView(this.listaPreciosOriginal) { Filter = this.FiltrarElementos };
            }
            else
            {
                ResultadoOperacionGenerica<List<Precios_ListaPrecios>> resultado = this.orquestador.ObtenerPrecios(this.id_listaPrecios, null);

                // If the fetch is not accepted, the grid stays without a source, and the refresh
                // handlers skip their work because they check for a null ItemsSource.
                if (Util.EvaluarResultadoOperacionSinOk(resultado, Leyendas.ControlEditarListaPrecios_CambiarPreciosEditarLista))
                {
                    this.listaPreciosOriginal = resultado.Valores;
                    this.pricesDataGrid.ItemsSource = new System.Windows.Data.ListCollectionView(this.listaPreciosOriginal) { Filter = this.FiltrarElementos };
                }
            }
        }

        private List<Precios_ListaPrecios> DevolverListaPreciosIncicial()
        {
            return this.orquestador.ObtenerPrecios_ListaPreciosDto();
        }

        /// <summary>
        /// A row passes only if it matches all three filters. The search text is matched, ignoring
        /// case, against the description, the code or the year as text. The category is matched by
        /// description, and the supplier by id. An empty search, or a combo with nothing selected
        /// or id 0, lets every row through that filter.
        /// </summary>
        private bool FiltrarElementos(object o)
        {
            string criterioBuscarTextBox = this.searchTextBox.Text;

            Precios_ListaPrecios precioActual = (Precios_ListaPrecios)o;

            Categoria categoriaSeleccionada = this.categoryComboBox.SelectedItem as Categoria;

            Proveedor proveedorSeleccionado = this.supplierComboBox.SelectedItem as Proveedor;

            if (string.IsNullOrEmpty(criterioBuscarTextBox) ||
                (precioActual.ProductoVO.descripcion != null && precioActual.ProductoVO.descripcion.ToLower().Contains(criterioBuscarTextBox.ToLower())) ||
                (precioActual.ProductoVO.codigo != null && precioActual.ProductoVO.codigo.ToLower().Contains(criterioBuscarTextBox.ToLower())) ||
                (precioActual.ProductoVO.anio.HasValue && precioActual.ProductoVO.anio.ToString().Contains(criterioBuscarTextBox.ToLower())))
            {
                if (categoriaSeleccionada == null || categoriaSeleccionada.id == 0 || (precioActual.ProductoVO.Categoria != null && precioActual.ProductoVO.Categoria.descripcion == categoriaSeleccionada.descripcion))
                {
                    if (proveedorSeleccionado == null || proveedorSeleccionado.id == 0 || (precioActual.ProductoVO.Proveedor != null && precioActual.ProductoVO.Proveedor.id == proveedorSeleccionado.id))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Explicit accessors store handlers in debeSerCerrado, so the save handler can check it
        /// for null and invoke it directly.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar
        {
            add        
            {
                this.debeSerCerrado = (EventHandler<GenericEventArgs<bool>>)Delegate.Combine(this.debeSerCerrado, value);
            }

            remove
            {
                this.debeSerCerrado = (EventHandler<GenericEventArgs<bool>>)Delegate.Remove(this.debeSerCerrado, value);
            }
        }

        #region EVENTOS

        /// <summary>
        /// On Enter, focus moves to the grid and the first visible row is selected, but only when
        /// the filter leaves at least one row.
        /// </summary>
        private void keyUpBuscarPrecios(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e) && this.pricesDataGrid.ItemsSource != null && (this.pricesDataGrid.ItemsSource as ListCollectionView).Count > 0)
            {
                this.UpdateLayout();
                this.pricesDataGrid.Focus();
                Keyboard.Focus(this.pricesDataGrid);
                this.pricesDataGrid.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Refreshing the view re-runs FiltrarElementos for every row after each text change.
        /// </summary>
        private void KeyUpTextoBuscarPrecios(object sender, TextChangedEventArgs e)
        {

            if (this.pricesDataGrid.ItemsSource != null)
            {
                ((System.Windows.Data.ListCollectionView)this.pricesDataGrid.ItemsSource).Refresh();
            }
        }

        private void CategoriasSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.pricesDataGrid.ItemsSource != null) ((System.Windows.Data.ListCollectionView)this.pricesDataGrid.ItemsSource).Refresh();
        }

        private void ComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.pricesDataGrid.ItemsSource != null)
            {
                ((System.Windows.Data.ListCollectionView)this.pricesDataGrid.ItemsSource).Refresh();
            }
        }

        /// <summary>
        /// Save handler. It validates the rows and creates the list if needed, then saves the
        /// prices and asks whether to update the list percentage. It notifies the listeners and
        /// publishes to branches, then requests closing. Any exception is passed to
        /// Util.HandleException, and the close event is then not raised.
        /// </summary>
        private void ClickAumentarPorcentajeLista(object sender, RoutedEventArgs e)
        {
            try
            {
                decimal porcentajeADestinoAumentar = Util.Parse(this.percentageTextBox.Text);

                this.percentageTextBox.Text = porcentajeADestinoAumentar.ToString();

                // Percentages above 100 would turn the discount into a negative price, so the save
                // stops with a warning.
                if (porcentajeADestinoAumentar > 100)
                {
                    Util.ShowWarning(Leyendas.TituloAltoPorcentajeIncremento, Leyendas.MensajeAltoPorcentajeIncremento);

                    return;
                }

                // Takes the full underlying list rather than only the visible rows, so
                // filtered-out rows are saved too.
                List<Precios_ListaPrecios> listaCollecion = this.pricesDataGrid.ItemsSource as ListCollectionView != null ? (this.pricesDataGrid.ItemsSource as ListCollectionView).SourceCollection as List<Precios_ListaPrecios> : null;

                // Any negative price aborts the whole save through the catch below, before
                // anything is stored.
                if (listaCollecion.Where(o => o.precio < 0).FirstOrDefault() != null)
                {
                    throw new ApplicationException(Leyendas.ControlEditarListaPrecios_ActualizarPreciosConPrecioEnNegativo);
                }

                ResultadoOperacion resultado = new ResultadoOperacion(string.Empty);

                // Only asked when full-list publishing and branches are both configured; a yes
                // makes the save produce a branch update.
                bool publicarXmlActualizaciones = false;
                // en caso de haber sucursales se pregunta que tipo de actualizacion de precios se va a hacer 

                if (Configuraciones.PublicarListaPreciosCompleta && ElleVex.Modelo.Sucursales.Habilitado)
                {
                    //Se pregunta si la aplicación tiene Sucursales. En caso de tenerlas voy a 
                    //preguntar si realmente quiero que se le envie una actualizacion a cada una de las sucursales.
                    //ya que esta opcion implica que se envien todos los articulos a la sucursal de vuelta.

                    if (Util.ShowQuestion(Leyendas.MensajeEnviarArticulosSucursales, Leyendas.TituloEnviarArticulosSucursales))
                    {
                        publicarXmlActualizaciones = true;
                    }
                }

                decimal dolarSeleccionado;

                // A list with no id is inserted first, with type 1 and the percentage captured at
                // construction. Its id is then read back from the entity so the prices can be
                // attached to it. After this, id_listaPrecios is non-zero, so a repeated save does
                // not create another list.
                if (this.id_listaPrecios == 0)
                {
                    ListaPrecios nuevaListaPrecio = new ListaPrecios()
                    {
                        nombre = this.nombreNuevaLista,
                        porcentaje = this.porcentajeInicialStockdot,
                        idTipoLista = 1,
                    };

                    this.orquestador.GuardarListaPrecios(nuevaListaPrecio, null);

                    this.id_listaPrecios = nuevaListaPrecio.id;
                }

                resultado = this.orquestador.GuardarPrecios(listaCollecion, (bool)publicarXmlActualizaciones, this.id_listaPrecios);

                // After saving, DeshacerCambios is called on each row, and the changed flags are
                // cleared further below.
                foreach (Precios_ListaPrecios precio in listaCollecion)
                {
                    precio.DeshacerCambios();
                }

                // The percentage is parsed again here, and the same value keys the dictionary sent
                // to listeners.
                dolarSeleccionado = Util.Parse(this.percentageTextBox.Text);
                this.percentageTextBox.Text = dolarSeleccionado.ToString();

                if (dolarSeleccionado > 0)
                {
                    // Updating the stored list percentage is offered unless the
                    // NoActualizarListasPrecios setting equals the "yes" term, compared in lower
                    // case.
                    if (string.IsNullOrEmpty(Configuraciones.NoActualizarListasPrecios) || Configuraciones.NoActualizarListasPrecios.ToLower() != Leyendas.NoActualizarListasPreciosTerminoBooleano_YES)
                    {
                        if (Util.ShowQuestion(Leyendas.MensajeCambiarPreciosEnOtrasListas, Leyendas.TituloCambiarPreciosEnOtrasListas))
                        {
                            this.orquestador.ActualizarPorcentajeLista(this.id_listaPrecios, dolarSeleccionado);
                        }
                    }
                }

                if (this.cambioporcentajeInicial != null)
                {
                    Dictionary<decimal, List<Precios_ListaPrecios>> hshPorcentajesListaPrecios = new Dictionary<decimal, List<Precios_ListaPrecios>>();

                    // Holds exactly one entry: the percentage mapped to every saved row.
                    hshPorcentajesListaPrecios.Add(dolarSeleccionado, listaCollecion);

                    this.cambioporcentajeInicial(this, new GenericEventArgs<Dictionary<decimal, List<Precios_ListaPrecios>>>(hshPorcentajesListaPrecios));
                }

                this.listaPreciosOriginal.ForEach(o => o.changed = false);

                // Called before the close event so that the modal publish dialog, if shown,
                // finishes first.
                this.ProcesarMensajeElleVex(resultado);

                if (this.debeSerCerrado != null)
                {
                    this.debeSerCerrado(this, new GenericEventArgs<bool>(true));
                }
            }
            catch (Exception eee)
            {
                Util.HandleException(eee);
            }
        }

        private void ProcesarMensajeElleVex(ResultadoOperacion resultado)
        {
            try
            {
                // Publishing happens only with branches enabled, a non-empty branch XML in the
                // result, and extended security off.
                if (ElleVex.Modelo.Sucursales.Habilitado && !string.IsNullOrEmpty(resultado.XmlSucursales) && !Configuraciones.UsaSeguridadExtendida)
                {
                    string xmlFile = Archivo.PATH_CONTROL_RENBEVEX_TELLETRA + resources.PUBLICACION_data;

                    // AppendAllText adds the XML to whatever the file already holds, and the
                    // publish control is then given that file path.
                    System.IO.File.AppendAllText(xmlFile, resultado.XmlSucursales);

                    ControlPublicarCambiosSucursales publicarCambiosControl = new ControlPublicarCambiosSucursales(xmlFile, false);

                    ((Window)Util.CrearPopup(Leyendas.ControlEditarArticulos_PublicarCambiosSQL, 420, 400, publicarCambiosControl, false, false)).ShowDialog();
                }
            }
            catch (Exception eee)
            {
                Util.HandleException(eee);
            }
        }

        /// <summary>
        /// Turns an edited cell into a row price. For the margen column the entered number is used
        /// as the price itself. For any other column it is taken as a discount and passed, with the
        /// product's base price, to ObtenerPrecioPorDescuento.
        /// </summary>
        private void CellEditEndingEvent(object sender, Microsoft.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            try
            {
                Precios_ListaPrecios precioListaPrecio = this.pricesDataGrid.ItemContainerGenerator.ItemFromContainer(e.Row) as Precios_ListaPrecios;

                decimal valorIngresado;

                // The "%" sign is removed before parsing. Text that is not a number, or a negative
                // value, sets the price to 0 and returns without marking the row changed.
                if (!decimal.TryParse((e.EditingElement as TextBox).Text.Replace("%", string.Empty).Trim(), out valorIngresado) || valorIngresado < 0)
                {
                    precioListaPrecio.precio = 0;
                    return;
                }

                if (e.Column.SortMemberPath != Precios_ListaPrecios.Descripcion_Conceptos.margen.ToString())
                {
                    precioListaPrecio.precio = orquestador.ObtenerPrecioPorDescuento(precioListaPrecio.ProductoVO.precio, valorIngresado);
                }
                else
                {
                    precioListaPrecio.precio = valorIngresado;
                }

                // Marks the row as edited; the flag is cleared again after a successful save.
                precioListaPrecio.changed = true;
            }
            catch (Exception ee)
            {
                Util.HandleException(ee);
            }
        }

        /// <summary>
        /// On losing focus, non-empty text that is not a decimal is cleared with a warning, while
        /// empty text is left as it is.
        /// </summary>
        private void porcentajeAumentarStockDotLost(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.percentageTextBox.Text) && !Util.EsDecimal(this.percentageTextBox.Text))
            {
                Util.ShowWarning(Leyendas.TituloValorNecesarioPorcentaje, Leyendas.MensajeValorNecesarioPorcentaje);
                this.percentageTextBox.Text = string.Empty;
            }
        }

        /// <summary>
        /// Applies the percentage as a discount to the rows that match the selected category and
        /// supplier, compared here by id. Each matching price becomes base minus base times
        /// percentage over 100. For example, a base of 200 at 15 percent gives 200 - 30 = 170.
        /// </summary>
        private void CargarListaNueva()
        {
            int porcentajeBase = 100;

            decimal dolarIngresado = Util.Parse(this.percentageTextBox.Text);
            this.percentageTextBox.Text = dolarIngresado.ToString();

            string redondeoLista = Configuraciones.redondeoListaPrecios;


            if (dolarIngresado > 100)
            {
                Util.ShowWarning(Leyendas.TituloAltoPorcentajeIncremento, Leyendas.MensajeAltoPorcentajeIncremento);
                return;
            }
            List<Precios_ListaPrecios> listaPrecios = this.listaPreciosOriginal;

            Categoria categoriaSeleccionada = this.categoryComboBox.SelectedItem as Categoria;

            Proveedor proveedorSeleccionado = this.supplierComboBox.SelectedItem as Proveedor;

            if (categoriaSeleccionada != null && categoriaSeleccionada.id > 0)
            {
                listaPrecios = listaPrecios.Where(o => o.ProductoVO.Categoria != null && o.ProductoVO.Categoria.id == categoriaSeleccionada.id).ToList();
            }

            if (proveedorSeleccionado != null && proveedorSeleccionado.id > 0)
            {
                listaPrecios = listaPrecios.Where(o => o.ProductoVO.Proveedor != null && o.ProductoVO.Proveedor.id == proveedorSeleccionado.id).ToList();
            }

            int cantidad = listaPrecios.Count;

            // The user confirms the number of affected rows, and a second confirmation follows
            // when there are 100 or more.
            if (!Util.ShowQuestion(Leyendas.TitleConfirmarGuardarNuevaListaPrecios, string.Format(Leyendas.MensajeConfirmacionActualizarPrecios, cantidad)))
            {
                return;
            }

            if (cantidad >= 100 && !Util.ShowQuestion(Leyendas.TitleConfirmarGuardarNuevaListaPrecios, Leyendas.MensajeConfirmarCantidadArticulosAActualizar + cantidad.ToString()))
            {
                return;
            }

            // A 100 percent discount zeroes the prices, leaves the rows unmarked and returns
            // without rebinding the grid.
            if (dolarIngresado == 100)
            {
                listaPrecios.ForEach(o => o.precio = 0);
                listaPrecios.ForEach(o => o.changed = false);
                listaPrecios.ForEach(o => o.margen = null);
                return;
            }
            listaPrecios.ForEach(o => o.changed = true);

            foreach (Precios_ListaPrecios precio in listaPrecios)
            {
                // Rows whose product has no base price keep their current price.
                if (precio.ProductoVO.precio != null)
                {
                    precio.precio = precio.ProductoVO.precio.Value - ((precio.ProductoVO.precio.Value * dolarIngresado) / porcentajeBase);

                    // The absolute value is taken after the subtraction.
                    precio.precio = Math.Abs(precio.precio);

                    // Rounding is skipped when the configured mode equals the "do not round" term.
                    if (redondeoLista != Leyendas.NoAplicarARedondeoListaPrecios)
                    {
                        precio.precio = this.redondear(redondeoLista, precio.precio);
                    }

                    precio.margen = null;
                    precio.changed = true;
                }
            }

            // The source is cleared first so that the grid fully rebinds to the full list,
            // unfiltered by category or supplier, with the new prices.
            this.pricesDataGrid.ItemsSource = null;
            this.pricesDataGrid.ItemsSource = new System.Windows.Data.ListCollectionView(this.listaPreciosOriginal)
            {
                Filter = this.FiltrarElementos
            };
        }

        /// <summary>
        /// The 10-peso and 5-peso settings take precedence over the list's own mode. Decimal
        /// Math.Round rounds to even by default: in 10-peso mode 173 becomes 170 and 175 becomes
        /// 180, but 165 becomes 160. In 5-peso mode, 172 becomes 5 * round(34.4) = 170.
        /// </summary>
        private decimal redondear(string redondeoLista, decimal valorAredondear)
        {
            if (Configuraciones.Redondeo10Pesos)
            {
                return (decimal)(10 * Math.Round(valorAredondear / 10));
            }
            else if (Configuraciones.Redondeo5Pesos)
            {
                return (decimal)(5 * Math.Round(valorAredondear / 5));
            }
            else if (redondeoLista == Leyendas.RedondearListaPreciosHasta50CentavosOecho)
            {
                // The matching mode rounds to a whole number; any other mode keeps one decimal, so
                // 12.34 becomes 12.3.
                return Math.Round(valorAredondear);
            }
            else
            {
                return Math.Round(valorAredondear, 1);
            }
        }

        /// <summary>
        /// Recomputes the prices with the current percentage and filters, then moves focus to the
        /// save button.
        /// </summary>
        private void ClickAplicarDescuentoLista(object sender, RoutedEventArgs e)
        {
            this.CargarListaNueva();
            this.saveButton.Focus();
        }

        private void keyUpActualizarPorcentajes(object sender, RoutedEventArgs e)
        {
            try
            {
                this.percentageTextBox.Focus();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Enter in a combo moves focus to the apply button; UpdateLayout runs first so the button
        /// can take focus.
        /// </summary>
        private void ComboBoxKeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                this.UpdateLayout();
                this.applyButton.Focus();
            }
        }

        #endregion
    }
}
