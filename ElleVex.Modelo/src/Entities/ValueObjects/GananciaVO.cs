/*
 * Holds plain profit-report rows: GananciaVO carries one sale line with its amounts, date parts
 * and grouping labels, and GananciaProductoVO carries a profit total per year and month.
 */
using System;

namespace ElleVex.Entities.ValueObjects
{
	public class GananciaVO
	{
		public int Id { get; set; }
		public DateTime Fecha { get; set; }
		/// <summary>
		/// Nothing here derives FechaSinHora, Anio, Mes or Dia from Fecha, so whoever fills the row
		/// must keep them consistent.
		/// </summary>
		public DateTime FechaSinHora { get; set; }
		public String Codigo { get; set; }

		public string Producto { get; set; }

		public decimal Subtotal { get; set; }
		public decimal Descuentos { get; set; }
		public decimal Total { get; set; }
		public decimal Costos { get; set; }
		public decimal Ganancia { get; set; }
		public decimal Cantidad { get; set; }
		public int Anio { get; set; }
		public int Mes { get; set; }
		public int Dia { get; set; }
		public int IdTipoFactura { get; set; }
		public string Periodo { get; set; }
		public string Categoria { get; set; }
		public string Proveedor { get; set; }
		public Producto ProductoPadre { get; set; }
		public decimal? Ganancia2 { get; set; }
	}
	public class GananciaProductoVO
	{
		public int Anio { get; set; }
		public int Mes { get; set; }
		public decimal Ganancia { get; set; }
	}
}
