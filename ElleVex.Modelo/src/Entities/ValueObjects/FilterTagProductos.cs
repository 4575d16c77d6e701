/*
 * Bundles optional product search criteria: a text filter and a price list, with every other
 * criterion nullable so it can be left unset.
 */
using ElleVex.Entities.ValueObjects;

namespace ElleVex.Entities.ValueObjects
{
    public class FilterTagProductos
    {
        public string Filtro { get; set; }
        public ListaPrecios ListaPrecios { get; set; }
        public int? IdCategoria { get; set; }
        public int? IdProveedor { get; set; }
		public int? IdTalle { get; set; }
		public int? Anio { get; set; }
		public int? Temporada { get; set; }
		public bool? Eliminados { get; set; }
    }
}
