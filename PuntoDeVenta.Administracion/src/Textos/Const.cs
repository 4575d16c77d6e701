using System.IO;

namespace PuntoDeVenta
{
    /// <summary>
    /// Folders where the back office writes the files it publishes to the branches.
    /// </summary>
    internal static class Const
    {
        public static readonly string DIRECTORIO_DOCUMENTOS_TEMPORALES = Path.GetTempPath();
    }

    internal static class Archivo
    {
        public static readonly string PATH_CONTROL_RENBEVEX_TELLETRA = Path.GetTempPath();
    }

    internal static class resources
    {
        public const string PUBLICACION_data = "PublicacionListaPrecios.xml";
    }

    internal static class ConstantesLibrary
    {
        /// <summary>
        /// The label printer brand when none was chosen.
        /// </summary>
        public const string SELECCIONE = "(Seleccione)";
    }

    /// <summary>
    /// Number formats of the screens.
    /// </summary>
    internal static class Formato
    {
        internal static class Vista
        {
            public const string Cantidad = "0.##";
            public const string Moneda = "C2";
        }
    }

    /// <summary>
    /// Kinds of price list (ListaPrecios.idTipoLista): 1 takes a discount off the base price, 2
    /// is cost plus margin.
    /// </summary>
    public enum eTipoLista
    {
        Descuentos = 1,
        Mostrador = 2
    }
}
