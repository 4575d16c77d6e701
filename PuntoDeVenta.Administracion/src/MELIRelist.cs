/*
 * Relists a listing through OrquestadorMELI. The constructor fills the form from the listing, and
 * the button handler checks the entered quantity and price. It then calls Relist with the chosen
 * listing type and asks the host popup to close by raising DebeCerrar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Wpf.Library;
using ElleVex.Modelo;
using BaseLibrary;
using BaseLibrary.MELI;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for MELIRelist.xaml
    /// </summary>
    public partial class MELIRelist : UserControl, Wpf.Library.IPopupChild, Wpf.Library.IPopupChildClose
    {
        OrquestadorMELI oMELI = new OrquestadorMELI();
        Listing listing;

        public event EventHandler<GenericEventArgs<Boolean>> DebeCerrar;

        public MELIRelist(Listing listing)
        {
            InitializeComponent();

            this.listing = listing;
            // The first available type is preselected, so SelectedValue is set when the handler
            // reads it.
            listingTypeComboBox.ItemsSource = oMELI.GetAvailableListingTypesRelist();
            listingTypeComboBox.SelectedIndex = 0;
            quantityTextBox.Text = listing.available_quantity.ToString();
            // listing.price must hold a value, since .Value is read. The price is shown with two
            // decimal places, so 1500 appears as 1500.00.
            priceTextBox.Text = listing.price.Value.ToString("0.00");
        }

        void SalirCambiosDisponibles(object sender, RoutedEventArgs e)
        {
            try
            {
                int cantidadDisponible;
                Decimal precio;

                // Only the quantity is range-checked. It must parse and be zero or more, which
                // keeps the uint cast below lossless: "5" passes, while "-1" or "abc" stops here
                // with a warning.
                if (!int.TryParse(quantityTextBox.Text, out cantidadDisponible)
                    || !decimal.TryParse(priceTextBox.Text, out precio)
                    || cantidadDisponible < 0)
                {
                    Util.ShowWarning("Celdas incorrectas", "Debe ingresar cantidad disponible");
                    return;
                }

                oMELI.Relist(listing, (uint)cantidadDisponible, precio, listingTypeComboBox.SelectedValue.ToString());
                Util.ShowInfo("Operación exitosa", "El item fue relistado correctamente");

                if (DebeCerrar != null)
                    DebeCerrar.Invoke(this, new GenericEventArgs<bool>(true));
            }
            catch (Exception ex)
            {
                // A failed Relist lands here, so DebeCerrar is not raised and the popup stays open
                // for another try.
                Util.HandleException(ex);
            }
        }
    }
}
