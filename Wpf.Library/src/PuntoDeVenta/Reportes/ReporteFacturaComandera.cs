using Telerik.Reporting;
using static PuntoDeVenta.ReporteItems;

namespace PuntoDeVenta
{
	/// <summary>
	/// Ticket for the 80 mm comandera. Bound to the list of lines, or to the FacturaVO of a
	/// receipt; header data comes in parameters. Items[0] is the detail, Items[1] the header,
	/// Items[2] the footer.
	/// </summary>
	public class ReporteFacturaComandera : Report
	{
		public ReporteFacturaComandera()
		{
			Name = "ReporteFacturaComandera";
			Parametros(this, "cliente", "fecha", "total", "numero", "cambio", "leyenda", "encabezado");
			Items.AddRange(new ReportItemBase[]
			{
				Seccion<DetailSection>("detail",
					Texto("textBox15", "=Fields.cantidad"), Texto("textBox17", "=Fields.descripcion"),
					Texto("textBox14", string.Empty, "{0:N2}"), Texto("textBox13", "=Fields.total", "{0:N2}"),
					Texto("textBox42", string.Empty, null, false), Texto("textBox41", string.Empty, null, false)),
				Seccion<ReportHeaderSection>("reportHeader",
					Texto("textBox1", "=Parameters.encabezado.Value"), Texto("textBox2", "=Parameters.cambio.Value"),
					Texto("textBox4", "=Parameters.numero.Value"), Texto("textBox5", "=Parameters.fecha.Value"),
					Texto("textBox7", "=Parameters.cliente.Value"),
					Texto("textBox3", "CANT"), Texto("textBox6", "DESCRIPCIÓN"), Texto("textBox8", string.Empty),
					Texto("textBox9", "P/U"), Texto("textBox11", "IMPORTE")),
				Seccion<ReportFooterSection>("reportFooter",
					Texto("textBox19", "=Parameters.total.Value"),
					Texto("textBox20", "=Parameters.leyenda.Value"))
			});
		}
	}
}
