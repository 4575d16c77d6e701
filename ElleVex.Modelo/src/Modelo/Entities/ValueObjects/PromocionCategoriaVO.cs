/*
 * Promotion condition narrowed to a category id.
 */
using System;
using ElleVex.Entities;

namespace ElleVex.Modelo.Entities.ValueObjects
{
    public class PromocionCategoriaVO : CondicionPromo
    {
        public Int32 idCategoria { get; set; }
    }
}
