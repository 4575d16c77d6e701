/*
 * Stores and reads orders and their detail lines in two tables, Pedido and PedidoDetalle, through
 * Dapper on connections from GlobalEntities. Most public methods call a private query and, on a
 * DbException, create both tables and run the query once more, so the first use on an empty
 * database builds the schema. Orders are classed by two flags: emitido separates received from
 * placed orders, and borrado marks soft-deleted ones. Detail lines are joined in memory with
 * products from OrquestadorProductos to build view objects for display and invoicing. Order
 * numbers come from the "nroPedido" setting kept by OrquestadorParametros.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Modelo.Entities;
using ElleVex.Modelo.Entities.ValueObjects;
using Dapper;

namespace ElleVex.Modelo
{
    public class OrquestadorPedidos : OrquestadorBase
    {
        /// <summary>
        /// The user is captured once, when the object is built; AgregarPedido reads Usuario.id, so
        /// a null global user makes it throw.
        /// </summary>
        public OrquestadorPedidos()
        {
            Usuario = Global.Usuario;
        }

        /// <summary>
        /// Fills in the creator, inserts the header to get its identity, then inserts the lines
        /// under that id and returns the same instance with id set.
        /// </summary>
        public Pedido AgregarPedido(Pedido pedido, IEnumerable<PedidoDetalle> productosPedido)
        {
            try
            {
                pedido.idUsuarioCreacion = Usuario.id;
                pedido.id = AddPedido(pedido);
                AddProductosPedido(productosPedido, pedido.id);
                return pedido;
            }
            catch (DbException)
            {
                // Creates both tables and repeats the whole sequence; a DbException thrown by the
                // retry is not caught here.
                CrearTabla();
                pedido.id = AddPedido(pedido);
                AddProductosPedido(productosPedido, pedido.id);
                return pedido;
            }
        }

        /// <summary>
        /// Returns every row, deleted ones included; the flag-based views below filter this result
        /// in memory.
        /// </summary>
        public IEnumerable<Pedido> ObtenerPedidos()
        {
            try
            {
                return GetPedidos();
            }
            catch (DbException)
            {
                CrearTabla();
                return GetPedidos();
            }
        }

        public IEnumerable<Pedido> ObtenerPedidosRecibidos()
        {
            // Received means not emitido and not borrado.
            var recibidos = ObtenerPedidos().Where(c => !c.emitido && !c.borrado);
            // The result is materialized with ToList, so callers get a list that is empty rather
            // than null when nothing matches.
            return !recibidos.Any() ? new List<Pedido>() : recibidos.ToList();
        }

        public IEnumerable<Pedido> ObtenerPedidosRealizados()
        {
            // Placed orders are those with emitido set that are not deleted.
            var recibidos = ObtenerPedidos().Where(c => c.emitido && !c.borrado);
            return !recibidos.Any() ? new List<Pedido>() : recibidos.ToList();
        }
   
        public IEnumerable<Pedido> ObtenerPedidosBorrados()
        {
            // Deleted orders are returned whatever their emitido flag is.
            var recibidos = ObtenerPedidos().Where(c => c.borrado);
            return !recibidos.Any() ? new List<Pedido>() : recibidos.ToList();
        }

        public IEnumerable<Pedido> ObtenerPedidosRecibidosByFiltros(PedidoVO filtro)
        {
            try
            {
                return GetPedidosRecibidosByFiltros(filtro);
            }
            catch (DbException)
            {
                CrearTabla();
                return GetPedidosRecibidosByFiltros(filtro);
            }
        }

        public IEnumerable<Pedido> ObtenerPedidosRealizadosByFiltros(PedidoVO filtro)
        {
            try
            {
                return GetPedidosRealizadosByFiltros(filtro);
            }
            catch (DbException)
            {
                CrearTabla();
                return GetPedidosRealizadosByFiltros(filtro);
            }
        }

        /// <summary>
        /// Filters deleted orders in memory by number substring and by date range only; there is no
        /// client or supplier filter here.
        /// </summary>
        public IEnumerable<Pedido> ObtenerPedidosBorradosByFiltros(PedidoVO filtro)
        {
            var borrados = ObtenerPedidos().Where(p => p.borrado).AsQueryable();
            if (!borrados.Any())
            {
                return new List<Pedido>().AsQueryable();
            }

            if (!string.IsNullOrEmpty(filtro.numero))
            {
                borrados = borrados.Where(p => p.numero.Contains(filtro.numero));
            }

            // The range is applied only when fechaDesde is set, and then both bounds are used with
            // only the date part compared. fechaHasta is not checked for DateTime.MinValue, so
            // with only fechaDesde set, no order dated after DateTime.MinValue passes.
            if (filtro.fechaDesde != DateTime.MinValue)
            {
                List<Pedido> pedidos = new List<Pedido>();
                foreach (var p in borrados)
                {
                    if (p.fecha.Date >= filtro.fechaDesde.Date)
                    {
                        if (p.fecha.Date <= filtro.fechaHasta.Date)
                        {
                            pedidos.Add(p);
                        }
                    }
                }

                borrados = pedidos.AsQueryable();
            }

            return borrados;
        }

        /// <summary>
        /// Soft delete: the row stays and only borrado is set, so the order then appears only in
        /// the deleted views. An id with no row does nothing.
        /// </summary>
        public void EliminarPedido(int idPedido)
        {
            if (GetPedidos()
                .Where(p => p.id == idPedido)
                .FirstOrDefault() != null)
            {
                // The loaded Pedido is passed as the Dapper parameter object, so @id binds to its
                // id property.
                var eliminar = ObtenerPedidoById(idPedido);

                using (var cn = GlobalEntities.Connection)
                {
                    cn.Open();
                    GlobalEntities.Execute(cn, @"UPDATE Pedido SET borrado = 1
                                     WHERE id = @id", @eliminar);
                    cn.Close();
                }
            }
        }

        /// <summary>
        /// Returns null both when no order has that id and when the table was missing and had to be
        /// created.
        /// </summary>
        public Pedido ObtenerPedidoById(int id)
        {
            try
            {
                return GetPedidos()
                .Where(c => c.id == id)
                .FirstOrDefault();
            }
            catch (DbException)
            {
                CrearTabla();
                return null;
            }

        }

        /// <summary>
        /// Builds display lines from the current product catalog, not from the price stored on the
        /// detail line.
        /// </summary>
        public IEnumerable<PedidoProductoVO> ObtenerProductosByPedido(int idPedido)
        {
            List<PedidoProductoVO> lstProductosPedido = new List<PedidoProductoVO>();
            IEnumerable<PedidoDetalle> pedidos =  GetProductosPorPedido(idPedido);
            Producto producto = null;
            OrquestadorProductos orquestadorProductos = new OrquestadorProductos();
            decimal precio = default(decimal);
            foreach (var detalle in pedidos)
            {
                producto = orquestadorProductos.ObtenerProducto(detalle.idProducto).Valores;
                // When the product no longer exists, the line keeps the stored name as both name
                // and code, and price and total stay at their defaults.
                if (producto == null)
                {
                    lstProductosPedido.Add(new PedidoProductoVO
                    {
                        Cantidad = detalle.cantidad,
                        NombreProducto = detalle.nombreProducto,
                        CodigoProducto = detalle.nombreProducto
                    });
                    continue;
                }

                // A product with no price counts as 0. The total is rounded with Math.Round's
                // default to-even rule on decimals: price 10.125 times quantity 1 gives 10.12.
                precio = producto.precio.HasValue ? producto.precio.Value : 0;
                lstProductosPedido.Add(new PedidoProductoVO
                {
                    Cantidad = detalle.cantidad,
                    NombreProducto = producto.descripcion,
                    CodigoProducto = producto.codigo,
                    PrecioProducto = precio,
                    Total = Math.Round(precio * detalle.cantidad, 2)
                });
            }

            return lstProductosPedido;
        }

        /// <summary>
        /// Unlike ObtenerProductosByPedido, lines whose product is missing are left out, and the
        /// result carries IdProducto but no price.
        /// </summary>
        public IEnumerable<PedidoProductoVO> ProductosPorPedido(int idPedido)
        {
            List<PedidoProductoVO> lstProductosPedido = new List<PedidoProductoVO>();
            OrquestadorProductos orquestadorProductos = new OrquestadorProductos();
            Producto producto = null;

            foreach (var detalle in GetProductosPorPedido(idPedido))
            {
                producto = orquestadorProductos.ObtenerProducto(detalle.idProducto).Valores;
                if (producto != null)
                {
                    lstProductosPedido.Add(new PedidoProductoVO
                    {
                        Cantidad = detalle.cantidad,
                        CodigoProducto = producto.codigo,
                        IdProducto = producto.id,
                        NombreProducto = producto.descripcion
                    });
                }
                
            }

            return lstProductosPedido;
        }

        /// <summary>
        /// Turns each detail line into an invoicing item. A line whose product exists is marked
        /// "Coincide" and checked; one whose product is missing gets ids 0, "Buscar Similar" as the
        /// product to invoice, "No existe" and is unchecked.
        /// </summary>
        public IEnumerable<ProductoPedidoFacturaVO> ObtenerProductosDePedidoParaFacturacion(int idPedido)
        {
            // The order is read only for its client; a null idCliente becomes 0.
            Pedido pedido = ObtenerPedidoById(idPedido);
            IEnumerable<PedidoDetalle> lstPedidoDetalle = GetProductosPorPedido(idPedido);
            List<ProductoPedidoFacturaVO> items = new List<ProductoPedidoFacturaVO>();
            OrquestadorProductos orquestadorProductos = new OrquestadorProductos();
            Producto prod = null;
            bool existeProductoFacturar = false;
            
            foreach (var item in lstPedidoDetalle)
            {
                prod = orquestadorProductos.ObtenerProducto(item.idProducto).Valores;
                existeProductoFacturar = prod != null;
                items.Add(new ProductoPedidoFacturaVO
                {
                    Id=item.id,
                    IdCliente = pedido.idCliente ?? 0,
                    idPedido = idPedido,
                    IdProductoPedido = existeProductoFacturar ? item.idProducto : 0,
                    NombreProductoPedido = item.nombreProducto,
                    IdProductoFacturar = existeProductoFacturar ? item.idProducto : 0,
                    NombreProductoFacturar = existeProductoFacturar ? prod.descripcion : "Buscar Similar",
                    Cantidad = item.cantidad,
                    Estado = existeProductoFacturar ? "Coincide" : "No existe",
                    Checkeado=existeProductoFacturar
                });
            }

            return items;
        }

        /// <summary>
        /// Links the order to an invoice by setting idFactura, which PuedePedidoSerFacturado then
        /// reads. Both values are ints formatted straight into the statement text.
        /// </summary>
        public void MarcarPedidoComoFacturado(int idPedido, int idFactura)
        {
            using (var cn = GlobalEntities.Connection)
            {
                cn.Open();
                GlobalEntities.Execute(cn, string.Format("UPDATE Pedido SET idFactura = {0} WHERE id = {1}",idFactura,idPedido), null);
                cn.Close();
            }
        }
        /// <summary>
        /// True unless an order with this id already has an idFactura, so an unknown id also gives
        /// true.
        /// </summary>
        public bool PuedePedidoSerFacturado(int idPedido)
        {
            return !(GetPedidos().Where(p => p.id == idPedido && p.idFactura.HasValue).Any());
        }

        /// <summary>
        /// Proposes the next number without saving it: a stored "42" yields "0043". D4 only sets a
        /// minimum width, so 12345 yields "12346".
        /// </summary>
        public string ObtenerNroPedido()
        {
            try
            {
                var max = int.Parse(OrquestadorParametros.GetConfig("nroPedido"))+1;
                return max.ToString("D4");
            }
            catch
            {
                // Any failure, such as a missing or non-numeric setting, falls back to the first
                // number.
                return "0001";
            }
        }

        /// <summary>
        /// Saves the number as an int string, so "0043" is stored as "43"; text that isn't an int
        /// throws a FormatException before anything is saved.
        /// </summary>
        public void ActualizarNroPedido(string nro)
        {
            OrquestadorParametros.GuardarConfiguracion("nroPedido", int.Parse(nro).ToString());
        }

        #region Métodos Privados

        /// <summary>
        /// Creates the header table first, then the detail table.
        /// </summary>
        private void CrearTabla()
        {
            CrearTablaPedido();
            CrearTablaPedidoDetalle();
        }

        private int AddPedido(Pedido pedido)
        {
            using (var cn = GlobalEntities.Connection)
            {
                cn.Open();
                cn.Execute(@"INSERT INTO Pedido (numero, fecha, total, idCliente, idProveedor, emitido, borrado, idFactura, idUsuarioCreacion)
                                                VALUES  (@numero, @fecha, @total , @idCliente, @idProveedor, @emitido, @borrado, @idFactura, @idUsuarioCreacion)", pedido);
                // @@IDENTITY is scoped to the session, so it must be read on the same open
                // connection as the INSERT.
                var id = (int)cn.Query("select @@IDENTITY as id").First().id;
                cn.Close();
                return id;
            }
        }

        /// <summary>
        /// Runs one INSERT per line on a single connection.
        /// </summary>
        private void AddProductosPedido(IEnumerable<PedidoDetalle> productosPedido, int idPedidoReferencia)
        {
            using (var cn = GlobalEntities.Connection)
            {
                cn.Open();
                foreach (var pedido in productosPedido)
                {
                    // Writes the header id into each caller-supplied detail object before it is
                    // bound as parameters, so those objects keep the new idPedido.
                    pedido.idPedido = idPedidoReferencia;
                  cn.Execute(@"INSERT INTO PedidoDetalle (idPedido, cantidad, idProducto,nombreProducto, precio, total)
                                                   VALUES (@idPedido, @cantidad, @idProducto , @nombreProducto, @precio, @total)", pedido);
                }
                cn.Close();
            }
        }

        /// <summary>
        /// Dapper's Query buffers rows by default, so the returned sequence is fully read before
        /// the connection closes.
        /// </summary>
        private IEnumerable<Pedido> GetPedidos()
        {
            using (var cn = GlobalEntities.Connection)
            {
                cn.Open();
                var usuarios = cn.Query<Pedido>("SELECT * FROM Pedido");
                cn.Close();
                return usuarios;
            }
        }

        private IEnumerable<Pedido> GetPedidosRecibidosByFiltros(PedidoVO filtro)
        {
            var pedidosRecibidos = new List<Pedido>();

            // Starts from received orders, narrows them by number substring and client, then
            // applies each date bound on its own.
            var recibidos = GetPedidos().Where(p => !p.emitido && !p.borrado).AsQueryable();
            if (!recibidos.Any())
            {
                return new List<Pedido>().AsQueryable();
            }

            // fechaHasta is passed through BaseUtil.DiaCompleto before use, but the comparison
            // below still uses only its date part.
            if (filtro.fechaHasta != DateTime.MinValue)
            {
                filtro.fechaHasta = BaseUtil.DiaCompleto(filtro.fechaHasta);
            }

            if (!string.IsNullOrEmpty(filtro.numero))
            {
                recibidos = recibidos.Where(p => p.numero.Contains(filtro.numero));
            }

            if (filtro.idCliente.HasValue)
            {
                recibidos = recibidos.Where(p => p.idCliente == filtro.idCliente.Value);
            }

            // The lower bound is inclusive on the date alone, so an order from late on the
            // fechaDesde day is kept.
            if (filtro.fechaDesde != DateTime.MinValue)
            {
                pedidosRecibidos = new List<Pedido>();
                foreach (var p in recibidos)
                {
                    if (p.fecha.Date >= filtro.fechaDesde.Date)
                    {
                        pedidosRecibidos.Add(p);
                    }
                }

                recibidos = pedidosRecibidos.AsQueryable();
            }

            // The upper bound is applied on its own here, so a filter can set only fechaHasta,
            // unlike ObtenerPedidosBorradosByFiltros.
            if (filtro.fechaHasta != DateTime.MinValue)
            {
                pedidosRecibidos = new List<Pedido>();
                foreach (var p in recibidos)
                {
                    if (p.fecha.Date <= filtro.fechaHasta.Date)
                    {
                        pedidosRecibidos.Add(p);
                    }
                }

                recibidos = pedidosRecibidos.AsQueryable();
            }

            return recibidos;
        }

        /// <summary>
        /// Mirrors the received-order filter for placed orders, with a supplier filter in place of
        /// the client filter.
        /// </summary>
        private IEnumerable<Pedido> GetPedidosRealizadosByFiltros(PedidoVO filtro)
        {
            var pedidosRealizados = new List<Pedido>();

            var realizados = GetPedidos().Where(p => p.emitido && !p.borrado).AsQueryable();
            if (!realizados.Any())
            {
                return new List<Pedido>().AsQueryable();
            }

            if (filtro.fechaHasta != DateTime.MinValue)
            {
                filtro.fechaHasta = BaseUtil.DiaCompleto(filtro.fechaHasta);
            }

            if (!string.IsNullOrEmpty(filtro.numero))
            {
                realizados = realizados.Where(p => p.numero.Contains(filtro.numero));
            }        

            if (filtro.idProveedor.HasValue)
            {
                realizados = realizados.Where(p => p.idProveedor == filtro.idProveedor.Value);
            }

            if (filtro.fechaDesde != DateTime.MinValue)
            {
               pedidosRealizados = new List<Pedido>();
               foreach(var p in realizados)
               {
                    if(p.fecha.Date >= filtro.fechaDesde.Date)
                    {
                        pedidosRealizados.Add(p);
                    }
               }

               realizados = pedidosRealizados.AsQueryable();
            }

            if (filtro.fechaHasta != DateTime.MinValue)
            {
                pedidosRealizados = new List<Pedido>();
                foreach(var p in realizados)
               {
                    if(p.fecha.Date <= filtro.fechaHasta.Date)
                    {
                        pedidosRealizados.Add(p);
                    }
               }

               realizados = pedidosRealizados.AsQueryable();
            }

            return realizados;
        }

        private IEnumerable<PedidoDetalle> GetProductosPorPedido(int idPedido)
        {
            var pedido = GetPedidos().Where(p => p.id == idPedido).FirstOrDefault();
            using (var cn = GlobalEntities.Connection)
            {
                cn.Open();
                var detalle = cn.Query<PedidoDetalle>("SELECT * FROM PedidoDetalle Where idPedido = @id", pedido);
                cn.Close();
                return detalle;
            }
        }

        /// <summary>
        /// The column names match the properties bound in AddPedido, and Dapper maps them back onto
        /// Pedido by name when reading.
        /// </summary>
        private void CrearTablaPedido()
        {
            OrquestadorDB.EjecutarScriptNoCatch(@"CREATE TABLE [Pedido](
                                                   [id] INT NOT NULL IDENTITY (443,1),
                                                   [numero] NVARCHAR(50),
                                                   [fecha] DATETIME NOT NULL,
                                                   [total] DECIMAL(10,2),
                                                   [idCliente] INT NULL,
                                                   [idProveedor] INT NULL,
                                                   [emitido] BIT NOT NULL,
                                                   [borrado] BIT NOT NULL,
                                                   [idFactura] INT NULL,
                                                   [idUsuarioCreacion] INT NOT NULL);",null,true);
        }

        /// <summary>
        /// idPedido is a plain column with no foreign key declared, so the link to Pedido rests on
        /// AddProductosPedido setting it.
        /// </summary>
        private void CrearTablaPedidoDetalle()
        {
            OrquestadorDB.EjecutarScriptNoCatch(@"CREATE TABLE [PedidoDetalle](
                                                   [id] INT NOT NULL IDENTITY (443,1),
                                                   [idPedido] INT NOT NULL,
                                                   [cantidad] INT NULL,
                                                   [idProducto] INT NOT NULL,
                                                   [nombreProducto]NVARCHAR(250),
                                                   [precio] DECIMAL(10,2),
                                                   [total] DECIMAL(10,2));",null,true);
        }

        #endregion
    }
}
