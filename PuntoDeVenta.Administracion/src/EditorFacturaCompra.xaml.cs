/*
 * A WPF popup control for editing an existing purchase invoice. The constructor loads the invoice
 * types, copies the invoice's fields into the input controls and fills the detail grid with rows
 * fetched by the invoice id. Saving writes the controls back onto the same entity object and
 * persists them with GlobalEntities.SaveChanges. Voiding hands the id, number, supplier and grid
 * rows to OrquestadorCompra. Save, close and void each raise DebeCerrar with true to ask the host
 * to close the popup, and any exception is passed to Util.HandleException instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Wpf.Library;
using ElleVex.Entities;
using BaseLibrary;
using ElleVex.Modelo;


namespace PuntoDeVenta
{
    public sealed partial class EditorFacturaCompra : UserControl,Wpf.Library.IPopupChild,Wpf.Library.IPopupChildClose
    {
        #region Miembros

        /// <summary>
        /// Se produce cuando se desea cerrar el formulario.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        /// <summary>
        /// The entity being edited. It is only changed in btnGuardar_Click, so values typed into
        /// the controls stay off the entity until the user saves.
        /// </summary>
        private FacturaCompra facturaCompra;
        #endregion
        #region Constructor
        public EditorFacturaCompra( FacturaCompra pFacturaCompra)
        {
            InitializeComponent();

            try
            {
                facturaCompra = pFacturaCompra;

                var tipofacturas = new OrquestadorFacturacion().ObtenerTiposFacturaCompra(false).Valores;

                InvoiceTypeComboBox.ItemsSource = tipofacturas;

                if (facturaCompra.TipoFactura == null)
                {
                    // An invoice with no type is shown by selecting the first type whose id is
                    // negative. If the list has no such entry, nothing is selected.
                    InvoiceTypeComboBox.SelectedItem = tipofacturas.Where(x => x.id < 0).FirstOrDefault();
                }
                else
                    InvoiceTypeComboBox.SelectedItem = facturaCompra.TipoFactura;


                InvoiceDatePicker.SelectedDate = facturaCompra.fecha;
                // Null amounts are shown as 0, formatted with the user's decimal format.
                TotalIvaBox.Text = facturaCompra.importeIva.GetValueOrDefault().ToString(RR.FormatoDecimalUsuario);
                IvaBox.Text = facturaCompra.iva.GetValueOrDefault().ToString(RR.FormatoDecimalUsuario);
                OtherTaxesBox.Text = facturaCompra.otrosImpuestos.GetValueOrDefault().ToString(RR.FormatoDecimalUsuario);
                InvoiceNumberBox.Text = facturaCompra.numeroFactura;

                // btnAnular_Click reads these rows back with an "as" cast to
                // IEnumerable<IngresoProductoVO>, which gives null if the source is of another
                // type.
                DetailsGrid.ItemsSource = new OrquestadorCompra().ObtenerFacturaCompraConDetalles(facturaCompra.id);
            }
            catch (Exception ex)
            {
                Wpf.Library.Util.HandleException(ex);
            }
        }

   
       
        #endregion
       
        #region Eventos
        private void btnGuardar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the user declines, the method returns before touching the entity.
                if (!Wpf.Library.Util.ShowQuestion(RR.GuardarRegistroActual))
                {
                    return;
                }

                // This reverses the constructor's mapping: a selected type with a negative id is
                // stored as no type (null).
                if ((InvoiceTypeComboBox.SelectedItem as TipoFactura).id<0)
                {
                    facturaCompra.TipoFactura = null;
                }
                else
                    facturaCompra.TipoFactura = InvoiceTypeComboBox.SelectedItem as TipoFactura;
                // If no date is picked, .Value throws. The exception goes to the handler before
                // SaveChanges runs, although TipoFactura has already been assigned.
                facturaCompra.fecha =InvoiceDatePicker.SelectedDate.Value;
                facturaCompra.importeIva = Wpf.Library.Util.ParseIntelligent( TotalIvaBox.Text);
                facturaCompra.iva = Wpf.Library.Util.ParseIntelligent(IvaBox.Text);
                facturaCompra.otrosImpuestos = Wpf.Library.Util.ParseIntelligent(OtherTaxesBox.Text);
                facturaCompra.numeroFactura = this.InvoiceNumberBox.Text;
                GlobalEntities.SaveChanges();
  
                Wpf.Library.Util.ShowInfo(RR.RegistroActualizadoOk);
         
                // The null check covers the case where no host has subscribed.
                if (DebeCerrar != null)
                {
                    DebeCerrar(this,new GenericEventArgs<bool>( true));
                }
            }
            catch (Exception ex)
            {
                Wpf.Library.Util.HandleException(ex);
            }
        }

        private void btnCerrar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closes without writing anything, so any unsaved edits in the controls are
                // discarded.
                if (DebeCerrar != null)
                {
                    DebeCerrar(this, new GenericEventArgs<bool>(true));
                }

            }
            catch (Exception ex)
            {
                Wpf.Library.Util.HandleException(ex);
            }
        }

        private void btnAnular_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!Wpf.Library.Util.ShowQuestion(RR.ElegirAnularFacturaCompra))
                {
                    return;
                }

                // This is a second, separate question. A yes answer is passed as elegirRevertir,
                // and a no still voids the invoice.
                bool elegirRevertir = Wpf.Library.Util.ShowQuestion(RR.ElegirAnularFacturaCompraEliminarProdCompra);
                new OrquestadorCompra().AnularFacturaCompra(facturaCompra.id, facturaCompra.numero, facturaCompra.Proveedor, elegirRevertir, DetailsGrid.ItemsSource as IEnumerable<ElleVex.Entities.ValueObjects.IngresoProductoVO>);


                Wpf.Library.Util.ShowInfo(RR.FacturaAnuladaOk);
                // The close request is raised only after AnularFacturaCompra returns without
                // throwing.
                if (DebeCerrar != null)
                {
                    DebeCerrar(this, new GenericEventArgs<bool>(true));
                }

            }
            catch (Exception ex)
            {
                Wpf.Library.Util.HandleException(ex);
            }
        }
        #endregion
    }
}
