namespace PuntoDeVenta
{
    public static class SeguridadSistema
    {
        /// <summary>
        /// Hint held by the password box until the user types.
        /// </summary>
        public const string ContraseñaDefault = "********";
    }
}
