/*
 * Holds the Spanish texts of the reports screen as compile-time constants, which fill message-box
 * texts and captions.
 */
namespace ElleVex
{
    /// <summary>
    /// Messages of the reports screen (ControlReportes).
    /// </summary>
    internal static class Resources
    {
        internal const string Error = "Error";
        internal const string Cannotexecutethisreportyet = "Este reporte todavía no se puede ejecutar.";
        internal const string Couldntcreatetheworkspace = "No se pudo crear el espacio de trabajo";
        /// <summary>
        /// A format string: {0} is replaced with the name of the folder through string.Format, so
        /// it must be formatted before it is shown.
        /// </summary>
        internal const string ThisoperationneedstocreateaSpacetheapplicationneedstocreateit = "Esta operación necesita crear la carpeta {0} y no pudo crearla.";
        internal const string TheBeginningDateMustBeLowerThanFinalDate = "La fecha de inicio debe ser anterior a la fecha final.";
        internal const string WrongDateSelection = "Fechas incorrectas";
        /// <summary>
        /// The Password caption and PasswordIsIncorrect text pair up for the password prompt and
        /// for rejecting what it was given.
        /// </summary>
        internal const string Password = "Contraseña";
        internal const string PasswordIsIncorrect = "La contraseña es incorrecta.";
    }
}
