namespace PuntoDeVenta
{
    /// <summary>
    /// Messages of the back office's screens.
    /// </summary>
    internal static partial class Mensajes
    {
        public const string Advertencia = "Advertencia";
        public const string NoSeEncontroRemito = "No se encontró el remito {0}.";
    }
}
