namespace ElleVex.WPF.Viewer
{
    /// <summary>
    /// The mass-invoicing screen's hidden strings: their text is not held here, so a call returns
    /// the number as text.
    /// </summary>
    internal static class Cadenas
    {
        public static string Obtener(int numero)
        {
            return numero.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
