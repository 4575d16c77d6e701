/*
 * Returns fixed Spanish help strings for the sale screen, one per method, with no parameters or
 * state, so each call returns the same text. The four GetInfoAtajos methods group the function
 * keys by area and together name F1, F2 and F4 through F12. The other methods describe single
 * features and repeat some of those keys.
 */
namespace PuntoDeVenta
{
    /// <summary>
    /// Help texts of the sale screen: its shortcuts and what each part does.
    /// </summary>
    public static class ManualDeAyudaVentaProductos
    {
        public static string GetInfoAtajosFacturacion()
        {
            return "F4: confirmar e imprimir. F5: confirmar sin imprimir. F10: cancelar. F1: vista previa.";
        }

        public static string GetInfoAtajosClientes()
        {
            return "F6: buscar cliente. F11: elegir vendedor.";
        }

        public static string GetInfoAtajosProductos()
        {
            return "F12: buscar producto. F7: descuentos. F8: pagos.";
        }

        public static string GetInfoAtajosComprobantes()
        {
            return "F2: devoluciones y cambios. F9: señas del cliente.";
        }

        /// <summary>
        /// Shares its name with ManualDeAyudaFacturacion.GetInfoNotaCredito but returns shorter
        /// wording, so the text shown depends on which class is called.
        /// </summary>
        public static string GetInfoNotaCredito()
        {
            return "La nota de crédito se arma desde la factura que anula: ingrese su número (0001-00000001).";
        }

        public static string GetInfoClientes()
        {
            return "Busque el cliente por razón social o CUIT con F6. Si no existe, puede crearlo.";
        }

        public static string GetInfoVendedores()
        {
            return "Con F11 elige el vendedor de la venta.";
        }

        public static string GetInfoListaPrecios()
        {
            return "La lista de precios elegida fija el precio de los productos que se agregan.";
        }

        public static string GetInfoProductos()
        {
            return "Ingrese el código o el código de barras y presione Enter. F12 abre el buscador de productos.";
        }

        public static string GetInfoPagos()
        {
            return "F8 abre los pagos: efectivo, tarjetas, cheques y cuenta corriente.";
        }

        public static string GetInfoSenias()
        {
            return "F9 busca las señas vigentes del cliente para sumarlas a la venta.";
        }

        public static string GetInfoDevoluciones()
        {
            return "F2 abre las devoluciones y los cambios de productos.";
        }

        public static string GetInfoDescuentos()
        {
            return "F7 aplica un descuento por porcentaje o por importe.";
        }

        public static string GetInfoConfirmar()
        {
            // Repeats the F4 and F5 wording of GetInfoAtajosFacturacion, so a change to those keys
            // must be edited in both places.
            return "F4 confirma e imprime el comprobante. F5 lo confirma sin imprimir.";
        }
    }
}
