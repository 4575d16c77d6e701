namespace PuntoDeVenta
{
	/// <summary>
	/// The comandera ticket for 62 mm paper: the same items as ReporteFacturaComandera.
	/// </summary>
	public class ReporteFacturaComandera62 : ReporteFacturaComandera
	{
		public ReporteFacturaComandera62()
		{
			Name = "ReporteFacturaComandera62";
			Width = Telerik.Reporting.Drawing.Unit.Mm(62);
		}
	}
}
