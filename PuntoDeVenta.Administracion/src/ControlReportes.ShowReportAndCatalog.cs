/*
 * Builds the DataTables behind the report and catalog views of this control (invoices, sales by
 * period, price lists, products and stock) and turns a chosen data set into a Report. Each table
 * builder defines its columns first, queries one orchestrator, and adds one row per returned item,
 * so the values in each row must follow the column order exactly. Most builders stop with a
 * warning and return null when neither date of the range is set, and return null when the
 * orchestrator's operation is rejected. ShowReport then builds a Report with nested group
 * sections. It either saves the report as an HTML file and opens it, or feeds the data set to the
 * preview, depending on IsHeadless.
 */
using ElleVex.Autoupdater;
using ElleVex.Entities;
using ElleVex.Modelo;
using PuntoDeVenta.Properties;
using Wpf.Library;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows;
using BaseLibrary;
using ElleVex.Entities.ValueObjects;
using ComboBox = System.Windows.Controls.ComboBox;
using DataGrid = System.Windows.Controls.DataGrid;
using Image = System.Windows.Controls.Image;
using UserControl = System.Windows.Controls.UserControl;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlReportes.xaml
    /// </summary>    
    public sealed partial class ControlReportes : UserControl, IPopupChild, IProgressControl
    {
        #region Facturas ctacte

        /// <summary>
        /// Lists cash invoices for the current date range as rows ready for the report; returns
        /// null with nothing shown in the table when no date is set or the query fails.
        /// </summary>
        private DataTable CreateCashCtaCteInvoicesTable()
        {
            if (GetFechaDesde() == null && GetFechaHasta() == null)
            {
                Util.ShowWarning("Debe ingresar al menos una fecha del rango de fechas para realizar la búsqueda", "No se ha ingresado ninguna fecha");
                return null;
            }

            var dtFacturas = new DataTable("Facturas");
            dtFacturas.Columns.Add("#", typeof(string));
            dtFacturas.Columns.Add("Fecha", typeof(string));
            dtFacturas.Columns.Add("Numero de Factura", typeof(string));
            dtFacturas.Columns.Add("Importe", typeof(decimal));
            dtFacturas.Columns.Add("Facturado", typeof(decimal));
            dtFacturas.Columns.Add("Vendedor", typeof(string));

            // Both range ends are read again here; either one may be null as long as the other is
            // set.
            var op = new OrquestadorFacturacion().ObtenerFacturasEfectivoCtaCte(GetFechaDesde(), GetFechaHasta(), GetIncludeFlag());

            if (!Util.EvaluarResultadoOperacionSinOk(op, "Error al obtener las facturas en efectivo por cliente con detalle"))
            {
                return null;
            }

            foreach (var data in op.Valores)
            {
                // The "#" column is left empty on every row. A date equal to DateTime.MinValue is
                // shown as " - - - ". Importe falls back to the invoice total when TotalTipoPago
                // is zero: TotalTipoPago 0 and total 150 give Importe 150 and Facturado 150.
                dtFacturas.Rows.Add(string.Empty,
                    data.fecha == DateTime.MinValue ? " - - - " : data.fecha.ToString("dd/MM/yyyy"),
                    data.numero,
                    data.TotalTipoPago == 0M ? data.total : data.TotalTipoPago,
                    data.total,
                    data.Vendedor);
            }

            return dtFacturas;
        }
        #endregion

        #region Facturas No Registradas
        /// <summary>
        /// Same column layout and date check as the previous builder, but fed from
        /// ObtenerFacturasEfectivo and with a different fallback for Importe.
        /// </summary>
        private DataTable CreateCashInvoicesTable()
        {
            if (GetFechaDesde() == null && GetFechaHasta() == null)
            {
                Util.ShowWarning("Debe ingresar al menos una fecha del rango de fechas para realizar la búsqueda", "No se ha ingresado ninguna fecha");
                return null;
            }

            var dtFacturas = new DataTable("Facturas");
            dtFacturas.Columns.Add("#", typeof(string));
            dtFacturas.Columns.Add("Fecha", typeof(string));
            dtFacturas.Columns.Add("Numero de Factura", typeof(string));
            dtFacturas.Columns.Add("Importe", typeof(decimal));
            dtFacturas.Columns.Add("Facturado", typeof(decimal));
            dtFacturas.Columns.Add("Vendedor", typeof(string));

            var op = new OrquestadorFacturacion().ObtenerFacturasEfectivo(GetFechaDesde(), GetFechaHasta(), GetIncludeFlag());

            if (!Util.EvaluarResultadoOperacionSinOk(op, "Error al obtener las facturas en efectivo sin registrar"))
            {
                return null;
            }

            foreach (var data in op.Valores)
            {
                // Unlike the previous builder, a zero TotalTipoPago falls back to TotalCaja rather
                // than total, so Importe and Facturado can differ even then. Facturado always
                // carries total.
                dtFacturas.Rows.Add(string.Empty,
                    data.fecha == DateTime.MinValue ? " - - - " : data.fecha.ToString("dd/MM/yyyy"),
                    data.numero,
                    data.TotalTipoPago == 0M ? data.TotalCaja : data.TotalTipoPago,
                    data.total,
                    data.Vendedor);
            }

            return dtFacturas;
        }
        #endregion

        #region Facturas No Registradas con Detalle
        /// <summary>
        /// One row per invoice line, so invoice number, date and total repeat for every item of the
        /// same invoice.
        /// </summary>
        private DataTable CreateCashInvoiceDetailTable()
        {
            if (GetFechaDesde() == null && GetFechaHasta() == null)
            {
                Util.ShowWarning("Debe ingresar al menos una fecha del rango de fechas para realizar la búsqueda", "No se ha ingresado ninguna fecha");
                return null;
            }

            var dtFacturas = new DataTable("Facturas");
            dtFacturas.Columns.Add("#", typeof(string));
            dtFacturas.Columns.Add("Fecha", typeof(string));
            dtFacturas.Columns.Add("Numero de Factura", typeof(string));
            dtFacturas.Columns.Add("Total Factura", typeof(decimal));
            dtFacturas.Columns.Add("Precio Unitario", typeof(decimal));
            dtFacturas.Columns.Add("Cantidad", typeof(decimal));
            dtFacturas.Columns.Add("Descripcion del Producto", typeof(string));
            dtFacturas.Columns.Add("Descripcion del Item", typeof(string));
            dtFacturas.Columns.Add("Vendedor", typeof(string));

            var op = new OrquestadorFacturacion().ObtenerFacturasEfectivoDetallado(GetFechaDesde(), GetFechaHasta(), GetIncludeFlag());

            if (!Util.EvaluarResultadoOperacionSinOk(op, "Error al obtener las facturas en efectivo sin registrar con detalle"))
            {
                return null;
            }

            foreach (var data in op.Valores)
            {
                // Here a missing date (not after DateTime.MinValue) becomes an empty string
                // instead of " - - - ".
                dtFacturas.Rows.Add(string.Empty,
                    data.fecha > DateTime.MinValue ? data.fecha.ToString("dd/MM/yyyy") : string.Empty,
                    data.numero,
                    data.total,
                    data.precioSet,
                    data.cantidad,
                    data.nombreProducto,
                    data.descripcion,
                    data.Vendedor);
            }

            return dtFacturas;
        }
        #endregion
        
        #region Thread

        /// <summary>
        /// The file name is "p" followed by a 14-digit yyyyMMddHHmmss timestamp, so names sort by
        /// creation time and are unique only to the second.
        /// </summary>
        private string BuildReportFilePath()
        {
            return Path.Combine(reportDirectory, string.Format("p{0}.html", DateTime.Now.ToString("yyyyMMddHHmmss")));
        }

        /// <summary>
        /// UI controls are touched only through Dispatcher.Invoke, which runs the delegate on the
        /// control's thread and waits for it, so this method can run on a worker thread. When not
        /// headless, the report is written to a new HTML file and the file is opened. When
        /// headless, the data set is handed to the preview's ReportDocument instead, and no file is
        /// written.
        /// </summary>
        private void ShowReport(DataSet dataSource, List<string> groupFields, List<string> totalFields)
        {
            if (!IsHeadless)
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                {
                    tb_loading.Text = "Generando reporte...";
                }));
            }

            // Building happens outside the Dispatcher calls; only the title read inside
            // BuildReport goes back to the UI thread.
            var newReport = BuildReport(dataSource, groupFields, totalFields);

            if (!IsHeadless)
            {
                // A new path is generated for each report, so earlier files are left in
                // reportDirectory and reportTemplatePath always points at the latest one.
                reportTemplatePath = BuildReportFilePath();

                newReport.SaveReport(reportTemplatePath);

                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                {
                    // The save button is enabled only after the file exists on disk.
                    bt_guardar.IsEnabled = true;
                    tb_loading.Text = "Guardado en " + reportTemplatePath;
                    NavigateToReportFile();
                }));
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => preview.ReportDocument.SetDataSource(dataSource)));
            }

            // The data set, both field lists and the built sections are kept in instance fields
            // after the report is shown.
            reportData = dataSource;
            selectedColumns = groupFields;
            groupColumns = totalFields;
            LastSections = newReport.Sections;
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so the closure has assigned title before it is
        /// returned; called from the UI thread it still works.
        /// </summary>
        private string ReadReportTitle()
        {
            string title = null;
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => title = rt_reportTitle.Text));
            return title;
        }

        /// <summary>
        /// Every column of the first table of the data set becomes a report field, with the column
        /// name used for both arguments of Field; any further tables add no fields.
        /// </summary>
        private Report BuildReport(DataSet dataSource, List<string> groupFields, List<string> totalFields)
        {
            var report = new Report();

            report.ReportTitle = ReadReportTitle();

            foreach (DataColumn column in dataSource.Tables[0].Columns)
            {
                var reportField = new Field(column.ColumnName, column.ColumnName);
                report.ReportFields.Add(reportField);
            }

            // When totalFields is null, the TotalFields value of the new Report is left untouched.
            if (totalFields != null)
            {
                report.TotalFields = totalFields;
            }

            Section section = null;

            // Group fields form a chain, not siblings. The first one, while the new report has no
            // sections, becomes the top section; each next one becomes the SubSection of the
            // previous. For example, ["Categoria", "Vendedor"] gives a Categoria section holding a
            // Vendedor subsection, and both include totals.
            if (groupFields != null)
            {
                foreach (var groupField in groupFields)
                {
                    if (report.Sections.Count == 0)
                    {
                        section = new Section(groupField, string.Empty) { IncludeTotal = true };
                        report.Sections.Add(section);
                    }
                    else
                    {
                        // section still references the deepest section added so far, so the new
                        // one is attached below it and then becomes the new deepest.
                        section.SubSection = new Section(groupField, string.Empty) { IncludeTotal = true };
                        section = section.SubSection;
                    }
                }
            }

            report.ReportSource = dataSource;

            return report;
        }

        #endregion

        #region CATALOGO

        /// <summary>
        /// Requires a price list selected through GetSelectedItem(null); without one it warns and
        /// returns null.
        /// </summary>
        private DataTable CreatePriceListTable()
        {
            var lp = GetSelectedItem(null) as ListaPrecios;

            if (lp == null)
            {
                Util.ShowWarning("Catálogo", "Seleccione una lista de precios");
                return null;
            }

            var dtPrecios = new DataTable("Precios");
            dtPrecios.Columns.Add("Categoria", typeof(string));
            dtPrecios.Columns.Add("#", typeof(string));
            dtPrecios.Columns.Add("Descripcion", typeof(string));
            dtPrecios.Columns.Add("Precio", typeof(decimal));

            var op = new OrquestadorListaPrecios().ObtenerPrecios(lp.id);

            if (!Util.EvaluarResultadoOperacionSinOk(op, "Error al obtener los precios de la lista"))
            {
                return null;
            }

            var precios = op.Valores;

            // In indumentaria mode only active prices with stock above zero are listed; otherwise
            // every returned price is kept.
            if (Cache.EsIndumentaria)
            {
                precios = op.Valores.Where(i => i.activo && i.stock > 0).ToList();
            }

            foreach (var p in precios)
            {
                // Category, code, description and price come from the price's Producto, so each
                // price must carry its product.
                dtPrecios.Rows.Add(p.Producto.CategoriaDescripcion, p.Producto.codigo, p.Producto.descripcion, p.precio);
            }

            return dtPrecios;
        }

        /// <summary>
        /// No date or selection is needed; every row returned by ObtenerPreciosLista is listed,
        /// with its unit price, discount percentage and average cost.
        /// </summary>
        private DataTable CreateIncomingPricesTable()
        {
            var dtPrecios = new DataTable("Precios");
            dtPrecios.Columns.Add("#", typeof(string));
            dtPrecios.Columns.Add("Descripcion", typeof(string));
            dtPrecios.Columns.Add(global::StringTable.Lookup(-210825112), typeof(decimal));
            dtPrecios.Columns.Add("%", typeof(decimal));
            dtPrecios.Columns.Add("Costo", typeof(decimal));

            foreach (var row in new OrquestadorCompra().ObtenerPreciosLista())
            {
                dtPrecios.Rows.Add(row.codigo, row.descripcion, row.PrecioUnitario, row.Dto, row.costoPromedio);
            }

            return dtPrecios;
        }

        /// <summary>
        /// Passes the current date range as is, without the empty-range check the invoice and sales
        /// builders do.
        /// </summary>
        private DataTable CreateStockWithoutRotationTable()
        {
            var dtPrecios = new DataTable("Precios");
            dtPrecios.Columns.Add("#", typeof(string));
            dtPrecios.Columns.Add("Descripcion", typeof(string));

            foreach (var row in new OrquestadorStock().ObtenerStockProductosSinRotacion(GetFechaDesde(), GetFechaHasta()))
            {
                dtPrecios.Rows.Add(row.codigo, row.descripcion);
            }

            return dtPrecios;
        }
        #endregion

        #region Mas Vendidos

        /// <summary>
        /// Gives the header of the size column in the indumentaria product list: "Kg/lt" when the
        /// Pintureria setting is on, "Unidades" otherwise.
        /// </summary>
        private string GetTalleColumnName()
        {
            if (Cache.Configuraciones.Pintureria)
            {
                return "Kg/lt";
            }

            return "Unidades";
        }

        /// <summary>
        /// ventas selects the list. A value above zero keeps only products with a last sale date,
        /// newest sale first, and adds a last-movement column. A value of -1 keeps products bought
        /// but never sold, newest purchase first. Any other value keeps all products. Columns and
        /// row values depend on Cache.EsIndumentaria, so both must stay in the same order.
        /// </summary>
        private DataTable CreateProductListTable(int ventas)
        {
            var dtResultado = new DataTable("Precios");
            dtResultado.Columns.Add("#", typeof(string));
            dtResultado.Columns.Add("Descripcion", typeof(string));

            if (Cache.EsIndumentaria)
            {
                dtResultado.Columns.Add(GetTalleColumnName(), typeof(string));
                dtResultado.Columns.Add("Color", typeof(string));
            }

            dtResultado.Columns.Add("Stock", typeof(decimal));

            dtResultado.Columns.Add("Proveedor", typeof(string));
            dtResultado.Columns.Add("Marca", typeof(string));
            dtResultado.Columns.Add("Costo", typeof(decimal));
            dtResultado.Columns.Add("Precio", typeof(decimal));

            if (ventas > 0)
            {
                dtResultado.Columns.Add("Último movimiento", typeof(string));
            }

            // The operation result is read directly through Valores, without the
            // EvaluarResultadoOperacionSinOk check the other builders use.
            System.Collections.Generic.List<Producto> prods = new OrquestadorProductos().ObtenerProductos(string.Empty).Valores;

            if (Cache.EsIndumentaria)
            {
                // Sorting by description here only lasts when the later ventas filters do not
                // apply, since each of them re-sorts by a date.
                prods = prods.Where(i => i.activo).OrderBy(i => i.descripcion).ToList();
            }

            if (ventas > 0)
            {
                prods = prods.Where(i => i.ultFechaVenta != null).OrderByDescending(i => i.ultFechaVenta).ToList();
            }

            if (ventas == -1)
            {
                prods = prods.Where(i => i.ultFechaCompra != null && i.ultFechaVenta == null).OrderByDescending(i => i.ultFechaCompra).ToList();
            }

            foreach (var prod in prods)
            {
                var data = new List<object>();

                if (Cache.EsIndumentaria)
                {
                    // Nine values for the nine indumentaria columns: missing size or color becomes
                    // an empty string, and a missing supplier or category gets a placeholder text.
                    // The "Marca" column is filled from the product's Categoria.
                    data.AddRange(new object[] { prod.codigo, prod.descripcion, prod.Talle != null ? prod.Talle.descripcion : string.Empty, prod.Color != null ? prod.Color.descripcion : string.Empty, prod.stock, prod.Proveedor != null ? prod.Proveedor.razonSocial : "Producto sin proveedor", prod.Categoria != null ? prod.Categoria.descripcion : "Producto sin marca", prod.costoPromedio, prod.precio });
                }
                else
                {
                    data.AddRange(new object[] { prod.codigo, prod.descripcion, prod.stock, prod.Proveedor != null ? prod.Proveedor.razonSocial : "Producto sin proveedor", prod.Categoria != null ? prod.Categoria.descripcion : "Producto sin marca", prod.costoPromedio, prod.precio });
                }

                if (ventas > 0)
                {
                    // Value is safe to read here, because with ventas above zero the list was
                    // filtered to products whose ultFechaVenta is set.
                    data.Add(prod.ultFechaVenta.Value.ToString("dd/MM/yyyy HH:mm"));
                }
                
                dtResultado.Rows.Add(data.ToArray());
            }            

            return dtResultado;
        }

        #endregion
        
        #region Productos

        /// <summary>
        /// Columns vary with three switches: conCosto puts Costo in place of Precio, conStock adds
        /// Stock, and, only without cost, a fiscal condition matching the looked-up string adds a
        /// "$ sin IVA" column before Precio. Every Rows.Add branch below must produce exactly the
        /// values of that layout, ending with Año.
        /// </summary>
        private DataTable BuildStockCostoTable(bool conCosto, bool conStock)
        {
            var dtProductos = new DataTable("Precios");
            dtProductos.Columns.Add("Categoria", typeof(string));
            dtProductos.Columns.Add("Proveedor", typeof(string));
            dtProductos.Columns.Add("#", typeof(string));
            dtProductos.Columns.Add("Descripcion", typeof(string));

            if (!conCosto && Cache.Configuraciones.condicionFiscal == global::StringTable.Lookup(-210825030))
            {
                dtProductos.Columns.Add("$ sin IVA", typeof(decimal));
            }

            if (conCosto)
            {
                dtProductos.Columns.Add("Costo", typeof(decimal));
            }
            else
            {
                dtProductos.Columns.Add("Precio", typeof(decimal));
            }

            if (conStock)
            {
                dtProductos.Columns.Add("Stock", typeof(decimal));
            }

            dtProductos.Columns.Add("Año", typeof(string));

            // The price list, category and supplier come from the current selections; a null
            // category or supplier is passed as a null id.
            var lp = GetSelectedItem(null) as ListaPrecios;
            var cat = GetSelectedItem(CategoriaComboBox) as Categoria;
            var prov = GetSelectedItem(ProveedorComboBox) as Proveedor;

            // A cost listing is not tied to a price list, so the selected list is dropped before
            // querying.
            if (conCosto)
            {
                lp = null;
            }

            var productos = new OrquestadorProductos().ObtenerProductosConCategoria(lp, cat == null ? (int?)null : cat.id, prov == null ? (int?)null : prov.id);

            if (Cache.EsIndumentaria)
            {
                productos = productos.Where(i => i.activo).ToList();    
            }

            // Rows are ordered by category description, then by product description.
            foreach (var prod in productos.OrderBy(i => i.CategoriaDescripcion).ThenBy(i => i.descripcion))
            {
                if (conCosto && conStock)
                {
                    dtProductos.Rows.Add(
                        prod.CategoriaDescripcion,
                        prod.ProveedorDescripcion,
                        prod.codigo,
                        prod.descripcion,
                        prod.costoPromedio,
                        prod.stock,
                        prod.AnioString);
                }
                else if (conCosto)
                {
                    dtProductos.Rows.Add(
                        prod.CategoriaDescripcion,
                        prod.ProveedorDescripcion,
                        prod.codigo,
                        prod.descripcion,
                        prod.costoPromedio,
                        prod.AnioString);
                }
                else if (Cache.Configuraciones.condicionFiscal == global::StringTable.Lookup(-210825030))
                {
                    if (conStock)
                    {
                        // The net price divides by one plus the VAT rate as a fraction, using
                        // Cache.IvaDefault when the product has no rate: price 121 with iva 21
                        // gives 121 / 1.21 = 100.
                        dtProductos.Rows.Add(
                            prod.CategoriaDescripcion,
                            prod.ProveedorDescripcion,
                            prod.codigo,
                            prod.descripcion,
                            prod.precio / (1 + ((decimal?)prod.iva ?? Cache.IvaDefault) / 100),
                            prod.precio,
                            prod.stock,
                            prod.AnioString);
                    }
                    else
                    {
                        dtProductos.Rows.Add(
                            prod.CategoriaDescripcion,
                            prod.ProveedorDescripcion,
                            prod.codigo,
                            prod.descripcion,
                            prod.precio / (1 + ((decimal?)prod.iva ?? Cache.IvaDefault) / 100),
                            prod.precio,
                            prod.AnioString);
                    }
                }
                else if (conStock)
                {
                    dtProductos.Rows.Add(
                        prod.CategoriaDescripcion,
                        prod.ProveedorDescripcion,
                        prod.codigo,
                        prod.descripcion,
                        prod.precio,
                        prod.stock,
                        prod.AnioString);
                }
                else
                {
                    dtProductos.Rows.Add(
                        prod.CategoriaDescripcion,
                        prod.ProveedorDescripcion,
                        prod.codigo,
                        prod.descripcion,
                        prod.precio,
                        prod.AnioString);
                }
            }

            return dtProductos;
        }
        #endregion  
        
        #region REPORTES
      
        /// <summary>
        /// Checks the desde and hasta parameters, while the query reads the range through
        /// GetFechaDesde and GetFechaHasta.
        /// </summary>
        private DataTable LoadVentasPeriodoDetalle(DateTime? desde, DateTime? hasta)
        {
            if (desde == null && hasta == null)
            {
                Util.ShowWarning("Debe ingresar al menos una fecha del rango de fechas para realizar la busqueda", "No se ha ingresado ninguna fecha");
                return null;
            }

            var dt = new DataTable("Ventas");
            dt.Columns.Add("#", typeof(string));
            dt.Columns.Add("Fecha", typeof(string));
            dt.Columns.Add("Unidades", typeof(decimal));
            dt.Columns.Add("Importe", typeof(decimal));

            // Returns the sequence directly, so there is no operation result to evaluate here.
            var ventas = new OrquestadorEstrategias().ObtenerVentasCantidad(GetFechaDesde(), GetFechaHasta(), GetIncludeFlag());

            foreach (var venta in ventas)
            {
                // A date not after DateTime.MinValue is shown as "Sin Fecha de Venta"; other dates
                // use BaseUtil.FormatoFechaSinHora.
                dt.Rows.Add(
                    string.Empty,
                    venta.FechaDate > DateTime.MinValue ? venta.FechaDate.ToString(BaseUtil.FormatoFechaSinHora) : "Sin Fecha de Venta",
                    venta.Unidades,
                    venta.Importe);
            }

            return dt;
        }

        private DataTable LoadVentasPeriodo(DateTime? desde, DateTime? hasta)
        {
            if (desde == null && hasta == null)
            {
                Util.ShowWarning("Debe ingresar al menos una fecha del rango de fechas para realizar la busqueda", "No se ha ingresado ninguna fecha");
                return null;
            }

            var dt = new DataTable("Ventas");
            dt.Columns.Add("#", typeof(string));
            dt.Columns.Add("Fecha", typeof(string));
            dt.Columns.Add("Importe", typeof(decimal));

            var op = new OrquestadorEstrategias().ObtenerVentas(GetFechaDesde(), GetFechaHasta(), GetIncludeFlag());

            if (!Util.EvaluarResultadoOperacionSinOk(op, "Error al obtener las ventas"))
            {
                return null;
            }

            foreach (var venta in op.Valores)
            {
                dt.Rows.Add(
                    string.Empty,
                    venta.FechaDate > DateTime.MinValue ? venta.FechaDate.ToString(BaseUtil.FormatoFechaSinHora) : "Sin Fecha de Venta",
                    venta.Importe);
            }

            return dt;
        }

        /// <summary>
        /// One row per sale line with category, code, product and employee name; this query takes
        /// no include flag.
        /// </summary>
        private DataTable LoadVentasPeriodoAgrupadas(DateTime? desde, DateTime? hasta)
        {
            if (desde == null && hasta == null)
            {
                Util.ShowWarning("Debe ingresar al menos una fecha del rango de fechas para realizar la busqueda", "No se ha ingresado ninguna fecha");
                return null;
            }

            var dt = new DataTable("Ventas");
            dt.Columns.Add("#", typeof(string));
            dt.Columns.Add("Fecha", typeof(string));
            dt.Columns.Add("Categoria", typeof(string));
            dt.Columns.Add("Codigo", typeof(string));
            dt.Columns.Add("Producto", typeof(string));
            dt.Columns.Add("Nombre", typeof(string));
            dt.Columns.Add("Unidades", typeof(decimal));
            dt.Columns.Add("Importe", typeof(decimal));

            var op = new OrquestadorEstrategias().ObtenerVentasCategorizadasEmpleado(GetFechaDesde(), GetFechaHasta());

            if (!Util.EvaluarResultadoOperacionSinOk(op, "Error al obtener las ventas categorizadas"))
            {
                return null;
            }

            foreach (var venta in op.Valores)
            {
                // Lines whose invoice code starts with "NC" have their units negated, so 3 units
                // become -3. Importe is copied as received, and a null code keeps the units as
                // they are.
                dt.Rows.Add(
                    string.Empty,
                    venta.Fecha,
                    venta.Categoria,
                    venta.Codigo,
                    venta.Producto,
                    venta.Nombre,
                    venta.CodFactura != null && venta.CodFactura.StartsWith("NC") ? (venta.Unidades * -1) : venta.Unidades,
                    venta.Importe);
            }

            return dt;
        }

        /// <summary>
        /// Groups sales per day and employee; the day arrives as separate year, month and day
        /// parts.
        /// </summary>
        private DataTable LoadVentasPeriodoResumen(DateTime? desde, DateTime? hasta)
        {
            if (desde == null && hasta == null)
            {
                Util.ShowWarning("Debe ingresar al menos una fecha del rango de fechas para realizar la busqueda", "No se ha ingresado ninguna fecha");
                return null;
            }

            var dt = new DataTable("Ventas");
            dt.Columns.Add("#", typeof(string));
            dt.Columns.Add("Fecha", typeof(string));
            dt.Columns.Add("Vendedor", typeof(string));
            dt.Columns.Add("Importe", typeof(decimal));

            var op = new OrquestadorEstrategias().ObtenerVentasDiaEmpleado(GetFechaDesde(), GetFechaHasta(), GetIncludeFlag());

            foreach (var venta in op.Valores)
            {
                // A year of zero or less stands for a missing date; otherwise the parts are joined
                // into a DateTime and formatted.
                dt.Rows.Add(
                    string.Empty,
                     venta.Anio > 0 ? new DateTime(venta.Anio, venta.Mes, venta.Dia).ToString(BaseUtil.FormatoFechaSinHora) : "Sin Fecha de Venta",
                    venta.Nombre,
                    venta.Importe);
            }

            return dt;
        }

        /// <summary>
        /// The "Nombre" column is filled from the sale's Producto, and Categoría is placed after
        /// Importe.
        /// </summary>
        private DataTable LoadVentasPeriodoCategoria(DateTime? desde, DateTime? hasta)
        {
            if (desde == null && hasta == null)
            {
                Util.ShowWarning("Debe ingresar al menos una fecha del rango de fechas para realizar la busqueda", "No se ha ingresado ninguna fecha");
                return null;
            }

            var dt = new DataTable("Ventas");
            dt.Columns.Add("#", typeof(string));
            dt.Columns.Add("Nombre", typeof(string));
            dt.Columns.Add("Importe", typeof(decimal));
            dt.Columns.Add("Categoría", typeof(string));

            var op = new OrquestadorEstrategias().ObtenerVentasCategoria(GetFechaDesde(), GetFechaHasta(), GetIncludeFlag());

            if (!Util.EvaluarResultadoOperacionSinOk(op, "Error al obtener las ventas por categoria"))
            {
                return null;
            }

            foreach (var venta in op.Valores)
            {
                dt.Rows.Add(
                    string.Empty,
                    venta.Producto,
                    venta.Importe,
                    venta.Categoria);
            }

            return dt;
        }

        /// <summary>
        /// Lists totals per employee with their category; unlike most sales builders, this query
        /// takes no include flag.
        /// </summary>
        private DataTable LoadVentasPeriodoProducto(DateTime? desde, DateTime? hasta)
        {
            if (desde == null && hasta == null)
            {
                Util.ShowWarning("Debe ingresar al menos una fecha del rango de fechas para realizar la busqueda", "No se ha ingresado ninguna fecha");
                return null;
            }

            var dt = new DataTable("Ventas");
            dt.Columns.Add("#", typeof(string));
            dt.Columns.Add("Importe", typeof(decimal));
            dt.Columns.Add("Vendedor", typeof(string));
            dt.Columns.Add("Categoría", typeof(string));

            var op = new OrquestadorEstrategias().ObtenerVentasUsuario(GetFechaDesde(), GetFechaHasta());

            if (!Util.EvaluarResultadoOperacionSinOk(op, "Error al obtener las ventas por empleado"))
            {
                return null;
            }

            foreach (var venta in op.Valores)
            {
                dt.Rows.Add(
                    string.Empty,
                    venta.Importe,
                    venta.Nombre,
                    venta.Categoria);
            }

            return dt;
        }

        #endregion
    }
}
