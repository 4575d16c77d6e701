/*
 * Holds the header texts of an Epson ticket as plain strings with no length or content checks.
 * Each group of text is split over numbered line slots.
 */
namespace PuntoDeVenta.ImpresoraFiscal
{
    /// <summary>
    /// Header lines of an Epson ticket, one per printer header slot.
    /// </summary>
    public class TicketEncabezado
    {
        /// <summary>
        /// The trade name takes up to five slots; slots left unset stay null.
        /// </summary>
        public string NombreFantasiaL1 { get; set; }
        public string NombreFantasiaL2 { get; set; }
        public string NombreFantasiaL3 { get; set; }
        public string NombreFantasiaL4 { get; set; }
        public string NombreFantasiaL5 { get; set; }
        public string DomicilioComercialL1 { get; set; }
        public string DomicilioComercialL2 { get; set; }
        public string DomicilioComercialL3 { get; set; }
        public string DomicilioFiscalL1 { get; set; }
        public string DomicilioFiscalL2 { get; set; }
        public string DomicilioFiscalL3 { get; set; }
        /// <summary>
        /// The tax lines also take five slots, filled the same way.
        /// </summary>
        public string TributosL1 { get; set; }
        public string TributosL2 { get; set; }
        public string TributosL3 { get; set; }
        public string TributosL4 { get; set; }
        public string TributosL5 { get; set; }
        /// <summary>
        /// The start-of-activity date is kept as text, not as a DateTime.
        /// </summary>
        public string FechaInicioActividad { get; set; }
        public string LeyendaInteresComercialL1 { get; set; }
        public string LeyendaInteresComercialL2 { get; set; }
        public string LeyendaInteresComercialL3 { get; set; }
    }
}
