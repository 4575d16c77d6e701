namespace PuntoDeVenta.ImpresoraFiscal
{
    /// <summary>
    /// The four variable trailer lines of an Epson ticket.
    /// </summary>
    public class TicketCola
    {
        public string TextoFiscalVariableL1 { get; set; }
        public string TextoFiscalVariableL2 { get; set; }
        public string TextoFiscalVariableL3 { get; set; }
        public string TextoFiscalVariableL4 { get; set; }
    }
}
