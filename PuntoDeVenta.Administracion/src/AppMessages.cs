/*
 * Holds the constant title text for an empty-list message.
 */
namespace PuntoDeVenta
{
    internal static class AppMessages
    {
        public const string MensajeListaVaciaTitulo = "Lista vacía";
    }
}
