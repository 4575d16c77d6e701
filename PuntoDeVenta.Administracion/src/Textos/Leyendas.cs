namespace PuntoDeVenta
{
    /// <summary>
    /// Texts of the discount price-list editor.
    /// </summary>
    internal static class Leyendas
    {
        public const string ControlEditarListaPrecios_CambiarPreciosEditarLista = "Editar lista de precios";
        public const string ControlEditarListaPrecios_ActualizarPreciosConPrecioEnNegativo = "No se pueden guardar precios negativos.";
        public const string ControlEditarArticulos_PublicarCambiosSQL = "Publicar cambios en sucursales";
        public const string TituloAltoPorcentajeIncremento = "Porcentaje alto";
        public const string MensajeAltoPorcentajeIncremento = "El porcentaje ingresado es muy alto.";
        public const string TituloEnviarArticulosSucursales = "Sucursales";
        public const string MensajeEnviarArticulosSucursales = "¿Desea enviar los artículos a las sucursales?";
        public const string TituloCambiarPreciosEnOtrasListas = "Otras listas";
        public const string MensajeCambiarPreciosEnOtrasListas = "¿Desea cambiar los precios en las otras listas?";
        public const string TituloValorNecesarioPorcentaje = "Porcentaje";
        public const string MensajeValorNecesarioPorcentaje = "Ingrese un porcentaje numérico.";
        public const string TitleConfirmarGuardarNuevaListaPrecios = "Guardar lista de precios";
        public const string MensajeConfirmacionActualizarPrecios = "Se actualizarán {0} precios. ¿Desea continuar?";
        public const string MensajeConfirmarCantidadArticulosAActualizar = "Se recomienda usar los filtros. Artículos a actualizar: ";

        /// <summary>
        /// The setting's text that turns off the update of the other lists, as Cache loads it ("si" reads "true").
        /// </summary>
        public const string NoActualizarListasPreciosTerminoBooleano_YES = "true";

        /// <summary>
        /// Values of the price-list rounding setting (redondeoListaPrecios), as the price-list
        /// orchestrator reads them.
        /// </summary>
        public const string NoAplicarARedondeoListaPrecios = "0";
        public const string RedondearListaPreciosHasta50CentavosOecho = "1";
    }
}
