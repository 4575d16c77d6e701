using Telerik.Reporting;

namespace PuntoDeVenta
{
	/// <summary>
	/// Builds the items of the printout reports: text boxes holding text or an expression
	/// ("=Fields.x", "=Parameters.x.Value"), pictures and sections.
	/// </summary>
	internal static class ReporteItems
	{
		public static TextBox Texto(string nombre, string valor, string formato = null, bool visible = true)
		{
			return new TextBox { Name = nombre, Value = valor, Format = formato, Visible = visible };
		}

		public static PictureBox Imagen(string nombre)
		{
			return new PictureBox { Name = nombre };
		}

		public static T Seccion<T>(string nombre, params ReportItemBase[] items) where T : ReportItemBase, new()
		{
			T seccion = new T { Name = nombre };
			seccion.Items.AddRange(items);
			return seccion;
		}

		public static void Parametros(Report reporte, params string[] nombres)
		{
			foreach (string nombre in nombres)
				reporte.ReportParameters.Add(new ReportParameter(nombre));
		}
	}
}
