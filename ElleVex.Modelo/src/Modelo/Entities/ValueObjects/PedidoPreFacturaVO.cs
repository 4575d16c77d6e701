/*
 * Order to be pre-invoiced, with its client and an integer-to-integer product dictionary.
 */
using System;
using System.Collections.Generic;
using ElleVex.Entities;

namespace ElleVex.Modelo.Entities.ValueObjects
{
    public class PedidoPreFacturaVO
    {
        /// <summary>
        /// Starts Productos empty so that callers can add entries without a null check, though the
        /// setter can still replace it.
        /// </summary>
        public PedidoPreFacturaVO(){
            this.Productos = new Dictionary<int, int>();
        }

        public Int32 IdPedido { get; set; }
        public Dictionary<int, int> Productos { get; set; }
        public Int32 IdCliente { get; set; }
    }
}
