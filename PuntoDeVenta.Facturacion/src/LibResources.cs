/*
 * Holds three fixed Spanish texts as constants; being internal, they are visible only inside this
 * assembly.
 */
namespace BaseLibrary.Resources
{
    /// <summary>
    /// Texts of the e-mail list screen.
    /// </summary>
    internal static class LibResources
    {
        public const string Evento_Titulo_Atencion = "Atención";
        public const string Evento_Correo_Error_Validacion_No_Valido = "El correo ingresado no es válido.";
        public const string Evento_Correo_Error_Se_Agrego_Correo_Exitosamente = "El correo se agregó correctamente.";
    }
}
