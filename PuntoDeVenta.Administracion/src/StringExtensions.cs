namespace PuntoDeVenta
{
    internal static class StringExtensions
    {
        /// <summary>
        /// The text cut to at most the given number of characters.
        /// </summary>
        public static string ShortTo(this string texto, int largo)
        {
            if (texto == null || texto.Length <= largo)
                return texto;
            return texto.Substring(0, largo);
        }
    }
}
