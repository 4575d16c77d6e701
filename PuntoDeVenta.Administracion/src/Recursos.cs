/*
 * Holds the Spanish captions and messages of the card-collection screens as constants.
 */
namespace PuntoDeVenta
{
    /// <summary>
    /// Texts of the card-collection screens.
    /// </summary>
    internal static class Recursos
    {
        public const string COMISION_TARJETA = "Comisión de la tarjeta";
        public const string COMISION_TARJETA_DEBE_SER_MAYOTA_A_0 = "La comisión debe ser mayor a 0.";
        public const string RECAUDO_TARJETA = "Recaudo de tarjeta";
        /// <summary>
        /// {0} takes the amount to be collected by card, filled in with string.Format.
        /// </summary>
        public const string SUPERO_MONTO_A_PAGAR_SE_RECAUDA_CON_TARJETA = "Se superó el monto a pagar. ¿Desea recaudar {0} con la tarjeta?";
    }
}
