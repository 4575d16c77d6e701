/*
 * Carries one sales-VAT book row as plain settable values with no logic. Amounts appear as overall
 * figures and split by the 21, 105 and 0 suffixes for subtotal, discount, surcharge and total. Net
 * and IVA are split only by the 21 and 105 suffixes.
 */
using System;

namespace ElleVex.Entities.ValueObjects
{
	public class IVAVenta
	{
		public DateTime Fecha { get; set; }
		public string Factura { get; set; }
		public string TipoFactura { get; set; }
		public int? IdCliente { get; set; }
		public string CUIT { get; set; }
		public string RazonSocial { get; set; }
		public decimal Neto { get; set; }
		public decimal Neto21 { get; set; }
		public decimal Neto105 { get; set; }
		public decimal IVA_21 { get; set; }
		public decimal IVA_105 { get; set; }
		public decimal? OtrosImpuestos { get; set; }
		public decimal Total { get; set; }
		public decimal Total21 { get; set; }
		public decimal Total105 { get; set; }
		public decimal Total0 { get; set; }
		public decimal SubTotal { get; set; }
		/// <summary>
		/// Only the SubTotal splits, OtrosImpuestos and the two overall discount totals are
		/// nullable, so readers must handle null there.
		/// </summary>
		public decimal? SubTotal21 { get; set; }
		public decimal? SubTotal105 { get; set; }
		public decimal? SubTotal0 { get; set; }
		public decimal PorcentajeSubTotal21 { get; set; }
		public decimal PorcentajeSubTotal105 { get; set; }
		public decimal PorcentajeSubTotal0 { get; set; }
		public decimal? TotalDescuento { get; set; }
		public decimal? TotalDescuentoProd { get; set; }
		public decimal TotalDescuento21 { get; set; }
		public decimal TotalDescuento105 { get; set; }
		public decimal TotalDescuento0 { get; set; }
		/// <summary>
		/// A single amount here, unlike the perception collection in IVAComprasVO.
		/// </summary>
		public decimal Percepciones { get; set; }
		public decimal TotalRecargos { get; set; }
		public decimal TotalRecargo21 { get; set; }
		public decimal TotalRecargo105 { get; set; }
		public decimal TotalRecargo0 { get; set; }
		public string origen { get; set; }
		public string Provincia { get; set; }
	}
}
