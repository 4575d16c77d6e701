/*
 * Builds the DataTables behind the stock reports of ControlReportes. Data comes from the shared
 * Cache, from OrquestadorProductos queries, or, in the RFID control, from a spreadsheet read by
 * ReadSpreadsheetProductos. GetSelectedItem supplies the supplier, category, color or file that
 * narrows each report. Every builder declares all its columns before adding rows, and each row's
 * cells must follow that column order, so the Cache.EsIndumentaria branch used for the columns
 * must match the one used for the rows. Builders that query ListarStockPorProducto or
 * ObtenerProductoConHijos return null when the result check fails, so callers must handle a null
 * table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Data;
using System.Windows;
using Wpf.Library;
using System.IO;
using SpreadsheetLight;
using BaseLibrary;
using ElleVex.Modelo;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;

namespace PuntoDeVenta
{
    public sealed partial class ControlReportes
    {
        /// <summary>
        /// Builds the general stock report with one row per cached product that passes AplicaFiltro
        /// for the selected supplier, adding size and color columns only for clothing stores.
        /// </summary>
        private DataTable BuildStockTable()
        {
            var _dataTable = new DataTable("stockGral");

            _dataTable.Columns.Add("PROVEEDOR", typeof(string));
            _dataTable.Columns.Add("CODIGO", typeof(string));
            _dataTable.Columns.Add("DESCRIPCION", typeof(string));

            if (Cache.EsIndumentaria)
            {
                _dataTable.Columns.Add(GetTalleColumnName(), typeof(string));
                _dataTable.Columns.Add("COLOR", typeof(string));
            }

            _dataTable.Columns.Add("STOCK", typeof(decimal));
            _dataTable.Columns.Add("STOCK_MINIMO", typeof(decimal));
            // Holds stockMinimo minus stock, which the string column stores as text: with a
            // minimum of 10 and stock 4 it shows 6, and with stock 12 it shows -2.
            _dataTable.Columns.Add("STOCK_MINIMO_CANT", typeof(string));

            // The `as` cast yields null when the selected item is not a Proveedor, and that null
            // is passed to AplicaFiltro as is.
            var proveedorSelect = GetSelectedItem(null) as Proveedor;

            foreach (var e in Cache.GetProductos().Where(e => e.AplicaFiltro(proveedorSelect)))
            {
                // This branch must match the one at the column definitions, because Rows.Add
                // places values by position and a mismatch would shift values into the wrong
                // columns.
                if (Cache.EsIndumentaria)
                {
                    // A missing Talle or Color becomes an empty string so the cell count stays
                    // fixed.
                    _dataTable.Rows.Add(e.Proveedor.razonSocial,
                        e.codigo,
                        e.descripcion,
                        e.Talle != null ? e.Talle.descripcion : "",
                        e.Color != null ? e.Color.descripcion : "",
                        e.stock,
                        e.stockMinimo,
                        e.stockMinimo - e.stock);
                }
                else
                {
                    _dataTable.Rows.Add(e.Proveedor.razonSocial,
                        e.codigo,
                        e.descripcion,
                        e.stock,
                        e.stockMinimo,
                        e.stockMinimo - e.stock);
                }
            }
            return _dataTable;
        }
        /// <summary>
        /// Lists the products returned by ObtenerProductoConHijos for the current UI text, with an
        /// always empty MARCA column and stock in the last column.
        /// </summary>
        private DataTable BuildProductListTable()
        {
            var stockGralReporte = new DataTable("stockGral");

            stockGralReporte.Columns.Add("MARCA", typeof(string));
            stockGralReporte.Columns.Add("DESCRIPCION", typeof(string));

            if (Cache.EsIndumentaria)
            {
                stockGralReporte.Columns.Add(GetTalleColumnName(), typeof(string));
                stockGralReporte.Columns.Add("COLOR", typeof(string));
            }

            stockGralReporte.Columns.Add("STOCK", typeof(decimal));
            GetSelectedItem(null);

            var resultProducts = new OrquestadorProductos().ObtenerProductoConHijos(GetUiText());

            // When the result check fails the method returns null instead of an empty table.
            if (!resultProducts.EvaluarResultadoOperacionSinOk("No se encontraron productos."))
            {
                return null;
            }

            foreach (var e in resultProducts.Valores)
            {
                if (Cache.EsIndumentaria)
                {
                    // Clothing rows use the plain description plus separate size and color cells,
                    // other rows use NombreCompleto, and a null stock becomes 0.
                    stockGralReporte.Rows.Add(string.Empty,
                        e.descripcion,
                        e.Talle != null ? e.Talle.descripcion : string.Empty,
                        e.Color != null ? e.Color.descripcion : string.Empty,
                        e.stock.GetValueOrDefault());
                }
                else
                {
                    stockGralReporte.Rows.Add(string.Empty,
                        e.NombreCompleto,
                        e.stock.GetValueOrDefault());
                }
            }

            return stockGralReporte;
        }
        /// <summary>
        /// Builds a size matrix with five fixed columns followed by one decimal column per size
        /// from Cache.GetTalles(), and one row per color of each parent product plus one row per
        /// product without a parent.
        /// </summary>
        private DataTable BuildSizeMatrixTable()
        {
            var stockPorTalles = Cache.GetTalles();
            var dictionaryTalles = new Dictionary<int, int>();
            var _dataTable = new DataTable("stockGral");

            _dataTable.Columns.Add("CODIGO", typeof(string));
            _dataTable.Columns.Add("DESCRIPCION", typeof(string));
            _dataTable.Columns.Add("COSTO", typeof(decimal));
            _dataTable.Columns.Add("PRECIO", typeof(decimal));
            _dataTable.Columns.Add("COLOR", typeof(string));

            var index = 0;
            // Maps each size id to its position among the size columns. With sizes id 7 "S", id 3
            // "M" and id 9 "L" the map is {7:0, 3:1, 9:2}. Two sizes with the same description
            // would make Columns.Add throw DuplicateNameException.
            foreach (var e in stockPorTalles)
            {
                _dataTable.Columns.Add(e.descripcion, typeof(decimal));
                dictionaryTalles[e.id] = index;
                index++;
            }

            // Parent products and products without a parent are merged into one list and ordered
            // by codigo below.
            var productos = Cache.GetProductosPadre().ToList();
            productos.AddRange(Cache.GetProductosSinPadre());

            foreach (var p in productos.OrderBy(o => o.codigo))
            {
                // One cell per size; the five fixed cells are added separately in front of these.
                var rowStock = new object[stockPorTalles.Count];

                if (p.esProductoPadre)
                {
                    // Groups the parent's children by idColor, and CreateProductoVo turns each
                    // group into one value with parallel size-id and stock lists, giving one row
                    // per color.
                    var productVo = Cache.GetProductosHijos(p.id).GroupBy(i => i.idColor).Select(i => i.CreateProductoVo());

                    foreach (var productoVo in productVo)
                    {
                        // The same array serves every color of this parent, so it must be reset to
                        // 0 each time, or sizes missing from this color would keep the previous
                        // color's stock.
                        for (var x = 0; x < stockPorTalles.Count; x++)
                        {
                            rowStock[x] = 0;
                        }

                        var lstCeldas = new List<object> { p.codigo, p.descripcion, p.costoPromedio, p.precio };

                        lstCeldas.Add(productoVo.color);

                        // idTalles and stockTalles pair by index: with idTalles [9, 7] and
                        // stockTalles [2, 5] the size cells become [5, 0, 2] using the map above.
                        // A child size id not present in Cache.GetTalles() makes the indexer throw
                        // KeyNotFoundException.
                        for (var j = 0; j < productoVo.idTalles.Count(); j++)
                        {
                            rowStock[dictionaryTalles[productoVo.idTalles[j]]] = productoVo.stockTalles[j];
                        }

                        lstCeldas.AddRange(rowStock);

                        _dataTable.Rows.Add(lstCeldas.ToArray());
                    }
                }
                else
                {
                    // Products without a parent get an empty color, and their size cells come from
                    // a freshly allocated array that is never filled, so they hold null rather
                    // than 0.
                    var lstCeldas = new List<object> { p.codigo, p.descripcion, p.costoPromedio, p.precio, string.Empty };

                    lstCeldas.AddRange(rowStock);

                    _dataTable.Rows.Add(lstCeldas.ToArray());
                }
            }

            return _dataTable;
        }
        /// <summary>
        /// Builds the size matrix narrowed by the category, supplier and color combos, with the
        /// supplier name in place of cost, price and color columns.
        /// </summary>
        private DataTable BuildFilteredStockTable()
        {
            var stockPorTalles = Cache.GetTalles();
            var dictionaryTalles = new Dictionary<int, int>();
            var _dataTable = new DataTable("stockGral");

            _dataTable.Columns.Add("CODIGO", typeof(string));
            _dataTable.Columns.Add("DESCRIPCION", typeof(string));
            _dataTable.Columns.Add("PROVEEDOR", typeof(string));

            var index = 0;
            foreach (var e in stockPorTalles)
            {
                _dataTable.Columns.Add(e.descripcion, typeof(decimal));
                dictionaryTalles[e.id] = index;
                index++;
            }

            var categoria = GetSelectedItem(CategoriaComboBox) as Categoria;
            var proveedor = GetSelectedItem(ProveedorComboBox) as Proveedor;
            var color = GetSelectedItem(ColorComboBox) as ColorVO;

            // The combos' first entries ("(Todas las categorías)", "(Todos los proveedores)", id 0)
            // filter nothing.
            var fIdCat = categoria != null && categoria.id != 0 ? (int?)categoria.id : null;
            var fIdProv = proveedor != null && proveedor.id != 0 ? (int?)proveedor.id : null;
            // Unlike category and supplier, the color has no id-0 check; an empty IdColor disables
            // the color filter through the IsNullOrEmpty tests below.
            var fIdColor = color != null ? color.IdColor : null;

            var productos = Cache.GetProductosPadre().ToList();
            IEnumerable<Producto> prodSinPadre = Cache.GetProductosSinPadre();

            // The category and supplier filters narrow only the parent list, because products
            // without a parent are added after these steps.
            if (fIdCat != null)
            {
                productos = productos.Where(p => p.Categoria != null && p.Categoria.id == fIdCat).ToList();
            }

            if (fIdProv != null)
            {
                productos = productos.Where(p => p.Proveedor != null && p.Proveedor.id == fIdProv).ToList();
            }

            // The color filter applies to products without a parent here and to the children's
            // color groups of each parent below.
            if (!string.IsNullOrEmpty(fIdColor))
            {
                prodSinPadre = prodSinPadre.Where(p => p.idColor == fIdColor).ToList();
            }

            productos.AddRange(prodSinPadre);

            foreach (var p in productos.OrderBy(o => o.codigo))
            {
                var rowStock = new object[stockPorTalles.Count];

                if (p.esProductoPadre)
                {
                    // Children are grouped by Color, and when a color is chosen only matching
                    // groups remain, so a parent with no child in that color produces no rows.
                    var productVo = Cache.GetProductosHijos(p.id).GroupBy(i => i.Color).Select(i => i.CreateProductoVo());

                    if (!string.IsNullOrEmpty(fIdColor))
                    {
                        productVo = productVo.Where(v => v.idColor == fIdColor).ToList();
                    }

                    foreach (var productoVo in productVo)
                    {
                        // Reset for each color group for the same reason as in the unfiltered
                        // matrix.
                        for (var x = 0; x < stockPorTalles.Count; x++)
                        {
                            rowStock[x] = 0;
                        }

                        // A parent without a supplier shows an empty supplier cell.
                        var lstCeldas = new List<object> { p.codigo, p.descripcion, p.Proveedor != null ? p.Proveedor.nombre : string.Empty };


                        for (var j = 0; j < productoVo.idTalles.Count(); j++)
                        {
                            rowStock[dictionaryTalles[productoVo.idTalles[j]]] = productoVo.stockTalles[j];
                        }

                        lstCeldas.AddRange(rowStock);

                        _dataTable.Rows.Add(lstCeldas.ToArray());
                    }
                }
                else
                {
                    // Products without a parent get null size cells, as the array here is never
                    // filled.
                    var lstCeldas = new List<object> { p.codigo, p.descripcion, p.Proveedor != null ? p.Proveedor.nombre : string.Empty };
                    lstCeldas.AddRange(rowStock);
                    _dataTable.Rows.Add(lstCeldas.ToArray());
                }
            }
            return _dataTable;
        }
        /// <summary>
        /// Builds the RFID inventory control, reading rows either from the selected spreadsheet
        /// file or from ListarControlStockPorProductoRFID for the chosen date range.
        /// </summary>
        private DataTable BuildRfidStockTable()
        {
            var o = new DataTable("inventarioTrans");
            o.Columns.Add("MARCA", typeof(string));
            o.Columns.Add("FECHA", typeof(string));
            o.Columns.Add("CATEGORIA", typeof(string));
            o.Columns.Add("DESCRIPCION", typeof(string));
            
            if (Cache.EsIndumentaria)
            {
                o.Columns.Add(GetTalleColumnName(), typeof(string));
                o.Columns.Add("COLOR", typeof(string));
            }

            o.Columns.Add("STOCK_ANT", typeof(decimal));
            o.Columns.Add("STOCK_ACT", typeof(decimal));
            o.Columns.Add("DIF_CANTIDAD", typeof(decimal));
            o.Columns.Add("DIF_IMPORTE", typeof(decimal));

            List<ProductoVO> archivo;
            // A selected FileInfo switches to the numbered mode, which reads the file and adds the
            // VALOR_ETIQUETA column; any other selection queries the date range instead.
            var selectFile = GetSelectedItem(null) as FileInfo;
            var esNumerada = selectFile != null;
            if (esNumerada)
            {
                // This column must be added before OBSERVACIONES, matching the order in which
                // cells are appended to each row below.
                o.Columns.Add("VALOR_ETIQUETA", typeof(decimal));
                archivo = ReadSpreadsheetProductos(selectFile.FullName);
            }
            else
            {
                archivo = new OrquestadorProductos().ListarControlStockPorProductoRFID(GetFechaDesde(), GetFechaHasta());
            }

            o.Columns.Add("OBSERVACIONES", typeof(string));

            foreach (var a in archivo)
            {
                // The date cell uses fechaString when it is not empty, as it is filled from the
                // spreadsheet, and otherwise formats fecha as dd/MM/yyyy.
                var lstCeldas = new List<object> { string.Empty, 
                    !string.IsNullOrEmpty(a.fechaString) ? a.fechaString : a.fecha.ToString("dd/MM/yyyy"), 
                    a.CategoriaDesc, 
                    a.NombreCompleto };

                if (Cache.EsIndumentaria)
                {
                    // Null size or color becomes an empty string so the clothing columns stay
                    // aligned.
                    lstCeldas.AddRange(new object[] { a.talle ?? "", a.color ?? "" });
                }

                lstCeldas.AddRange(new object[] { a.stockAnterior, 
                    a.stock, 
                    a.diferencia, 
                    a.diferenciaPesos });

                if (esNumerada)
                {
                    // The tag count is appended only in numbered mode, matching the conditional
                    // VALOR_ETIQUETA column.
                    lstCeldas.Add(a.CantidadTags);
                }

                // In numbered mode a non-zero DiferenciaTags gives "Verificar stock", otherwise a
                // non-zero diferencia gives "Verificar diferencia", otherwise "Coincide"; without
                // a file the cell is empty.
                lstCeldas.Add(esNumerada ? a.DiferenciaTags != 0 ? "Verificar stock" : a.diferencia != 0 ? "Verificar diferencia" : "Coincide" : string.Empty);

                o.Rows.Add(lstCeldas.ToArray());
            }

            return o;
        }
        /// <summary>
        /// Reads one ProductoVO per worksheet row, mapping cells by fixed column position from 1 to
        /// 12; the columns must keep that layout or values land in the wrong fields.
        /// </summary>
        private List<ProductoVO> ReadSpreadsheetProductos(string archivo)
        {
            var resultado = new List<ProductoVO>();

            using (var sl = new SLDocument(archivo))
            {
                // Row 1 is skipped as a header; reading runs from row 2 through the last row
                // reported by the worksheet statistics.
                for (var i = 2; i <= sl.GetWorksheetStatistics().NumberOfRows; i++)
                {
                    resultado.Add(new ProductoVO
                    {
                        fechaString = sl.GetCellValueAsString(i, 1),
                        CategoriaDesc = sl.GetCellValueAsString(i, 2),
                        codigo = sl.GetCellValueAsString(i, 3),
                        descripcion = sl.GetCellValueAsString(i, 4),
                        stockAnterior = sl.GetCellValueAsDecimal(i, 5),
                        stock = sl.GetCellValueAsDecimal(i, 6),
                        diferencia = sl.GetCellValueAsDecimal(i, 7),
                        diferenciaPesos = sl.GetCellValueAsDecimal(i, 8),
                        CantidadTags = sl.GetCellValueAsInt32(i, 9),
                        DiferenciaTags = sl.GetCellValueAsInt32(i, 10),
                        talle = sl.GetCellValueAsString(i, 11),
                        color = sl.GetCellValueAsString(i, 12)
                    });
                }
            }

            // Orders by DiferenciaTags descending, then by diferenciaPesos ascending: rows with
            // (3, 50), (0, -20) and (3, -10) come out as (3, -10), (3, 50), (0, -20).
            return resultado.OrderByDescending(p => p.DiferenciaTags).ThenBy(p => p.diferenciaPesos).ToList();
        }
        /// <summary>
        /// Lists current stock and RFID tag counts per product for the selected category, ordered
        /// by category description.
        /// </summary>
        private DataTable BuildRfidStockByCategoryTable()
        {
            var _dataTable = new DataTable("stockGral");

            _dataTable.Columns.Add("MARCA", typeof(string));
            _dataTable.Columns.Add("CATEGORIA", typeof(string));
            _dataTable.Columns.Add("DESCRIPCION", typeof(string));
            if (Cache.EsIndumentaria)
            {
                _dataTable.Columns.Add(GetTalleColumnName(), typeof(string));
                _dataTable.Columns.Add("COLOR", typeof(string));
            }
            _dataTable.Columns.Add("STOCK", typeof(decimal));
            _dataTable.Columns.Add("RFIDS_ACTUALES", typeof(decimal));

            // The `as` cast yields null when the selection is not a Categoria, and that null is
            // passed to the query unchanged.
            var catReferencia = GetSelectedItem(null) as Categoria;

            foreach (var product in new OrquestadorProductos().ListarStockPorProductoRFID(catReferencia).OrderBy(p => p.CategoriaDesc))
            {
                if (Cache.EsIndumentaria)
                {
                    // A null stock becomes 0 and missing size or color become empty strings.
                    _dataTable.Rows.Add(string.Empty,
                        product.CategoriaDesc,
                        product.NombreCompleto,
                        product.talle ?? "",
                        product.color ?? "",
                        product.stock.GetValueOrDefault(),
                        product.CantidadTags);
                }
                else
                {
                    _dataTable.Rows.Add(string.Empty,
                        product.CategoriaDesc,
                        product.NombreCompleto,
                        product.stock.GetValueOrDefault(),
                        product.CantidadTags);
                }
            }

            return _dataTable;
        }
        /// <summary>
        /// Lists stock per product for the selected category, ordered by codigo, with supplier and
        /// category columns.
        /// </summary>
        private DataTable BuildStockByProductTable()
        {
            var _dataTable = new DataTable("stockGral");

            _dataTable.Columns.Add("MARCA", typeof(string));
            _dataTable.Columns.Add("DESCRIPCION", typeof(string));
            if (Cache.EsIndumentaria)
            {
                _dataTable.Columns.Add(GetTalleColumnName(), typeof(string));
                _dataTable.Columns.Add("COLOR", typeof(string));
            }
            _dataTable.Columns.Add("PROVEEDOR", typeof(string));
            _dataTable.Columns.Add("CATEGORIA", typeof(string));
            _dataTable.Columns.Add("STOCK", typeof(decimal));

            var catReferencia = GetSelectedItem(null) as Categoria;

            var orquestadorResult = new OrquestadorProductos().ListarStockPorProducto(catReferencia);

            // A failed result check returns null rather than an empty table.
            if (!orquestadorResult.EvaluarResultadoOperacionSinOk("No se encontraron productos."))
            {
                return null;
            }

            foreach (var product in orquestadorResult.Valores.OrderBy(p => p.codigo))
            {
                if (Cache.EsIndumentaria)
                {
                    // The supplier cell shows "Sin Dato" without a supplier, nombre when
                    // razonSocial is empty, and razonSocial otherwise; a missing category gives an
                    // empty cell.
                    _dataTable.Rows.Add(string.Empty, 
                        product.NombreCompleto, 
                        product.Talle != null ? product.Talle.descripcion : "", 
                        product.Color != null ? product.Color.descripcion : "", 
                        product.Proveedor == null ? "Sin Dato" : string.IsNullOrEmpty(product.Proveedor.razonSocial) ? product.Proveedor.nombre : product.Proveedor.razonSocial,
                        product.Categoria == null ? string.Empty : product.Categoria.descripcion,
                        product.stock.GetValueOrDefault());
                }
                else
                {
                    _dataTable.Rows.Add(string.Empty, 
                        product.NombreCompleto, 
                        product.Proveedor == null ? "Sin Dato" : string.IsNullOrEmpty(product.Proveedor.razonSocial) ? product.Proveedor.nombre : product.Proveedor.razonSocial,
                        product.Categoria == null ? string.Empty : product.Categoria.descripcion,
                        product.stock.GetValueOrDefault());
                }
            }

            return _dataTable;
        }
        /// <summary>
        /// Lists stock per product with season and supplier for the selected category, ordered by
        /// codigo; clothing stores also get year, size and color.
        /// </summary>
        private DataTable BuildStockBySeasonTable()
        {
            var _dataTable = new DataTable("stockGral");
            _dataTable.Columns.Add("MARCA", typeof(string));
            _dataTable.Columns.Add("CODIGO", typeof(string));
            _dataTable.Columns.Add("DESCRIPCION", typeof(string));

            if (Cache.EsIndumentaria)
            {
                _dataTable.Columns.Add("ANIO", typeof(string));
                _dataTable.Columns.Add(GetTalleColumnName(), typeof(string));
                _dataTable.Columns.Add("COLOR", typeof(string));
            }

            _dataTable.Columns.Add("PROVEEDOR", typeof(string));
            _dataTable.Columns.Add("CATEGORIA", typeof(string));
            _dataTable.Columns.Add("TEMPORADA", typeof(string));
            _dataTable.Columns.Add("STOCK", typeof(decimal));

            var catReferencia = GetSelectedItem(null) as Categoria;

            var orquestadorResult = new OrquestadorProductos().ListarStockPorProducto(catReferencia);

            if (!orquestadorResult.EvaluarResultadoOperacionSinOk("No se encontraron productos."))
            {
                return null;
            }

            foreach (var product in orquestadorResult.Valores.OrderBy(p => p.codigo))
            {
                if (Cache.EsIndumentaria)
                {
                    // A missing category shows "S/D"; a temporada of 1 shows "Invierno", any other
                    // value "Verano", and no value "S/D".
                    _dataTable.Rows.Add(string.Empty,
                        product.codigo,
                        product.descripcion,
                        product.anio,
                        product.Talle != null ? product.Talle.descripcion : "",
                        product.Color != null ? product.Color.descripcion : "",
                        product.Proveedor == null ? "Sin Dato" : string.IsNullOrEmpty(product.Proveedor.razonSocial) ? product.Proveedor.nombre : product.Proveedor.razonSocial,
                        product.Categoria == null ? "S/D" : product.Categoria.descripcion,
                        !product.temporada.HasValue ? "S/D" : product.temporada.Value == 1 ? "Invierno" : "Verano",
                        product.stock.GetValueOrDefault());
                }
                else
                {
                    _dataTable.Rows.Add(string.Empty,
                        product.codigo,
                        product.descripcion,
                        product.Proveedor == null ? "Sin Dato" : string.IsNullOrEmpty(product.Proveedor.razonSocial) ? product.Proveedor.nombre : product.Proveedor.razonSocial,
                        product.Categoria == null ? "S/D" : product.Categoria.descripcion,
                        !product.temporada.HasValue ? "S/D" : product.temporada.Value == 1 ? "Invierno" : "Verano",
                        product.stock.GetValueOrDefault());
                }
            }

            return _dataTable;
        }
        /// <summary>
        /// Lists stock by year and season for the selected category, keeping the order returned by
        /// ListarStockPorProducto.
        /// </summary>
        private DataTable BuildStockByYearTable()
        {
            var _dataTable = new DataTable("stockGral");
            _dataTable.Columns.Add("MARCA", typeof(string));
            _dataTable.Columns.Add("ANIO", typeof(string));
            _dataTable.Columns.Add("TEMPORADA", typeof(string));
            _dataTable.Columns.Add("DESCRIPCION", typeof(string));

            if (Cache.EsIndumentaria)
            {
                _dataTable.Columns.Add(GetTalleColumnName(), typeof(string));
                _dataTable.Columns.Add("COLOR", typeof(string));
            }

            _dataTable.Columns.Add("PROVEEDOR", typeof(string));
            _dataTable.Columns.Add("STOCK", typeof(decimal));

            var catReferencia = GetSelectedItem(null) as Categoria;

            var orquestadorResult = new OrquestadorProductos().ListarStockPorProducto(catReferencia);

            if (!orquestadorResult.EvaluarResultadoOperacionSinOk("No se encontraron productos."))
            {
                return null;
            }
            
            foreach (var product in orquestadorResult.Valores)
            {
                // Parent products are skipped, so only products without children appear in this
                // report.
                if (!product.esProductoPadre)
                {
                    if (Cache.EsIndumentaria)
                    {
                        // A missing anio shows "S/D", otherwise its number as text; the season and
                        // supplier cells follow the same rules as the season report.
                        _dataTable.Rows.Add(string.Empty,
                            !product.anio.HasValue ? "S/D" : product.anio.Value.ToString(),
                            !product.temporada.HasValue ? "S/D" : product.temporada.Value == 1 ? "Invierno" : "Verano",
                            product.NombreCompleto,
                            product.Talle != null ? product.Talle.descripcion : "",
                            product.Color != null ? product.Color.descripcion : "",
                            product.Proveedor == null ? "Sin Dato" : string.IsNullOrEmpty(product.Proveedor.razonSocial) ? product.Proveedor.nombre : product.Proveedor.razonSocial,
                            product.stock.GetValueOrDefault());
                    }
                    else
                    {
                        _dataTable.Rows.Add(string.Empty,
                            !product.anio.HasValue ? "S/D" : product.anio.Value.ToString(),
                            !product.temporada.HasValue ? "S/D" : product.temporada.Value == 1 ? "Invierno" : "Verano",
                            product.NombreCompleto,
                            product.Proveedor == null ? "Sin Dato" : string.IsNullOrEmpty(product.Proveedor.razonSocial) ? product.Proveedor.nombre : product.Proveedor.razonSocial,
                            product.stock.GetValueOrDefault());
                    }
                }
            }

            return _dataTable;
        }
    }
}
