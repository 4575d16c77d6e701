/*
 * Nested request shape for web invoicing. FEWeb carries the issuer CUIT, the point of sale and a
 * hash around one FEWebFvo. That FEWebFvo holds the invoice type, VAT amounts and bases split by
 * rate, subtotal, total and number. It in turn holds one FEWebCliente with the buyer's CUIT, name
 * and fiscal condition.
 */
namespace ElleVex.Modelo.Entities.ValueObjects
{
    public class FEWeb
    {
        public long cuit { get; set; }
        public int pdv { get; set; }
        public string hash { get; set; }
        public FEWebFvo fvo { get; set; }
    }

    public class FEWebFvo
    {
        public int idTipoFactura { get; set; }// int

        public decimal importeIva { get; set; }

        public decimal importeIva105 { get; set; }

        public decimal importebaseIva { get; set; }

        public decimal importebaseIva105 { get; set; }

        public decimal importebaseIva0 { get; set; }

        public decimal subtotal { get; set; }// decimal(18,2)

        public decimal total { get; set; }// decimal(18,2)

        public FEWebCliente Cliente { get; set; }

        public string numero { get; set; }

        public bool facturaMDesktop { get; set; }
    }

    public class FEWebCliente
    {
        /// <summary>
        /// Unlike the long cuit on FEWeb, this CUIT is held as text.
        /// </summary>
        public string cuit { get; set; }

        public string razonSocial { get; set; }

        /// <summary>
        /// Nullable, so a client can be sent without a fiscal condition.
        /// </summary>
        public int? idCondicionFiscal { get; set; }
    }
}
