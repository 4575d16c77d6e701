namespace ElleVex.ImpresoraFiscal
{
    public enum TipoLetraDocFiscalEpson
    {
        /// <summary>
        /// X marks a non-fiscal document; A to C are invoice letters.
        /// </summary>
        A = 0,  // Factura A
        B = 1,  // Factura B
        C = 2,  // Factura C
        X = 3   // No Fiscal
    }
}
