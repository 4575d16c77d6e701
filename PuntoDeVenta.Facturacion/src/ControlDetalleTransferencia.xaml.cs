/*
 * Lists the products in a transfer inside a popup-hosted control and, when a nonzero remito code
 * is given, lets the user print that remito. The constructor stores the code and list, hides the
 * button if there is no code, and binds the grid and count label; the click handler later loads
 * the remito by the stored code.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using Wpf.Library;

namespace PuntoDeVenta
{
    public sealed partial class ControlDetalleTransferencia : UserControl, Wpf.Library.IPopupChild
    {
        private List<TransferenciaProdVO> _listado;
        private int? _codRemito;
        public ControlDetalleTransferencia(int? pCodRemito, List<TransferenciaProdVO> pListado)
        {
            InitializeComponent();
            try
            {
                _codRemito = pCodRemito;
                // Both null and 0 mean no remito, so the button stays hidden and the click handler
                // only runs with a nonzero value.
                if (!_codRemito.HasValue || _codRemito == 0)
                    btn_verRemito.Visibility = Visibility.Collapsed;

                _listado = pListado;
                APDataGridProductos.ItemsSource = _listado;

                // With 3 items the label reads "Productos transferidos (3)"; a null list throws
                // here and goes to the handler.
                TextBlock_cantidadProds.Text = string.Format("Productos transferidos ({0})", _listado.Count);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }


        private void btn_verRemito_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The .Value call is unguarded because the button is shown only when the
                // constructor saw a nonzero code.
                Remito remito = new OrquestadorRemitos().ObtenerRemito(_codRemito.Value);

                // A null result means the lookup found nothing, so the user gets a warning naming
                // the code instead of a printout.
                if (remito != null)
                    ImpresionHelper.ImprimirRemitoTelerik(remito, null, false);
                else
                    Wpf.Library.Util.ShowWarning("AVISO", string.Format("Se observa que el remito id #{0} no existe o la informacion es incorrecta. No se mostrará el remito", _codRemito));
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }

        }
    }
}
