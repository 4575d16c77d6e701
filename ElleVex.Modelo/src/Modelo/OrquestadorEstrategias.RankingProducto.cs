/*
 * Builds two sales reports over an optional date range: one with per-product rows grouped by
 * product, day and origin, and one with per-category totals. Both stretch the upper date with
 * BaseUtil.DiaCompleto and fetch general discounts and card surcharges for the same range. They
 * then append synthetic rows for those, and for señas when asked, after the real rows. The first
 * method sums lines in memory through the entity model, and the second runs a Dapper SQL query and
 * regroups its rows. Any exception is caught and returned as an error result instead of being
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseLibrary;
using ElleVex.Entities;
using Dapper;

namespace ElleVex.Modelo
{
    public partial class OrquestadorEstrategias : OrquestadorBase
    {
        /// <summary>
        /// Returns one Venta per product, calendar day and origin, netting lines whose type is in
        /// Facturas against lines whose type is in NCs. Only lines whose type is in FacturasYNCs
        /// are fetched.
        /// </summary>
        public ResultadoOperacionGenerica<List<Venta>> ObtenerVentasProductoSinAgrupar(DateTime? fechaDesde, DateTime? fechaHasta, bool incluirSenias)
        {
            try
            {
                // The stretched upper bound is used by the query and by the discount, surcharge
                // and seña lookups below, so all of them cover the same range.
                if (fechaHasta.HasValue)
                    fechaHasta = BaseUtil.DiaCompleto(fechaHasta.Value);

                var descuentosGenerales = GetDtosGenerales(fechaDesde, fechaHasta);

                var recargos = GetRecargos(fechaDesde, fechaHasta);

                // Only the database-side filters run in SQL. The " - SEÑA" exclusion runs in
                // memory after ToList, is case-sensitive, and keeps lines with a null descripcion.
                var facturasDetalles = GlobalEntities.Modelo.FacturaDetalle.Include("Producto").Include("Producto.Talle")
                   .Include("Producto.Color").Include("Producto.Categoria").Include("Producto.Proveedor")
                   .Where(fd => fd.idUsuarioAnulacion == null
                                && fd.idTipoFactura != null && fd.fecha != null && fd.origen != null
                                && FacturasYNCs.Contains(fd.idTipoFactura.Value)
                                && (fechaDesde == null || fd.fecha >= fechaDesde) && (fechaHasta == null || fd.fecha <= fechaHasta) && fd.Producto != null)
                    .ToList()
                    .Where(fd => fd.descripcion == null || !fd.descripcion.Contains(" - SEÑA"))
                    .GroupBy(fd => new { fd.Producto, Fecha = fd.fecha.Value.Date, fd.origen })
                    .Select(g =>
                    {
                        // The group key holds the Producto entity itself, so rows are split by
                        // that instance and also by day and origin.
                        var item = new Venta { Codigo = g.Key.Producto.codigo, Producto = g.Key.Producto.descripcion };

                        // Totals of Facturas-type lines minus totals of NCs-type lines, with an
                        // empty side counted as zero. Example: Facturas lines of 100 and 40 and
                        // one NCs line of 30 give an Importe of 110.
                        item.Importe = (g.Where(fd => Facturas.Contains(fd.idTipoFactura.Value)).Any() ? g.Where(fd => Facturas.Contains(fd.idTipoFactura.Value)).Sum(fd => fd.total) : decimal.Zero) -
                            (g.Where(fd => NCs.Contains(fd.idTipoFactura.Value)).Any() ? g.Where(fd => NCs.Contains(fd.idTipoFactura.Value)).Sum(fd => fd.total) : decimal.Zero);
                        item.Descuentos = (g.Where(d => Facturas.Contains(d.idTipoFactura.Value)).Any() ? g.Where(d => Facturas.Contains(d.idTipoFactura.Value)).Sum(d => d.descuento) : 0) -
                            (g.Where(d => NCs.Contains(d.idTipoFactura.Value)).Any() ? g.Where(d => NCs.Contains(d.idTipoFactura.Value)).Sum(d => d.descuento) : 0);

                        // A product counts as active while it has no idUsuarioAnula.
                        item.EsProductoActivo = !g.Key.Producto.idUsuarioAnula.HasValue;
                        // A temporada of 1 maps to Otoño - Invierno, any other value maps to
                        // Primavera - Verano, and null maps to (sin temporada).
                        item.Temporada = g.Key.Producto.temporada.HasValue ? (g.Key.Producto.temporada.Value == 1 ? "Otoño - Invierno" : "Primavera - Verano") : "(sin temporada)";
                        // A product without anio reports 0.
                        item.Anio = g.Key.Producto.anio.GetValueOrDefault();
                        item.Cantidad = (g.Where(fd => Facturas.Contains(fd.idTipoFactura.Value)).Any() ? g.Where(fd => Facturas.Contains(fd.idTipoFactura.Value)).Sum(fd => fd.cantidad) : decimal.Zero) -
                            (g.Where(fd => NCs.Contains(fd.idTipoFactura.Value)).Any() ? g.Where(fd => NCs.Contains(fd.idTipoFactura.Value)).Sum(fd => fd.cantidad) : decimal.Zero);
                        // The day is formatted as text, so callers that sort by Fecha sort
                        // strings.
                        item.Fecha = g.Key.Fecha.ToString(BaseUtil.FormatoFechaSinHora);
                        item.Origen = g.Key.origen;
                        item.Talle = g.Key.Producto.Talle != null ? g.Key.Producto.Talle.descripcion : string.Empty;
                        item.Color = g.Key.Producto.Color != null ? g.Key.Producto.Color.descripcion : string.Empty;
                        // importeIva.Value is read on every matching line, so a null VAT on any of
                        // them throws and the whole call returns the error result.
                        item.ImporteIVA = (g.Where(fd => Facturas.Contains(fd.idTipoFactura.Value)).Any() ? g.Where(fd => Facturas.Contains(fd.idTipoFactura.Value)).Sum(fd => fd.importeIva.Value) : decimal.Zero) -
                            (g.Where(fd => NCs.Contains(fd.idTipoFactura.Value)).Any() ? g.Where(fd => NCs.Contains(fd.idTipoFactura.Value)).Sum(fd => fd.importeIva.Value) : decimal.Zero);
                        // The type comes only from the first line of the group, so a group that
                        // mixes invoices and credit notes reports a single type.
                        item.IdTipoFactura = g.First().idTipoFactura.Value;
                        // Lines with a null costo are skipped by the nullable Sum. A side whose
                        // costs are all null counts as zero.
                        item.costo = (g.Where(fd => Facturas.Contains(fd.idTipoFactura.Value)).Any() ? g.Where(fd => Facturas.Contains(fd.idTipoFactura.Value)).Sum(fd => fd.costo).GetValueOrDefault() : decimal.Zero) -
                            (g.Where(fd => NCs.Contains(fd.idTipoFactura.Value)).Any() ? g.Where(fd => NCs.Contains(fd.idTipoFactura.Value)).Sum(fd => fd.costo).GetValueOrDefault() : decimal.Zero);

                        item.Categoria = g.Key.Producto.Categoria != null ? g.Key.Producto.Categoria.descripcion : "(Sin categoría)";
                        item.Proveedor = g.Key.Producto.Proveedor != null ? g.Key.Producto.Proveedor.nombre : "(Sin proveedor)";

                        return item;
                    }).ToList();

                // Only positive discounts are added. The row carries the amount in Descuentos and
                // its negation in Importe, so 500 becomes Descuentos 500 and Importe -500.
                if (descuentosGenerales != null && descuentosGenerales > 0)
                {
                    var descuentos = new Venta { Producto = "Descuentos generales", EsProductoActivo = true, Temporada = "(sin temporada)", Descuentos = descuentosGenerales.Value, Importe = -descuentosGenerales.Value };
                    facturasDetalles.Add(descuentos);
                }

                // Positive card surcharges are added as a positive Importe row with no product
                // data.
                if (recargos.HasValue && recargos > 0)
                {
                    var recargosTarjetas = new Venta { Producto = "Recargos tarjetas", EsProductoActivo = true, Temporada = "(sin temporada)", Importe = recargos.Value };
                    facturasDetalles.Add(recargosTarjetas);
                }

                // Seña rows are added only on request, and only when GetSenias returns a value.
                if (incluirSenias)
                {
                    var senias = GetSenias(fechaDesde, fechaHasta);
                    var sen = GetSeniasUnidades(fechaDesde, fechaHasta);
                    if (senias.HasValue)
                    {
                        var seniias = new Venta { Producto = "Señas", EsProductoActivo = true, Temporada = "(sin temporada)", Importe = senias.Value, Cantidad = sen.Value };
                        facturasDetalles.Add(seniias);
                    }
                }

                // Success result carrying the combined list, with real rows first and synthetic
                // rows after them.
                return new ResultadoOperacionGenerica<List<Venta>>("Las ventas se han calculado correctamente.", facturasDetalles);
            }
            catch (Exception ex)
            {
                // The true flag together with the exception marks the result as failed. No partial
                // list is returned.
                return new ResultadoOperacionGenerica<List<Venta>>(true, "Las ventas no se han podido calcular.", ex);
            }
        }

        /// <summary>
        /// Returns one Venta per category with net Importe and Unidades, sorted by Importe
        /// descending, followed by the synthetic discount, surcharge and seña rows.
        /// </summary>
        public ResultadoOperacionGenerica<List<Venta>> ObtenerRankingProductoCategoria(DateTime? fechaDesde, DateTime? fechaHasta, bool incluirSenias)
        {
            try
            {
                if (fechaHasta.HasValue)
                    fechaHasta = BaseUtil.DiaCompleto(fechaHasta.Value);

                var descuentosGenerales = GetDtosGenerales(fechaDesde, fechaHasta);

                var recargos = GetRecargos(fechaDesde, fechaHasta);

                IEnumerable<Venta> ventas;
                // The connection is disposed when the using block ends, even if Query throws.
                using (var cnn = GlobalEntities.Connection)
                {
                    cnn.Open();
                    // Types 7, 8 and 9 are negated, so they subtract from their category. Types 1
                    // and 7 add the line VAT when the parent invoice carries VAT. Example: a type
                    // 1 invoice with total 100 and VAT 21, plus a type 8 line of 50, gives a
                    // category Importe of 121 - 50 = 71. The inner query groups by the invoice's
                    // importeIva value so that this case can be decided per group, and the outer
                    // query folds the groups back into one row per category. Both bounds are
                    // included, and a missing bound leaves that side open.
                    ventas = cnn.Query<Venta>(@"select categoria, sum(importe) importe, sum(unidades) unidades
                        from
                        (select fd.idtipofactura, c.descripcion categoria, 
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
                        group by c.descripcion, fd.idtipofactura, f.importeIva) a
                        group by categoria
                        order by importe desc",
                       new { FechaDesde = fechaDesde, FechaHasta = fechaHasta }).ToList();
                    cnn.Close();
                }

                // Dapper fills Categoria, Importe and Unidades from the categoria, importe and
                // unidades columns by matching names without regard to case.
                var facturasDetalles = ventas.ToList();

                // Regroups by Categoria in memory and keeps only Categoria, Unidades and Importe,
                // then sorts by Importe again.
                facturasDetalles = facturasDetalles.GroupBy(v => v.Categoria).Select(g =>
                    new Venta
                    {
                        Categoria = g.Key,
                        Unidades = g.Sum(vi => vi.Unidades),
                        Importe = g.Sum(vi => vi.Importe)
                    }
                ).OrderByDescending(v => v.Importe).ToList();

                // These rows are appended after the sort, so they always come last whatever their
                // amounts. Their own Categoria labels keep them apart from real categories.
                if (descuentosGenerales != null && descuentosGenerales > 0)
                {
                    var descuentos = new Venta { Producto = "Descuentos generales", Categoria = "(descuentos sin categoría)", Descuentos = descuentosGenerales.Value, Importe = -descuentosGenerales.Value };
                    facturasDetalles.Add(descuentos);
                }

                if (recargos.HasValue && recargos > 0)
                {
                    var recargosTarjetas = new Venta { Producto = "Recargos tarjetas", Categoria = "(recargos sin categoría)", Importe = recargos.Value };
                    facturasDetalles.Add(recargosTarjetas);
                }

                if (incluirSenias)
                {
                    var senias = GetSenias(fechaDesde, fechaHasta);
                    var sen = GetSeniasUnidades(fechaDesde, fechaHasta);
                    if (senias.HasValue)
                    {
                        // A null unit count from GetSeniasUnidades becomes 0 here instead of
                        // throwing.
                        var seniias = new Venta { Producto = "Señas", EsProductoActivo = true, Categoria = "(señas)", Importe = senias.Value, Unidades = sen.HasValue ? sen.Value : 0.00M };
                        facturasDetalles.Add(seniias);
                    }
                }

                // Returns the category list with the synthetic rows at the end.
                return new ResultadoOperacionGenerica<List<Venta>>("Las ventas se han calculado correctamente.", facturasDetalles);
            }
            catch (Exception ex)
            {
                // Same failure shape as the per-product report, so callers can handle both reports
                // alike.
                return new ResultadoOperacionGenerica<List<Venta>>(true, "Las ventas no se han podido calcular.", ex);
            }
        }
    }
}
