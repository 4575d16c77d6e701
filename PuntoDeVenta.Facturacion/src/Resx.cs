/*
 * Looks up messages by key from an embedded resource set through one shared ResourceManager. Keys
 * supplies the key names as constants, so callers avoid typing them by hand; each constant's value
 * equals its own name.
 */
namespace PuntoDeVenta
{
    /// <summary>
    /// Messages of the return payment screen, looked up by key in Resx.resx.
    /// </summary>
    public static class Resx
    {
        /// <summary>
        /// Created once, when the class is first used. The base name must match the resource's
        /// namespace-qualified name, or every lookup fails.
        /// </summary>
        private static readonly System.Resources.ResourceManager resourceManager =
            new System.Resources.ResourceManager("PuntoDeVenta.Resx", typeof(Resx).Assembly);

        public static string GetString(string clave)
        {
            // Uses the current UI culture. A key that is absent from the resources returns null,
            // so callers should check the result before formatting it.
            return resourceManager.GetString(clave);
        }

        public static class Keys
        {
            public const string msj_Cheques_cantidad_rango = "msj_Cheques_cantidad_rango";
            public const string msj_CtaCte_cantidad_rango = "msj_CtaCte_cantidad_rango";
            public const string msj_CtaCte_cliente = "msj_CtaCte_cliente";
            public const string msj_NroComprobante_Null = "msj_NroComprobante_Null";
            public const string msj_NroComprobante_numerico = "msj_NroComprobante_numerico";
            public const string msj_NroLote_Entero = "msj_NroLote_Entero";
            public const string msj_PAGO_mayor_total = "msj_PAGO_mayor_total";
            public const string msj_TarjetaCredito_cantidad_rango = "msj_TarjetaCredito_cantidad_rango";
            public const string msj_TarjetaDebito_cantidad_rango = "msj_TarjetaDebito_cantidad_rango";
            public const string msj_Tarjeta_Cuota_Null = "msj_Tarjeta_Cuota_Null";
            public const string msj_Tarjeta_Null = "msj_Tarjeta_Null";
            public const string msj_eliminar_pago_grilla = "msj_eliminar_pago_grilla";
            public const string msj_validacion_idPago_Null = "msj_validacion_idPago_Null";
            public const string msj_validacion_importePago_Null = "msj_validacion_importePago_Null";
            public const string msj_validacion_importePago_numerico = "msj_validacion_importePago_numerico";
        }
    }
}
