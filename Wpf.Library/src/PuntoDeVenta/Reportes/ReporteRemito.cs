/*
 * Lays out the delivery note as a Telerik report built in code with the ReporteItems helpers, and
 * it declares no parameters. Every bound box reads a =Fields expression of the bound object,
 * including nested paths such as Fields.Cliente.CondicionFiscal.descripcion. The table1 section
 * inside the detail holds the per-line boxes for cantidad and descripcion, while the total
 * quantity and the extra text sit beside it in the detail.
 */
using Telerik.Reporting;
using static PuntoDeVenta.ReporteItems;

namespace PuntoDeVenta
{
	/// <summary>
	/// Delivery note. Bound to a FacturaVO; the table in the detail lists its lines. Items[0] is
	/// the header, Items[1] the detail.
	/// </summary>
	public class ReporteRemito : Report
	{
		public ReporteRemito()
		{
			Name = "ReporteRemito";
			// textBox42 is created with Visible false, and the boxes with an empty value carry no
			// expression.
			Items.AddRange(new ReportItemBase[]
			{
				Seccion<PageHeaderSection>("pageHeaderSection1",
					Imagen("pictureBox1"),
					Texto("textBox60", "=Fields.TextoAdicionalNombreComercio1"), Texto("textBox61", "=Fields.TextoAdicionalNombreComercio2"),
					Texto("textBox62", "=Fields.TextoAdicionalNombreComercio3"),
					Texto("textBox7", string.Empty), Texto("textBox8", string.Empty),
					Texto("textBox9", string.Empty), Texto("textBox11", string.Empty), Texto("textBox12", string.Empty), Texto("textBox10", "=Fields.FechaSinHora"),
					Texto("textBox21", string.Empty), Texto("textBox16", "=Fields.Cliente.razonSocial"),
					Texto("textBox22", string.Empty), Texto("textBox17", "=Fields.Cliente.direccion"),
					Texto("textBox23", string.Empty), Texto("textBox18", "=Fields.Cliente.CondicionFiscal.descripcion"),
					Texto("textBox13", string.Empty), Texto("textBox19", "=Fields.Cliente.telefono"),
					Texto("textBox14", string.Empty), Texto("textBox20", "=Fields.Cliente.cuit")),
				Seccion<DetailSection>("detail",
					Seccion<Table>("table1",
						Texto("textBox1", string.Empty), Texto("textBox2", string.Empty),
						Texto("textBox3", "=Fields.cantidad"), Texto("textBox4", "=Fields.descripcion")),
					Texto("textBox43", "=Fields.CantidadTotal"), Texto("textBox44", "=Fields.TextoAdicional"),
					Texto("textBox42", string.Empty, null, false))
			});
		}
	}
}
