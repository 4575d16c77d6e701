/*
 * Promotion condition on one product, with its id, code and description.
 */
using System;
using ElleVex.Entities;

namespace ElleVex.Modelo.Entities.ValueObjects
{
    public class PromocionProductoVO : CondicionPromo
    {
        public Int32 idProducto { get; set; }
        public String codigo { get; set; }
        public String descripcion { get; set; }
    }
}
