/*
 * Promotion action that names a price list by id.
 */
using System;
using ElleVex.Entities;

namespace ElleVex.Modelo.Entities.ValueObjects
{
    public class PromocionListaPreciosVO : AccionPromo
    {
        public Int32 idListaPrecios { get; set; }
    }
}
