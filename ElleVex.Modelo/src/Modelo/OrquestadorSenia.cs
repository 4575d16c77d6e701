/*
 * Manages deposits through the shared GlobalEntities context: creating them with their product
 * lines, voiding them with an optional reversal by credit note or cash outflow, listing and
 * filtering them, and converting between entities and value objects. Writes go through
 * GlobalEntities.SaveChanges, so any other pending changes on that shared context are saved along
 * with them. Creation sets the new id on the value object before converting it, and voiding reads
 * the deposit's payments before it changes the deposit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;

namespace ElleVex.Modelo
{
    public class OrquestadorSenia
    {
        /// <summary>
        /// Assigns the next id, converts the value object, attaches the deposit, builds one line
        /// per product and saves everything in one call. Any exception, including a null id or
        /// client in the value object, becomes an error result instead of propagating.
        /// </summary>
        public ResultadoOperacionGenerica<Senia> CrearSenia(SeniaVO seniaVO)
        {
            try
            {
                // The id must be set before the conversion below, which reads id.Value. For
                // example, existing ids 3 and 7 give 8, and an empty table gives 1.
                seniaVO.id = ObtenerProximoIdSenia();
                Senia senia = Traducir(seniaVO);

                GlobalEntities.Modelo.AddToSenia(senia);

                foreach (SeniaProductoVO seniaProducto in seniaVO.productos)
                {
                    Traducir(seniaProducto, senia.id);
                }

                GlobalEntities.SaveChanges();
                return new ResultadoOperacionGenerica<ElleVex.Entities.Senia>("La seña ha sido ingresada correctamente.", senia);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<Senia>(true, "No se ha podido guardar la seña.", ex);
            }
        }

        /// <summary>
        /// Voids the deposit with a duracion of -1, the marker ObtenerSenias filters on. When NC is
        /// true, it reverses the money: with an invoice it issues a credit note and links its cash
        /// movement to the deposit, and without one it records a cash egress. Errors are rethrown
        /// with the caught exception's inner exception attached.
        /// </summary>
        public void EliminarSenia(int idSenia, bool NC)
        {
            try
            {
                // A missing id gives null here, so the next line throws and control ends in the
                // catch.
                Senia senia = ObtenerSeniaById(idSenia);

                if (!senia.SeniaProductos.IsLoaded)
                {
                    senia.SeniaProductos.Load();
                }

                // The invoice the deposit was billed on, which the deposit keeps, unless a payment
                // names the deposit: then only the first payment's invoice is used, and a deposit
                // paid across several invoices credits just one of them.
                var pagos = (from m in GlobalEntities.Modelo.Pago
                             where m.idSenia == senia.id
                             select m);

                int? idFactura = senia.idFactura;
                if (pagos.Any())
                {
                    idFactura = pagos.FirstOrDefault().IdFactura;
                }

                // Clearing esVigente also drops the deposit from the TieneSeniasActiva count.
                senia.esVigente = false;
                senia.duracion = -1;

                // The void is saved before the reversal, so a failure after this point leaves the
                // deposit voided with no credit note or cash entry.
                GlobalEntities.SaveChanges();

                if (NC)
                {
                    if (idFactura != null)
                    {
                        OrquestadorFacturacion orq = new OrquestadorFacturacion();
                        Factura facturaOriginal = orq.ObtenerFactura(idFactura.Value);
                        FacturaVO ncVO = orq.ObtenerNCDesdeFacturaSenia(facturaOriginal);

                        // The credit-note type code is "NC" plus the original invoice's type code,
                        // so an original code "A" looks up "NCA". If no type matches, null is
                        // passed on.
                        string letra = "NC" + facturaOriginal.TipoFactura.codigo;
                        TipoFactura tipoNC = GlobalEntities.Modelo.TipoFactura.Where(tf => tf.codigo == letra).FirstOrDefault();

                        var result = orq.AgregarFactura(ncVO, tipoNC, Cache.Configuraciones.nroSucursal);

                        if (!result.HuboError)
                        {
                            // This only sets the link on the tracked movement; the SaveChanges
                            // below persists it.
                            new OrquestadorCaja().ObtenerMovimientoFactura(result.Id).idSenia = senia.id;
                        }
                    }
                    else
                    {
                        // With no invoice, the deposit is converted back to a value object so the
                        // cash module can build an egress movement for it.
                        SeniaVO seniaVO = Traducir(senia);
                        seniaVO.idFactura = idFactura;
                        Caja caja = new OrquestadorCaja().CrearMovimientoCajaSenia(seniaVO, TipoCajaEnum.Egreso);
                        GlobalEntities.Modelo.AddToCaja(caja);
                    }
                    GlobalEntities.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("No se ha podido eliminar la Senia.", ex.InnerException);
            }
        }

        /// <summary>
        /// Clears only esVigente and keeps duracion, so unlike EliminarSenia the deposit still
        /// appears in ObtenerSenias.
        /// </summary>
        public void ActualizarSenia(int idSenia,int idFactura)
        {
            Senia senia = ObtenerSeniaById(idSenia);
            senia.esVigente = false;
            GlobalEntities.SaveChanges();
        }

        /// <summary>
        /// Saves whatever changes the caller has already made to the tracked entity, along with any
        /// other pending changes on the context.
        /// </summary>
        public void ActualizarSenia(Senia senia)
        {
            GlobalEntities.SaveChanges();
        }

        /// <summary>
        /// Loads every deposit not voided by EliminarSenia into memory, filters by client, id list
        /// and date range, converts each one and sorts by ascending date. A failure returns an
        /// error result.
        /// </summary>
        public ResultadoOperacionGenerica<IEnumerable<SeniaVO>> ObtenerSenias(SeniaVO filtroSenia)
        {
            try
            {
                List<Senia> senias = (from s in GlobalEntities.Modelo.Senia.Include("Cliente")
                                      where s.duracion != -1
                          select s).ToList();                

                List<SeniaVO> seniasVO = new List<SeniaVO>();             

                if (filtroSenia.idCliente != null)
                {                    
                    senias = senias.Where(s=>s.idCliente == filtroSenia.idCliente).ToList();
                }

                if (filtroSenia.idsSenias != null && filtroSenia.idsSenias.Length > 0)
                {
                    senias = senias.Where(s => filtroSenia.idsSenias.Contains(s.id)).ToList();
                }

                // The date filter runs only when fechaDesde is set and is not MinValue. fechaHasta
                // is then required, because a null makes .Value throw and turns the call into an
                // error result. Both ends compare dates only and are inclusive, so a range from
                // the 1st to the 5th keeps a deposit made on the 5th at 18:00.
                if (filtroSenia.fechaDesde != null)
                {
                    if (filtroSenia.fechaDesde.Value != DateTime.MinValue)
                    {
                        List<Senia> siasFiltradas = new List<Senia>();
                        foreach (Senia senia in senias)
                        {
                            if (senia.fecha.Date >= filtroSenia.fechaDesde.Value.Date)
                                if (senia.fecha.Date <= filtroSenia.fechaHasta.Value.Date)
                                    siasFiltradas.Add(senia);
                        }

                        senias = siasFiltradas;
                    }
                }

                senias = senias.Distinct().ToList();
                GlobalEntities.SaveChanges();

                // Each conversion may load a missing client from the context.
                senias.ForEach(s =>
                {
                    seniasVO.Add(Traducir(s));
                });

                seniasVO = seniasVO.OrderBy(o => o.fecha).ToList();
                return new ResultadoOperacionGenerica<IEnumerable<SeniaVO>>("Las senias se han obtenido correctamente.", seniasVO);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<IEnumerable<SeniaVO>>(true, "No se han podido obtener las senias.", ex);
            }
        }

        /// <summary>
        /// Returns an empty list when the deposit has no lines. Otherwise it returns one value
        /// object per line, with its product loaded.
        /// </summary>
        public IEnumerable<SeniaProductoVO> GetProductosByIdSenia(int idSenia)
        {
            List<SeniaProductoVO> result = new List<SeniaProductoVO>();

            var query = (from sp in GlobalEntities.Modelo.SeniaProducto
                            .Include("Producto")
                         where sp.idSenia == idSenia
                         select sp);

            if (!query.Any())
            {
                return new List<SeniaProductoVO>();
            }

            query.ToList().ForEach(ps =>
            {
                result.Add(Traducir(ps));
            });

            return result;
        }

        /// <summary>
        /// Counts the client's deposits flagged current. The count ignores whether fecha plus
        /// duracion has passed.
        /// </summary>
        public int TieneSeniasActiva(int clienteId)
        {
            return (from s in GlobalEntities.Modelo.Senia.Include("Cliente")
                    where s.Cliente.id == clienteId && s.esVigente == true
                    select s).Count();
        }

        private int ObtenerProximoIdSenia()
        {
            if (!GlobalEntities.Modelo.Senia.Any())
                return 1;

            return GlobalEntities.Modelo.Senia.Max(s => s.id) + 1;
        }

        /// <summary>
        /// Returns null when no deposit has this id.
        /// </summary>
        public Senia ObtenerSeniaById(int idSenia)
        {
            return (from c in GlobalEntities.Modelo.Senia.Include("Cliente")
                    where c.id == idSenia
                    select c).FirstOrDefault();
        }

        #region Traducción

        private SeniaProducto Traducir(SeniaProductoVO seniaProducto, int idSenia)
        {
            return new SeniaProducto()
            {
                idSenia = idSenia,
                Producto = seniaProducto.Producto,
                cantidad = seniaProducto.Cantidad,
                idListaPrecio = seniaProducto.IdListaPrecio
            };
        }

        /// <summary>
        /// Computes the validity flags as of today. For example, a deposit dated the 10th with
        /// duracion 5 stays valid through the 15th. A current deposit with a null duracion makes
        /// .Value throw.
        /// </summary>
        private SeniaVO Traducir(Senia senia)
        {
            // Loads the client when it was not included, so razonSocial can be filled in. An
            // idCliente of 0 or less yields an empty name and a null idCliente.
            if (senia.Cliente == null && senia.idCliente > 0)
                senia.Cliente = GlobalEntities.Modelo.Cliente.Where(c => c.id == senia.idCliente).FirstOrDefault();
            TipoPago tp = Cache.GetTipoPago(senia.idTipoPago);
            return new SeniaVO()
            {
                id = senia.id,
                cliente = senia.Cliente != null ? senia.Cliente.razonSocial : String.Empty,
                idCliente = senia.Cliente == null ? (int?)null : senia.Cliente.id,
                tipoPago = tp.descripcion,
                idTipoPago = tp.id,
                fecha = senia.fecha,
                monto = senia.monto,
                Duracion = senia.duracion,
                esVigente = senia.esVigente,
                idFactura = senia.idFactura,
                esVigenteFecha = senia.esVigente ? senia.fecha.AddDays(senia.duracion.Value) >= DateTime.Today : false,
                vigente = (senia.esVigente && senia.fecha.AddDays(senia.duracion.Value) >= DateTime.Today) ? "SI" : "NO"
            };
        }

        /// <summary>
        /// Requires id and idCliente to be set, or .Value throws. idFactura is not copied to the
        /// entity.
        /// </summary>
        private Senia Traducir(SeniaVO senia)
        {
            return new Senia()
            {
                id = senia.id.Value,
                idCliente = senia.idCliente.Value,                
                idTipoPago = senia.idTipoPago,
                fecha = senia.fecha,
                monto = senia.monto,
                esVigente = senia.esVigente,
                duracion = senia.Duracion
            };
        }

        private SeniaProductoVO Traducir(SeniaProducto seniaProducto)
        {
            return new SeniaProductoVO()
            {
                Producto = seniaProducto.Producto,
                Cantidad = seniaProducto.cantidad,
                IdListaPrecio = seniaProducto.idListaPrecio
            };
        }

        #endregion

        #region Migración

        /// <summary>
        /// For each deposit, copies the invoice id of the first cash movement linked to it that has
        /// an invoice. Deposits without such a movement keep their current idFactura. Everything is
        /// saved once at the end; a failure is logged and returns false.
        /// </summary>
        public bool ActualizarSeniasMigracion()
        {
            try
            {
                List<Senia> senias = GlobalEntities.Modelo.Senia.ToList();
                BaseUtil.LogText(string.Format("MIGRACION SEÑAS: SE MIGRARAN {0} SEÑAS", senias.Count), false);
                foreach (Senia senia in senias)
                {
                    Caja caja = GlobalEntities.Modelo.Caja.Where(c => c.idSenia == senia.id && c.idFactura != null).FirstOrDefault();
                    if (caja != null)
                    {
                        senia.idFactura = (int)caja.idFactura;
                    }
                }
                GlobalEntities.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                BaseUtil.LogText("ERROR MIGRACION SEÑAS", false);
                BaseUtil.LogException(ex);
                return false;
            }
        }

        #endregion
    }
}
