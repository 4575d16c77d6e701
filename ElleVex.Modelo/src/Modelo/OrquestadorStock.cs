namespace ElleVex.Modelo
{
    using BaseLibrary;
    using Dapper;
    using ElleVex.Entities;
    using ElleVex.Entities.ValueObjects;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Objects;
    using System.Linq;

    /// <summary>
    /// Stock movements. Each change of a product's stock is written as a StockProducto row with
    /// the stock before and after it, its type (TipoStockEnum) and where it came from (origen).
    /// Sales and supplier returns go through OrquestadorCompra, which splits them over the
    /// purchases they consume and records each part with DoIngresarStock.
    /// </summary>
    public class OrquestadorStock : OrquestadorBase
    {
        public OrquestadorStock()
        {
            this.Usuario = Global.Usuario;
        }

        #region Movimientos
        private StockProducto Registrar(Producto producto, decimal cantidad, decimal stockActual, TipoStockEnum tipo, string origen,
            Factura factura = null, decimal? costo = null, int orden = 0)
        {
            var movimiento = new StockProducto
            {
                fecha = DateTime.Now,
                Producto = producto,
                cantidad = cantidad,
                cantidadAnterior = producto.stock ?? 0,
                stockActual = stockActual,
                idTipoStock = (int)tipo,
                idUsuario = Usuario != null ? Usuario.id : 0,
                nombreUsuario = Usuario != null ? Usuario.nombreUsuario : string.Empty,
                origen = origen,
                anulado = false,
                Factura = factura,
                costo = costo,
                orden = orden
            };
            GlobalEntities.Modelo.AddToStockProducto(movimiento);
            return movimiento;
        }

        /// <summary>Ingreso and Control add to the stock, Disminucion and Venta take from it.</summary>
        private static decimal Aplicar(decimal stock, decimal cantidad, TipoStockEnum tipo)
        {
            return tipo == TipoStockEnum.Ingreso || tipo == TipoStockEnum.Control ? stock + cantidad : stock - cantidad;
        }

        private void Mover(Producto producto, decimal cantidad, TipoStockEnum tipo, string origen, Factura factura = null, decimal? costo = null, int orden = 0)
        {
            decimal stockActual = Aplicar(producto.stock ?? 0, cantidad, tipo);
            Registrar(producto, cantidad, stockActual, tipo, origen, factura, costo, orden);
            producto.stock = stockActual;
        }

        public void DoIngresarStock(FacturaDetalle fd, decimal cantidad, TipoStockEnum tipo, Factura factura, decimal? precioUnitario, int orden, string origen)
        {
            Mover(fd.Producto, cantidad, tipo, origen, factura, precioUnitario, orden);
        }

        public void DoIngresarStock(RemitoDetalle rd, decimal cantidad, TipoStockEnum tipo, decimal? precioUnitario, int orden, int? idFactura, string origen)
        {
            Factura factura = idFactura.HasValue ? GlobalEntities.Modelo.Factura.FirstOrDefault(f => f.id == idFactura.Value) : null;
            Mover(rd.Producto, cantidad, tipo, origen, factura, precioUnitario, orden);
        }

        public void DoIngresarStock(Producto producto, decimal cantidad, TipoStockEnum tipo, Factura factura, decimal? precioUnitario, int orden, string origen)
        {
            Mover(producto, cantidad, tipo, origen, factura, precioUnitario, orden);
        }

        public void IngresoStock(Producto producto, decimal cantidad, string origen, Factura factura)
        {
            Mover(producto, cantidad, TipoStockEnum.Ingreso, origen, factura, producto.costoPromedio);
            GlobalEntities.SaveChanges();
        }

        /// <summary>
        /// Purchased goods come in: the stock rises, the average cost takes the new price into
        /// account, and with actualizarPrecioVenta the sale price rises by the same proportion as
        /// the cost (with actualizarListas the list prices too), once per product: a product on
        /// several lines of the purchase takes the rise of its first line.
        /// </summary>
        public void IngresarStock(List<IngresoProductoVO> productos, DateTime? fecha, Proveedor proveedor, string origen, bool actualizarPrecioVenta, bool actualizarListas)
        {
            var preciosActualizados = new HashSet<Producto>();
            foreach (IngresoProductoVO ip in productos)
            {
                Producto producto = ip.Producto;
                decimal stock = Math.Max(producto.stock ?? 0, 0);
                decimal costoAnterior = producto.costoPromedio ?? 0;
                if (stock + ip.Cantidad > 0)
                    producto.costoPromedio = BaseUtil.Round((stock * costoAnterior + ip.Cantidad * ip.PrecioUnitario) / (stock + ip.Cantidad));

                if (costoAnterior > 0 && ip.PrecioUnitario > 0 && preciosActualizados.Add(producto))
                {
                    decimal factor = ip.PrecioUnitario / costoAnterior;
                    if (actualizarPrecioVenta && producto.precio.HasValue)
                        producto.precio = BaseUtil.Round(producto.precio.Value * factor);
                    if (actualizarListas)
                        foreach (var precioLista in Cache.GetListas().Select(l => Cache.GetPrecioLista(producto.id, l.id, true)).Where(p => p != null))
                            precioLista.precio = BaseUtil.Round(precioLista.precio * factor);
                }

                producto.ultFechaCompra = fecha ?? DateTime.Now;
                if (proveedor != null)
                    producto.Proveedor = proveedor;
                Mover(producto, ip.Cantidad, TipoStockEnum.Ingreso, origen, null, ip.PrecioUnitario);
            }
            GlobalEntities.SaveChanges();
        }

        /// <summary>Goods go back to the supplier (credit note) or a purchase is annulled.</summary>
        public void DescontarStock(List<IngresoProductoVO> productos, DateTime? fecha, Proveedor proveedor, string origen, bool actualizarPrecioVenta, bool actualizarListas)
        {
            foreach (IngresoProductoVO ip in productos)
            {
                Mover(ip.Producto, ip.Cantidad, TipoStockEnum.Disminucion, origen, null, ip.PrecioUnitario);
            }
            GlobalEntities.SaveChanges();
        }

        /// <summary>A delivered line leaves the stock, costed over the purchases it consumes.</summary>
        public ResultadoOperacion DescontarStock(RemitoDetalle rd, int? idFacturaARelacionar = null)
        {
            try
            {
                new OrquestadorCompra().AsentarDisminucionCompras(rd, rd.cantidad, idFacturaARelacionar);
                return new ResultadoOperacion("El stock se ha descontado correctamente.");
            }
            catch (Exception ex)
            {
                return new ResultadoOperacion(true, "No se ha podido descontar el stock.", ex);
            }
        }

        /// <summary>Records the item that left for another branch; the caller sets the new stock.</summary>
        public void AsentarDisminucionTransferenciaItem(Producto producto, decimal cantidad)
        {
            Registrar(producto, cantidad, (producto.stock ?? 0) - cantidad, TipoStockEnum.Disminucion, "Transferencia");
            GlobalEntities.SaveChanges();
        }

        public void AsentarDisminucionTransferenciaMercaderia(List<TransferenciaProdVO> transferencias)
        {
            foreach (var t in transferencias.Where(t => t.Producto != null))
            {
                Mover(t.Producto, t.cantidad, TipoStockEnum.Disminucion, "Transferencia");
            }
            GlobalEntities.SaveChanges();
        }

        /// <summary>
        /// Records a control that takes the stock to stockNuevo and returns it; the caller sets the
        /// product's stock.
        /// </summary>
        public StockProducto IngresarAumentoControlStock(Producto producto, decimal stockNuevo, string origen)
        {
            StockProducto movimiento = Registrar(producto, stockNuevo - (producto.stock ?? 0), stockNuevo, TipoStockEnum.Control, origen);
            GlobalEntities.SaveChanges();
            return movimiento;
        }

        /// <summary>
        /// Sets the stock to stockNuevo with a "Control Stock" movement whose cantidad is the stock
        /// counted, as the control report (SQL.InformeControlStockRFID) reads it against cantidadAnterior.
        /// </summary>
        public void ControlStock(Producto producto, decimal stockNuevo)
        {
            Registrar(producto, stockNuevo, stockNuevo, TipoStockEnum.Control, "Control Stock");
            producto.stock = stockNuevo;
            GlobalEntities.SaveChanges();
        }
        #endregion

        #region Mantenimiento
        /// <summary>
        /// Undoes the stock that the administrator loaded by hand: each product with such entries
        /// gets a control movement to its stock less their total, and its stock goes down by that total.
        /// </summary>
        public void ContrapartidaStock()
        {
            var ids = new List<int>();
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                conn.Open();
                foreach (var fila in conn.Query(SQL.StockContrapartida).ToList())
                {
                    decimal stock = (decimal)fila.stock;
                    decimal total = (decimal)fila.total;
                    decimal stockActual = stock - total;
                    conn.Execute(SQL.StockContrapartidaInsert, new { fecha = DateTime.Now, idproducto = (int)fila.idproducto, cantidad = stockActual, cantidadAnterior = stock, stockactual = stockActual });
                    conn.Execute(SQL.StockUpdateProducto, new { StockActual = stockActual, Id = (int)fila.idproducto });
                    ids.Add((int)fila.idproducto);
                }
            }
            // The products the model holds take the stock written here.
            GlobalEntities.Modelo.Refresh(RefreshMode.StoreWins, GlobalEntities.Modelo.Producto.Where(p => ids.Contains(p.id)).ToList());
        }

        /// <summary>
        /// Takes to zero the stock that is not positive: an empty stock always, a negative one
        /// only with conNegativos. With registrarMovimientos each change is recorded as a control
        /// movement; without it only the products are updated.
        /// </summary>
        public void EliminarStock(bool registrarMovimientos, bool conNegativos)
        {
            var productos = GlobalEntities.Modelo.Producto.Where(p => !p.stock.HasValue || (conNegativos && p.stock < 0)).ToList();
            foreach (var producto in productos)
            {
                if (registrarMovimientos)
                    Registrar(producto, 0, 0, TipoStockEnum.Control, "Control Stock");
                producto.stock = 0;
            }
            GlobalEntities.SaveChanges();
        }
        #endregion

        #region Consultas
        /// <summary>
        /// Active products below their minimum stock, or with no stock left when the minimum is
        /// not used.
        /// </summary>
        public ResultadoOperacionGenerica<List<Producto>> ListarFaltanteStock(bool usarStockMinimo)
        {
            try
            {
                var productos = Cache.GetProductos().Where(p => !p.idUsuarioAnula.HasValue && !p.esProductoPadre && p.stock.HasValue &&
                    (usarStockMinimo ? p.stock < (p.stockMinimo ?? 0) : p.stock <= 0)).OrderBy(p => p.codigo).ToList();
                return new ResultadoOperacionGenerica<List<Producto>>("Los productos en faltante se han obtenido correctamente.", productos);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<Producto>>(true, "No se han podido obtener los productos en faltante.", ex);
            }
        }

        /// <summary>Movements in the period; periodo is the period's text the report passes, not a product filter.</summary>
        public ResultadoOperacionGenerica<List<StockProducto>> ListarMovimientosStock(DateTime? fechaDesde, DateTime? fechaHasta, string periodo)
        {
            try
            {
                if (fechaHasta.HasValue)
                    fechaHasta = BaseUtil.DiaCompleto(fechaHasta.Value);
                var movimientos = GlobalEntities.Modelo.StockProducto.Include("Producto").Include("TipoStock").Where(s => !s.anulado &&
                        (!fechaDesde.HasValue || s.fecha >= fechaDesde.Value) && (!fechaHasta.HasValue || s.fecha <= fechaHasta.Value))
                    .OrderBy(s => s.fecha).ToList();
                return new ResultadoOperacionGenerica<List<StockProducto>>("Los movimientos de stock se han obtenido correctamente.", movimientos);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<StockProducto>>(true, "No se han podido obtener los movimientos de stock.", ex);
            }
        }

        /// <summary>Goods returned to suppliers: the lines of purchase credit notes.</summary>
        public IEnumerable<Venta> ObtenerDevolucionesProveedor(DateTime? fechaDesde, DateTime? fechaHasta, int? idProveedor)
        {
            if (fechaHasta.HasValue)
                fechaHasta = BaseUtil.DiaCompleto(fechaHasta.Value);
            return GlobalEntities.Modelo.Compra.Include("FacturaCompra.Proveedor").Include("Producto")
                .Where(c => c.FacturaCompra.TipoFactura.codigo.StartsWith("NC") &&
                    (!fechaDesde.HasValue || c.FacturaCompra.fecha >= fechaDesde.Value) && (!fechaHasta.HasValue || c.FacturaCompra.fecha <= fechaHasta.Value) &&
                    (!idProveedor.HasValue || idProveedor == 0 || c.FacturaCompra.Proveedor.id == idProveedor.Value))
                .ToList()
                .Select(c => new Venta
                {
                    FechaDate = c.FacturaCompra.fecha,
                    Nombre = c.FacturaCompra.Proveedor != null ? c.FacturaCompra.Proveedor.razonSocial : string.Empty,
                    Descripcion = c.Producto != null ? c.Producto.descripcion : string.Empty,
                    Cantidad = c.cantidad,
                    Importe = c.cantidad * c.precioUnitario
                })
                .OrderBy(v => v.FechaDate).ToList();
        }

        /// <summary>Delivery notes made out to the supplier, found by its business name.</summary>
        public IEnumerable<Venta> ObtenerRemitosDevolucionesProveedor(DateTime? fechaDesde, DateTime? fechaHasta, string razonSocial)
        {
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                return conn.Query<Venta>(@"SELECT r.fecha FechaDate, r.numero numero, c.razonSocial Nombre, p.descripcion Descripcion,
                        rd.cantidad Cantidad, rd.cantidad * COALESCE(p.costoPromedio, 0) Importe
                        FROM remitodetalle rd
                        INNER JOIN remito r ON r.id = rd.idRemito
                        INNER JOIN cliente c ON c.id = r.idCliente
                        INNER JOIN producto p ON p.id = rd.idproducto
                        WHERE r.fechaAnulado IS NULL AND (@razonSocial IS NULL OR c.razonSocial = @razonSocial)
                        AND (@fechaDesde IS NULL OR r.fecha >= @fechaDesde) AND (@fechaHasta IS NULL OR r.fecha <= @fechaHasta)
                        ORDER BY r.fecha",
                    new { razonSocial, fechaDesde, fechaHasta = fechaHasta.HasValue ? BaseUtil.DiaCompleto(fechaHasta.Value) : fechaHasta }).ToList();
            }
        }

        /// <summary>Each product's stock as the last movement up to that day left it.</summary>
        public List<ProductoVO> ObtenerStockAFecha(DateTime? fecha)
        {
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                return conn.Query<ProductoVO>(@"SELECT p.id, p.codigo, p.descripcion, s.stockactual stock
                        FROM producto p
                        INNER JOIN stock s ON s.idproducto = p.id
                        WHERE s.anulado = 0 AND s.id = (SELECT MAX(s2.id) FROM stock s2 WHERE s2.idproducto = p.id AND s2.anulado = 0
                            AND (@fecha IS NULL OR s2.fecha <= @fecha))
                        ORDER BY p.codigo",
                    new { fecha = fecha.HasValue ? BaseUtil.DiaCompleto(fecha.Value) : fecha }).ToList();
            }
        }

        /// <summary>Products whose stock came down to zero or less in the period.</summary>
        public List<ProductoVO> ObtenerStockProductosCero(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                return conn.Query<ProductoVO>(@"SELECT DISTINCT p.id, p.codigo, p.descripcion, p.stock
                        FROM producto p
                        INNER JOIN stock s ON s.idproducto = p.id
                        WHERE s.anulado = 0 AND s.stockactual <= 0 AND p.idusuarioanula IS NULL
                        AND (@fechaDesde IS NULL OR s.fecha >= @fechaDesde) AND (@fechaHasta IS NULL OR s.fecha <= @fechaHasta)
                        ORDER BY p.codigo",
                    new { fechaDesde, fechaHasta = fechaHasta.HasValue ? BaseUtil.DiaCompleto(fechaHasta.Value) : fechaHasta }).ToList();
            }
        }

        /// <summary>Products in stock that sold nothing in the period.</summary>
        public List<ProductoVO> ObtenerStockProductosSinRotacion(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                return conn.Query<ProductoVO>(@"SELECT p.id, p.codigo, p.descripcion, p.stock
                        FROM producto p
                        WHERE p.idusuarioanula IS NULL AND p.esProductoPadre = 0 AND p.stock > 0
                        AND NOT EXISTS (SELECT * FROM facturadetalle fd INNER JOIN factura f ON f.id = fd.idfactura
                            WHERE fd.idproducto = p.id AND f.fechaAnulacion IS NULL
                            AND (@fechaDesde IS NULL OR f.fecha >= @fechaDesde) AND (@fechaHasta IS NULL OR f.fecha <= @fechaHasta))
                        ORDER BY p.codigo",
                    new { fechaDesde, fechaHasta = fechaHasta.HasValue ? BaseUtil.DiaCompleto(fechaHasta.Value) : fechaHasta }).ToList();
            }
        }
        #endregion
    }
}
