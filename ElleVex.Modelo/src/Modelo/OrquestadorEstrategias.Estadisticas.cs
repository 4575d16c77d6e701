/*
 * Statistics and reports over invoices and products, as part of the OrquestadorEstrategias class.
 * CargarEstadisticas rebuilds the ProductoStockSeguridad table from invoice lines dated from a
 * given day on. ObtenerProductosAReponerConStock runs it over the last three months and reads the
 * table back, and ObtenerProductosAReponer turns those rows into Producto entities, so that table
 * is shared state rewritten on each call. The remaining methods average invoice totals per month,
 * list products with no recent sales, run Dapper SQL over a GlobalEntities connection, and
 * recompute total, cost and profit on every invoice line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using Dapper;

namespace ElleVex.Modelo
{
    public partial class OrquestadorEstrategias : OrquestadorBase
    {
        public void CargarEstadisticas(DateTime fechaDesde, Boolean utilizarStockMinimo)
        {
            // The table is emptied first so each run replaces the earlier results instead of
            // adding to them. ExecuteStoreCommand runs the delete at once, before SaveChanges.
            GlobalEntities.Modelo.ExecuteStoreCommand("DELETE FROM ProductoStockSeguridad");
            GlobalEntities.SaveChanges();

            // cantDias is a fractional day count from fechaDesde to today, about 90 for a
            // three-month window. fechaDesde must be earlier than today, because with zero days
            // the decimal divisions below throw DivideByZeroException.
            var cantDias = (DateTime.Today - fechaDesde).TotalDays;
            var cantSemanas = cantDias / 7;

            // A line is eligible if its product exists and is not annulled, its invoice is not
            // annulled, and the invoice is dated on or after fechaDesde. The product's stock must
            // also be at or below stockMinimo when utilizarStockMinimo is set, or at or below zero
            // otherwise. Include loads Producto and Categoria so the in-memory steps below can
            // read them.
            var productosElegibles = utilizarStockMinimo
                ? GlobalEntities.Modelo.FacturaDetalle.Include("Producto.Categoria").Where(fd => fd.Producto != null && fd.Producto.idUsuarioAnula == null && fd.Factura.fechaAnulacion == null &&
                                                            fd.Factura.fecha >= fechaDesde && fd.Producto.stock <= fd.Producto.stockMinimo).ToList()
                : GlobalEntities.Modelo.FacturaDetalle.Include("Producto.Categoria").Where(fd => fd.Producto != null && fd.Producto.idUsuarioAnula == null && fd.Factura.fechaAnulacion == null &&
                                                            fd.Factura.fecha >= fechaDesde && fd.Producto.stock <= 0).ToList();

            decimal promedioDiario = productosElegibles.Sum(c => c.cantidad) / (decimal)cantDias;

            // Lines are grouped in memory by product id, skipping id 0. desvio is the standard
            // deviation of the quantities summed per fechaAlta day, counting only days with lines.
            // promedio is total quantity over cantDias, so 45 units over 90 days gives 0.5. The
            // query is lazy and runs when the join below enumerates it.
            var desvioProductos = productosElegibles.Where(c => c.Producto.id != 0).GroupBy(fd => new { id = fd.Producto.id })
                .Select(c => new ProductoVO
                                 {
                                     id = c.Key.id,
                                     desvio = StatisticalMath.CalculateStandardDeviation(
                                         from k in productosElegibles
                                         where k.Producto.id == c.Key.id
                                         group k by k.fechaAlta.Date into groupedByDate
                                         select groupedByDate.Sum(fd => fd.cantidad)),
                                     promedio = c.Sum(fd => fd.cantidad) / (decimal)cantDias
                                 });

            // nombreProducto and descripcion come from the invoice line, so a product whose lines
            // carry different texts gives one row per distinct text. Anonymous types compare by
            // value, which lets Distinct collapse identical lines. stockSeguridad is desvio times
            // 1.25, so a desvio of 4 gives 5.
            foreach (var m in productosElegibles.Select(c => new { id = c.Producto.id, nombreProducto = c.nombreProducto, descripcion = c.descripcion, categoria = c.Producto.Categoria == null ? "(sin categoría)" : c.Producto.Categoria.descripcion, stockActual = c.Producto.stock }).Distinct()
                .Join(desvioProductos, s => s.id, d => d.id, (s, d) => new ProductoStockSeguridad { idProducto = s.id, codigo = s.nombreProducto, descripcion = s.descripcion, promedio = d.promedio, stockSeguridad = d.desvio * (decimal)1.25, categoria = s.categoria, stockNecesarioPorDia = d.promedio, stockActual = s.stockActual }).Distinct())
            {
                // Rows are only queued here; the SaveChanges call below writes them.
                GlobalEntities.Modelo.AddToProductoStockSeguridad(m);
            }

            GlobalEntities.SaveChanges();
        }

        public ResultadoOperacionGenerica<List<ProductoStockSeguridad>> ObtenerProductosAReponerConStock(Boolean utilizarStockMinimo)
        {
            var fechaDesde = DateTime.Today.AddMonths(-3);

            CargarEstadisticas(fechaDesde, utilizarStockMinimo);

            // Only rows with a positive daily need are returned, so products whose eligible
            // quantities sum to zero or less drop out.
            var resultado = GlobalEntities.Modelo.ProductoStockSeguridad.Where(p => p.stockNecesarioPorDia > 0).ToList();

            return new ResultadoOperacionGenerica<List<ProductoStockSeguridad>>("Los productos se han obtenido correctamente.", resultado);
        }

        /// <summary>The products that ObtenerProductosAReponerConStock selects, as entities.</summary>
        public ResultadoOperacionGenerica<List<Producto>> ObtenerProductosAReponer(Boolean utilizarStockMinimo)
        {
            try
            {
                // A product can have several rows, so ids are deduplicated. Any exception from the
                // statistics rebuild, including the delete, is caught here and returned as an
                // error result.
                var ids = ObtenerProductosAReponerConStock(utilizarStockMinimo).Valores.Select(p => p.idProducto).Distinct().ToList();
                var productos = GlobalEntities.Modelo.Producto.Where(p => ids.Contains(p.id)).OrderBy(p => p.descripcion).ToList();
                return new ResultadoOperacionGenerica<List<Producto>>("Los productos se han obtenido correctamente.", productos);
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<List<Producto>>(true, "Los productos no se han podido obtener.", e);
            }
        }

        /// <summary>
        /// Active products in stock with no sale in the last 3 weeks; maximoPorDia is the highest
        /// daily amount invoiced in those weeks.
        /// </summary>
        public ResultadoOperacionGenerica<List<ProductoSinVentaVO>> ObtenerProductosSinVentas(out decimal maximoPorDia)
        {
            // This offset makes never-sold products sort after every sold product whose day count
            // is below it.
            const int NuncaVendido = 1000000;
            maximoPorDia = 0;
            try
            {
                DateTime desde = DateTime.Today.AddDays(-21);
                var facturas = Facturas;
                // Filtering happens in the database, while grouping by calendar day happens in
                // memory after ToList. Totals of 100 and 50 on one day and 120 on another give 150
                // and 120, so the maximum is 150.
                var ventasPorDia = GlobalEntities.Modelo.Factura
                    .Where(f => f.fecha >= desde && f.fechaAnulacion == null && facturas.Contains(f.TipoFactura.id))
                    .Select(f => new { f.fecha, f.total }).ToList()
                    .GroupBy(f => f.fecha.Date).Select(g => g.Sum(f => f.total)).ToList();
                // Max throws on an empty sequence, so with no invoices maximoPorDia stays 0.
                if (ventasPorDia.Any())
                    maximoPorDia = ventasPorDia.Max();

                List<ProductoSinVentaVO> productos = GlobalEntities.Modelo.Producto
                    .Where(p => p.idUsuarioAnula == null && p.stock > 0 && (p.ultFechaVenta == null || p.ultFechaVenta < desde))
                    .Select(p => new { p.descripcion, p.ultFechaVenta, p.ultFechaCompra }).ToList()
                    .Select(p =>
                    {
                        // A product never sold is counted from its last purchase; with neither
                        // date it gets 0 days.
                        DateTime? desdeCuando = p.ultFechaVenta ?? p.ultFechaCompra;
                        int dias = desdeCuando.HasValue ? (DateTime.Today - desdeCuando.Value.Date).Days : 0;
                        return new ProductoSinVentaVO
                        {
                            descripcion = p.descripcion,
                            DiasSinVenta = dias,
                            OrdenDiasSinVenta = p.ultFechaVenta.HasValue ? dias : NuncaVendido + dias
                        };
                    }).ToList();

                return new ResultadoOperacionGenerica<List<ProductoSinVentaVO>>("Los productos se han obtenido correctamente.", productos);
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<List<ProductoSinVentaVO>>(true, "Los productos no se han podido obtener.", e);
            }
        }

        private DateTime GetDate(DateTime fecha)
        {
            return fecha.Date;
        }

        public decimal ObtenerVentaPromedioAnterior()
        {
            IQueryable<decimal> facturasFiltradas;

            // fechaInicio is the first day of the current month.
            DateTime fechaInicio = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            // Despite the name, this is the first day of the previous month, and fechaHasta is the
            // whole of its last day.
            DateTime fechaFin = fechaInicio.AddMonths(-1);
            DateTime fechaHasta = BaseUtil.DiaCompleto(new DateTime(fechaFin.Year, fechaFin.Month, DateTime.DaysInMonth(fechaFin.Year, fechaFin.Month)));

            facturasFiltradas = GlobalEntities.Modelo.Factura
                .Where(f => f.fecha >= fechaFin && f.fecha <= fechaHasta && f.fechaAnulacion == null && Facturas.Contains(f.TipoFactura.id))
                .Select(f => f.total);

            // The result is the mean invoice total, not a daily figure: totals of 100, 200 and 300
            // give 200. Count and Average each run their own query. With no matching invoices the
            // method returns 0.
            if (facturasFiltradas != null && facturasFiltradas.Count() > 0)
            {
                return facturasFiltradas.Average();
            }
            return 0;
        }

        public decimal ObtenerVentaPromedioActual()
        {
            DateTime fechaInicio = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

            // The range has no upper bound, so it includes any invoice dated after today.
            IQueryable<decimal> factu = GlobalEntities.Modelo.Factura
                .Where(f => f.fecha >= fechaInicio && Facturas.Contains(f.TipoFactura.id) && f.fechaAnulacion == null)
                .Select(f => f.total);

            if (factu != null && factu.Count() > 0)
            {
                return factu.Average();
            }
            return 0;
        }

        private List<int> FacturasYNCs
        {
            get
            {
                // The result is the ids of Facturas followed by those of NCs, 1, 2, 3, 7, 8, 9, in
                // a new list on each call.
                var tiposFacturasPorConsultar = new List<int>();
                tiposFacturasPorConsultar.AddRange(Facturas);
                tiposFacturasPorConsultar.AddRange(NCs);

                return tiposFacturasPorConsultar;
            }
        }

        /// <summary>
        /// Each access to these type-id properties builds a new array, so a caller that changes one
        /// does not affect the others.
        /// </summary>
        private int[] NCs
        {
            get
            {
                return new int[] { 7, 8, 9 };
            }
        }

        private int[] Facturas
        {
            get
            {
                return new int[] { 1, 2, 3 };
            }
        }

        private int[] FacturasA
        {
            get
            {
                return new int[] { 1, 7 };
            }
        }


        public List<Venta> ObtenerVentasDetalladasCliente(int? idCliente, DateTime? fechaDesde, DateTime? fechaHasta, Boolean incluirSenias)
        {
            // fechaHasta is widened to the whole day so that invoices later on that date are
            // included.
            if (fechaHasta.HasValue)
            {
                fechaHasta = BaseUtil.DiaCompleto(fechaHasta.Value);
            }
            using (var connection = GlobalEntities.Connection)
            {
                connection.Open();
                // Dapper binds fechaDesde, fechaHasta and idCliente by name to the report's
                // parameters, and null values are passed as nulls.
                var ventasDetalladas = connection.Query<Venta>(SQL.InformeVentasDetalladasCliente, new { fechaDesde, fechaHasta, idCliente }).ToList();
                connection.Close();

                if (!incluirSenias)
                {
                    // The deposit total is looked up by date range only, without idCliente. When
                    // there is a value, it is appended as a synthetic Venta whose only field is a
                    // negated totalTarjeta, so 500 becomes -500 and summing the list subtracts it.
                    var senias = GetSenias(fechaDesde, fechaHasta);
                    if (senias.HasValue)
                    {
                        ventasDetalladas.Add(new Venta { totalTarjeta = senias.Value*-1 });
                    }
                }

                return ventasDetalladas;
            }
        }

        public void EliminarProveedoresDuplicados()
        {
            using (var connection = GlobalEntities.Connection)
            {
                connection.Open();
                // A provider row is deleted when its id is above 1 and no product and no purchase
                // refers to it. Ids of 1 and below are always kept.
                GlobalEntities.Execute(connection, @"DELETE FROM proveedor 
            WHERE id > 1 AND NOT EXISTS (SELECT * FROM producto WHERE idproveedor = proveedor.id)
            AND NOT EXISTS (SELECT * FROM compra WHERE idproveedor = proveedor.id)");
                connection.Close();
            }
        }

        public List<Venta> ObtenerDescuentosGeneralesFacturas(List<int> ids)
        {
            try
            {
                using (var connection = GlobalEntities.Connection)
                {
                    connection.Open();
                    // Dapper expands the ids list into an IN parameter list. Only discounts not
                    // tied to an invoice line are kept. An invoice with a positive discount but no
                    // FACTURADESCUENTO row still appears, with null amount and name. Column
                    // aliases map onto Venta properties.
                    var ventasfiltradas = connection.Query<Venta>(@"SELECT F.ID IdFactura, DTO.IMPORTE ImporteProducto, DTO.DESCUENTO Nombre
                    FROM FACTURA F
                    LEFT JOIN FACTURADESCUENTO DTO ON DTO.IDFACTURA = F.ID
                    WHERE F.DESCUENTO > 0  AND DTO.idFacturaDetalle IS NULL AND F.ID IN @IDs
                    GROUP BY F.ID, F.DESCUENTO, DTO.DESCUENTO, DTO.IMPORTE",
                    new { IDs = ids }
                    ).ToList();
                    connection.Close();
                    return ventasfiltradas;
                }
            }
            catch (Exception ex)
            {
                // On any failure the error is logged and an empty list returned, so callers see
                // the same result as when nothing matched.
                BaseUtil.LogException(ex);
                return new List<Venta>();
            }
        }

        public void UpdateGanancia()
        {
            try
            {
                using (var connection = GlobalEntities.Connection)
                {
                    connection.Open();
                    // All invoice lines are loaded before any update is issued.
                    var facturasDetalle = connection.Query<FacturaDetalleVO>("SELECT * FROM FACTURADETALLE");
                    foreach (var l in facturasDetalle)
                    {
                        var c = Cache.GetProducto(l.idProducto);
                        // Example: 3 units at 10 with a discount of 2 give a total of 28. With a
                        // costoPromedio of 6 the cost is 18 and the profit 10, and a negative
                        // profit is stored as 0. A null costoPromedio makes the profit null,
                        // written as 0, and the cost also becomes 0.
                        var total = (l.cantidad * l.precio) - l.descuento;
                        var gan = total - l.cantidad * c.costoPromedio;
                        if (gan < 0) gan = 0;
                        GlobalEntities.Execute(connection, @"UPDATE FACTURADETALLE SET total = @total, ganancia = @ganancia, costo = @costo 
                                                          WHERE id = @idFacturaDetalle",
                                               new
                                               {
                                                   ganancia = gan.GetValueOrDefault(),
                                                   costo = l.cantidad * c.costoPromedio.GetValueOrDefault(),
                                                   idFacturaDetalle = l.id,
                                                   total = total
                                               }
                            );

                    }
                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed. Each update runs on its own, so lines
                // written before the failure keep their new values.
                BaseUtil.LogException(ex);
            }
        }

    }
}
