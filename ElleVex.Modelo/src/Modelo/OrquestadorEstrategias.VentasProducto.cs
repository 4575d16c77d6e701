/*
 * Builds sales-by-product reports for a date range, each returning a ResultadoOperacionGenerica
 * that wraps either a list of Venta rows or the caught exception. The first method works through
 * an entity query grouped in memory. The other two run raw SQL through Dapper on
 * GlobalEntities.Connection, one grouping by price list and one by supplier. Every method first
 * adjusts the upper date with DiaCompleto and reads general discounts and card surcharges for the
 * same range. It then appends those totals, and in the SQL variants optionally deposits, as extra
 * labelled rows after the product rows.
 */
using BaseLibrary;
using ElleVex.Entities;
using Dapper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVex.Modelo
{
    public partial class OrquestadorEstrategias : OrquestadorBase
    {
        #region Reporte Ventas Por Producto

        /// <summary>
        /// Nets each product across document types: the sum of total over Facturas types minus the
        /// sum over NCs types. For example, invoice lines of 100 and 50 with one credit note line
        /// of 30 give ImporteProducto 120. ImporteIVA nets only FacturasA types, treating a null
        /// importeIva as 0. Descuentos nets the descuento column the same way. The Any checks turn
        /// a side with no matching lines into 0.
        /// </summary>
        public ResultadoOperacionGenerica<List<Venta>> ObtenerVentasProductoSinSenia(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            try
            {
                if (fechaHasta.HasValue)
                {
                    // The adjusted value replaces fechaHasta for both the helper lookups below and
                    // the product query, so all of them share one upper bound.
                    fechaHasta = fechaHasta.Value.DiaCompleto();
                }

                // Both totals are read before the product query but are only used afterwards, to
                // append summary rows.
                var dtosGenerales = GetDtosGenerales(fechaDesde, fechaHasta);
                var recargos = GetRecargos(fechaDesde, fechaHasta);

                // Keeps only lines of non-annulled invoices whose type is in FacturasYNCs, that
                // fall within the dates, have a product and whose description lacks " - SEÑA". The
                // query then materializes and groups in memory by the Producto entity. A temporada
                // of 1 maps to "Otoño - Invierno", any other non-null value to "Primavera -
                // Verano", and null to "(sin temporada)". A null anio becomes 0.
                var ventas = GlobalEntities.Modelo.FacturaDetalle.Include("Producto").Include("Factura").Include("Factura.TipoFactura").Where(fd => fd.Factura.fechaAnulacion == null && FacturasYNCs.Contains(fd.Factura.TipoFactura.id) && fd.Factura.fecha >= fechaDesde && fd.Factura.fecha <= fechaHasta && fd.Producto != null && !fd.descripcion.Contains(" - SEÑA")).ToList().GroupBy(fd => fd.Producto, (Producto, FacturaDetalle) => new Venta
                {
                    Codigo = Producto.codigo,
                    Producto = Producto.descripcion,

                    ImporteProducto = (FacturaDetalle.Any(fd => Facturas.Contains(fd.Factura.TipoFactura.id)) ? FacturaDetalle.Where(fd => Facturas.Contains(fd.Factura.TipoFactura.id)).Sum(fd => fd.total) : 0m) -
                                      (FacturaDetalle.Any(fd => NCs.Contains(fd.Factura.TipoFactura.id)) ? FacturaDetalle.Where(fd => NCs.Contains(fd.Factura.TipoFactura.id)).Sum(fd => fd.total) : 0m),
                    ImporteIVA = (FacturaDetalle.Any(fd => FacturasA.Contains(fd.Factura.TipoFactura.id) && Facturas.Contains(fd.Factura.TipoFactura.id)) ? FacturaDetalle.Where(fd => FacturasA.Contains(fd.Factura.TipoFactura.id) && Facturas.Contains(fd.Factura.TipoFactura.id)).Sum(fd => fd.importeIva ?? 0) : 0m) -
                                 (FacturaDetalle.Any(fd => FacturasA.Contains(fd.Factura.TipoFactura.id) && NCs.Contains(fd.Factura.TipoFactura.id)) ? FacturaDetalle.Where(fd => FacturasA.Contains(fd.Factura.TipoFactura.id) && NCs.Contains(fd.Factura.TipoFactura.id)).Sum(fd => fd.importeIva ?? 0) : 0m),

                    Descuentos = (FacturaDetalle.Any(d => Facturas.Contains(d.Factura.TipoFactura.id)) ? FacturaDetalle.Where(d => Facturas.Contains(d.Factura.TipoFactura.id)).Sum(d => d.descuento) : 0m) -
                                 (FacturaDetalle.Any(d => NCs.Contains(d.Factura.TipoFactura.id)) ? FacturaDetalle.Where(d => NCs.Contains(d.Factura.TipoFactura.id)).Sum(d => d.descuento) : 0m),

                    EsProductoActivo = Producto.idUsuarioAnula == null,
                    Temporada = Producto.temporada != null ? (Producto.temporada == 1 ? "Otoño - Invierno" : "Primavera - Verano") : "(sin temporada)",
                    Anio = Producto.anio ?? 0
                }).ToList();


                // A row is added only when the discount is positive; null or 0 adds nothing. The
                // row carries the discount as a negative ImporteProducto so that a column total
                // comes out net. For example, a discount of 200 gives Descuentos 200 and
                // ImporteProducto -200.
                if (dtosGenerales != null && dtosGenerales > 0)
                {
                    ventas.Add(new Venta()
                    {
                        Producto = "Descuentos generales",
                        EsProductoActivo = true,
                        Temporada = "(sin temporada)",
                        Descuentos = dtosGenerales.Value,
                        ImporteProducto = dtosGenerales.Value * -1
                    });
                }

                // Surcharges add to the total, so they go in as a positive ImporteProducto, again
                // only when greater than 0.
                if (recargos != null && recargos > 0)
                {
                    ventas.Add(new Venta()
                    {
                        Producto = "Recargos tarjetas",
                        EsProductoActivo = true,
                        Temporada = "(sin temporada)",
                        ImporteProducto = recargos.Value
                    });
                }

                return new ResultadoOperacionGenerica<List<Venta>>("Las ventas se han calculado correctamente.", ventas);
            }
            catch (Exception ex)
            {
                // Any exception, including one from the helper lookups, is returned inside the
                // result with the error flag set rather than rethrown, so callers must check the
                // result.
                return new ResultadoOperacionGenerica<List<Venta>>(true, "Las ventas no se han podido calcular.", ex);
            }
        }

        /// <summary>
        /// Works like the method above but through SQL, keyed additionally by price list. Its
        /// amounts go to Importe instead of ImporteProducto. Its extra rows share the Temporada
        /// label "Descuentos, recargos y señas", and a "Señas" row is added when incluirSenias is
        /// true.
        /// </summary>
        public ResultadoOperacionGenerica<List<Venta>> ObtenerVentasProducto(DateTime? fechaDesde, DateTime? fechaHasta, bool incluirSenias, int? idListaPrecio)
        {
            try
            {
                if (fechaHasta.HasValue)
                {
                    fechaHasta = fechaHasta.Value.DiaCompleto();
                }

                var dtosGenerales = GetDtosGenerales(fechaDesde, fechaHasta);
                var recargos = GetRecargos(fechaDesde, fechaHasta);

                List<Venta> ventas = null;

                // The using block disposes the connection once the query finishes, even if the
                // query throws.
                using (var conn = GlobalEntities.Connection)
                {
                    conn.Open();

                    // The inner query groups detail lines per product, document type, price list
                    // and invoice importeIva so the CASE can pick sign and VAT per group. Type 1
                    // on an invoice with VAT adds line VAT. Type 7 with VAT adds it and negates.
                    // Types 7, 8 and 9 otherwise negate. Every other type counts as is. The CASE
                    // branches are tested in order, so a type 7 with VAT never reaches the plain
                    // negation branch. The outer query re-sums those groups per product and price
                    // list and joins listaprecios for its name.
                    ventas = conn.Query<Venta>(@"select codigo, descripcion producto, temporada, sum(importe) importe, idListaprecio, lp.nombre lista
                    from
                    (select fd.idtipofactura, codigo, temporada, idListaprecio, p.descripcion, case 
                        when fd.idtipofactura = 1 and f.importeIva > 0 then sum(fd.total+fd.importeiva) 
                        when fd.idtipofactura = 7 and f.importeIva > 0 then sum(fd.total+fd.importeiva) * (-1)
                        when fd.idtipofactura in (7,8,9) then sum(fd.total) * (-1)
                    else sum(fd.total) end importe
                    from facturadetalle fd
                    inner join factura f on f.id = fd.idFactura
                    inner join producto p on p.id = fd.idproducto
                    where (@FechaDesde IS NULL OR fd.fecha >= @FechaDesde) and (@FechaHasta IS NULL OR fd.fecha <= @FechaHasta) and fd.descripcion not like '% - seña%'
                    and (@idListaPrecio IS NULL OR idListaPrecio = @idListaPrecio) and fd.idusuarioanulacion is null
                    group by codigo, p.descripcion, temporada, fd.idtipofactura, idListaprecio, f.importeIva) a
                    left join listaprecios lp on lp.id = idlistaprecio
                    group by codigo, descripcion, temporada, idListaprecio, lp.nombre", new { FechaDesde = fechaDesde, FechaHasta = fechaHasta, idListaPrecio = idListaPrecio == 0 ? null : idListaPrecio }).ToList();

                    conn.Close();
                }

                // Same positive-only rule and sign inversion as in the entity-based report,
                // written to Importe for these rows.
                if (dtosGenerales != null && dtosGenerales > 0)
                {
                    ventas.Add(new Venta()
                    {
                        Producto = "Descuentos generales",
                        EsProductoActivo = true,
                        Temporada = "Descuentos, recargos y señas",
                        Descuentos = dtosGenerales.Value,
                        Importe = dtosGenerales.Value * -1
                    });
                }

                if (recargos != null && recargos > 0)
                {
                    ventas.Add(new Venta()
                    {
                        Producto = "Recargos tarjetas",
                        EsProductoActivo = true,
                        Temporada = "Descuentos, recargos y señas",
                        Importe = recargos.Value
                    });
                }

                // GetSenias runs only when requested. Unlike discounts and surcharges, its row is
                // added for any non-null value, including 0 or a negative amount.
                if (incluirSenias)
                {
                    var senias = GetSenias(fechaDesde, fechaHasta);

                    if (senias != null)
                    {
                        ventas.Add(new Venta()
                        {
                            Producto = "Señas",
                            EsProductoActivo = true,
                            Temporada = "Descuentos, recargos y señas",
                            Importe = senias.Value
                        });
                    }
                }

                return new ResultadoOperacionGenerica<List<Venta>>("Las ventas se han calculado correctamente.", ventas);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<Venta>>(true, "Las ventas no se han podido calcular.", ex);
            }
        }

        /// <summary>
        /// Returns per-product quantity, amount, cost, stock and supplier name, optionally limited
        /// to one supplier. conFecha selects a query that also splits rows per day. act selects a
        /// third query that reads costoPromedio and takes precedence over conFecha. Extra rows
        /// carry Nombre "(Sin Proveedor)" and are appended whatever idProveedor is.
        /// </summary>
        public ResultadoOperacionGenerica<List<Venta>> ObtenerVentasProductoProveedor(DateTime? fechaDesde, DateTime? fechaHasta, bool incluirSenias, int? idProveedor, bool conFecha, bool act = false)
        {
            try
            {
                if (fechaHasta.HasValue)
                {
                    fechaHasta = fechaHasta.Value.DiaCompleto();
                }

                var dtosGenerales = GetDtosGenerales(fechaDesde, fechaHasta);
                var recargos = GetRecargos(fechaDesde, fechaHasta);

                List<Venta> ventas = null;

                using (var conn = GlobalEntities.Connection)
                {
                    conn.Open();

                    // Groups additionally by fechasinhora, which is returned as fechadate, so a
                    // product yields one row per day and supplier. Quantities of types 7, 8 and 9
                    // are negated like the amounts. Cost is averaged per inner group, and because
                    // the outer grouping includes costo, inner groups with different averages
                    // remain separate rows.
                    var sqlConFecha = @"select codigo, descripcion producto, temporada, sum(cantidad) cantidad, sum(importe) importe, nombre, fechasinhora fechadate, costo, stock
                        from
                        (select fd.idtipofactura, codigo, temporada, p.descripcion, case 
                          when fd.idtipofactura = 1 and f.importeIva > 0 then sum(fd.total+fd.importeiva) 
                          when fd.idtipofactura = 7 and f.importeIva > 0 then sum(fd.total+fd.importeiva) * (-1)
                          when fd.idtipofactura in (7,8,9) then sum(fd.total) * (-1)
                        else sum(fd.total) end importe, prov.nombre, 
                        case when fd.idtipofactura in (7,8,9) then sum(cantidad) * (-1) else sum(cantidad) end cantidad,
                        fechasinhora, avg(costo) costo, p.stock
                        from facturadetalle fd
                        inner join factura f on f.id = fd.idfactura 
                        inner join producto p on p.id = fd.idproducto
                        left join proveedor prov on prov.id = p.idproveedor
                        where (@FechaDesde IS NULL OR fd.fecha >= @FechaDesde) and (@FechaHasta IS NULL OR fd.fecha <= @FechaHasta) and fd.descripcion not like '% - seña%'
                        and (@IdProveedor IS NULL OR prov.id = @IdProveedor) and fd.idusuarioanulacion is null 
                        group by codigo, p.descripcion, temporada, fd.idtipofactura, prov.nombre, fechasinhora, p.stock, f.importeIva) a
                        group by codigo, descripcion, temporada, nombre, fechasinhora, costo, stock";

                    // Same sign and VAT rules as the per-day query, without fechasinhora, so each
                    // product yields one row per supplier, cost and stock over the whole range.
                    var sqlSinFecha = @"select codigo, descripcion producto, temporada, sum(cantidad) cantidad, sum(importe) importe, nombre, costo, stock
                        from
                        (select fd.idtipofactura, codigo, temporada, p.descripcion, case 
                            when fd.idtipofactura = 1 and f.importeIva > 0 then sum(fd.total+fd.importeiva) 
                            when fd.idtipofactura = 7 and f.importeIva > 0 then sum(fd.total+fd.importeiva) * (-1)
                            when fd.idtipofactura in (7,8,9) then sum(fd.total) * (-1)
                        else sum(fd.total) end importe, prov.nombre, 
                        case when fd.idtipofactura in (7,8,9) then sum(cantidad) * (-1) else sum(cantidad) end cantidad,
                        avg(costo) costo, p.stock
                        from facturadetalle fd
                        inner join factura f on f.id = fd.idFactura
                        inner join producto p on p.id = fd.idproducto
                        left join proveedor prov on prov.id = p.idproveedor
                        where (@FechaDesde IS NULL OR fd.fecha >= @FechaDesde) and (@FechaHasta IS NULL OR fd.fecha <= @FechaHasta) and fd.descripcion not like '% - seña%'
                        and (@IdProveedor IS NULL OR prov.id = @IdProveedor) and fd.idusuarioanulacion is null
                        group by codigo, p.descripcion, temporada, fd.idtipofactura, prov.nombre,p.stock, f.importeIva) a
                        group by codigo, descripcion, temporada, nombre, costo, stock";

                    // Takes costoPromedio straight from the row and groups by it instead of
                    // averaging costo. Unlike the other two queries, its where clause has no
                    // idusuarioanulacion condition.
                    var sqlActualizados = @"select codigo, descripcion producto, temporada, sum(cantidad) cantidad, sum(importe) importe, nombre, costo, stock
                        from
                        (select fd.idtipofactura, codigo, temporada, p.descripcion, case 
                            when fd.idtipofactura = 1 and f.importeIva > 0 then sum(fd.total+fd.importeiva) 
                            when fd.idtipofactura = 7 and f.importeIva > 0 then sum(fd.total+fd.importeiva) * (-1)
                            when fd.idtipofactura in (7,8,9) then sum(fd.total) * (-1)
                        else sum(fd.total) end importe, prov.nombre, 
                        case when fd.idtipofactura in (7,8,9) then sum(cantidad) * (-1) else sum(cantidad) end cantidad,
                        costoPromedio costo, p.stock
                        from facturadetalle fd
                        inner join factura f on f.id = fd.idFactura
                        inner join producto p on p.id = fd.idproducto
                        left join proveedor prov on prov.id = p.idproveedor
                        where (@FechaDesde IS NULL OR fd.fecha >= @FechaDesde) and (@FechaHasta IS NULL OR fd.fecha <= @FechaHasta) and fd.descripcion not like '% - seña%'
                        and (@IdProveedor IS NULL OR prov.id = @IdProveedor) 
                        group by codigo, p.descripcion, temporada, fd.idtipofactura, prov.nombre, costoPromedio, p.stock, f.importeIva) a
                        group by codigo, descripcion, temporada, nombre, costo, stock";

                    var sql = conFecha ? sqlConFecha : sqlSinFecha;

                    // When act is true the conFecha choice is discarded. For example, conFecha
                    // true with act true runs sqlActualizados with no per-day split.
                    sql = act ? sqlActualizados : sql;

                    // IdProveedor is passed as is, so only null disables the supplier filter;
                    // unlike the price list id above, 0 is not mapped to null. With the left join,
                    // products without a supplier appear only when the filter is off.
                    ventas = conn.Query<Venta>(sql, new { FechaDesde = fechaDesde, FechaHasta = fechaHasta, IdProveedor = idProveedor }).ToList();
                    conn.Close();
                }

                // Discounts are not split by supplier, so this row uses the fixed name "(Sin
                // Proveedor)" and keeps the same positive-only rule and negative Importe.
                if (dtosGenerales != null && dtosGenerales > 0)
                {
                    ventas.Add(new Venta()
                    {
                        Producto = "Descuentos generales",
                        EsProductoActivo = true,
                        Temporada = "Descuentos, recargos y señas",
                        Descuentos = dtosGenerales.Value,
                        Importe = dtosGenerales.Value * -1,
                        Nombre = "(Sin Proveedor)"
                    });
                }

                // Surcharges also carry "(Sin Proveedor)" and are added as a positive Importe when
                // greater than 0.
                if (recargos != null && recargos > 0)
                {
                    ventas.Add(new Venta()
                    {
                        Producto = "Recargos tarjetas",
                        EsProductoActivo = true,
                        Temporada = "Descuentos, recargos y señas",
                        Importe = recargos.Value,
                        Nombre = "(Sin Proveedor)"
                    });
                }

                // Deposits are read with the same adjusted dates and added for any non-null value,
                // labelled "(Sin Proveedor)" like the other summary rows.
                if (incluirSenias)
                {
                    var senias = GetSenias(fechaDesde, fechaHasta);

                    if (senias != null)
                    {
                        ventas.Add(new Venta()
                        {
                            Producto = "Señas",
                            EsProductoActivo = true,
                            Temporada = "Descuentos, recargos y señas",
                            Importe = senias.Value,
                            Nombre = "(Sin Proveedor)"
                        });
                    }
                }

                return new ResultadoOperacionGenerica<List<Venta>>("Las ventas se han calculado correctamente.", ventas);
            }
            catch (Exception ex)
            {
                // Failures anywhere, including in the SQL or in the helper lookups, come back
                // flagged in the result with the exception attached.
                return new ResultadoOperacionGenerica<List<Venta>>(true, "Las ventas no se han podido calcular.", ex);
            }
        }
        #endregion

    }
}
