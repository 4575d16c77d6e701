/*
 * Edits the prices of one price list: a new list given by name and margin, or an existing list
 * given by id. The rows are held in _precios and shown through a filtered ListCollectionView.
 * Search text, category and supplier only refresh that view. CalcularMargenes sets the price of
 * each row that passes the category and supplier filters to cost plus the margin percentage, with
 * optional rounding. Saving first creates the list if needed, then stores the prices and may
 * update the margin of assigned lists. It then raises the prices event, may open the branch
 * publishing popup, and finally raises DebeCerrar. Both events keep their handlers in fields that
 * are updated with compare-and-swap loops.
 */
using ElleVex.Entities;
using ElleVex.Modelo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using Wpf.Library;
using System.Data.Objects.DataClasses;
using ElleVex.Entities.ValueObjects;
using BaseLibrary;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlEditarListaPrecios.xaml
    /// </summary>
    public sealed partial class ControlEditarListaPrecios : UserControl, IPopupChild, IPopupChildClose
    {
        /// <summary>
        /// Always the full set of rows. Filtering happens in the view over it, so saving and margin
        /// calculation reach every row, including ones hidden by the search.
        /// </summary>
        List<Precios_ListaPrecios> _precios = null;
        OrquestadorListaPrecios _ord;
        /// <summary>
        /// Zero means the list does not exist yet. Saving creates it and stores the new id here, so
        /// a second save in the same control updates that list instead of creating another.
        /// </summary>
        int _idListaParaModificar = 0;
        /// <summary>
        /// Set only by the new-list constructor. ActualizarPecios uses it to choose between blank
        /// template rows and the stored prices of _idListaParaModificar.
        /// </summary>
        bool _debeCrearLista = false;
        string _nombreNuevaLista =  null;
        decimal _margenNuevaLista = 0;

        /// <summary>
        /// New-list path: after loading, it applies the given margin to all template rows straight
        /// away, subject to the confirmation prompts in CalcularMargenes.
        /// </summary>
        public ControlEditarListaPrecios(string nombreListaNueva, string margenNuevaLista)
        {
            _debeCrearLista = true;
            _nombreNuevaLista = nombreListaNueva;
            // This parsed value is what a newly created ListaPrecios record gets as porcentaje.
            // The text box is filled separately by IngresarMargen.
            _margenNuevaLista = Util.ParseIntelligent (margenNuevaLista);

            Inicializar();

            IngresarMargen(margenNuevaLista);
            CalcularMargenes();
        }

        /// <summary>
        /// Existing-list path: the stored prices are shown unchanged, and the margin is only placed
        /// in the box for the user to apply.
        /// </summary>
        public ControlEditarListaPrecios(int idListaParaModificar, string nombreListaNueva, string margenNuevaLista)
        {
            _idListaParaModificar = idListaParaModificar;
            _nombreNuevaLista = nombreListaNueva;
            _margenNuevaLista = Util.ParseIntelligent(margenNuevaLista);

            Inicializar();

            this.IngresarMargen(margenNuevaLista);
        }

        /// <summary>
        /// InitializeComponent must come before any named control is used, and _ord must exist
        /// before ActualizarPecios calls it. The filter tolerates the combos being empty at that
        /// point, because a null SelectedItem passes.
        /// </summary>
        private void Inicializar()
        {
            InitializeComponent();

            _ord = new OrquestadorListaPrecios();

            ActualizarPecios();

            CategoryCombo.ItemsSource = new OrquestadorCategorias().ListarCategoriasCombo().Valores;
            CategoryCombo.SelectedIndex = 0;

            SupplierCombo.ItemsSource = new OrquestadorProveedores().ListarProveedoresCombo().Valores;
            SupplierCombo.SelectedIndex = 0;

            this.UpdateLayout();
            SearchBox.Focus();

            TitleText.Text = ReportResources.AgregarPorNombreCodigo;
        }

        private void IngresarMargen(string margenNuevaLista)
        {
            // Commas become dots before parsing, so "12,5" and "12.5" reach BaseUtil.Parse as the
            // same text.
            decimal margen = BaseUtil.Parse(margenNuevaLista.Replace(',', '.'));
            PercentageBox.Text = margen.ToString();
        }

        /// <summary>
        /// Handlers added through AddPricesChanged. After a successful save it is invoked with a
        /// one-entry dictionary that maps the saved margin to the full price list.
        /// </summary>
        EventHandler<GenericEventArgs<Dictionary<decimal, List<Precios_ListaPrecios>>>> _EditarListaPreciosCompleta;

        public void AddPricesChanged(EventHandler<GenericEventArgs<Dictionary<decimal, List<Precios_ListaPrecios>>>> evento)
        {
            // Lock-free add. Delegates are immutable, so += builds a new combined delegate.
            // CompareExchange stores it only if the field still holds the snapshot; otherwise it
            // returns the newer value and the loop retries from it.
            EventHandler<GenericEventArgs<Dictionary<decimal, List<Precios_ListaPrecios>>>> eventoCopy = _EditarListaPreciosCompleta;

            EventHandler<GenericEventArgs<Dictionary<decimal, List<Precios_ListaPrecios>>>> eventoNuevo;

            do
            {
                eventoNuevo = eventoCopy;
                eventoNuevo += evento;

                eventoCopy = System.Threading.Interlocked.CompareExchange<EventHandler<GenericEventArgs<Dictionary<decimal, List<Precios_ListaPrecios>>>>>(ref this._EditarListaPreciosCompleta, eventoNuevo, eventoCopy);

            } while (eventoCopy != eventoNuevo);
        }

        /// <summary>
        /// Same retry loop as AddPricesChanged, removing instead. Removing a handler that was never
        /// added leaves the combined delegate as it was.
        /// </summary>
        public void RemovePricesChanged(EventHandler<GenericEventArgs<Dictionary<decimal, List<Precios_ListaPrecios>>>> evento)
        {
            EventHandler<GenericEventArgs<Dictionary<decimal, List<Precios_ListaPrecios>>>> eventoCopy = _EditarListaPreciosCompleta;

            EventHandler<GenericEventArgs<Dictionary<decimal, List<Precios_ListaPrecios>>>> eventoNuevo;

            do
            {
                eventoNuevo = eventoCopy;
                eventoNuevo -= evento;

                eventoCopy = System.Threading.Interlocked.CompareExchange<EventHandler<GenericEventArgs<Dictionary<decimal, List<Precios_ListaPrecios>>>>>(ref this._EditarListaPreciosCompleta, eventoNuevo, eventoCopy);

            } while (eventoCopy != eventoNuevo);
        }

        EventHandler<GenericEventArgs<bool>> _debeCerrarControl = null;

        /// <summary>
        /// Raised with true only at the end of a save that did not throw, so the host can close the
        /// popup.
        /// </summary>
        public event System.EventHandler<GenericEventArgs<bool>> DebeCerrar
        {
            add
            {
                EventHandler<GenericEventArgs<bool>> evento = this._debeCerrarControl;

                EventHandler<GenericEventArgs<bool>> eventoNew;

                do
                {
                    eventoNew = evento;
                    eventoNew += value;

                    evento = System.Threading.Interlocked.CompareExchange<EventHandler<GenericEventArgs<bool>>>(ref this._debeCerrarControl, eventoNew, evento);

                } while (evento != eventoNew);
            }

            remove
            {
                EventHandler<GenericEventArgs<bool>> evento = this._debeCerrarControl;

                EventHandler<GenericEventArgs<bool>> eventoNew;

                do
                {
                    eventoNew = evento;
                    eventoNew -= value;

                    evento = System.Threading.Interlocked.CompareExchange<EventHandler<GenericEventArgs<bool>>>(ref this._debeCerrarControl, eventoNew, evento);

                } while (evento != eventoNew);
            }
        }

        /// <summary>
        /// If loading an existing list fails the result check, _precios and the grid source stay
        /// unset. The refresh handlers and the Enter handler check for a null ItemsSource for this
        /// reason.
        /// </summary>
        private void ActualizarPecios()
        {
            if (_debeCrearLista)
            {
                _precios = ObtenerLabels();

                PricesGrid.ItemsSource = new ListCollectionView(_precios) { Filter = FiltroCodigoDesc };
            }
            else
            {
                ResultadoOperacionGenerica<List<Precios_ListaPrecios>> respuesta = _ord.ObtenerPrecios(_idListaParaModificar, null);

                if (Util.EvaluarResultadoOperacionSinOk(respuesta, Mensajes.NoSeObtuvieronPrecios))
                {
                    _precios = respuesta.Valores;

                    PricesGrid.ItemsSource = new ListCollectionView(_precios) { Filter = FiltroCodigoDesc };
                }
            }
        }
       
        private List<Precios_ListaPrecios> ObtenerLabels()
        {
            return _ord.ObtenerPrecios_ListaPrecios();
        }

        /// <summary>
        /// A row passes only if all three tests hold. The search text must be empty or found,
        /// case-insensitively, in the description or code: "ab" matches code "XAB1". The category
        /// must be unset, id 0, or the product's category. The supplier must likewise be unset, id
        /// 0, or the product's supplier.
        /// </summary>
        private bool FiltroCodigoDesc(object o)
        {
            string patron = SearchBox.Text;
            Precios_ListaPrecios listaPrecio = (Precios_ListaPrecios)o;
            Categoria categoria = CategoryCombo.SelectedItem as Categoria;
            Proveedor proveedor = SupplierCombo.SelectedItem as Proveedor;

            if (string.IsNullOrEmpty(patron) ||
                ((listaPrecio.ProductoVO.descripcion != null && listaPrecio.ProductoVO.descripcion.ToLower().Contains(patron.ToLower())) ||
                (listaPrecio.ProductoVO.codigo != null && listaPrecio.ProductoVO.codigo.ToLower().Contains(patron.ToLower()))))
            {
                if (categoria == null || categoria.id == 0 || (listaPrecio.ProductoVO.Categoria != null && listaPrecio.ProductoVO.Categoria.id == categoria.id))
                {
                    if (proveedor == null || proveedor.id == 0 || (listaPrecio.ProductoVO.Proveedor != null && listaPrecio.ProductoVO.Proveedor.id == proveedor.id))
                    {
                        return true;
                    }
                }                
            }
            
            return false;
        }

        /// <summary>
        /// Enter in the search box moves keyboard focus to the first visible row, but only when the
        /// filter leaves at least one row.
        /// </summary>
        private void AutoCompleteMesita_KeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter (e) &&
                PricesGrid.ItemsSource != null &&
                ((ListCollectionView)PricesGrid.ItemsSource).Count > 0)
            {
                this.UpdateLayout();
                PricesGrid.Focus();
                Keyboard.Focus(PricesGrid);
                PricesGrid.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Every filter input only re-runs FiltroCodigoDesc over the existing view; no data is
        /// reloaded.
        /// </summary>
        private void txtPatron_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (PricesGrid.ItemsSource != null)
                ((ListCollectionView)PricesGrid.ItemsSource).Refresh();
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PricesGrid.ItemsSource != null)
                ((ListCollectionView)PricesGrid.ItemsSource).Refresh();
        }

        private void ComboBox_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            if (PricesGrid.ItemsSource != null)
                ((ListCollectionView)PricesGrid.ItemsSource).Refresh();
        }

        private void BtnGuardarListaPrecios_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Takes the rows behind the view, which is _precios itself, so hidden rows are
                // saved too.
                List<Precios_ListaPrecios> precios = ((ListCollectionView)PricesGrid.ItemsSource).SourceCollection as List<Precios_ListaPrecios>;

                // A single negative price aborts the whole save through the exception, before
                // anything is written.
                Precios_ListaPrecios productoSinPrecio = precios.Where(q => q.precio < 0).FirstOrDefault();

                if (productoSinPrecio != null)
                    throw new ApplicationException(Mensajes.NoPuedeGuardarListaConPreciosCero);

                ResultadoOperacion respuesta = new ResultadoOperacion(string.Empty);

                bool desdesucursalcentral = false;

                // The central-branch question is asked only when both settings are on, because of
                // the short-circuit.
                if (ElleVex.Modelo.Cache.Configuraciones.PublicarListaPreciosCompleta &&
                   ElleVex.Modelo.Sucursales.Habilitado &&
                   Util.ShowQuestion(Mensajes.DeseaDesdeSucursalCentral, Mensajes.Advertencia))
                {
                    desdesucursalcentral = true;
                }

                // The list record is saved first so that its id, read back from listaPrecios, can
                // be passed to GuardarPrecios.
                if (_idListaParaModificar == 0)
                {
                    ListaPrecios listaPrecios = new ListaPrecios();

                    listaPrecios.nombre = _nombreNuevaLista;
                    listaPrecios.porcentaje = _margenNuevaLista;
                    listaPrecios.idTipoLista = (int)eTipoLista.Mostrador;

                    _ord.GuardarListaPrecios(listaPrecios, null);
                    _idListaParaModificar = listaPrecios.id;
                }

                respuesta = _ord.GuardarPrecios(precios, desdesucursalcentral, _idListaParaModificar);

                foreach (var item in precios)
                {
                    GlobalEntities.DeshacerCambios(item);
                }

                //actualizo el margen

                decimal margenAGuardar = Math.Abs(Util.Parse(PercentageBox.Text));
                // A negative margin is stored as positive: "-15" is saved and shown as 15.
                PercentageBox.Text = margenAGuardar.ToString();

                // A zero margin skips the assigned-list update. Otherwise the user is asked unless
                // NoActualizarListasPrecios is "true", compared case-insensitively.
                if (margenAGuardar > 0)
                {
                    if (string.IsNullOrEmpty(ElleVex.Modelo.Cache.Configuraciones.NoActualizarListasPrecios) ||
                        ElleVex.Modelo.Cache.Configuraciones.NoActualizarListasPrecios.ToLower() != "true")
                    {
                        if (Util.ShowQuestion(Mensajes.DeseaActualizarMargenEnListasAsignada, Mensajes.Atencion))
                        {
                            _ord.ActualizarPorcentajeLista(_idListaParaModificar, margenAGuardar);
                        }
                    }
                }

                if (_EditarListaPreciosCompleta != null)
                {
                    Dictionary<decimal, List<Precios_ListaPrecios>> o = new Dictionary<decimal, List<Precios_ListaPrecios>>();

                    o.Add(margenAGuardar, precios);
                    _EditarListaPreciosCompleta(this, new GenericEventArgs<Dictionary<decimal, List<Precios_ListaPrecios>>>(o));
                }

                // The changed flags are cleared only after the event has been raised, so
                // subscribers can still see which rows were edited.
                this._precios.ForEach(q => q.changed = false);

                this.ImprimirOperacionSucursales(respuesta);

                if (_debeCerrarControl != null)
                    _debeCerrarControl(this, new GenericEventArgs<bool>(true));
            }
            catch (Exception exc)
            {
                Util.HandleException(exc);
            }
        }

        /// <summary>
        /// Runs only when branches are enabled, the save returned branch XML and extended security
        /// is off. The XML is appended to a file in the working directory and then shown in a modal
        /// publishing popup. Errors are handled here, so the save still goes on to raise
        /// DebeCerrar.
        /// </summary>
        private void ImprimirOperacionSucursales(ResultadoOperacion r)
        {
            try
            {
                if (ElleVex.Modelo.Sucursales.Habilitado &&
                    !string.IsNullOrEmpty(r.XmlSucursales) &&
                    !ElleVex.Modelo.Cache.Configuraciones.UsaSeguridadExtendida)
                {
                    string direcArchivo = @"SerializacionOperacion.xml";

                    System.IO.File.AppendAllText(direcArchivo, r.XmlSucursales);

                    ControlPublicarCambiosSucursales ctrl =
                        new ControlPublicarCambiosSucursales(direcArchivo, false);

                    Window w = Util.CrearPopup("Operacion sucursales", 420, 400, ctrl, false, false);

                    w.ShowDialog();
                }
            }
            catch (Exception exc)
            {
                Util.HandleException(exc);
            }
        }

        /// <summary>
        /// The row item is found from its container. The currency symbol is removed from the typed
        /// text before parsing.
        /// </summary>
        private void apDataGridPrecios_CellEditEnding(object sender, Microsoft.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            try
            {
                Precios_ListaPrecios precioSelecc = this.PricesGrid.ItemContainerGenerator.ItemFromContainer(e.Row) as Precios_ListaPrecios;

                decimal precioNuevo;

                // Text that cannot be parsed, or a negative value, sets the price to 0 and returns
                // before changed is set.
                if (!Decimal.TryParse((e.EditingElement as TextBox).Text.Replace(ReportResources.SimboloMoneda, string.Empty).Trim(), out precioNuevo) || precioNuevo < 0)
                {
                    precioSelecc.precio = 0;
                    return;
                }
                else
                {
                    // Any column other than "precio" takes the value as a margin, which is turned
                    // into a price from the product's average cost.
                    if (e.Column.SortMemberPath != "precio")
                    {
                        precioSelecc.precio = _ord.ObtenerPrecioPorMargenDeCosto(precioSelecc.ProductoVO.costoPromedio, precioNuevo);
                    }
                    else
                    {
                        precioSelecc.precio = precioNuevo;
                    }
                }

                precioSelecc.changed = true;
            }
            catch (Exception exc)
            {
                Util.HandleException(exc);
            }
        }

        private void txtMargen_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(PercentageBox.Text) && !Util.EsDecimal(PercentageBox.Text))
            {
                Util.ShowWarning(Mensajes.DebeIngresarMargen, Mensajes.Validaciones);
                PercentageBox.Text = string.Empty;
                return;
            }
        }

        /// <summary>
        /// Filters only by category and supplier, not by search text, so hidden rows can be
        /// repriced. The user confirms once, and a second time when 100 or more rows are affected.
        /// Example: cost 200 and margin 30 give 200 × 30 / 100 + 200 = 260. Rows without an average
        /// cost are skipped, and each repriced row loses its discount and is marked changed.
        /// </summary>
        private void CalcularMargenes()
        {
            const int PORCIENTO = 100;

            decimal margen = Math.Abs(Util.Parse(PercentageBox.Text));
            PercentageBox.Text = margen.ToString();

            string configRedondeo = ElleVex.Modelo.Cache.Configuraciones.redondeoListaPrecios;

            List<Precios_ListaPrecios> precios = this._precios;

            Categoria cat = CategoryCombo.SelectedItem as Categoria;
            Proveedor prov = SupplierCombo.SelectedItem as Proveedor;

            if (cat != null && cat.id > 0)
            {
                precios = precios.Where(q => q.ProductoVO.Categoria != null && q.ProductoVO.Categoria.id == cat.id).ToList();
            }

            if (prov != null && prov.id > 0)
            {
                precios = precios.Where(q => q.ProductoVO.Proveedor != null && q.ProductoVO.Proveedor.id == prov.id).ToList();
            }

            int cantidadDePreciosAActualizar = precios.Count;

            if (!Util.ShowQuestion(Mensajes.DeseaCalcularPreciosMasMargen, string.Format(Mensajes.Items, cantidadDePreciosAActualizar)))
            {
                return;
            }

            if (cantidadDePreciosAActualizar >= 100)
            {
                if (!Util.ShowQuestion(Mensajes.DeseaCalcularPreciosMasMargen, Mensajes.RecomendableUsarFiltros + cantidadDePreciosAActualizar.ToString()))
                {
                    return;
                }
            }

            foreach (Precios_ListaPrecios precio in precios)
            {
                if (precio.ProductoVO.costoPromedio == null)
                    continue;

                precio.margen = margen;

                precio.precio = 0;

                precio.precio = Math.Abs(((decimal)(precio.ProductoVO.costoPromedio * margen) / PORCIENTO) + (decimal)precio.ProductoVO.costoPromedio);

                if (configRedondeo != Mensajes.NoRedondear)
                {
                    precio.precio = Redondear(configRedondeo, precio.precio);
                }

                precio.descuento = null;
                precio.changed = true;
            }

            // A new view over the full _precios is bound so the grid shows the new prices and the
            // current filter is applied again.
            PricesGrid.ItemsSource = null;
            PricesGrid.ItemsSource = new ListCollectionView(_precios) { Filter = FiltroCodigoDesc };
        }

        /// <summary>
        /// The 10-unit setting wins over the 5-unit one, and either one replaces the tipoRedondeo
        /// choice. Math.Round uses banker's rounding: 263 becomes 260, but 125 → 12.5 → 12 → 120
        /// rather than 130. With 5-unit rounding, 263 → 52.6 → 53 → 265. Otherwise RedondearDecimal
        /// rounds to whole units and any other value keeps one decimal, so 259.47 becomes 259.5.
        /// </summary>
        private decimal Redondear(string tipoRedondeo, decimal precio)
        {
            if (ElleVex.Modelo.Cache.Configuraciones.Redondeo10Pesos)
            {
                return 10 * (int)Math.Round((precio / 10));
            }
            else
            {
                if (ElleVex.Modelo.Cache.Configuraciones.Redondeo5Pesos)
                {
                    return 5 * (int)Math.Round((precio / 5));
                }
            }

            if (tipoRedondeo == Mensajes.RedondearDecimal)
            {
                return Math.Round(precio);
            }

            return Math.Round(precio, 1);
        }

        /// <summary>
        /// Applies the margin, then moves focus to Save so the next step is saving.
        /// </summary>
        private void BtnPorcentajeGanancia_Click(object sender, RoutedEventArgs e)
        {
            CalcularMargenes();
            SaveButton.Focus();
        }

        private void txtMargen_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.PercentageBox.Focus();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Enter in the margin box only moves focus to the apply button. It does not recalculate
        /// the prices.
        /// </summary>
        private void txtMargen_KeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                this.ApplyButton.Focus();
            }
        }
    }
}
