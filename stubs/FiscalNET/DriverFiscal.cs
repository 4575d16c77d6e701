// Stand-in for FiscalNET.DriverFiscal (the serial fiscal printer driver, not served by any
// registry): no port is opened; every command is recorded in Enviados and answered as a printer
// that accepts it.
using System.Collections.Generic;
using System.Globalization;

namespace FiscalNET
{
    public delegate void FiscalEventHandler(ushort PrintError, ushort FiscalError);

    public delegate void DriverEventHandler(DriverError Error);

    public class DriverFiscal
    {
        private static readonly List<string> enviados = new List<string>();
        private static int ultimoComprobante;

        /// <summary>Every command sent to any printer, in order, as "Printer: command".</summary>
        public static IList<string> Enviados
        {
            get { lock (enviados) { return enviados.ToArray(); } }
        }

        public string Printer { get; set; }
        public string SerialNumber { get; set; }

        public event FiscalEventHandler OnFiscalEvent;
        public event DriverEventHandler OnDriverEvent;

        public int IF_OPEN(string puerto, int velocidad)
        {
            return IF_WRITE(string.Format(CultureInfo.InvariantCulture, "IF_OPEN|{0}|{1}", puerto, velocidad));
        }

        public int IF_CLOSE()
        {
            return IF_WRITE("IF_CLOSE");
        }

        public void IF_TRACE(bool activo)
        {
            IF_WRITE("IF_TRACE|" + activo);
        }

        /// <summary>Records the command; opening or closing a document moves the receipt number on.</summary>
        public int IF_WRITE(string comando)
        {
            lock (enviados)
            {
                enviados.Add(Printer + ": " + comando);
                string nombre = comando.Split('|')[0].ToUpperInvariant();
                if (nombre.StartsWith("@OPEN") || nombre.EndsWith("ABRE"))
                {
                    ultimoComprobante++;
                }
            }
            if (OnFiscalEvent != null)
            {
                OnFiscalEvent(0, 0);
            }
            return 0;
        }

        /// <summary>
        /// Field n of the last answer: fields 1 and 2 are the printer and fiscal status words (all
        /// clear), any other field the number of the current receipt.
        /// </summary>
        public string IF_READ(int campo)
        {
            if (campo <= 2)
            {
                return "0000";
            }
            lock (enviados)
            {
                return ultimoComprobante.ToString("00000000");
            }
        }
    }
}
