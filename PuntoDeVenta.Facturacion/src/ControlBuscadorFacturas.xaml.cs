/*
 * Shows the given invoices in a grid and stores the row the user picks, by the accept button or a
 * double-click. A valid pick raises DebeCerrar with true so the hosting popup closes, after which
 * the caller reads the stored invoice. With nothing selected, only a warning is shown and the
 * popup stays open.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BaseLibrary;
using ElleVex.Entities;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Lets the user pick one of several invoices that share a number; the choice is read back with
    /// ObtenerFacturaSeleccionada once the popup closes.
    /// </summary>
    public sealed partial class ControlBuscadorFacturas : UserControl, IPopupChild, IPopupChildClose
    {
        /// <summary>
        /// Null until a pick succeeds; a later attempt with no row selected resets it to null.
        /// </summary>
        private Factura facturaSeleccionada;

        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        public ControlBuscadorFacturas(List<Factura> facturas)
        {
            InitializeComponent();
            // The list is bound as given, so null or empty just leaves the grid blank.
            dgFacturas.ItemsSource = facturas;
        }

        public Factura ObtenerFacturaSeleccionada()
        {
            return facturaSeleccionada;
        }

        private void Seleccionar()
        {
            // The as-cast gives null when no row is selected.
            facturaSeleccionada = dgFacturas.SelectedItem as Factura;
            if (facturaSeleccionada == null)
            {
                Util.ShowWarning("Facturas", "Debe seleccionar una factura.");
                return;
            }
            // Without a subscriber the pick is still stored, but nothing closes the popup.
            if (DebeCerrar != null)
                DebeCerrar(this, new GenericEventArgs<bool>(true));
        }

        private void btnAceptar_Click(object sender, RoutedEventArgs e)
        {
            Seleccionar();
        }

        /// <summary>
        /// Double-click takes the same path as the accept button.
        /// </summary>
        private void dgFacturas_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Seleccionar();
        }
    }
}
