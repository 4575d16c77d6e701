using System;
using ElleVex.Entities.ValueObjects;

namespace PuntoDeVenta
{
    /// <summary>
    /// Event data of a cash closing recorded by ControlCierreCaja: the closing with its identifier.
    /// </summary>
    public sealed class MovimientoCajaEventArgs : EventArgs
    {
        private CajaVO caja;

        public void EstablecerCaja(CajaVO value)
        {
            caja = value;
        }

        public CajaVO GetCaja()
        {
            return caja;
        }
    }
}
