/*
 * Sale record with stored fields plus three computed properties whose empty setters discard any
 * assigned value.
 */
using System;
using System.Collections.Generic;
using System.Collections;
namespace ElleVex.Modelo.Entities
{
    public class MELIPublicacionVenta
    {
		#region Properties (25) 

        public int id { get; set; }
        public int idPublicacion { get; set; }
        public string comprador { get; set; }
        public string idMELI { get; set; }
        public DateTime fecha { get; set; }
        public decimal cantidad { get; set; }
        public decimal precio { get; set; }
        public decimal total { get; set; }
        public string metodoPago { get; set; }
        public string envio { get; set; }
        public int idProducto { get; set; }
        public string order_id { get; set; }
        public string order_status { get; set; }
        public string doc_type { get; set; }
        public string doc_number { get; set; }
        public string nickname { get; set; }
        public string title { get; set; }
        public string phone { get; set; }
        public string currency_id { get; set; }
        public string payment_status { get; set; }
        public decimal transaction_amount { get; set; }
        public long payment_id { get; set; }
        public int idFactura { get; set; }
        public DateTime? date_last_updated { get; set; }
        public int nroSucursal { get; set; }

		#endregion Properties 
        public string documento
        {
            // Joins type and number with a space, so "A" and "123" give "A 123"; a null part
            // formats as empty, so a missing type gives " 123".
            get { return string.Format("{0} {1}", this.doc_type, this.doc_number); }
            set { }
        }

        public bool PermiteSucursales
        {
            get {
                // True only when no branch number is set (nroSucursal is 0) and the static
                // MostrarControlesSucursales flag is on; the full namespace is needed because this
                // class's own Sucursales property would otherwise shadow the Sucursales class
                // name.
                return this.nroSucursal == 0 && ElleVex.Modelo.Sucursales.MostrarControlesSucursales;
            }
            set { }
        }

        public IEnumerable<Sucursal> Sucursales
        {
            // Every read returns the shared Cache.MELISucursales, so all sales expose the same
            // branch list.
            get { return Cache.MELISucursales; }
            set { }
        }
	}
}
