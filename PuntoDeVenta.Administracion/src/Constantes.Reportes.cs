/*
 * Being const, the strings are compiled into each place that reads them. The partial class keeps
 * the reports' texts apart from the general ones, while all of them are still reached as
 * Constantes.
 */
namespace PuntoDeVenta
{
    /// <summary>
    /// Captions, messages, file filters and folder names of the reports screen.
    /// </summary>
    internal static partial class Constantes
    {
        public const string CAPTION_MENSAJE = "Mensaje";
        public const string SISTEMA_SIN_CONFIG_CUENTA_EMAIL = "El sistema no tiene configurada una cuenta de email.";
        public const string DEBE_GENERAR_REPORTE_ENVIO_CONSULTA = "Debe generar un reporte antes de enviarlo.";
        public const string DEBE_GENERAR_REPORTE_EXPORTAR = "Debe generar un reporte antes de exportarlo.";
        public const string CONSULTA_REPORTES_ENVIADO_CORRECTAMENTE = "El reporte se envió correctamente.";
        public const string REPORTE_EXPORTADO_CORRECTAMENTE = "El reporte se exportó correctamente.";
        public const string SELECCION_CATEGORIA = "Categoría:";
        public const string SELECCION_VENDEDOR = "Vendedor:";
        public const string SELECCION_PROVEEDOR = "Proveedor:";
        public const string SELECCION_COMPROBANTE = "Cuenta:";
        public const string SELECCION_USUARIO = "Usuario:";
        public const string SELECCION_REPORTE_EXPORTADO = "Reporte exportado:";
        public const string LISTAS_DE_PRECIOS_SELECCION = "Lista de precios:";
        public const string TODOS_ENTRE_SI = "TODOS";
        public const string CARPETA_JASPER = "Jasper";
        /// <summary>
        /// The part before the bar is what the save dialog shows, and the part after it is the
        /// pattern, so only .xlsx files are listed.
        /// </summary>
        public const string FILTRO_ARCHIVO_EXCEL = "Archivos de Excel (*.xlsx)|*.xlsx";
    }
}
