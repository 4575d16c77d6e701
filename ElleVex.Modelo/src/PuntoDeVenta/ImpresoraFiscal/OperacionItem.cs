namespace PuntoDeVenta.ImpresoraFiscal
{
    public enum OperacionItem
    {
        /// <summary>
        /// Case matters: capital letters mean programmed items, lower case means loaded items.
        /// </summary>
        M, // Item en modo fiscal, programado en el equipo
        m, // Item en modo fiscal, cargado por el usuario
        R, // Item en modo no fiscal, programado por en el equipo
        r, // Item en modo no fiscal, cargado por el equipo
        X  // Item de venta
    }
}
