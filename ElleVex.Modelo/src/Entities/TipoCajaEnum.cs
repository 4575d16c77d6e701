namespace ElleVex.Entities
{
    /// <summary>
    /// Explicit numbers are kept stable because movements are stored by value.
    /// </summary>
    public enum TipoCajaEnum
    {
        Ingreso = 1,
        Egreso = 2,
        Cierre = 3,
        Apertura = 4,
        DiferenciaAFavor = 5,
        DiferenciaEnContra = 6,
        CierreEmpleado = 7,
        Diferencia = 8,
        CajaGrande = 9,
        CierreStatico = 10,
        IngresoReapertura = 11,
        DisminucionAnulacionCierre = 12,
        // A withdrawal typed in the till; its movements are saved as Egreso.
        Extracción = 13
    }
}
