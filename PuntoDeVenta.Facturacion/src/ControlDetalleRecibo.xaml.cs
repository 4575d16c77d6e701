/*
 * Shows in a popup the payments of a receipt, next to the IVA, subtotal, discount and total
 * amounts of the receipt's invoice. Failures while filling the view are reported through
 * Util.HandleException.
 */
using System;
using System.Windows.Controls;
using ElleVex.Entities;
using Wpf.Library;

namespace PuntoDeVenta {
    public partial class ControlDetalleRecibo : UserControl, IPopupChild {

        public ControlDetalleRecibo(Recibo recibo)
        {
            try
            {
                this.InitializeComponent();
                this.DataGridPagos.ItemsSource = recibo.Pago;
                this.txtIVA21.Text = recibo.Factura.importeIva.Value.ToString("N2");
                // importeIva105 is shown only when it has a value; otherwise the field keeps its
                // default text.
                if (recibo.Factura.importeIva105.HasValue)
                {
                    this.txtIVA105.Text = recibo.Factura.importeIva105.Value.ToString("N2");
                }
                this.txtsubtotal.Text = recibo.Factura.subtotal.ToString("N2");
                this.txtDescuentos.Text = recibo.Factura.TotalDescuentos.ToString("N2");
                this.txtTotal.Text = recibo.Factura.total.ToString("N2");
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
    }
}
