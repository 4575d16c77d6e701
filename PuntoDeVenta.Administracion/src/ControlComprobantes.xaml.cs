/*
 * Lists card payment receipts not yet marked as collected, one row per batch, card and day, and
 * lets the user tick a single batch, keep a running total and open a popup that processes the card
 * collection for it. A second tab searches past card collections. The constructor creates the
 * orchestrators before Inicializar runs, and CargarTarjetas must run before FiltrarComprobantes
 * because the filter reads the card combo's selected item. The grid rows, the selected batch
 * numbers and a one-shot flag are shared by the check box, filter and popup handlers. Each popup
 * that closes through RecaudoTarjeta_DebeCerrar clears the selection, resets the total and reloads
 * the grid.
 */
#region UsingDirectives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ElleVex.Entities.ValueObjects;
using Wpf.Library;
using ElleVex.Modelo;
using ElleVex.Entities;
using BaseLibrary;

#endregion

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlComprobantes.xaml
    /// </summary>
    public partial class ControlComprobantes : UserControl, IPopupChild, IPopupVideo
    {
        private OrquestadorPagos OrquestadorPago;
        private OrquestadorFacturacion OrquestadorFacturacion;
        private OrquestadorTarjeta OrquestadorTarjeta;
        /// <summary>
        /// Rows currently bound to ReceiptsGrid, replaced whenever FiltrarComprobantes runs.
        /// </summary>
        private IList<PagoVO> _pagos = new List<PagoVO>();
        /// <summary>
        /// Lote_Checked adds a batch number only while this list is empty, so through that path it
        /// holds at most one entry.
        /// </summary>
        private List<string> _lotesSeleccionados = new List<string>();
        /// <summary>
        /// False only between Lote_Checked rejecting a second batch and the Unchecked event that
        /// its own rejection raises, so that this event neither removes nor subtracts anything.
        /// </summary>
        private bool EsSeleccionadoOElSeDeselecciono = true;

        public ControlComprobantes()
        {
            InitializeComponent();
            try {
                OrquestadorPago = new OrquestadorPagos();
                OrquestadorFacturacion = new OrquestadorFacturacion();
                OrquestadorTarjeta = new OrquestadorTarjeta();

                // When branches are enabled and the current branch differs from the one in use,
                // the branch tab is removed from layout and the process button is hidden while
                // still keeping its space.
                if (ElleVex.Modelo.Sucursales.Habilitado && ElleVex.Modelo.Sucursales.ObtenerSucursalActual() != ElleVex.Modelo.Sucursales.ObtenerSucursalEnUso()) {
                    BranchTab.Visibility = Visibility.Collapsed;
                    ProcessButton.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception e) { Util.HandleException(e); }
            // Runs even if setup above threw, after the exception has been handled.
            Inicializar();
        }

        public string NombreVideo { get { return "Tutoriales/Comprobantes.wmv"; } }

        private void Inicializar()
        {
            CargarTarjetas();
            FiltrarComprobantes();
            ReiniciarTotal();
        }

        private void ReiniciarTotal()
        {
            TotalText.Text = MensajeCommerce.ObtenerMensaje(MensajesCommerce.main_total);
        }

        private void CargarTarjetas()
        {
            // The first entry has id 0 and the "all" label, so index 0 always exists even when the
            // country has no cards.
            var tarjetas = new List<Tarjeta>();
            tarjetas.Add(new Tarjeta() {
                id = 0,
                nombre = MensajeCommerce.ObtenerMensaje(MensajesCommerce.todas)
            });
            tarjetas.AddRange(OrquestadorRegionalizacion.ObtenerTarjetasTodasByPais().Valores);

            CardComboBox.ItemsSource = tarjetas;
            CardComboBox.SelectedIndex = 0;

            // Both combos share one list instance, each starting on the "all" entry.
            PaymentCardComboBox.ItemsSource = tarjetas;
            PaymentCardComboBox.SelectedIndex = 0;
        }

        private void FiltrarRecaudos()
        {
            // An empty date box becomes DateTime.MinValue or DateTime.MaxValue, leaving that end
            // of the range open; filled text is read by DateTime.Parse.
            var filtro = new RecaudoTarjetaVO() {
                Tarjeta = PaymentCardComboBox.SelectedItem as Tarjeta,
                FechaDesde = string.IsNullOrEmpty(PaymentFromDatePicker.Text) ? DateTime.MinValue : DateTime.Parse(PaymentFromDatePicker.Text),
                FechaHasta = string.IsNullOrEmpty(PaymentToDatePicker.Text) ? DateTime.MaxValue : DateTime.Parse(PaymentToDatePicker.Text),
                TieneAsociadoComprobantes = null
            };

            RecaudosGrid.ItemsSource = OrquestadorPago.GetRecaudosTarjetaByFiltros(filtro);
        }

        private void FiltrarComprobantes()
        {
            // The same typed text is sent as both receipt number and batch number, with the OR
            // flag so a match on either returns the row.
            var filtro = new PagoVO() {
                Recaudado = false,
                NumeroComprobante = ReceiptNumberBox.Text,
                NumeroLote = ReceiptNumberBox.Text,
                BuscarNumeroLoteORComprobante = true,
                IdTarjeta = (CardComboBox.SelectedItem as Tarjeta).id
            };

            filtro.FechaDesde = string.IsNullOrEmpty(FromDatePicker.Text) ? DateTime.MinValue : DateTime.Parse(FromDatePicker.Text);
            filtro.FechaHasta = string.IsNullOrEmpty(ToDatePicker.Text) ? DateTime.MaxValue : DateTime.Parse(ToDatePicker.Text);
            // One row per batch, card and day, as the batch check boxes and links expect.
            _pagos = OrquestadorPago.GetComprobantesByFiltrosAgrupados(filtro).ToList();
            ReceiptsGrid.ItemsSource = _pagos;
        }

        private bool SinLotesSeleccionados()
        {
            return _lotesSeleccionados.Count == 0;
        }

        private void LimpiarLotesSeleccionados()
        {
            // Replaces the list with a new one rather than clearing the existing instance.
            _lotesSeleccionados = new List<String>();
        }

        /// <summary>
        /// Reads the current total back from the text box and writes the sum: if it shows 100 and
        /// 25.5 is added, it then shows 125.5; a negative amount subtracts.
        /// </summary>
        private void SumarAlTotal(decimal importe)
        {
            var total = Util.Parse(TotalText.Text);
            TotalText.Text = (total + importe).ToString();
        }

        /// <summary>
        /// Starts over: drops the selected batch, resets the total and reloads the grid from the
        /// current filters.
        /// </summary>
        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            LimpiarLotesSeleccionados();
            ReiniciarTotal();
            FiltrarComprobantes();
        }

        /// <summary>
        /// Called when a batch popup finishes, so a processed batch leaves the grid and the total
        /// restarts.
        /// </summary>
        private void RecaudoTarjeta_DebeCerrar(object sender, BaseLibrary.GenericEventArgs<bool> e)
        {
            LimpiarLotesSeleccionados();
            ReiniciarTotal();
            FiltrarComprobantes();
        }

        private void PaymentSearchButton_Click(object sender, RoutedEventArgs e)
        {
            FiltrarRecaudos();
        }

        private void ProcessButton_Click(object sender, RoutedEventArgs e)
        {
            try {
                // Processing needs one ticked batch; with none, only a warning is shown.
                if (!_lotesSeleccionados.Any()) {
                    Util.ShowWarning(MensajeCommerce.ObtenerMensaje(MensajesCommerce.warningListaLotesVacia), MensajeCommerce.ObtenerMensaje(MensajesCommerce.ok));
                    return;
                }

                // The card name comes from the grid's selected row, while the batch comes from the
                // first ticked number; true opens the popup in processing mode.
                var nombreTarjeta = (ReceiptsGrid.SelectedItem as PagoVO).NombreTarjeta;
                var control = new ControlRecaudoTarjetaByLotes(_lotesSeleccionados.FirstOrDefault(), nombreTarjeta, true);
                control.AddCompletedHandler(new EventHandler<GenericEventArgs<bool>>(RecaudoTarjeta_DebeCerrar));

                var cr = Util.CrearPopup(MensajeCommerce.ObtenerMensaje(MensajesCommerce.popup_comprobar_recaudo_tarjeta), 750, 460, control);
                cr.ShowDialog();
            }
            catch (Exception ex) { Util.HandleException(ex); }
        }

        /// <summary>
        /// Only one batch may be ticked at a time. A second tick is refused by unchecking the box,
        /// after setting the flag so the resulting Unchecked event is ignored.
        /// </summary>
        private void Lote_Checked(object sender, RoutedEventArgs e)
        {
            if (!SinLotesSeleccionados()) {
                Util.ShowWarning(MensajeCommerce.ObtenerMensaje(MensajesCommerce.cerrarMostrarRecaudosCerrados), MensajeCommerce.ObtenerMensaje(MensajesCommerce.ok));
                EsSeleccionadoOElSeDeselecciono = false;
                (sender as CheckBox).IsChecked = false;
                return;
            }

            // The row is the checkbox's own binding. Without a row, nothing is added or
            // summed.
            var pago = (sender as FrameworkElement).DataContext as PagoVO;
            if (pago == null) return;

            _lotesSeleccionados.Add(pago.NumeroLote);
            SumarAlTotal(pago.Importe);
        }

        private void Lote_Unchecked(object sender, RoutedEventArgs e)
        {
            // Consumes the flag set by a refused tick: resets it and leaves the list and total
            // untouched.
            if (!EsSeleccionadoOElSeDeselecciono) {
                EsSeleccionadoOElSeDeselecciono = true;
                return;
            }

            var pago = (sender as FrameworkElement).DataContext as PagoVO;
            if (pago == null) return;

            // Removes the batch number and subtracts its amount, undoing what Lote_Checked added.
            _lotesSeleccionados.Remove(pago.NumeroLote);
            SumarAlTotal(-pago.Importe);

        }

        private void VerComprobantes_Click(object sender, RoutedEventArgs e)
        {
            // The hyperlink's CommandParameter must be a boxed int holding the collection id, or
            // this cast throws.
            var idRecaudo = (int)(sender as System.Windows.Documents.Hyperlink).CommandParameter;
            var popup = Util.CrearPopup(MensajeCommerce.ObtenerMensaje(MensajesCommerce.popup_ver_comprobantes), 520, 440, new ControlDetalleComprobantes(idRecaudo));
            popup.ShowDialog();
        }

        private void SearchTab_Selected(object sender, RoutedEventArgs e)
        {
            // Each tab shows its own HTML rules text in the status area; the branch tab shows
            // none.
            StatusText.Text = MensajeCommerce.ObtenerHTML(MensajesCommerce.reglasRecaudoTarjeta);
        }

        private void PaymentsTab_Selected(object sender, RoutedEventArgs e)
        {
            StatusText.Text = MensajeCommerce.ObtenerHTML(MensajesCommerce.reglasCierreRecaudoTarjeta);
        }

        private void BranchTab_Selected(object sender, RoutedEventArgs e)
        {
            StatusText.Text = string.Empty;
        }

        private void ControlComprobantes_Loaded(object sender, RoutedEventArgs e)
        {
            try {
                // Errors while setting the initial focus are ignored.
                FromDatePicker.Focus();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Enter moves focus along the search tab: from date, to date, card, number, clear button.
        /// UpdateLayout runs first so the target is laid out before it receives focus.
        /// </summary>
        private void FromDatePicker_KeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e)) {
                UpdateLayout();
                ToDatePicker.Focus();
            }
        }

        private void ToDatePicker_KeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e)) {
                UpdateLayout();
                CardComboBox.Focus();
            }
        }

        private void CardComboBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e)) {
                UpdateLayout();
                ReceiptNumberBox.Focus();
            }
        }

        private void ReceiptNumberBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e)) {
                UpdateLayout();
                ClearButton.Focus();
            }
        }

        /// <summary>
        /// Enter on the receipts grid jumps to the process button.
        /// </summary>
        private void ReceiptsGrid_KeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e)) {
                UpdateLayout();
                ProcessButton.Focus();
            }
        }

        /// <summary>
        /// Enter moves focus along the collections tab: from date, to date, card, search button.
        /// </summary>
        private void PaymentFromDatePicker_KeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e)) {
                UpdateLayout();
                PaymentToDatePicker.Focus();
            }
        }

        private void PaymentToDatePicker_KeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e)) {
                UpdateLayout();
                PaymentCardComboBox.Focus();
            }
        }

        private void PaymentCardComboBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e)) {
                UpdateLayout();
                PaymentSearchButton.Focus();
            }
        }

        private void VerLote_Click(object sender, RoutedEventArgs e)
        {
            // Links without a batch number do nothing.
            if ((sender as Hyperlink).CommandParameter == null) return;
            var numeroLote = (sender as Hyperlink).CommandParameter.ToString();

            var nombreTarjeta = ((sender as Hyperlink).DataContext as PagoVO).NombreTarjeta;
            // False opens the same batch popup as processing, but in its other mode; its
            // DebeCerrar event is subscribed directly here instead of through AddCompletedHandler.
            var control = new ControlRecaudoTarjetaByLotes(numeroLote, nombreTarjeta, false);
            control.DebeCerrar += new EventHandler<GenericEventArgs<bool>>(RecaudoTarjeta_DebeCerrar);

            var cr = Util.CrearPopup(MensajeCommerce.ObtenerMensaje(MensajesCommerce.popup_comprobar_recaudo_tarjeta), 750, 460, control);
            cr.ShowDialog();
        }
    }
}
