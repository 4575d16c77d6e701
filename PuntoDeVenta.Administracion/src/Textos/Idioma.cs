/*
 * Names each constant by a screen prefix and then by kind, such as msg for messages and txt for
 * labels. The values mix dialog titles, prompts, one number format and one video file name.
 */
namespace PuntoDeVenta
{
    /// <summary>
    /// Texts of the price-list and invoice-margin screens.
    /// </summary>
    internal static class Idioma
    {
        public const string General_msgValidarTituloBuscar = "Validación";
        /// <summary>
        /// This is a .NET custom numeric format: it always shows two decimals, rounded, with no
        /// group separator. So 3.5 gives "3.50" and 1234.567 gives "1234.57", and the decimal mark
        /// follows the formatting culture.
        /// </summary>
        public const string General_formatoNumero2Decimales = "0.00";
        public const string ControlListasPrecios_txtListaDescuentos = "Lista por descuentos";
        public const string ControlListasPrecios_txtListaPrecios = "Lista de precios";
        /// <summary>
        /// Unlike its neighbours, this value is a file name, not a text to show.
        /// </summary>
        public const string ControlListasPrecios_opcionListasPrecios = "Listas_Precios.mp4";
        public const string ControlListasPrecios_opcionEditarListaPrecios = "Editar lista de precios";
        public const string ControlListasPrecios_msgMostrarListasPreciosError = "No se pudieron obtener las listas de precios.";
        public const string ControlListasPrecios_msgCrearErrorValidarNombreVacio = "Ingrese el nombre de la lista.";
        public const string ControlListasPrecios_msgCrearErrorValidarTipoListaVacio = "Seleccione el tipo de lista.";
        public const string ControlListasPrecios_msgSIN_precios_ListaPrecios = "Lista sin precios";
        public const string ControlListasPrecios_msgGUARDAR_PRECIOS = "Cargue los precios de la lista antes de guardarla.";
        public const string ControlListasPrecios_msgEditarListaPreciosExito = "La lista de precios se guardó correctamente.";
        public const string ControlListasPrecios_msgConTituloError = "Error";
        /// <summary>
        /// Its prefix is ControlListaPrecio, not ControlListasPrecios, so a search by the longer
        /// prefix misses it.
        /// </summary>
        public const string ControlListaPrecio_msgEliminarErrorObjetoNulo = "Seleccione la lista que desea eliminar.";
        public const string ControlListasPrecios_msgEliminarConfirmacion = "¿Está seguro de que desea eliminar la lista de precios?";
        public const string ControlListasPrecios_msgEliminarExito = "La lista de precios se eliminó.";
        public const string ControlListasPrecios_msgEditarErrorListaNoSeleccionada = "Seleccione una lista de precios.";
        public const string ControlMargenesFactura_msgMargenesValorValidarFormato = "Los márgenes deben ser numéricos.";
        public const string ControlMargenesFactura_msgMargenesActualizado = "Los márgenes se guardaron.";
    }
}
