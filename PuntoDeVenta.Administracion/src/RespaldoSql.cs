using System.Globalization;
using System.Linq;
using ElleVex.Entities;

namespace PuntoDeVenta
{
    /// <summary>
    /// The sizes and colours, by description, that the full SQL export writes.
    /// </summary>
    internal sealed class FullBackupSettings
    {
        public string[] ColorNamesToInclude { get; set; }
        public string[] TalleNamesToInclude { get; set; }

        public bool Includes(Talle talle)
        {
            return TalleNamesToInclude != null && TalleNamesToInclude.Contains(talle.descripcion);
        }

        public bool Includes(Color color)
        {
            return ColorNamesToInclude != null && ColorNamesToInclude.Contains(color.descripcion);
        }
    }

    /// <summary>
    /// The sizes and colours, by description, that the incremental SQL export writes.
    /// </summary>
    internal sealed class CategoryTalleFilter
    {
        public string[] ColorNames { get; set; }
        public string[] TalleNames { get; set; }

        public bool Includes(Talle talle)
        {
            return TalleNames != null && TalleNames.Contains(talle.descripcion);
        }

        public bool Includes(Color color)
        {
            return ColorNames != null && ColorNames.Contains(color.descripcion);
        }
    }

    /// <summary>
    /// Values written as SQL literals in the exports: NULL when missing.
    /// </summary>
    internal static class SqlTexto
    {
        /// <summary>The text quoted, its quotes doubled: O'Neil gives 'O''Neil'.</summary>
        public static string RC(this string texto)
        {
            return texto == null ? "NULL" : "'" + texto.Replace("'", "''") + "'";
        }

        public static string NUL(this int? valor)
        {
            return valor.HasValue ? valor.Value.ToString(CultureInfo.InvariantCulture) : "NULL";
        }

        public static string NUL(this decimal? valor)
        {
            return valor.HasValue ? valor.Value.ToString(CultureInfo.InvariantCulture) : "NULL";
        }
    }
}
