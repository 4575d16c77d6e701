using System;
using System.Globalization;
using System.Linq;
using ElleVex.Entities;

namespace PuntoDeVenta
{
    /// <summary>
    /// The selectors the settings screen's SQL exports (ExportFullBackup, ExportIncrementalBackup)
    /// filter and sort by: ids for the full export, the branch-sync ids (SucId) for the
    /// incremental one, whose blocks are keyed by them.
    /// </summary>
    internal sealed class PredicateCache
    {
        public static readonly PredicateCache Instance = new PredicateCache();

        public readonly Func<Talle, int> SelectTalleId = t => t.id;
        public readonly Func<Color, string> SelectColorId = c => c.id;
        public readonly Func<CategoriaTalle, bool> IsActiveCategoriaTalle = ct => ct.Talle != null;
        public readonly Func<CategoriaTalle, int> SelectCategoriaTalleId = ct => ct.Talle.id;
        public readonly Func<Producto, bool> IsHighIdProducto = p => p.id > 9;
        public readonly Func<Producto, int> SelectProductoId = p => p.id;

        public readonly Func<Proveedor, string> SelectProveedorKey = p => p.provSucId;
        public readonly Func<Talle, string> SelectTalleKey = t => t.talleSucId;
        public readonly Func<Color, string> SelectColorKey = c => c.id;
        public readonly Func<Categoria, string> SelectCategoriaKey = c => c.catSucId;
        public readonly Func<CategoriaTalle, bool> IsActiveCategoriaTalleKey = ct => ct.Talle != null;
        public readonly Func<CategoriaTalle, int> SelectCategoriaTalleKey = ct => ct.Talle.id;
        public readonly Func<Producto, bool> IsHighIdProductoAlt = p => p.id > 9;
        public readonly Func<Producto, string> SelectProductoKey = p => p.prodSucId;
    }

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
