/*
 * Creates, saves, annuls and queries movements of the till and the big box, both kept in the Caja
 * table and told apart by cajaGrande. The Crear methods only build a Caja with the current user,
 * date and amounts split by means of payment; the Ingresar methods then give it its identificador
 * and running saldo from the last movement and store it through GlobalEntities. Annulled rows are
 * filtered out by Movimientos, so they drop out of every balance and list built on it. The
 * closing, expense and per-user reports go straight to SQL through Dapper.
 */
namespace ElleVex.Modelo
{
    using BaseLibrary;
    using Dapper;
    using ElleVex.Entities;
    using ElleVex.Entities.ValueObjects;
    using ElleVex.ImpresoraFiscal;
    using ElleVex.Modelo.Entities.ValueObjects;
    using ElleVex.Modelo.Fiscal;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    /// <summary>
    /// The till (caja chica) and the big cash box (caja grande, cajaGrande = true). A till shift
    /// starts with an Apertura movement that gets a new identificador; every movement until the
    /// Cierre carries that identificador, and saldo is the cash in the till after each movement.
    /// The big box keeps one identificador per opening (a CajaGrande movement of the service or an
    /// Apertura of the back office) and its own running saldo.
    /// </summary>
    public class OrquestadorCaja : OrquestadorBase
    {
        public OrquestadorCaja()
        {
            // Movements record this user's id and name; with no logged user Nuevo stores id 0 and
            // an empty name.
            this.Usuario = Global.Usuario;
        }

        #region Turno
        private static IQueryable<Caja> Movimientos(bool cajaGrande)
        {
            // Till and big-box queries start here, so annulled movements count toward no balance,
            // shift list or total built on it.
            return GlobalEntities.Modelo.Caja.Where(c => c.cajaGrande == cajaGrande && !c.anulado);
        }

        private static Caja UltimoMovimiento(bool cajaGrande)
        {
            // The highest id is taken as the latest movement, not the date; whether the till is
            // open and its balance both come from this one row.
            return Movimientos(cajaGrande).OrderByDescending(c => c.id).FirstOrDefault();
        }

        private static List<Caja> MovimientosTurno(Guid identificador)
        {
            // Till movements only, in insertion order, so the Apertura comes first.
            return Movimientos(false).Where(c => c.identificador == identificador).OrderBy(c => c.id).ToList();
        }

        /// <summary>
        /// Cash moves out on these types and in on the others. A close's Diferencia is stored with
        /// its sign (a shortfall negative), so it is added as it is.
        /// </summary>
        private static int Signo(int idTipoCaja)
        {
            // Example: an Egreso of 300 lowers the till by 300; an Ingreso or DiferenciaAFavor of
            // 300 raises it.
            return idTipoCaja == (int)TipoCajaEnum.Egreso || idTipoCaja == (int)TipoCajaEnum.DiferenciaEnContra ? -1 : 1;
        }

        public bool EstaCajaAbierta()
        {
            Caja ultimo = UltimoMovimiento(false);
            // No movement at all counts as closed; anything other than a Cierre after an Apertura
            // keeps it open.
            return ultimo != null && ultimo.idTipoCaja != (int)TipoCajaEnum.Cierre;
        }

        /// <summary>Opened by the service (CajaGrande) or the back office (Apertura), closed by CierreStatico.</summary>
        public bool EstaCajaGrandeAbierta()
        {
            // Only openings and CierreStatico count, so income and expense between them do not
            // change whether the box is open.
            Caja ultimo = Movimientos(true).Where(c => c.idTipoCaja == (int)TipoCajaEnum.CajaGrande || c.idTipoCaja == (int)TipoCajaEnum.Apertura || c.idTipoCaja == (int)TipoCajaEnum.CierreStatico)
                .OrderByDescending(c => c.id).FirstOrDefault();
            return ultimo != null && ultimo.idTipoCaja != (int)TipoCajaEnum.CierreStatico;
        }

        /// <summary>The identificador of the big box's last opening (by the service or the back office), whoever opened it.</summary>
        public Guid ObtenerIdentificadorGrande(int idUsuario)
        {
            Caja apertura = Movimientos(true).Where(c => c.idTipoCaja == (int)TipoCajaEnum.CajaGrande || c.idTipoCaja == (int)TipoCajaEnum.Apertura).OrderByDescending(c => c.id).FirstOrDefault();
            // Guid.Empty when the big box has no opening at all.
            return apertura != null ? apertura.identificador : Guid.Empty;
        }

        /// <summary>
        /// The till shift that a big-box movement closed: the Cierre of the same user at the same
        /// time, or the last one before it.
        /// </summary>
        public Guid ObtenerIdentificadorCierre(Caja movimiento)
        {
            // Matches by user and by a date no later than the movement, newest first; Guid.Empty
            // when that user has no earlier Cierre.
            Caja cierre = Movimientos(false).Where(c => c.idTipoCaja == (int)TipoCajaEnum.Cierre && c.fecha <= movimiento.fecha && c.idUsuario == movimiento.idUsuario)
                .OrderByDescending(c => c.fecha).FirstOrDefault();
            return cierre != null ? cierre.identificador : Guid.Empty;
        }

        public decimal ObtenerSaldo()
        {
            Caja ultimo = UltimoMovimiento(false);
            // A closed till reports 0 even though its Cierre row keeps the counted total as saldo.
            return ultimo != null && ultimo.idTipoCaja != (int)TipoCajaEnum.Cierre ? ultimo.saldo : 0;
        }

        public decimal ObtenerSaldoCajaGrande()
        {
            Caja ultimo = UltimoMovimiento(true);
            // The big box balance is the last movement's saldo, whatever its type, and 0 when
            // there is none.
            return ultimo != null ? ultimo.saldo : 0;
        }

        /// <summary>
        /// What the open shift should hold: the opening balance, and the cash, credit, debit and
        /// cheque that came in less what went out.
        /// </summary>
        public CajaVO ObtenerSaldoCierreCaja()
        {
            // Everything starts at zero, so a closed or never opened till gives this CajaVO with
            // Identificador unset.
            var vo = new CajaVO { MontoEfectivo = 0, MontoCredito = 0, MontoDebito = 0, MontoCheque = 0, SaldoInicial = 0 };
            Caja ultimo = UltimoMovimiento(false);
            if (ultimo == null || ultimo.idTipoCaja == (int)TipoCajaEnum.Cierre)
                return vo;

            vo.Identificador = ultimo.identificador;
            // The Apertura goes to SaldoInicial only; every other movement adds or subtracts its
            // four parts by Signo. Example: Apertura 500, a sale of 200 cash and 100 credit, and
            // an Egreso of 50 give SaldoInicial 500, MontoEfectivo 150 and MontoCredito 100.
            foreach (Caja c in MovimientosTurno(ultimo.identificador))
            {
                if (c.idTipoCaja == (int)TipoCajaEnum.Apertura)
                {
                    vo.SaldoInicial += c.monto;
                    continue;
                }
                int signo = Signo(c.idTipoCaja);
                vo.MontoEfectivo += signo * c.monto;
                vo.MontoCredito += signo * (c.montoCredito ?? 0);
                vo.MontoDebito += signo * (c.montoDebito ?? 0);
                vo.MontoCheque += signo * (c.montoCheque ?? 0);
            }
            // Saldo and Total hold the same figure, the one CajaVO.GetTotal returns.
            vo.Saldo = vo.GetTotal(true);
            vo.Total = vo.Saldo;
            return vo;
        }
        #endregion

        #region Crear movimientos
        private Caja Nuevo(bool cajaGrande, decimal monto, string descripcion, TipoCajaEnum tipo)
        {
            // fecha is the local clock at creation; identificador and saldo stay unset until an
            // Ingresar method, or CrearMovimientoCajaSenia, fills them.
            return new Caja
            {
                cajaGrande = cajaGrande,
                fecha = DateTime.Now,
                monto = monto,
                descripcion = descripcion,
                idTipoCaja = (int)tipo,
                idUsuario = Usuario != null ? Usuario.id : 0,
                nombreUsuario = Usuario != null ? Usuario.nombreUsuario : string.Empty
            };
        }

        public Caja CrearMovimiento(bool crearCama, decimal monto, string descripcion, TipoCajaEnum tipo, Factura factura = null)
        {
            // crearCama is stored as cajaGrande.
            Caja caja = Nuevo(crearCama, monto, descripcion, tipo);
            if (factura != null)
                caja.idFactura = factura.id;
            return caja;
        }

        /// <summary>A closing or opening: the cash and the card and cheque amounts come from the counted values.</summary>
        public Caja CrearMovimiento(bool crearCama, CajaVO datos, string descripcion, TipoCajaEnum tipo, Factura factura = null)
        {
            // When MontoEfectivo is null the plain Monto is used as cash; an idFactura in datos
            // takes the place of the invoice passed in.
            Caja caja = CrearMovimiento(crearCama, datos.MontoEfectivo ?? datos.Monto, descripcion, tipo, factura);
            caja.montoCredito = datos.MontoCredito;
            caja.montoDebito = datos.MontoDebito;
            caja.montoCheque = datos.MontoCheque;
            if (datos.idFactura.HasValue)
                caja.idFactura = datos.idFactura;
            return caja;
        }

        public Caja CrearMovimientoCliente(decimal monto, string descripcion, TipoCajaEnum tipo, int idCliente, bool aplicaBalanceDiario, bool puedeCerrarCtaCte, FacturaVO factura)
        {
            Caja caja = Nuevo(false, monto, descripcion, tipo);
            caja.idCliente = idCliente;
            // An invoice not yet saved (id 0) leaves idFactura null.
            if (factura != null && factura.id > 0)
                caja.idFactura = factura.id;
            SepararPagos(caja, factura);
            return caja;
        }

        public Caja CrearMovimientoProveedor(decimal monto, string descripcion, TipoCajaEnum tipo, int idProveedor, bool aplicaBalanceDiario, bool puedeCerrarCtaCte, FacturaVO factura)
        {
            Caja caja = Nuevo(false, monto, descripcion, tipo);
            caja.idProveedor = idProveedor;
            if (factura != null && factura.id > 0)
                caja.idFactura = factura.id;
            SepararPagos(caja, factura);
            return caja;
        }

        /// <summary>
        /// The payments taken in the multiple-payment window (F8): credit, debit and cheque go to
        /// their own amounts and the rest of the amount stays as cash.
        /// </summary>
        private static void SepararPagos(Caja caja, FacturaVO factura)
        {
            if (factura == null || factura.Pagos == null || factura.Pagos.Count == 0)
                return;
            caja.montoCredito = factura.Pagos.Where(p => p.IdTipoPago == (int)TipoPagoEnum.Credito).Sum(p => p.Importe);
            caja.montoDebito = factura.Pagos.Where(p => p.IdTipoPago == (int)TipoPagoEnum.Debito).Sum(p => p.Importe);
            caja.montoCheque = factura.Pagos.Where(p => p.IdTipoPago == (int)TipoPagoEnum.Cheque).Sum(p => p.Importe);
            // Example: a total of 1000 with 300 credit and 200 cheque leaves monto 500 cash;
            // payments adding up to more than the amount make monto negative.
            caja.monto -= caja.montoCredito.Value + caja.montoDebito.Value + caja.montoCheque.Value;
        }

        public Caja CrearMovimientoCuenta(decimal monto, string descripcion, TipoCajaEnum tipo, int idCuenta, bool aplicaBalance)
        {
            Caja caja = Nuevo(false, monto, descripcion, tipo);
            caja.idCuenta = idCuenta;
            return caja;
        }

        public Caja CrearMovimientoCajaGrande(decimal monto, string descripcion, TipoCajaEnum tipo, Factura factura = null)
        {
            return CrearMovimiento(true, monto, descripcion, tipo, factura);
        }

        public Caja CrearMovimientoClienteCajaGrande(decimal monto, string descripcion, TipoCajaEnum tipo, int idCliente, bool puedeCerrarCtaCte, FacturaVO factura)
        {
            // The till builder is reused and then flagged for the big box, so the payment split is
            // the same.
            Caja caja = CrearMovimientoCliente(monto, descripcion, tipo, idCliente, false, puedeCerrarCtaCte, factura);
            caja.cajaGrande = true;
            return caja;
        }

        public Caja CrearMovimientoProveedorCajaGrande(decimal monto, string descripcion, TipoCajaEnum tipo, int idProveedor, bool puedeCerrarCtaCte, FacturaVO factura)
        {
            Caja caja = CrearMovimientoProveedor(monto, descripcion, tipo, idProveedor, false, puedeCerrarCtaCte, factura);
            caja.cajaGrande = true;
            return caja;
        }

        public Caja CrearMovimientoCuentaCajaGrande(decimal monto, string descripcion, TipoCajaEnum tipo, int idCuenta, bool aplicaBalance)
        {
            Caja caja = CrearMovimientoCuenta(monto, descripcion, tipo, idCuenta, aplicaBalance);
            caja.cajaGrande = true;
            return caja;
        }

        /// <summary>A cheque deposited in the big box: its amount goes in the cheque column.</summary>
        public Caja CrearMovimientoChequeCajaGrande(decimal importe, string descripcion)
        {
            // monto stays 0 so the cheque is not counted as cash; IngresarMovimientoCajaGrande
            // still adds montoCheque to the balance.
            Caja caja = Nuevo(true, 0, descripcion, TipoCajaEnum.Ingreso);
            caja.montoCheque = importe;
            return caja;
        }

        /// <summary>Payments of an account movement split by kind: cash, credit, debit and cheque.</summary>
        public Caja CrearMovimientoCajaGrandeDesdeCtaCteConsiderandoPagos(IList<PagoVO> pagos, string descripcion, TipoCajaEnum tipo)
        {
            Caja caja = Nuevo(true, 0, descripcion, tipo);
            // A null list gives a movement with every amount zero; payments of any other type are
            // left out of all four amounts.
            pagos = pagos ?? new List<PagoVO>();
            caja.monto = pagos.Where(p => p.IdTipoPago == (int)TipoPagoEnum.Efectivo).Sum(p => p.Importe);
            caja.montoCredito = pagos.Where(p => p.IdTipoPago == (int)TipoPagoEnum.Credito).Sum(p => p.Importe);
            caja.montoDebito = pagos.Where(p => p.IdTipoPago == (int)TipoPagoEnum.Debito).Sum(p => p.Importe);
            caja.montoCheque = pagos.Where(p => p.IdTipoPago == (int)TipoPagoEnum.Cheque).Sum(p => p.Importe);
            return caja;
        }

        /// <summary>A deposit taken or returned in the till; the caller adds it to the model.</summary>
        public Caja CrearMovimientoCajaSenia(SeniaVO senia, TipoCajaEnum tipo)
        {
            // Trim drops the trailing space when cliente is null or empty.
            Caja caja = Nuevo(false, senia.monto, string.Format("Seña {0}", senia.cliente).Trim(), tipo);
            caja.idSenia = senia.id;
            caja.idFactura = senia.idFactura;
            caja.idCliente = senia.idCliente;
            // identificador and saldo are filled here because this movement is added by the caller
            // and not through IngresarMovimiento; with the till closed both stay unset.
            Caja ultimo = UltimoMovimiento(false);
            if (ultimo != null && ultimo.idTipoCaja != (int)TipoCajaEnum.Cierre)
            {
                caja.identificador = ultimo.identificador;
                // Example: last saldo 800 and a deposit of 100 returned as Egreso give saldo 700.
                caja.saldo = ultimo.saldo + Signo(caja.idTipoCaja) * caja.monto;
            }
            return caja;
        }
        #endregion

        #region Ingresar movimientos
        /// <summary>
        /// Saves a till movement in the open shift. An Apertura starts a new shift with its amount as
        /// balance; a Cierre keeps the counted total as the shift's last balance.
        /// </summary>
        public ResultadoOperacion IngresarMovimiento(Caja caja)
        {
            try
            {
                Caja ultimo = UltimoMovimiento(false);
                bool abierta = ultimo != null && ultimo.idTipoCaja != (int)TipoCajaEnum.Cierre;
                // Opening twice is refused, and any other type needs an open till.
                if (caja.idTipoCaja == (int)TipoCajaEnum.Apertura)
                {
                    if (abierta)
                        throw new ApplicationException("La caja ya se encuentra abierta.");
                    caja.identificador = Guid.NewGuid();
                    caja.saldo = caja.monto;
                }
                else
                {
                    if (!abierta)
                        throw new ApplicationException("La caja se encuentra cerrada.");
                    caja.identificador = ultimo.identificador;
                    // A Cierre's saldo is the counted total of the four means, not the running
                    // cash: 900 cash plus 100 debit gives 1000. Any other movement moves only the
                    // cash, from the previous saldo.
                    caja.saldo = caja.idTipoCaja == (int)TipoCajaEnum.Cierre
                        ? caja.monto + (caja.montoCredito ?? 0) + (caja.montoDebito ?? 0) + (caja.montoCheque ?? 0)
                        : ultimo.saldo + Signo(caja.idTipoCaja) * caja.monto;
                }
                // Forced to the till whatever the caller set.
                caja.cajaGrande = false;
                GlobalEntities.Modelo.AddToCaja(caja);
                GlobalEntities.SaveChanges();
                // caja.id is read after SaveChanges has stored the row.
                return new ResultadoOperacion("El movimiento de caja se ha ingresado correctamente.", caja.id);
            }
            catch (ApplicationException ex)
            {
                // The ApplicationException's own message is passed on; other errors get the
                // generic message below.
                return new ResultadoOperacion(true, ex.Message, ex);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacion(true, "No se ha podido ingresar el movimiento de caja.", ex);
            }
        }

        /// <summary>
        /// Saves the movement and, for a Cierre, runs the fiscal closings asked for; a printer that
        /// fails raises CierreFiscalException after the movement is saved.
        /// </summary>
        public ResultadoOperacion IngresarMovimiento(Caja caja, bool imprimirZ, bool reiniciarNumeroCierreFiscal)
        {
            ResultadoOperacion resultado = IngresarMovimiento(caja);
            // Fiscal closings run only after the Cierre was saved without error, so a printer
            // failure leaves the Cierre stored.
            if (!resultado.HuboError && caja.idTipoCaja == (int)TipoCajaEnum.Cierre)
                Cierres(imprimirZ, reiniciarNumeroCierreFiscal);
            return resultado;
        }

        /// <summary>Closes the shift in the name of the user who opened it.</summary>
        public ResultadoOperacion IngresarMovimientoUsuarioAnterior(Caja caja, bool imprimirZ, bool reiniciarNumeroCierreFiscal)
        {
            AsignarUsuarioApertura(caja, false);
            return IngresarMovimiento(caja, imprimirZ, reiniciarNumeroCierreFiscal);
        }

        private static void AsignarUsuarioApertura(Caja caja, bool cajaGrande)
        {
            Caja ultimo = UltimoMovimiento(false);
            if (ultimo == null)
                return;
            // The shift's Apertura supplies the user, or the last movement when none is found;
            // with no movement at all caja keeps the current user.
            Caja apertura = MovimientosTurno(ultimo.identificador).FirstOrDefault(c => c.idTipoCaja == (int)TipoCajaEnum.Apertura) ?? ultimo;
            caja.idUsuario = apertura.idUsuario;
            caja.nombreUsuario = apertura.nombreUsuario;
        }

        /// <summary>
        /// The fiscal side of a till closing: the Z closing on the configured printer and, when
        /// asked, the fiscal invoice numbers start again.
        /// </summary>
        public void Cierres(bool imprimirZ, bool reiniciarNumeroCierreFiscal)
        {
            if (imprimirZ)
            {
                try
                {
                    var conexion = new ConexionImpresora
                    {
                        Marca = Cache.Configuraciones.ImpresoraFiscalMarca,
                        Modelo = Cache.Configuraciones.ImpresoraFiscalModelo,
                        Puerto = Cache.Configuraciones.ImpresoraFiscalPuerto,
                        Velocidad = Convert.ToInt32(Cache.Configuraciones.ImpresoraFiscalVelocidad)
                    };
                    // A negative result from CierreZ counts as a failure.
                    if (Impresora.CierreZ(conexion) < 0)
                        throw new CierreFiscalException();
                }
                catch (CierreFiscalException)
                {
                    // Rethrown as it is so the general catch below does not log and wrap it again.
                    throw;
                }
                catch (Exception ex)
                {
                    BaseUtil.LogException(ex);
                    // Any other error, such as a speed that Convert.ToInt32 cannot read, is logged
                    // and reported as CierreFiscalException.
                    throw new CierreFiscalException();
                }
            }
            // Reached only when no Z was asked for or it succeeded, so a failed Z also skips the
            // number reset.
            if (reiniciarNumeroCierreFiscal)
            {
                // Each letter and credit-note series has its own parameter, all set to eight
                // zeros.
                foreach (string letra in new[] { "A", "B", "C", "NCA", "NCB", "NCC" })
                    OrquestadorParametros.GuardarConfiguracion("nroFacturaImpresoraFiscal" + letra, "00000000");
            }
        }

        public void CierresUsuarioAnterior(bool imprimirZ, bool reiniciarNumeroCierreFiscal)
        {
            // Runs the same fiscal closings as Cierres, with no user change.
            Cierres(imprimirZ, reiniciarNumeroCierreFiscal);
        }

        /// <summary>
        /// Saves a big-box movement under the open big box. Income adds to the balance, expense and the
        /// closing shortage take from it, and the opening and the closing set it to the counted amount; with
        /// save false the caller's later SaveChanges stores it.
        /// </summary>
        public ResultadoOperacion IngresarMovimientoCajaGrande(Caja caja, bool save = true)
        {
            try
            {
                caja.cajaGrande = true;
                // An identificador already set is kept; otherwise an Apertura starts a new one and
                // any other type joins the last opening.
                if (caja.identificador == Guid.Empty)
                    caja.identificador = caja.idTipoCaja == (int)TipoCajaEnum.Apertura ? Guid.NewGuid() : ObtenerIdentificadorGrande(caja.idUsuario);
                decimal saldo = ObtenerSaldoCajaGrande();
                decimal importe = caja.monto + (caja.montoCheque ?? 0) + (caja.montoCredito ?? 0) + (caja.montoDebito ?? 0);
                // The previous balance is the last big-box movement of any type. Example: balance
                // 2000 and an Egreso of 300 cash plus 200 cheque give 1500; an Ingreso of 500
                // gives 2500; an Apertura or CierreStatico counted at 1800 sets 1800.
                caja.saldo = caja.idTipoCaja == (int)TipoCajaEnum.CierreStatico || caja.idTipoCaja == (int)TipoCajaEnum.Apertura ? importe
                    : caja.idTipoCaja == (int)TipoCajaEnum.Egreso || caja.idTipoCaja == (int)TipoCajaEnum.DisminucionAnulacionCierre ? saldo - importe : saldo + importe;
                GlobalEntities.Modelo.AddToCaja(caja);
                if (save)
                    GlobalEntities.SaveChanges();
                return new ResultadoOperacion("El movimiento de caja se ha ingresado correctamente.", caja.id);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacion(true, "No se ha podido ingresar el movimiento de caja.", ex);
            }
        }

        public ResultadoOperacion IngresarMovimientoCajaGrandeUsuarioAnterior(Caja caja)
        {
            AsignarUsuarioApertura(caja, true);
            return IngresarMovimientoCajaGrande(caja, true);
        }

        /// <summary>Annuls the shift's last movement; the opening and the closing cannot be annulled.</summary>
        public ResultadoOperacion AnularUltimoMovimiento()
        {
            // Repeated calls annul backwards one movement at a time, since each annulled row drops
            // out of UltimoMovimiento, until an opening or closing is reached.
            return Anular(UltimoMovimiento(false));
        }

        public ResultadoOperacion AnularUltimoMovimientoCajaGrande()
        {
            return Anular(UltimoMovimiento(true));
        }

        private static ResultadoOperacion Anular(Caja ultimo)
        {
            try
            {
                // CajaGrande openings are protected too. Only the flag changes, so the previous
                // movement's saldo becomes the balance again: annulling an Egreso of 300 stored at
                // 700 brings the till back to 1000.
                if (ultimo == null || ultimo.idTipoCaja == (int)TipoCajaEnum.Apertura || ultimo.idTipoCaja == (int)TipoCajaEnum.Cierre || ultimo.idTipoCaja == (int)TipoCajaEnum.CajaGrande)
                    throw new ApplicationException("No hay un movimiento que se pueda anular.");
                ultimo.anulado = true;
                GlobalEntities.SaveChanges();
                return new ResultadoOperacion("El movimiento se ha anulado correctamente.", ultimo.id);
            }
            catch (ApplicationException ex)
            {
                return new ResultadoOperacion(true, ex.Message, ex);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacion(true, "No se ha podido anular el movimiento.", ex);
            }
        }
        #endregion

        #region Consultas
        private static CajaVO Traducir(Caja c)
        {
            // Monto and MontoEfectivo both take the cash amount; TipoCaja is empty when the
            // related type is not loaded.
            return new CajaVO
            {
                id = c.id,
                Identificador = c.identificador,
                Fecha = c.fecha,
                Descripcion = c.descripcion,
                IdTipoCaja = c.idTipoCaja,
                TipoCaja = c.TipoCaja != null ? c.TipoCaja.descripcion : string.Empty,
                Monto = c.monto,
                MontoEfectivo = c.monto,
                MontoCredito = c.montoCredito,
                MontoDebito = c.montoDebito,
                MontoCheque = c.montoCheque,
                Saldo = c.saldo,
                Usuario = c.nombreUsuario,
                idFactura = c.idFactura
            };
        }

        /// <summary>The movements of the open shift, or of the last one when the till is closed.</summary>
        public ResultadoOperacionGenerica<List<CajaVO>> ListarMovimientos()
        {
            try
            {
                Caja ultimo = UltimoMovimiento(false);
                // The shift is that of the newest movement, so after a Cierre the closed shift is
                // still listed until the next Apertura.
                var lista = ultimo == null ? new List<CajaVO>() : MovimientosTurno(ultimo.identificador).Select(Traducir).ToList();
                return new ResultadoOperacionGenerica<List<CajaVO>>("Los movimientos de caja se han obtenido correctamente.", lista);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<CajaVO>>(true, "No se han podido obtener los movimientos de caja.", ex);
            }
        }

        public ResultadoOperacionGenerica<List<Caja>> ListarMovimientos(Guid identificador)
        {
            try
            {
                // Any shift by its identificador, returned as entities rather than CajaVO.
                return new ResultadoOperacionGenerica<List<Caja>>("Los movimientos de caja se han obtenido correctamente.", MovimientosTurno(identificador));
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<Caja>>(true, "No se han podido obtener los movimientos de caja.", ex);
            }
        }

        /// <summary>The movements of the open big box.</summary>
        public ResultadoOperacionGenerica<List<Caja>> ListarMovimientosCajaGrande()
        {
            try
            {
                // The box is chosen by its last opening, whoever opened it.
                Guid identificador = ObtenerIdentificadorGrande(Usuario != null ? Usuario.id : 0);
                var lista = Movimientos(true).Where(c => c.identificador == identificador).OrderBy(c => c.id).ToList();
                return new ResultadoOperacionGenerica<List<Caja>>("Los movimientos de caja se han obtenido correctamente.", lista);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<Caja>>(true, "No se han podido obtener los movimientos de caja.", ex);
            }
        }

        public ResultadoOperacionGenerica<List<Caja>> ListarMovimientosCajaGrande(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            // Both dates are optional; annulled movements are excluded by Movimientos.
            return MovimientosEntre(true, fechaDesde, fechaHasta, null, "Los movimientos de caja se han obtenido correctamente.");
        }

        private static ResultadoOperacionGenerica<List<Caja>> MovimientosEntre(bool cajaGrande, DateTime? fechaDesde, DateTime? fechaHasta, Func<Caja, bool> filtro, string mensaje)
        {
            try
            {
                if (fechaHasta.HasValue)
                    fechaHasta = BaseUtil.DiaCompleto(fechaHasta.Value);
                var lista = Movimientos(cajaGrande).Where(c => (!fechaDesde.HasValue || c.fecha >= fechaDesde.Value) && (!fechaHasta.HasValue || c.fecha <= fechaHasta.Value))
                    .OrderBy(c => c.id).ToList();
                // The extra filter is a Func, so it runs in memory on the list already loaded by
                // date.
                if (filtro != null)
                    lista = lista.Where(filtro).ToList();
                return new ResultadoOperacionGenerica<List<Caja>>(mensaje, lista);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<Caja>>(true, "No se han podido obtener los movimientos de caja.", ex);
            }
        }

        public ResultadoOperacionGenerica<List<Caja>> ObtenerMovimientosIngresoCajaGrande(DateTime? fechaDesde, DateTime? fechaHasta, int idTipoCaja)
        {
            // The same query serves income and expense; idTipoCaja decides what comes back and
            // only the message differs.
            return MovimientosEntre(true, fechaDesde, fechaHasta, c => c.idTipoCaja == idTipoCaja, "Los ingresos se han obtenido correctamente.");
        }

        public ResultadoOperacionGenerica<List<Caja>> ObtenerMovimientosEgresoCajaGrande(DateTime? fechaDesde, DateTime? fechaHasta, int idTipoCaja)
        {
            return MovimientosEntre(true, fechaDesde, fechaHasta, c => c.idTipoCaja == idTipoCaja, "Los egresos se han obtenido correctamente.");
        }

        /// <summary>Till differences found at closings (in favour, against, or plain).</summary>
        public ResultadoOperacionGenerica<List<Caja>> ObtenerDiferenciaCajaPorUsuario(DateTime? fechaDesde, DateTime? fechaHasta, int? idUsuario)
        {
            return MovimientosEntre(false, fechaDesde, fechaHasta,
                c => (c.idTipoCaja == (int)TipoCajaEnum.DiferenciaAFavor || c.idTipoCaja == (int)TipoCajaEnum.DiferenciaEnContra || c.idTipoCaja == (int)TipoCajaEnum.Diferencia)
                    && (!idUsuario.HasValue || idUsuario == 0 || c.idUsuario == idUsuario.Value),
                "Las diferencias de caja se han obtenido correctamente.");
        }

        public ResultadoOperacionGenerica<List<EgresoProveedorVO>> ObtenerMovimientosEgresoCajaGrandeConProveedores(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            var movimientos = MovimientosEntre(true, fechaDesde, fechaHasta, c => c.idTipoCaja == (int)TipoCajaEnum.Egreso, string.Empty);
            // A query error passes through with its message and exception.
            if (movimientos.HuboError)
                return new ResultadoOperacionGenerica<List<EgresoProveedorVO>>(true, movimientos.Mensaje, movimientos.Excepcion);

            var proveedores = Cache.GetProveedores();
            // Suppliers come from Cache; an id not found there gives a null Proveedor.
            var lista = movimientos.Valores.Select(c => new EgresoProveedorVO
            {
                Fecha = c.fecha,
                Descripcion = c.descripcion,
                Monto = c.monto,
                MontoCheque = c.montoCheque,
                MontoCredito = c.montoCredito,
                MontoDebito = c.montoDebito,
                Proveedor = c.idProveedor.HasValue ? proveedores.FirstOrDefault(p => p.id == c.idProveedor.Value) : null
            }).ToList();
            return new ResultadoOperacionGenerica<List<EgresoProveedorVO>>("Los egresos se han obtenido correctamente.", lista);
        }

        private static DateTime Desde(DateTime? fecha)
        {
            // Without a start date the query gets 1 January 1900 so nothing is cut off; without an
            // end date it gets today.
            return fecha ?? new DateTime(1900, 1, 1);
        }

        private static DateTime Hasta(DateTime? fecha)
        {
            return BaseUtil.DiaCompleto(fecha ?? DateTime.Today);
        }

        public IEnumerable<CajaVO> ObtenerCierresCaja(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                return conn.Query<CajaVO>(SQL.InformeCierresCaja, new { FechaDesde = Desde(fechaDesde), FechaHasta = Hasta(fechaHasta) }).ToList();
            }
        }

        public IEnumerable<CajaVO> ObtenerMovimientosEgresoCajas(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                // Unlike ObtenerCierresCaja, missing dates go to the query as null.
                return conn.Query<CajaVO>(SQL.InformeEgresosCajas, new { FechaDesde = fechaDesde, FechaHasta = fechaHasta.HasValue ? BaseUtil.DiaCompleto(fechaHasta.Value) : fechaHasta }).ToList();
            }
        }

        public IEnumerable<CajaVO> ObtenerMovimientosCajaPorUsuario(DateTime? fechaDesde, DateTime? fechaHasta, int? idUsuario)
        {
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                return conn.Query<CajaVO>(SQL.InformeMovimientosCajaPorUsuario,
                    new { FechaDesde = fechaDesde, FechaHasta = fechaHasta.HasValue ? BaseUtil.DiaCompleto(fechaHasta.Value) : fechaHasta, IdUsuario = idUsuario == 0 ? null : idUsuario }).ToList();
            }
        }

        public Caja ObtenerMovimientoFactura(int idFactura)
        {
            // Newest movement of the invoice, annulled ones included, since this reads Caja
            // directly.
            return GlobalEntities.Modelo.Caja.Where(c => c.idFactura == idFactura).OrderByDescending(c => c.id).FirstOrDefault();
        }

        public Caja ObtenerMovimientoSenia(int idSenia)
        {
            // Newest movement of the deposit, annulled ones included.
            return GlobalEntities.Modelo.Caja.Where(c => c.idSenia == idSenia).OrderByDescending(c => c.id).FirstOrDefault();
        }
        #endregion

        #region Totales por turno
        /// <summary>Everything the shift's invoices brought in, whatever the means of payment, less refunds.</summary>
        public static decimal ObtenerVentasPorTurnoDeCaja(Guid identificador)
        {
            // Only invoice movements of type Ingreso or Egreso, with the four means summed and
            // refunds subtracted. Example: a sale of 600 cash and 400 credit and a refund of 200
            // give 800.
            return MovimientosTurno(identificador).Where(c => c.idFactura.HasValue && (c.idTipoCaja == (int)TipoCajaEnum.Ingreso || c.idTipoCaja == (int)TipoCajaEnum.Egreso))
                .Sum(c => Signo(c.idTipoCaja) * (c.monto + (c.montoCredito ?? 0) + (c.montoDebito ?? 0) + (c.montoCheque ?? 0)));
        }

        public static decimal ObtenerEfectivoVentasPorTurnoDeCaja(Guid identificador)
        {
            // Cash only: invoice income paid by card or cheque adds nothing here.
            return MovimientosTurno(identificador).Where(c => c.idFactura.HasValue && c.idTipoCaja == (int)TipoCajaEnum.Ingreso).Sum(c => c.monto);
        }

        public static decimal ObtenerEfectivoEgresosPorTurnoDeCaja(Guid identificador)
        {
            // Every Egreso of the shift, with or without an invoice.
            return MovimientosTurno(identificador).Where(c => c.idTipoCaja == (int)TipoCajaEnum.Egreso).Sum(c => c.monto);
        }

        /// <summary>Credit notes of the shift that went to the customer's account instead of out of the till.</summary>
        public static decimal ObtenerNCCtaCtePorTurnoDeCaja(Guid identificador)
        {
            // Invoice movements with no cash are candidates, which includes sales paid fully by
            // card or cheque; only invoices whose type code starts with NC are summed, and an
            // empty list returns 0 without a query.
            var ids = MovimientosTurno(identificador).Where(c => c.idFactura.HasValue && c.monto == 0).Select(c => c.idFactura.Value).ToList();
            if (ids.Count == 0)
                return 0;
            // ToList loads the invoices before Sum runs in memory.
            return GlobalEntities.Modelo.Factura.Where(f => ids.Contains(f.id) && f.TipoFactura.codigo.StartsWith("NC")).ToList().Sum(f => f.total);
        }
        #endregion
    }
}
