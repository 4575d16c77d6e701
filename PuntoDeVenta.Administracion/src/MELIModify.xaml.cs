/*
 * Edits the quantity, price and HTML description of a MELI publication, and on accept sends the
 * updated publication through OrquestadorMELI.Modificar before asking the host to close.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Wpf.Library;
using BaseLibrary;
using ElleVex.Modelo.Entities;
using WPF_WYSIWYG_HTML_Editor;
using ElleVex.Modelo;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for MELIModify.xaml
    /// </summary>
    public sealed partial class MELIModify : UserControl, IPopupChild, IPopupChildClose
    {
        private MELIPublicacion meliPub;
        private OrquestadorMELI ctrlMELI = new OrquestadorMELI();        
        public MELIModify(MELIPublicacion prod)
        {
            this.InitializeComponent();
            meliPub = prod;            
            // The #.## format shows a quantity of 0 as an empty box, and $0.00 shows a price of
            // 12.5 as $12.50, which the accept handler strips back to 12.50.
            quantityBox.Text = prod.cantidad.ToString("#.##");
            priceBox.Text = prod.precio.ToString("$0.00");
        }        

        /// <summary>
        /// Both boxes must parse, the quantity as an integer and the price after removing $, or the
        /// publication is left unchanged and a warning is shown.
        /// </summary>
        private void btnAceptar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Int32 cantidad;
                Decimal precio;
                if (!Int32.TryParse(quantityBox.Text, out cantidad) || !Decimal.TryParse(priceBox.Text.Replace("$", ""), out precio))
                {
                    Util.ShowWarning("Información", "Los datos ingresados son inválidos.");
                    return;
                }
                meliPub.cantidad = cantidad;
                meliPub.precio = precio;
                ctrlMELI.Modificar(meliPub);
                Util.ShowInfo("Información", "Ítem modificado exitosamente");

                if (DebeCerrar != null) DebeCerrar(this, new GenericEventArgs<bool>(true));
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the editor modally on the current description and stores whatever GetHTML
                // returns, however the dialog was closed; the publication is not sent to Modificar
                // from here.
                WebEditor web = new WebEditor(meliPub.MELIHTMLDescription);
                web.ShowDialog();
                meliPub.MELIHTMLDescription = web.GetHTML();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
    }
}
