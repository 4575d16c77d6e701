/*
 * Extra record for a client, keyed by its own Id and linked through IdCliente.
 */
using System;

namespace ElleVex.Modelo.Entities.ValueObjects
{
    public class ClienteExtendidoVO
    {
        public Int32 Id { get; set; }
        public Int32 IdCliente { get; set; }
        public Int32 IdIIBB { get; set; }
        public Int32 ConvenioMultilateral { get; set; }
    }
}
