using Telerik.Reporting;
using Telerik.Reporting.Drawing;
using static PuntoDeVenta.ReporteItems;

namespace PuntoDeVenta
{
	/// <summary>
	/// Price labels on an A4 sheet, four per row: description, price and barcode of each product
	/// in the list it is bound to.
	/// </summary>
	public class Etiqueta64 : Report
	{
		public Etiqueta64() : this(4)
		{
		}

		protected Etiqueta64(int columnas)
		{
			Name = "Etiqueta64";
			DetailSection detalle = Seccion<DetailSection>("detail",
				Texto("textBox2", "=Fields.descripcion"), Texto("textBox1", "=Fields.precioString"),
				new Barcode { Name = "barcode1", Value = "=Fields.codigo", Symbology = Barcode.SymbologyType.Code128 });
			detalle.ColumnCount = columnas;
			Items.Add(detalle);
			PageSettings.PaperKind = System.Drawing.Printing.PaperKind.A4;
			UnitOfMeasure = UnitType.Mm;
		}
	}
}
