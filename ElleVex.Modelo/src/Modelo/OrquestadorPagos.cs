/*
 * Records customer payments as Pago entities, looks up card payments so they can be matched
 * against card settlements (RecaudoTarjeta), records those settlements together with cash
 * movements, soft-deletes payments with an optional current-account reversal, and runs read-only
 * Dapper reports on cheques and collections. Every Entity Framework method works on the one shared
 * context in GlobalEntities.Modelo, so an added or changed entity is written only when something
 * calls GlobalEntities.SaveChanges. RegistrarPagosDesdeSenia never saves, and
 * RegistrarPagosDesdeFactura saves only when asked, so the caller must commit. The card-payment
 * searches go through ObtenerPagosFiltrados and then through one of the Traducir variants, which
 * turn entities into PagoVO rows for the views.
 */
namespace ElleVex.Modelo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ElleVex.Entities;
    using ElleVex.Entities.ValueObjects;
    using BaseLibrary;
    using System.Data.SqlClient;
    using System.Collections;
    using System.Data.Objects;
    using System.Data.Common;
    using System.Data;
    using Dapper;
    using ElleVex.Modelo.Entities;

    /// <summary>
    /// Orchestrator for payments. The user stored in Usuario is the one EliminarPago stamps as the
    /// person who voided a payment.
    /// </summary>
    public class OrquestadorPagos : OrquestadorBase
    {
        // CONSTRUCTOR
        public OrquestadorPagos()
        {
            // The user is captured once, when the object is built. If Global.Usuario is later
            // reassigned, an existing instance keeps the earlier user.
            this.Usuario = Global.Usuario;
        }

        #region Métodos Públicos

        /// <summary>
        /// Regístrars the pagos desde factura.
        /// </summary>
        public void RegistrarPagosDesdeFactura(FacturaVO factura, int idFacturaARelacionar, Recibo recibo, bool save = true)
        {
            // When there are no payments, the method returns before the save step. Nothing pending
            // in the shared context is committed by this call.
            if (factura.Pagos == null)
            {
                // Ante el caso que no se hayan guardado pagos, igual hay que cerrar la venta y no debe fallar
                BaseUtil.LogText(string.Format("FACTURA SIN PAGOS: {0}", idFacturaARelacionar), false);
                return;
            }

            // Each PagoVO that passes the filter below becomes exactly one new Pago. All of them
            // share the invoice's client and date.
            foreach (PagoVO pagoVO in factura.Pagos)
            {
                // Excluye formas de pago sin valor y señas
                if (!pagoVO.EsSenia && pagoVO.Importe > 0)
                {
                    // Only scalar fields are copied here. The links to the receipt, the invoice
                    // and the payment type are set in the steps that follow.
                    Pago p = this.Traducir(factura, pagoVO);

                    // RECIBO
                    if (recibo != null)
                    {
                        // The same Recibo instance is attached to every payment of the invoice, so
                        // they all end up on one receipt.
                        p.Recibo = recibo;
                    }

                    // FACTURA
                    if (idFacturaARelacionar > 0)
                    {
                        // The receipt is linked to the invoice only when both a receipt and a
                        // positive invoice id are given. The assignment repeats for each payment
                        // with the same key.
                        if (recibo != null)
                        {
                            // Setting EntityKey links the entities by key alone, so the Factura
                            // row is never loaded into memory.
                            p.Recibo.FacturaReference.EntityKey = new System.Data.EntityKey("PuntoDeVentaEntities.Factura", "id", idFacturaARelacionar);
                        }
                        // An id of 0 or less leaves the payment without an invoice reference.
                        p.FacturaReference.EntityKey = new System.Data.EntityKey("PuntoDeVentaEntities.Factura", "id", idFacturaARelacionar);
                    }

                    // FORMAS DE PAGO
                    p.TipoPagoReference.EntityKey = new System.Data.EntityKey("PuntoDeVentaEntities.TipoPago", "id", pagoVO.IdTipoPago);

                    // The Pago is only queued in the context here. Nothing reaches the database
                    // until SaveChanges runs.
                    GlobalEntities.Modelo.AddToPago(p);
                }
            }

            // With save set to false, the caller can commit these payments in the same SaveChanges
            // as its own pending changes.
            if (save)
            {
                GlobalEntities.SaveChanges();
            }
        }

        /// <summary>
        /// Registrs the pagos desde senia.
        /// </summary>
        public void RegistrarPagosDesdeSenia(SeniaVO senia, Factura factura)
        {
            // Builds the payment from the deposit. Traducir looks up the client from
            // senia.idCliente and stamps the current time.
            Pago pag = this.Traducir(senia, factura);

            // FORMAS DE PAGO
            pag.TipoPagoReference.EntityKey = new System.Data.EntityKey("PuntoDeVentaEntities.TipoPago", "id", senia.idTipoPago);

            // The entity is only added to the context. This method never calls SaveChanges, so the
            // caller must commit it.
            GlobalEntities.Modelo.AddToPago(pag);
        }

        /// <summary>
        /// Obtiens the comprobantes by filtros.
        /// </summary>
        public IEnumerable<PagoVO> GetComprobantesByFiltros(PagoVO filtro)
        {
            List<PagoVO> pagosVO = new List<PagoVO>();

            // ObtenerPagosFiltrados returns only active card payments that match the filter. Each
            // one goes through the full Traducir, which may run up to two extra loads per payment
            // for Tarjeta and RecaudoTarjeta.
            this.ObtenerPagosFiltrados(filtro).ToList().ForEach(
                p =>
                {
                    pagosVO.Add(this.Traducir(p));
                });

            // Results are returned in ascending order of payment date.
            return pagosVO.ToList().OrderBy(pf => pf.Fecha);
        }

        /// <summary>
        /// Gets the comprobantes by filtros agrupados.
        /// </summary>
        public IEnumerable<PagoVO> GetComprobantesByFiltrosAgrupados(PagoVO filtro)
        {
            List<PagoVO> agrupados = new List<PagoVO>();
            IList<PagoVO> pagosVO = new List<PagoVO>();

            // Cargar pagos vo
            this.ObtenerPagosFiltrados(filtro).ToList().ForEach(
           p =>
           {
               // TraducirLotePago removes the word "Débito" from the card name. Because of that,
               // debit and credit payments on the same lot and card brand fall into the same group
               // below.
               pagosVO.Add(this.TraducirLotePago(p));
           });

            // Payments without a lot number are dropped. Rows are grouped by lot, normalised card
            // name and calendar day, so the time of day is ignored. For example, two "Visa"
            // payments on lot "12" on the same day, for 100 with 1 installment and for 50 with 3
            // installments, become one row with Importe 150 and CuotasAgrupadas "1,3". Null
            // installment counts are left out of that list.
            var agrupado = from pa in pagosVO
                           where pa.NumeroLote != null
                           group pa by new { pa.NumeroLote, pa.NombreTarjeta, pa.Fecha.Year, pa.Fecha.Month, pa.Fecha.Day } into gp
                           select new { NumeroLote = gp.Key.NumeroLote, NombreTarjeta = gp.Key.NombreTarjeta, Fecha = string.Format("{0}/{1}/{2}", gp.Key.Year, gp.Key.Month, gp.Key.Day), Importe = gp.Sum(s => s.Importe), CuotasAgrupadas = string.Join(",", gp.Where(s => s.CantidadCuotas.HasValue).Select(s => s.CantidadCuotas).Distinct()) };

            foreach (var item in agrupado)
            {
                // Fecha is rebuilt by parsing the year/month/day string from the grouping, so each
                // grouped row carries midnight of its day.
                agrupados.Add(new PagoVO
                {
                    NumeroLote = item.NumeroLote,
                    NombreTarjeta = item.NombreTarjeta,
                    Fecha = DateTime.Parse(item.Fecha),
                    Importe = item.Importe,
                    CuotasAgrupadas = item.CuotasAgrupadas
                });
            }

            // No sorting is applied to the grouped rows.
            return agrupados;
        }

        /// <summary>
        /// Gets the comprobantes by id recaudo.
        /// </summary>
        public IEnumerable<PagoVO> GetComprobantesByIdRecaudo(int idRecaudo)
        {
            IList<PagoVO> comprobantes = new List<PagoVO>();
            // A payment counts as active when its estado is null or equals EstadoPagoEnum.Activo.
            // Voided payments never appear in a settlement's list.
            int estadoActivo = (int)EstadoPagoEnum.Activo;
            GlobalEntities.Modelo.Pago.Where(p => p.IdRecaudoTarjeta == idRecaudo && (!p.estado.HasValue || (p.estado.HasValue && p.estado.Value == estadoActivo))).ToList().ForEach(c =>
            {
                comprobantes.Add(this.Traducir(c));
            });

            // The settlement's payments are returned in ascending order of payment date.
            return comprobantes.ToList().OrderBy(r => r.Fecha);
        }

        /// <summary>
        /// Gets the recaudos tarjeta by filtros.
        /// </summary>
        public IEnumerable<RecaudoTarjetaVO> GetRecaudosTarjetaByFiltros(RecaudoTarjetaVO filtro)
        {
            IList<RecaudoTarjetaVO> recaudosTarjeta = new List<RecaudoTarjetaVO>();

            // Tarjeta is included so that the card filter and the translated VO can read it
            // without another round trip.
            IQueryable<RecaudoTarjeta> query = GlobalEntities.Modelo.RecaudoTarjeta.Include("Tarjeta").AsQueryable();

            // This check runs a query of its own. When the table is empty, the method returns an
            // empty list straight away.
            if (!query.Any())
            {
                return new List<RecaudoTarjetaVO>();
            }

            // A null card, or a card with id 0, means no card filter.
            if (filtro.Tarjeta != null && filtro.Tarjeta.id != 0)
            {
                query = query.Where(r => r.Tarjeta.id == filtro.Tarjeta.id);
            }

            // When FechaDesde is DateTime.MinValue, no date filter is applied. Otherwise the query
            // is executed, and rows are kept in memory if their date falls between FechaDesde and
            // FechaHasta, inclusive at both ends and comparing only the day. A settlement at 18:30
            // on the FechaHasta day is kept.
            if (filtro.FechaDesde != DateTime.MinValue)
            {
                IList<RecaudoTarjeta> listaRecaudoTarjeta = new List<RecaudoTarjeta>();

                foreach (var recaudoTarjeta in query)
                {
                    if (recaudoTarjeta.fecha.Date >= filtro.FechaDesde.Date && recaudoTarjeta.fecha.Date <= filtro.FechaHasta.Date)
                    {
                        listaRecaudoTarjeta.Add(recaudoTarjeta);
                    }
                }
                // From here on the query is LINQ to Objects. The payment-count filter below is
                // evaluated in memory against each entity's Pago collection, not as SQL.
                query = listaRecaudoTarjeta.AsQueryable();
            }

            // A null TieneAsociadoComprobantes means no filter. True keeps settlements that have
            // at least one payment, and false keeps those that have none.
            if (filtro.TieneAsociadoComprobantes.HasValue)
            {
                if (filtro.TieneAsociadoComprobantes.Value)
                {
                    query = query.Where(r => r.Pago.Any());
                }
                else
                {
                    query = query.Where(r => !r.Pago.Any());
                }
            }

            // TraducirRecaudoTarjeta runs its own payment queries for each settlement, so the cost
            // grows with the number of rows.
            query.ToList().ForEach(r =>
            {
                recaudosTarjeta.Add(this.TraducirRecaudoTarjeta(r));
            });

            return recaudosTarjeta.ToList().OrderBy(rt => rt.Fecha);
        }

        /// <summary>
        /// Adds the recaudo tarjeta.
        /// </summary>
        public int AgregarRecaudoTarjeta(RecaudoTarjetaVO recaudoTarjeta)
        {
            // The new entity has no id yet. Its Tarjeta, date, amount and commission come from the
            // VO.
            RecaudoTarjeta r = this.TraducirRecaudoTarjeta(recaudoTarjeta);

            // Agregar recaudo tarjeta
            GlobalEntities.Modelo.AddToRecaudoTarjeta(r);

            // Agregar movimiento de caja (hoy no se guarda en caja hasta que no se recaude)
            OrquestadorCaja oCaja = new OrquestadorCaja();
            // The full settled amount is booked as an income movement in the main cash box.
            Caja movCaja = oCaja.CrearMovimientoCajaGrande(r.monto, "Comprobantes cobrados tarjeta", TipoCajaEnum.Ingreso);
            oCaja.IngresarMovimientoCajaGrande(movCaja);

            // Ingresar la diferencia (Comisión Tarjeta)
            if (r.Comision.HasValue)
            {
                // The commission is booked as a separate expense movement. For example, a monto of
                // 1000 with a Comision of 30 gives an income of 1000 and an expense of 30, which
                // nets 970 in the cash box.
                Caja movCajaComision = oCaja.CrearMovimientoCajaGrande(r.Comision.Value, "Comisión Tarjeta", TipoCajaEnum.Egreso);
                oCaja.IngresarMovimientoCajaGrande(movCajaComision);
            }

            // Commit
            GlobalEntities.SaveChanges();

            // The id is read after SaveChanges, when Entity Framework has filled in any key that
            // the database generated.
            return r.id;
        }

        /// <summary>
        /// Actualizars the pago recaudado.
        /// </summary>
        public void ActualizarPagoRecaudado(IList<int> idsPagos, int idRecaudoTarjeta)
        {
            // Each id is loaded with its own query and committed with its own SaveChanges. If an
            // id fails partway through, the payments before it stay assigned to the settlement.
            foreach (int idPago in idsPagos)
            {
                // FirstOrDefault yields null when the id does not exist. The next line assumes the
                // payment was found.
                Pago pago = GlobalEntities.Modelo.Pago.Include("RecaudoTarjeta").Where(p => p.Id == idPago).FirstOrDefault();
                pago.IdRecaudoTarjeta = idRecaudoTarjeta;
                GlobalEntities.SaveChanges();
            }
        }

        /// <summary>
        /// Obtiens the pago desde senia.
        /// </summary>
        public PagoVO ObtenerPagoDesdeSenia(SeniaVO senia)
        {
            // SingleOrDefault returns null when no payment references the deposit and throws when
            // more than one does.
            Pago pago = GlobalEntities.Modelo.Pago.Where(p => p.idSenia == senia.id).SingleOrDefault();
            // The VO is marked EsSenia. RegistrarPagosDesdeFactura skips PagoVO items with this
            // mark, so a deposit is not recorded again as an invoice payment.
            return this.Traducir(pago, true);
        }

        /// <summary>
        /// Obtiens el total por tipo comprobantes cobrados
        /// </summary>
        public ResultadoOperacionGenerica<List<RecaudoTarjetaVO>> ObtenerTotalComprobantesCobrados(RecaudoTarjetaVO filtro)
        {
            // Exceptions are caught and returned inside the result object with its error flag set,
            // so callers must check the result rather than catch.
            try
            {
                // GetRecaudosTarjetaByFiltros already sorts by Fecha. The list is sorted again
                // here before it is materialised.
                List<RecaudoTarjetaVO> comprobantes = this.GetRecaudosTarjetaByFiltros(filtro).OrderBy(c => c.Fecha).ToList();

                return new ResultadoOperacionGenerica<List<RecaudoTarjetaVO>>("Se ha obtenido el total de comprobantes cobrados correctamente", comprobantes);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<RecaudoTarjetaVO>>(true, "No se ha podido obtener el total de comprobantes cobrados.", ex);
            }
        }

        /// <summary>
        /// Obtiens el total comprobantes a cobrar.
        /// </summary>
        public ResultadoOperacionGenerica<List<PagoVO>> ObtenerTotalComprobantesCobrar(PagoVO filtro)
        {
            try
            {
                // Uses the same filtering and ordering as GetComprobantesByFiltros, wrapped in a
                // result object.
                List<PagoVO> comprobantes = this.GetComprobantesByFiltros(filtro).OrderBy(c => c.Fecha).ToList();
                return new ResultadoOperacionGenerica<List<PagoVO>>("Se ha obtenido el total comprobantes a cobrar correctamente", comprobantes);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<PagoVO>>(true, "No se ha podido obtener el total comprobantes a cobrar.", ex);
            }
        }

        /// <summary>
        /// Obtiens el total por tipo comisiones cobradas.
        /// </summary>
        public ResultadoOperacionGenerica<List<RecaudoTarjetaVO>> ObtenerComisionesCobradas(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            try
            {
                List<RecaudoTarjetaVO> lista = new List<RecaudoTarjetaVO>();
                OrquestadorTarjeta oTarjeta = new OrquestadorTarjeta();
                Tarjeta tarjeta = null;

                // The upper bound is adjusted with DiaCompleto before it is used in the query.
                if (fechaHasta.HasValue)
                    fechaHasta = fechaHasta.Value.DiaCompleto();

                // Filtering and grouping by year, month and card run in the database. A null bound
                // disables that side of the range.
                var query = from rt in GlobalEntities.Modelo.RecaudoTarjeta
                            where (fechaDesde == null || rt.fecha >= fechaDesde.Value) &&
                                  (fechaHasta == null || rt.fecha <= fechaHasta.Value)
                            group rt by new { rt.fecha.Year, rt.fecha.Month, rt.idTarjeta } into r
                            select r;

                foreach (var recaudoTarjeta in query)
                {
                    // Each group causes one more lookup of the card through OrquestadorTarjeta.
                    tarjeta = oTarjeta.ObtenerTarjetaById(recaudoTarjeta.Key.idTarjeta);
                    lista.Add(new RecaudoTarjetaVO()
                    {
                        Tarjeta = tarjeta,
                        Comision = recaudoTarjeta.Sum(rt => rt.Comision),
                        Periodo = string.Format("{0}/ {1}", recaudoTarjeta.Key.Month, recaudoTarjeta.Key.Year)
                    });
                }

                return new ResultadoOperacionGenerica<List<RecaudoTarjetaVO>>("Se ha obtenido comisiones cobradas correctamente", lista);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<RecaudoTarjetaVO>>(true, "No se ha podido obtener las comisiones cobradas.", ex);
            }
        }

        /// <summary>
        /// Obtiens comprobantes by lote.
        /// </summary>
        public IEnumerable<PagoVO> GetComprobantesByLote(string lote, string tarjeta, bool editar)
        {
            IList<PagoVO> pagosVO = new List<PagoVO>();

            // Only card payments in the lot that are not yet assigned to a settlement are
            // returned. The card name is matched with Contains, so "Visa" also matches "Visa
            // Débito". There is no estado filter here, so voided payments also come back, and
            // TraducirLotePagoDetallado shows them as "Eliminado".
            GlobalEntities.Modelo.Pago.Include("Factura")
                .Where(p => p.idTarjeta.HasValue && p.numeroLote == lote && p.IdRecaudoTarjeta == null && p.Tarjeta.nombre.Contains(tarjeta))
                .ToList().ForEach(pago =>
                    {
                        pagosVO.Add(this.TraducirLotePagoDetallado(pago, editar));
                    });

            return pagosVO;
        }

        #endregion Métodos Públicos

        #region Métodos Privados

        private Pago Traducir(FacturaVO factura, PagoVO pago)
        {
            // The payment date is taken from the invoice, not from the PagoVO. Recibo, Factura and
            // TipoPago are linked afterwards by RegistrarPagosDesdeFactura.
            Pago p = new Pago()
            {
                Cliente = factura.Cliente,
                Fecha = factura.fecha,
                Importe = pago.Importe,
                numeroComprobante = pago.NumeroComprobante,
                numeroLote = pago.NumeroLote,
                idTarjeta = pago.IdTarjeta,
                Recargo = pago.Recargo,
                CantidadCuotas = pago.CantidadCuotas,
                IdTipoPago = pago.IdTipoPago
            };

            return p;
        }

        private Pago Traducir(SeniaVO senia, Factura factura)
        {
            // Calling .Value on idCliente throws InvalidOperationException when the deposit has no
            // client. The date is the current time, not the deposit's date.
            Pago p = new Pago()
            {
                Cliente = new OrquestadorClientes().ObtenerCliente(senia.idCliente.Value).Valores,
                Fecha = DateTime.Now,
                Importe = senia.monto,
                idSenia = senia.id,
                IdTipoPago = senia.idTipoPago,
                numeroComprobante = senia.NumeroComprobante,
                CantidadCuotas = (senia.idTipoPago == (int)TipoPagoEnum.Credito) ? 1 : (int?)null,
                Factura = factura
            };

            return p;
        }

        private PagoVO Traducir(Pago pago, bool esSenia = false)
        {
            // Each reference that is not loaded yet is loaded explicitly, with one query each,
            // before its navigation property is read.
            if (!pago.TarjetaReference.IsLoaded)
            {
                pago.TarjetaReference.Load();
            }

            if (!pago.RecaudoTarjetaReference.IsLoaded)
            {
                pago.RecaudoTarjetaReference.Load();
            }

            // Recaudado and PuedeSeleccionarPago are always opposites, since both come from
            // whether IdRecaudoTarjeta is set. NroFactura is read only when Factura is present.
            PagoVO pagoVO = new PagoVO()
            {
                IdPago = pago.Id,
                NumeroComprobante = pago.numeroComprobante,
                NumeroLote = pago.numeroLote,
                IdTarjeta = (pago.Tarjeta != null) ? (int?)pago.Tarjeta.id : null,
                Fecha = pago.Fecha,
                IdTipoPago = pago.IdTipoPago,
                Importe = pago.Importe,
                Recaudado = (pago.IdRecaudoTarjeta != null),
                FechaRecaudo = (pago.RecaudoTarjeta == null) ? string.Empty : pago.RecaudoTarjeta.fecha.ToShortDateString(),
                NombreTarjeta = (pago.Tarjeta != null) ? pago.Tarjeta.nombre : null,
                PuedeSeleccionarPago = (pago.IdRecaudoTarjeta == null),
                TipoPagoNombre = Cache.GetTipoPago(pago.IdTipoPago).descripcion,
                EsSenia = esSenia,
                NroFactura = (pago.Factura != null) ? pago.Factura.numero : null,
                Recargo = pago.Recargo
            };

            return pagoVO;
        }

        private PagoVO TraducirLotePago(Pago pago)
        {
            if (!pago.TarjetaReference.IsLoaded)
            {
                pago.TarjetaReference.Load();
            }

            if (!pago.RecaudoTarjetaReference.IsLoaded)
            {
                pago.RecaudoTarjetaReference.Load();
            }
            
            // The word "Débito" is removed and trailing spaces are trimmed, so "Visa Débito"
            // becomes "Visa". A payment without a card gets an empty name.
            var nombreTarjeta = string.Empty;
            if (pago.Tarjeta != null)
                nombreTarjeta = pago.Tarjeta.nombre.Replace("Débito", string.Empty).TrimEnd();

            // Only the fields used as grouping keys and totals in
            // GetComprobantesByFiltrosAgrupados are filled in.
            PagoVO pagoVO = new PagoVO()
            {
                NumeroLote = pago.numeroLote,
                IdTarjeta = (pago.Tarjeta != null) ? (int?)pago.Tarjeta.id : null,
                Fecha = pago.Fecha,
                Importe = pago.Importe,
                NombreTarjeta = nombreTarjeta,
                CantidadCuotas = pago.CantidadCuotas
            };

            return pagoVO;
        }

        private PagoVO TraducirLotePagoDetallado(Pago pago, bool puedeSeleccionar)
        {
            if (!pago.TarjetaReference.IsLoaded)
            {
                pago.TarjetaReference.Load();
            }

            if (!pago.RecaudoTarjetaReference.IsLoaded)
            {
                pago.RecaudoTarjetaReference.Load();
            }
            
            var nombreTarjeta = string.Empty;
            if (pago.Tarjeta != null)
                nombreTarjeta = pago.Tarjeta.nombre.Replace("Débito", string.Empty).TrimEnd();

            // A payment counts as not deleted when its estado is null or 0.
            var permiteEliminar = (!pago.estado.HasValue || (pago.estado.HasValue && pago.estado.Value == 0)) ? true : false;
            PagoVO pagoVO = new PagoVO()
            {
                IdPago = pago.Id,
                NumeroComprobante = pago.numeroComprobante,
                NumeroLote = pago.numeroLote,
                IdTarjeta = (pago.Tarjeta != null) ? (int?)pago.Tarjeta.id : null,
                Fecha = pago.Fecha,
                Importe = pago.Importe,
                NombreTarjeta = nombreTarjeta,
                PuedeSeleccionarPago = (permiteEliminar) ? puedeSeleccionar : false,
                PuedeEliminarPago = permiteEliminar,
                EliminarDescripcion = (permiteEliminar) ? "Eliminar" : "Eliminado",
                CantidadCuotas = pago.CantidadCuotas
            };

            return pagoVO;
        }

        private RecaudoTarjetaVO TraducirRecaudoTarjeta(RecaudoTarjeta recaudo)
        {
            // The query runs only when Any or FirstOrDefault is called, so each settlement costs
            // up to two database round trips.
            var pagosTarjeta = GlobalEntities.Modelo.Pago.Where(p => p.IdRecaudoTarjeta == recaudo.id);
            var tienePagos = pagosTarjeta.Any();

            // The visibility strings are passed straight through to the view. NumeroLote comes
            // from the first linked payment returned, and no ordering is applied to pick it.
            return new RecaudoTarjetaVO()
            {
                IdRecaudo = recaudo.id,
                Fecha = recaudo.fecha,
                Tarjeta = recaudo.Tarjeta,
                Monto = recaudo.monto,
                TieneAsociadoComprobantes = tienePagos,
                VisibilitadVerComprobantes = (tienePagos) ? "visible" : "collapsed",
                NumeroLote = (tienePagos) ? pagosTarjeta.FirstOrDefault().numeroLote : string.Empty
            };
        }

        private RecaudoTarjeta TraducirRecaudoTarjeta(RecaudoTarjetaVO recaudoTarjeta)
        {
            // Builds the entity without an id, for AgregarRecaudoTarjeta to insert.
            return new RecaudoTarjeta()
            {
                Tarjeta = recaudoTarjeta.Tarjeta,
                fecha = recaudoTarjeta.Fecha,
                monto = recaudoTarjeta.Monto,
                Comision = recaudoTarjeta.Comision
            };
        }

        /// <summary>
        /// Obtiens pagos cheque.
        /// </summary>
        public IEnumerable<Cheque> ObtenerPagosCheque(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            IEnumerable<Cheque> cheques;

            // Dapper: Es un micro-ORM, que no es un componente de ADO.NET, ni reemplaza su funcionamiento, sino que le agrega nuevas capacidades.
            if (fechaHasta.HasValue)
                fechaHasta = fechaHasta.Value.DiaCompleto();

            // The using block disposes the connection from GlobalEntities.Connection when the
            // block exits.
            using (IDbConnection db = GlobalEntities.Connection)
            {
                db.Open();
                // Cheques are found by joining the cheque number to the payment's
                // numerocomprobante. Only payments without a client are kept. The inner join on
                // proveedor drops any cheque that has no supplier. The issuer name falls back from
                // the client's razonSocial to the emisorendosante column. If either bound is null,
                // BETWEEN compares against NULL and no rows match. Dapper's Query buffers by
                // default, so the rows are already read before Close.
                cheques = db.Query<Cheque>(@"SELECT p.fecha, c.numero, c.importe, coalesce(cli.razonSocial, emisorendosante) emisorendosante, pro.razonSocial razonSocialProveedor, b.nombre banco
                                                    FROM pago p 
                                                    inner join cheque c on c.numero = p.numerocomprobante
                                                    inner join banco b on b.id = c.idbanco
                                                    inner JOIN proveedor pro on pro.id = c.idProveedor
                                                    LEFT JOIN cliente cli on cli.id = c.idCliente
                                                    WHERE p.fecha between @fechaDesde and @fechaHasta and p.idcliente is null and p.idtipopago = 4
                                                    order by p.fecha desc", new { fechaDesde, fechaHasta });
                db.Close();
            }

            return cheques;
        }

        /// <summary>
        /// Obtiens cobranzas cheque.
        /// </summary>
        public IEnumerable<Cheque> ObtenerCobranzasCheque(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            IEnumerable<Cheque> cheques;

            // Dapper: Es un micro-ORM, que no es un componente de ADO.NET, ni reemplaza su funcionamiento, sino que le agrega nuevas capacidades.
            if (fechaHasta.HasValue)
                fechaHasta = fechaHasta.Value.DiaCompleto();

            using (IDbConnection db = GlobalEntities.Connection)
            {
                db.Open();
                // This mirrors ObtenerPagosCheque, but for payments that have a client. Here the
                // client join is required and the supplier join is optional.
                cheques = db.Query<Cheque>(@"SELECT p.fecha, c.numero, c.importe, coalesce(cli.razonSocial, emisorendosante) emisorendosante, pro.razonSocial razonSocialProveedor, b.nombre banco
                                                    FROM pago p 
                                                    inner join cheque c on c.numero = p.numerocomprobante
                                                    inner join banco b on b.id = c.idbanco
                                                    left JOIN proveedor pro on pro.id = c.idProveedor
                                                    inner JOIN cliente cli on cli.id = c.idCliente
                                                    WHERE p.fecha between @fechaDesde and @fechaHasta and p.idcliente is not null and p.idtipopago = 4
                                                    order by p.fecha desc", new { fechaDesde, fechaHasta });
                db.Close();
            }

            return cheques;
        }

        private IQueryable<Pago> ObtenerPagosFiltrados(PagoVO filtro)
        {
            // The base set is card payments only, with Factura included so that Traducir can read
            // the invoice number.
            IQueryable<Pago> query = GlobalEntities.Modelo.Pago.Include("Factura").Where(p => p.idTarjeta.HasValue).AsQueryable();

            // This runs a query of its own. When there are no card payments at all, it returns an
            // empty queryable.
            if (!query.Any())
            {
                return new List<Pago>().AsQueryable();
            }

            // Búsqueda por lote o comprobante (p => p.numeroComprobante == filtro.NumeroComprobante || p.numeroLote == filtro.NumeroLote)
            if (!string.IsNullOrEmpty(filtro.NumeroComprobante) && !string.IsNullOrEmpty(filtro.NumeroLote))
            {
                if (filtro.BuscarNumeroLoteORComprobante)
                {
                    query = query.Where(p => p.numeroComprobante == filtro.NumeroComprobante || p.numeroLote == filtro.NumeroLote);
                }
                else
                {
                    query = query.Where(p => p.numeroComprobante == filtro.NumeroComprobante && p.numeroLote == filtro.NumeroLote);
                }

            }

            if (filtro.IdTarjeta.HasValue)
            {
                // A card id of 0 is treated the same as no card filter.
                if (filtro.IdTarjeta.Value != 0)
                {
                    query = query.Where(p => p.idTarjeta == filtro.IdTarjeta.Value);
                }
            }

            // True keeps payments already assigned to a settlement, and false keeps those not yet
            // assigned.
            if (filtro.Recaudado.HasValue)
            {
                if (filtro.Recaudado.Value)
                {
                    query = query.Where(p => p.IdRecaudoTarjeta.HasValue);
                }
                else
                {
                    query = query.Where(p => !p.IdRecaudoTarjeta.HasValue);
                }
            }

            // As in GetRecaudosTarjetaByFiltros, the query is executed here and the date range is
            // applied in memory, inclusive and by day. Every filter after this step also runs in
            // memory.
            if (filtro.FechaDesde != DateTime.MinValue)
            {
                List<Pago> listaPago = new List<Pago>();

                foreach (var pago in query)
                {
                    if (pago.Fecha.Date >= filtro.FechaDesde.Date && pago.Fecha.Date <= filtro.FechaHasta.Date)
                    {
                        listaPago.Add(pago);
                    }
                }
                query = listaPago.AsQueryable();
            }

            int estadoActivo = (int)EstadoPagoEnum.Activo;
            // Voided payments are dropped last. Without a date filter this is part of the SQL
            // query; otherwise it runs over the in-memory list.
            return query.Where(p => !p.estado.HasValue || (p.estado.HasValue && p.estado.Value == estadoActivo)).AsQueryable();
        }

        public void EliminarPago(int idPago, bool contraAsientoCtaCte)
        {
            // This is a soft delete. The row is kept, marked Eliminado, and stamped with the void
            // time and the user captured in the constructor.
            Pago pagoToEliminar = GlobalEntities.Modelo.Pago.Where(p => p.Id == idPago).FirstOrDefault();
            if (pagoToEliminar == null)
                throw new NullReferenceException();

            pagoToEliminar.estado = (int)EstadoPagoEnum.Eliminado;
            pagoToEliminar.fechaAnulado = DateTime.Now;
            pagoToEliminar.idUsuarioAnula = this.Usuario.id;

            // A reversal is written only when it is requested, the payment has a positive invoice
            // id, that invoice exists, and it has a positive client id. Otherwise only the estado
            // change is saved.
            if (contraAsientoCtaCte)
            {
                // Contraasiento de cta cte
                if (pagoToEliminar.IdFactura.HasValue)
                {
                    if (pagoToEliminar.IdFactura.Value > 0)
                    {
                        Factura facturaRelacionada = GlobalEntities.Modelo.Factura.Where(f => f.id == pagoToEliminar.IdFactura).FirstOrDefault();
                        if (facturaRelacionada != null)
                        {
                            if (facturaRelacionada.idCliente.HasValue)
                            {
                                if (facturaRelacionada.idCliente.Value > 0)
                                {
                                    // Detalle del pago
                                    string detallePago = string.Empty;
                                    // The voucher and lot detail is added only when both values
                                    // are present.
                                    if (!string.IsNullOrEmpty(pagoToEliminar.numeroComprobante) && !string.IsNullOrEmpty(pagoToEliminar.numeroLote))
                                    {
                                        detallePago = string.Format("COMPR {0} LOTE {1}", pagoToEliminar.numeroComprobante, pagoToEliminar.numeroLote);
                                    }

                                    var oCtaCte = new OrquestadorCtaCte();
                                    // The description follows the pattern "PAGO ANULADO FAC
                                    // {invoice number} {detail}". For invoice 15, voucher "A1" and
                                    // lot "7", it reads "PAGO ANULADO FAC 15 COMPR A1 LOTE 7".
                                    // Without the detail, the text ends in a trailing space.
                                    CtaCte mvtoCtaCte = oCtaCte.CrearMovimiento(false, pagoToEliminar.Importe, string.Format("PAGO ANULADO FAC {0} {1}", facturaRelacionada.numero, detallePago), facturaRelacionada.idCliente.Value, facturaRelacionada);
                                    // The Cliente entity is loaded from the context and set on the
                                    // movement explicitly.
                                    mvtoCtaCte.Cliente = GlobalEntities.Modelo.Cliente.Where(c => c.id == facturaRelacionada.idCliente.Value).FirstOrDefault();
                                    oCtaCte.IngresarMovimiento(mvtoCtaCte);
                                }
                            }
                        }
                    }
                }
            }

            // Commits the estado change together with anything the account-movement calls left
            // pending in the shared context.
            GlobalEntities.SaveChanges();
        }

        public void EliminarPagosFactura(Factura factura)
        {
            // Passing false means no account reversal is written for these payments. Each
            // EliminarPago call saves on its own, so earlier payments stay voided even if a later
            // one fails.
            foreach (var pago in factura.Pago)
            {
                try
                {
                    EliminarPago(pago.Id, false);
                }
                catch (Exception ex)
                {
                    // En caso que luego de eliminar el último pago de la factura falle el ctacte de otro pago
                    BaseUtil.LogException(ex);
                }
            }
            // A final SaveChanges commits anything still pending after the loop.
            GlobalEntities.SaveChanges();
        }

        /// <summary>
        /// Obtiens cobranzas.
        /// </summary>
        public IEnumerable<CobranzasPagosVO> ObtenerCobranzas(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            IEnumerable<CobranzasPagosVO> cobranzas;

            // Dapper: Es un micro-ORM, que no es un componente de ADO.NET, ni reemplaza su funcionamiento, sino que le agrega nuevas capacidades.
            if (fechaHasta.HasValue)
                fechaHasta = fechaHasta.Value.DiaCompleto();

            using (IDbConnection db = GlobalEntities.Connection)
            {
                db.Open();
                // DISTINCT removes duplicate rows. Only payments that have both a receipt and an
                // invoice are included. A payment without a client is shown as 'Consumidor Final'.
                // The date range applies to the invoice date, not the payment date, and a null
                // bound disables that side. Annulled invoices and invoices whose origen is
                // 'manual' are excluded.
                cobranzas = db.Query<CobranzasPagosVO>(@"select distinct p.fecha, r.numero recibo, 
                coalesce(c.razonsocial,'Consumidor Final') razonSocial, 
                f.fecha fechaFactura, f.numero factura, p.Importe, tp.descripcion medioPago
                from pago p 
                inner join recibo r on r.id = p.idrecibo
                left join cliente c on c.id = p.IdCliente
                inner join TipoPago tp on tp.id = p.IdTipoPago
                inner join factura f on f.id = p.IdFactura  WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL  AND f.idtipofactura IN (1,2,3)  and f.origen <> 'manual'", new { FechaDesde = fechaDesde, FechaHasta = fechaHasta });
                db.Close();
            }

            return cobranzas;
        }

        /// <summary>
        /// Obtiens pagos f c.
        /// </summary>
        public IEnumerable<CobranzasPagosVO> ObtenerPagosFC(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            IEnumerable<CobranzasPagosVO> pagos;

            // Dapper: Es un micro-ORM, que no es un componente de ADO.NET, ni reemplaza su funcionamiento, sino que le agrega nuevas capacidades.
            if (fechaHasta.HasValue)
                fechaHasta = fechaHasta.Value.DiaCompleto();

            using (IDbConnection db = GlobalEntities.Connection)
            {
                db.Open();
                // This is the supplier-side report. Each supplier account row is joined to its
                // supplier and purchase invoice. The date filter and the payment method both come
                // from the purchase invoice, and a null bound disables that side of the range.
                pagos = db.Query<CobranzasPagosVO>(@"select c.fecha, p.razonSocial razonSocial, fc.fecha fechaFactura, 
                fc.numeroFactura factura, c.importe, tp.descripcion medioPago
                from CtaCteProveedor c 
                inner join proveedor p on p.id = c.idProveedor
                inner join FacturaCompra fc on fc.id = c.idFacturaCompra 
                inner join TipoPago tp on tp.id = fc.IdTipoPago
                WHERE (@FechaDesde IS NULL OR fc.fecha >= @FechaDesde) 
                AND (@FechaHasta IS NULL OR fc.fecha <= @FechaHasta)", new { FechaDesde = fechaDesde, FechaHasta = fechaHasta });
                db.Close();
            }

            return pagos;
        }
        #endregion Métodos Privados
    }
}
