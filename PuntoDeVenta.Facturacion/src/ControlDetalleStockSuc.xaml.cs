/*
 * Shows a date and a product list inside a popup-hosted control; the constructor puts the date in
 * the text block and binds the list to the grid, passing any error to the shared handler.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElleVex.Entities;
using Wpf.Library;

namespace PuntoDeVenta
{
    public sealed partial class ControlDetalleStockSuc : UserControl, Wpf.Library.IPopupChild
    {
        public ControlDetalleStockSuc(string pFecha, List<ProductoVO> pListado)
        {
            try
            {
                // InitializeComponent sits inside the try, so errors while loading the markup go
                // to the same handler as errors from the assignments.
                InitializeComponent();
                TextBlockFecha.Text = pFecha;
                APDataGridProductos.ItemsSource = pListado;
                
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        
        }
    }
    
}
