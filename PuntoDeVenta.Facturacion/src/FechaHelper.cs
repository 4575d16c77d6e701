using System;

namespace PuntoDeVenta
{
    public static class FechaHelper
    {
        /// <summary>
        /// Today's date as the cash screen shows it, e.g. "lunes 14/12/2026".
        /// </summary>
        public static string ObtenerFechaActualTexto()
        {
            return DateTime.Now.ToString("dddd dd/MM/yyyy");
        }
    }
}
