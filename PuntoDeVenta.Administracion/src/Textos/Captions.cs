namespace PuntoDeVenta
{
    /// <summary>
    /// Window and message titles of the catalog editors.
    /// </summary>
    internal static partial class Captions
    {
        public const string EditorMateriales = "Materiales";
        public const string TallesCategoriasNuevas = "Categorías nuevas";
    }
}
