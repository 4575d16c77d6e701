namespace PuntoDeVenta
{
	/// <summary>
	/// Text helpers for the fixed-width tickets.
	/// </summary>
	public static class TextoTicket
	{
		/// <summary>
		/// The text centred in a line of the given width; longer text is cut to the width.
		/// </summary>
		public static string Center(string texto, int ancho)
		{
			texto = texto ?? string.Empty;
			if (texto.Length >= ancho)
				return texto.Substring(0, ancho);
			int izquierda = (ancho - texto.Length) / 2;
			return texto.PadLeft(izquierda + texto.Length).PadRight(ancho);
		}
	}
}
