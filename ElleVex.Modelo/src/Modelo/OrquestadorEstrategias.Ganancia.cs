/*
 * Builds a per-product profit report from invoice detail lines, optionally limited to a date
 * range. Lines are kept only if their invoice is not cancelled, its type is in FacturasYNCs, they
 * have a product and their description lacks " - SEÑA". They are then grouped by product name and
 * description. In each group, Total, Costos and Ganancia are sums over Facturas-type lines minus
 * sums over NCs-type lines, while Subtotal and Descuentos add every line in the group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVex.Entities;
using ElleVex;
using ElleVex.Entities.ValueObjects;
using System.Runtime.CompilerServices;
using BaseLibrary;

namespace ElleVex.Modelo
{
    public partial class OrquestadorEstrategias : OrquestadorBase
    {
        ///Estrategia para obtener el informe de ganancia
        public List<GananciaVO> ObtenerGanancia(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            // fechaHasta goes through BaseUtil.DiaCompleto before it becomes the inclusive upper
            // bound; a null bound stays null, so the range is open on that side.
            if (fechaHasta.HasValue)
                fechaHasta = BaseUtil.DiaCompleto(fechaHasta.Value);
            // Each Any() guard yields 0 when a group has no lines of that type, so the subtraction
            // never uses an empty sum. Costos and Ganancia count only lines whose value is set,
            // with ?? 0 as fallback. Example: invoice totals 100 and 50 plus a credit note of 30
            // give Total 120.
            var qry = GlobalEntities.Modelo.FacturaDetalle.Include("Factura").Include("Factura.TipoFactura").Where(fd => fd.Factura.fechaAnulacion == null &&
                                                        (fechaDesde == null || fd.Factura.fecha >= fechaDesde) && (fechaHasta == null || fd.Factura.fecha <= fechaHasta)
                                                       && FacturasYNCs.Contains(fd.Factura.TipoFactura.id) && !fd.descripcion.Contains(" - SEÑA") && fd.Producto != null).Select(fd => new { Detalle = fd, IdTipoFactura = fd.Factura.TipoFactura.id, fd.Factura, fd.Producto }).OrderBy(fd => fd.Factura.fechaSinHora).ThenBy(fd => fd.Producto.descripcion).GroupBy(fd => new { fd.Detalle.nombreProducto, descripcion = fd.Detalle.descripcion }
                                                       ).Select(
                                                           g => new GananciaVO()
                                                           {
                                                               Codigo = g.Key.nombreProducto,
                                                               Producto = g.Key.descripcion,
                                                               Subtotal = g.Sum(s => s.Detalle.cantidad * s.Detalle.precio),
                                                               Descuentos = g.Sum(s => s.Detalle.descuento),
                                                               Total = ((from fd in g where Facturas.Contains(fd.Factura.TipoFactura.id) select fd).Any() ? (from fd in g where Facturas.Contains(fd.Factura.TipoFactura.id) select fd).Sum(fd => fd.Detalle.total) : 0) - ((from fd in g where NCs.Contains(fd.Factura.TipoFactura.id) select fd).Any() ? (from fd in g where NCs.Contains(fd.Factura.TipoFactura.id) select fd).Sum(fd => fd.Detalle.total) : 0),
                                                               Costos = ((from fd in g where Facturas.Contains(fd.Factura.TipoFactura.id) select fd).Any() ? (from fd in g where Facturas.Contains(fd.Factura.TipoFactura.id) && fd.Detalle.costo.HasValue select fd).Sum(fd => fd.Detalle.costo) ?? 0 : 0) - ((from fd in g where NCs.Contains(fd.Factura.TipoFactura.id) select fd).Any() ? (from fd in g where NCs.Contains(fd.Factura.TipoFactura.id) && fd.Detalle.costo.HasValue select fd).Sum(fd => fd.Detalle.costo) ?? 0 : 0),
                                                               Ganancia = ((from fd in g where Facturas.Contains(fd.Factura.TipoFactura.id) select fd).Any() ? (from fd in g where Facturas.Contains(fd.Factura.TipoFactura.id) && fd.Detalle.ganancia.HasValue select fd).Sum(fd => fd.Detalle.ganancia) ?? 0 : 0) - ((from fd in g where NCs.Contains(fd.Factura.TipoFactura.id) select fd).Any() ? (from fd in g where NCs.Contains(fd.Factura.TipoFactura.id) && fd.Detalle.ganancia.HasValue select fd).Sum(fd => fd.Detalle.ganancia) ?? 0 : 0)
                                                           });

            // The query is only built above and runs here, when ToList enumerates it.
            return qry.ToList();
        }



    }
}
