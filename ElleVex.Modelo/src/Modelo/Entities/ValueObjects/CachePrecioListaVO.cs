/*
 * Pairs a price list id and a product id with their Precios_ListaPrecios record.
 */
using System;
using ElleVex.Entities;

namespace ElleVex.Modelo.Entities.ValueObjects
{
    public class CachePrecioListaVO
    {
        public Int32 idLista { get; set; }
        public Int32 idProducto { get; set; }
        public Precios_ListaPrecios precio { get; set; }
    }
}
