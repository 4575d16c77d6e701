/*
 * Result of issuing an invoice: number, CAE and its expiry, a message, extra data and two QR
 * forms, with every value kept as a string.
 */
using System;

namespace ElleVex.Modelo.Entities.ValueObjects
{
    public class FERespuesta
    {
        public String NroFactura { get; set; }
        public String CAE { get; set; }
        public String CAEVto { get; set; }
        public String Mensaje { get; set; }
        public String Datos { get; set; }
        public String QR { get; set; }
        public String QRBase64SVG { get; set; }
    }
}
