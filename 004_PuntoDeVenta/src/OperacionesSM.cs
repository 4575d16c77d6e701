namespace PuntoDeVenta
{
    /// <summary>
    /// Titles and messages of the customer and supplier account operations.
    /// </summary>
    public static class OperacionesSM
    {
        public const string Anulado = "El movimiento fue anulado.";
        public const string Clientes = "Clientes";
        public const string Proveedores = "Proveedores";

        public static class CtaCteComprador
        {
            public const string BuscarProveedor = "Buscar proveedor";
        }
    }
}
