namespace PuntoDeVenta
{
	/// <summary>
	/// Etiqueta65 with the second price of each product.
	/// </summary>
	public class Etiqueta652P : Etiqueta642P
	{
		public Etiqueta652P() : base(5)
		{
			Name = "Etiqueta652P";
		}
	}
}
