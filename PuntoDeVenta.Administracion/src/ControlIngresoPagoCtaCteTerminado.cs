namespace PuntoDeVenta
{
    /// <summary>
    /// Texts of ControlIngresoPagoCtaCte.
    /// </summary>
    internal static class ControlIngresoPagoCtaCteTerminado
    {
        public const string TituloProveedor = "Proveedores";
    }
}
