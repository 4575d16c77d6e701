// Stand-in for hfl.argentina.Estados_Fiscales_RG3561 (printer status of the Hasar RG 3561
// library, not served by any registry): a printer with nothing to report.
namespace hfl.argentina
{
    public class Estados_Fiscales_RG3561
    {
        public class EstadoImpresora
        {
            public bool getCajonAbierto() { return false; }
            public bool getErrorImpresora() { return false; }
            public bool getFaltaPapelJournal() { return false; }
            public bool getFaltaPapelReceipt() { return false; }
            public bool getImpresoraOcupada() { return false; }
            public bool getImpresoraOffLine() { return false; }
            public bool getTapaAbierta() { return false; }
            public bool getOrLogico() { return false; }
        }
    }
}
