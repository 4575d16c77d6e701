/*
 * Holds fixed Spanish texts of the administration panel as constants and one builder method,
 * grouped in nested classes.
 */
namespace ElleVex.Modelo.BE
{
    /// <summary>
    /// Texts of the administration panel.
    /// </summary>
    public static class S
    {
        public static class Avisos
        {
            public const string ATENCION = "Atención";

            /// <summary>
            /// The caller passes the line break it wants between the two sentences, so each screen
            /// can use its own newline.
            /// </summary>
            public static string TIENE_QUE_ESTAR_EN_SU_NEGOCIO(string nuevaLinea)
            {
                return "Tiene que estar en su Negocio principal para poder administrar la Caja Grande" + nuevaLinea + "Consulte con soporte.";
            }
        }

        public static class Informes
        {
            public const string INFORMES = "Informes";
            public const string BACKUPS = "Backups";
        }
    }
}
