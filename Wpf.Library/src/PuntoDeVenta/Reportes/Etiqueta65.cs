namespace PuntoDeVenta
{
	/// <summary>
	/// Price labels on an A4 sheet, five per row; the same items as Etiqueta64.
	/// </summary>
	public class Etiqueta65 : Etiqueta64
	{
		public Etiqueta65() : base(5)
		{
			Name = "Etiqueta65";
		}
	}
}
