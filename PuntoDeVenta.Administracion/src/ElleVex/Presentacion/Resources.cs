namespace ElleVex.Presentacion
{
    /// <summary>
    /// Messages of the screens that ask for confirmation.
    /// </summary>
    internal static class Resources
    {
        internal const string ConfirmaOperacion = "Ingrese la contraseña para confirmar la operación";
    }
}
