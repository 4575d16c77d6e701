using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace ElleVex.ImpresoraFiscal
{
    /// <summary>
    /// Descripción breve de Estados.
    /// </summary>
    public static class EstadoEpson
    {
        /// <summary>
        /// Same layout as EstadoHasar.GetEstado, with the "ESTADO EPSON - " prefix. Zero in both
        /// words yields only the prefix, and any exception yields a fixed error text.
        /// </summary>
        public static string GetEstado(UInt16 PrintError, UInt16 FiscalError)
        {
            try
            {
                var sb = new StringBuilder("ESTADO EPSON - ");

                sb.Append(GetTextoMecanismoImpresor(PrintError));
                sb.Append(GetTextoControladorFiscal(FiscalError));

                return sb.ToString();
            }
            catch
            {
                return "ERROR GetEstado EPSON";
            }
        }

        private static string GetTextoMecanismoImpresor(UInt16 PrintError)
        {
            var sb = new StringBuilder();

            // Space padding keeps 16 characters with the most significant bit first, so bit i
            // is read at bin[15 - i]. Example: 0x8000 sets bin[0], which selects entry 15.
            string bin = Convert.ToString(PrintError, 2).PadLeft(16);

            for (int i = 0; i < 16; i++)
            {
                // Empty entries contribute nothing, and matched messages are concatenated without
                // separators.
                if (bin[15 - i] == '1') sb.Append(_estadosMecanismoImpresor[i]);
            }

            if (sb.ToString().Length > 0) return "IMPRESOR: " + sb.ToString();

            return string.Empty;
        }

        private static string GetTextoControladorFiscal(UInt16 FiscalError)
        {
            var sb = new StringBuilder();

            string bin = Convert.ToString(FiscalError, 2).PadLeft(16);

            for (int i = 0; i < 16; i++)
            {
                if (bin[15 - i] == '1') sb.Append(_estadosControladorFiscal[i]);
            }

            // This runs after the loop, so the lock text always follows the per-bit messages.
            // bin[5] is bit 10 and bin[6] is bit 9. The text is added when array entry 10
            // ("Fiscalizado") is set and entry 9 ("Certificado") is not. Example: 0x0400 adds it,
            // while 0x0600 does not.
            if ((bin[5] == '1') && (bin[6] == '0'))
                sb.Append("BLOQUEO SFTW - NO SE PERMITE IMPRESION DE DOCUMENTOS FISCALES O NO FISCALES");

            // Because the lock text is non-empty, it alone is enough to produce the "FISCAL: "
            // label.
            if (sb.ToString().Length > 0) return "FISCAL: " + sb.ToString();

            return string.Empty;
        }

        // Array de los mensajes asociados a la palabra PrinterError. 
        // Los indices 0,1,7,8,9,10,11,13 y 15 no están asignados.
        static string[] _estadosMecanismoImpresor = new string[] {
            "",//indice 0
            "",
            "Error / falla de impresora.",
            "Impresora fuera de línea.",
            "Poco papel para la cinta de auditoria.",
            "Poco papel para comprobantes.", //indice 5
            "Buffer de impresora lleno.",
            "", 
            "",
            "",
            "", 
            "",
            "Gaveta de dinero 1 o 2 abierto.", 
            "",
            "Impresora sin papel.",
            ""
        };
        // Array de los mensajes asociados a la palabra FiscalError. 
        // Los indices 14 y 15 no están asignados.
        static string[] _estadosControladorFiscal = new string[]
        {
            "Error de comprobación de Memoria Fiscal.", //Indice 0
            "Error de comprobación de la Memoria de Trabajo." ,
            "Poca batería." ,
            "Comando no reconocido." ,
            "Campo de datos inválido." ,
            "Comando no válido para estado fiscal.", //Indice 5
            "Desbordamiento de Totales.",
            "Memoria Fiscal llena.",
            "Memoria Fiscal casi llena.",
            "Impresor Fiscal Certificado.",
            "Impresor Fiscal Fiscalizado.", //Indice 10
            "Se requiere cierre Z o cierre del comprobante (max items).",
            "Documento Fiscal abierto.",
            "Documento Fiscal abierto o documento no fiscal abierto que se emite por el rollo de papel.",
            "",
            ""
        };
    }
}
