/*
 * Lists a Remito's detail lines in a grid, passing any construction error to HandleException
 * instead of throwing.
 */
using System;
using System.Windows.Controls;
using Wpf.Library;
using ElleVex.Entities;

namespace PuntoDeVenta
{
    public sealed partial class ControlTicketCambio : UserControl, IPopupChild
    {
        public ControlTicketCambio(Remito remito)
        {
            try
            {
                InitializeComponent();
                // A null remito throws here and is caught below.
                dgDetalles.ItemsSource = remito.RemitoDetalle;
            }
            catch (Exception ex) { ex.HandleException(); }
        }
    }
}
