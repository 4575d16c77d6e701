namespace PuntoDeVenta
{
    /// <summary>
    /// Messages of the till's screens.
    /// </summary>
    public static class Mensajes
    {
        /// <summary>
        /// Welcome balloon of the tray icon; {0} is the shop's title.
        /// </summary>
        public static string FormatoBienvenida()
        {
            return "Bienvenido a {0}";
        }

        /// <summary>
        /// Change to give back after the payments; {0} is the amount.
        /// </summary>
        public static string FormatoVuelto()
        {
            return "El vuelto es {0:C}";
        }

        public static string ClonarDevolucion()
        {
            return "Para clonar la devolución, ingrese los mismos productos en el cambio.";
        }
    }
}
