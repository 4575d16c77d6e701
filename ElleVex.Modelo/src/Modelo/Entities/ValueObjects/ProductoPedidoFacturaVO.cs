/*
 * Links an ordered product to the product invoiced for it, each by id and name, within one order
 * and client. It also carries a quantity, a text status and a checked flag.
 */
using System;
using ElleVex.Entities;

namespace ElleVex.Modelo.Entities.ValueObjects
{
    public class ProductoPedidoFacturaVO
    {
        public Int32 Id { get; set; }
        public Int32 idPedido { get; set; }
        public Int32 IdProductoPedido { get; set; }
        public String NombreProductoPedido { get; set; }
        public Int32 IdProductoFacturar { get; set; }
        public String NombreProductoFacturar { get; set; }
        public Int32 Cantidad { get; set; }
        public String Estado { get; set; }
        public Boolean Checkeado { get; set; }
        public Int32 IdCliente { get; set; }
    }
}
