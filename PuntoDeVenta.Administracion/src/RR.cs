/*
 * Holds the purchase-invoice editor's Spanish questions and confirmations, along with the number
 * format it uses to show amounts.
 */
namespace PuntoDeVenta
{
    /// <summary>
    /// Formats and messages of the purchase-invoice editor.
    /// </summary>
    internal static class RR
    {
        public const string ElegirAnularFacturaCompra = "¿Desea anular la factura de compra?";
        public const string ElegirAnularFacturaCompraEliminarProdCompra = "¿Desea además descontar del stock los productos de la compra?";
        public const string FacturaAnuladaOk = "La factura fue anulada.";
        /// <summary>
        /// Standard .NET numeric format: two decimals with the culture's group separator, for
        /// example 1234.5 gives "1,234.50" in en-US.
        /// </summary>
        public const string FormatoDecimalUsuario = "N2";
        public const string GuardarRegistroActual = "¿Desea guardar los cambios?";
        public const string RegistroActualizadoOk = "El registro se actualizó correctamente.";
    }
}
