/*
 * Builds a barcode-label control for one product, with a second mode that queues many products in
 * a grid and prints them as a batch. The constructor fills the single-label panel from a
 * ProductoVO, adds an optional second price from a configured price list, and hides the apparel
 * fields when they do not apply. Printing chooses a driver by printer brand, taken from the
 * configuration or overridden by a text file, and uses the Telerik path when no brand is set. For
 * the batch, a code lookup or a search popup feeds SetProduct, which appends a ProductoVO to
 * productosVOs; that list is both the grid source and the batch print input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BaseLibrary;
using ElleVex.Modelo;
using ElleVex.Entities;
using System.Configuration;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Library;

namespace PuntoDeVenta {
    /// <summary>
    /// Lógica de interacción para ControlCodigoBarras.xaml
    /// </summary>
    public sealed partial class ControlCodigoBarras : UserControl, IPopupChild {
        /// <summary>
        /// Product most recently chosen by lookup or search; AgregarProductoMarcas reads it to
        /// build the queued label, so SetProduct must set it first.
        /// </summary>
        private Producto producto;
        private OrquestadorProductos orquestador = new OrquestadorProductos();

        /// <summary>
        /// Batch label queue kept for the life of the control; each add or remove rebinds the grid
        /// to this same list.
        /// </summary>
        private List<ProductoVO> productosVOs = new List<ProductoVO>();

        /// <summary>
        /// Any failure during setup is reported through Util.HandleException, so the control can
        /// still appear partly filled.
        /// </summary>
        public ControlCodigoBarras(ProductoVO p) {
            try {
                InitializeComponent();
                ProductPanel.DataContext = p;
                // With the no-decimals setting, the price text is replaced by a rounded whole
                // number, e.g. 1234.70 becomes "1235".
                if (p.precio != null && Cache.Configuraciones.EtiquetaPrecioSinDecimales)
                    PriceText.Text = p.precio.Value.ToString("F0");
                var empresa = ConfigurationManager.AppSettings["empresa"];
                TitleText.Text = ReportResources.NombreEmpresa();
                
                // The setting holds a price-list id as text; when present, the product's price in
                // that list is shown as a second price.
                if (!string.IsNullOrEmpty(Cache.Configuraciones.segundoPrecioEtiqueta)) {
                    var idLista = Int32.Parse(Cache.Configuraciones.segundoPrecioEtiqueta);
                    var precio = new OrquestadorFacturacion().GetPrecioFromLista(idLista, p.id, p.precio.Value);
                    // Only a positive second price gets the no-decimals format; zero, or any price
                    // with the setting off, uses the default decimal ToString.
                    if (precio > 0 && Cache.Configuraciones.EtiquetaPrecioSinDecimales){
                        this.SecondPriceText.Text = precio.ToString("F0");
                    }
                    else
                        this.SecondPriceText.Text = precio.ToString();
                }

                // Outside apparel mode, size, color and the price captions are collapsed.
                if (Cache.EsIndumentaria == false) {
                    SizeText.Visibility = Visibility.Collapsed;
                    SizeLabel.Visibility = Visibility.Collapsed;
                    ColorText.Visibility = Visibility.Collapsed;
                    ColorLabel.Visibility = Visibility.Collapsed;
                    PriceLabel.Visibility = Visibility.Collapsed;
                    SecondPriceLabel.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex) {
                Util.HandleException(ex);
            }
        }

        public ControlCodigoBarras() :base() {
            // Always throws, so the control can only be built through the constructor that takes a
            // ProductoVO.
            throw new Exception("este constructor esta para que el xaml se pueda editar de noche");
        }

        private void btnImprimir_Click(object sender, RoutedEventArgs e) {
            try {
                Int32 cant;
                // A non-numeric, zero or negative quantity stops printing with a warning.
                if (!Int32.TryParse(QuantityBox.Text, out cant) || cant <= 0) {
                    Util.ShowWarning("Ingrese una cantidad válida", "Cantidad inválida");
                    return;
                }
                // A brand is used only when it is set and is not the "select" placeholder;
                // otherwise the Telerik report path prints.
                if (!string.IsNullOrEmpty(Cache.Configuraciones.impresoraEtiquetasMarca) && Cache.Configuraciones.impresoraEtiquetasMarca != ConstantesLibrary.SELECCIONE) {
                    string modelo = Cache.Configuraciones.impresoraEtiquetasMarca.ToLower();
                    // If impresoraEtiquetas.txt exists, its whole text replaces the configured
                    // brand; it is not lowercased, so the "brother" and "sato" checks are
                    // case-sensitive against it.
                    string path = BaseUtil.ArchivoCarpetaCC("impresoraEtiquetas.txt");
                    if (System.IO.File.Exists(path))
                        modelo = System.IO.File.ReadAllText(path);
                    BaseUtil.LogText(modelo, true);
                    // Any brand text that contains neither "brother" nor "sato" falls through to
                    // Zebra.
                    if (modelo.Contains("brother"))
                        ImprimirBrother(cant);
                    else if (modelo.Contains("sato"))
                        ImprimirSATO(cant);
                    else //zebra
                        ImprimirZebra(cant);
                }
                else
                    ImprimirTelerik(cant);
            }
            catch (Exception ex) {
                Util.HandleException(ex);
            }
        }

        private void ImprimirTelerik(int cantidad) {
            // Each single-label printer method refuses to print when the code text is empty,
            // because the barcode is made from it.
            if (string.IsNullOrEmpty(CodeText.Text)) {
                Util.ShowWarning("Error de Generacion de Codigo", "Falta codigo producto");
                return;
            }
            // The on-screen texts are passed as they are, so the printed prices keep the
            // formatting the constructor applied.
            ImpresionHelper.ImprimirTelerik(DescriptionText.Text, PriceText.Text, CodeText.Text, cantidad, SecondPriceText.Text);
        }

        private void ImprimirSATO(int cantidad) {
            if (string.IsNullOrEmpty(CodeText.Text)) {
                Util.ShowWarning("Error de Generacion de Codigo", "Falta codigo producto");
                return;
            }
            // The SATO driver takes a ProductoVO, so the displayed price text is parsed back into
            // a number with Util.ParseIntelligent.
            ImpresionHelper.ImprimirSATO(new ProductoVO() { 
                codigo=CodeText.Text, descripcion=DescriptionText.Text, precio= Util.ParseIntelligent(PriceText.Text), 
                cantidad=cantidad, precio2String = SecondPriceText.Text, talle = SizeText.Text
            }, cantidad);
        }

        private void ImprimirBrother(int cantidad) {
            if (string.IsNullOrEmpty(CodeText.Text)) {
                Util.ShowWarning("Error de Generacion de Codigo", "Falta codigo producto");
                return;
            }
            ImpresionHelper.ImprimirBrother(DescriptionText.Text, PriceText.Text, CodeText.Text, cantidad, SecondPriceText.Text);
        }

        private void ImprimirZebra(Int32 cantidad) {
            if (string.IsNullOrEmpty(CodeText.Text)) {
                Util.ShowWarning("Error de Generacion de Codigo", "Falta codigo producto");
                return;
            }
            ImpresionHelper.ImprimirZebra(DescriptionText.Text, PriceText.Text, CodeText.Text, cantidad, SecondPriceText.Text, SizeText.Text, ColorText.Text);
        }

        private void btnConfigurar_Click(object sender, RoutedEventArgs e) {
            
        }

        private void btnConfigImprimir_Click(object sender, RoutedEventArgs e) {

        }

        private void btnConfigEtiquetas_Click(object sender, RoutedEventArgs e) {

        }

        #region Manejo Etiquetas variasas

        private void btnBorrarVariosSel_Click(object sender, RoutedEventArgs e) {
            try {
                // A negative SelectedIndex means no row is selected.
                if (dgListadoVariosCódigos.SelectedIndex < 0) {
                    Util.ShowWarning("Debe Seleccionar (al menos uno) algún artículo para eliminar de la lista", "Eliminar de Lista");
                    return;
                }
                // Only the single SelectedItem is removed, even when several rows are highlighted.
                this.productosVOs.Remove(dgListadoVariosCódigos.SelectedItem as ProductoVO);
                // A List does not notify the grid of changes, so clearing and resetting
                // ItemsSource forces it to redraw.
                dgListadoVariosCódigos.ItemsSource = null;
                dgListadoVariosCódigos.ItemsSource = productosVOs;
            }
            catch (Exception ex) {
                Util.HandleException(ex);
            }
        }

        #endregion

        #region Métodos

        private void btVariosEtiqueta_Click(object sender, RoutedEventArgs e) {
            try {
                FiltrarPrecioVarios();
            }
            catch (Exception ex) {
                Util.HandleException(ex);
            }
        }

        private void FiltrarPrecioVarios() {
            var resultado = orquestador.ObtenerProducto(this.CodeBox.Text.Trim());
            // When the code matches no product, or matches a parent product, the typed text
            // becomes the filter of the search popup instead of being added directly.
            if (resultado.Valores == null || resultado.Valores.esProductoPadre) {
                FiltrarCódigoVarios(this.CodeBox.Text.Trim());
                return;
            }
            SetProduct(resultado.Valores);
            // The code box is cleared only after a direct match, ready for the next scan.
            this.CodeBox.Clear();
        }

        private void FiltrarCódigoVarios(string filtro) {
            var buscador = new ControlBuscadorProductos(true, filtro, null, null);
            AbrirBuscador(buscador);
        }
        private void AbrirBuscador(ControlBuscadorProductos buscador) {
            var popup = Util.CrearPopup("Buscador de Precios", Util.PopupMaxWidth, Util.PopupMaxHeight, buscador, false, false);
            // The handler is attached before ShowDialog, which blocks; each product chosen in the
            // popup goes through SetProduct.
            buscador.AddProductoChosen(new System.EventHandler<GenericEventArgs<Producto>>(buscador_TeclaPresionada));
            this.UpdateLayout();
            buscador.BuscarTextBox.Focus();
            buscador.RecargarBusqueda(true, false);
            popup.ShowDialog();
        }

        private void buscador_TeclaPresionada(object sender, GenericEventArgs<Producto> e) {
            SetProduct(e.Valor);
        }

        public void SetProduct(Producto p) {
            this.producto = p;
            // An empty quantity defaults to "1" so a scanned product can be added without typing.
            if (QuantityInput.Text.Length == 0)
                QuantityInput.Text = "1";
            AgregarProductoMarcas();
        }

        private void AgregarProductoMarcas() {
            try {
                // A quantity of zero or less throws here; the catch below reports it and nothing
                // is added to the queue.
                if (Util.Parse(QuantityInput.Text) <= 0)
                    throw new ApplicationException("Ingrese una cantidad válida");                
                decimal precioPrecio2 = 0;
                if (!string.IsNullOrEmpty(Cache.Configuraciones.segundoPrecioEtiqueta)) {
                    var idLista = Int32.Parse(Cache.Configuraciones.segundoPrecioEtiqueta);
                    precioPrecio2 = new OrquestadorFacturacion().GetPrecioFromLista(idLista, producto.id, producto.precio.Value);
                }
                // precio2String stays null when no second price list is set or its price is 0;
                // otherwise it is e.g. "15.50", or "16" with no decimals, for 15.50.
                productosVOs.Add(new ProductoVO() {
                    codigo = producto.codigo, cantidad = Decimal.Parse(this.QuantityInput.Text),
                    descripcion = producto.descripcion, precio = producto.precio,
                    precio2String = precioPrecio2 > 0 ? (Cache.Configuraciones.EtiquetaPrecioSinDecimales ? precioPrecio2.ToString("F0") : precioPrecio2.ToString("0.00")) : null,
                    talle = producto.Talle != null ? producto.Talle.descripcion : null,
                    color = producto.Color != null ? producto.Color.descripcion : null
                });
                // Rebinding again makes the grid show the newly added row.
                this.dgListadoVariosCódigos.ItemsSource = null;
                this.dgListadoVariosCódigos.ItemsSource = productosVOs;
                this.CodeBox.Focus();
            }
            catch (Exception ex) {
                Util.HandleException(ex);
            }
        }

        private void btnImprimirVarios_Click(object sender, RoutedEventArgs e) {
            try {
                // The second-price flag only says whether a price list is configured; each queued
                // item carries its own precio2String.
                var incluirPrecio2 = !string.IsNullOrEmpty(Cache.Configuraciones.segundoPrecioEtiqueta);
                // Brand selection follows the same rules as single printing, including the file
                // override and the Zebra fallback.
                if (!string.IsNullOrEmpty(Cache.Configuraciones.impresoraEtiquetasMarca) && Cache.Configuraciones.impresoraEtiquetasMarca != ConstantesLibrary.SELECCIONE) {
                    string modelo = Cache.Configuraciones.impresoraEtiquetasMarca.ToLower();
                    string path = BaseUtil.ArchivoCarpetaCC("impresoraEtiquetas.txt");
                    if (System.IO.File.Exists(path))
                        modelo = System.IO.File.ReadAllText(path);
                    BaseUtil.LogText(modelo, true);
                    if (modelo.Contains("brother"))
                        ImpresionHelper.ImprimirVariasBrother(productosVOs, incluirPrecio2);
                    else if (modelo.Contains("sato"))
                        ImpresionHelper.ImprimirVariasSATO(productosVOs, incluirPrecio2);
                    else //zebra
                        ImpresionHelper.ImprimirVariasZebra(productosVOs, incluirPrecio2);
                } else
                    ImpresionHelper.ImprimirVariasTelerik(productosVOs, incluirPrecio2);
            }
            catch (Exception ex) {
                Util.HandleException(ex);
            }
        }
                        

        #endregion



        private void wdcmTxtCodVarios_KeyUp(object sender, System.Windows.Input.KeyEventArgs e) {
            try {
                // F12 in the batch code box starts the lookup.
                if (e.Key == Key.F12)
                    FiltrarPrecioVarios();
            }
            catch (Exception ex) {
                Util.HandleException(ex);
            }
        }
        private void wdcmTxtCantidadVarios_KeyUp(object sender, KeyEventArgs e) {
            // Enter in the quantity box also starts the lookup, using the code box text.
            if (Util.Enter(e))
                try {
                    FiltrarPrecioVarios();
                }
                catch (Exception ex) {
                    Util.HandleException(ex);
                }
        }
        private void wdcmTxtPrecioVarios_KeyUp(object sender, KeyEventArgs e) {
            try {
                // F12 in the price box starts the same lookup as the code box.
                if (e.Key == Key.F12)
                    FiltrarPrecioVarios();
            }
            catch (Exception ex) {
                Util.HandleException(ex);
            }
        }
    }
}
