using System.Diagnostics;

namespace PuntoDeVenta
{
    public static class Program
    {
        /// <summary>
        /// True while the till runs under a debugger.
        /// </summary>
        public static bool EsAmbienteDesarrollo()
        {
            return Debugger.IsAttached;
        }
    }
}
