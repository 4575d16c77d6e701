namespace ElleVex.Entities
{
    /// <summary>
    /// Columns for listing the big cash box: the amount shows as income or as expense after the
    /// movement type, as in CajaVO.
    /// </summary>
    public partial class Caja
    {
        public string ingreso
        {
            get
            {
                if (idTipoCaja == (int)TipoCajaEnum.Ingreso || idTipoCaja == (int)TipoCajaEnum.DiferenciaAFavor || idTipoCaja == (int)TipoCajaEnum.CierreEmpleado || idTipoCaja == (int)TipoCajaEnum.Cierre)
                    return monto.ToString("C2");
                return string.Empty;
            }
        }

        public string egreso
        {
            get
            {
                if (idTipoCaja == (int)TipoCajaEnum.Egreso || idTipoCaja == (int)TipoCajaEnum.DiferenciaEnContra || idTipoCaja == (int)TipoCajaEnum.Diferencia)
                    return monto.ToString("C2");
                return string.Empty;
            }
        }

        /// <summary>
        /// Cash plus cheque, credit and debit card amounts.
        /// </summary>
        public decimal ingresoTotal
        {
            get { return monto + (montoCheque ?? 0) + (montoCredito ?? 0) + (montoDebito ?? 0); }
        }
    }
}
