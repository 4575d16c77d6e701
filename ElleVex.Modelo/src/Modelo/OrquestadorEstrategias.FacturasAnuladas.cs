using System;
using System.Collections.Generic;
using System.Linq;
using ElleVex.Entities;
using BaseLibrary;
using System.Data.Objects;

namespace ElleVex.Modelo
{
    /// <summary>
    /// Esta clase es para mantener todos los métodos que no pudieron moverse a sus repectivos objetos usando el patrón estrategias.
    /// </summary>
    public partial class OrquestadorEstrategias : OrquestadorBase
    {
        /// <summary>
        /// Se obtiene la cantidad vendida por producto en un rango de fechas.
        /// </summary>
        /// <param name="fechaDesde">La fecha desde.</param>
        /// <param name="fechaHasta">La fecha hasta, incluída.</param>
        /// <param name="incluirSenias">Si se deben incluir las señas en el informe o no.</param>
        /// <param name="codigo">El código del producto del cual desea obtenerse la cantidad de ventas. Si es null se obtienen todos.</param>
        /// <returns>ResultadoOperacionGenerica con la lista de ventas por producto.</returns>
        public ResultadoOperacionGenerica<List<Venta>> ObtenerVentasProductoUnidades(DateTime? fechaDesde, DateTime? fechaHasta, bool incluirSenias, string codigo = null)
        {
            // Any failure, including one while loading or grouping the details, is returned as an
            // error result rather than thrown, so callers must check the result instead of
            // catching.
            try
            {
                // Pushing the end date through DiaCompleto keeps the whole last day inside the
                // range. Without it a bare date would cut off sales made after the start of that
                // day.
                if (fechaHasta.HasValue)
                    fechaHasta = fechaHasta.Value.DiaCompleto();

                // Clients whose company name is in _facturasFicticias are collected once as ids,
                // so the detail query can exclude their invoices with a simple Contains over an
                // array instead of comparing names per row.
                int[] idClientesDescarte = ElleVex.Entities.GlobalEntities.Modelo.Cliente.Where(c => _facturasFicticias.Contains(c.razonSocial)).Select(c => c.id).ToArray();

                //La idea es obtener todos los FacturaDetalle entre dos fechas para luego armar la lista de ventas.
                IQueryable<FacturaDetalle> detalles = ElleVex.Entities.GlobalEntities.Modelo.FacturaDetalle.Include("Producto").Include("Producto.Categoria").Where(fd => fd.idUsuarioAnulacion == null &&
                                                                                                            FacturasYNCs.Contains(fd.idTipoFactura.Value) &&
                                                                                                            (fechaDesde == null || fd.fecha >= fechaDesde) &&
                                                                                                            (fechaHasta == null || fd.fecha <= fechaHasta) &&
                                                                                                            fd.Producto != null && //esto sigue poniéndose porque siempre agregaban a la suma 0 y el producto era null, así que siempre quedaban como productos (sin nombre)
                                                                                                            (fd.Factura.idCliente == null || !idClientesDescarte.Contains(fd.Factura.idCliente.Value))); //esto es para que no tenga en cuenta las operaciones de habilitación ni de inventario inicial o cualquier otra ficticia que se haya creado.
                // The filter matches any product name that contains the text, not only an exact
                // code, so a short value can return several products. A null or empty value leaves
                // every product in.
                if (!String.IsNullOrEmpty(codigo))
                    detalles = detalles.Where(d => d.nombreProducto.Contains(codigo));

                //Sumo (Facturas) y Resto (NCs) las cantidades vendidas para cada producto.
                List<Venta> ventas = detalles
                                .ToList()
                                .Where(fd => !fd.descripcion.Contains(" - SEÑA"))
                                .GroupBy(fd => fd.Producto) //SOLO PARA PRODUCTOS
                                .Select(g =>
                                    new Venta()
                                    {
                                        Codigo = g.Key.codigo,
                                        Producto = g.Key.descripcion,
                                        Unidades = (g.Where(fd => Facturas.Contains(fd.idTipoFactura.Value)).Any() ? g.Where(fd => Facturas.Contains(fd.idTipoFactura.Value)).Sum(fd => fd.cantidad) : Decimal.Zero) //las que son factura las sumo
                                                   - (g.Where(fd => NCs.Contains(fd.idTipoFactura.Value)).Any() ? g.Where(fd => NCs.Contains(fd.idTipoFactura.Value)).Sum(fd => fd.cantidad) : Decimal.Zero), //las que son NC las resto.
                                        EsProductoActivo = g.Key.idUsuarioAnula == null,
                                        Temporada = g.Key.temporada != null ? (g.Key.temporada == (int)EstacionAnio.Otoño_Invierno ? "Otoño - Invierno" : "Primavera - Verano") : "(sin temporada)",
                                        Anio = g.Key.anio ?? 0,
                                        Categoria = g.Key.Categoria != null ? g.Key.Categoria.descripcion : "(sin categoría)"
                                    }
                                ).ToList();

                // Deposit lines were dropped above by their " - SEÑA" text, so they reach the
                // result only through this single aggregated row, never mixed into a product's
                // units.
                if (incluirSenias)
                {
                    decimal? unidadesSenias = this.GetSeniasUnidades(fechaDesde, fechaHasta);
                    // When GetSeniasUnidades returns null no deposit row is added, so callers
                    // cannot rely on a "Señas" entry being present even with incluirSenias set.
                    if (unidadesSenias != null)
                        ventas.Add(new Venta() { Categoria = "Señas", EsProductoActivo = true, Producto = "Señas", Unidades = unidadesSenias.Value });
                }

                return new ResultadoOperacionGenerica<List<Venta>>("Las ventas se han calculado correctamente.", ventas);
            }
            catch (Exception e)
            {
                // The exception is passed along inside the result so the caller can still inspect
                // it.
                return new ResultadoOperacionGenerica<List<Venta>>(true, "Las ventas no se han podido calcular.", e);
            }
        }

        /// <summary>
        /// Se obtiene la cantidad de facturas anuladas desde una fecha dada.
        /// </summary>
        /// <param name="dias">Los días hacia atrás del día de hoy (no incluye el día de hoy en el conteo). P/e, si el día de hoy es 31/10, con 3 días para atrás, la primera fecha sería 28/10.</param>
        /// <returns>Un ResultadoOperacion con la cantidad de facturas anuladas en el rango de fechas en su propiedad Resultado.</returns>
        public ResultadoOperacion ObtenerCantidadFacturasAnuladas(int dias)
        {
            try
            {
                // The success result carries an empty message; only the count in Resultado matters
                // here.
                string mje = "";

                DateTime hoy = DateTime.Today;
                // The start date is today minus dias at midnight. For example, with today 31/10
                // and dias = 3 the range starts at 28/10 00:00. A negative dias moves the start
                // into the future.
                return new ResultadoOperacion(mje, this.ObtenerCantidadDeFacturasAnuladas(hoy.AddDays(dias * -1)));
            }
            catch (Exception e)
            {
                return new ResultadoOperacion(true, "No se pudo obtener la cantidad de facturas anuladas.", e);
            }
        }

        /// <summary>
        /// Se obtienen las facturas anuladas desde una fecha dada.
        /// </summary>
        /// <param name="dias">Los días hacia atrás del día de hoy (no incluye el día de hoy en el conteo). P/e, si el día de hoy es 31/10, con 3 días para atrás, la primera fecha sería 28/10.</param>
        /// <returns>Un ResultadoOperacion con la lista de facturas anuladas desde la fecha señalada en su propiedad Resultado. Esta ordenada de más nueva a más vieja (descendente) con respecto a la fecha de la factura - FC.new y FC.fecha son descartadas.</returns>
        public ResultadoOperacionGenerica<List<FacturaAnulada>> ObtenerFacturasAnuladas(int dias)
        {
            try
            {
                // The success result carries an empty message; the list goes in Resultado.
                string mje = "";

                DateTime hoy = DateTime.Today;
                // This uses the join with Usuario, so only invoices whose cancelling user exists
                // are listed. The count overload instead counts every cancelled invoice, so the
                // two figures can differ.
                return new ResultadoOperacionGenerica<List<FacturaAnulada>>(mje, this.ObtenerFacturasAnuladasConUsuario(hoy.AddDays(dias * -1)));
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<List<FacturaAnulada>>(true, "No se han podido obtener las facturas anuladas.", e);
            }
        }

        /// <summary>
        /// Obtiene la cantidad de facturas anuladas a partir de una fecha dada.
        /// </summary>
        /// <param name="fechaDesde">La fecha desde la cual se desea obtener la cantidad de facturas anuladas, incluída.</param>
        /// <returns>Un entero con la cantidad de facturas anuladas.</returns>
        private int ObtenerCantidadDeFacturasAnuladas(DateTime fechaDesde)
        {
            // The whole list is loaded and then counted in memory, so cost grows with the number
            // of cancelled invoices.
            return this.ObtenerFacturasAnuladas(fechaDesde).Count();
        }

        /// <summary>
        /// Obtiene las facturas anuladas a partir de una fecha dada.
        /// </summary>
        /// <param name="fechaDesde">La fecha desde la cual se desean obtener las facturas anuladas, incluída.</param>
        /// <returns>Las facturas anuladas a partir de una fecha dada.</returns>
        private List<Factura> ObtenerFacturasAnuladas(DateTime fechaDesde)
        {
            // An invoice counts as cancelled when fechaAnulacion is set, even if
            // idUsuarioAnulacion is not. The ordering here does not affect the count.
            return ElleVex.Entities.GlobalEntities.Modelo.Factura.Where(f => f.fechaAnulacion != null && f.fechaAnulacion >= fechaDesde).OrderByDescending(f => f.fecha).ToList();
        }

        /// <summary>
        /// Obtiene las facturas anuladas a partir de una fecha dada.
        /// </summary>
        /// <param name="fechaDesde">La fecha desde la cual se desean obtener las facturas anuladas, incluída.</param>
        /// <returns>Las facturas anuladas a partir de una fecha dada.</returns>
        private List<FacturaAnulada> ObtenerFacturasAnuladasConUsuario(DateTime fechaDesde)
        {
            ObjectSet<Factura> facturas = ElleVex.Entities.GlobalEntities.Modelo.Factura;
            ObjectSet<Usuario> usuarios = ElleVex.Entities.GlobalEntities.Modelo.Usuario;

            // The inner join drops invoices with no idUsuarioAnulacion or no matching user, even
            // if fechaAnulacion is set. Ordering is by invoice date, newest first, not by
            // cancellation date.
            return facturas
                   .Join(usuarios, f => f.idUsuarioAnulacion, u => u.id, (f, u) => new { f, u })
                   .Where(h => h.f.fechaAnulacion != null && h.f.fechaAnulacion >= fechaDesde)
                   .OrderByDescending(h => h.f.fecha)
                   .Select(h => new FacturaAnulada() { Factura = h.f, UsuarioAnula = h.u })
                   .ToList();
        }

        /// <summary>
        /// Obtiene la ganancia de todas las facturas, pero por defecto si se envía la fecha desde o hasta nulas, no las toma en cuenta.
        /// </summary>
        /// <param name="fechaDesde">La fecha desde bajo la cual se obtendrán los movimientos - incluída.</param>
        /// <param name="fechaHasta">La fecha hasta a la cual se obtendrán los movimientos - incluída.</param>
        /// <returns>Un decimal con la ganancia. No se aplican descuentos.</returns>
        public decimal ObtenerGananciaTotal(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            // The end date is widened to the full day so profit from the last day is included. A
            // null start or end leaves that side of the range open.
            if (fechaHasta.HasValue)
                fechaHasta = fechaHasta.Value.DiaCompleto();

            //La idea es obtener todos los FacturaDetalle entre dos fechas para luego armar la lista de ventas.
            IQueryable<FacturaDetalle> detalles = ElleVex.Entities.GlobalEntities.Modelo.FacturaDetalle.Where(fd => FacturasYNCs.Contains(fd.Factura.TipoFactura.id) &&
                                                                                                                             fd.Factura.fechaAnulacion == null &&
                                                                                                                             (fechaDesde == null || fd.Factura.fecha >= fechaDesde) &&
                                                                                                                             (fechaHasta == null || fd.Factura.fecha <= fechaHasta) &&
                                                                                                                             fd.Producto != null);

            // The invoice type is projected together with each detail so the Facturas/NCs split
            // below works on materialized data without lazy loading per row.
            var movs = detalles.Select(fd => new
            {
                TipoFactura = fd.Factura.TipoFactura,
                Detalle = fd
            }).ToList();

            // An empty range returns zero early so the subtraction below never runs on empty
            // sequences.
            if (movs.Count() == 0)
                return Decimal.Zero;

            //Sumo (Facturas) y Resto (NCs) las ganancias para cada producto.
            return (movs.Where(fd => Facturas.Contains(fd.TipoFactura.id)).Any() ? movs.Where(fd => Facturas.Contains(fd.TipoFactura.id) && fd.Detalle.ganancia != null).Sum(fd => fd.Detalle.ganancia.GetValueOrDefault()) : Decimal.Zero) //las que son factura las sumo
                   - (movs.Where(fd => NCs.Contains(fd.TipoFactura.id)).Any() ? movs.Where(fd => NCs.Contains(fd.TipoFactura.id) && fd.Detalle.ganancia != null).Sum(fd => fd.Detalle.ganancia.GetValueOrDefault()) : Decimal.Zero); //las que son NC las resto.
        }
    }
}
