/*
 * Plain retry record holding the request text, invoice number, timestamp and previous session
 * value.
 */
using System;

namespace ElleVex.Modelo.Colppy
{
    public class ColppyReintento
    {
        public int id { get; set; }
        public string request { get; set; }
        public string numeroFactura { get; set; }
        public DateTime fecha { get; set; }
        public string sesionAnterior { get; set; }
    }
}
