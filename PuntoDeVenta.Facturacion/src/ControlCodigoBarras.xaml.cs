/*
 * A WPF label-printing control built around one product and a batch list. The constructor binds
 * the given ProductoVO to the single-label panel, and btnImprimir_Click prints that label.
 * Products found through the search box are added to the shared `lista` field, shown in
 * dgImprimir, and printed together by btnImprimirVarios_Click. Both print buttons choose the same
 * way between the Brother, SATO, Zebra and Telerik routines of ImpresionHelper: they read the
 * configured brand, which a text file can override. Product lookup tries an exact code first and
 * opens a search popup when that fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ElleVex.Modelo;
using Wpf.Library;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using BaseLibrary;
using System.IO;
using System.Windows.Threading;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlCodigoBarras.xaml
    /// </summary>
    public sealed partial class ControlCodigoBarras : UserControl, IPopupChild
    {
        /// <summary>
        /// Used only to resolve the search box text to a product by code.
        /// </summary>
        private OrquestadorProductos entity = new OrquestadorProductos();
        /// <summary>
        /// The product most recently chosen, set by FinalizarSeleccion and read by
        /// InicializarProductoVO to build the next batch row.
        /// </summary>
        private Producto producto;
        /// <summary>
        /// Rows queued for batch printing; it is the ItemsSource of dgImprimir and is passed whole
        /// to the ImprimirVarias* helpers.
        /// </summary>
        private List<ProductoVO> lista = new List<ProductoVO>();

        /// <summary>
        /// Any exception here is handled and shown, so the control can still open with only part of
        /// its fields filled.
        /// </summary>
        public ControlCodigoBarras(ProductoVO productoVO)
        {
            try
            {
                InitializeComponent();
                splInformacionProductoYBotones.DataContext = productoVO;
                // With the no-decimals option, the price text is replaced by a rounded whole
                // number, for example 1234.40 becomes "1234". The printers receive this text as
                // shown.
                if (productoVO.precio != null && Cache.Configuraciones.EtiquetaPrecioSinDecimales)
                {
                    this.spPrecioEtiqueta.Text = productoVO.precio.Value.ToString("F0");
                }
                this.spImpresoraSeleccionada.Text = ImpresoraEtiquetas.ObtenerNombreImpresora();
                // The setting holds the id of a price list; int.Parse throws on non-numeric text,
                // which the catch below handles.
                if (!string.IsNullOrEmpty(Cache.Configuraciones.segundoPrecioEtiqueta))
                {
                    int idLista = int.Parse(Cache.Configuraciones.segundoPrecioEtiqueta);
                    decimal precio2 = new OrquestadorFacturacion().GetPrecioFromLista(idLista, productoVO.id, productoVO.precio.Value);
                    // The whole-number format applies only to a positive price. Zero or a negative
                    // value falls back to the default decimal text.
                    if (precio2 > 0 && Cache.Configuraciones.EtiquetaPrecioSinDecimales)
                    {
                        spPrecio2Etiqueta.Text = precio2.ToString("F0");
                    }
                    else
                    {
                        spPrecio2Etiqueta.Text = precio2.ToString();
                    }

                }
                // Size, model and colour fields are only shown for clothing stores.
                if (!Cache.EsIndumentaria)
                {
                    spTalle02.Visibility = System.Windows.Visibility.Collapsed;
                    spTalle.Visibility = System.Windows.Visibility.Collapsed;
                    spModelo.Visibility = System.Windows.Visibility.Collapsed;
                    spModelo02.Visibility = System.Windows.Visibility.Collapsed;
                    spColorEtiqueta.Visibility = System.Windows.Visibility.Collapsed;
                    spColorEtiqueta02.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Always throws, so the control can only be created with a ProductoVO.
        /// </summary>
        public ControlCodigoBarras()
        {
            throw new Exception("El control no es parametrozable!");
        }

        private void btnImprimir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int cantidad;
                // The quantity must be a whole number above zero; "0", "-3" or "2.5" stop here
                // with a warning.
                if (!int.TryParse(txtCantidadImprimir.Text, out cantidad) || cantidad <= 0)
                {
                    Util.ShowWarning("Los datos de la cantidad o codigo para imprimir son incorrectos!", "Ingresar cantidad");
                    return;
                }


                // An empty brand or the exact value "Telerik" selects the Telerik route. Any other
                // brand goes to a printer-specific routine.
                if (!string.IsNullOrEmpty(Cache.Configuraciones.impresoraEtiquetasMarca) && Cache.Configuraciones.impresoraEtiquetasMarca != "Telerik")
                {
                    string marcaImpresora = Cache.Configuraciones.impresoraEtiquetasMarca.ToLower();

                    // When this file exists, its text replaces the lowercased setting as is,
                    // without lowercasing. The substring checks below are therefore case-sensitive
                    // for the file's content.
                    string configFile = BaseUtil.ArchivoCarpetaCC("ImpresoraEtiquetasMarca");
                    if (File.Exists(configFile))
                    {
                        marcaImpresora = File.ReadAllText(configFile);
                    }
                    BaseUtil.LogText(marcaImpresora, true);

                    // The brand is matched by substring, so "brother ql" still selects Brother.
                    // Any text without "brother" or "sato" falls through to Zebra.
                    if (marcaImpresora.Contains("brother"))
                    {
                        this.Imprimir_brother(cantidad);
                    }
                    else if (marcaImpresora.Contains("sato"))
                    {
                        this.Imprimir_sato(cantidad);
                    }
                    else
                    {
                        this.Imprimir_zebra(cantidad);
                    }
                }
                else
                {
                    this.Imprimir(cantidad);
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        
        /// <summary>
        /// Each single-label routine refuses an empty barcode and passes the on-screen texts, so
        /// they are printed exactly as displayed.
        /// </summary>
        void Imprimir(int cantidad)
        {
            if (string.IsNullOrEmpty(spCodigo.Text))
            {
                Util.ShowWarning("Los datos de la cantidad o codigo para imprimir son incorrectos!", "Ingresar producto");
                return;
            }
            ImpresionHelper.ImprimirTelerik(spDescripcion.Text, spPrecioEtiqueta.Text, spCodigo.Text, cantidad, spPrecio2Etiqueta.Text);
        }

        void Imprimir_sato(int cantidad)
        {
            if (string.IsNullOrEmpty(spCodigo.Text))
            {
                Util.ShowWarning("Los datos de la cantidad o codigo para imprimir son incorrectos!", "Ingresar producto");
                return;
            }
            // SATO receives a ProductoVO rather than loose strings. The displayed price text is
            // parsed back into a number with Util.ParseIntelligent.
            ImpresionHelper.ImprimirSATO(new ProductoVO()
            {
                codigo = spCodigo.Text, descripcion = spDescripcion.Text, precio = Util.ParseIntelligent(spPrecioEtiqueta.Text),
                cantidad = cantidad,
                precio2String = spPrecio2Etiqueta.Text,
                talle = spTalle.Text,
            }, cantidad);
        }

        void Imprimir_brother(int cantidad)
        {
            if (string.IsNullOrEmpty(spCodigo.Text))
            {
                Util.ShowWarning("Los datos de la cantidad o codigo para imprimir son incorrectos!", "Ingresar producto");
                return;
            }
            ImpresionHelper.ImprimirBrother(spDescripcion.Text, spPrecioEtiqueta.Text, spCodigo.Text, cantidad, spPrecio2Etiqueta.Text);
        }

        void Imprimir_zebra(int cantidad)
        {
            if (string.IsNullOrEmpty(spCodigo.Text))
            {
                Util.ShowWarning("Los datos de la cantidad o codigo para imprimir son incorrectos!", "Ingresar producto");
                return;
            }
            // Zebra is the only route that also receives size and model.
            ImpresionHelper.ImprimirZebra(spDescripcion.Text, spPrecioEtiqueta.Text, spCodigo.Text, cantidad, spPrecio2Etiqueta.Text, spTalle.Text, spModelo.Text);
        }

        private void btnExtra1_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnExtra2_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnExtra3_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnQuitar_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                if (dgImprimir.SelectedIndex < 0)
                {
                    Util.ShowWarning("Debe seleccionar un producto!", "Quitar producto");
                    return;
                }
                // After removing, the ItemsSource is cleared and set again. A plain List raises no
                // change notifications, and resetting the source makes the grid redraw.
                lista.Remove(dgImprimir.SelectedItem as ProductoVO);
                dgImprimir.ItemsSource = null;
                dgImprimir.ItemsSource = lista;
            }
            catch (Exception ex)
            {

                Util.HandleException(ex);
            }
        }

        private void btnBuscarProducto_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                SeleccionarProducto();

            }
            catch (Exception ex)
            {

                Util.HandleException(ex);
            }
        }

        private void SeleccionarProducto()
        {
            // This is the exact-code lookup. Its result decides between adding the product
            // directly and opening the search popup.
            ResultadoOperacionGenerica<Producto> productoPorCodigo = entity.ObtenerProducto(txtBuscarProducto.Text.Trim());


            // The popup is used when no product matches the code, or when the match is a parent
            // product. In both cases the user must choose a concrete item.
            if (productoPorCodigo.Valores == null || productoPorCodigo.Valores.esProductoPadre)
            {
                SeleccionarProducto(txtBuscarProducto.Text.Trim());
            }
            else
            {
                FinalizarSeleccion(productoPorCodigo.Valores);
                // The search box is cleared only on a direct hit; after the popup path its text
                // remains.
                txtBuscarProducto.Clear();
            }
        }

        private void SeleccionarProducto(string textoBuscar)
        {


            ControlBuscadorProductos ctrlDest = new ControlBuscadorProductos(true, textoBuscar);

            SeleccionarProducto(ctrlDest);
        }

        private void SeleccionarProducto(ControlBuscadorProductos ctrlDest)
        {
            Popup p = Util.CrearPopup("Buscador de productos", Util.PopupMaxWidth, Util.PopupMaxHeight, ctrlDest);
            // The handler is attached before ShowDialog, so a product chosen in the popup reaches
            // FinalizarSeleccion while the dialog is open.
            ctrlDest.AddProductoChosen(new EventHandler<GenericEventArgs<Producto>>(ctrlBPD_ProductoSelected));

            // The layout is updated first so the search box inside the new popup can take focus
            // before the dialog is shown.
            UpdateLayout();
            ctrlDest.BuscarTextBox.Focus();
            ctrlDest.RecargarBusqueda(true, false);
            p.ShowDialog();
        }

        void ctrlBPD_ProductoSelected(object sender, GenericEventArgs<Producto> e)
        {
            FinalizarSeleccion(e.Valor);
        }

        /// <summary>
        /// Every call appends a new row, so choosing the same product twice gives two rows. An
        /// empty quantity box is first set to "1".
        /// </summary>
        public void FinalizarSeleccion(Producto producto)
        {
            this.producto = producto;

            if (txtCantidad.Text.Length == 0)
            {
                txtCantidad.Text = "1";
            }
            this.InicializarProductoVO();
            
        }

        private void InicializarProductoVO()
        {
            try
            {
                // A zero or negative quantity throws here and is shown by the catch, so no row is
                // added.
                if (Util.Parse(txtCantidad.Text) <= 0)
                {
                    throw new ApplicationException("Debe ingresar una cantidad de al menos 1");
                }
                var precio2VO = default(decimal);
                // The second price is looked up only when a price list is configured; otherwise it
                // stays 0.
                if (!string.IsNullOrEmpty(Cache.Configuraciones.segundoPrecioEtiqueta))
                {
                    int idLista = int.Parse(Cache.Configuraciones.segundoPrecioEtiqueta);
                    precio2VO =
                        new OrquestadorFacturacion().GetPrecioFromLista(idLista, this.producto.id, this.producto.precio.Value);
                }

                lista.Add(new ProductoVO()
                {
                    codigo = this.producto.codigo,
                    cantidad = decimal.Parse(txtCantidad.Text),
                    descripcion = this.producto.descripcion,
                    precio = this.producto.precio,
                    precio2String = precio2VO > 0 ? 
                        Cache.Configuraciones.EtiquetaPrecioSinDecimales ? precio2VO.ToString("F0") : precio2VO.ToString("F2") 
                        : null,
                    talle = this.producto.Talle != null ? this.producto.Talle.descripcion : null,
                    color = this.producto.Color != null ? this.producto.Color.descripcion : null,
                });

                dgImprimir.ItemsSource = null;
                dgImprimir.ItemsSource = lista;
                // Focus returns to the search box so the next code can be typed at once.
                txtBuscarProducto.Focus();
            }
            catch (Exception ex)
            {

                Util.HandleException(ex);
            }
        }

        private void btnImprimirVarios_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool precio2;
                
                    // The flag passed to every batch routine is true whenever a second price list
                    // is configured.
                    precio2 = !string.IsNullOrEmpty(Cache.Configuraciones.segundoPrecioEtiqueta);


                // Uses the same brand selection as btnImprimir_Click, including the file override
                // and the substring matching.
                if (!string.IsNullOrEmpty(Cache.Configuraciones.impresoraEtiquetasMarca) && Cache.Configuraciones.impresoraEtiquetasMarca != "Telerik")
                {
                    string marcaImpresora = Cache.Configuraciones.impresoraEtiquetasMarca.ToLower();

                    string configFile = BaseUtil.ArchivoCarpetaCC("ImpresoraEtiquetasMarca");
                    if (File.Exists(configFile))
                    {
                        marcaImpresora = File.ReadAllText(configFile);
                    }
                    BaseUtil.LogText(marcaImpresora, true);

                    if (marcaImpresora.Contains("brother"))
                    {
                        ImpresionHelper.ImprimirVariasBrother(lista, precio2);
                    }
                    else if (marcaImpresora.Contains("sato"))
                    {
                        ImpresionHelper.ImprimirVariasSATO(lista, precio2);
                    }
                    else
                    {
                        ImpresionHelper.ImprimirVariasZebra(lista, precio2);
                    }
                }
                else
                {
                    ImpresionHelper.ImprimirVariasTelerik(lista, precio2);
                }

            }
            catch (Exception ex)
            {

                Util.HandleException(ex);
            }
        }

        private void txtBuscarProducto_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // In the search box, F12 and Enter both start a product lookup with the current
                // text.
                if (e.Key == Key.F12)
                {
                    SeleccionarProducto();

                }
            }
            catch (Exception ex)
            {

                Util.HandleException(ex);
            }
        }

        private void txtBuscarProducto_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                try
                {

                    SeleccionarProducto();

                }
                catch (Exception ex)
                {

                    Util.HandleException(ex);
                }
            }
        }

        private void spCantidadEtiquetas_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // F12 in the label quantity box also searches, using the search box text.
                if (e.Key == Key.F12)
                {
                    SeleccionarProducto();

                }
            }
            catch (Exception ex)
            {

                Util.HandleException(ex);
            }
        }
    }
}
