/*
 * Lists remitos between two dates in RemitosGrid and refreshes the list on search, on a date
 * change and after a deletion. The user can print the selected remito, or delete it while
 * returning its products to stock. Both dates start at today before the first query, and the
 * delete-with-stock button appears only when two configuration flags are on.
 */
using ElleVex.Entities;
using ElleVex.Modelo;
using static ElleVex.Modelo.Cache;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlRemitos.xaml
    /// </summary>
    public partial class ControlRemitos : UserControl, IPopupChild
    {
        /// <summary>
        /// Used by the query methods; the stock deletion creates its own OrquestadorRemitos
        /// instead.
        /// </summary>
        private OrquestadorRemitos orquestador = new OrquestadorRemitos();
        public ControlRemitos()
        {
            try
            {
                InitializeComponent();

                // Both dates need values, because ConsultarRemitos reads SelectedDate.Value, which
                // throws when a picker has no date.
                this.FromDatePicker.SelectedDate = DateTime.Today;
                this.ToDatePicker.SelectedDate = DateTime.Today;

                this.HeaderText.Text = PrintResources.GetNombreSucursal();

                ConsultarRemitos();

                // The button is only made visible when both flags are true; nothing here hides it
                // otherwise.
                if (Configuraciones.RemitoDescuentaStock && Configuraciones.EliminarRemitoSubirStock)
                {
                    this.DeleteWithStockButton.Visibility = System.Windows.Visibility.Visible;
                }

            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Manejador de Buscar
        /// </summary>
        private void btnBuscar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ConsultarRemitos();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Consulta Remitos entre fechas
        /// </summary>
        private void ConsultarRemitos()
        {
            // A failed result is reported by EvaluarResultadoOperacionSinOk, and the grid keeps
            // its previous rows.
            var resultado = this.orquestador.ObtenerRemitos(this.FromDatePicker.SelectedDate.Value, this.ToDatePicker.SelectedDate.Value);
            if (!Util.EvaluarResultadoOperacionSinOk(resultado, "Buscar Comprobantes"))
            {
                return;
            }
            this.RemitosGrid.ItemsSource = resultado.Valores;
        }

        /// <summary>
        /// Cambio de Fechas
        /// </summary>
        private void DatePicker_SelectedDateChanged(object sender, EventArgs e)
        {
            try
            {
                this.ConsultarRemitos();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Picks the second print argument in order. A client whose razonSocial contains "prueba"
        /// in any letter case gives "Remito Anterior". Otherwise, a detail whose descripcion
        /// contains "Costo Envio" (case-sensitive) gives "Remito con Envío". Anything else gives
        /// null.
        /// </summary>
        private void btnImprimirRemito_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Remito selectedRemito = RemitosGrid.SelectedItem as Remito;
                if (selectedRemito == null)
                {
                    Util.ShowWarning(AppMessages.MensajeListaVaciaTitulo, "Seleccione un registro");
                    return;
                }
                if (selectedRemito.Cliente != null && selectedRemito.Cliente.razonSocial.ToLower().Contains("prueba"))
                {
                    ImpresionHelper.ImprimirRemitoTelerik(selectedRemito, "Remito Anterior", false);
                }
                else if (selectedRemito.RemitoDetalle.Where(x => x.descripcion.Contains("Costo Envio")).Any())
                {
                    ImpresionHelper.ImprimirRemitoTelerik(selectedRemito, "Remito con Envío", false);
                }
                else
                {
                    ImpresionHelper.ImprimirRemitoTelerik(selectedRemito, null, false);
                }

            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Needs a selected row and a confirmation. After EliminarRemitoSubirStock returns, the
        /// list is queried again so the deleted remito disappears; a failure skips both the message
        /// and the refresh.
        /// </summary>
        private void btnDevolverStock_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Remito selectedRemito = RemitosGrid.SelectedItem as Remito;
                if (selectedRemito == null)
                {
                    Util.ShowWarning(AppMessages.MensajeListaVaciaTitulo, "Seleccione un registro");
                    return;
                }
                if (!Util.ShowQuestion("Eliminar Remito", "Está seguro que quiere eliminar el Remito y subir los productos al stock?"))
                {
                    return;
                }
                OrquestadorRemitos orquestador = new OrquestadorRemitos();
                orquestador.EliminarRemitoSubirStock(selectedRemito);
                Util.ShowInfo("Eliminar Remito", "Remito eliminado y Productos subidos al stock.");
                this.ConsultarRemitos();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
    }
}
