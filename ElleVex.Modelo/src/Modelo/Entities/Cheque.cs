/*
 * Cheque record with number, issuer or endorser, amount, and issue and due dates, plus nullable
 * links to bank, sales invoice, purchase invoice, client and supplier, where null means no link.
 */
using System;


namespace ElleVex.Modelo.Entities
{
    public class Cheque
    {
		#region Properties (20) 

        public int id { get; set; }
        public string numero { get; set; }
        public string emisorEndosante { get; set; }
        public decimal importe { get; set; }
        public DateTime fechaEmision { get; set; }
        public DateTime fechaVencimiento { get; set; }
        public int? idBanco { get; set; }
        public int? idFactura { get; set; }
        public int? idFacturaCompra { get; set; }
        public int? idCliente { get; set; }
        public int? idProveedor { get; set; }
        /// <summary>
        /// emitido, recibido and cobrado are independent flags, and this class does not tie the
        /// nullable fechaCobro to cobrado.
        /// </summary>
        public bool emitido { get; set; }
        public bool recibido { get; set; }
        public bool cobrado { get; set; }
        public DateTime? fechaCobro { get; set; }
        public int idUsuarioCreacion { get; set; }
        public string razonSocialProveedor { get; set; }
        public string razonSocialCliente { get; set; }
        public DateTime fecha { get; set; }
        public string banco { get; set; }

		#endregion Properties 


	}
}
