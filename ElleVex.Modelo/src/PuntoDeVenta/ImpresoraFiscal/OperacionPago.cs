namespace PuntoDeVenta.ImpresoraFiscal
{
    public enum OperacionPago
    {
        /// <summary>
        /// Letter names are sent as-is, so the case and spelling must be kept exactly.
        /// </summary>
        C, // Pago por parte del usuario
        T, // [Descontinuado] Deprecated by software vendors – only here for backwards compatibility
        t, // [Descontinuado] Deprecated by software vendors – only here for backwards compatibility
        D, // Descuento
        R  // Recargo
    }
}
