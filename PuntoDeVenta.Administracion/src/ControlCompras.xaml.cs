/*
 * Records a purchase invoice: product lines are collected in productsIngreso from a scanned code,
 * a product search popup or an Excel sheet, and the invoice is saved through the purchase
 * orchestrator. productsIngreso is both the grid's ItemsSource and the list saved with the
 * invoice. Each change to the lines calls RecalculatePrecioCompra, which rebuilds line totals, IVA
 * and importeSubtotal and then calls CalcularIngresoPorCategoriaFiscal. That method first sets
 * which total boxes are editable for the selected invoice type and then rewrites the IVA,
 * other-tax and total boxes. GuardarCompra checks the supplier, invoice header, line costs and
 * monthly retention before saving, then clears the form for the next purchase. Enter and Tab
 * handlers move focus along a fixed chain: date, supplier, invoice type, prefix, number, payment
 * type, product code.
 */
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using ElleVex.Modelo.Entities.ValueObjects;
using SpreadsheetLight;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Wpf.Library;

namespace PuntoDeVenta
{
    public sealed partial class ControlCompras : UserControl, IPopupChild
    {
        /// <summary>
        /// Lines of the current purchase, newest first because additions use Insert(0). The same
        /// list object is the grid's ItemsSource and the invoice's Productos, and it is replaced
        /// with a new list on reset.
        /// </summary>
        private List<IngresoProductoVO> productsIngreso;
        /// <summary>
        /// Perceptions of the current invoice. The list object itself is handed to the perceptions
        /// popup, summed into the other-taxes box, and sent with the invoice when it is saved.
        /// </summary>
        private List<FacturaPercepcionVO> valoresPercepciones;
        /// <summary>
        /// Product being added. SetProduct sets it before AddProductoToList reads it, and the first
        /// Excel import overwrites it for each row it reads.
        /// </summary>
        private Producto _productoSeleccionado;
        private OrquestadorStock orquestadorStock;
        private OrquestadorProductos orquestadorProductos;
        private OrquestadorCompra orquestadorCompra;
        private bool ingresandoCantidad;
        private Proveedor proveedorSeleccionado;
        /// <summary>
        /// Base amount for the totals. RecalculatePrecioCompra sets it to the sum of line totals,
        /// and txTotal_LostFocus replaces it with a typed subtotal until the next recalculation.
        /// </summary>
        private decimal importeSubtotal;
        /// <summary>
        /// When true, CalcularIngresoPorCategoriaFiscal keeps the IVA amounts typed in the boxes
        /// and does not rebuild them from the lines. The IVA key handlers set it from the box
        /// contents, and adding products or importing a sheet clears it.
        /// </summary>
        private bool haNoHayNetos;
        /// <summary>
        /// Line whose RFID tag popup is open, so that CtrlTAGsRFID_Click knows which line receives
        /// the edited tags.
        /// </summary>
        private IngresoProductoVO ipvoConTAGsOpcionales;
        /// <summary>
        /// Starts true, is narrowed by configuration in SetCondicionFiscal and is then set again by
        /// ConfigurarTotalesPorCondicionFiscal for each invoice type. It filters the invoice-type
        /// combo and decides whether the totals are enabled again after a save.
        /// </summary>
        private bool esResponsableInscripto = true;
        private string pais = string.Empty;
        /// <summary>
        /// Two-step Enter on the date picker: the first Enter opens the calendar and the second
        /// moves focus to the supplier.
        /// </summary>
        private bool isEnterColocarFoco = true;
        /// <summary>
        /// Alternates Enter on the supplier box between opening the supplier search and moving
        /// focus to the invoice type.
        /// </summary>
        private bool isEnterSubmit = true;

        /// <summary>
        /// The orchestrators are created first, and configuration and fiscal condition are loaded
        /// before LoadControl, because CargarComboBoxCompras filters invoice types on
        /// esResponsableInscripto. An exception at any step is reported, and the steps after it do
        /// not run.
        /// </summary>
        public ControlCompras()
        {
            InitializeComponent();
            try
            {
                orquestadorStock = new OrquestadorStock();
                orquestadorProductos = new OrquestadorProductos();
                orquestadorCompra = new OrquestadorCompra();

                CargarConfiguraciones();
                SetCondicionFiscal();

                LoadControl();
                AgregarColumnaSiNoExiste();

                headerLabel.Text = global::ReportResources.TituloCompras();

                // With scale barcodes enabled, unit prices can be per gram (see
                // AddProductoToList), so the weight column shows four decimals.
                if (Cache.Configuraciones.PesoBalanzaCodigoBarras)
                    weightColumn.Binding.StringFormat = "C4";

                // Spare-parts mode shows the per-line discount column, which
                // RecalculatePrecioCompra applies to the unit price.
                if (Cache.Configuraciones.Repuestos)
                {
                    discountColumn.Visibility = Visibility.Visible;
                    weightColumn.Header = "$ Unit Neto";
                }

                Cache.RefrescarCacheProductos(false);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Adds the MaximoImporteSinFactura column with a zero default to the table named by the
        /// lookup, but only when that table exists.
        /// </summary>
        private void AgregarColumnaSiNoExiste()
        {
            if (OrquestadorDB.ExisteTabla(global::StringTable.Lookup(-210825093)))
                OrquestadorDB.AgregarColumnaSiNoExiste("MaximoImporteSinFactura", "DECIMAL DEFAULT 0", global::StringTable.Lookup(-210825093));
        }

        private void CargarConfiguraciones()
        {
            pais = Cache.Configuraciones.pais;
        }

        private void SetCondicionFiscal()
        {
            // Any condition other than the Responsable key, including none, turns off
            // esResponsableInscripto.
            if (Cache.Configuraciones.condicionFiscal != CondicionesFiscalesEnum.ResponsableInscripto)
                esResponsableInscripto = false;
        }

        /// <summary>
        /// Lists are created before the combos are filled, because a selection change can start a
        /// recalculation that reads productsIngreso.
        /// </summary>
        private void LoadControl()
        {
            try
            {
                InicializarListas();
                CargarComboBoxCompras();
                // Grid column 8 is shown only when RFID is in use, and the same setting gates the
                // tag popup and the quantity cap in cell editing.
                if (Cache.Configuraciones.UtilizarRFID)
                    linesGrid.Columns[8].Visibility = Visibility.Visible;
                else
                    linesGrid.Columns[8].Visibility = Visibility.Collapsed;

                invoiceDatePicker.SelectedDate = DateTime.Today;

                productCodeBox.Focus();
            }
            catch (Exception e)
            {
                Util.HandleException(e);
            }
        }

        #region Inicializacion

        /// <summary>
        /// When the business is not a registered taxpayer, the invoice type whose code matches the
        /// lookup is removed from the purchase types. The first remaining type is selected.
        /// </summary>
        private void CargarComboBoxCompras()
        {
            List<TipoFactura> tiposFactura = new OrquestadorFacturacion().ObtenerTiposFacturaCompra(true).Valores;

            if (!esResponsableInscripto)
                tiposFactura = tiposFactura.Where(tf => tf.codigo != global::StringTable.Lookup(-210821372)).ToList();

            invoiceTypeBox.ItemsSource = tiposFactura;
            invoiceTypeBox.SelectedIndex = 0;

            // The payment type is saved as SelectedIndex + 1 and restored from a supplier as
            // idTipoPago - 1, so the order of this list must match the payment ids, starting at 1.
            paymentTypeBox.ItemsSource = new OrquestadorFacturacion().ObtenerTiposPago().Valores;
            paymentTypeBox.SelectedIndex = 0;
        }

        private void InicializarListas()
        {
            productsIngreso = new List<IngresoProductoVO>();
            valoresPercepciones = new List<FacturaPercepcionVO>();
        }
        #endregion

        #region Productos

        /// <summary>
        /// Builds one line from _productoSeleccionado and the quantity box, inserts it at the top
        /// and recalculates. Any failure, including a quantity of zero or less, is reported, no
        /// line is added and the boxes keep their text.
        /// </summary>
        private void AddProductoToList()
        {
            try
            {
                if (Util.Parse(quantityBox.Text) <= 0)
                    throw new ApplicationException("La cantidad del producto debe ser mayor a cero");

                // ***** Control de Balanza ****************************************************
                if (Cache.Configuraciones.PesoBalanzaCodigoBarras && _productoSeleccionado.gramos > 0)
                    quantityBox.Text = _productoSeleccionado.gramos.ToString();
                // *****************************************************************************

                IngresoProductoVO ipvo = new IngresoProductoVO()
                {
                    Producto = _productoSeleccionado,
                    Cantidad = decimal.Parse(quantityBox.Text),
                    PrecioUnitario = _productoSeleccionado.costoPromedio ?? 0
                };
                // ***** Control de Balanza ****************************************************
                if (Cache.Configuraciones.PesoBalanzaCodigoBarras && _productoSeleccionado.gramos > 0)
                    ipvo.PrecioUnitario = _productoSeleccionado.precio.Value / 1000;
                // *****************************************************************************

                if (Cache.Configuraciones.Repuestos)
                {
                    // In spare-parts mode a price stored for this product replaces the average
                    // cost, when one exists.
                    IngresoProductoVO ipvoBD = orquestadorCompra.ObtenerDto(_productoSeleccionado.id);

                    if (ipvoBD != null)
                        ipvo.PrecioUnitario = ipvoBD.PrecioUnitario;
                }

                // For the invoice type whose code matches the lookup, lines carry no price.
                // GuardarCompra lets zero-cost lines through only for this same code.
                if ((invoiceTypeBox.SelectedItem as TipoFactura).codigo == global::StringTable.Lookup(-210825012))
                {
                    ipvo.PrecioUnitario = 0;
                    ipvo.Total = 0;
                }

                productsIngreso.Insert(0, ipvo);

                // Clearing the flag makes the IVA boxes rebuild from the lines, so any hand-typed
                // IVA is discarded.
                haNoHayNetos = false;
                RecalculatePrecioCompra();
                ReloadDataGrid();

                ClearTxts();
                productCodeBox.Focus();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// The list does not raise change notifications, so the source is cleared and set again to
        /// make the grid read it again.
        /// </summary>
        private void ReloadDataGrid()
        {
            linesGrid.ItemsSource = null;
            linesGrid.ItemsSource = productsIngreso;
        }

        /// <summary>
        /// Removes the item through List.Remove, which drops the first element equal to the
        /// argument.
        /// </summary>
        private void RemoveProductoFromList(IngresoProductoVO productoSeleccionado)
        {
            productsIngreso.Remove(productoSeleccionado);
            ReloadDataGrid();
        }

        /// <summary>
        /// A code matching exactly one product that is not a parent product is added at once. An
        /// empty code, no match, several matches or a parent product opens the search popup, seeded
        /// with the code.
        /// </summary>
        private void VerificarProducto()
        {
            string codigo = productCodeBox.Text.Trim();
            if (codigo.Length == 0)
            {
                VerificarProductoPadre(codigo);
                return;
            }

            IEnumerable<Producto> productos = orquestadorProductos.ObtenerProductosCodigo(codigo);
            if (productos.Count() == 1 && !productos.FirstOrDefault().esProductoPadre)
            {
                SetProduct(productos.FirstOrDefault());
                return;
            }

            VerificarProductoPadre(codigo);
        }

        /// <summary>
        /// Also called for each product chosen in the search popup. When the quantity box is empty
        /// it is filled with the default from the lookup, and the line is then added straight away.
        /// </summary>
        public void SetProduct(Producto producto)
        {
            _productoSeleccionado = producto;
            productCodeBox.Text = producto.codigo;
            if (quantityBox.Text.Length == 0)
                quantityBox.Text = global::StringTable.Lookup(-210818115);
            AddProductoToList();
            productCodeBox.Focus();
        }

        private void VerificarProductoPadre(string codigo)
        {
            ControlBuscadorProductos controlBusqProd = new ControlBuscadorProductos(true, codigo, (Proveedor)null, (Categoria)null);
            BuscarProducto(controlBusqProd);
        }
        #endregion

        #region Limpiar

        private void ClearTxts()
        {
            quantityBox.Clear();
            productCodeBox.Clear();
        }

        /// <summary>
        /// Resets every total box to zero and disables them. They become editable again only
        /// through HabilitarTotales or ConfigurarTotalesPorCondicionFiscal.
        /// </summary>
        private void LimpiarTotales()
        {
            discountBox.Text = "0.00";
            ivaAmountBox.Text = "0.00";
            ivaRateBox.Text = "0.00";
            otherTaxesBox.Text = "0.00";
            subtotalBox.Text = "0.00";
            totalBox.Text = "0.00";
            quantityTotalLabel.Text = global::StringTable.Lookup(-210825227);
            subtotalBox.IsEnabled = false;
            discountBox.IsEnabled = false;
            ivaAmountBox.IsEnabled = false;
            ivaRateBox.IsEnabled = false;
            otherTaxesBox.IsEnabled = false;
        }

        /// <summary>
        /// Clears the lines, perceptions, totals and invoice number, but keeps the selected
        /// supplier, payment type and date. New lists are assigned rather than cleared, so list
        /// objects already handed to other code are left as they were.
        /// </summary>
        private void RestablecerIngreso()
        {
            ClearTxts();
            LimpiarTotales();
            linesGrid.ItemsSource = null;
            _productoSeleccionado = null;
            productsIngreso = new List<IngresoProductoVO>();
            valoresPercepciones = new List<FacturaPercepcionVO>();
            // Setting the index can change the invoice-type selection and, through its handler,
            // the totals.
            invoiceTypeBox.SelectedIndex = 0;
            invoicePrefixBox.Clear();
            invoiceNumberBox.Clear();
            importeSubtotal = 0;
            invoiceDatePicker.Focus();
        }

        /// <summary>
        /// Clears the form only after the user confirms.
        /// </summary>
        private void ReIngresarCompra()
        {
            if (Util.ShowQuestion("INGRESO POR COMPRA", "¿Desea restablecer el Ingreso por Compra? \nEn caso afirmativo se quitarán los datos agregados."))
                RestablecerIngreso();
        }
        #endregion

        #region Events

        private void btnBuscar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VerificarProducto();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// The popup is created and the handler is attached before the modal dialog opens.
        /// UpdateLayout lets the search box take focus, and RecargarBusqueda fills the results.
        /// ShowDialog blocks until the popup closes, and each product chosen meanwhile reaches
        /// SetProduct through ControlBusqProd_Result.
        /// </summary>
        private void BuscarProducto(ControlBuscadorProductos controlBusqProd)
        {
            var ventana = Util.CrearPopup("BUSCADOR", Util.PopupMaxWidth, Util.PopupMaxHeight, controlBusqProd, false, false);
            controlBusqProd.AddProductoChosen(new EventHandler<GenericEventArgs<Producto>>(ControlBusqProd_Result));

            this.UpdateLayout();

            controlBusqProd.BuscarTextBox.Focus();
            controlBusqProd.RecargarBusqueda(true, false);
            ventana.ShowDialog();
        }

        private void ControlBusqProd_Result(object sender, GenericEventArgs<Producto> e)
        {
            SetProduct(e.Valor);
        }

        /// <summary>
        /// The panels are enabled again whether or not the save succeeded.
        /// </summary>
        private void btnAgregarItem_Click(object sender, RoutedEventArgs e)
        {
            GuardarCompra();
            HabilitarPaneles();
        }

        /// <summary>
        /// Validates in a fixed order and returns at the first failed check with a warning, leaving
        /// the form unchanged. Only after every check passes does it build the invoice, ask about
        /// price updates, save and reset.
        /// </summary>
        private void GuardarCompra()
        {
            try
            {
                // In demo mode the existing purchase invoices plus this one may not exceed 15.
                if (BaseUtil.EsDemo && GlobalEntities.Modelo.FacturaCompra.Count() + 1 > 15)
                {
                    Util.ShowWarningTopMost("En esta demo no se pueden ingresar mas de 15 Facturas de Compras.", "Padron Alertas Usados");
                    return;
                }

                // An empty grid can still be saved after confirmation. The flag set here then
                // skips the zero-cost check and the price-update questions.
                List<IngresoProductoVO> itemSource = linesGrid.ItemsSource as List<IngresoProductoVO>;
                bool hayAlgunItemSinPrecio = false;
                if (itemSource == null || itemSource.Count == 0)
                {
                    if (!Util.ShowQuestion(global::StringTable.Lookup(-210824827), "No hay ningún producto en la lista. ¿Desea continuar?"))
                        return;
                    hayAlgunItemSinPrecio = true;
                }

                // With the supplier panel disabled, the invoice is assigned to the orchestrator's
                // placeholder supplier instead.
                if (supplierPanel.IsEnabled)
                {
                    if (proveedorSeleccionado == null)
                    {
                        Util.ShowWarning("INGRESO POR COMPRA", "Debe Seleccionar un Proveedor");
                        return;
                    }

                    string tipoFactura = (invoiceTypeBox.SelectedItem as TipoFactura).codigo;

                    // Invoice types whose code contains the lookup code or "C" need a CUIT that is
                    // non-empty, non-zero and at least 11 characters long. A non-numeric CUIT
                    // makes long.Parse throw, and the outer catch reports it.
                    if ((tipoFactura.Contains(global::StringTable.Lookup(-210821372)) || tipoFactura.Contains("C")) && (string.IsNullOrEmpty(proveedorSeleccionado.cuit) || long.Parse(proveedorSeleccionado.cuit) == 0 || proveedorSeleccionado.cuit.Length < 11))
                    {
                        Util.ShowWarning("INGRESO POR COMPRA", "Debe cargar el CUIT del proveedor.");
                        return;
                    }
                }
                else
                    proveedorSeleccionado = new OrquestadorProveedores().ObtenerSinProveedor();

                // The numeric check is skipped when the prefix starts with "0". For example,
                // prefix "0001" and number "1234" pass without it.
                if (!string.IsNullOrEmpty(invoicePrefixBox.Text) && !string.IsNullOrEmpty(invoiceNumberBox.Text) && invoicePanel.IsEnabled)
                {
                    if (!invoicePrefixBox.Text.StartsWith("0") && !Util.EsDecimal(invoicePrefixBox.Text + invoiceNumberBox.Text))
                    {
                        Util.ShowWarning("INGRESO POR COMPRA", "La Número de la Factura más Punto de Venta debe ser un numérico");
                        return;
                    }
                    if (invoiceTypeBox.SelectedItem == null)
                    {
                        Util.ShowWarning("INGRESO POR COMPRA", "Se deben Seleccionar el Comprobante");
                        return;
                    }
                    if ((invoiceTypeBox.SelectedItem as TipoFactura).codigo == global::StringTable.Lookup(-210821372) && string.IsNullOrEmpty(ivaAmountBox.Text) && String.IsNullOrEmpty(ivaRateBox.Text))
                    {
                        Util.ShowWarning("INGRESO POR COMPRA", "Al Colocar IVA INSCRIPTO, previamente se debe ingresar la Importe Neto e Iva");
                        return;
                    }
                }
                else if (invoiceTypeBox.SelectedItem != null && invoicePanel.IsEnabled && (int)invoiceTypeBox.SelectedValue != -1)
                {
                    Util.ShowWarning("INGRESO POR COMPRA", "Se debe ingresar el Número de la Factura y el Punto de Venta.");
                    return;
                }

                // Any line with a unit price of zero or less blocks the save, unless the type is
                // the no-price code or the list was empty.
                IngresoProductoVO productoIngreso = productsIngreso.Where(ipri => ipri.PrecioUnitario <= 0).FirstOrDefault();
                if ((invoiceTypeBox.SelectedItem as TipoFactura).codigo != global::StringTable.Lookup(-210825012) && productoIngreso != null && !hayAlgunItemSinPrecio)
                {
                    Util.ShowWarning("INGRESO POR COMPRA", "No puede aceptar productos sin costo mediante este tipo de comprobante");
                    return;
                }

                decimal importeTotal = 0;

                // The total is taken from the box with the current culture and must be zero or
                // more.
                if (!decimal.TryParse(totalBox.Text, out importeTotal) || importeTotal < 0)
                {
                    Util.ShowWarning("INGRESO POR COMPRA", "El Total de la Compra es incorrecto");
                    return;
                }

                // Monthly retention applies only when the setting and both its amount and its
                // percentage are configured, and never to the placeholder supplier.
                if (Cache.Configuraciones.RetencionMayorPorMonto && !string.IsNullOrEmpty(Cache.Configuraciones.retencionMayorPorMontoMonto) && !string.IsNullOrEmpty(Cache.Configuraciones.retencionMayorPorMontoPorcentaje))
                {
                    decimal montoMensual = Util.ParseIntelligent(Cache.Configuraciones.retencionMayorPorMontoMonto);
                    decimal porcentajeRestar = Util.ParseIntelligent(Cache.Configuraciones.retencionMayorPorMontoPorcentaje);

                    // Esta validacion es para todos los proveedores que no sean sin proveedor.
                    if (proveedorSeleccionado != null && proveedorSeleccionado.id != new OrquestadorProveedores().ObtenerSinProveedor().id)
                    {
                        // Net month-to-date purchases include this invoice without its IVA and
                        // other taxes. Example: limit 100000, rate 3, month so far 90000, total
                        // 30000, IVA 5000: the net is 115000 and the retention is 15000 × 3 / 100
                        // = 450.
                        decimal facturacionMensual = new OrquestadorProveedores().ObtenerFacturacionMesCorriente(proveedorSeleccionado.id) + importeTotal - Util.Parse(ivaAmountBox.Text) - Util.Parse(otherTaxesBox.Text);

                        decimal retencion = (facturacionMensual - montoMensual) * porcentajeRestar / 100;
                        // A retention below the invoice total is only reported, and only when the
                        // month is at or over the limit; below the limit it is negative and
                        // nothing is shown. A retention equal to or above the total needs
                        // confirmation, and declining cancels the save.
                        if (retencion < importeTotal)
                        {
                            if (facturacionMensual >= montoMensual)
                                Util.ShowInfo("RETENCION", string.Format(global::StringTable.Lookup(-210801650), montoMensual, retencion));
                        }
                        else if (!Util.ShowQuestion("RETENCION", string.Format("Se Retendra por {0} $, ¿Confirma seguir?", retencion)))
                            return;
                    }
                }
                // The invoice number is the prefix and the number joined by a space, and Productos
                // is the same list the grid shows.
                FacturaCompraVO factura = new FacturaCompraVO()
                {
                    FechaCompra = invoiceDatePicker.SelectedDate,
                    Descuento = Util.Parse(discountBox.Text),
                    ImporteIVA = Util.Parse(ivaAmountBox.Text),
                    IVA = Util.Parse(ivaRateBox.Text),
                    NumeroFactura = invoicePrefixBox.Text + " " + invoiceNumberBox.Text,
                    OtrosImpuestos = Util.Parse(otherTaxesBox.Text),
                    Productos = productsIngreso,
                    Proveedor = proveedorSeleccionado,
                    TipoFactura = invoiceTypeBox.SelectedItem as TipoFactura,
                    Total = importeTotal,
                    IdTipoPago = paymentTypeBox.SelectedIndex + 1
                };

                // A matching number for the same supplier only warns, and the user can still save.
                if (orquestadorCompra.ExisteFC(factura.NumeroFactura, factura.Proveedor.id))
                    if (!Util.ShowQuestion("EXISTE FACTURA", "Ya existe una factura con ese número de Factura y Proveedor \n ¿Desea continuar?"))
                        return;

                // Validacion para verificar si se desean actualizar los precios de venta.
                bool actualizarPreciosVenta = !hayAlgunItemSinPrecio && Util.ShowQuestion("ACTUALIZAR PRECIOS", "¿Desea Actualizar los Precios de Venta de los Productos en base al Incremento Porcentual?");

                bool actualizarPreciosMayoristas = false;

                if (actualizarPreciosVenta)
                {
                    // Validacion para verificar si se desean acutalizar los precios 2,3,4,5.
                    actualizarPreciosMayoristas = Util.ShowQuestion("ACTUALIZAR PRECIOS MAYORISTAS", "¿Desea Actualizar los Precios Mayoritas 2-5 en base al Incremento Porcentual?");
                }

                // The returned invoice supplies the Id and the branch XML used after the reset.
                factura = orquestadorCompra.IngresarFacturaCompra(factura, valoresPercepciones, actualizarPreciosVenta, actualizarPreciosMayoristas);

                RestablecerIngreso();

                // RestablecerIngreso disabled the totals, so a registered taxpayer gets them back
                // for the next invoice.
                if (esResponsableInscripto)
                    HabilitarTotales();

                Notify.ShowInfo("INGRESO POR COMPRA", "El Ingreso por Compra se realizó satisfactoriamente.");

                if (Cache.Configuraciones.UtilizarComprasSucursales)
                    GenerarArchivoSucursales(factura.Id, factura.XmlSucursales);
            }
            catch (Exception ex)
            {
                // The last supplier is logged before the exception, so the log shows which
                // supplier the failed save was for.
                if (proveedorSeleccionado != null)
                    BaseUtil.LogText(string.Format("Ultimo Proveedor consultado [{0}] [{1}]", proveedorSeleccionado.id, proveedorSeleccionado.nombre), false);
                BaseUtil.LogException(ex);
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Runs only when branches are enabled, there is branch XML and extended security is off.
        /// The XML is appended to a .soe file named after the purchase id, with a relative path,
        /// and a popup then publishes that file.
        /// </summary>
        private void GenerarArchivoSucursales(int idIngresoAGuardar, string xmlSucursales)
        {
            try
            {
                if (ElleVex.Modelo.Sucursales.Habilitado && !string.IsNullOrEmpty(xmlSucursales) && !Cache.Configuraciones.UsaSeguridadExtendida)
                {
                    string rutaArchivo = string.Format("SucursalesC{0}.soe", idIngresoAGuardar);
                    File.AppendAllText(rutaArchivo, xmlSucursales);

                    ControlPublicarCambiosSucursales ctrl = new ControlPublicarCambiosSucursales(rutaArchivo, true);
                    var ventana = Util.CrearPopup("PUBLICAR CAMBIOS A SUCURSALES", 420, 400, ctrl, false, false);
                    ventana.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// No selection only warns. One or several selected lines are removed after a confirmation
        /// whose text depends on the count, and the totals are then recalculated.
        /// </summary>
        private void BtnQuitarItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (linesGrid.SelectedItems.Count == 0)
                {
                    Util.ShowWarning(global::StringTable.Lookup(-210800979), global::StringTable.Lookup(-210800955));
                    return;
                }

                if (linesGrid.SelectedItems.Count == 1 && Util.ShowQuestion(global::StringTable.Lookup(-210800897), global::StringTable.Lookup(-210800883)))
                {
                    RemoveProductoFromList(linesGrid.SelectedItem as IngresoProductoVO);
                    ReloadDataGrid();
                    RecalculatePrecioCompra();
                }
                else if (linesGrid.SelectedItems.Count > 1 && Util.ShowQuestion(global::StringTable.Lookup(-210800897), global::StringTable.Lookup(-210800817)))
                {
                    // The selection is copied first because each removal reloads the grid, which
                    // resets SelectedItems.
                    List<IngresoProductoVO> seleccionados = new List<IngresoProductoVO>();
                    foreach (object item in linesGrid.SelectedItems)
                        seleccionados.Add(item as IngresoProductoVO);

                    foreach (IngresoProductoVO ipvo in seleccionados)
                        RemoveProductoFromList(ipvo);

                    ReloadDataGrid();
                    RecalculatePrecioCompra();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Opens the product information screen in a modal popup.
        /// </summary>
        private void MenuItemEPR_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Window ventana = Util.CrearPopup(global::StringTable.Lookup(-210815158), 1200, 680, new ControlInfoProducto(), false, false);

                ventana.ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void BtnLimpiar_Click(object sender, RoutedEventArgs e)
        {
            ReIngresarCompra();
        }

        private void BtnViewProveedor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the supplier search seeded with the text already typed.
                ControlBuscadorProveedores ctrl = new ControlBuscadorProveedores(supplierNameBox.Text);
                BuscarProveedor(ctrl);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Enter alternates: the first press opens the supplier search, the next moves to the
        /// invoice type. The flag persists, so the cycle continues across later presses.
        /// </summary>
        private void TxtProveedor_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e))
                {
                    if (isEnterSubmit)
                    {
                        isEnterSubmit = false;
                        ControlBuscadorProveedores ctrl = new ControlBuscadorProveedores(supplierNameBox.Text);
                        BuscarProveedor(ctrl);
                    }
                    else
                    {
                        isEnterSubmit = true;
                        invoiceTypeBox.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Same pattern as BuscarProducto: handler attached, layout updated so the search box can
        /// take focus, initial search run, then a modal popup.
        /// </summary>
        private void BuscarProveedor(ControlBuscadorProveedores ctrl)
        {
            Window ventana = Util.CrearPopup("PROVEEDORES", 580, 410, ctrl, false, false);
            ctrl.SubscribeProveedorSelected(new EventHandler<GenericEventArgs<Proveedor>>(CtrlBuscadorProveedores_Result));

            this.UpdateLayout();

            ctrl.textBoxSearch.Focus();
            ctrl.Search(true);
            ventana.ShowDialog();
        }

        private void CtrlBuscadorProveedores_Result(object sender, GenericEventArgs<Proveedor> e)
        {
            try
            {
                // The chosen supplier drives the CUIT and retention checks in GuardarCompra and
                // the supplier invoice import.
                proveedorSeleccionado = e.Valor;
                supplierNameBox.Text = proveedorSeleccionado.nombre;

                // Supplier payment ids start at 1, so id 3 selects index 2.
                if (proveedorSeleccionado.idTipoPago.HasValue)
                    paymentTypeBox.SelectedIndex = proveedorSeleccionado.idTipoPago.Value - 1;

                // Selects invoice types by id, so a type filtered from the combo leaves the
                // selection as it was. Changing the selection raises SelectionChanged and
                // recalculates the totals.
                if (proveedorSeleccionado.CondicionFiscal != null && proveedorSeleccionado.CondicionFiscal.id == (int)CondicionFiscalEnum.Responsable)
                    invoiceTypeBox.SelectedItem = (invoiceTypeBox.ItemsSource as List<TipoFactura>).FirstOrDefault(tf => tf.id == (int)TipoFacturaEnum.A) ?? invoiceTypeBox.SelectedItem;
                else
                    invoiceTypeBox.SelectedItem = (invoiceTypeBox.ItemsSource as List<TipoFactura>).FirstOrDefault(tf => tf.id == (int)TipoFacturaEnum.B) ?? invoiceTypeBox.SelectedItem;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
        #endregion

        private void BtnViewProveedorList_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ControlProveedores ctrl = new ControlProveedores();

                Window ventana = Util.CrearPopup("PROVEEDORES", 1010, 650, ctrl, false, false);

                ventana.ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Enables the supplier, invoice and tax panels.
        /// </summary>
        private void HabilitarPaneles()
        {
            supplierPanel.IsEnabled = true;
            invoicePanel.IsEnabled = true;
            taxesPanel.IsEnabled = true;
        }

        /// <summary>
        /// Enables every total box and shows grid columns 5 to 7, the same columns
        /// ConfigurarTotalesPorCondicionFiscal hides for types without IVA.
        /// </summary>
        private void HabilitarTotales()
        {
            subtotalBox.IsEnabled = true;
            discountBox.IsEnabled = true;
            ivaAmountBox.IsEnabled = true;
            ivaRateBox.IsEnabled = true;
            otherTaxesBox.IsEnabled = true;
            paymentTypeBox.IsEnabled = true;
            linesGrid.Columns[5].Visibility = Visibility.Visible;
            linesGrid.Columns[6].Visibility = Visibility.Visible;
            linesGrid.Columns[7].Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Reads the edited text before it is committed, and treats text that does not parse as 0.
        /// The column is matched by header text, so renaming a header in XAML stops its case from
        /// running. RecalculatePrecioCompra runs last and rebuilds every line total from quantity
        /// and unit price.
        /// </summary>
        private void dgProductosIngreso_CellEditEnding(object sender, Microsoft.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            try
            {
                IngresoProductoVO ipvo = linesGrid.ItemContainerGenerator.ItemFromContainer(e.Row) as IngresoProductoVO;

                decimal cantidad;
                if (!decimal.TryParse(((e.EditingElement as System.Windows.Controls.TextBox).Text), out cantidad))
                {
                    cantidad = 0;
                }

                // Quantity is at least 1. With RFID it is capped at the number of tags on the
                // line, and then either the total follows the unit price or, when the unit price
                // is 0, the unit price follows the total. Example: total 300, unit 0, quantity 4
                // gives unit 75.
                if (e.Column.Header.Equals("Cantidad"))
                {
                    if (cantidad <= 0)
                    {
                        cantidad = 1;
                    }

                    if (Cache.Configuraciones.UtilizarRFID && ipvo.TagsRFID != null && cantidad > ipvo.TagsRFID.Count)
                    {
                        Util.ShowWarning("TAGS RFID", "La cantidad ingresada supera las cantidades de TAGs extraídos del código NCP, por lo tanto se recalculará el precio sin IVA.");
                        cantidad = ipvo.TagsRFID.Count;
                    }

                    ipvo.Cantidad = cantidad;
                    if (ipvo.PrecioUnitario > 0)
                    {
                        ipvo.Total = ipvo.Cantidad * ipvo.PrecioUnitario;
                    }
                    else if (ipvo.Total > 0)
                    {
                        ipvo.PrecioUnitario = ipvo.Total / ipvo.Cantidad;
                    }
                }
                else if (e.Column.Header.Equals(" $ Total Sin IVA"))
                {
                    if (cantidad < 0)
                    {
                        cantidad = 0;
                    }

                    ipvo.Total = cantidad;
                    ipvo.PrecioUnitario = ipvo.Total / ipvo.Cantidad;

                }

                else if (e.Column.Header.ToString().ToLower().Trim() == "unitario")
                {
                    if (cantidad < 0)
                    {
                        cantidad = 0;
                    }

                    ipvo.PrecioUnitario = cantidad;
                    ipvo.Total = ipvo.Cantidad * ipvo.PrecioUnitario;
                }
                else if (e.Column.Header.ToString().ToLower().Trim() == "dto %")
                {
                    if (cantidad < 0)
                    {
                        cantidad = 0;
                    }

                    ipvo.Dto = cantidad;
                }
                RecalculatePrecioCompra();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Needs a selected invoice type. The type codes fall into three groups: the group with IVA
        /// enables every total; the second allows subtotal, discount and payment but zeroes and
        /// locks IVA and other taxes; the third locks everything. A code outside these groups
        /// leaves the boxes and the flag as they were.
        /// </summary>
        private void ConfigurarTotalesPorCondicionFiscal()
        {
            string codigo = (invoiceTypeBox.SelectedItem as TipoFactura).codigo;

            if (codigo == global::StringTable.Lookup(-210821372))
            {
                HabilitarTotales();
                esResponsableInscripto = true;
            }
            else if (codigo == "C" || codigo == "B" || codigo == global::StringTable.Lookup(-210825012)
                || codigo == global::StringTable.Lookup(-210802315) || codigo == global::StringTable.Lookup(-210821432))
            {
                subtotalBox.IsEnabled = true;
                discountBox.IsEnabled = true;
                ivaAmountBox.IsEnabled = false;
                ivaRateBox.IsEnabled = false;
                otherTaxesBox.IsEnabled = false;
                paymentTypeBox.IsEnabled = true;
                esResponsableInscripto = false;
                ivaAmountBox.Text = "0.00";
                ivaRateBox.Text = "0.00";
                otherTaxesBox.Text = "0.00";
                linesGrid.Columns[5].Visibility = Visibility.Collapsed;
                linesGrid.Columns[6].Visibility = Visibility.Collapsed;
                linesGrid.Columns[7].Visibility = Visibility.Collapsed;
            }
            else if (codigo == global::StringTable.Lookup(-210802293) || codigo == global::StringTable.Lookup(-210802284)
                || codigo == global::StringTable.Lookup(-210802275))
            {
                subtotalBox.IsEnabled = false;
                discountBox.IsEnabled = false;
                ivaAmountBox.IsEnabled = false;
                ivaRateBox.IsEnabled = false;
                otherTaxesBox.IsEnabled = false;
                paymentTypeBox.IsEnabled = false;
                esResponsableInscripto = false;
                linesGrid.Columns[5].Visibility = Visibility.Collapsed;
                linesGrid.Columns[6].Visibility = Visibility.Collapsed;
                linesGrid.Columns[7].Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Divisor for turning the product's IVA percentage into an amount.
        /// </summary>
        private void RecalculatePrecioCompra()
        {
            int sen = 100;
            foreach (IngresoProductoVO item in productsIngreso)
            {
                // In spare-parts mode the unit price is discounted and rounded to two decimals
                // before multiplying. Example: unit 10.555 with 10 % becomes 9.4995, rounded to
                // 9.50, so quantity 3 gives 28.50.
                if (Cache.Configuraciones.Repuestos && item.Dto > 0)
                    item.Total = item.Cantidad * Math.Round(item.PrecioUnitario * (1 - item.Dto / 100), 2);
                else
                    item.Total = item.Cantidad * item.PrecioUnitario;

                // Line IVA is total × rate / 100, passed to Round2. For 28.50 at 21 % this is
                // 5.985 before rounding. A product without a rate yields 0.
                item.ImporteIVA = BaseUtil.Round2(((item.Total * item.Producto.iva) / sen).GetValueOrDefault());
            }
            // Overwrites any subtotal typed by hand with the sum of line totals.
            importeSubtotal = productsIngreso.Sum(ipvo => ipvo.Total);

            CalcularIngresoPorCategoriaFiscal();
        }

        /// <summary>
        /// Configures the editable boxes first, because that can zero the IVA boxes before they are
        /// read. The type-dependent results are then written into the subtotal, discount, IVA,
        /// other-tax and total boxes. With no invoice type selected, the total box keeps its text.
        /// </summary>
        private void CalcularIngresoPorCategoriaFiscal()
        {
            ConfigurarTotalesPorCondicionFiscal();

            decimal subtotal = importeSubtotal;
            subtotalBox.Text = subtotal.ToString(global::StringTable.Lookup(-210815439));
            quantityTotalLabel.Text = productsIngreso.Sum(ip => ip.Cantidad).ToString();

            decimal descuento = Util.Parse(discountBox.Text);
            discountBox.Text = descuento.ToString(global::StringTable.Lookup(-210815439));

            decimal iva21 = Util.Parse(ivaAmountBox.Text);
            decimal iva105 = Util.Parse(ivaRateBox.Text);
            TipoFactura tipoFactura = invoiceTypeBox.SelectedItem as TipoFactura;

            if (!haNoHayNetos)
            {
                // Only products at 21 % and at 10.5 % are summed into the two IVA boxes; IVA at
                // any other rate is left out of both.
                iva21 = productsIngreso.Where(ipvo => ipvo.Producto.iva == 21).Sum(ipvo => ipvo.ImporteIVA);
                iva105 = productsIngreso.Where(ipvo => ipvo.Producto.iva == 10.5M).Sum(ipvo => ipvo.ImporteIVA);

                decimal ivaTotal = iva21 + iva105;
                // Each rate's share of the IVA, used to split the discount. With no IVA at all
                // both shares are 1.
                decimal proporcion21 = ivaTotal > 0 ? iva21 / ivaTotal : 1;
                decimal proporcion105 = ivaTotal > 0 ? iva105 / ivaTotal : 1;

                // For the types matching the lookup code, a discount reduces each IVA box in
                // proportion to its share. Example: IVA 210 and 105 give shares of two thirds and
                // one third. With a discount of 300 and a default rate of 21, the first box
                // becomes 210 − 300 × 2/3 × 21/100 = 168 and the second 105 − 300 × 1/3 × 10.5/100
                // = 94.5.
                if (tipoFactura != null && tipoFactura.codigo.Contains(global::StringTable.Lookup(-210821372)) && descuento > 0)
                {
                    ivaAmountBox.Text = (iva21 - descuento * proporcion21 * Cache.IvaDefault / 100).ToString(global::StringTable.Lookup(-210815439));
                    ivaRateBox.Text = (iva105 - descuento * proporcion105 * 10.5M / 100).ToString(global::StringTable.Lookup(-210815439));
                    iva21 = Util.Parse(ivaAmountBox.Text);
                    iva105 = Util.Parse(ivaRateBox.Text);
                }
                else if (tipoFactura != null && tipoFactura.codigo.Contains(global::StringTable.Lookup(-210821432)))
                {
                    ivaAmountBox.Text = "0.00";
                    ivaRateBox.Text = "0.00";
                    iva21 = 0;
                    iva105 = 0;
                }
                else
                {
                    ivaAmountBox.Text = iva21.ToString(global::StringTable.Lookup(-210815439));
                    ivaRateBox.Text = iva105.ToString(global::StringTable.Lookup(-210815439));
                }
            }

            // Perceptions whose name contains the lookup text are left out of other taxes. This
            // box is always overwritten here, so a hand-typed amount does not survive a
            // recalculation.
            decimal percepciones = valoresPercepciones.Where(p => !p.nombre.ToLower().Contains(global::StringTable.Lookup(-210825133))).Sum(p => p.monto);
            otherTaxesBox.Text = percepciones.ToString(global::StringTable.Lookup(-210815439));

            if (tipoFactura != null)
            {
                // Only the types matching the lookup code add IVA and perceptions to the total;
                // the others total subtotal minus discount.
                if (tipoFactura.codigo.Contains(global::StringTable.Lookup(-210821372)))
                {
                    totalBox.Text = (subtotal + iva21 + iva105 + percepciones - descuento).ToString(global::StringTable.Lookup(-210815439));
                    return;
                }
                totalBox.Text = (subtotal - descuento).ToString(global::StringTable.Lookup(-210815439));
            }
        }

        /// <summary>
        /// A typed subtotal becomes the base amount until the next line change. Invalid text moves
        /// focus to the discount box and leaves the base unchanged.
        /// </summary>
        private void txTotal_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(subtotalBox.Text) && !Util.EsDecimal(subtotalBox.Text))
            {
                Util.ShowWarning("INGRESO POR COMPRA", global::StringTable.Lookup(-210802406));
                discountBox.Focus();
                return;
            }
            importeSubtotal = Util.Parse(subtotalBox.Text);
            CalcularIngresoPorCategoriaFiscal();
        }

        /// <summary>
        /// The discount must be below subtotal plus both IVA boxes minus other taxes. Example: 1000
        /// + 210 + 0 − 50 = 1160, so a discount of 1160 is cleared.
        /// </summary>
        private void Txt_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(discountBox.Text) && !Util.EsDecimal(discountBox.Text))
            {
                Util.ShowWarning("INGRESO POR COMPRA", global::StringTable.Lookup(-210802406));
                discountBox.Text = string.Empty;
                return;
            }
            decimal x = Util.Parse(subtotalBox.Text) + Util.Parse(ivaAmountBox.Text) + Util.Parse(ivaRateBox.Text) - Util.Parse(otherTaxesBox.Text);
            if (Util.Parse(discountBox.Text) >= x)
            {
                Util.ShowWarning("INGRESO POR COMPRA", "El Descuento Exceptuado debe ser menor que la suma de los Ingresos.");
                discountBox.Text = string.Empty;
                return;
            }
            CalcularIngresoPorCategoriaFiscal();
        }

        /// <summary>
        /// Only checks the text; totals are recalculated by the key handlers.
        /// </summary>
        private void TxtIVANeto_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(ivaAmountBox.Text) && !Util.EsDecimal(ivaAmountBox.Text))
            {
                Util.ShowWarning("INGRESO POR COMPRA", global::StringTable.Lookup(-210802406));
                ivaAmountBox.Text = string.Empty;
                return;
            }
        }

        private void TIva_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(ivaRateBox.Text) && !Util.EsDecimal(ivaRateBox.Text))
            {
                Util.ShowWarning("INGRESO POR COMPRA", global::StringTable.Lookup(-210802406));
                ivaRateBox.Text = string.Empty;
                return;
            }
        }

        /// <summary>
        /// After the check, the recalculation replaces this box with the perceptions sum.
        /// </summary>
        private void OtrosImp_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(otherTaxesBox.Text) && !Util.EsDecimal(otherTaxesBox.Text))
            {
                Util.ShowWarning("INGRESO POR COMPRA", global::StringTable.Lookup(-210802406));
                otherTaxesBox.Text = string.Empty;
                return;
            }
            CalcularIngresoPorCategoriaFiscal();
        }

        /// <summary>
        /// Also reads SystemKey, because Windows reports F10 as a system key. F5 saves, F10 resets
        /// and F12 opens the product search.
        /// </summary>
        private void ControlCompras_KeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e) && ingresandoCantidad)
            {
                ingresandoCantidad = false;
                productCodeBox.Focus();
            }
            else if (e.Key == Key.F5 || e.SystemKey == Key.F5)
            {
                GuardarCompra();
            }
            else if (e.Key == Key.F10 || e.SystemKey == Key.F10)
            {
                ReIngresarCompra();
            }
            else if (e.Key == Key.F12 || e.SystemKey == Key.F12)
            {
                VerificarProductoPadre(productCodeBox.Text.Trim());
            }
        }

        /// <summary>
        /// Enter alternates between opening the calendar and moving to the supplier box.
        /// </summary>
        private void dateTimePicker_KeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                if (isEnterColocarFoco)
                {
                    invoiceDatePicker.IsDropDownOpen = true;
                    isEnterColocarFoco = false;
                    return;
                }
                supplierNameBox.Focus();
                isEnterColocarFoco = true;
            }
        }

        /// <summary>
        /// Enter on the invoice type moves to the prefix. UpdateLayout runs first so the target
        /// control can take focus.
        /// </summary>
        private void CbTipo_EnterPress(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                this.UpdateLayout();
                invoicePrefixBox.Focus();
            }
        }

        /// <summary>
        /// Enter on the invoice number moves to the payment type.
        /// </summary>
        private void TxNumeroFactura_EnterPress(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                this.UpdateLayout();
                paymentTypeBox.Focus();
            }
        }

        /// <summary>
        /// Enter on the payment type ends the header chain at the product code box.
        /// </summary>
        private void CbTipoPago_EnterPress(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                this.UpdateLayout();
                productCodeBox.Focus();
            }
        }

        /// <summary>
        /// Recalculates on Enter, then moves to the IVA amount box.
        /// </summary>
        private void Descuento_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e))
                {
                    CalcularIngresoPorCategoriaFiscal();
                    ivaAmountBox.Focus();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// The recalculation uses importeSubtotal; the typed subtotal enters it only on lost focus.
        /// </summary>
        private void Subtotal_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e))
                {
                    CalcularIngresoPorCategoriaFiscal();
                    discountBox.Focus();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Enter or Tab recalculates and moves on. Any other key marks the IVA amounts as
        /// hand-typed while this box holds a positive value, so the recalculation keeps them.
        /// </summary>
        private void IvaNeto_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e) || e.Key == Key.Tab)
                {
                    CalcularIngresoPorCategoriaFiscal();
                    otherTaxesBox.Focus();
                }
                else if (Util.Parse(ivaAmountBox.Text) > 0)
                    haNoHayNetos = true;
                else
                    haNoHayNetos = false;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Same rule as IvaNeto_KeyUp, applied to the second IVA box.
        /// </summary>
        private void Iva_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e) || e.Key == Key.Tab)
                {
                    CalcularIngresoPorCategoriaFiscal();
                    otherTaxesBox.Focus();
                }
                else if (Util.Parse(ivaRateBox.Text) > 0)
                    haNoHayNetos = true;
                else
                    haNoHayNetos = false;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Enter recalculates and sends focus back to the subtotal, closing the totals loop.
        /// </summary>
        private void OtrosImp_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e))
                {
                    CalcularIngresoPorCategoriaFiscal();
                    subtotalBox.Focus();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Enter on the product code looks the code up, and either adds the product or opens the
        /// search.
        /// </summary>
        private void TxId_EnterPress(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                try
                {
                    VerificarProducto();
                }
                catch (Exception ex)
                {
                    Util.HandleException(ex);
                }
            }
        }

        /// <summary>
        /// Tab is always marked handled, so default tab navigation never leaves this box. Focus
        /// returns to the product code only when the quantity is empty or numeric.
        /// </summary>
        private void TxCant_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                decimal f;
                if (quantityBox.Text.Trim().Length == 0 || decimal.TryParse(quantityBox.Text, out f))
                {
                    this.UpdateLayout();
                    productCodeBox.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enter or Tab with a numeric quantity returns to the product code. F12 opens the product
        /// search.
        /// </summary>
        private void TxCant_EnterPress(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e, quantityBox) || e.Key == Key.Tab)
            {
                decimal cantidad;
                if (decimal.TryParse(quantityBox.Text, out cantidad))
                {
                    productCodeBox.Focus();
                    return;
                }
            }
            if (e.Key == Key.F12)
            {
                VerificarProductoPadre(productCodeBox.Text.Trim());
            }
        }

        private void TxFactura_EnterPress(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                this.UpdateLayout();
                invoiceNumberBox.Focus();
            }
        }

        /// <summary>
        /// Each invoice-type change reconfigures the boxes and recalculates the totals.
        /// </summary>
        private void CbTipo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CalcularIngresoPorCategoriaFiscal();
        }

        private void CbTipoPago_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Starts the keyboard chain at the date. Any failure is ignored.
        /// </summary>
        private void ControlCompras_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                invoiceDatePicker.Focus();
            }
            catch
            {
            }
        }

        /// <summary>
        /// The link's CommandParameter carries the product code of its line.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string codigo = (sender as Hyperlink).CommandParameter.ToString();
                AplicarClickEnCodigo(codigo);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Double-click opens the tag popup only when RFID is enabled.
        /// </summary>
        private void dgProductosIngreso_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (!Cache.Configuraciones.UtilizarRFID)
                    return;
                AplicarClickEnListaTagRFID(linesGrid.SelectedItem as IngresoProductoVO);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Uses the first line whose product code matches. Several lines for the same product
        /// resolve to the newest.
        /// </summary>
        private void AplicarClickEnCodigo(string codigo)
        {
            IngresoProductoVO ipvo = (linesGrid.ItemsSource as List<IngresoProductoVO>).Where(ip => ip.Producto.codigo == codigo).FirstOrDefault();
            AplicarClickEnListaTagRFID(ipvo);
        }

        /// <summary>
        /// Uses the line's own tags, or loads the product's stored tags when the line has none. The
        /// line is remembered so that tag changes from the modal popup update it.
        /// </summary>
        private void AplicarClickEnListaTagRFID(IngresoProductoVO ipvo)
        {
            if (ipvo == null)
                return;
            ipvoConTAGsOpcionales = ipvo;
            List<TagRFID> lstTags;
            lstTags = ipvo.TagsRFID;
            if (lstTags == null || lstTags.Count == 0)
            {
                OrquestadorCompra orIngNorENCT = new OrquestadorCompra();
                lstTags = orIngNorENCT.ObtenerTagsRFIDProducto(ipvo.Producto.id);
            }
            ControlTagsRFID ctrl = new ControlTagsRFID(lstTags, 0, true, false, false, false);
            ctrl.AddTagChangedHandler(new EventHandler<GenericEventArgs<List<TagRFID>>>(CtrlTAGsRFID_Click));
            var ventana = Util.CrearPopup("TAGS RFID", 600, 480, ctrl, false, false);
            ventana.ShowDialog();
        }

        private void CtrlTAGsRFID_Click(object sender, GenericEventArgs<List<TagRFID>> e)
        {
            // Tag changes arriving with no line remembered are ignored.
            if (ipvoConTAGsOpcionales == null)
                return;
            ipvoConTAGsOpcionales.TagsRFID = e.Valor;
            // Quantity follows the tag count, one unit per tag, and the totals and grid follow it.
            ipvoConTAGsOpcionales.Cantidad = e.Valor.Count;
            RecalculatePrecioCompra();
            ReloadDataGrid();
        }

        /// <summary>
        /// Opens the perception setup popup. The current invoice's perceptions and totals are not
        /// touched.
        /// </summary>
        private void btnPercepciones_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ControlPercepciones ctrl = new ControlPercepciones(false);
                Window ventana = Util.CrearPopup("PERCEPCIONES", 400, 400, ctrl, false, false);
                ventana.ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// The popup gets the perceptions list object itself. Totals are recalculated after it
        /// closes, so any change it made to that list shows in other taxes and the total.
        /// </summary>
        private void btnValoresPercepciones_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ControlPercepcionesFactura ctrl = new ControlPercepcionesFactura(valoresPercepciones, 0m);
                Window ventana = Util.CrearPopup("PERCEPCIONES", 500, 400, ctrl, false, false);
                ventana.ShowDialog();
                CalcularIngresoPorCategoriaFiscal();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Imports lines from a sheet: column 1 is the product code, column 3 the quantity, and
        /// column 2 is not read. Codes not found in the product cache are skipped silently. Each
        /// row is inserted at the top, so the grid shows the sheet's rows in reverse order.
        /// </summary>
        private void btnUltCompra_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Filter = "Archivos Excel (xlsx)|*.xlsx";
                if (openFileDialog.ShowDialog() == true)
                {
                    try
                    {
                        // The extension is checked again because the dialog filter does not stop
                        // the user from choosing another file.
                        if (Path.GetExtension(openFileDialog.FileName).ToLower() != ".xlsx")
                        {
                            Util.ShowWarning("IMPORTAR ARCHIVO", "El archivo seleccionado no es un Excel.");
                            return;
                        }
                        using (SLDocument slExcelImporter = new SLDocument(openFileDialog.FileName))
                        {
                            int iRow = slExcelImporter.GetWorksheetStatistics().NumberOfRows;
                            // La linea 1 tiene la referencia de las columnas.
                            for (int i = 2; i <= iRow; i++)
                            {
                                // The product cache may return several products for a code, and
                                // only the first is used.
                                _productoSeleccionado = Cache.GetProducto(slExcelImporter.GetCellValueAsString(i, 1)).FirstOrDefault();
                                if (_productoSeleccionado != null)
                                {
                                    IngresoProductoVO ipvo = new IngresoProductoVO()
                                    {
                                        Producto = _productoSeleccionado,
                                        Cantidad = slExcelImporter.GetCellValueAsDecimal(i, 3)
                                    };

                                    productsIngreso.Insert(0, ipvo);
                                }
                            }
                            // Clearing the flag rebuilds the IVA boxes from the lines after the
                            // import.
                            haNoHayNetos = false;
                            RecalculatePrecioCompra();
                            ReloadDataGrid();

                            ClearTxts();
                            productCodeBox.Focus();
                        }
                    }
                    catch (Exception exa)
                    {
                        Util.HandleException(new ApplicationException("Ocurrió un error al procesar el archivo excel. Es importante que la primera linea del archivo insertado se corresponda con la estructura. Vea el ejemplo si tiene dudas respecto al formato.", exa));
                    }
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Imports purchase invoices for the selected supplier without lines: A is the invoice
        /// type, B the number, C the date, D the total, E the IVA rate and F the IVA amount.
        /// Reading stops at the first row with both B and C empty. Rows whose date does not parse
        /// are skipped.
        /// </summary>
        private void btnCargarProductoSegunProveedor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (proveedorSeleccionado == null)
                {
                    Util.ShowWarning("INGRESO POR COMPRA", "Debe seleccionar un proveedor.");
                    return;
                }
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Filter = "Archivos Excel (xlsx)|*.xlsx";
                if (openFileDialog.ShowDialog() == true)
                {
                    try
                    {
                        if (Path.GetExtension(openFileDialog.FileName).ToLower() != ".xlsx")
                        {
                            Util.ShowWarning("INGRESO POR COMPRA", "El archivo seleccionado no es un Excel.");
                            return;
                        }

                        List<FacturaCompraVO> lstProductosCargar = new List<FacturaCompraVO>();

                        using (SLDocument slExcelImporter = new SLDocument(openFileDialog.FileName))
                        {
                            int iRow = slExcelImporter.GetWorksheetStatistics().NumberOfRows;

                            for (int i = 2; i <= iRow; i++)
                            {
                                if (string.IsNullOrEmpty(slExcelImporter.GetCellValueAsString("C" + i)) && string.IsNullOrEmpty(slExcelImporter.GetCellValueAsString("B" + i)))
                                    break;
                                DateTime fecha;
                                // Dates are read with the es-AR culture, so day comes before
                                // month.
                                if (DateTime.TryParse(slExcelImporter.GetCellValueAsString("C" + i), new CultureInfo("es-Ar"), DateTimeStyles.AssumeLocal, out fecha))
                                {
                                    // The type name in column A is parsed as TipoFacturaEnum, and
                                    // GetHashCode of an int-based enum gives its numeric value. A
                                    // name not in the enum throws, and the whole file is reported
                                    // with the format message.
                                    FacturaCompraVO factura = new FacturaCompraVO()
                                    {
                                        idProveedor = proveedorSeleccionado.id,
                                        FechaCompra = fecha,
                                        NumeroFactura = slExcelImporter.GetCellValueAsString("B" + i),
                                        IdTipoFactura = Enum.Parse(typeof(TipoFacturaEnum), slExcelImporter.GetCellValueAsString("A" + i)).GetHashCode(),
                                        Total = BaseUtil.ParseIntelligent(slExcelImporter.GetCellValueAsString("D" + i)),
                                        IVA = BaseUtil.ParseIntelligent(slExcelImporter.GetCellValueAsString("E" + i)),
                                        ImporteIVA = BaseUtil.ParseIntelligent(slExcelImporter.GetCellValueAsString("F" + i))
                                    };

                                    lstProductosCargar.Add(factura);
                                }
                            }
                        }
                        // Nothing is saved unless the user confirms the number of invoices read.
                        if (!Util.ShowQuestion("INGRESO POR COMPRA", string.Format("Se ingresaran {0} factura/s al proveedor {1}.\n ¿Desea continuar?", lstProductosCargar.Count, proveedorSeleccionado.nombre)))
                            return;
                        try
                        {
                            new OrquestadorCompra().InsertarCompra(lstProductosCargar);
                            Util.ShowInfo("INGRESO POR COMPRA", string.Format("Se han cargado con exito {0} facturas.", lstProductosCargar.Count));
                        }
                        catch (ApplicationException ex)
                        {
                            Util.ShowWarning("INGRESO POR COMPRA", ex.Message + "\nLo sentimos, esta factura ya se ha ingresado en la base de datos.");
                        }
                    }
                    catch (Exception exa)
                    {
                        Util.HandleException(new ApplicationException("Ocurrió un error al procesar el archivo excel. Es importante que la primera linea del archivo insertado se corresponda con la estructura. Vea el ejemplo si tiene dudas respecto al formato.", exa));
                    }
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
    }
}
