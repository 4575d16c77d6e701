/*
 * Lets the user apply a bulk price change to products, either as a percentage or as a fixed
 * amount, after checking the entered value and asking for confirmation. The click handler
 * validates and confirms, then LlamarOrquestador passes the mode and value to
 * OrquestadorProductos.ModificarPrecios and reports the outcome.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BaseLibrary;
using ElleVex.Modelo;
using Microsoft.Win32;
using Wpf.Library;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;

namespace PuntoDeVenta {
    /// <summary>
    /// Interaction logic for ControlModificacionPrecios.xaml
    /// </summary>
    public sealed partial class ControlModificacionPrecios : UserControl {
		#region private\protected members

		private OrquestadorProductos orquestador;
        private bool suspenderUpdateLayout;

		#endregion

        #region constructor

        public ControlModificacionPrecios() {
            this.InitializeComponent();
            this.orquestador = new OrquestadorProductos();
            TitleBlock.Text = PrintResources.tituloModificacionPrecios();
        }
		#endregion

		#region Events

        /// <summary>
        /// Pressing Enter in the value box forces a layout pass and then moves focus to the confirm
        /// button; suspenderUpdateLayout is true only during that pass.
        /// </summary>
        private void rntxtValor_KeyUp(object sender, System.Windows.Input.KeyEventArgs e) {
            if(Util.Enter(e)) {
                suspenderUpdateLayout = true;
                this.UpdateLayout();
                ConfirmButton.Focus();
                suspenderUpdateLayout = false;
            }
        }

        /// <summary>
        /// The value must be above zero in both modes and at most 100 in percent mode: 150 is
        /// rejected as a percentage but accepted as an amount. The user is asked only after both
        /// checks pass, and declining leaves prices untouched.
        /// </summary>
        private void OnBotonAceptarClick(object sender, RoutedEventArgs e) {
            try {
                if(Util.Parse(PriceTextBox.Text) <= 0) {
                    Util.ShowWarning("Modificación de precios", "El valor ingresado es incorrecto.");
                } else if(PercentRadio.IsChecked.Value && Util.Parse(PriceTextBox.Text) > 100) {
                    Util.ShowWarning("Modificación de precios", "El valor ingresado es incorrecto.");
                } else if(Util.ShowQuestion("Modificar precios", "¿Esta seguro que desea modificar los precios?", null)) {
                    this.LlamarOrquestador();
                }
            } catch (Exception exception) {
                Util.HandleException(exception);
            }
        }
		#endregion

		#region Private Methods

		private void LlamarOrquestador() {
            // The radio state selects percent or amount mode, and the text is parsed again from
            // the same box that was just validated.
            ResultadoOperacion resultado = this.orquestador.ModificarPrecios(PercentRadio.IsChecked.Value, Util.Parse(PriceTextBox.Text));
            Util.EvaluarResultadoOperacion(resultado, "Los productos se han modificado exitosamente.");
        }

		#endregion
	}
}
