using System.Windows;

namespace PuntoDeVenta.Ioc
{
    /// <summary>
    /// Start-up values shared by the screens.
    /// </summary>
    public static class Init
    {
        /// <summary>
        /// The font of the lists drawn in code: the system's message font.
        /// </summary>
        public static string FontFamilyLetras
        {
            get { return SystemFonts.MessageFontFamily.Source; }
        }
    }
}
