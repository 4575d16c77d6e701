/*
 * Manages budgets (presupuestos): it numbers them, saves new ones and can deduct their stock, and
 * it also edits, soft-deletes, lists and loads them. Loading is the most involved part: a budget
 * is read through raw SQL and then rebuilt as value objects with prices and discounts. The budget
 * number sits in a stored parameter that ObtenerNroPresupuesto reads and increments and
 * GuardarUltimoNroPresupuesto overwrites. That parameter and every save go through the shared
 * GlobalEntities context. The user is taken from Global when the orquestador is built, so it must
 * be set before construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVex.Entities;
using System.Data;
using ElleVex.Entities.ValueObjects;
using System.Data.SqlClient;
using System.Data.Entity;
using BaseLibrary;
using Dapper;
namespace ElleVex.Modelo
{
    /// <summary>
    /// Clase orquestadora para la ADMINISTRACION DE PRESPUESTOS.
    /// </summary>
    public class OrquestadorPresupuesto : OrquestadorBase
    {
        public OrquestadorPresupuesto()
        {
            // AgregarPresupuesto stamps this user's id on each new budget.
            this.Usuario = Global.Usuario;
        }

        #region Presupuestos

        /// <summary>
        /// Guarda el último número de presupuesto.
        /// </summary>
        /// <param name="numeroPresupuesto">Número de última de presupuesto.</param>
        /// <exception cref="ApplicationException">Cuando el parámetro no está definido.</exception>
        public void GuardarUltimoNroPresupuesto(string numeroPresupuesto)
        {
            // If the nroPresupuesto parameter can't be read, this throws ApplicationException. The
            // change is made on the returned parameter object and saved through the shared
            // context.
            var OrqParametros = new OrquestadorParametros();
            
            // Obtenemos el parámetro con el último número de presupuesto.
            var tammaxrta = OrqParametros.GetValor("nroPresupuesto");
            if (tammaxrta.HuboError)
                throw new ApplicationException(tammaxrta.Mensaje, tammaxrta.Excepcion);

            tammaxrta.Valores.valor = numeroPresupuesto;
            GlobalEntities.SaveChanges();
        }

        /// <summary>
        /// Genera el numero del presupuesto siguiente
        /// </summary>
        /// <returns>Número de presupuesto.</returns>
        /// <exception cref="ApplicationException">Cuando el parámetro no está definido.</exception>
        public string ObtenerNroPresupuesto()
        {
            var OrqParametros = new OrquestadorParametros();

            //Obtenemos el parámetro con el último número de presupuesto.
            var tammaxrta = OrqParametros.GetValor("nroPresupuesto");
            if (tammaxrta.HuboError)
                throw new ApplicationException(tammaxrta.Mensaje, tammaxrta.Excepcion);
            
            long NroPre = 0;

            // A stored value with a dash keeps the 8 characters after the first dash. For example,
            // "0001-00000042" becomes "00000042", then 42, and the method returns "00000043". With
            // fewer than 8 characters after the dash, Substring throws. A non-numeric value makes
            // long.Parse throw.
            string ultimoNro = tammaxrta.Valores.valor;
            if (ultimoNro.IndexOf("-") >= 0)
            {
                ultimoNro = ultimoNro.Substring(ultimoNro.IndexOf("-") + 1, 8);
            }

            NroPre = long.Parse(ultimoNro);
            string ultimopre = (NroPre + 1).ToString().PadLeft(8, '0');
            // At 99999999 or above, the sequence wraps to "00000001" instead of becoming a 9-digit
            // number.
            if (NroPre >= 99999999)
                ultimopre = 1.ToString().PadLeft(8, '0'); 

            return ultimopre;
        }

        /// <summary>
        /// Agrega el presupuesto y sus detalles.
        /// </summary>
        /// <param name="fvo">Entidad con los datos del presupuesto.</param>
        /// <param name="iva">IVA</param>
        /// <param name="tipoFactura">Tipo de factura.</param>
        /// <param name="sucursal">Sucursal</param>
        /// <param name="descontarStock">Actualizar el stock</param>
        /// <returns>Operación resultado.</returns>
        public ResultadoOperacion AgregarPresupuesto(
            FacturaVO fvo, decimal iva, TipoFactura tipoFactura, string sucursal, bool descontarStock = false)
        {
            try
            {

                //Completamos las propiedades del presupuesto ciertas propiedades.
                fvo.fecha = DateTime.Now;
                fvo.TipoFactura = tipoFactura;
                // The value object gets the rate as a fraction (21 becomes 0.21), while the entity
                // below keeps the percentage (21).
                fvo.iva = iva / 100;

                // All fields are taken from the translated entity from here on. The tipoFactura,
                // iva and user values are set again on the entity itself.
                var presupuesto = Presupuesto.Traducir(fvo);
                presupuesto.idUsuario = Usuario.id;
                presupuesto.TipoFactura = tipoFactura;
                presupuesto.iva = iva;
                presupuesto.idUsuario = this.Usuario.id;
                presupuesto.sucursal = sucursal;

                // The budget is saved before its number is stored. An ApplicationException from
                // GuardarUltimoNroPresupuesto therefore reaches the caller as an error result
                // after the budget is already persisted.
                GlobalEntities.SaveChanges();
                this.GuardarUltimoNroPresupuesto(presupuesto.NroPresupuesto);

                //Actualizamos el Stock (A QUE SALGA EL PRESUPUESTO)
                if (descontarStock)
                {
                    // A stock failure is only logged. The operation still returns the success
                    // result, and the message that DescontarStock builds is not used here.
                    try
                    {
                        this.DescontarStock(presupuesto);
                        GlobalEntities.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        BaseUtil.LogText("ERROR DESCUENTO STOCK => " + ex.Message, force: true);
                        BaseUtil.LogException(ex);
                    }
                }

                return new ResultadoOperacion(
                    String.Format("El Presupuesto {0} ha sido ingresada correctamente.", presupuesto.NroPresupuesto)
                    , presupuesto.id, presupuesto.NroPresupuesto);
            }
            catch (ApplicationException ex)
            {
                return new ResultadoOperacion(true, ex.Message,ex);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacion(true, "No se ha podido ingresar el presupuesto.", ex);
            }
        }

        /// <summary>
        /// Walks the budget's details and deducts each product's quantity through OrquestadorStock.
        /// It returns an empty string when nothing failed, or else a message that lists the
        /// products that failed.
        /// </summary>
        private string DescontarStock(Presupuesto presupuesto)
        {
            OrquestadorStock op = new OrquestadorStock();
                        
            string rta = string.Empty;
            List<Producto> lstError = new List<Producto>();
            
            foreach (var item in presupuesto.PresupuestoDetalle)
            {
                // Details without a product are skipped. Products that are processed get their
                // last-sale date set even if the deduction then fails.
                if (item.Producto != null)
                {
                    item.Producto.ultFechaVenta = DateTime.Now;

                    ResultadoOperacion rtaDescontar = null;
                    //Usamos estos objetos
                    RemitoDetalle rdtemp = new RemitoDetalle();
                    rdtemp.cantidad = item.cantidad;
                    rdtemp.Producto = item.Producto;
                    rtaDescontar = op.DescontarStock(rdtemp);
                    GlobalEntities.DeshacerCambios(rdtemp);

                    // A null result counts as success; only an explicit HuboError records the
                    // product.
                    if (rtaDescontar != null && rtaDescontar.HuboError)
                    {
                        lstError.Add(item.Producto);
                    }
                }
            }

            if (lstError.Count > 0)
            {
                rta = "No se pudo descontar el stock de los siguientes productos:\n\n";
                foreach (var item in lstError)
                {
                    // Each failed product adds one "codigo - descripcion" line, passed through
                    // Global.Item.
                    rta += Global.Item(String.Format("{0} - {1}\n", item.codigo, item.descripcion));
                }
            }
            
            return rta;
        }

        /// <summary>
        /// Elimina un presupuesto
        /// </summary>
        /// <param name="presupuestoVo">Presupuesto value object a eliminar.</param>
        /// <returns>Operación resultado.</returns>
        public ResultadoOperacion EliminarPresupuesto(PresupuestoVO presupuestoVo)
        {
            // This is a soft delete: the row stays and only Active is cleared. First throws if no
            // budget has that id, and no try/catch here turns that into an error result.
            var presupuestoToDb = GlobalEntities.Modelo.Presupuesto
                .Where(x => x.id == presupuestoVo.Id).First();

            presupuestoToDb.Active = false;
            GlobalEntities.SaveChanges();
            return new ResultadoOperacion("El presupuesto fue eliminado correctamente");
        }

        /// <summary>
        /// Obtiene un PresupuestoVO
        /// </summary>
        /// <param name="id">Id del Presupuesto.</param>
        /// <returns>Presupuesto Value Object</returns>
        public PresupuestoVO ObtenerPresupuestoCompleto(int id)
        {
            // Dapper queries on the raw connection load the header, details and discounts.
            // Cliente, Factura and Producto are looked up through the entity model instead.
            PresupuestoVO pvo = new PresupuestoVO();
            using (IDbConnection cnn = GlobalEntities.Connection)
            {
                cnn.Open();

                // idTipoFactura is aliased to idTipoPresupuesto. An unknown id leaves pvo null, so
                // the next line throws NullReferenceException.
                pvo = cnn.Query<PresupuestoVO>("SELECT *, idTipoFactura idTipoPresupuesto FROM PRESUPUESTO WHERE ID = @id", new { id }).FirstOrDefault();
                // The stored precio is also mapped to precioSinIva before SetPrecio is applied
                // below.
                pvo.Detalles = cnn.Query<PresupuestoDetalleVO>("SELECT *, precio precioSinIva FROM PRESUPUESTODETALLE WHERE IDPresupuesto = @id", new { id }).ToList();
                // These are budget-level discounts; discounts tied to single details are loaded
                // separately below.
                pvo.Descuentos = cnn.Query<DescuentoVO>("SELECT * FROM PRESUPUESTODESCUENTO WHERE IDPresupuesto = @id", new { id }).ToList();
                pvo.Cliente = GlobalEntities.Modelo.Cliente.Where(c => c.id == pvo.idCliente).FirstOrDefault();

                // Factura is only looked up when the budget has a positive idFactura.
                if (pvo.idFactura > 0)
                    pvo.Factura = GlobalEntities.Modelo.Factura.Where(c => c.id == pvo.idFactura).FirstOrDefault();

                // One query fetches the discounts of all details: Dapper expands the id sequence
                // into an IN list. The rows are then matched to each detail in memory.
                List<DescuentoVO> detallestodos = cnn.Query<DescuentoVO>("SELECT * FROM PRESUPUESTODESCUENTO WHERE IDPresupuestoDetalle IN @ids", new { ids = pvo.Detalles.Select(d => d.Id) }).ToList();

                foreach (PresupuestoDetalleVO det in pvo.Detalles)
                {
                    det.Presupuesto = pvo;
                    
                    det.Producto = GlobalEntities.Modelo.Producto.Where(c => c.id == det.idProducto).FirstOrDefault();

                    // On type A budgets the stored price is taken as net and grossed up with the
                    // product's rate, so 100 at 21% becomes 121. Other types use the stored price
                    // as it is. Both branches need the product to exist and have a non-null iva.
                    if (pvo.idTipoPresupuesto == TipoFacturaEnum.A.GetHashCode()) //Factura A
                        det.SetPrecio(det.precio * (1 + det.Producto.iva.Value / 100), det.Producto.iva);
                    else
                        det.SetPrecio(det.precio, det.Producto.iva);

                    foreach (DescuentoVO d in detallestodos.Where(d => d.idPresupuestoDetalle == det.Id))
                    {
                        // Each discount is copied with a fresh Guid. Its iva and idProducto come
                        // from the detail's product rather than from the discount row.
                        DescuentoVO newDescuentoVO = new DescuentoVO()
                                                            {
                                                                descuento = d.descuento,
                                                                idUsuario = d.idUsuario,
                                                                valor = d.valor,
                                                                iva = det.Producto.iva,
                                                                importe = d.importe,
                                                                UniqueDescuento = Guid.NewGuid(),
                                                                idProducto = det.Producto.id,
                                                                idTipoDescuento = d.idTipoDescuento,
                                                                Tipo = (TipoDescuentoEnum) Enum.ToObject(typeof(TipoDescuentoEnum), d.idTipoDescuento)
                                                            };
                        if (det.Descuentos == null)
                            det.Descuentos = new List<DescuentoVO>();
                        // With several discounts, the detail keeps the Guid of the last one
                        // copied.
                        det.UniqueDescuento = newDescuentoVO.UniqueDescuento;
                        det.Descuentos.Add(newDescuentoVO);
                    }
                    
                }


                // Budget-level discounts only get their Tipo set; Enum.ToObject accepts ids that
                // have no named enum member.
                foreach (DescuentoVO desc in pvo.Descuentos)
                {
                    desc.Tipo = (TipoDescuentoEnum)Enum.ToObject(typeof(TipoDescuentoEnum), desc.idTipoDescuento);
                }

                cnn.Close();
            }

            return pvo;
        }

        /// <summary>
        /// Obtiene la lista de presupuestos
        /// </summary>
        /// <returns>Resultado de la operación con la lista especificada.</returns>
        public ResultadoOperacionGenerica<List<Presupuesto>> ObtenerPresupuestos()
        {
            try
            {
                // Client and fiscal condition are loaded eagerly, and the newest budgets come
                // first.
                var rta = GlobalEntities.Modelo.Presupuesto.Include("Factura")
                    .Include("Cliente").Include("Cliente.CondicionFiscal").OrderByDescending(presupuesto => presupuesto.Fecha)
                    .ToList();
                return new ResultadoOperacionGenerica<List<Presupuesto>>
                    ("Los presupuestos se han obtenido correctamente", rta);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<Presupuesto>>(true, "No se han podido obtener los presupuestos.", ex);
            }
        }

        /// <summary>
        /// Obtiene la lista de presupuestos por fechas.
        /// </summary>
        /// <param name="fechaDesde">Fecha desde.</param>
        /// <param name="fechaHasta">Fecha hasta.</param>
        /// <returns>Resultado de la operación con la lista especificada.</returns>
        public ResultadoOperacionGenerica<List<Presupuesto>> ObtenerPresupuestos(DateTime fechaDesde, DateTime fechaHasta)
        {
            try
            {
                // fechaHasta goes through DiaCompleto before the filter, and both bounds are
                // inclusive. Only Factura is loaded eagerly here, not Cliente.
                fechaHasta = fechaHasta.DiaCompleto();
                var rta = GlobalEntities.Modelo.Presupuesto.Include("Factura")
                    .Where(presupuesto => presupuesto.Fecha >= fechaDesde && presupuesto.Fecha <= fechaHasta).OrderByDescending(presupuesto => presupuesto.Fecha)
                    .ToList();
                return new ResultadoOperacionGenerica<List<Presupuesto>>
                        ("Los presupuestos se han obtenido correctamente", rta);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<Presupuesto>>(true, "No se han podido obtener los presupuestos.", ex);
            }
        }
        #endregion

        #region Metodos para El controlador de los Value Objects

        /// <summary>
        /// Builds an unsaved detail line for a product, with no discounts yet.
        /// </summary>
        public PresupuestoDetalleVO CrearPresupuestoDetalle(Producto currentProductoDetalle, string cantidadStr, PresupuestoVO currentPresupuesto)
        {
            // Convert.ToInt32 throws on text that isn't a number and returns 0 for null. Only the
            // upper bound is checked below.
            int cantidad = Convert.ToInt32(cantidadStr);

            if (cantidad > 9999)
            {
                throw new ApplicationException("La cantidad no puede ser mayor que 9999.");
            }

            PresupuestoDetalleVO presupuestoDetalleVo = new PresupuestoDetalleVO()
                                                            {
                                                                cantidad = cantidad,
                                                                descripcion = currentProductoDetalle.descripcion,
                                                                Descuentos = new List<DescuentoVO>(),
                                                                dtoUnitario = 0,
                                                                EsDescuento = false,
                                                                fueSugerido = false,
                                                                idProducto = currentProductoDetalle.id,
                                                                importeIva = currentProductoDetalle.iva.Value * currentProductoDetalle.precio.Value / 100,
                                                                nombreProducto = currentProductoDetalle.NombreCompleto,
                                                                Presupuesto = currentPresupuesto,
                                                                Producto = currentProductoDetalle,
                                                                ProductoDescripcion = currentProductoDetalle.descripcion
                                                            };
            presupuestoDetalleVo.SetPrecio(currentProductoDetalle.precio.Value, currentProductoDetalle.iva);

            // The subtotal uses the precio that SetPrecio left on the detail. Total equals
            // subtotal because no discounts are applied yet.
            presupuestoDetalleVo.subTotal = presupuestoDetalleVo.precio * presupuestoDetalleVo.cantidad;
            presupuestoDetalleVo.total = presupuestoDetalleVo.subTotal;

            return presupuestoDetalleVo;
        }

        /// <summary>
        /// Actualiza el presupuesto que le pasamos
        /// </summary>
        /// <param name="presupuestoVo">Presupuesto con los datos actualizados.</param>
        public void ActualizarPresupuesto(PresupuestoVO presupuestoVo)
        {
            // First throws if the id doesn't exist. Only Active, Fecha, NroPresupuesto and the
            // Cliente/Factura links are written; details and discounts stay as they are.
            var presupuestoToDb = GlobalEntities.Modelo.Presupuesto
                .Where(presupuesto => presupuesto.id == presupuestoVo.Id).First();

            presupuestoToDb.Active = presupuestoVo.Active;
            presupuestoToDb.Fecha = presupuestoVo.Fecha;
            presupuestoToDb.NroPresupuesto = presupuestoVo.NroPresupuesto;

            // Links are set through EntityKey, so only the related id is needed and the related
            // entity isn't loaded. A null Cliente or Factura leaves the existing link unchanged.
            if (presupuestoVo.Cliente != null)
            {
                presupuestoToDb.ClienteReference.EntityKey = new
                  EntityKey("PuntoDeVentaEntities.Cliente", "id", presupuestoVo.Cliente.id);
            }

            if (presupuestoVo.Factura != null)
            {
                presupuestoToDb.FacturaReference.EntityKey = new
                  EntityKey("PuntoDeVentaEntities.Factura", "id", presupuestoVo.Factura.id);
            }

            GlobalEntities.SaveChanges();
        }

        /// <summary>
        /// Obtiene los Tipos de facturas validas segun la condicion fiscal.
        /// </summary>
        /// <param name="condicionFiscal">Condición fiscal del cliente.</param>
        /// <returns>Tipos de factura.</returns>
        public ResultadoOperacionGenerica<List<TipoFactura>> ObtenerTiposFactura(CondicionFiscalEnum condicionFiscal)
        {
            try
            {
                List<TipoFactura> rta;
                // A Responsable client can receive A or B; every other fiscal condition gets only
                // C.
                if (condicionFiscal == CondicionFiscalEnum.Responsable)
                {
                    rta = GlobalEntities.Modelo.TipoFactura
                        .Where(f => f.codigo == "A"
                                        || f.codigo == "B")
                                        .OrderBy(f => f.codigo)
                                        .ToList();
                }
                else
                {
                    rta = GlobalEntities.Modelo.TipoFactura
                        .Where(f => f.codigo == "C")
                        .OrderBy(f => f.codigo)
                        .ToList();
                }

                return new ResultadoOperacionGenerica<List<TipoFactura>>
                    ("Los tipos de factura se han obtenido correctamente", rta);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<TipoFactura>>
                    (true, "No se han podido obtener los tipos de factura.", ex);
            }
        }

        #endregion
    }
}
