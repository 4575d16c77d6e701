/*
 * Lists in a popup the products recorded for a Senia id, loaded through OrquestadorSenia. When no
 * id is given, the grid stays empty.
 */
using System;
using System.Windows.Controls;
using ElleVex.Modelo;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlDetalleProductosSenia.xaml
    /// </summary>
    public partial class ControlDetalleProductosSenia : UserControl, IPopupChild
    {
        private OrquestadorSenia _OrquestadorSenia;
        private int? seniaId;

        public ControlDetalleProductosSenia(int? id_Senia)
        {
            this.seniaId = id_Senia;
            this.inicializar();
        }

        private void inicializar()
        {
            // InitializeComponent sits outside the try, so a failure there propagates to the
            // caller.
            this.InitializeComponent();
            
            try
            {
                this._OrquestadorSenia = new OrquestadorSenia();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
            this.OnConfigureAditionalData();
        }

        //configura informacion adicional (seña ya guardada)
        private void OnConfigureAditionalData()
        {
            // With a null id there is nothing saved to show, so the grid is left empty.
            if (!this.seniaId.HasValue)
            {
                return;
            }
                
            //configuro el detalle de la seña
            this.DataGridDetalleProductoSenia.ItemsSource = this._OrquestadorSenia.GetProductosByIdSenia(this.seniaId.Value);
        }
    }
}
