/*
 * Builds the DataTables behind the client, debt, stock and product-sales reports of
 * ControlReportes, one loader method per report. Each loader defines its columns, fetches data
 * from an orchestrator object, and adds one row per returned item in the same order as the
 * columns. The loaders share the control's current selection (GetSelectedItem(null), cast to a
 * vendor, supplier or price list depending on the report), its date range (GetFechaDesde and
 * GetFechaHasta) and settings read from Cache. Every loader except the client list starts with a
 * Selected column filled with empty strings. Several loaders return null instead of a table when a
 * fetch fails or no dates are given, so callers must handle a null result.
 */
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using ElleVex.Modelo.Entities.ValueObjects;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Markup;
using Wpf.Library;

namespace PuntoDeVenta
{
    public sealed partial class ControlReportes : UserControl, IComponentConnector, IPopupChild, IProgressControl
    {
        /// <summary>
        /// Lists clients with their price list, vendor and tax condition, optionally limited to the
        /// vendor picked in the selector. Unlike the other loaders it has no Selected column and
        /// does not check a result object; the orchestrator returns the sequence directly.
        /// </summary>
        private DataTable LoadClientesVendedores()
        {
            DataTable dataTable = new DataTable("Clientes");
            dataTable.Columns.Add("Cliente", typeof(string));
            dataTable.Columns.Add("CUIT", typeof(string));
            dataTable.Columns.Add("Direccion", typeof(string));
            dataTable.Columns.Add("Telefono", typeof(string));
            dataTable.Columns.Add("Email", typeof(string));
            dataTable.Columns.Add("Localidad", typeof(string));
            dataTable.Columns.Add("Lista", typeof(string));
            dataTable.Columns.Add("Vendedor", typeof(string));
            dataTable.Columns.Add("Condicion Fiscal", typeof(string));
            dataTable.Columns.Add("Observaciones", typeof(string));
            int idVendedor = 0;
            // This is a direct cast, not an as-cast: a null selection passes through, but a
            // selected item of another type throws InvalidCastException.
            Vendedor vendedor = (Vendedor)GetSelectedItem(null);
            if (vendedor != null)
            {
                idVendedor = vendedor.id;
            }
            // When no vendor is selected, idVendedor stays 0 and that 0 is what the orchestrator
            // receives.
            List<ClienteVendedorVO> clientesVendedores = new OrquestadorClientes().ObtenerClientesConListasyVendedores(idVendedor).ToList();
            foreach (ClienteVendedorVO current in clientesVendedores)
            {
                // Only Localidad, ListaPrecios, Vendedor and CondicionFiscal are coalesced to
                // empty strings. The other fields go in as they come.
                dataTable.Rows.Add(new object[]
                {
                current.RazonSocial,
                current.CUIT,
                current.Direccion,
                current.Telefono,
                current.Email,
                current.Localidad ?? string.Empty,
                current.ListaPrecios ?? string.Empty,
                current.Vendedor ?? string.Empty,
                current.CondicionFiscal ?? string.Empty,
                current.Observaciones
                });
            }
            return dataTable;
        }

        /// <summary>
        /// Lists each client's debt for the selected date range. It returns null when the fetch
        /// result does not pass Util.EvaluarResultadoOperacionSinOk, so no partial table is
        /// produced.
        /// </summary>
        private DataTable LoadDeudasClientes()
        {
            DataTable dataTable = new DataTable("Deudas");
            dataTable.Columns.Add("Selected", typeof(string));
            dataTable.Columns.Add("Cliente", typeof(string));
            dataTable.Columns.Add("Monto", typeof(decimal));
            dataTable.Columns.Add("Telefono", typeof(string));
            ResultadoOperacionGenerica<List<DeudaVO>> resultadoOperacionGenerica = new OrquestadorCtaCte().ListarDeudas(GetFechaDesde(), GetFechaHasta());
            if (!Util.EvaluarResultadoOperacionSinOk(resultadoOperacionGenerica, "Generar Reporte de Deuda en Cuenta Corriente"))
            {
                return null;
            }
            foreach (DeudaVO current in resultadoOperacionGenerica.Valores)
            {
                dataTable.Rows.Add(new object[]
                {
                string.Empty,
                current.RazonSocial,
                current.Monto,
                current.Telefono
                });
            }
            return dataTable;
        }

        /// <summary>
        /// Same debt columns as LoadDeudasClientes plus two day counts, but the fetch takes no date
        /// range. There is no result check, so a failure inside ListarDeudaClientes surfaces as an
        /// exception rather than a null table.
        /// </summary>
        private DataTable LoadDeudaClientesAntiguedad()
        {
            DataTable dataTable = new DataTable("Deudas");
            dataTable.Columns.Add("Selected", typeof(string));
            dataTable.Columns.Add("Cliente", typeof(string));
            dataTable.Columns.Add("Monto", typeof(decimal));
            dataTable.Columns.Add("Telefono", typeof(string));
            // The two day columns are typed int, so the DeudaVO values must be convertible to int
            // or Rows.Add will throw.
            dataTable.Columns.Add("Días Desde Último Movimiento", typeof(int));
            dataTable.Columns.Add("Días Desde Último Pago", typeof(int));
            List<DeudaVO> deudas = new OrquestadorCtaCte().ListarDeudaClientes().ToList();
            foreach (DeudaVO current in deudas)
            {
                dataTable.Rows.Add(new object[]
                {
                string.Empty,
                current.RazonSocial,
                current.Monto,
                current.Telefono,
                current.DíasDesdeUltimoMovimiento,
                current.DíasDesdeUltimoPago
                });
            }
            return dataTable;
        }

        /// <summary>
        /// Same data as LoadProductosPorCliente, with Producto placed before Cliente. The two
        /// methods differ only in column order, so any change to the row values should be made in
        /// both.
        /// </summary>
        private DataTable LoadProductosClienteCantidad()
        {
            DataTable dataTable = new DataTable("ResultadoReportes");
            dataTable.Columns.Add("Selected", typeof(string));
            dataTable.Columns.Add("Producto", typeof(string));
            dataTable.Columns.Add("Cliente", typeof(string));
            dataTable.Columns.Add("Cantidad", typeof(decimal));
            dataTable.Columns.Add("Total", typeof(decimal));
            List<ClienteProductoVO> productosCliente = new OrquestadorEstrategias().ObtenerProductosPorCliente(GetFechaDesde(), GetFechaHasta());
            foreach (ClienteProductoVO current in productosCliente)
            {
                // An inactive product keeps its name with a suffix; for example an inactive
                // "Remera" is shown as "Remera (Inactivo)".
                dataTable.Rows.Add(new object[]
                {
                string.Empty,
                current.EsProductoActivo ? current.Producto : string.Format("{0} (Inactivo)", current.Producto),
                current.Cliente,
                current.Cantidad,
                current.Importe
                });
            }
            return dataTable;
        }

        /// <summary>
        /// Groups the view by client first: the Cliente and Producto columns are swapped relative
        /// to LoadProductosClienteCantidad, and the row array is swapped to match.
        /// </summary>
        private DataTable LoadProductosPorCliente()
        {
            DataTable dataTable = new DataTable("ResultadoReportes");
            dataTable.Columns.Add("Selected", typeof(string));
            dataTable.Columns.Add("Cliente", typeof(string));
            dataTable.Columns.Add("Producto", typeof(string));
            dataTable.Columns.Add("Cantidad", typeof(decimal));
            dataTable.Columns.Add("Total", typeof(decimal));
            List<ClienteProductoVO> productosCliente = new OrquestadorEstrategias().ObtenerProductosPorCliente(GetFechaDesde(), GetFechaHasta());
            foreach (ClienteProductoVO current in productosCliente)
            {
                dataTable.Rows.Add(new object[]
                {
                string.Empty,
                current.Cliente,
                current.EsProductoActivo ? current.Producto : string.Format("{0} (Inactivo)", current.Producto),
                current.Cantidad,
                current.Importe
                });
            }
            return dataTable;
        }

        /// <summary>
        /// Values stock at its sale price, ordered by category. An extra PreciosLista column is
        /// added when a main price list is configured.
        /// </summary>
        private DataTable LoadValorizacionStock()
        {
            DataTable dataTable = new DataTable("Lista de Precios");
            dataTable.Columns.Add("Selected", typeof(string));
            dataTable.Columns.Add("Categoria", typeof(string));
            dataTable.Columns.Add("Codigo", typeof(string));
            dataTable.Columns.Add("Producto", typeof(string));
            dataTable.Columns.Add("Cantidad", typeof(decimal));
            dataTable.Columns.Add("Precio", typeof(string));
            dataTable.Columns.Add("TotalPrecio", typeof(decimal));
            int idListaPrecios = 0;
            if (!string.IsNullOrEmpty(Cache.Configuraciones.idListaPreciosPrincipal))
            {
                dataTable.Columns.Add("PreciosLista", typeof(decimal));
                // int.Parse throws on a value that is not an integer. A configured value of zero
                // or less leaves idListaPrecios at 0, so the table gets PreciosLista but the rows take the
                // branch that leaves that cell empty.
                idListaPrecios = int.Parse(Cache.Configuraciones.idListaPreciosPrincipal);
            }
            // An empty filter string is passed to the product query. If the result does not pass
            // the check, the method returns null before any row is added.
            ResultadoOperacionGenerica<List<Producto>> resultadoOperacionGenerica = new OrquestadorProductos().ObtenerProductosConCategoria(string.Empty);
            if (!Util.EvaluarResultadoOperacionSinOk(resultadoOperacionGenerica, "Generar Reporte de Artículos"))
            {
                return null;
            }
            foreach (Producto current in from producto in resultadoOperacionGenerica.Valores
                orderby producto.CategoriaDescripcion
                select producto)
            {
                // idListaPrecios is above zero only when a main price list id is configured, and that is the
                // case in which the PreciosLista column exists. Both branches must stay in step
                // with that column, or Rows.Add will get a different number of values than there
                // are columns.
                if (idListaPrecios > 0)
                {
                    // The list price is looked up per product through Cache. When it comes back
                    // null, that row's PreciosLista is 0 rather than empty.
                    var precios_ListaPrecios = Cache.GetPrecioLista(current.id, idListaPrecios, true);
                    // Price is formatted as text with four decimals; for example 12.5 becomes
                    // "12.5000", and a missing price becomes "Sin Precio". TotalPrecio is price
                    // times stock only for positive stock, so price 12.5 with stock 4 gives 50,
                    // while stock -3 or missing stock gives 0.
                    dataTable.Rows.Add(new object[]
                    {
                        string.Empty,
                    current.CategoriaDescripcion,
                    current.codigo,
                    current.descripcion,
                    current.stock,
                    (current.precio.HasValue ? current.precio.Value.ToString("0.0000") : "Sin Precio"),
                    (current.precio.HasValue && current.stock.HasValue && current.stock.Value > 0m) ? current.precio.Value * current.stock.Value : 0m,
                    (current.stock.HasValue && current.stock.Value > 0m && precios_ListaPrecios != null) ? precios_ListaPrecios.precio * current.stock.Value : 0m
                    });
                }
                else
                {
                    dataTable.Rows.Add(new object[]
                    {
                        string.Empty,
                    current.CategoriaDescripcion,
                    current.codigo,
                    current.descripcion,
                    current.stock,
                    (current.precio.HasValue ? current.precio.Value.ToString("0.0000") : "Sin Precio"),
                    (current.precio.HasValue && current.stock.HasValue && current.stock.Value > 0m) ? current.precio.Value * current.stock.Value : 0m
                    });
                }
            }
            return dataTable;
        }

        /// <summary>
        /// Values stock at average cost, optionally limited to the selected supplier. Both flags
        /// act on the product list before the rows are built.
        /// </summary>
        private DataTable LoadStockCostoProveedor(bool preciosSinIVA, bool orderByCodigo)
        {
            DataTable dataTable = new DataTable("Lista de Precios");
            dataTable.Columns.Add("Selected", typeof(string));
            dataTable.Columns.Add("Proveedor", typeof(string));
            dataTable.Columns.Add("Categoria", typeof(string));
            dataTable.Columns.Add("Codigo", typeof(string));
            dataTable.Columns.Add("Producto", typeof(string));
            dataTable.Columns.Add("Cantidad", typeof(decimal));
            dataTable.Columns.Add("Costo", typeof(string));
            dataTable.Columns.Add("TotalPrecio", typeof(decimal));
            ResultadoOperacionGenerica<List<Producto>> resultadoOperacionGenerica = new OrquestadorProductos().ObtenerProductosConCategoria(string.Empty);
            if (!Util.EvaluarResultadoOperacionSinOk(resultadoOperacionGenerica, "Generar Reporte de Artículos"))
            {
                return null;
            }
            // An as-cast, so a selected item that is not a Proveedor counts as no supplier, and
            // then every product is kept.
            Proveedor proveedor = GetSelectedItem(null) as Proveedor;
            int? idProveedor = ((proveedor != null) ? new int?(proveedor.id) : default(int?));
            if (idProveedor.HasValue && idProveedor > 0)
            {
                resultadoOperacionGenerica.Valores = (from producto in resultadoOperacionGenerica.Valores
                where producto.idProveedor == idProveedor
                select producto).ToList<Producto>();
            }
            // With preciosSinIVA set, products without costoPromedio are dropped. In that case no
            // row can show "Sin Precio" in the Costo column.
            if (preciosSinIVA)
            {
                resultadoOperacionGenerica.Valores = (from producto in resultadoOperacionGenerica.Valores
                where producto.costoPromedio.HasValue
                select producto).ToList<Producto>();
            }
            // The filtered lists are stored back into resultadoOperacionGenerica.Valores. The
            // sorted list is then kept only in the local variable.
            List<Producto> valores = resultadoOperacionGenerica.Valores;
            // Sorting uses the default comparer of codigo or descripcion, and only one sort key is
            // applied.
            if (orderByCodigo)
            {
                valores = (from producto in valores
                orderby producto.codigo
                select producto).ToList<Producto>();
            }
            else
            {
                valores = (from producto in valores
                orderby producto.descripcion
                select producto).ToList<Producto>();
            }
            foreach (Producto current in valores)
            {
                // A product with no Proveedor object gets an empty supplier name. Costo and
                // TotalPrecio follow the same rules as in the price valuation: four-decimal text,
                // and a total of 0 unless stock is positive.
                dataTable.Rows.Add(new object[]
                {
                string.Empty,
                (current.Proveedor != null) ? current.Proveedor.razonSocial : string.Empty,
                current.CategoriaDescripcion,
                current.codigo,
                current.descripcion,
                current.stock,
                current.costoPromedio.HasValue ? current.costoPromedio.Value.ToString("0.0000") : "Sin Precio",
                (current.costoPromedio.HasValue && current.stock.HasValue && current.stock.Value > 0m) ? current.costoPromedio.Value * current.stock.Value : 0m
                });
            }
            return dataTable;
        }

        /// <summary>
        /// Lists individual product sales, largest Importe first. Talle and Color columns are added
        /// when the indumentaria setting is on.
        /// </summary>
        private DataTable LoadVentasPorProducto(DateTime? desde, DateTime? hasta)
        {
            // Both dates must be missing for the warning; one date is enough to continue. These
            // parameters are only checked here; the query takes its range from GetFechaDesde and
            // GetFechaHasta.
            if (!desde.HasValue && !hasta.HasValue)
            {
                Util.ShowWarning("El rango de Fechas es Obligatorio", "Generar Reporte de Ventas por Producto");
                return null;
            }
            DataTable dataTable = new DataTable("Lista de Ventas");
            dataTable.Columns.Add("Selected", typeof(string));
            dataTable.Columns.Add("Producto", typeof(string));
            dataTable.Columns.Add("Fecha", typeof(string));
            dataTable.Columns.Add("Origen", typeof(string));
            dataTable.Columns.Add("Código", typeof(string));
            // The setting is compared to "true" ignoring case. The same test is repeated for each
            // row, so the header and the rows always agree.
            if (Cache.Configuraciones.indumentaria.ToLower() == "true")
            {
                dataTable.Columns.Add(GetTalleColumnName(), typeof(string));
                dataTable.Columns.Add("Color", typeof(string));
            }
            dataTable.Columns.Add("Cantidad", typeof(decimal));
            dataTable.Columns.Add("Total", typeof(decimal));
            ResultadoOperacionGenerica<List<Venta>> resultadoOperacionGenerica = new OrquestadorEstrategias().ObtenerVentasProductoSinAgrupar(GetFechaDesde(), GetFechaHasta(), GetIncludeFlag());
            if (!Util.EvaluarResultadoOperacionSinOk(resultadoOperacionGenerica, "Generar Reporte de Ventas por Producto"))
            {
                return null;
            }
            // Only sales whose IdTipoFactura is 1 or 7 get ImporteIVA added to their Total.
            int[] codigosFactura = new int[]
            {
            1,
            7
            };
            // The sort uses Importe before any IVA is added. For example, a sale of type 2 with
            // Importe 110 shows Total 110, and a sale of type 1 with Importe 100 and ImporteIVA 21
            // shows 121. The 110 sale is still listed first.
            foreach (Venta current in from venta in resultadoOperacionGenerica.Valores
orderby venta.Importe descending
select venta)
            {
                if (Cache.Configuraciones.indumentaria.ToLower() == "true")
                {
                    dataTable.Rows.Add(new object[]
                    {
                        string.Empty,
                    current.EsProductoActivo ? current.Producto : string.Format("{0} (Inactivo)", current.Producto),
                    current.Fecha,
                    current.Origen,
                    current.Codigo,
                    current.Talle,
                    current.Color,
                    current.Cantidad,
                    codigosFactura.Contains(current.IdTipoFactura) ? (current.Importe + current.ImporteIVA) : current.Importe
                    });
                }
                else
                {
                    // The non-indumentaria row omits Talle and Color, which keeps its value count
                    // equal to the seven columns created in that case.
                    dataTable.Rows.Add(new object[]
                    {
                        string.Empty,
                    current.EsProductoActivo ? current.Producto : string.Format("{0} (Inactivo)", current.Producto),
                    current.Fecha,
                    current.Origen,
                    current.Codigo,
                    current.Cantidad,
                    codigosFactura.Contains(current.IdTipoFactura) ? (current.Importe + current.ImporteIVA) : current.Importe
                    });
                }
            }
            return dataTable;
        }

        /// <summary>
        /// Like LoadVentasPorProducto, with year, season, category, supplier and cost columns
        /// added. The same rules apply for the date check, the 1-or-7 IVA rule and the descending
        /// Importe order.
        /// </summary>
        private DataTable LoadVentasPorProductoTemporada(DateTime? desde, DateTime? hasta)
        {
            if (!desde.HasValue && !hasta.HasValue)
            {
                Util.ShowWarning("El rango de Fechas es Obligatorio", "Generar Reporte de Ventas por Producto");
                return null;
            }
            DataTable dataTable = new DataTable("Lista de Ventas");
            dataTable.Columns.Add("Selected", typeof(string));
            dataTable.Columns.Add("Año", typeof(string));
            dataTable.Columns.Add("Temporada", typeof(string));
            dataTable.Columns.Add("Categoria", typeof(string));
            dataTable.Columns.Add("Proveedor", typeof(string));
            dataTable.Columns.Add("Producto", typeof(string));
            dataTable.Columns.Add("Fecha", typeof(string));
            dataTable.Columns.Add("Código", typeof(string));
            // The header is built from the configuration string, while the rows below test
            // Cache.EsIndumentaria. Both must give the same answer, or Rows.Add receives two
            // values more or fewer than there are columns.
            if (Cache.Configuraciones.indumentaria.ToLower() == "true")
            {
                dataTable.Columns.Add(GetTalleColumnName(), typeof(string));
                dataTable.Columns.Add("Color", typeof(string));
            }
            dataTable.Columns.Add("Cantidad", typeof(decimal));
            dataTable.Columns.Add("Costo", typeof(decimal));
            dataTable.Columns.Add("Total", typeof(decimal));
            ResultadoOperacionGenerica<List<Venta>> resultadoOperacionGenerica = new OrquestadorEstrategias().ObtenerVentasProductoSinAgrupar(GetFechaDesde(), GetFechaHasta(), GetIncludeFlag());
            if (!Util.EvaluarResultadoOperacionSinOk(resultadoOperacionGenerica, "Generar Reporte de Ventas por Producto"))
            {
                return null;
            }
            int[] codigosFactura = new int[]
            {
            1,
            7
            };
            foreach (Venta current in from venta in resultadoOperacionGenerica.Valores
orderby venta.Importe descending
select venta)
            {
                if (Cache.EsIndumentaria)
                {
                    // Costo is the sale's own cost value, written unchanged. Only Total gets the
                    // IVA adjustment.
                    dataTable.Rows.Add(new object[]
                    {
                        string.Empty,
                    current.Anio.ToString(),
                    current.Temporada,
                    current.Categoria,
                    current.Proveedor,
                    current.EsProductoActivo ? current.Producto : string.Format("{0} (Inactivo)", current.Producto),
                    current.Fecha,
                    current.Codigo,
                    current.Talle,
                    current.Color,
                    current.Cantidad,
                    current.costo,
                    codigosFactura.Contains(current.IdTipoFactura) ? (current.Importe + current.ImporteIVA) : current.Importe
                    });
                }
                else
                {
                    dataTable.Rows.Add(new object[]
                    {
                        string.Empty,
                    current.Anio.ToString(),
                    current.Temporada,
                    current.Categoria,
                    current.Proveedor,
                    current.EsProductoActivo ? current.Producto : string.Format("{0} (Inactivo)", current.Producto),
                    current.Fecha,
                    current.Codigo,
                    current.Cantidad,
                    current.costo,
                    codigosFactura.Contains(current.IdTipoFactura) ? (current.Importe + current.ImporteIVA) : current.Importe
                    });
                }
            }
            return dataTable;
        }

        /// <summary>
        /// Lists product sales with the price list used, limited to the price list chosen in the
        /// selector when there is one.
        /// </summary>
        private DataTable LoadVentasPorListaPrecios(DateTime? desde, DateTime? hasta)
        {
            if (!desde.HasValue && !hasta.HasValue)
            {
                Util.ShowWarning("El rango de Fechas es Obligatorio", "Generar Reporte de Ventas por Producto");
                return null;
            }
            DataTable dataTable = new DataTable("Lista de Ventas");
            dataTable.Columns.Add("Selected", typeof(string));
            dataTable.Columns.Add("Producto", typeof(string));
            dataTable.Columns.Add("Código", typeof(string));
            dataTable.Columns.Add("Total", typeof(decimal));
            dataTable.Columns.Add("Lista", typeof(string));
            // When nothing is selected, or the selection is not a ListaPrecios, idLista is null
            // and that null is passed to the query.
            ListaPrecios listaPrecios = GetSelectedItem(null) as ListaPrecios;
            int? idLista = ((listaPrecios != null) ? new int?(listaPrecios.id) : default(int?));
            ResultadoOperacionGenerica<List<Venta>> resultadoOperacionGenerica = new OrquestadorEstrategias().ObtenerVentasProducto(GetFechaDesde(), GetFechaHasta(), GetIncludeFlag(), idLista);
            if (!Util.EvaluarResultadoOperacionSinOk(resultadoOperacionGenerica, "Generar Reporte de Ventas por Producto"))
            {
                return null;
            }
            int[] codigosFactura = new int[]
            {
            1,
            7
            };
            foreach (Venta current in from venta in resultadoOperacionGenerica.Valores
orderby venta.Importe descending
select venta)
            {
                // Unlike the other sales reports, inactive products are not marked here. A sale
                // with no list name shows "Sin lista".
                dataTable.Rows.Add(new object[]
                {
                    string.Empty,
                current.Producto,
                current.Codigo,
                codigosFactura.Contains(current.IdTipoFactura) ? (current.Importe + current.ImporteIVA) : current.Importe,
                current.Lista ?? "Sin lista"
                });
            }
            return dataTable;
        }

        /// <summary>
        /// Lists sales totals by year and season, sorted by year and then by product name. No price
        /// list filter is applied.
        /// </summary>
        private DataTable LoadVentasPorAnioTemporada(DateTime? desde, DateTime? hasta)
        {
            if (!desde.HasValue && !hasta.HasValue)
            {
                Util.ShowWarning("El rango de Fechas es Obligatorio", "Generar Reporte de Ventas por Producto");
                return null;
            }
            DataTable dataTable = new DataTable("Lista de Ventas");
            dataTable.Columns.Add("Selected", typeof(string));
            dataTable.Columns.Add("Año", typeof(string));
            dataTable.Columns.Add("Temporada", typeof(string));
            dataTable.Columns.Add("Producto", typeof(string));
            dataTable.Columns.Add("Total", typeof(decimal));
            ResultadoOperacionGenerica<List<Venta>> resultadoOperacionGenerica = new OrquestadorEstrategias().ObtenerVentasProducto(GetFechaDesde(), GetFechaHasta(), GetIncludeFlag(), null);
            if (!Util.EvaluarResultadoOperacionSinOk(resultadoOperacionGenerica, "Generar Reporte de Ventas por Producto"))
            {
                return null;
            }
            foreach (Venta current in from venta in resultadoOperacionGenerica.Valores
orderby venta.Anio, venta.Producto
select venta)
            {
                // Missing values get readable labels: year 0 becomes "Sin año", a null season
                // becomes "Sin temporada", and "No Categorizado" becomes "Categoría no asignada".
                // The product cell joins code and name, so code A12 with name Remera gives "A12 -
                // Remera". Total is Importe alone, without the IVA rule used by the other sales
                // reports.
                dataTable.Rows.Add(new object[]
                {
                    string.Empty,
                (current.Anio == 0) ? "Sin año" : current.Anio.ToString(),
                (current.Temporada == null) ? "Sin temporada" : ((current.Temporada != "No Categorizado") ? current.Temporada : "Categoría no asignada"),
                string.Format("{0} - {1}", current.Codigo, current.Producto),
                current.Importe
                });
            }
            return dataTable;
        }

        /// <summary>
        /// Lists units sold per product. Rows keep the order in which the orchestrator returns
        /// them, because no sort is applied.
        /// </summary>
        private DataTable LoadUnidadesVendidas(DateTime? desde, DateTime? hasta)
        {
            if (!desde.HasValue && !hasta.HasValue)
            {
                Util.ShowWarning("El rango de Fechas es Obligatorio", "Generar Reporte de Ventas por Producto");
                return null;
            }
            DataTable dataTable = new DataTable("Lista de Ventas");
            dataTable.Columns.Add("Selected", typeof(string));
            dataTable.Columns.Add("Producto", typeof(string));
            dataTable.Columns.Add("Código", typeof(string));
            dataTable.Columns.Add("Unidades", typeof(decimal));
            ResultadoOperacionGenerica<List<Venta>> resultadoOperacionGenerica = new OrquestadorEstrategias().ObtenerVentasProductoUnidades(GetFechaDesde(), GetFechaHasta(), GetIncludeFlag(), null);
            if (!Util.EvaluarResultadoOperacionSinOk(resultadoOperacionGenerica, "Generar Reporte de Ventas por Producto"))
            {
                return null;
            }
            foreach (Venta current in resultadoOperacionGenerica.Valores)
            {
                dataTable.Rows.Add(new object[]
                {
                    string.Empty,
                current.EsProductoActivo ? current.Producto : string.Format("{0} (Inactivo)", current.Producto),
                current.Codigo,
                current.Unidades
                });
            }
            return dataTable;
        }

        /// <summary>
        /// Ranks categories by units and total, in the order the orchestrator returns them. The
        /// third query argument is fixed at false instead of coming from GetIncludeFlag as in the
        /// other sales reports.
        /// </summary>
        private DataTable LoadRankingCategorias(DateTime? desde, DateTime? hasta)
        {
            if (!desde.HasValue && !hasta.HasValue)
            {
                Util.ShowWarning("El rango de Fechas es Obligatorio", "Generar Reporte de Ventas por Producto");
                return null;
            }
            DataTable dataTable = new DataTable("Lista de Ventas");
            dataTable.Columns.Add("Selected", typeof(string));
            dataTable.Columns.Add("Categoria", typeof(string));
            dataTable.Columns.Add("Unidades", typeof(decimal));
            dataTable.Columns.Add("Total", typeof(decimal));
            ResultadoOperacionGenerica<List<Venta>> resultadoOperacionGenerica = new OrquestadorEstrategias().ObtenerRankingProductoCategoria(GetFechaDesde(), GetFechaHasta(), false);
            if (!Util.EvaluarResultadoOperacionSinOk(resultadoOperacionGenerica, "Generar Reporte de Ventas por Producto"))
            {
                return null;
            }
            foreach (Venta current in resultadoOperacionGenerica.Valores)
            {
                // Importe is written unchanged, so no IVA is added to category totals.
                dataTable.Rows.Add(new object[]
                {
                    string.Empty,
                current.Categoria,
                current.Unidades,
                current.Importe
                });
            }
            return dataTable;
        }
    }
}
