namespace ElleVex.Entities.Enumerations
{
    /// <summary>
    /// Titles and messages of the current account operations.
    /// </summary>
    public static class OperacionesSM
    {
        public const string Clientes = "Clientes";
        public const string Proveedores = "Proveedores";
        public const string Anulado = "El movimiento ha sido anulado.";

        public static class CtaCteComprador
        {
            public const string BuscarProveedor = "Buscar Proveedor";
        }
    }
}
