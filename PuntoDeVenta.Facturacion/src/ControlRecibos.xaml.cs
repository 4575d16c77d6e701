/*
 * Lists receipts issued between two chosen dates in a grid and lets the user open a receipt's
 * detail, create a new receipt, or reprint the selected one. Every action leads back to
 * ConsultarRecibos, which asks the single orchestrator field for the date range and rebinds the
 * grid, so the list is refreshed after each dialog closes. Each event handler catches exceptions
 * and passes them to Util.HandleException instead of letting them escape the UI.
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
    public sealed partial class ControlRecibos : UserControl, IPopupChild
    {
        #region Constructores
        public ControlRecibos()
        {
            try
            {
                this.InitializeComponent();

                // Both pickers must hold a date before ConsultarRecibos runs below, since it reads
                // SelectedDate.Value; starting both on today gives an initial range of just the
                // current day.
                this.dpDesde.SelectedDate = DateTime.Today;
                this.dpHasta.SelectedDate = DateTime.Today;
                this.textBlockTituloComprobante.Text = TipoFacturaEnum.RA.NombreMostrar();
                ConsultarRecibos();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void botonFiltrar_Click(object sender, RoutedEventArgs e)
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
            // SelectedDate is nullable, so if the user clears either picker, .Value throws
            // InvalidOperationException, which reaches the calling handler's catch.
            var resultado = this.orq.ObtenerRecibos(this.dpDesde.SelectedDate.Value, this.dpHasta.SelectedDate.Value);
            // On a failed result the method returns early and the grid keeps whatever rows it
            // showed before.
            if (!Util.EvaluarResultadoOperacionSinOk(resultado, "Consulta Recibos"))
                return;

            this.dgListado.ItemsSource = resultado.Valores;
        }

        private void botonDetalle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Recibo rec = this.dgListado.SelectedItem as Recibo;

                var ventana = Util.CrearPopup("Detalle del Recibo", 700, 370, new ControlDetalleRecibo(rec)) as Window;
                // Subscribed before ShowDialog so that the list is queried again once the detail
                // popup closes, picking up any change made there.
                ventana.Closed += new EventHandler(ventana_Closed);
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

        private void ibNuevaEntrada_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string nombreVentana = String.Empty;
               
                nombreVentana = "Recibo";
                

                var ventana = Util.CrearPopup(nombreVentana, 900, 580, new ControlFacturacion(TipoFacturaEnum.RA)) as Window;
                ventana.ShowDialog();
                // ShowDialog blocks until the popup closes, so this refresh runs afterwards and
                // shows the receipt just created.
                this.ConsultarRecibos();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void botonReimprimir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Recibo rec = this.dgListado.SelectedItem as Recibo;
                if (rec == null)
                {
                    Util.ShowWarning("Debe seleccionar el Recibo a Imprimir", "Entradas de Sistema");
                    return;
                }

                ImpresionHelper.ImprimirReciboTelerik(rec, null);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        #endregion
        #region Miembros

        OrquestadorRecibos orq = new OrquestadorRecibos();

        #endregion        
    }
}
