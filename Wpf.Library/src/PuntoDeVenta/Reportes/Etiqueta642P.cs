using static PuntoDeVenta.ReporteItems;

namespace PuntoDeVenta
{
	/// <summary>
	/// Etiqueta64 with the second price of each product.
	/// </summary>
	public class Etiqueta642P : Etiqueta64
	{
		public Etiqueta642P() : this(4)
		{
		}

		protected Etiqueta642P(int columnas) : base(columnas)
		{
			Name = "Etiqueta642P";
			Items["detail"].Items.Insert(2, Texto("textBox3", "=Fields.precio2String"));
		}
	}
}
