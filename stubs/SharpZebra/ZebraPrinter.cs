// Stand-in for Com.SharpZebra.Printing.ZebraPrinter (SharpZebra): instead of spooling the raw
// label commands to the named printer, it records them.
using System;
using System.Collections.Generic;

namespace Com.SharpZebra.Printing
{
    /// <summary>Raw commands as they would have reached the printer.</summary>
    public class RawPrintJob
    {
        public string PrinterName { get; set; }

        public string Commands { get; set; }
    }

    public class ZebraPrinter
    {
        private static readonly List<RawPrintJob> _sent = new List<RawPrintJob>();

        private readonly string _printerName;

        public ZebraPrinter(string printerName)
        {
            _printerName = printerName;
        }

        /// <summary>Every job sent in this process, oldest first.</summary>
        public static IList<RawPrintJob> SentJobs
        {
            get { lock (_sent) return _sent.ToArray(); }
        }

        public static void ClearSentJobs()
        {
            lock (_sent) _sent.Clear();
        }

        public void Print(string commands)
        {
            if (string.IsNullOrEmpty(_printerName))
                throw new ArgumentException("No printer named.");
            lock (_sent) _sent.Add(new RawPrintJob { PrinterName = _printerName, Commands = commands });
        }
    }
}
