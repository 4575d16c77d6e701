namespace ElleVex.ImpresoraFiscal
{
    // Esto es de segun el manual de implementacion
    public enum TipoDocFiscalHasar
    {
        /// <summary>
        /// T is the non-fiscal document; the other letters are fiscal invoices and notes.
        /// </summary>
        T = 0, // NOT FISCAL
        A = 1, // Factura A
        B = 2, // Factura B
        D = 3, // Nota Credito A
        E = 4, // Nota Credito B
        R = 5, // Nota debito A
        S = 6  // Nota debito B
    }
}
