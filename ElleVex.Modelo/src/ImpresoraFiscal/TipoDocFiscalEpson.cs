namespace ElleVex.ImpresoraFiscal
{
    public enum TipoDocFiscalEpson
    {
        T = 0,  // Tique factura
        M = 1   // Nota de credito
    }
}
