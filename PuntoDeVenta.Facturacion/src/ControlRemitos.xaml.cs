/*
 * Lists delivery notes issued between two dates, with actions to view detail, create a new one,
 * reprint, and optionally delete the selected note. All refreshes go through the parameterless
 * ConsultarRecibos, which queries the _orq field for the picker range and rebinds the grid; the
 * overload with event arguments only wraps it in the usual try/catch so it can serve as a click
 * handler. Deletion is offered only when two cached configuration flags are both on, and each
 * handler routes exceptions to Util.HandleException.
 */
using System;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using Wpf.Library;
using System.Windows;
using System.Windows.Controls;

namespace PuntoDeVenta
{
    public sealed partial class ControlRemitos : UserControl, IPopupChild
    {
        #region Constructores
        public ControlRemitos()
        {
            try
            {
                InitializeComponent();

                // Dates are set before the first query because ConsultarRecibos reads
                // SelectedDate.Value, which throws on an empty picker.
                this.DatePickerDesde.SelectedDate = DateTime.Today;
                this.DatePickerHasta.SelectedDate = DateTime.Today;
                this.textBlockTituloComprobante.Text = TipoFacturaEnum.R.NombreMostrar();

                this.ConsultarRecibos();

                // The delete button is made visible only when both RemitoDescuentaStock and
                // EliminarRemitoSubirStock are true; if either flag is off, this code does not
                // touch the button's visibility.
                if (ElleVex.Modelo.Cache.Configuraciones.RemitoDescuentaStock && ElleVex.Modelo.Cache.Configuraciones.EliminarRemitoSubirStock)
                {
                    this.BotonEliminarRemito.Visibility = System.Windows.Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void ConsultarRecibos(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ConsultarRecibos();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void ConsultarRecibos()
        {
            var resultado = this._orq.ObtenerRemitos(this.DatePickerDesde.SelectedDate.Value, this.DatePickerHasta.SelectedDate.Value);
            if (!Util.EvaluarResultadoOperacionSinOk(resultado, "Consulta Remitos"))
                return;

            this.dgListado.ItemsSource = resultado.Valores;
        }

        private void ButtonDetalle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Remito rec = this.dgListado.SelectedItem as Remito;

                // The detail popup here is ControlDetalleFactura, given the selected Remito; the
                // Closed subscription makes the grid query again after the popup is dismissed.
                var ventana = Util.CrearPopup("Detalle del Remito", 700, 370, new ControlDetalleFactura(rec)) as Window;
                ventana.Closed += new EventHandler(this.ventana_Closed);
                ventana.ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        void ventana_Closed(object sender, EventArgs e)
        {
            try
            {
                this.ConsultarRecibos();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void IBNuevaEntrada_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var ventana = Util.CrearPopup("Remito", 900, 580, new ControlFacturacion(TipoFacturaEnum.R)) as Window;
                
                ventana.ShowDialog();

                this.ConsultarRecibos();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void ButtonReimprimir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Remito rec = this.dgListado.SelectedItem as Remito;
                if (rec == null)
                {
                    Util.ShowWarning("Debe seleccionar el Remito a Imprimir", "Entradas de Sistema");
                    return;
                }

                ImpresionHelper.ImprimirRemitoTelerik(rec, null, false);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        #endregion
        #region Miembros

        private OrquestadorRemitos _orq = new OrquestadorRemitos();

        #endregion

		private void BotonEliminarRemito_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Remito remito = this.dgListado.SelectedItem as Remito;
				if (remito == null)
				{
					Util.ShowWarning("Debe seleccionar el Remito a Eliminar", "Entradas de Sistema");
					return;
				}

				// Nothing is deleted unless the user confirms; a declined question returns with
				// the grid unchanged.
				if (!Util.ShowQuestion("¿Esta seguro de eliminar el Remito?", "Entradas del Sistema"))
					return;

				// A new OrquestadorRemitos is built for this call instead of reusing _orq. If the
				// call throws, the success message and the refresh below are skipped and the catch
				// reports the error.
				new OrquestadorRemitos().EliminarRemitoSubirStock(remito);

				Util.ShowInfo("El Remito fue eliminado exitosamente", "Entradas del Sistema");
				this.ConsultarRecibos();

			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}
    }
}
