/*
 * A WPF user control for keeping the list of cards. It shows the cards returned for the current
 * country in a grid, adds a card after checking its fields and rejecting duplicates, and sends
 * edited instalment interest values back through the orchestrator. The grid's ItemsSource is
 * shared state: Cargar replaces it, and the update button reads it back. Edited grid cells are
 * checked and reformatted before they are committed. The Enter key moves focus from the name box
 * to the credit option and then to the save button.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using Microsoft.Windows.Controls;
using Wpf.Library;
using System.Collections.Generic;
using System.Windows.Controls;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlTarjetas.xaml
    /// </summary>
    public sealed partial class ControlTarjetas : System.Windows.Controls.UserControl, IPopupChild
    {
        #region VARIABLES

        /// <summary>
        /// One orchestrator instance handles the duplicate check, the insert and the interest
        /// update for the lifetime of the control.
        /// </summary>
        private readonly OrquestadorTarjeta _orquestador = new OrquestadorTarjeta();
        #endregion //VARIABLES

        #region CONSTRUCTORES

        /// <summary>
        /// Any failure while building or loading is passed to Util.HandleException and not
        /// rethrown, so the control can still be created with its grid left empty.
        /// </summary>
        public ControlTarjetas()
        {
            try
            {
                Iniciar();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// InitializeComponent must run first, because Cargar uses cardsDataGrid, which is created
        /// from the XAML. The instalment check runs before the first load.
        /// </summary>
        private void Iniciar()
        {
            InitializeComponent();
            OrquestadorTarjeta.ValidarCuotasTarjetas();
            Cargar();
        }

        #endregion //CONSTRUCTORES

        #region METODOS DE CARGA

        /// <summary>
        /// Each call assigns a new list to the grid, so the update button always sends the
        /// collection that is currently shown, including edits made in its cells.
        /// </summary>
        private void Cargar()
        {
            cardsDataGrid.ItemsSource = OrquestadorRegionalizacion.ObtenerTarjetasByPais(); 
        }

        private void LimpiarControles()
        {
            cardNameTextBox.Text = string.Empty;
            creditRadioButton.IsChecked = false;
            debitRadioButton.IsChecked = false;
        }

      
        #endregion //METODOS DE CARGA

        #region METODOS DE EVENTOS
        /// <summary>
        /// Returns the first missing-field message, or an empty string when nothing is missing;
        /// callers treat an empty result as success. For example, a name of "Visa" with neither
        /// option checked gives the second message.
        /// </summary>
        private string CamposObligatorios()
        {

            if (string.IsNullOrEmpty(cardNameTextBox.Text))
            {
                return Util.Item(ValidationResources.Sistema_Nombre_Tarjeta);
            }
            if (!creditRadioButton.IsChecked.Value)
                if (!debitRadioButton.IsChecked.Value)
                {
                    return Util.Item(StringTable.Lookup(-210865546));
                }
            return string.Empty;
        }


        private void btnIngresar_Click(object sender, RoutedEventArgs e)
        {
            var campos = CamposObligatorios();
            if (!string.IsNullOrEmpty(campos))
            {
                Util.ShowWarning(StringTable.Lookup(-210889616), campos);
                return;
            }
            // Validation has already made sure one option is checked, so a false Escredito means
            // debit. New cards always start enabled.
            TarjetaVO TarjVO = new TarjetaVO() { NombreTarjeta = cardNameTextBox.Text, Escredito = creditRadioButton.IsChecked ?? false, EsHabilitada = true };
            if (_orquestador.ExisteTarjetaConEstosDatos(TarjVO))
            {
                Util.ShowWarning(StringTable.Lookup(-210889616), StringTable.Lookup(-210865497));
                return;
            }

            _orquestador.AgregarTarjeta(TarjVO);
            Util.ShowInfo(StringTable.Lookup(-210889616), string.Format(StringTable.Lookup(-210865440), TarjVO.NombreTarjeta));
            LimpiarControles();
            Cargar();
        }

        /// <summary>
        /// Any exception from the update is caught and shown as an information message, so nothing
        /// propagates to the WPF dispatcher.
        /// </summary>
        private void btnActualizar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _orquestador.ActualizarInteresCuota(cardsDataGrid.Items.SourceCollection as List<TarjetaVO>);
                Util.ShowInfo(StringTable.Lookup(-210889616), StringTable.Lookup(-210865389));
            }
            catch (Exception)
            {
                Util.ShowInfo(StringTable.Lookup(-210889616), StringTable.Lookup(-210865335));
            }
        }

        /// <summary>
        /// A fixed substring is removed from the typed text first. Empty text is accepted
        /// unchanged. Non-decimal text cancels the edit and clears the cell. Values of 100 or more
        /// cancel the edit and reset the cell to fixed text. Anything else is rounded and
        /// rewritten.
        /// </summary>
        private void dgrCuotaTarjeta_CellEditEnding(object sender, Microsoft.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            var item = ((e.EditingElement as System.Windows.Controls.TextBox).Text).Replace(StringTable.Lookup(-210767180), string.Empty);

                if (string.IsNullOrEmpty(item))
                {
                    return;
                }

                if (!string.IsNullOrEmpty(item) && !Util.EsDecimal(item))
                {
                    Util.ShowWarning(StringTable.Lookup(-210889616), StringTable.Lookup(-210886430));
                    e.Cancel = true;
                    (e.EditingElement as System.Windows.Controls.TextBox).Text = string.Empty;
                    return;
                }

                // 99.9999 passes this check, while 100 is rejected.
                if (Util.Parse(item) >= 100)
                {
                    Util.ShowWarning(StringTable.Lookup(-210889616), StringTable.Lookup(-210865278));
                    e.Cancel = true;
                    (e.EditingElement as System.Windows.Controls.TextBox).Text = StringTable.Lookup(-210865232);
                    return;
                }

                // Rounds to four places using decimal's default to-even midpoint rule, so
                // 12.345678 becomes 12.3457. The format applied then depends on whether the
                // rounded text contains a given substring.
                item = Math.Round(decimal.Parse(item), 4).ToString();
                if (item.Contains(StringTable.Lookup(-210821388)))
                {
                    (e.EditingElement as System.Windows.Controls.TextBox).Text = string.Format(StringTable.Lookup(-210865217), item);
                    return;
                }
                (e.EditingElement as System.Windows.Controls.TextBox).Text = string.Format(StringTable.Lookup(-210865205), item);
               

        }

        /// <summary>
        /// Any exception from setting focus is swallowed, so loading continues.
        /// </summary>
        private void ControlTarjetas_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                cardNameTextBox.Focus();
            }
            catch
            {
            }
        }

        /// <summary>
        /// UpdateLayout runs before Focus so that the target control is laid out when it takes
        /// focus.
        /// </summary>
        private void TextBoxKeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                UpdateLayout();
                creditRadioButton.Focus();
            }
        }


        private void RadioButtonKeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                UpdateLayout();
                saveButton.Focus();
            }
        }

        /// <summary>
        /// Does the same as RadioButtonKeyUp: Enter sends focus to the save button.
        /// </summary>
        private void rbnCuenta_KeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                UpdateLayout();
                saveButton.Focus();
            }

        }
        #endregion //METODOS DE EVENTOS
    }
}
