/*
 * Flat row of seven settable values pairing a receipt and its date with an invoice and its date, a
 * business name, an amount and a payment method.
 */
using System;


namespace ElleVex.Modelo.Entities
{
    public class CobranzasPagosVO
    {
		#region Properties (7) 

        public DateTime fecha { get; set; }
        public string recibo { get; set; }
        public string razonSocial { get; set; }
        public DateTime fechaFactura { get; set; }
        public string factura { get; set; }
        public decimal importe { get; set; }
        public string medioPago { get; set; }

		#endregion Properties 


	}
}
