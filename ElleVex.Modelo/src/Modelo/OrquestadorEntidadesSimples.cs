/*
 * Supplies fixed season lists for pickers; each call builds a new list in memory without touching
 * the database. The three variants differ only in whether an "all seasons" entry is present and in
 * how that entry and the "no season" entry are keyed.
 */
namespace ElleVex.Modelo {
    using BaseLibrary;
    using ElleVex.Entities;
    using ElleVex.Entities.ValueObjects;
    using ElleVex.Modelo;
    using System.Collections.Generic;

    public class OrquestadorEntidadesSimples
    {

        public IEnumerable<Temporada> ObtenerTemporadaValores() {
            // Leaving Id unset gives "Sin temporada" a null key, so it is not confused with the
            // numbered seasons 1 and 2.
            List<Temporada> lista = new List<Temporada>() { 
                new Temporada() { Descripcion = "Sin temporada" },
                new Temporada() { Id = 1, Descripcion = "Otoño - Invierno" },
                new Temporada() { Id = 2, Descripcion = "Primavera - Verano" } 
            };
            return lista;
        }

        /// <summary>
        /// The "all seasons" entry keeps a null Id here, which lets callers tell it apart from the
        /// explicit 0 used for "no defined season".
        /// </summary>
        public IEnumerable<Temporada> ObtenerTemporadaValoresCombo() {
            List<Temporada> lista = new List<Temporada>() { 
                new Temporada() { Descripcion = "(Todas las temporadas)" },
                new Temporada() { Id = 0, Descripcion = "Sin temporada definida" },
                new Temporada() { Id = 1, Descripcion = "Otoño - Invierno" },
                new Temporada() { Id = 2, Descripcion = "Primavera - Verano" } 
            };
            return lista;
        }

        /// <summary>
        /// This variant keys "all seasons" as -1 and gives "no season" a null Id, the reverse of
        /// ObtenerTemporadaValoresCombo.
        /// </summary>
        public IEnumerable<Temporada> ObtenerTemporadaValoresCombo2() {
            List<Temporada> lista = new List<Temporada>() { 
                new Temporada() { Id = -1, Descripcion = "(Todas las temporadas)" },
                new Temporada() { Descripcion = "Sin temporada" },
                new Temporada() { Id = 1, Descripcion = "Otoño - Invierno" },
                new Temporada() { Id = 2, Descripcion = "Primavera - Verano" } 
            };
            return lista;
        }
    }

    public class Temporada {
        /// <summary>
        /// Nullable so an entry can carry no key; if an initializer leaves it unset, it stays null.
        /// </summary>
        public int? Id { get; set; }
        public string Descripcion { get; set; }
    }
}
