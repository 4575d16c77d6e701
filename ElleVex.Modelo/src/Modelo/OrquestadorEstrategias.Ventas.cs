/*
 * Builds sales reports from invoices and credit notes over an optional date range, where a null
 * bound leaves that side open. Each method first passes fechaHasta through DiaCompleto and then
 * queries the shared GlobalEntities store: with raw SQL through Dapper in ObtenerVentasCantidad,
 * and with Entity Framework elsewhere. Documents whose type is in NCs are subtracted, and those in
 * Facturas are added. When incluirSenias is false, three of the methods append one extra undated
 * row holding the negated total from GetSenias. The methods that use ResultadoOperacionGenerica
 * turn an exception into a failure result instead of throwing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.EntityClient;
using System.Data.Objects;
using System.Data;
using System.Data.SqlClient;
using ElleVex.Entities;
using BaseLibrary;
using FiscalNET;
using System.Data.Objects.SqlClient;
using ElleVex.Entities.ValueObjects;
using System.Security.Principal;
using System.Data.Common;
using System.Net.Mail;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Dapper;

namespace ElleVex.Modelo
{
    #region Orquestadores
    #region OrquestadorEstrategias
    public partial class OrquestadorEstrategias : OrquestadorBase
    {
        /// <summary>
        /// Returns units and net amount per day, with one VentasVO per fechaSinHora plus an
        /// optional deposit row. Unlike the other methods, this one has no try/catch, so database
        /// errors reach the caller.
        /// </summary>
        public List<VentasVO>  ObtenerVentasCantidad(DateTime? fechaDesde, DateTime? fechaHasta, bool incluirSenias)
        {
            if (fechaHasta != null)
                fechaHasta = ((DateTime)fechaHasta).DiaCompleto();

            List<VentasVO> ventas = new List<VentasVO>();
            // The using block disposes the connection even if Query throws, so the explicit Close
            // only matters on success.
            using (IDbConnection db = GlobalEntities.Connection)
            {
                db.Open();
                // The inner query makes one row per document: max(f.total) takes the header total
                // once even though the join repeats it per detail line, and sum(cantidad) adds up
                // the lines. Types 7, 8 and 9 are negated before the outer sum per day. For
                // example, invoice type 1 with lines of 2 and 3 units and total 500, plus type 7
                // with 1 unit and total 100 on the same day, gives unidades 4 and importe 400.
                // Only lines with idproducto > 0 join, so a document with no such line is left out
                // entirely.
                ventas = db.Query<VentasVO>(@"select fechaSinHora fechaDate, sum(cantidad) unidades, sum(importe) importe
                from
                (select f.fecha, f.numero, f.fechaSinHora, f.idtipofactura, case when f.idtipofactura in (7,8,9) then sum(cantidad) * (-1) else sum(cantidad) end cantidad,
                case when f.idtipofactura in (7,8,9) then max(f.total) * (-1) else max(f.total) end importe
                from factura f 
                inner join facturadetalle fd on fd.idfactura = f.id
                where (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) and (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                and f.idusuarioanulacion is null and f.idtipofactura in (1,2,3,7,8,9) and fd.idproducto > 0
                group by f.fecha, f.numero, f.fechaSinHora, f.idtipofactura) a
                group by fechaSinHora", new
                { FechaDesde = fechaDesde, FechaHasta = fechaHasta }).ToList();
                db.Close();
            }

            if (incluirSenias == false)
            {
                // A null from GetSenias means nothing is appended. The added row sets only
                // Importe, so its date and unit fields keep their defaults.
                var senias = GetSenias(fechaDesde, fechaHasta);
                if (senias != null)
                    ventas.Add(new VentasVO { Importe = ((decimal)senias) * -1 });
            }

            return ventas;
        }

        /// <summary>
        /// Computes the net amount per day with Entity Framework. It filters on fechaAnulacion and
        /// the type lists rather than fixed ids, counts every document whether or not it has
        /// product lines, and leaves units unset.
        /// </summary>
        public ResultadoOperacionGenerica<List<Venta>> ObtenerVentas(DateTime? fechaDesde, DateTime? fechaHasta, bool incluirSenias)
        {
            try
            {
                if (fechaHasta != null)
                    fechaHasta = ((DateTime)fechaHasta).DiaCompleto();

                // ToList brings every matching invoice into memory before grouping. A null
                // fechaDesde or fechaHasta leaves that side of the range open.
                var fs = GlobalEntities.Modelo.Factura
                    .Include("TipoFactura").Where(f => f.fechaAnulacion == null && this.FacturasYNCs.Contains(f.TipoFactura.id)
                        && (fechaDesde == null || f.fecha >= fechaDesde) && (fechaHasta == null || f.fecha <= fechaHasta)).ToList();
                decimal sub = fs.Count();
                // Grouping and summing run in memory over the loaded list. The cast of
                // fechaSinHora assumes a value, so a null would throw and end in the failure
                // result. Example: on one day, invoices of 300 and 200 and a credit note of 50
                // give Importe 450.00.
                List<Venta> ventas = fs.GroupBy(f => new { f.fechaSinHora })
                   .Select(g =>
                       new Venta
                       {
                           FechaDate = ((DateTime)g.Key.fechaSinHora),
                           Fecha = (((DateTime)g.Key.fechaSinHora)).ToString(BaseUtil.FormatoFechaSinHora),
                           Importe = Math.Round(
                               (g.Where(d => this.Facturas.Contains(d.TipoFactura.id)).Any()
                               ? g.Where(d => this.Facturas.Contains(d.TipoFactura.id)).Sum(d => d.total) : 0) -
                               (g.Where(d => this.NCs.Contains(d.TipoFactura.id)).Any()
                               ? g.Where(d => this.NCs.Contains(d.TipoFactura.id)).Sum(d => d.total) : 0)
                               , 2)
                       }).ToList();
                decimal totalImporte = ventas.Sum(f => f.Importe);

                if (incluirSenias == false)
                {
                    var senias = GetSenias(fechaDesde, fechaHasta);
                    if (senias != null)
                        ventas.Add(new Venta { Importe = ((decimal)senias) * -1 });
                }

                // A success result carries the message and the list.
                return new ResultadoOperacionGenerica<List<Venta>>("Las ventas se han calculado correctamente.", ventas.ToList());
            }
            catch (Exception e)
            {
                // The true flag marks the result as failed and the exception travels inside it, so
                // callers must check the result rather than catch.
                return new ResultadoOperacionGenerica<List<Venta>>(true, "Las ventas no se han podido calcular.", e);
            }
        }

        /// <summary>
        /// Computes the net amount per selling user over the range, with no deposit adjustment. The
        /// inner join on idUsuarioVenta drops documents whose seller has no Usuario row.
        /// </summary>
        public ResultadoOperacionGenerica<List<Venta>> ObtenerVentasUsuario(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            try
            {
                if (fechaHasta != null)
                    fechaHasta = ((DateTime)fechaHasta).DiaCompleto();

                // Nothing is loaded until the final ToList, so the join, grouping and sums are all
                // translated to SQL. There a Sum over no rows yields null, and the Any() checks
                // keep each side at 0 instead of failing the decimal conversion.
                var ventas = GlobalEntities.Modelo.Factura
                           .Join(GlobalEntities.Modelo.Usuario, fd => fd.idUsuarioVenta, u => u.id,
                           (fd, u) => new { fd, u })
                           .Where(x => x.fd.fechaAnulacion == null
                              && this.FacturasYNCs.Contains(x.fd.TipoFactura.id)
                            && (fechaDesde == null || x.fd.fecha >= fechaDesde) && (fechaHasta == null || x.fd.fecha <= fechaHasta))
                            .GroupBy(dia => new { dia.u }, (dia) => dia.fd)
                        .Select(g =>
                            new Venta
                            {
                                Nombre = g.Key.u.nombre,
                                Importe = Math.Round(
                                    (g.Where(d => this.Facturas.Contains(d.TipoFactura.id)).Any()
                                  ? g.Where(d => this.Facturas.Contains(d.TipoFactura.id)).Sum(d => d.total) : 0) -
                                  (g.Where(d => this.NCs.Contains(d.TipoFactura.id)).Any()
                                  ? g.Where(d => this.NCs.Contains(d.TipoFactura.id)).Sum(d => d.total) : 0)
                                  , 2)
                            }).ToList();

                return new ResultadoOperacionGenerica<List<Venta>>("Las ventas se han calculado correctamente.", ventas.ToList());
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<List<Venta>>(true, "Las ventas no se han podido calcular.", e);
            }
        }

        /// <summary>
        /// One row per sold product line of the range with its selling user. Credit notes count
        /// negative in Importe; Unidades stay as sold and CodFactura tells the document type.
        /// </summary>
        public ResultadoOperacionGenerica<List<Venta>> ObtenerVentasCategorizadasEmpleado(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            try
            {
                if (fechaHasta != null)
                    fechaHasta = ((DateTime)fechaHasta).DiaCompleto();

                // ncs is read once into a local because it is used in the in-memory Select that
                // follows ToList.
                var ncs = this.NCs;
                // The filter and ordering by date run in SQL. After ToList, the formatting, the
                // "(sin categoría)" fallback and the sign change run in memory. Lines without a
                // Producto are excluded.
                List<Venta> ventas = GlobalEntities.Modelo.FacturaDetalle
                    .Join(GlobalEntities.Modelo.Usuario, fd => fd.Factura.idUsuarioVenta, u => u.id, (fd, u) => new { fd, u })
                    .Where(x => x.fd.Factura.fechaAnulacion == null
                        && this.FacturasYNCs.Contains(x.fd.Factura.TipoFactura.id)
                        && (fechaDesde == null || x.fd.Factura.fecha >= fechaDesde) && (fechaHasta == null || x.fd.Factura.fecha <= fechaHasta)
                        && x.fd.Producto != null)
                    .Select(x => new
                    {
                        x.fd.Factura.fecha,
                        x.u.nombre,
                        categoria = x.fd.Producto.Categoria.descripcion,
                        x.fd.Producto.codigo,
                        producto = x.fd.Producto.descripcion,
                        idTipoFactura = x.fd.Factura.TipoFactura.id,
                        codFactura = x.fd.Factura.TipoFactura.codigo,
                        x.fd.cantidad,
                        x.fd.total
                    })
                    .OrderBy(x => x.fecha)
                    .ToList()
                    .Select(x => new Venta
                    {
                        FechaDate = x.fecha,
                        Fecha = x.fecha.ToString(BaseUtil.FormatoFechaSinHora),
                        Nombre = x.nombre,
                        Categoria = x.categoria ?? "(sin categoría)",
                        Codigo = x.codigo,
                        Producto = x.producto,
                        CodFactura = x.codFactura,
                        Unidades = x.cantidad,
                        Importe = ncs.Contains(x.idTipoFactura) ? x.total * -1 : x.total
                    }).ToList();

                return new ResultadoOperacionGenerica<List<Venta>>("Las ventas se han calculado correctamente.", ventas);
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<List<Venta>>(true, "Las ventas no se han podido calcular.", e);
            }
        }

        /// <summary>
        /// Net amount per day and selling user (invoices minus credit notes). Without deposits,
        /// their total goes in as a negative row with no date, as in ObtenerVentas.
        /// </summary>
        public ResultadoOperacionGenerica<List<Venta>> ObtenerVentasDiaEmpleado(DateTime? fechaDesde, DateTime? fechaHasta, bool incluirSenias)
        {
            try
            {
                if (fechaHasta != null)
                    fechaHasta = ((DateTime)fechaHasta).DiaCompleto();

                // Facturas and NCs are copied to locals because they are read during the in-memory
                // grouping after ToList.
                var facturas = this.Facturas;
                var ncs = this.NCs;
                // Only date, seller, type id and total are fetched. Grouping by fecha.Date then
                // happens in memory, so documents at different times on the same day fall into one
                // group. Rows are ordered by day and then by seller name.
                List<Venta> ventas = GlobalEntities.Modelo.Factura
                    .Join(GlobalEntities.Modelo.Usuario, f => f.idUsuarioVenta, u => u.id, (f, u) => new { f, u })
                    .Where(x => x.f.fechaAnulacion == null
                        && this.FacturasYNCs.Contains(x.f.TipoFactura.id)
                        && (fechaDesde == null || x.f.fecha >= fechaDesde) && (fechaHasta == null || x.f.fecha <= fechaHasta))
                    .Select(x => new { x.f.fecha, x.u.nombre, idTipoFactura = x.f.TipoFactura.id, x.f.total })
                    .ToList()
                    .GroupBy(x => new { x.fecha.Date, x.nombre })
                    .OrderBy(g => g.Key.Date).ThenBy(g => g.Key.nombre)
                    .Select(g => new Venta
                    {
                        FechaDate = g.Key.Date,
                        Anio = g.Key.Date.Year,
                        Mes = g.Key.Date.Month,
                        Dia = g.Key.Date.Day,
                        Nombre = g.Key.nombre,
                        Importe = Math.Round(g.Where(d => facturas.Contains(d.idTipoFactura)).Sum(d => d.total)
                            - g.Where(d => ncs.Contains(d.idTipoFactura)).Sum(d => d.total), 2)
                    }).ToList();

                // The deposit row is added after sorting, so it always comes last, with default
                // date fields and no seller.
                if (incluirSenias == false)
                {
                    var senias = GetSenias(fechaDesde, fechaHasta);
                    if (senias != null)
                        ventas.Add(new Venta { Importe = ((decimal)senias) * -1 });
                }

                return new ResultadoOperacionGenerica<List<Venta>>("Las ventas se han calculado correctamente.", ventas);
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<List<Venta>>(true, "Las ventas no se han podido calcular.", e);
            }
        }

        /// <summary>
        /// The current month's documents, from the 1st to today, that carry a discount; descuento
        /// holds the document's discount.
        /// </summary>
        public ResultadoOperacionGenerica<List<FacturaVO>> ObtenerDescuentosRealizados()
        {
            try
            {
                // The range runs from the first of the current month to DateTime.Today, which is
                // passed unchanged rather than through DiaCompleto as the other methods do. What
                // ObtenerFacturasDto selects within that range is decided by that method.
                var facturas = new OrquestadorFacturacion().ObtenerFacturasDto(new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1), DateTime.Today);
                // Each returned FacturaVO is changed in place, with its descuento overwritten by
                // its TotalDto before the list is returned.
                facturas.ForEach(f => f.descuento = f.TotalDto);
                return new ResultadoOperacionGenerica<List<FacturaVO>>("Los descuentos se han obtenido correctamente.", facturas);
            }
            catch (Exception e)
            {
                // As in the sales methods, a failure comes back as a flagged result holding the
                // exception.
                return new ResultadoOperacionGenerica<List<FacturaVO>>(true, "Los descuentos no se han podido obtener.", e);
            }
        }
    }
    #endregion
    #endregion
}
