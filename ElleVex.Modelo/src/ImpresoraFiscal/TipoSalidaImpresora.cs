namespace ElleVex.ImpresoraFiscal
{
    /// <summary>
    /// Output target of the printer, either consolidated or ticket.
    /// </summary>
    public enum TipoSalidaImpresora
    {
        C = 0,      // Impresión en Consolidado
        S = 1       // Impresión en ticket
    }
}
