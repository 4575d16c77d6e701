namespace PuntoDeVenta
{
	/// <summary>
	/// The delivery note on a full page: the same items as ReporteRemito.
	/// </summary>
	public class ReporteRemitoGrande : ReporteRemito
	{
		public ReporteRemitoGrande()
		{
			Name = "ReporteRemitoGrande";
			PageSettings.PaperKind = System.Drawing.Printing.PaperKind.A4;
		}
	}
}
