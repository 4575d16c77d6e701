/*
 * Shows a list of product transfer lines in a grid, with a quantity total, and can print the
 * related remito. The constructor binds the list and hides printing when there is no remito id.
 * The print handler loads the remito by that id and prints it, or warns if it is not found. Both
 * paths report errors through Util.HandleException.
 */
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlDetalleTransferencia.xaml
    /// </summary>
    public sealed partial class ControlDetalleTransferencia : UserControl, IPopupChild
    {
        List<TransferenciaProdVO> _transferencias;
        int? _idRemito;

        public ControlDetalleTransferencia(int? idRemito, List<TransferenciaProdVO> transferencias)
        {
            InitializeComponent();

            try
            {
                _idRemito = idRemito;

                // Null and zero both mean "no remito". Hiding the button here keeps
                // btnImprimir_Click from reading _idRemito.Value when there is no id.
                if (!_idRemito.HasValue || _idRemito == 0)
                {
                    this.PrintButton.Visibility = System.Windows.Visibility.Collapsed;
                }

                _transferencias = transferencias;
                ItemsGrid.ItemsSource = _transferencias;

                // Sums cantidad over all lines: quantities 2, 5 and 1 give "Total: 8", and an
                // empty list gives "Total: 0".
                TotalText.Text = string.Format("Total: {0}", _transferencias.Sum(t => t.cantidad));
            }
            catch (Exception exc)
            {
                Util.HandleException(exc);
            }           
        }

        private void btnImprimir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Remito remito = new OrquestadorRemitos().ObtenerRemito(_idRemito.Value);

                if (remito != null)
                    ImpresionHelper.ImprimirRemitoTelerik(remito, ReportResources.Traslado, false);
                else
                    Util.ShowWarning(Mensajes.Advertencia, string.Format(Mensajes.NoSeEncontroRemito, _idRemito));
            }
            catch (Exception exc)
            {
                Util.HandleException(exc);
            }
        }
    }
}
