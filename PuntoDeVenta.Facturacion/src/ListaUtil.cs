/*
 * Tells whether a sequence is non-null and holds at least one element.
 */
using System.Collections.Generic;
using System.Linq;

namespace PuntoDeVenta
{
    public static class ListaUtil
    {
        public static bool TieneElementos<T>(IEnumerable<T> lista)
        {
            return lista != null && lista.Any();
        }
    }
}
