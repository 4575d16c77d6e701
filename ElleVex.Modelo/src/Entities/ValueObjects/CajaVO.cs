/*
 * Carries one cash-box movement with its amounts per payment method, a movement type id and a
 * description, and derives totals and display text from them. GetTotal and EsUnMovimientoCtaCte
 * both read the four payment amounts, but GetTotal counts a missing amount as zero while
 * EsUnMovimientoCtaCte does not. The ingreso and egreso columns show Monto or stay empty,
 * depending on IdTipoCaja.
 */
using System;
using System.Linq;

namespace ElleVex.Entities.ValueObjects
{
    public class CajaVO
    {
        public int id { get; set; }
        public String TipoCaja { get; set; }
        public String Cliente { get; set; }
        public String Vendedor { get; set; }
        public decimal? SaldoCtaCte { get; set; }
        public decimal Monto { get; set; }
        public decimal? MontoEfectivo { get; set; }
        public decimal? MontoCredito { get; set; }
        public decimal? MontoDebito { get; set; }
        public decimal? MontoCheque { get; set; }
        public decimal? SaldoInicial { get; set; }
        public decimal Saldo { get; set; }
        public decimal? Total { get; set; }
        public decimal Diferencia { get; set; }
        public bool EsNCDevolucionSenia { get; set; }
        public Guid Identificador { get; set; }
        public int IdTipoCaja { get; set; }
        public DateTime Fecha { get; set; }
        public string Descripcion { get; set; }
        public string DescripcionCaja
        {
            // Appends numero only to descriptions containing "Cta. Cte." and only when numero is
            // non-empty. For example, "Pago Cta. Cte." with numero "15" gives "Pago Cta. Cte. 15".
            // Descripcion must be non-null when this is read.
            get {
                if (Descripcion.Contains("Cta. Cte.") && !string.IsNullOrEmpty(numero))
                { 
                    return Descripcion + " " + numero;
                }
               
                return Descripcion;
            }
        }
        public string Usuario { get; set; }
        /// <summary>
        /// Null amounts count as zero. For example, with efectivo 100, credito 50, the others null
        /// and SaldoInicial 20, this returns 150, or 170 when conSaldoInicial is true.
        /// </summary>
        public decimal GetTotal(bool conSaldoInicial)
        {
            decimal efectivo = !MontoEfectivo.HasValue ? 0 : MontoEfectivo.Value;
            decimal credito  = !MontoCredito.HasValue  ? 0 : MontoCredito.Value;
            decimal debito   = !MontoDebito.HasValue   ? 0 : MontoDebito.Value;
            decimal cheque   = !MontoCheque.HasValue   ? 0 : MontoCheque.Value;
            decimal saldoInicial = !SaldoInicial.HasValue ? 0 : SaldoInicial.Value;

            decimal resultado = efectivo + credito + debito + cheque;
            if (conSaldoInicial)
            {
                resultado += saldoInicial;
            }
            return resultado;
        }
        public bool EsUnMovimientoCtaCte
        {
            get
            {
                // This uses lifted nullable addition, so if any amount is null the sum is null and
                // the comparison is false. It is therefore true only when all four amounts are set
                // and add up to zero, even where GetTotal would return zero.
                return (MontoEfectivo + MontoCredito + MontoDebito + MontoCheque) == 0;
            }
            private set
            {
            }
        }
        public int IdTipoFactura { get; set; }
        public int? idFactura { get; set; }
        public decimal? ctaCte { get; set; }
        public string numero { get; set; }
        public string ingreso
        {
            get
            {
                // For incoming, favourable-difference and closing types, Monto is formatted as
                // currency with two decimals in the current culture. Other types give an empty
                // string.
                if (IdTipoCaja == (int)TipoCajaEnum.Ingreso || IdTipoCaja == (int)TipoCajaEnum.DiferenciaAFavor || IdTipoCaja == (int)TipoCajaEnum.CierreEmpleado || IdTipoCaja == (int)TipoCajaEnum.Cierre)
                    return Monto.ToString("C2");
                else
                    return string.Empty;
            }
        }
        public string egreso
        {
            get
            {
                // Same currency formatting, for outgoing and difference types.
                if (IdTipoCaja == (int)TipoCajaEnum.Egreso || IdTipoCaja == (int)TipoCajaEnum.DiferenciaEnContra || IdTipoCaja == (int)TipoCajaEnum.Diferencia)
                    return Monto.ToString("C2");
                else
                    return string.Empty;
            }
        }
    }
}
