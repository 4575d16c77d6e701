/*
 * Builds sales-by-category reports from invoices for an optional date range, and adds rows for
 * general discounts, surcharges and señas. The two report methods first pass the upper date
 * through BaseUtil.DiaCompleto, then call GetDtosGenerales and GetRecargos, query the invoice
 * lines, and append synthetic Venta rows for discounts and surcharges only when those totals are
 * positive. The Get helpers each take a connection from GlobalEntities.Connection, open it and run
 * parameterized SQL through Dapper. They log any exception and return whatever value they had
 * reached, so the callers never see their failures. A null date bound means that side of the range
 * is open.
 */
using BaseLibrary;

using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;

using Dapper;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ElleVex.Modelo
{
    /// <summary>
    /// Orquestador para cálculos de Ventas
    /// </summary>
    public partial class OrquestadorEstrategias : OrquestadorBase
    {
        /// <summary>
        /// Calcula los indicadores de ventas por categoría
        /// </summary> 
        public ResultadoOperacionGenerica<List<Venta>> ObtenerVentasCategoriaSinSenia(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            // Any exception, including one from the helper calls, becomes an error result whose
            // first argument is true, so callers must check the result rather than catch.
            try
            {
                // The adjusted fechaHasta is reused by both helper calls below, so the entity
                // query and the helper queries share one upper bound.
                if (fechaHasta.HasValue)
                    fechaHasta = BaseUtil.DiaCompleto(fechaHasta.Value);

                decimal? dtosGenerales = GetDtosGenerales(fechaDesde, fechaHasta);
                decimal? recargos = GetRecargos(fechaDesde, fechaHasta);

                // ToList runs the filter in the database, and the grouping and sums then run in
                // memory. Lines whose descripcion contains " - SEÑA" are excluded. In each
                // category group, totals of types in Facturas are added and totals of types in NCs
                // are subtracted, and the Any guards turn an empty side into 0. For example,
                // Facturas lines of 100 and 50 with an NCs line of 30 give Importe 120.
                List<Venta> ventas = GlobalEntities.Modelo.FacturaDetalle.Include("Producto.Categoria").Include("Factura").Include("Factura.TipoFactura").Where(fd => (fechaDesde == null || fd.Factura.fecha >= fechaDesde) && (fechaHasta == null || fd.Factura.fecha <= fechaHasta) && fd.Factura.fechaAnulacion == null && FacturasYNCs.Contains(fd.Factura.TipoFactura.id) && fd.Producto.Categoria != null && fd.Producto != null && fd.descripcion.Contains(" - SEÑA") == false).ToList()
                    .GroupBy(fd => new {
                        fd.Producto.Categoria.descripcion
                    }).Select(g => new Venta
                    {
                        Categoria = g.Key.descripcion,
                        Importe = (g.Where(d => Facturas.Contains(d.Factura.TipoFactura.id)).Any() ? g.Where(d => Facturas.Contains(d.Factura.TipoFactura.id)).Sum(d => d.total) : 0 ) - (g.Where(d => NCs.Contains(d.Factura.TipoFactura.id)).Any() ? g.Where(d => NCs.Contains(d.Factura.TipoFactura.id)).Sum(d => d.total) : 0),
                        Descuentos =  (g.Where(d => Facturas.Contains(d.Factura.TipoFactura.id)).Any() ? g.Where(d => Facturas.Contains(d.Factura.TipoFactura.id)).Sum(d => d.descuento) : 0) - (g.Where(d => NCs.Contains(d.Factura.TipoFactura.id)).Any() ? g.Where(d => NCs.Contains(d.Factura.TipoFactura.id)).Sum(d => d.descuento) : 0)
                    })
                    .ToList();

                // Only a positive net figure adds a row. A net of 40 becomes Descuentos 40 and
                // Importe -40, so summing Importe over all rows reduces sales. Zero or negative
                // nets add no row.
                if (dtosGenerales.HasValue && dtosGenerales > 0)
                    ventas.Add(new Venta
                    {
                        Categoria = "Descuentos generales",
                        Descuentos = dtosGenerales.Value,
                        Importe = dtosGenerales.Value * (-1),
                    });

                // Surcharges are added as a positive Importe with no Descuentos. A null total,
                // meaning no matching rows, adds nothing.
                if (recargos.HasValue && recargos > 0)
                    ventas.Add(new Venta
                    {
                        Categoria = "Recargos tarjetas",
                        Importe = recargos.Value
                    });


                // ToList returns a copy of the list that was built.
                return new ResultadoOperacionGenerica<List<Venta>>("Las ventas se han calculado correctamente.", ventas.ToList());
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<Venta>>(true, "Las ventas no se han podido calcular.", ex);
            }
        }

        /// <summary>
        /// Calcula los indicadores de ventas por categoría
        /// </summary>
        public ResultadoOperacionGenerica<List<Venta>> ObtenerVentasCategoria(DateTime? fechaDesde, DateTime? fechaHasta, bool incluirSenias)
        {
            try
            {
                if (fechaHasta.HasValue)
                    fechaHasta = BaseUtil.DiaCompleto(fechaHasta.Value);

                decimal? dtosGenerales = GetDtosGenerales(fechaDesde, fechaHasta);
                decimal? recargos = GetRecargos(fechaDesde, fechaHasta);

                List<Venta> ventas;

                // The using block disposes the connection even if Query throws. The explicit Close
                // only runs on success.
                using (IDbConnection dbConn = GlobalEntities.Connection)
                {
                    dbConn.Open();
                    // The inner query gets one importe per invoice, category and product. For
                    // types 1 and 7 with importeIva above zero it adds importeiva to total. Types
                    // 7, 8 and 9 are negated in both importe and unidades. For example, a type 7
                    // invoice with total 100 and importeiva 21 contributes -121. The outer query
                    // then sums these per category and product. Dates here are filtered on the
                    // detail row's fecha.
                    string sql = @"select categoria, descripcion producto, sum(importe) importe, sum(unidades) unidades
                        from
                        (select fd.idtipofactura, idfactura, c.descripcion categoria, p.descripcion, 
                        case 
                          when fd.idtipofactura = 1 and f.importeIva > 0 then sum(fd.total+fd.importeiva) 
                          when fd.idtipofactura = 7 and f.importeIva > 0 then sum(fd.total+fd.importeiva) * (-1)
                          when fd.idtipofactura in (7,8,9) then sum(fd.total) * (-1)
                        else sum(fd.total) end importe, 
                        case when fd.idtipofactura in (7,8,9) then sum(cantidad) * (-1) else sum(cantidad) end unidades
                        from facturadetalle fd
                        inner join factura f on f.id = fd.idFactura
                        inner join producto p on p.id = fd.idproducto
                        inner join categoria c on c.id = p.idcategoria
                        where (@FechaDesde IS NULL OR fd.fecha >= @FechaDesde) and (@FechaHasta IS NULL OR fd.fecha <= @FechaHasta) and fd.descripcion not like '% - seña%'
                        and fd.idusuarioanulacion is null
                        group by c.descripcion, p.descripcion, fd.idtipofactura, idfactura,f.importeIva) a
                        group by categoria, descripcion
                        order by categoria, descripcion";
                    // Dapper maps the columns categoria, producto, importe and unidades onto Venta
                    // properties by name.
                    ventas = dbConn.Query<Venta>(sql, new { FechaDesde = fechaDesde, FechaHasta = fechaHasta }).ToList();
                    dbConn.Close();
                }

                // The labels are wrapped in parentheses, which keeps them apart from real category
                // names that come from the query.
                if (dtosGenerales.HasValue && dtosGenerales > 0)
                    ventas.Add(new Venta
                    {
                        Categoria = "(descuentos sin categoría)",
                        Producto = "Descuentos generales",
                        Descuentos = dtosGenerales.Value,
                        Importe = dtosGenerales.Value * (-1),
                    });

                if (recargos.HasValue && recargos > 0)
                    ventas.Add(new Venta
                    {
                        Categoria = "(recargos sin categoría)",
                        Producto = "Recargos tarjetas",
                        Importe = recargos.Value
                    });

                // Señas are added whenever GetSenias returns a value, even a zero or negative one.
                // This differs from the positive-only checks above.
                if (incluirSenias)
                {
                    decimal? senias = GetSenias(fechaDesde, fechaHasta);
                    if (senias.HasValue)
                    {
                        ventas.Add(new Venta
                        {
                            Categoria = "(señas)",
                            Producto = "Señas",
                            Importe = senias.Value
                        });
                    }
                }

                return new ResultadoOperacionGenerica<List<Venta>>("Las ventas se han calculado correctamente.", ventas.ToList());
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<Venta>>(true, "Las ventas no se han podido calcular.", ex);
            }
        }

        /// <summary>
        /// Returns the sum of senia.monto for non-annulled invoices of types 1, 2 and 3, minus the
        /// totals of non-annulled type 7, 8 and 9 invoices that have no detail lines or whose lines
        /// sum to zero. For example, señas of 500 and two such invoices of 100 and 50 give 350.
        /// </summary>
        public decimal? GetSenias(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            decimal? senias = null;

            try
            {
                using (IDbConnection dbConn = GlobalEntities.Connection)
                {
                    dbConn.Open();
                    senias = dbConn.ExecuteScalar<decimal?>(@"SELECT SUM(s.monto) senias 
                                       FROM senia s
                                       INNER JOIN factura f on f.id = s.idfactura WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL  AND f.idtipofactura IN (1,2,3) ", new { FechaDesde = fechaDesde, FechaHasta = fechaHasta });

                    // The LEFT JOIN keeps invoices that have no detail rows, and for those
                    // COUNT(fd.id) is 0, so the HAVING clause can select them.
                    var notasCredito = dbConn.Query<VentasVO>(@"SELECT SUM(f.total) Importe
                                         FROM factura f
                                         LEFT JOIN facturadetalle fd ON fd.idfactura = f.id WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL  AND f.idtipofactura IN (7,8,9) GROUP BY f.id
                                        HAVING COUNT(fd.id) = 0 OR SUM(fd.total) = 0", new { FechaDesde = fechaDesde, FechaHasta = fechaHasta }).ToList();

                    // If the first query returned null, the subtraction on a nullable decimal
                    // keeps the result null.
                    if (notasCredito.Count > 0)
                        senias = senias - notasCredito.Sum(s => s.Importe);

                    dbConn.Close();

                    return senias;
                }
            }
            catch (Exception ex)
            {
                // If the second query fails, the value from the first query is still returned
                // after logging. If the first query fails, null is returned.
                BaseUtil.LogException(ex);
                return senias;
            }
        }

        /// <summary>
        /// Follows the same pattern as GetSenias, but sums fd.cantidad instead of amounts and skips
        /// lines whose nombreproducto is 'Recargo'. The inner join on FacturaDetalle counts only
        /// invoices with detail lines in the first total.
        /// </summary>
        public decimal? GetSeniasUnidades(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            decimal? senias = null;

            try
            {
                using (IDbConnection dbConn = GlobalEntities.Connection)
                {
                    dbConn.Open();
                    senias = dbConn.ExecuteScalar<decimal?>(@"SELECT SUM(fd.cantidad) senias 
                                               FROM senia s
                                               INNER JOIN factura f on f.id = s.idfactura
                                               INNER JOIN FacturaDetalle fd on fd.idFactura = f.id WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL  AND f.idtipofactura IN (1,2,3) AND nombreproducto <> 'Recargo'", new { FechaDesde = fechaDesde, FechaHasta = fechaHasta });

                    // The column is aliased senias so that Dapper fills VentasVO.senias, which is
                    // summed below.
                    var notasCredito = dbConn.Query<VentasVO>(@"SELECT SUM(fd.cantidad) senias
                                                 FROM factura f
                                                 LEFT JOIN facturadetalle fd ON fd.idfactura = f.id WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL  AND f.idtipofactura IN (7,8,9) AND nombreproducto <> 'Recargo' GROUP BY f.id
                                                HAVING COUNT(fd.id) = 0 OR SUM(fd.total) = 0", new { FechaDesde = fechaDesde, FechaHasta = fechaHasta }).ToList();

                    if (notasCredito.Count > 0)
                        senias = senias - notasCredito.Sum(s => s.senias);

                    dbConn.Close();

                    return senias;
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
                return senias;
            }
        }

        /// <summary>
        /// Only facturadescuento rows with a null idfacturadetalle are counted. The query returns
        /// one row per idtipofactura.
        /// </summary>
        public decimal? GetDtosGenerales(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            decimal? dtosGenerales = null;

            try
            {
                using (IDbConnection dbConn = GlobalEntities.Connection)
                {
                    dbConn.Open();
                    var descuentos = dbConn.Query<VentasVO>(@"select idtipofactura, coalesce(sum(importe),0) descuentos
                                                    from facturadescuento fd
                                                    inner join factura f on f.id = fd.idfactura
                                                    where (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) and (@FechaHasta IS NULL OR f.fecha <= @FechaHasta) 
                                                    and idfacturadetalle is null
                                                    and f.idusuarioanulacion is null
                                                    group by idtipofactura", new { FechaDesde = fechaDesde, FechaHasta = fechaHasta }).ToList();

                    // Types found in Facturas add to the result and types found in NCs subtract
                    // from it. Types in neither list are ignored. Sum over an empty set gives 0,
                    // so a successful call returns a number even when there are no rows.
                    var dtosVentas = descuentos.Where(d => Facturas.Contains(d.idTipoFactura)).Sum(d => d.descuentos);
                    var dtosNC = descuentos.Where(d => NCs.Contains(d.idTipoFactura)).Sum(d => d.descuentos);
                    dtosGenerales = dtosVentas - dtosNC;

                    dbConn.Close();

                    return dtosGenerales;
                }
            }
            catch (Exception ex)
            {
                // On failure null is returned, and the callers then skip the discount row.
                BaseUtil.LogException(ex);
                return dtosGenerales;
            }
        }

        /// <summary>
        /// Sums the total of detail rows named 'Recargo' whose idusuarioanulacion is null. Both the
        /// date filter and the annulment check use the detail row, not the invoice.
        /// </summary>
        public decimal? GetRecargos(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            decimal? recargos = null;

                try
                {
                    using (IDbConnection dbConn = GlobalEntities.Connection)
                    {
                        dbConn.Open();
                        // ExecuteScalar yields null when no rows match, since SUM over no rows is
                        // NULL.
                        recargos = dbConn.ExecuteScalar<decimal?>(@"SELECT SUM(total) recargos 
                                                 FROM facturadetalle f WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL AND nombreproducto = 'Recargo'", new { FechaDesde = fechaDesde, FechaHasta = fechaHasta });
                        dbConn.Close();

                        return recargos;
                    }
                }
                catch (Exception ex)
                {
                    BaseUtil.LogException(ex);
                    return recargos;
                }
            }

        /// <summary>
        /// There is no try block here, because GetSenias logs its own failures and returns its
        /// value without throwing.
        /// </summary>
        public Venta ObtenerSenias(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            // The date is adjusted here because GetSenias does not call DiaCompleto itself.
            if (fechaHasta.HasValue)
                fechaHasta = BaseUtil.DiaCompleto(fechaHasta.Value);

            // A null result from GetSenias, whether from no data or an early failure, is reported
            // as an Importe of 0.
            decimal? seniasCalculo = GetSenias(fechaDesde, fechaHasta);

            return new Venta
            {
                Importe = seniasCalculo ?? 0,
                Producto = "Señas",
                Categoria = "Señas"
            };
        }
    }
}
