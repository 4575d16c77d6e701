/*
 * Lays out a page report in code with the ReporteItems helpers. The page header holds a logo,
 * seven business text lines, the duplicate mark, the date and the customer's name, address, tax
 * condition, phone and CUIT. The page footer holds the subtotal, two IVA subtotal and amount
 * pairs, perceptions, the total, the seller, the CAE fields and a barcode image. The detail
 * section holds a table of the document's lines.
 */
using Telerik.Reporting;
using static PuntoDeVenta.ReporteItems;

namespace PuntoDeVenta
{
	/// <summary>
	/// Invoice, receipt, quote and delivery note on a page. Bound to a FacturaVO; the table in the
	/// detail lists its lines. Items[0] is the header, Items[1] the totals, Items[2] the detail.
	/// </summary>
	public class ReporteFacturaAlineada : Report
	{
		public ReporteFacturaAlineada()
		{
			Name = "ReporteFacturaAlineada";
			// The table is built first so it can go into the detail section below. Its first five
			// boxes have no expression. The next five bind to each line's quantity, description,
			// unit price, iva and total, with money shown as N2: group separators and two decimals
			// in the report culture.
			Table tabla = Seccion<Table>("table1",
				Texto("textBox1", string.Empty), Texto("textBox2", string.Empty), Texto("textBox3", string.Empty), Texto("textBox27", string.Empty), Texto("textBox25", string.Empty),
				Texto("textBox4", "=Fields.cantidad"), Texto("textBox5", "=Fields.descripcion"), Texto("textBox6", "=Fields.precioSet", "{0:N2}"),
				Texto("textBox28", "=Fields.iva"), Texto("textBox26", "=Fields.total", "{0:N2}"));

			// The order of these three sections sets Items[0], [1] and [2], as the class summary
			// lists them, so adding a section ahead of them shifts those indexes. Paths such as
			// Fields.Cliente.razonSocial read through the bound object's Cliente property.
			Items.AddRange(new ReportItemBase[]
			{
				Seccion<PageHeaderSection>("pageHeaderSection1",
					Imagen("pictureBox1"),
					Texto("textBox60", "=Fields.TextoAdicionalNombreComercio1"), Texto("textBox61", "=Fields.TextoAdicionalNombreComercio2"),
					Texto("textBox62", "=Fields.TextoAdicionalNombreComercio3"), Texto("textBox63", "=Fields.TextoAdicionalNombreComercio4"),
					Texto("textBox64", "=Fields.TextoAdicionalNombreComercio5"), Texto("textBox65", "=Fields.TextoAdicionalNombreComercio6"),
					Texto("textBox66", "=Fields.TextoAdicionalNombreComercio7"),
					Texto("textBox7", string.Empty), Texto("textBox8", string.Empty), Texto("textBox67", "=Fields.Duplicado"),
					Texto("textBox9", string.Empty), Texto("textBox11", string.Empty), Texto("textBox12", string.Empty), Texto("textBox10", "=Fields.FechaSinHora"),
					Texto("textBox21", string.Empty), Texto("textBox16", "=Fields.Cliente.razonSocial"),
					Texto("textBox22", string.Empty), Texto("textBox17", "=Fields.Cliente.direccion"),
					Texto("textBox23", string.Empty), Texto("textBox18", "=Fields.Cliente.CondicionFiscal.descripcion"),
					Texto("textBox13", string.Empty), Texto("textBox19", "=Fields.Cliente.telefono"),
					Texto("textBox14", string.Empty), Texto("textBox20", "=Fields.Cliente.cuit"),
					Texto("textBox15", string.Empty), Texto("textBox59", string.Empty)),
				Seccion<PageFooterSection>("pageFooterSection1",
					Texto("textBox30", string.Empty), Texto("textBox29", "=Fields.subtotal", "{0:N2}"),
					Texto("textBox35", string.Empty), Texto("textBox33", "=Fields.SubtotalIVA2"),
					Texto("textBox36", string.Empty), Texto("textBox34", "=Fields.ImporteIVA2", "{0:N2}"),
					Texto("textBox38", string.Empty), Texto("textBox40", "=Fields.SubtotalIVA1"),
					Texto("textBox37", string.Empty), Texto("textBox39", "=Fields.ImporteIVA1", "{0:N2}"),
					Texto("textBox55", string.Empty, null, false), Texto("textBox56", "=Fields.TotalPercepciones", "{0:N2}", false), Texto("textBox57", string.Empty, null, false),
					Texto("textBox31", string.Empty), Texto("textBox32", "=Fields.total", "{0:N2}"),
					Texto("textBox53", "=Fields.Vendedor"), Texto("textBox68", "=Fields.TextoAdicional"),
					Texto("textBox69", "=Fields.CAE"), Texto("textBox70", "=Fields.CAEVto"), Texto("textBox71", "=Fields.CodigoFactura"),
					Imagen("barcode1")),
				Seccion<DetailSection>("detail",
					tabla,
					Texto("textBox43", string.Empty, null, false), Texto("textBox44", string.Empty, null, false), Texto("textBox42", string.Empty, null, false))
			});
		}
	}
}
