namespace BaseLibrary
{
    /// <summary>
    /// Texts of the customer search's account-payment button.
    /// </summary>
    internal static class RSValidarUsuario
    {
        public const string Advertencia = "Advertencia";
        public const string IngresoPagosCtaCte = "Ingreso de pagos en cuenta corriente";
    }
}
