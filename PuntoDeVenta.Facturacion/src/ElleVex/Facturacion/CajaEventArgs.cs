/*
 * Event arguments that carry one CajaVO, read and written through a pair of methods instead of a
 * property; the CajaVO is null until it is set.
 */
using ElleVex.Entities.ValueObjects;
using System;

namespace ElleVex.Facturacion
{
    public sealed class CajaEventArgs : EventArgs
    {
        private CajaVO caja;

        public CajaEventArgs()
        {
        }

        public CajaVO Caja()
        {
            return this.caja;
        }

        public void Caja(CajaVO value)
        {
            this.caja = value;
        }
    }

}
