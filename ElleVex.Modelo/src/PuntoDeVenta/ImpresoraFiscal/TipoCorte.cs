namespace PuntoDeVenta.ImpresoraFiscal
{
    public enum TipoCorte
    {
        /// <summary>
        /// Type of paper cut, either total or partial.
        /// </summary>
        T, // corte total
        P  // corte parcial
    }
}
