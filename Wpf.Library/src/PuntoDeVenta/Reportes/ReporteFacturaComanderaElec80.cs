/*
 * Describes the layout of the electronic invoice ticket as a Telerik report built entirely in code
 * through the ReporteItems helpers. The constructor first declares the parameters and then adds
 * the three sections. Their text boxes read either the current data line through =Fields
 * expressions or a declared parameter through =Parameters expressions. A =Parameters.x.Value
 * expression can only find x among the names declared here, so adding a bound box means adding its
 * name to the parameter list as well.
 */
using Telerik.Reporting;
using static PuntoDeVenta.ReporteItems;

namespace PuntoDeVenta
{
	/// <summary>
	/// Electronic invoice (with CAE and QR) for the 80 mm comandera. Bound to the list of lines;
	/// header and totals come in parameters. Items[0] is the detail, Items[1] the header, Items[2]
	/// the totals.
	/// </summary>
	public class ReporteFacturaComanderaElec80 : Report
	{
		public ReporteFacturaComanderaElec80()
		{
			Name = "ReporteFacturaComanderaElec80";
			// Each name becomes one ReportParameter, added in this order. The spellings here are
			// the ones the expressions below use; for example, Subtotal and TotalPercepciones are
			// capitalised while total is not.
			Parametros(this, "codigo", "fecha", "vendedor", "com1", "com2", "com3", "com5", "com6", "com7",
				"razonSocial", "direccion", "condicionFiscal", "cuit", "telefono", "CAE", "CAEVto", "cambio", "leyenda", "encabezado",
				"base21", "base10", "importe21", "importe10", "Subtotal", "total", "TotalPercepciones", "duplicado");
			// The detail repeats once per data line and formats precioSet and total with {0:N2},
			// which gives two decimals with the culture's group separator, so 1234.5 prints as
			// 1,234.50 under an en-US culture. Boxes given string.Empty as their value hold no
			// expression. The percepciones boxes textBox55 to textBox57 are built with Visible
			// false, and pictureBox1 and barcode1 are picture boxes created with only a name.
			Items.AddRange(new ReportItemBase[]
			{
				Seccion<DetailSection>("detail",
					Texto("textBox15", "=Fields.cantidad"), Texto("textBox17", "=Fields.descripcion"),
					Texto("textBox14", "=Fields.precioSet", "{0:N2}"), Texto("textBox13", "=Fields.total", "{0:N2}")),
				Seccion<ReportHeaderSection>("reportHeader",
					Imagen("pictureBox1"), Texto("textBox1", "=Parameters.encabezado.Value"),
					Texto("textBox45", "=Parameters.com1.Value"), Texto("textBox46", "=Parameters.com2.Value"), Texto("textBox47", "=Parameters.com3.Value"),
					Texto("textBox49", "=Parameters.com5.Value"), Texto("textBox50", "=Parameters.com6.Value"),
					Texto("textBox51", "=Parameters.com7.Value"),
					Texto("textBox7", string.Empty), Texto("textBox8", string.Empty), Texto("textBox52", "=Parameters.duplicado.Value"),
					Texto("textBox27", string.Empty), Texto("textBox44", string.Empty), Texto("textBox10", "=Parameters.codigo.Value"),
					Texto("textBox4", string.Empty), Texto("textBox5", "=Parameters.fecha.Value"), Texto("textBox12", "=Parameters.vendedor.Value"),
					Texto("textBox2", "=Parameters.cambio.Value"),
					Texto("textBox21", string.Empty), Texto("textBox24", "=Parameters.razonSocial.Value"),
					Texto("textBox22", string.Empty), Texto("textBox25", "=Parameters.direccion.Value"),
					Texto("textBox23", string.Empty), Texto("textBox26", "=Parameters.condicionFiscal.Value"),
					Texto("textBox30", string.Empty), Texto("textBox28", "=Parameters.cuit.Value"),
					Texto("textBox33", string.Empty), Texto("textBox32", "=Parameters.telefono.Value"),
					Texto("textBox29", string.Empty),
					Texto("textBox3", string.Empty), Texto("textBox6", string.Empty),
					Texto("textBox16", string.Empty), Texto("textBox9", string.Empty), Texto("textBox11", string.Empty)),
				Seccion<ReportFooterSection>("reportFooter",
					Texto("textBox20", string.Empty), Texto("textBox18", "=Parameters.Subtotal.Value"),
					Texto("textBox35", string.Empty), Texto("textBox19", "=Parameters.base21.Value"),
					Texto("textBox36", string.Empty), Texto("textBox34", "=Parameters.importe21.Value"),
					Texto("textBox38", string.Empty), Texto("textBox40", "=Parameters.base10.Value"),
					Texto("textBox37", string.Empty), Texto("textBox39", "=Parameters.importe10.Value"),
					Texto("textBox55", string.Empty, null, false), Texto("textBox56", "=Parameters.TotalPercepciones.Value", null, false), Texto("textBox57", string.Empty, null, false),
					Texto("textBox31", string.Empty), Texto("textBox41", "=Parameters.total.Value"),
					Texto("textBox42", "=Parameters.leyenda.Value"),
					Texto("textBox43", "=Parameters.CAE.Value"), Texto("textBox53", "=Parameters.CAEVto.Value"),
					Imagen("barcode1"))
			});
		}
	}
}
