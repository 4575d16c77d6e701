/*
 * Lets the user settle a lot of card or cheque payments picked by coupon number and lot. The lot's
 * payments fill PaymentsGrid, and the amount, commission and net boxes stay in step with
 * _importePendiente as rows are checked, unchecked or deleted and as the commission is edited. The
 * three-argument constructor must get the coupon and lot first, because it collects every pending
 * payment id into _idPagoSeleccionados and, for cheques, fills the amounts from their active
 * total. On confirm, a RecaudoTarjetaVO is stored, the selected payments are linked to the
 * returned id, and DebeCerrar and the completed handlers are raised.
 */
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using static ElleVex.Modelo.Cache;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Wpf.Library;
using Microsoft.Windows.Controls;
using BaseLibrary;

namespace PuntoDeVenta
{
    /// <summary>
    /// Lógica de interacción para ControlRecaudoTarjetaByLotes.xaml
    /// </summary>
    public partial class ControlRecaudoTarjetaByLotes : UserControl, IPopupChild, IPopupChildClose
    {

        #region CAMPOS

        /// <summary>
        /// Amount the typed total is checked against. Each recalculation method rewrites it, and
        /// for non-cheque lots it stays 0 until a row is checked or the commission is edited.
        /// </summary>
        private decimal _importePendiente = 0;
        private string _nroCupon = string.Empty;
        private string _lote = string.Empty;
        private OrquestadorPagos _orquestador;
        private OrquestadorTarjeta _orquestadorTarjeta;
        /// <summary>
        /// Ids of the payments to mark as collected. It starts with every pending payment of the
        /// lot. Checking a row appends its id and unchecking removes one occurrence, since a List
        /// keeps duplicates.
        /// </summary>
        private IList<int> _idPagoSeleccionados = new List<int>();
        private bool _esRecaudadorDeCheques;
        /// <summary>
        /// Subscribers added through AddCompletedHandler; they are invoked only after a recaudo has
        /// been stored.
        /// </summary>
        private EventHandler<GenericEventArgs<bool>> _valoresCalculados;

        #endregion


        #region EVENTOS

        /// <summary>
        /// Raised after a successful recaudo and again whenever the control is unloaded, so a
        /// listener can receive it more than once.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        public void AddCompletedHandler(EventHandler<GenericEventArgs<bool>> handler)
        {
            _valoresCalculados += handler;
        }

        public void RemoveCompletedHandler(EventHandler<GenericEventArgs<bool>> handler)
        {
            _valoresCalculados -= handler;
        }


        #endregion


        #region CONSTRUCTORES

        /// <summary>
        /// Inicializa una nueva instancia de la clase <see cref="ControlRecaudoTarjetaByLotes"/>.
        /// </summary>
        public ControlRecaudoTarjetaByLotes()
        {
            // This form only wires the orquestadores and the unload handler; no coupon, lot or
            // payments are loaded, so the grid stays empty.
            this.InitializeComponent();
            _orquestador = new OrquestadorPagos();
            _orquestadorTarjeta = new OrquestadorTarjeta();
            Unloaded += OnControlUnloaded;
        }

        /// <summary>
        /// Inicializa una nueva instancia de la clase <see cref="ControlRecaudoTarjetaByLotes"/>.
        /// </summary>
        public ControlRecaudoTarjetaByLotes(string nroCupon, string lote, bool esCheques)
        {
            this.InitializeComponent();
            _orquestador = new OrquestadorPagos();
            _orquestadorTarjeta = new OrquestadorTarjeta();
            Unloaded += OnControlUnloaded;
            // The coupon, lot and cheque flag must be set before the calls below, which all query
            // by them.
            _nroCupon = nroCupon;
            _lote = lote;
            _esRecaudadorDeCheques = esCheques;

            // Seeds _idPagoSeleccionados with every pending payment before any checkbox is
            // touched. For cheques the inputs are shown and the amounts come from the active
            // pending total with commission 1; otherwise the panels are hidden and the amounts are
            // not filled here.
            CalcularImportesBloqueados();
            HabilidarInputs(esCheques);
            if (esCheques)
            {
                HabilidarInputs(true);
                CalcularImportesPendientesFalsos(true);
            }
            else
            {
                HabilidarInputs(false);
            }
            // Fills the grid whose checkboxes drive every later change to the amounts.
            LoadCostes();
        }

        #endregion


        #region EVENTOS DE LA INTERFAZ

        /// <summary>
        /// Deletes the payment whose id is the hyperlink's CommandParameter, reloads the grid and
        /// recomputes the amounts. The pending total is taken again from active payments without
        /// touching the commission, then ObtenerDatos subtracts the commission. Example: a
        /// remaining total of 1000 with commission 1 gives net 999 and _importePendiente 999.
        /// </summary>
        private void OnQuitarPago(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Util.ShowQuestion("Elija opción", "Está seguro que desea eliminar el comprobante?"))
                {
                    int idPago = Int32.Parse((((Hyperlink)sender).CommandParameter.ToString()));
                    _orquestador.EliminarPago(idPago, true);
                    LoadCostes();
                    CalcularImportesPendientesFalsos(false);
                    ObtenerDatos();
                    
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Enter moves focus from the amount box to the commission box. The next handler sends it
        /// on to the net box, and the one after that to the confirm button.
        /// </summary>
        private void OnCobroChanged(object sender, KeyEventArgs e)
        {
            try
            {
                    if (Util.Enter(e))
                    {
                        CommissionTextBox.Focus();
                    }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void OnCoeficientePreChanged(object sender, KeyEventArgs e)
        {
            try
            {
                    if (Util.Enter(e))
                    {
                        ChangeTextBox.Focus();
                    }
            }
            catch (Exception)
            {

                throw;
            }
        }

        private void OnCoeficientePostChanged(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                ConfirmButton.Focus();
            }
        }

        private void OnRecaudoCobroChanged(object sender, KeyEventArgs e)
        {
           
        }

        private void OnCobroLostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs when the commission box changes. A commission equal to or above _importePendiente
        /// resets the boxes to the pending amount with commission 1. Otherwise
        /// CalcularImportesBloqueados(0) keeps the amount and recomputes the net: amount 500 with
        /// commission 20 gives net 480 and leaves _importePendiente at 500.
        /// </summary>
        private void OnComisionChanged(object sender, RoutedEventArgs e)
        {
      
            // An empty box passes this check; only non-empty text that is not a positive number is
            // rejected.
            if (!string.IsNullOrEmpty(CommissionTextBox.Text) && !Util.EsDecimalPositivo(CommissionTextBox.Text))
            {
                Util.ShowWarning("ADVERTENCIA", "El coeficiente debe ser un valor numérico positivo");
                return;
            }
            if(Util.Parse(CommissionTextBox.Text) >= _importePendiente)
            {
                Util.ShowWarning("ADVERTENCIA", "El coeficiente no puede ser superior al monto a recaudar");
                AmountTextBox.Text = _importePendiente.ToString();
                CommissionTextBox.Text = "1";
                ChangeTextBox.Text = _importePendiente.ToString();
                return;
            }
            CalcularImportesBloqueados(0);
        }

        private void OnRecaudoCobradoLostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void OnImporteCheckedChanged(object sender, RoutedEventArgs e)
        {
            (sender as CheckBox).IsEnabled = true;
            // The row is the checkbox's own data item. The amount changes by that row's Importe.
            PagoVO pagoVO = (sender as CheckBox).DataContext as PagoVO;
            if(pagoVO == null)
                return;
            // Adds the row's amount to the amount box. Checking a 200 row with amount 300 and
            // commission 20 gives amount 500 and net 480.
            _idPagoSeleccionados.Add(pagoVO.IdPago);
            CalcularImportesBloqueados(pagoVO.Importe);
        }
        private void OnImporteUnCheckedChanged(object sender, RoutedEventArgs e)
        {
            (sender as CheckBox).IsEnabled = true;
            PagoVO pagoVO = (sender as CheckBox).DataContext as PagoVO;
            if (pagoVO == null)
                return;
            // Mirrors the checked handler: removes the first matching id and subtracts the row's
            // amount.
            _idPagoSeleccionados.Remove(pagoVO.IdPago);
            CalcularImportesBloqueados(-pagoVO.Importe);
        }


        /// <summary>
        /// Validates, asks about any overpayment, stores the recaudo and links the selected
        /// payments. Any exception goes to Util.HandleException, so the close and completed events
        /// fire only when both storage calls succeed.
        /// </summary>
        private void OnRecaudarClick(object sender, RoutedEventArgs e)
        {
            try
            {
                string msg = ValidarDatos();
                if (!string.IsNullOrEmpty(msg))
                {
                    Util.ShowWarning("Notificación", msg);
                    return;
                }

                if (!Util.EsDecimalPositivo(AmountTextBox.Text))
                {
                    Util.ShowWarning("ADVERTENCIA", msg);
                    return;
                }
                // Entering more than the pending amount asks before going on; 1050 entered against
                // 1000 pending offers a difference of 50.
                if(Util.Parse(AmountTextBox.Text) > _importePendiente)
                {
                    decimal diferencia = Util.Parse(AmountTextBox.Text) - _importePendiente;
                    bool continua = Util.ShowQuestion("Notificación","Desea aplicar una diferencia de $" + diferencia.ToString());
                    if (!continua)
                        return;
                }


                // The card comes from the first grid row's IdTarjeta, so the grid needs at least
                // one row with a card id. The amount and commission are stored as typed.
                RecaudoTarjetaVO vo = new RecaudoTarjetaVO
                {
                    Fecha = DateTime.Now,
                    Tarjeta = _orquestadorTarjeta.ObtenerTarjetaById((PaymentsGrid.ItemsSource as List<PagoVO>).FirstOrDefault().IdTarjeta.Value),
                    Monto = Util.Parse(AmountTextBox.Text),
                    Comision = Util.Parse(CommissionTextBox.Text)
                };

   

                var idRecaudo = _orquestador.AgregarRecaudoTarjeta(vo);

                // Needs the recaudo id returned above, so it must follow AgregarRecaudoTarjeta.
                _orquestador.ActualizarPagoRecaudado(_idPagoSeleccionados, idRecaudo);

                // DebeCerrar is raised before the completed handlers.
                DebeCerrar?.Invoke(this,new GenericEventArgs<bool>(true));
                _valoresCalculados?.Invoke(this, new GenericEventArgs<bool>(true));

            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }


        #endregion


        #region METODOS PRIVADOS

        /// <summary>
        /// Fills the grid with the lot's payments, filtered by the cheque flag given to the
        /// constructor.
        /// </summary>
        private void LoadCostes()
        {
            IEnumerable<PagoVO> pagos = _orquestador.GetComprobantesByLote(_nroCupon,_lote,_esRecaudadorDeCheques);
            PaymentsGrid.ItemsSource = pagos;
        }

        private IEnumerable<PagoVO> GetPagosPendiente()
        {
            // Always queries with true as the third argument, whatever _esRecaudadorDeCheques
            // holds.
            IEnumerable<PagoVO> pagosEnumerable = _orquestador.GetComprobantesByLote(_nroCupon, _lote,true);
            return pagosEnumerable.AsEnumerable();
        }

        /// <summary>
        /// Shifts the amount by monto, sets net = amount - commission, and takes the new amount as
        /// _importePendiente; a negative monto lowers it. Unlike ObtenerDatos, the net is not
        /// clamped at zero here.
        /// </summary>
        private void CalcularImportesBloqueados(decimal monto)
        {
           decimal montoCobro = Util.Parse(AmountTextBox.Text) + monto;
           decimal coeficientePrev = Util.Parse(CommissionTextBox.Text);
            AmountTextBox.Text = montoCobro.ToString();
            ChangeTextBox.Text = (montoCobro - coeficientePrev).ToString();
            _importePendiente = montoCobro;
        }

        /// <summary>
        /// Sums only active pending payments. The net box gets the same total with no commission
        /// subtracted, and the commission is forced to 1 only for cheques.
        /// </summary>
        private void CalcularImportesPendientesFalsos(bool esRecaudacionCheque)
        {
            _importePendiente = GetPagosPendiente()
                                .Where(x => x.EsActivo)
                                .Sum(x => x.Importe);

            AmountTextBox.Text = _importePendiente.ToString();
            if (esRecaudacionCheque)
            {
                CommissionTextBox.Text = "1";
            }
            ChangeTextBox.Text = _importePendiente.ToString();
        }

        /// <summary>
        /// Recomputes the net from the boxes and clamps it at zero: amount 10 with commission 15
        /// gives 0. Unlike the other recalculations, _importePendiente here becomes the net, not
        /// the gross amount.
        /// </summary>
        private void ObtenerDatos()
        {
            decimal montoCobro = Util.Parse(AmountTextBox.Text);
            decimal coeficientePrev = Util.Parse(CommissionTextBox.Text);
            decimal resultado = coeficientePrev > montoCobro ? decimal.Zero : (montoCobro - coeficientePrev);
            AmountTextBox.Text = montoCobro.ToString();
            ChangeTextBox.Text = resultado.ToString();
            _importePendiente = resultado;
        }

        /// <summary>
        /// Appends every pending payment id. It is called once, from the constructor, since each
        /// call would add the ids again.
        /// </summary>
        private void CalcularImportesBloqueados()
        {
            GetPagosPendiente()
                .ToList()
                .ForEach(x => _idPagoSeleccionados.Add(x.IdPago));
        }

        /// <summary>
        /// Returns the Util.Item label of the first failing field, or an empty string when the
        /// coupon (if configuration requires it) is present and the amount is a decimal above zero.
        /// </summary>
        private string ValidarDatos()
        {
            StringBuilder sb = new StringBuilder();
            if (Configuraciones.ComprobanteLoteObligatorios && string.IsNullOrEmpty(_nroCupon))
            {
                return Util.Item("Cupón");
            }

            if (string.IsNullOrEmpty(AmountTextBox.Text))
            {
                return Util.Item("Monto");
            }
            if(!Util.EsDecimal(AmountTextBox.Text) || (Util.EsDecimal(AmountTextBox.Text) && Util.Parse(AmountTextBox.Text) <= decimal.Zero))
            {
                return Util.Item("Monto");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Shows or hides the input and button panels together; Hidden keeps their layout space,
        /// unlike Collapsed.
        /// </summary>
        private void HabilidarInputs(bool esCosteOperativo)
        {
            InputPanel.Visibility = (!esCosteOperativo) ? Visibility.Hidden : Visibility.Visible;
            ButtonsWrapPanel.Visibility = (!esCosteOperativo) ? Visibility.Hidden : Visibility.Visible;
        }


        #endregion

        /// <summary>
        /// Unloading raises DebeCerrar with true, the same signal sent after a successful recaudo.
        /// </summary>
        private void OnControlUnloaded(object sender, RoutedEventArgs e)
        {
            if (DebeCerrar != null)
            {
                DebeCerrar(this, new GenericEventArgs<bool>(true));
            }
        }
    }
}
