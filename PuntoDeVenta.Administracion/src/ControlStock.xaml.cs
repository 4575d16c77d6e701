/*
 * Finds products by text and lists them in the grid. Buscar runs from the button or from Enter in
 * the search box, ignores a blank search, and replaces the grid's items with what
 * OrquestadorProductos.ObtenerProductos returns. Exceptions are shown by Util.HandleException.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ElleVex.Modelo;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Looks up the stock of the products whose code or description holds the text given.
    /// </summary>
    public sealed partial class ControlStock : UserControl, IPopupChild
    {
        private readonly OrquestadorProductos _orquestador = new OrquestadorProductos();

        public ControlStock()
        {
            InitializeComponent();
            // Focus is set on Loaded, since the box can't take focus before the control is shown.
            Loaded += (s, e) => BusquedaTextBox.Focus();
        }

        private void Buscar()
        {
            string texto = BusquedaTextBox.Text.Trim();
            if (texto.Length == 0)
                return;
            StockGrid.ItemsSource = _orquestador.ObtenerProductos(texto).Valores;
        }

        private void Buscar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Buscar();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void BusquedaTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e))
                    Buscar();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
    }
}
