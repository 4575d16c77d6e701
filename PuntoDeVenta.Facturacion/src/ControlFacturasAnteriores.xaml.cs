/*
 * Lists past invoices in one grid, either sales or purchases depending on a radio button, over the
 * range set in two date pickers. Buscar is the single entry point for loading. The search button,
 * both radio buttons and the closing of any detail popup all route through it, so the grid is
 * refreshed after each of these. Asking for detail on a selected row opens a modal popup whose
 * content and size depend on the runtime type of that row. When the Shoppings setting is on, an
 * extra button regenerates shopping movements for the chosen range after the user confirms.
 */
namespace PuntoDeVenta
{
    using BaseLibrary;
    using ElleVex.Entities;
    using ElleVex.Modelo;
    using static ElleVex.Modelo.Cache;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using Wpf.Library;

    public sealed partial class ControlFacturasAnteriores : UserControl, IPopupChild
    {
        /// <summary>
        /// Created once per control and reused by every sales search; the shopping action builds
        /// its own instance instead.
        /// </summary>
        private OrquestadorFacturacion orquestadorFacturacion = new OrquestadorFacturacion();
        private OrquestadorCompra orquestadorCompra = new OrquestadorCompra();

        public ControlFacturasAnteriores()
        {
            this.InitializeComponent();
            // Both pickers start at today, so the first search covers only the current day.
            this.dtpDesde.SelectedDate = new DateTime?(DateTime.Today);
            this.dtpHasta.SelectedDate = new DateTime?(DateTime.Today);
            // The shopping button is made visible here only when this setting is on; otherwise it
            // keeps the visibility set in the XAML.
            if (Configuraciones.Shoppings)
            {
                this.btnProcesarShopping.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void btnBuscar_Click(object sender, RoutedEventArgs e)
        {
            this.Buscar();
        }

        private void Buscar()
        {
            try
            {
                // Any state other than sales checked loads purchases into the same grid.
                if ((bool) this.rbVentas.IsChecked)
                {
                    this.BuscarVentas();
                }
                else
                {
                    this.BuscarCompras();
                }
            }
            catch (Exception exception)
            {
                Util.HandleException(exception);
            }
        }

        private void BuscarVentas()
        {
            // Reading .Value throws if either picker has been cleared, and Buscar catches and
            // reports that exception. Sales searches also filter by the free text box, while
            // purchase searches ignore it.
            ResultadoOperacionGenerica<List<Factura>> generica = this.orquestadorFacturacion.ObtenerFacturasAnteriores(this.dtpDesde.SelectedDate.Value, this.dtpHasta.SelectedDate.Value, this.txtBusqueda.Text, null);
            // The grid is rebound only when the result is accepted; otherwise the rows already
            // shown stay in place.
            if (Util.EvaluarResultadoOperacionSinOk(generica, "Impresión de Facturas"))
            {
                ((System.Windows.Controls.ItemsControl) this.dgFacturas).ItemsSource = generica.Valores;
            }
        }

        private void BuscarCompras()
        {
            // Purchases are filtered by date range only.
            ResultadoOperacionGenerica<List<FacturaCompra>> generica = this.orquestadorCompra.ObtenerFacturasCompletas(this.dtpDesde.SelectedDate.Value, this.dtpHasta.SelectedDate.Value);
            if (Util.EvaluarResultadoOperacionSinOk(generica, "Impresión de Facturas"))
            {
                ((System.Windows.Controls.ItemsControl) this.dgFacturas).ItemsSource = generica.Valores;
            }
        }

        private void VerDetalle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (((System.Windows.Controls.Primitives.Selector) this.dgFacturas).SelectedItem == null)
                {
                    throw new ApplicationException("Debe Elegir Una Factura Para Visualizar.");
                }
                // The grid holds either Factura or FacturaCompra rows, so the item type, not the
                // radio button, decides which detail view opens. Any other type does nothing.
                if (((System.Windows.Controls.Primitives.Selector) this.dgFacturas).SelectedItem is Factura)
                {
                    this.MostrarDetalleVenta();
                }
                else if (((System.Windows.Controls.Primitives.Selector) this.dgFacturas).SelectedItem is FacturaCompra)
                {
                    this.MostrarDetalleCompra();
                }
            }
            catch (Exception exception)
            {
                Util.HandleException(exception);
            }
        }

        private void MostrarDetalleVenta()
        {
            Factura factura = ((System.Windows.Controls.Primitives.Selector) this.dgFacturas).SelectedItem as Factura;
            if (factura == null)
            {
                throw new ApplicationException("Debe elegir una factura");
            }
            Window window = (Window) Util.CrearPopup("Detalle De Factura", 800.0, 550.0, new ControlDetalleFactura(factura), false, false);
            // Subscribing before ShowDialog makes the list reload after the modal detail closes,
            // so any change made there shows up.
            window.Closed += new EventHandler(this.Popup_Closed);
            window.ShowDialog();
        }

        private void MostrarDetalleCompra()
        {
            FacturaCompra compra = ((System.Windows.Controls.Primitives.Selector) this.dgFacturas).SelectedItem as FacturaCompra;
            if (compra == null)
            {
                throw new ApplicationException("Debe elegir una factura");
            }
            // Purchase detail uses the same detail control through its FacturaCompra constructor,
            // in a smaller window.
            Window window = (Window) Util.CrearPopup("Detalle De Factura", 680.0, 370.0, new ControlDetalleFactura(compra), false, false);
            window.Closed += new EventHandler(this.Popup_Closed);
            window.ShowDialog();
        }

        private void Popup_Closed(object sender, EventArgs e)
        {
            try
            {
                this.Buscar();
            }
            catch (Exception exception)
            {
                Util.HandleException(exception);
            }
        }

        private void rbVentas_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checked can fire while the XAML is still loading, before the grid exists, so the
                // grid is checked for null first. Column 0 is hidden for sales and shown for
                // purchases, then the list reloads for the new mode.
                if ((this.dgFacturas != null) && (((Microsoft.Windows.Controls.DataGrid) this.dgFacturas).Columns[0] != null))
                {
                    ((Microsoft.Windows.Controls.DataGrid) this.dgFacturas).Columns[0].Visibility = System.Windows.Visibility.Hidden;
                    this.Buscar();
                }
            }
            catch (Exception exception)
            {
                Util.HandleException(exception);
            }
        }

        private void rbCompras_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if ((this.dgFacturas != null) && (((Microsoft.Windows.Controls.DataGrid) this.dgFacturas).Columns[0] != null))
                {
                    ((Microsoft.Windows.Controls.DataGrid) this.dgFacturas).Columns[0].Visibility = System.Windows.Visibility.Visible;
                    this.Buscar();
                }
            }
            catch (Exception exception)
            {
                Util.HandleException(exception);
            }
        }

        private void btnProcesarShopping_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!this.dtpDesde.SelectedDate.HasValue || !this.dtpHasta.SelectedDate.HasValue)
                {
                    Util.ShowWarning("Procesar Shopping", "Debe elegir las fechas para procesar Shoppings.");
                }
                else
                {
                    // When Desde is later than Hasta, Hasta is moved up to Desde, so the run
                    // covers just that single day instead of working on an inverted range.
                    if (this.dtpDesde.SelectedDate.Value > this.dtpHasta.SelectedDate.Value)
                    {
                        this.dtpHasta.SelectedDate = this.dtpDesde.SelectedDate;
                    }
                    if (Util.ShowQuestion("Procesar Shopping", "¿Está seguro que desea procesar los Shoppings?\r\nSi hubo algún error, se van a eliminar los Shoppings y se van a volver a procesar todos los recibos del rango desde - hasta de las fechas elegidas.", null))
                    {
                        // Runs on the UI thread and blocks it until the regeneration finishes; the
                        // returned count is then shown to the user.
                        int procesados = new OrquestadorFacturacion().RegenerarMovimientosShopping(this.dtpDesde.SelectedDate.Value, this.dtpHasta.SelectedDate.Value);
                        Util.ShowInfo("Procesar Shopping", string.Format("Se Procesaron {0} Shoppings", procesados));
                    }
                }
            }
            catch (Exception exception)
            {
                Util.HandleException(exception);
            }
        }
    }
}
