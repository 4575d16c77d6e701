/*
 * Holds the editors' texts as constants, sizes and colours first, under the ValidarAAR5xx numbers
 * and the TallesColoresMateriales names, then materials. Two nested classes hold single titles,
 * and several texts repeat word for word under other names.
 */
namespace PuntoDeVenta
{
    /// <summary>
    /// Messages of the sizes, colours and materials editors.
    /// </summary>
    internal static partial class Messages
    {
        /// <summary>
        /// Same text as Mensajes.Atencion; the two are separate constants and change separately.
        /// </summary>
        public const string Atencion = "Atención";

        /// <summary>
        /// ValidarAAR501 to ValidarAAR509 run in order, but the number does not follow the subject,
        /// which switches between size and colour.
        /// </summary>
        public const string ValidarAAR501 = "La descripción del talle no puede quedar vacía.";
        public const string ValidarAAR502 = "Ingrese una descripción.";
        /// <summary>
        /// Word for word the same as TallesColoresMaterialesYaExisteEseColor.
        /// </summary>
        public const string ValidarAAR503 = "Ya existe un color con esa descripción.";
        /// <summary>
        /// The {0} slot takes the colour's description: string.Format(ValidarAAR504, "Rojo") gives
        /// "El color Rojo se agregó correctamente.". Any literal brace added here would have to be
        /// doubled.
        /// </summary>
        public const string ValidarAAR504 = "El color {0} se agregó correctamente.";
        public const string ValidarAAR505 = "Seleccione el color que desea editar.";
        /// <summary>
        /// Same text as TallesColoresMaterialesSeleccioneColorBorrar.
        /// </summary>
        public const string ValidarAAR506 = "Seleccione el color que desea eliminar.";
        public const string ValidarAAR507 = "No se puede eliminar el color: hay productos con stock que lo usan.";
        public const string ValidarAAR508 = "El color se eliminó correctamente.";
        public const string ValidarAAR509 = "No se puede eliminar el talle: hay productos con stock que lo usan.";

        /// <summary>
        /// There are two wordings each for a repeated size and a repeated colour: this short pair
        /// and the YaExiste pair below, which mentions the description.
        /// </summary>
        public const string TallesColoresMaterialesExisteEseTalle = "Ya existe ese talle.";
        public const string TallesColoresMaterialesExisteEseColor = "Ya existe ese color.";
        public const string TallesColoresMaterialesYaExisteEseTalle = "Ya existe un talle con esa descripción.";
        public const string TallesColoresMaterialesYaExisteEseColor = "Ya existe un color con esa descripción.";
        public const string TallesColoresMaterialesSeleccioneTalleBorrar = "Seleccione el talle que desea eliminar.";
        public const string TallesColoresMaterialesSeleccioneColorBorrar = "Seleccione el color que desea eliminar.";
        public const string TallesColoresMaterialesTalleEliminadoCorrectamente = "El talle se eliminó correctamente.";
        public const string TallesColoresMaterialesTalleAgregadoCorrectamente = "El talle {0} se agregó correctamente.";
        public const string TallesColoresMaterialesImposibleActualizarPrecios = "Los productos ya creados conservan su descripción anterior.";
        public const string TallesColoresMaterialesImposibleActualizarTalles = "Los productos ya creados conservan su talle anterior.";
        public const string TallesColoresMaterialesImposibleActualizarColores = "Los productos ya creados conservan su color anterior.";
        public const string TallesColoresMaterialesCambiosGuardadosCorrectamente = "Los cambios se guardaron correctamente.";
        public const string TallesColoresMaterialesProblemasGuardarDatos = "No se pudieron guardar los cambios.";
        /// <summary>
        /// A video file name, not a text to show.
        /// </summary>
        public const string TallesColoresMaterialesVideoFardaExplicacion = "Talles_Colores.mp4";

        public const string NoSePuedeDejarDescripcionEnBlanco = "La descripción no puede quedar vacía.";
        public const string DescripcionRepetida = "Ya existe un material con esa descripción.";
        public const string IngreseNombreMaterial = "Ingrese el nombre del material.";
        public const string YaExisteMaterial = "Ya existe ese material.";
        /// <summary>
        /// Takes the material name in {0}, as ValidarAAR504 takes the colour.
        /// </summary>
        public const string MaterialConExito = "El material {0} se guardó correctamente.";
        public const string SeleccioneUnMaterial = "Seleccione un material.";
        public const string NoSePuedeEliminarMaterial = "No se puede eliminar el material: hay productos que lo usan.";
        public const string MaterialEliminado = "El material se eliminó.";
        public const string MaterialesGuaradadosConExito = "Los materiales se guardaron correctamente.";
        public const string NoSeGuaradronMaterialesConExito = "No se pudieron guardar los materiales.";

        /// <summary>
        /// Reached as Messages.Vendedores.TituloVendedores; the nested class groups the title and
        /// holds no state.
        /// </summary>
        internal static class Vendedores
        {
            public const string TituloVendedores = "Vendedores";
        }

        /// <summary>
        /// Likewise reached as Messages.EditorEquivalencias.TituloProductosRapido.
        /// </summary>
        internal static class EditorEquivalencias
        {
            public const string TituloProductosRapido = "Alta rápida de productos";
        }
    }
}
