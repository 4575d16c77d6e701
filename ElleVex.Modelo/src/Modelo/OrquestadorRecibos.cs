/*
 * Lists receipts by date range and creates receipts from a sales invoice, numbering them from a
 * counter stored as a Parametro named "nroRecibo" plus a code. Numbering is a read-then-write
 * pair: ObtenerNroRecibo computes the next number from the stored counter, and
 * GuardarUltimoNroRecibo writes it into the tracked Parametro. Both the receipt and the counter
 * are persisted by the single GlobalEntities.SaveChanges call in GenerarReciboDesdeFactura.
 * Results come back wrapped in ResultadoOperacionGenerica, which holds either the values or an
 * error flag with the exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ElleVex.Entities;
using BaseLibrary;
using ElleVex.Entities.ValueObjects;
using System.Data.Objects;

namespace ElleVex.Modelo
{
    public class OrquestadorRecibos : OrquestadorBase
    {
        /// <summary>
        /// Customer, invoice, payment and fiscal condition are loaded eagerly, with the newest
        /// receipts first. Exceptions are returned inside the result instead of being thrown.
        /// </summary>
        public ResultadoOperacionGenerica<List<Recibo>> ObtenerRecibos(DateTime fechaDesde, DateTime fechaHasta)
        {
            try
            {
                fechaHasta = BaseUtil.DiaCompleto(fechaHasta);
                var query = GlobalEntities.Modelo.Recibo.Include("Factura").Include("Pago").Include("Cliente").Include("Cliente.CondicionFiscal")
                            .Where(r => r.Fecha >= fechaDesde && r.Fecha <= fechaHasta)
                            .OrderByDescending(r => r.Fecha);

                List<Recibo> recibos = query.ToList();

                return new ResultadoOperacionGenerica<List<Recibo>>("Los recibos se han obtenido correctamente", recibos);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<Recibo>>(true, "No se han podido obtener los recibos", ex);
            }
        }

        /// <summary>
        /// Genera un recibo corresponeduiente a una factura
        /// </summary>
        /// <param name="factura">La Factura</param>
        /// <param name="idFacturaARelacionar">Si es null, el recibo no está relacionado a una factura específica (es solo por un monto)</param>
        /// <returns>Resultado con el recibo generado</returns>
        public ResultadoOperacionGenerica<Recibo> GenerarReciboDesdeFactura(FacturaVO factura, int? idFacturaARelacionar)
        {
            Recibo recibo = null;
            string codigoContador = null;
            try
            {
                recibo = new Recibo()
                {
                    Cliente = factura.Cliente,
                    Fecha = factura.fecha
                };

                // When an invoice is related, the counter is keyed by that invoice's type code;
                // otherwise the shared "nroRecibo" counter is used.
                if (idFacturaARelacionar != null)
                {
                    OrquestadorFacturacion ofac = new OrquestadorFacturacion();
                    recibo.Factura = ofac.ObtenerFactura(idFacturaARelacionar.Value);

                    recibo.Numero = ObtenerNroRecibo(factura.TipoFactura.codigo);
                }
                else
                {
                    recibo.Numero = ObtenerNroRecibo(string.Empty);
                }

                GlobalEntities.Modelo.AddToRecibo(recibo);
                // codigoContador is set just before the counter is written, so the catch restores
                // a counter only when it may already have been modified.
                codigoContador = idFacturaARelacionar != null ? factura.TipoFactura.codigo : string.Empty;

                if (idFacturaARelacionar != null)
                {
                    GuardarUltimoNroRecibo(recibo.Numero, factura.TipoFactura.codigo);
                }
                else
                {
                    GuardarUltimoNroRecibo(recibo.Numero, string.Empty);
                }
                GlobalEntities.SaveChanges();

                return new ResultadoOperacionGenerica<Recibo>(string.Format("El recibo {0} se ha guardado correctamente.", recibo.Numero), recibo);
            }
            catch (Exception ex)
            {
                ObjectStateEntry entrada;
                // On failure the receipt is detached so a later SaveChanges does not insert it. A
                // modified counter gets its original value back, and AcceptChanges marks it
                // unchanged, so the shared context is left consistent.
                if (recibo != null && GlobalEntities.Modelo.ObjectStateManager.TryGetObjectStateEntry(recibo, out entrada))
                {
                    GlobalEntities.Modelo.Detach(recibo);
                }
                if (codigoContador != null)
                {
                    ResultadoOperacionGenerica<Parametro> contador = new OrquestadorParametros().GetValor("nroRecibo" + codigoContador);
                    if (!contador.HuboError && GlobalEntities.Modelo.ObjectStateManager.TryGetObjectStateEntry(contador.Valores, out entrada) && entrada.State == EntityState.Modified)
                    {
                        contador.Valores.valor = (string)entrada.OriginalValues["valor"];
                        entrada.AcceptChanges();
                    }
                }
                return new ResultadoOperacionGenerica<Recibo>(true, "No se ha podido guardar el recibo.", ex);
            }
        }

        public void GuardarUltimoNroRecibo(string numeroRecibo, string codigoRecibo)
        {
            OrquestadorParametros orqParam = new OrquestadorParametros();
            ResultadoOperacionGenerica<Parametro> result = orqParam.GetValor("nroRecibo" + codigoRecibo);

            if (result.HuboError)
            {
                throw new ApplicationException(result.Mensaje, result.Excepcion);
            }

            // A number longer than 8 characters keeps only the text after its first five
            // characters, so "0001-00000042" is stored as "00000042".
            if (numeroRecibo.Length > 8)
            {
                numeroRecibo = numeroRecibo.Substring(5);
            }

            // Only the tracked entity is changed here; the value is written to the database on the
            // next SaveChanges.
            result.Valores.valor = numeroRecibo;
        }

        public string ObtenerNroRecibo(string codigoRecibo)
        {
            OrquestadorParametros orqParam = new OrquestadorParametros();
            ResultadoOperacionGenerica<Parametro> result = orqParam.GetValor("nroRecibo" + codigoRecibo);

            if (result.HuboError)
            {
                // Only the shared counter is created when missing, starting at "00000000". A
                // missing coded counter throws.
                if (string.IsNullOrEmpty(codigoRecibo))
                {
                    OrquestadorParametros.GuardarConfiguracion("nroRecibo", "00000000");
                    result = orqParam.GetValor("nroRecibo");
                }

                if (result.HuboError)
                {
                    throw new ApplicationException(result.Mensaje, result.Excepcion);
                }
            }

            // A stored "00000041" gives "00000042", and a stored "99999999" wraps to "00000001". A
            // non-numeric stored value makes long.Parse throw.
            long nro = long.Parse(result.Valores.valor);
            string nuevoNro = (nro + 1).ToString().PadLeft(8, '0');
            if (nro >= 99999999)
            {
                nuevoNro = (1).ToString().PadLeft(8, '0');
            }

            return nuevoNro;
        }
    }
}
