/*
 * Holds the Spanish prompts, confirmations and errors of the account editors as constants,
 * together in one partial class.
 */
namespace PuntoDeVenta
{
    /// <summary>
    /// Messages of the back-office editors.
    /// </summary>
    internal static partial class Messages
    {
        public const string BorrarCuenta = "Seleccione la cuenta que desea borrar.";
        public const string ConfirmarBorrarCuenta = "¿Está seguro de que desea borrar la cuenta?";
        public const string CuentaYaExistente = "Ya existe una cuenta con esa descripción.";
        public const string DescripcionNoIngresada = "Ingrese la descripción de la cuenta.";
        public const string EditarCuenta = "Seleccione la cuenta que desea editar.";
        /// <summary>
        /// Plain text with no placeholder, so it is shown as it is.
        /// </summary>
        public const string ErrorFormatoTexto = "El texto ingresado contiene caracteres no permitidos.";
    }
}
