/*
 * Holds one shared string constant, a customer-limit message text.
 */
namespace PuntoDeVenta
{
    public static class Constants
    {
        public const string LIMITE_EXCEDIDO_CLIENTE_DEMO = "Límite de clientes";
    }
}
