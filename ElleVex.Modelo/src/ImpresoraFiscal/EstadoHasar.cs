using System;
using System.Text;

namespace ElleVex.ImpresoraFiscal
{
    /// <summary>
    /// Descripción breve de Estados.
    /// </summary>
    public static class EstadoHasar
    {
        /// <summary>
        /// Builds one line: the prefix, then the printer text, then the fiscal text. When both
        /// words are zero, only "ESTADO HASAR - " is returned. Any exception gives a fixed error
        /// text instead of propagating.
        /// </summary>
        public static string GetEstado(UInt16 PrintError, UInt16 FiscalError)
        {
            try
            {
                var sb = new StringBuilder("ESTADO HASAR - ");

                // Printer and fiscal texts are appended with no separator between them, and the
                // messages within each part are not separated either.
                sb.Append(GetTextoMecanismoImpresor(PrintError));
                sb.Append(GetTextoControladorFiscal(FiscalError));

                return sb.ToString();
            }
            catch
            {
                return "ERROR GetEstado HASAR";
            }
        }

        private static string GetTextoMecanismoImpresor(UInt16 PrintError)
        {
            var sb = new StringBuilder();

            // PadLeft pads with spaces, so bin always has 16 characters, most significant bit
            // first. bin[15 - i] therefore holds bit i, which selects array entry i. Example:
            // PrintError 0x0008 (bit 3) sets bin[12], which selects array entry 3.
            string bin = Convert.ToString(PrintError, 2).PadLeft(16);

            for (int i = 0; i < 16; i++)
            {
                // Entries that are empty strings add nothing, so a set bit without a message
                // leaves the text unchanged.
                if (bin[15 - i] == '1') sb.Append(_estadosMecanismoImpresor[i]);
            }

            // The "IMPRESOR: " label is added only when at least one non-empty message matched.
            if (sb.ToString().Length > 0) return "IMPRESOR: " + sb.ToString();

            return string.Empty;
        }

        private static string GetTextoControladorFiscal(UInt16 FiscalError)
        {
            var sb = new StringBuilder();

            // Same mapping as the printer word: array index i is bit i. Example: FiscalError
            // 0x0001 sets bin[15], which selects entry 0.
            string bin = Convert.ToString(FiscalError, 2).PadLeft(16);

            for (int i = 0; i < 16; i++)
            {
                if (bin[15 - i] == '1') sb.Append(_estadosControladorFiscal[i]);
            }

            // The "FISCAL: " label is added only when some non-empty message matched.
            if (sb.ToString().Length > 0) return "FISCAL: " + sb.ToString();

            return string.Empty;
        }

        // Array de los mensajes asociados a la palabra PrinterError. 
        // Los indices 0,1,7,9,10,11,12,13 y 15 no están asignados.
        static string[] _estadosMecanismoImpresor = new string[] {
            "",//indice 0
            "",
            "Error / falla de impresora.",
            "Impresora fuera de línea.",
            "Falta papel del diario.",
            "Falta papel de tickets.", //indice 5
            "Buffer de impresora lleno.",
            "",
            "Tapa de impresora abierta.",
            "",
            "", 
            "",
            "", 
            "", 
            "Cajón de dinero cerrado o ausente.",
            ""
        };

        // Array de los mensajes asociados a la palabra FiscalError. 
        // Los indices 14 y 15 no están asignados.
        static string[] _estadosControladorFiscal = new string[] {
            "Error de comprobación de Memoria Fiscal.", //Indice 0
            "Error de comprobación de la Memoria de Trabajo." ,
            "Poca batería." ,
            "Comando no reconocido." ,
            "Campo de datos inválido." ,
            "Comando no válido para estado fiscal.", //Indice 5
            "Desbordamiento de Totales.",
            "Memoria Fiscal llena, bloqueada o dada de baja." ,
            "Memoria Fiscal casi llena.",
            "Impresor Fiscal Certificado.",
            "Impresor Fiscal Fiscalizado.", //Indice 10
            "Error en ingreso de fecha.",
            "Documento Fiscal abierto.",
            "Comprobante abierto.",
            "",
            ""
        };

    }
}
