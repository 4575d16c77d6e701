namespace PuntoDeVenta
{
    public static class ConstantesArchivos
    {
        /// <summary>
        /// File, in the CC folder, with the current-account limits of the edited customers.
        /// </summary>
        public const string rutaClientesEditadosJSON = "ClientesCtaCte.json";
    }
}
