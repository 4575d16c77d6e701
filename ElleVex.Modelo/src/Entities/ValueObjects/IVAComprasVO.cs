/*
 * Models one purchase-VAT book row: stored amounts for the invoice, plus computed totals taken
 * from its Percepciones collection, each entry classified by matching text in its name. Entries
 * without an IVA, IIBB, 27% or NO GRAVADO marker are ignored by these getters. IIBB and IVA
 * perceptions flip sign when TipoFactura contains NC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVex.Modelo.Entities.ValueObjects;

namespace ElleVex.Entities.ValueObjects
{
	public class IVAComprasVO
	{
		public DateTime Fecha { get; set; }
		public string Factura { get; set; }
		public string TipoFactura { get; set; }
		public int? IdProveedor { get; set; }
		public string CUIT { get; set; }
		public string RazonSocial { get; set; }
		public decimal? Neto { get; set; }
		public decimal? OtrosImpuestos { get; set; }
		public decimal? Descuentos { get; set; }
		public decimal? IVA { get; set; }
		public decimal? IVA_105 { get; set; }
		public decimal? IVA_21 { get; set; }
		public decimal? IVA_27
		{
			get
			{
				// A null or empty Percepciones gives 0, and matching entries are summed as stored,
				// with no sign flip for NC types.
				if (Percepciones == null || Percepciones.Count() == 0)
					return new decimal();
				return Percepciones.Where(p => p.nombre.Contains("27%")).Sum(p => p.monto);
			}
		}
		public decimal? Total { get; set; }
		public int Id { get; set; }
		public string Nombre { get; set; }
		public decimal Monto { get; set; }
		public decimal PercepIIBB
		{
			get
			{
				decimal percepIIBB = new decimal();
				if (Percepciones == null || Percepciones.Count() == 0)
					return percepIIBB;
				foreach (FacturaPercepcionVO perc in Percepciones)
				{
					// The break stops a name such as "II.BB. BRUTOS", which matches two markers,
					// from being added twice.
					foreach(string nombreIIBB in nombresIIBB)
						if (perc.nombre.ToUpper().Contains(nombreIIBB))
						{
							// For example, a perception of 100 on TipoFactura "NCA" adds -100;
							// TipoFactura must be non-null once an entry matches.
							percepIIBB += this.TipoFactura.Contains("NC") ? perc.monto * -1 : perc.monto;
							break;
						}
				}
				return percepIIBB;
			}
		}
		public decimal PercepIVA
		{
			get
			{
				decimal percepIVA = new decimal();
				if (Percepciones == null || Percepciones.Count() == 0)
					return percepIVA;
				foreach (FacturaPercepcionVO perc in Percepciones)
				{
					// Names containing 27% are left to IVA_27, so one entry is not counted in both
					// totals.
					if(perc.nombre.ToUpper().Contains("IVA") && !perc.nombre.Contains("27%"))
						percepIVA += this.TipoFactura.Contains("NC") ? perc.monto * -1 : perc.monto;
				}
				return percepIVA;
			}
		}

		/// <summary>
		/// Kept in upper case because they are compared against upper-cased names.
		/// </summary>
		private string[] nombresIIBB = { "IIBB", "II.BB.", "BRUTOS", "II BB"};

		public decimal NoGravadoExcelCITI
		{
			get
			{
				decimal result = new decimal();
				// C and NCC types report 0 here, whereas NoGravado adds their whole Total.
				if (this.TipoFactura == "C" || this.TipoFactura == "NCC")
					return result;
				if (Percepciones == null || Percepciones.Count() == 0)
					return result;
				foreach (FacturaPercepcionVO perc in Percepciones)
				{
					if (perc.nombre.ToUpper().Contains("NO GRAVADO"))
						result += perc.monto;
				}
				return result;
			}
		}

		public decimal NoGravado
		{
			get
			{
				decimal result = new decimal();
				// Total must be set for C and NCC; for example, a Total of 500 plus a NO GRAVADO
				// entry of 20 gives 520.
				if (this.TipoFactura == "C" || this.TipoFactura == "NCC")
					result += this.Total.Value;
				if (Percepciones == null || Percepciones.Count() == 0)
					return result;
				foreach (FacturaPercepcionVO perc in Percepciones)
				{
					if (perc.nombre.ToUpper().Contains("NO GRAVADO"))
						result += perc.monto;
				}
				return result;
			}
		}

		public IEnumerable<FacturaPercepcionVO> Percepciones { get; set; }
	}
}
