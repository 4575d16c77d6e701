using ElleVex.Entities.ValueObjects;

namespace PuntoDeVenta
{
    /// <summary>
    /// The back office's part of the payment detail linked from the till.
    /// </summary>
    public sealed partial class ControlDetallesPago
    {
        /// <summary>
        /// The cash book and the running accounts open it for an income (esIngreso) or an
        /// expense movement of importeAPagar. The payments are taken the same way in both; the
        /// caller books them as income or expense after the dialog closes.
        /// </summary>
        public ControlDetallesPago(FacturaVO facturaVO, decimal importeAPagar, bool esIngreso)
            : this(facturaVO, importeAPagar)
        {
        }
    }
}
