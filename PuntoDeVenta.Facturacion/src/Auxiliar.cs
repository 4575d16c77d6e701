namespace PuntoDeVenta
{
    /// <summary>
    /// Foreign-currency quotes of the payment screens. No quote is loaded in the system, so there is
    /// no equivalent to show.
    /// </summary>
    public static class Auxiliar
    {
        public static string ObtenerMensajeCotizacion()
        {
            return string.Empty;
        }

        public static string ObtenerDetalleCotizaciones()
        {
            return "No hay cotizaciones de moneda extranjera cargadas.";
        }
    }
}
