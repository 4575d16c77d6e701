/*
 * Records a card collection: the user picks a card, enters an amount and a commission, and
 * confirms. On confirm, a RecaudoTarjetaVO goes to OrquestadorPagos.AgregarRecaudoTarjeta. The
 * control then raises DebeCerrar(true) and passes the returned id to the handlers added through
 * AddPaymentRecordedListener. With the parameterless constructor, the reference amount follows
 * whatever is typed in AmountTextBox. With the two-argument constructor, the total and the card
 * are fixed, and an amount above that total needs the user's confirmation.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using Wpf.Library;


namespace PuntoDeVenta
{
    /// <summary>
    /// Lógica de interacción para ControlRecaudoTarjeta.xaml
    /// </summary>
    public sealed partial class ControlRecaudoTarjeta : UserControl , IPopupChild , IPopupChildClose
    {
        /// <summary>
        /// Zero with the parameterless constructor. Replaced by the entered amount each time
        /// AmountTextBox loses focus, unless a fixed total was given.
        /// </summary>
        private decimal montoAPagarConTarjeta;
        /// <summary>
        /// True only when the two-argument constructor was used. It fixes montoAPagarConTarjeta and
        /// enables the over-total question.
        /// </summary>
        private bool esMontoTotalAPagarConTarjeta;
        private OrquestadorPagos orqPagos;
        private OrquestadorFacturacion orq;
        private OrquestadorTarjeta orqTarjeta;
        /// <summary>
        /// Handlers receive the id returned by AgregarRecaudoTarjeta, and only after DebeCerrar has
        /// been raised.
        /// </summary>
        private EventHandler<GenericEventArgs<int>> idChanged;
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        public ControlRecaudoTarjeta()
        {
            Initial();
        }

        public ControlRecaudoTarjeta(decimal montoTotalPago, int tarjetaId)
        {
            // The total is set before Initial so that LoadData writes it into AmountTextBox.
            // Initial must also run before the card lookup, because it creates orqTarjeta.
            this.montoAPagarConTarjeta = montoTotalPago;
            esMontoTotalAPagarConTarjeta = true;
            Initial();
            // The card combo is set to the given card and then disabled, so the card cannot be
            // changed.
            CardComboBox.SelectedValue = orqTarjeta.ObtenerTarjetaById(tarjetaId);
            CardComboBox.IsEnabled = false;
        }

        public void AddPaymentRecordedListener(EventHandler<GenericEventArgs<int>> handler)
        {
            idChanged += handler;
        }

        public void RemovePaymentRecordedListener(EventHandler<GenericEventArgs<int>> handler)
        {
            idChanged -= handler;
        }

        /// <summary>
        /// Inicializaciones básicas.
        /// </summary>
        private void Initial()
        {
            // If creating an orchestrator throws, the exception is handled here and LoadData still
            // runs.
            InitializeComponent();
            try
            {
                orqPagos = new OrquestadorPagos();
                orq = new OrquestadorFacturacion();
                orqTarjeta = new OrquestadorTarjeta();
            }
            catch (Exception e)
            {

                Wpf.Library.Util.HandleException(e);
            }
            LoadData();
            TitleTextBlock.Text = ReportResources.SimboloMoneda;
        }


        /// <summary>
        /// Cargo la data inicial de la pantalla.
        /// </summary>
        private void LoadData()
        {
      
            // The country's card list fills the combo, and the first card is selected by default.
            ResultadoOperacionGenerica<List<Tarjeta>> resultado = OrquestadorRegionalizacion.ObtenerTarjetasTodasByPais();
            this.CardComboBox.ItemsSource = resultado.Valores;
            this.CardComboBox.SelectedIndex = 0;
            AmountTextBox.Text = montoAPagarConTarjeta.ToString();
        }

        /// <summary>
        /// Returns an empty string when the amount is present and decimal. Otherwise it returns the
        /// message for the first failed check.
        /// </summary>
        private string CheckData()
        {
            StringBuilder sb = new StringBuilder();

            if (string.IsNullOrEmpty(AmountTextBox.Text))
            {
                return Util.Item(ValidationResources.INGRESE_MONTO);
            }

            if (!Util.EsDecimal(AmountTextBox.Text))
            {
                return Util.Item(ValidationResources.MONTO_INVALIDO);
            }

            return sb.ToString();
        }
        /// <summary>
        /// Guardo el RecaudoTarjeta.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnIngresar_Click(object sender, RoutedEventArgs e)
        {
            string mensaje = CheckData();
            if (!string.IsNullOrEmpty(mensaje))
            {
                Util.ShowWarning(Recursos.RECAUDO_TARJETA, mensaje);
                return;
            }
            //Chequeo que el monto ingresado sea al menos mayor a 0 , de lo contrario me paró.
            if (!Util.EsDecimalPositivo(AmountTextBox.Text))
            {
                Util.ShowWarning("Monto a recaudar" , mensaje);
                return;
            }

            //Chequeo que no se halla superado el valor a pagar o a recaudar via tarjeta..
            if (esMontoTotalAPagarConTarjeta)
            {
                // For example, with a total of 100 and 120 entered, the question shows 20.
                // Declining returns without saving.
                if (Util.Parse(AmountTextBox.Text) > montoAPagarConTarjeta)
                {
                    decimal monto = Util.Parse(AmountTextBox.Text) - montoAPagarConTarjeta;
                    if (!Util.ShowQuestion(Recursos.RECAUDO_TARJETA, string.Format(Recursos.SUPERO_MONTO_A_PAGAR_SE_RECAUDA_CON_TARJETA, monto), null)) { return; }
                }
            }

            RecaudoTarjetaVO recaudo = new RecaudoTarjetaVO()
            {
                Fecha = DateTime.Now,
                Tarjeta = CardComboBox.SelectedItem as Tarjeta,
                Monto = Util.Parse(AmountTextBox.Text),
                Comision = Util.Parse(CommissionTextBox.Text)
            };



            // DebeCerrar is raised before the id reaches the listeners.
            int id = orqPagos.AgregarRecaudoTarjeta(recaudo);
            if (DebeCerrar != null)
            {
                DebeCerrar(this, new BaseLibrary.GenericEventArgs<bool>(true));
            }
            if (idChanged != null)
            {
                idChanged(this, new GenericEventArgs<int>(id));
            }
        }

        void ingresarButton_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e))
                {
                    // Moving focus raises AmountTextBox LostFocus, which updates
                    // montoAPagarConTarjeta (when no fixed total was given) before the button is used.
                    this.UpdateLayout();
                    ConfirmButton.Focus();
                }
            }
            catch (Exception ex)
            {

                Util.HandleException(ex);
            }
        }

        void comisionaxtextbox_LostFocus(object sender, RoutedEventArgs e)
        {
            // An empty commission passes this check. A non-empty one must be a positive decimal.
            if(!string.IsNullOrEmpty(CommissionTextBox.Text) && !Util.EsDecimalPositivo(CommissionTextBox.Text))
            {
                Util.ShowWarning(Recursos.COMISION_TARJETA , Recursos.COMISION_TARJETA_DEBE_SER_MAYOTA_A_0);
                return;
            }

            // The commission must be lower than montoAPagarConTarjeta, which is 0 in parameterless
            // mode until the amount box first loses focus. For example, with 50 as the amount and
            // 50 as the commission, the user is warned, the amount is reset to 50 and the
            // commission to "0".
            if (Util.Parse(CommissionTextBox.Text) >= montoAPagarConTarjeta)
            {
                Util.ShowWarning(Recursos.COMISION_TARJETA, "La comisión debe ser menor al monto a pagar.");
                AmountTextBox.Text = montoAPagarConTarjeta.ToString();
                CommissionTextBox.Text = "0";
                return;
            }
        }


        void MontoTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // When the amount is not a decimal, the user is warned and montoAPagarConTarjeta keeps
            // its previous value.
            if (!Util.EsDecimal(AmountTextBox.Text))
            {
                Util.ShowWarning(Recursos.COMISION_TARJETA, Recursos.COMISION_TARJETA_DEBE_SER_MAYOTA_A_0);
                return;
            }
            
            // Without a fixed total, the commission check compares against this entered value.
            if (!esMontoTotalAPagarConTarjeta)
            {
                montoAPagarConTarjeta = Util.Parse(AmountTextBox.Text);
            }
          
        }

    }
}
