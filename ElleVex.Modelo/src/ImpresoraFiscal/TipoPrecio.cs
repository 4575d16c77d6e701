namespace ElleVex.ImpresoraFiscal
{
    /// <summary>
    /// Selects whether item prices sent to the printer are final or net.
    /// </summary>
    public enum TipoPrecio
    {
        B = 0,      // Precio final total, puede incluir IVA
        T = 1       // Precio neto local
    }
}
