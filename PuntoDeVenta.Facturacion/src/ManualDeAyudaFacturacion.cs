/*
 * Supplies the credit-note help text as one fixed string made of two joined literals.
 */
namespace PuntoDeVenta
{
    /// <summary>
    /// Help texts of the invoicing documents.
    /// </summary>
    public static class ManualDeAyudaFacturacion
    {
        public static string GetInfoNotaCredito()
        {
            // Names the same F4 and F5 keys as the sale screen's confirm help.
            return "Para emitir una nota de crédito ingrese el número de la factura que anula (formato 0001-00000001). "
                + "Se copian sus productos, descuentos y pagos. Ajuste lo que corresponda y confirme con F4 (imprime) o F5.";
        }
    }
}
