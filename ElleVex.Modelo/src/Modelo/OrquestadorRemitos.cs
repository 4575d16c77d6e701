/*
 * Reads and writes remitos through the shared GlobalEntities context. Reports use a raw Dapper
 * query and listings use LINQ with eager loading. The Generar methods turn a transfer, a return or
 * an invoice into a Remito with its detail lines, then add and save it. Numbering is shared state
 * kept in the "nroRemito" parameter: ObtenerNroRemito reads it and returns the next value, and
 * GuardarUltimoNroRemito writes the used number back, which callers do before SaveChanges. Stock
 * moves as a side effect: down through DescontarStock when a remito comes from an invoice, and
 * back up when EliminarRemitoSubirStock annuls one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVex.Entities;
using BaseLibrary;
using System.Data.Objects.DataClasses;
using Dapper;
using System.Data;
using ElleVex.Entities.ValueObjects;

namespace ElleVex.Modelo
{
    public class OrquestadorRemitos : OrquestadorBase
    {
        /// <summary>
        /// Returns one row per remito detail line dated in the range, with both ends inclusive
        /// through between. The left joins keep remitos that have no factura or cliente, leaving
        /// numero and razonSocial null, and annulled remitos are not filtered out. Dapper maps
        /// columns to FacturaDetalleVO by name, so r.numero is aliased numeroRemito to keep it
        /// apart from the invoice's numero.
        /// </summary>
        public IEnumerable<FacturaDetalleVO> ObtenerInformeRemitos(DateTime fechaDesde, DateTime fechaHasta)
        {
            using (var cn = GlobalEntities.Connection)
            {
                cn.Open();
                var ret = cn.Query<FacturaDetalleVO>(@"select r.fecha,r.numero numeroRemito,f.numero,c.razonSocial, p.codigo, rd.cantidad, p.descripcion
                                                        from remitodetalle rd
                                                        inner join remito r on r.id = rd.idRemito
                                                        left join factura f on f.id = r.idFactura
                                                        left join cliente c on c.id = r.idCliente
                                                        inner join producto p on p.id = rd.idproducto 
                                                        where r.fecha between @FechaDesde and @FechaHasta",
                  new { FechaDesde = fechaDesde, FechaHasta = fechaHasta }).ToList();
                cn.Close();
                return ret;
            }
        }

        /// <summary>
        /// Only the Factura is loaded with each remito; annulled ones are left out and the newest
        /// come first. Any exception is returned inside the result rather than thrown.
        /// </summary>
        public ResultadoOperacionGenerica<List<Remito>> ObtenerRemitosSinDetalle(DateTime fechaDesde, DateTime fechaHasta)
        {
            try
            {
                fechaHasta = fechaHasta.DiaCompleto();

                List<Remito> remitos = (from r in GlobalEntities.Modelo.Remito.Include("Factura")
                                        where r.fecha >= fechaDesde && r.fecha <= fechaHasta && r.fechaAnulado == null
                                        orderby r.fecha descending
                                        select r).ToList();

                return new ResultadoOperacionGenerica<List<Remito>>("Los remitos se han obtenido correctamente", remitos);
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<List<Remito>>(true, "No se han podido obtener los remitos", e);
            }
        }

        /// <summary>
        /// Uses the same filter and order as ObtenerRemitosSinDetalle, but each remito also brings
        /// its detail lines with their products, its cliente and its factura in the same query.
        /// </summary>
        public ResultadoOperacionGenerica<List<Remito>> ObtenerRemitos(DateTime fechaDesde, DateTime fechaHasta)
        {
            try
            {
                fechaHasta = fechaHasta.DiaCompleto();

                List<Remito> remitos = (from r in GlobalEntities.Modelo.Remito.Include("RemitoDetalle").Include("RemitoDetalle.Producto").Include("Cliente").Include("Factura")
                                        where r.fecha >= fechaDesde && r.fecha <= fechaHasta && r.fechaAnulado == null
                                        orderby r.fecha descending
                                        select r).ToList();

                return new ResultadoOperacionGenerica<List<Remito>>("Los remitos se han obtenido correctamente", remitos);
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<List<Remito>>(true, "No se han podido obtener los remitos", e);
            }
        }

        public ResultadoOperacion GuardarRemito(Remito remito)
        {
            try
            {
                // The remito is attached and saved here, so the id read right after is the
                // assigned value.
                GlobalEntities.Modelo.AddToRemito(remito);
                GlobalEntities.SaveChanges();
                return new ResultadoOperacion("El remito se ha guardado correctamente.", remito.id);
            }
            catch (Exception e)
            {
                return new ResultadoOperacion(true, "No se ha podido guardar el remito.", e);
            }
        }

        /// <summary>
        /// Builds a return remito for the supplier, adds it, stores its number as the last used one
        /// and saves. If GuardarUltimoNroRemito throws, SaveChanges is never reached and the error
        /// comes back in the result.
        /// </summary>
        public ResultadoOperacionGenerica<Remito> GenerarRemitoDesdeTransferenciaDevolucion(List<TransferenciaProdVO> productos, Proveedor proveedor)
        {
            try
            {
                var remito = TraducirDevolucion(productos, proveedor);
                GlobalEntities.Modelo.AddToRemito(remito);
                GuardarUltimoNroRemito(remito.numero);
                GlobalEntities.SaveChanges();
                return new ResultadoOperacionGenerica<Remito>(string.Format("El remito {0} se ha guardado correctamente.", remito.numero), remito);
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<Remito>(true, "No se ha podido guardar el remito.", e); 
            }
        }

        /// <summary>
        /// Follows the same steps as the return case, but the remito goes to the client that stands
        /// for the destination and origin branches.
        /// </summary>
        public ResultadoOperacionGenerica<Remito> GenerarRemitoDesdeTransferencia(List<TransferenciaProdVO> productos, int sucursalDestino, int sucursalOrigen)
        {
            try
            {
                var remito = Traducir(productos, sucursalDestino, sucursalOrigen);
                GlobalEntities.Modelo.AddToRemito(remito);
                GuardarUltimoNroRemito(remito.numero);
                GlobalEntities.SaveChanges();
                return new ResultadoOperacionGenerica<Remito>(string.Format("El remito {0} se ha guardado correctamente.", remito.numero), remito);
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<Remito>(true, "No se ha podido guardar el remito.", e);
            }
        }

        /// <summary>
        /// Annuls a remito instead of deleting it. Each detail line with a product puts its
        /// quantity back into stock as a Devolución, lines without a product are skipped, and
        /// fechaAnulado is set so the listings here leave the remito out. No exception is caught,
        /// so a failure reaches the caller.
        /// </summary>
        public void EliminarRemitoSubirStock(Remito remito)
        {
            var orqStock = new OrquestadorStock();
            foreach (var rd in remito.RemitoDetalle)
            {
                if (rd.Producto != null)
                {
                    orqStock.IngresoStock(rd.Producto, rd.cantidad, "Devolución", null);
                }
            }
            remito.fechaAnulado = DateTime.Now;
            GlobalEntities.SaveChanges();
        }

        public ResultadoOperacionGenerica<Remito> GenerarRemitoDesdeFactura(FacturaVO factura, int? idFacturaARelacionar, bool descontarStock)
        {
            try
            {
                var remito = Traducir(factura);
                // The factura is linked by key only, without loading it, and only when the id is
                // greater than zero; null or 0 leaves the remito unlinked.
                if (idFacturaARelacionar != null && idFacturaARelacionar > 0) remito.FacturaReference.EntityKey = new System.Data.EntityKey("PuntoDeVentaEntities.Factura", "id", idFacturaARelacionar);
                // This replaces the invoice number that Traducir copied, so the remito always
                // takes the next number from the nroRemito counter.
                remito.numero = ObtenerNroRemito();

                GlobalEntities.Modelo.AddToRemito(remito);
                GuardarUltimoNroRemito(remito.numero);
                // The remito is saved before any stock change, so it stays stored even if the
                // discount below fails.
                GlobalEntities.SaveChanges();
                // Stock errors are logged and swallowed here: the result still reports success,
                // and the message DescontarStock builds is not used.
                if (descontarStock)
                {
                    try
                    {
                        DescontarStock(remito, idFacturaARelacionar);
                        GlobalEntities.SaveChanges();
                        // Runs only after the second SaveChanges has succeeded.
                        OrquestadorParametros.GuardarFechaCache("fechaCacheProductos");
                    }
                    catch (Exception e)
                    {
                        BaseUtil.LogText("ERROR DESCUENTO STOCK => " + e.Message, false);
                        BaseUtil.LogException(e);
                    }   
                }
                
                // Sid carries the remito number alongside the entity.
                return new ResultadoOperacionGenerica<Remito>(string.Format("El remito {0} se ha guardado correctamente.", remito.numero), remito) {Sid = remito.numero};
            }
            catch (Exception e)
            {
                BaseUtil.LogException(e);
                return new ResultadoOperacionGenerica<Remito>(true, "No se ha podido guardar el remito.", e);
            }
        }

        /// <summary>
        /// For each detail line with a product, stamps the sale date and discounts stock through
        /// OrquestadorStock. When the configuration flags are on, it also pushes the product's
        /// current stock to the HTTP endpoint and the web sync. Products whose discount returned an
        /// error are collected into a message with one code - description line each; with no errors
        /// the result is an empty string.
        /// </summary>
        private string DescontarStock(Remito f, int? idFacturaARelacionar)
        {
            var orqStock = new OrquestadorStock();
            var orqProd = new OrquestadorProductos();
            string mensaje = string.Empty;
            List<Producto> ProductosHuboError = new List<Producto>();

            foreach (RemitoDetalle itemDetalle in f.RemitoDetalle)
            {
                if (itemDetalle.Producto != null)
                {
                    itemDetalle.Producto.ultFechaVenta = DateTime.Now;
                    ResultadoOperacion resOp = null;
                    resOp = orqStock.DescontarStock(itemDetalle, idFacturaARelacionar);

                    // A null result counts as success; only a result flagged HuboError adds the
                    // product to the list.
                    if (resOp != null && resOp.HuboError)
                    {
                        ProductosHuboError.Add(itemDetalle.Producto);
                    }

                    if (Cache.Configuraciones.HTTPPOSTProductos) orqProd.HttpPOST(itemDetalle.Producto.codigo, itemDetalle.Producto.stock, itemDetalle.Producto.precio);
                    if (Cache.Configuraciones.SincronizacionWeb) new SincronizadorWeb().UploadStock(itemDetalle.Producto.codigo, itemDetalle.Producto.stock);
                }
            }
            if (ProductosHuboError.Count > 0)
            {
                mensaje = "No se pudo descontar el stock de los siguientes productos:\n\n";
                foreach (var z in ProductosHuboError)
                {
                    mensaje += Global.Item(String.Format("{0} - {1}\n", z.codigo, z.descripcion));
                }
            }
            return mensaje;
        }

        /// <summary>
        /// Stores numeroRemito as the last used number in the nroRemito parameter. A number longer
        /// than eight characters keeps everything from the sixth character on, so a 13-character
        /// number keeps its last 8 characters. The value is only assigned here, and the callers
        /// here run SaveChanges after this call.
        /// </summary>
        public void GuardarUltimoNroRemito(string numeroRemito)
        {
            var orqParams = new OrquestadorParametros();
            var resOp = orqParams.GetValor("nroRemito");
            // A missing parameter stops the operation; inside the Generar methods this exception
            // ends up in their error result.
            if (resOp.HuboError) throw new ApplicationException(resOp.Mensaje, resOp.Excepcion);
            if (numeroRemito.Length > 8) numeroRemito = numeroRemito.Substring(5);
            resOp.Valores.valor = numeroRemito;
        }

        /// <summary>
        /// Looks up a client by the supplier's cuit. When none exists, it builds a new one from the
        /// supplier's name, cuit, phone and fiscal condition. Each line copies the transferred
        /// quantity, takes the product's current price and prefixes the name with "DEV ".
        /// </summary>
        private Remito TraducirDevolucion(List<TransferenciaProdVO> productos, Proveedor proveedor)
        {
            var orqCli = new OrquestadorClientes();
            var cliente = orqCli.ObtenerCliente(proveedor.cuit);
            if (cliente == null)
            {
                cliente = new Cliente()
                {
                    razonSocial = proveedor.razonSocial,
                    cuit = proveedor.cuit,
                    telefono = proveedor.telefono,
                    CondicionFiscal = proveedor.CondicionFiscal
                };
            }

            var remito = new Remito()
            {
                fecha = DateTime.Now,
                numero = ObtenerNroRemito(),
                Cliente = cliente
            };

            foreach (var p in productos)
            {
                remito.RemitoDetalle.Add(new RemitoDetalle()
                {
                    cantidad = p.cantidad,
                    descripcion = "DEV " + p.nombreProducto,
                    precio = p.Producto.precio,
                    Producto = p.Producto
                });
            }
            return remito;
        }

        /// <summary>
        /// The destination and origin branch pair maps to a client, which is created through
        /// OrquestadorClientes if missing. The lines copy quantity, name and the product's current
        /// price.
        /// </summary>
        private Remito Traducir(List<TransferenciaProdVO> productos, int sucursalDestino, int sucursalOrigen)
        {
            var orqCli = new OrquestadorClientes();
            var cliente = orqCli.ObtenerClienteSucursal(sucursalDestino, sucursalOrigen);
            if (cliente == null)
            {
                cliente = orqCli.CrearClienteSucursal(sucursalDestino, sucursalOrigen);
            }

            var remito = new Remito()
            {
                fecha = DateTime.Now,
                numero = ObtenerNroRemito(),
                Cliente = cliente
            };

            foreach (var p in productos)
            {
                remito.RemitoDetalle.Add(new RemitoDetalle()
                {
                    cantidad = p.cantidad,
                    descripcion = p.nombreProducto,
                    precio = p.Producto.precio,
                    Producto = p.Producto
                });
            }
            return remito;
        }

        /// <summary>
        /// Copies the invoice's client and only the detail lines that have a product, with their
        /// quantity, description, VAT amount and price; lines without a product do not reach the
        /// remito. GenerarRemitoDesdeFactura replaces the number copied from the invoice.
        /// </summary>
        private Remito Traducir(FacturaVO factura)
        {
            var remito = new Remito()
                {
                    Cliente = factura.Cliente, //entity
                    fecha = DateTime.Now,
                    numero = factura.numero
                };

            foreach (var f in factura.Detalles)
            {
                if (f.Producto != null) //entity
                {
                    remito.RemitoDetalle.Add(new RemitoDetalle()
                    {
                        cantidad = f.cantidad,
                        descripcion = f.descripcion,
                        importeIva = f.importeIva,
                        precio = f.precio,
                        Producto = f.Producto //entity
                    });
                }
            }

            return remito;
        }

        /// <summary>
        /// Returns the next number without reserving it: a stored "00000041" parses to 41 and
        /// yields "00000042". Once the stored value reaches 99999999 the sequence restarts at
        /// "00000001". Two calls made before GuardarUltimoNroRemito return the same number.
        /// </summary>
        public string ObtenerNroRemito()
        {
            var orqParams = new OrquestadorParametros();
            var resOp = orqParams.GetValor("nroRemito");
            if (resOp.HuboError) throw new ApplicationException(resOp.Mensaje, resOp.Excepcion);
            // long.Parse throws if the stored value is not a plain number.
            var res = long.Parse(resOp.Valores.valor);
            string nroRemito = (res + 1).ToString().PadLeft(8, '0');
            if (res >= 99999999) nroRemito = 1.ToString().PadLeft(8, '0');
            return nroRemito;
        }

        /// <summary>
        /// Returns null when no remito has that id; the factura is not eager-loaded here.
        /// </summary>
        public Remito ObtenerRemito(int id)
        {
            return GlobalEntities.Modelo.Remito.Include("RemitoDetalle").Include("RemitoDetalle.Producto").Include("Cliente").Where(r => r.id == id).FirstOrDefault();
        }
    }
}
