/*
 * Shows cash-book movements in a grid inside a popup. For current-account movements, the first two
 * columns are hidden, the sixth is shown, and the seventh is renamed and narrowed to 80. Other
 * callers keep the layout defined in XAML.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Windows.Controls;
using Wpf.Library;
using ElleVex.Entities;
using ElleVex.Modelo;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlDetalleCaja.xaml
    /// </summary>
    public partial class ControlDetalleCaja : UserControl, IPopupChild
    {
        public ControlDetalleCaja(List<Caja> cajas, bool esMovimientoCtaCte)
        {
            try
            {
                InitializeComponent();
                // The list is bound as given. Setup errors are reported through HandleException
                // rather than thrown to the caller.
                this.CajasGrid.ItemsSource = cajas;

                if (esMovimientoCtaCte)
                {
                        this.ColumnTwo.Visibility = Visibility.Collapsed;
                        this.ColumnOne.Visibility = Visibility.Collapsed;
                        this.ColumnSix.Visibility = Visibility.Visible;
                        this.ColumnSeven.Header = Trans.IngresoEgreso;
                        this.ColumnSeven.Width = 80;
                } 
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        
    }
}
