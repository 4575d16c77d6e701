/*
 * Builds one ZPL print job as text. ToZebraInstruction reads the label size, the double mode and
 * the left and top margins, then sets print width, label length and home offset. It calls Etiqueta
 * once, or twice for a double label. Etiqueta stacks the name, size and colour, the prices and a
 * Code 128 barcode from the top down. Texto skips empty values, and all field data passes through
 * Limpiar.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace PuntoDeVenta
{
	/// <summary>
	/// A product label for Zebra printers, written as ZPL II commands for a 203 dpi head (8 dots
	/// per mm). The size comes from the print mode, e.g. "50x25 MM"; a "(Double)" mode prints the
	/// label twice side by side. Margins are "left;right;top;bottom" in mm.
	/// </summary>
	public class ImpresoraZebraLabel
	{
		private const int PuntosPorMm = 8;

		private readonly string _producto;
		private readonly string _precio;
		private readonly string _precio2;
		private readonly string _codigo;
		private readonly string _modo;
		private readonly string _codigoBarras;
		private readonly string _margenes;
		private readonly string _talle;
		private readonly string _color;

		public ImpresoraZebraLabel(string producto, string precio, string precio2, string codigo, string modo, string codigoBarras, string margenes, string talle, string color)
		{
			_producto = producto;
			_precio = precio;
			_precio2 = precio2;
			_codigo = codigo;
			_modo = modo ?? string.Empty;
			_codigoBarras = codigoBarras;
			_margenes = margenes;
			_talle = talle;
			_color = color;
		}

		public string ToZebraInstruction()
		{
			// Without a WxH pair in the mode the label is 50x25 mm; "60 x 30" gives 60 and 30.
			int anchoMm = 50, altoMm = 25;
			Match medida = Regex.Match(_modo, @"(\d+)\s*[xX]\s*(\d+)");
			if (medida.Success)
			{
				anchoMm = int.Parse(medida.Groups[1].Value);
				altoMm = int.Parse(medida.Groups[2].Value);
			}
			bool doble = _modo.ToUpper().Contains("DOBLE") || _modo.ToUpper().Contains("DOUBLE");

			// Only entries 0 (left) and 2 (top) are used; missing or unparsable entries count as
			// 0.
			int izquierda = 0, arriba = 0;
			if (!string.IsNullOrEmpty(_margenes))
			{
				string[] partes = _margenes.Split(';');
				izquierda = Milimetros(partes, 0);
				arriba = Milimetros(partes, 2);
			}

			int ancho = anchoMm * PuntosPorMm;
			int alto = altoMm * PuntosPorMm;
			StringBuilder zpl = new StringBuilder();
			zpl.Append("^XA\n^CI28\n");
			// A double job is two labels plus a 2 mm gap, so 50 mm gives 400*2+16 = 816 dots. ^LH
			// moves every field origin by the margins.
			zpl.AppendFormat("^PW{0}\n^LL{1}\n^LH{2},{3}\n", doble ? ancho * 2 + 2 * PuntosPorMm : ancho, alto, izquierda * PuntosPorMm, arriba * PuntosPorMm);
			Etiqueta(zpl, 0, ancho, alto);
			if (doble)
				Etiqueta(zpl, ancho + 2 * PuntosPorMm, ancho, alto);
			zpl.Append("^PQ1\n^XZ\n");
			return zpl.ToString();
		}

		private void Etiqueta(StringBuilder zpl, int x, int ancho, int alto)
		{
			int margen = PuntosPorMm;
			// The font is one eighth of the label height, at least 16 dots; 25 mm gives 200/8 =
			// 25.
			int letra = Math.Max(16, alto / 8);
			int y = margen;

			Texto(zpl, x + margen, y, letra, ancho - 2 * margen, 2, _producto);
			// The name gets a two-line block, so y skips two font heights plus a small gap.
			y += letra * 2 + 4;

			string detalle = string.Join(" ", new[] { _talle, _color }).Trim();
			if (!string.IsNullOrEmpty(detalle))
			{
				Texto(zpl, x + margen, y, letra * 3 / 4, ancho - 2 * margen, 1, detalle);
				y += letra + 2;
			}

			if (!string.IsNullOrEmpty(_precio) || !string.IsNullOrEmpty(_precio2))
			{
				Texto(zpl, x + margen, y, letra * 3 / 2, ancho / 2, 1, _precio);
				Texto(zpl, x + ancho / 2, y, letra, ancho / 2 - margen, 1, _precio2);
				y += letra * 3 / 2 + 4;
			}

			string barras = string.IsNullOrEmpty(_codigoBarras) ? _codigo : _codigoBarras;
			if (!string.IsNullOrEmpty(barras))
			{
				// The barcode takes the height left after room for its text line and the bottom
				// margin, never less than 32 dots (4 mm).
				int altoBarras = Math.Max(PuntosPorMm * 4, alto - y - letra - margen);
				zpl.AppendFormat("^FO{0},{1}^BY2^BCN,{2},Y,N,N^FD{3}^FS\n", x + margen, y, altoBarras, Limpiar(barras));
			}
		}

		private static void Texto(StringBuilder zpl, int x, int y, int alto, int ancho, int lineas, string texto)
		{
			if (string.IsNullOrEmpty(texto))
				return;
			// Character width is four fifths of the height. ^FB wraps the text, left aligned, in a
			// block of the given width and line count.
			zpl.AppendFormat("^FO{0},{1}^A0N,{2},{3}^FB{4},{5},0,L^FD{6}^FS\n", x, y, alto, alto * 4 / 5, ancho, lineas, Limpiar(texto));
		}

		/// <summary>The caret and tilde start ZPL commands, so they cannot appear in field data.</summary>
		private static string Limpiar(string texto)
		{
			return texto.Replace('^', ' ').Replace('~', ' ');
		}

		private static int Milimetros(string[] partes, int indice)
		{
			decimal valor;
			if (partes.Length > indice && decimal.TryParse(partes[indice].Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out valor))
				return (int)valor;
			return 0;
		}
	}
}
