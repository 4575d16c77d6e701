/*
 * Combinable flags, with each named value on its own bit and None being zero.
 */
using System;

namespace ElleVex.Modelo
{
    [Flags]
    public enum CommandFlags
    {
        None = 0,
        Buffered = 1,
        Pipelined = 2,
        NoCache = 4
    }
}
