/*
 * Keeps texts in groups: dialog titles first, then the category editor's prompts, then the
 * price-list messages. The rounding setting's values come last; they are setting values, not texts
 * to show.
 */
namespace PuntoDeVenta
{
    /// <summary>
    /// Messages of the catalog and price screens.
    /// </summary>
    internal static partial class Mensajes
    {
        public const string Atencion = "Atención";
        public const string Validaciones = "Validaciones";
        public const string titVentanaNeg = "Categorías";
        public const string tituloInformacion = "Información";
        public const string tituloActualizandoServidoresRemotos = "Actualizando sucursales";

        public const string debeSelecCategoriaEditar = "Seleccione la categoría que desea editar.";
        public const string debeSelecCategoriaEliminar = "Seleccione la categoría que desea eliminar.";
        public const string realmenteQuiereEliminarCategoria = "¿Está seguro de que desea eliminar la categoría?";
        /// <summary>
        /// This is worded as a yes/no question. It says the products must be moved to another
        /// category before this one can be removed.
        /// </summary>
        public const string antesDeEliminarCategoriaTieneQueSeleccionar = "La categoría tiene productos. Antes de eliminarla debe seleccionar la categoría a la que pasarán. ¿Desea continuar?";
        public const string debeIngNombreCategoria = "Ingrese el nombre de la categoría.";
        public const string nombreIngIncorrecto = "El nombre ingresado no es válido.";
        public const string existeCategoria = "Ya existe una categoría con ese nombre.";

        public const string NoSeObtuvieronPrecios = "No se obtuvieron los precios de la lista.";
        /// <summary>
        /// Its text speaks of negative prices, not of zero, whatever the name suggests.
        /// </summary>
        public const string NoPuedeGuardarListaConPreciosCero = "No se puede guardar una lista con precios negativos.";
        public const string DeseaDesdeSucursalCentral = "¿Desea que los precios se administren desde la sucursal central?";
        public const string DeseaActualizarMargenEnListasAsignada = "¿Desea actualizar el margen en las listas asignadas?";
        public const string DebeIngresarMargen = "Debe ingresar un margen numérico.";
        public const string DeseaCalcularPreciosMasMargen = "¿Desea calcular los precios como costo más margen?";
        /// <summary>
        /// {0} is a composite-format slot: string.Format(Items, 12) gives "Se actualizarán 12
        /// precios."
        /// </summary>
        public const string Items = "Se actualizarán {0} precios.";
        /// <summary>
        /// Ends in a colon and a space so that a count can be appended: with 340 it reads "Se
        /// recomienda usar los filtros. Precios a actualizar: 340".
        /// </summary>
        public const string RecomendableUsarFiltros = "Se recomienda usar los filtros. Precios a actualizar: ";

        /// <summary>
        /// Values of the price-list rounding setting (redondeoListaPrecios), as the price-list
        /// orchestrator reads them.
        /// </summary>
        public const string NoRedondear = "0";
        /// <summary>
        /// Leyendas holds the same two values as NoAplicarARedondeoListaPrecios and
        /// RedondearListaPreciosHasta50CentavosOecho. If one pair changes and the other does not,
        /// the two names stop matching the same setting value.
        /// </summary>
        public const string RedondearDecimal = "1";
    }
}
