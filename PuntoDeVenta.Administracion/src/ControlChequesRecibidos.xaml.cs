/*
 * Lists received cheques in a grid with count, total and pending-amount labels, and lets the user
 * collect checked cheques or hand one to a host as a payment. Rows come from the cheque service
 * through LoadChequesWithExclusions, the collect reload or Filtrar, and MapearChequeToVO turns
 * each cheque into a ChequeVO carrying a bank name and an invoice number. Checkbox handlers keep
 * _chequesSeleccionados in step with checked rows, and the collect handler marks each one
 * collected and books it into the main cash box. A host that subscribes through
 * AddChequeSelectedHandler and calls SetEditEnabled(true) receives rows picked or edited, with
 * SetAmountLimit capping only row picks.
 */
namespace PuntoDeVenta
{
    using BaseLibrary;
    using ElleVex.Entities;
    using ElleVex.Modelo;
    using ElleVex.Modelo.Entities;
    using Microsoft.Windows.Controls;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Wpf.Library;

    public sealed partial class ControlChequesRecibidos : UserControl, IPopupChild, IPopupChildClose
    {
        public event EventHandler<BaseLibrary.GenericEventArgs<bool>> DebeCerrar;

        /// <summary>
        /// All setup runs in InitStuff; if a service constructor throws there, the exception is
        /// handled and the later service fields stay null.
        /// </summary>
        public ControlChequesRecibidos()
        {
            this.InitStuff();
        }

        #region Propiedades
        private OrquestadorCheques _orquestadorCheques;
        private OrquestadorBancos _orquestadorBancos;
        private OrquestadorFacturacion _orquestadorFacturacion;
        private OrquestadorCaja _orquestadorCaja;
        /// <summary>
        /// Holds the ChequeVO rows whose checkbox is checked; Filtrar and the collect handler
        /// replace it with a new list whenever the grid is rebound.
        /// </summary>
        private List<ChequeVO> _chequesSeleccionados = new List<ChequeVO>();
        /// <summary>
        /// Raised from both cell-edit ending and row selection, each only while _realizarCobros is
        /// true.
        /// </summary>
        private EventHandler<GenericEventArgs<ChequeVO>> _modificarPago;
        /// <summary>
        /// Gates only the two paths that raise _modificarPago; the collect handler ignores it.
        /// </summary>
        private bool _realizarCobros;
        /// <summary>
        /// Stays 0 until SetAmountLimit is called.
        /// </summary>
        private decimal _importeMaximoSelectorCheque;
        #endregion

        #region Métodos públicos
        /// <summary>
        /// Handlers combine into a multicast delegate, so adding the same handler twice makes it
        /// run twice per event, and each remove call drops one copy.
        /// </summary>
        public void AddChequeSelectedHandler(EventHandler<GenericEventArgs<ChequeVO>> datosSeleccionados)
        {
            this._modificarPago += datosSeleccionados;
        }

        public void RemoveChequeSelectedHandler(EventHandler<GenericEventArgs<ChequeVO>> datosSeleccionados)
        {
            this._modificarPago -= datosSeleccionados;
        }

        public void SetCollectVisibility(bool mostrar)
        {
            // Hidden still reserves the column and button space, unlike Collapsed.
            this.collectColumn.Visibility = mostrar ? Visibility.Visible : Visibility.Hidden;
            this.collectButton.Visibility = mostrar ? Visibility.Visible : Visibility.Hidden;
        }

        public void LoadChequesWithExclusions(List<int> idsChequesSelecionados)
        {
            // A null list loads every received cheque, collected ones included. Any non-null list,
            // even an empty one, shows only uncollected cheques.
            if (idsChequesSelecionados != null)
            {   
                this.ObtenerChequesRecibidosNoSeleccionados(idsChequesSelecionados);
                return;
            }

            this.ObtenerChequesRecibidos();
        }

        public bool IsEditEnabled()
        {
            return this._realizarCobros;
        }

        /// <summary>
        /// Until this is called with true, neither cell edits nor row selection notify subscribers.
        /// </summary>
        public void SetEditEnabled(bool realizar)
        {
            this._realizarCobros = realizar;
        }

        public decimal GetAmountLimit()
        {
            return this._importeMaximoSelectorCheque;
        }

        /// <summary>
        /// Read only by the row-selection handler; cell edits pass the cheque on without comparing
        /// it to this limit.
        /// </summary>
        public void SetAmountLimit(decimal importeMaximoSelector)
        {
            this._importeMaximoSelectorCheque = importeMaximoSelector;
        }
        #endregion

        #region Métodos privados
        /// <summary>
        /// InitializeComponent must run first so named controls such as bankComboBox exist before
        /// LlenarBancos binds them. No cheques are loaded here, so the grid stays empty until a
        /// host calls LoadChequesWithExclusions or the user filters.
        /// </summary>
        private void InitStuff()
        {
            this.InitializeComponent();

            try
            {
                this._orquestadorBancos = new OrquestadorBancos();
                this._orquestadorCheques = new OrquestadorCheques();
                this._orquestadorFacturacion = new OrquestadorFacturacion();
                this._orquestadorCaja = new OrquestadorCaja();
                this.LlenarBancos();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void LlenarBancos()
        {
            // ToList gives a list that can take the placeholder row at index 0.
            List<Banco> lstBancos = this._orquestadorBancos.ObtenerBancos().ToList();

            // Placeholder row with id -1 and an empty name, so the user can pick "no bank".
            // Filtrar turns -1 back into a null bank filter.
            lstBancos.Insert(0, new Banco() { id = -1, nombre = string.Empty });

            this.bankComboBox.ItemsSource = lstBancos;
        }

        /// <summary>
        /// Loads every received cheque with no exclusions; the checked-cheque list is left as it
        /// is.
        /// </summary>
        private void ObtenerChequesRecibidos()
        {
            IEnumerable<Cheque> cheques = this._orquestadorCheques.ObtenerChequesRecibidos();

            List<ChequeVO> chequesVO = this.MapearChequeToVO(cheques);

            this.chequesGrid.ItemsSource = chequesVO;
            this.countText.Text = chequesVO.Count.ToString();
            // An empty list shows the literal "0.00" instead of a currency-formatted sum.
            this.totalAmountText.Text = chequesVO.Count == 0 ? "0.00" : chequesVO.Sum(c => c.importe).ToString("C2");
            // Pending amount counts only cheques not yet collected, e.g. 1000 collected plus 500
            // pending shows 500.
            this.pendingAmountText.Text = cheques.Where(c => !c.cobrado).Sum(c => c.importe).ToString();
        }

        private void ObtenerChequesRecibidosNoSeleccionados(List<int> idsChequesSelecionados)
        {
            IEnumerable<Cheque> cheques = this._orquestadorCheques.ObtenerChequesRecibidos();
            // Only uncollected cheques can be offered here.
            cheques = cheques.Where(c => !c.cobrado);

            var chequesNoSeleccionados = new List<Cheque>();

            foreach (var cheque in cheques)
            {
                // Each cheque is checked against the whole id list, e.g. ids [4, 7] hide cheques 4
                // and 7 and keep all others.
                if (!idsChequesSelecionados.Where(id => id == cheque.id).Any())
                {
                    chequesNoSeleccionados.Add(cheque);
                }
            }

            // Grid, count, total and pending amount all leave out the ids passed in.
            List<ChequeVO> chequesVO = this.MapearChequeToVO(chequesNoSeleccionados);

            this.chequesGrid.ItemsSource = chequesVO;
            this.countText.Text = chequesVO.Count.ToString();
            this.totalAmountText.Text = chequesVO.Count == 0 ? "0.00" : chequesVO.Sum(c => c.importe).ToString("C2");
            // chequesNoSeleccionados already holds only uncollected cheques, so this equals the
            // total, shown with plain ToString instead of the "C2" currency format.
            this.pendingAmountText.Text = chequesNoSeleccionados.Where(c => !c.cobrado).Sum(c => c.importe).ToString();
        }

        /// <summary>
        /// Bank names come from one bank list fetched per call through a new OrquestadorBancos; a
        /// cheque whose idBanco matches no bank gets a null name. Invoice numbers take one
        /// ObtenerFacturaNumero call per cheque. puedeCobrar and estado both follow cobrado, so an
        /// uncollected cheque is "Disponible" and can be collected.
        /// </summary>
        private List<ChequeVO> MapearChequeToVO(IEnumerable<Cheque> cheques)
        {
            List<ChequeVO> cheqs = new List<ChequeVO>();
            IEnumerable<Banco> bancos = new OrquestadorBancos().ObtenerBancos();

            foreach (var c in cheques)
            {
                cheqs.Add(new ChequeVO()
                                           {
                                               id = c.id,
                                               numero = c.numero,
                                               emisorEndosante = c.emisorEndosante,
                                               importe = c.importe,
                                               fechaEmision = c.fechaEmision,
                                               fechaVencimiento = c.fechaVencimiento,
                                               emitido = c.emitido,
                                               recibido = c.recibido,
                                               cobrado = c.cobrado,
                                               facturaNumero = this.ObtenerFacturaNumero(c.idFactura),
                                               banco = bancos.Where(b => b.id == c.idBanco).FirstOrDefault()?.nombre,
                                               puedeCobrar = !c.cobrado,
                                               estado = c.cobrado ? "Cobrado" : "Disponible",
                                               razonSocialCliente = c.razonSocialCliente,
                                               razonSocialProveedor = c.razonSocialProveedor
                                           });
            }

            return cheqs;
        }

        private string ObtenerFacturaNumero(int? idFactura)
        {
            // A cheque with no invoice id, or whose invoice is not found, shows an empty invoice
            // number.
            if (idFactura == null) return string.Empty;

            Factura factura = this._orquestadorFacturacion.ObtenerFactura(idFactura.Value);

            if (factura == null) return string.Empty;

            return factura.numero;
        }

        private void dgvChequesRecibidos_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// When edits are enabled, the edited row's ChequeVO goes to subscribers whatever its
        /// amount, unlike row selection.
        /// </summary>
        private void dgcwChequesRecibidos_CellEditEnding(object sender, Microsoft.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            if (!this.IsEditEnabled())
            {
                return;
            }

            var cheque = (sender as APDataGrid).ItemContainerGenerator.ItemFromContainer(e.Row) as ChequeVO;

            if (this._modificarPago != null)
            {
                this._modificarPago(this, new GenericEventArgs<ChequeVO>(cheque));
            }
        }

        private void dgcwChequesRecibidos_BeginningEdit(object sender, Microsoft.Windows.Controls.DataGridBeginningEditEventArgs e)
        {
        }

        private void fDesde_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void bancos_KeyUp(object sender, KeyEventArgs e)
        {
        }

        private void bancos_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Despite its name, this handler only runs Filtrar and collects nothing.
        /// </summary>
        private void btnCobrarCheques_Click(object sender, RoutedEventArgs e)
        {
            this.Filtrar();
        }

        private void btnCobrarCheques_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing selected: warn and change nothing.
                if (!this._chequesSeleccionados.Any())
                {
                    Util.ShowWarning("Selección", "No se han cargado cheques");
                    return;
                }

                // This is the sum shown in the confirmation, e.g. cheques of 1500 and 2500 give
                // 4000.
                decimal importeTotalASaldar = this._chequesSeleccionados.Sum(cs => cs.importe);

                // Declining the question returns with the checked list unchanged, so the user can
                // confirm again.
                if (!Util.ShowQuestion("Selección", string.Format("El total de cheques seleccionados suma: {0}.\n¿Desea confirmar el cobro de los cheques seleccionados?", importeTotalASaldar), null))
                {
                    return;
                }

                // Each cheque is marked collected and then booked into the main cash box before
                // the next one starts. An exception partway through leaves the earlier cheques
                // marked and booked, and they are dropped from the list.
                foreach (var cheque in this._chequesSeleccionados.ToList())
                {
                    this._orquestadorCheques.MarcarChequeCobrado(cheque.id);
                    this.RegistrarEnCaja(cheque);
                    this._chequesSeleccionados.Remove(cheque);
                }

                // Reached only after every checked cheque was marked and booked without an
                // exception.
                Util.ShowInfo("Cheques", "Saldado");

                // Reset before reloading, because the reload binds new ChequeVO instances, so
                // entries kept from the old grid would no longer match any row.
                this._chequesSeleccionados = new List<ChequeVO>();

                // The reload shows all received cheques, dropping any filter or exclusions used
                // for the previous load.
                this.ObtenerChequesRecibidos();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Index 1 gives true and index 2 gives false; index 0, no selection (-1) or any other
        /// index leaves null.
        /// </summary>
        private bool? ParsearVerCobrados()
        {
            bool? verCobrados = null;

            switch (this.statusComboBox.SelectedIndex)
            {
                case 1:
                    verCobrados = true;
                    break;
                case 2:
                    verCobrados = false;
                    break;
            }

            return verCobrados;
        }

        /// <summary>
        /// Empty date text leaves that side of the range open with DateTime.MinValue or
        /// DateTime.MaxValue, while non-empty text goes through DateTime.Parse in the current
        /// culture and throws if it doesn't parse. A null selected bank value and the -1
        /// placeholder both become a null idBanco; the status combo feeds verCobrados through
        /// ParsearVerCobrados.
        /// </summary>
        private void Filtrar()
        {
            ChequeVO filtros = new ChequeVO()
            {
                fechaFiltroDesde = string.IsNullOrEmpty(this.fromDatePicker.Text) ? DateTime.MinValue : DateTime.Parse(this.fromDatePicker.Text),
                fechaFiltroHasta = string.IsNullOrEmpty(this.toDatePicker.Text) ? DateTime.MaxValue : DateTime.Parse(this.toDatePicker.Text),
                emisorEndosante = this.issuerTextBox.Text,
                numero = this.numberTextBox.Text,
                idBanco = this.bankComboBox.SelectedValue != null ? ((int)this.bankComboBox.SelectedValue == -1 ? (int?)null : (int)this.bankComboBox.SelectedValue) : null,
                verCobrados = this.ParsearVerCobrados()
            };

            List<ChequeVO> cheques = this.MapearChequeToVO(this._orquestadorCheques.ObtenerChequesRecibidosByFiltros(filtros));

            // Cleared because the grid is about to bind new ChequeVO instances that the old
            // entries would not match.
            this._chequesSeleccionados = new List<ChequeVO>();

            this.chequesGrid.ItemsSource = cheques;
            this.countText.Text = cheques.Count.ToString();
            // Unlike the load methods, pendingAmountText is not updated here, so it keeps the
            // value from the last load.
            this.totalAmountText.Text = cheques.Count == 0 ? "0.00" : cheques.Sum(c => c.importe).ToString("C2");
        }

        private void chkSeleccionar_Checked(object sender, RoutedEventArgs e)
        {
            // Takes the cheque from the checkbox's own binding, not from the grid's current row.
            ChequeVO cheque = (sender as FrameworkElement).DataContext as ChequeVO;

            if (cheque == null)
            {
                return;
            }

            // The list allows duplicates, and Remove in the unchecked handler drops only the first
            // match.
            this._chequesSeleccionados.Add(cheque);
        }

        /// <summary>
        /// Removes one matching entry; unchecking a cheque that isn't in the list changes nothing.
        /// </summary>
        private void chkSeleccionar_Unchecked(object sender, RoutedEventArgs e)
        {
            ChequeVO cheque = (sender as FrameworkElement).DataContext as ChequeVO;

            if (cheque == null)
            {
                return;
            }

            this._chequesSeleccionados.Remove(cheque);
        }

        private void dgcwbtn_selector_Click(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Selecting a row offers the cheque as payment only when editing is enabled.
                if (this.IsEditEnabled() && this.chequesGrid.SelectedIndex >= 0)
                {
                    ChequeVO chequeSeleccionado = this.chequesGrid.SelectedItem as ChequeVO;

                    // Strictly greater than the limit: with a limit of 1000, a 1000.00 cheque is
                    // offered and a 1000.01 one is rejected. While the limit is still 0, every
                    // positive cheque is rejected.
                    if (chequeSeleccionado.importe > this.GetAmountLimit())
                    {
                        Util.ShowWarning("Cheques", "El importe del cheque supera el restante de la factura/movimiento de caja.");
                        return;
                    }

                    // With no subscribers, a cheque that passes the limit check is simply not
                    // passed on.
                    if (this._modificarPago != null)
                    {
                        this._modificarPago(this, new GenericEventArgs<ChequeVO>(chequeSeleccionado));
                    }
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Creates a main-cash-box movement for the cheque amount through
        /// CrearMovimientoChequeCajaGrande, submits it with IngresarMovimientoCajaGrande(caja,
        /// true), and passes the result to Util.EvaluarResultadoOperacionSinOk with the label
        /// "caja". The collect loop calls this right after MarcarChequeCobrado for the same cheque.
        /// </summary>
        private void RegistrarEnCaja(ChequeVO ch)
        {
            // E.g. cheque number 12345 gives "Cobro de Cheque N° 12345".
            string observaciones = string.Format("{0} {1}", "Cobro de Cheque N°", ch.numero);
            Caja caja = this._orquestadorCaja.CrearMovimientoChequeCajaGrande(ch.importe, observaciones);
            Util.EvaluarResultadoOperacionSinOk(this._orquestadorCaja.IngresarMovimientoCajaGrande(caja, true), "caja");
        }
        #endregion
    }
}
