/*
 * Application class that holds shared window titles and prompt strings. Its startup logs any
 * exception thrown by the base WPF startup and shuts the application down instead of letting the
 * exception escape.
 */
using System;
using System.Windows;

namespace PuntoDeVenta
{
    /// <summary>
    /// Lógica de interacción para App.xaml
    /// </summary>
    public sealed partial class App : System.Windows.Application
    {
        /// <summary>
        /// Titles for the customer and supplier current-account screens; being const, their values
        /// are compiled into each caller.
        /// </summary>
        public const string TITULO_CTA_CTE_CLIENTE = "Cuenta corriente de clientes";
        public const string TITULO_CTA_CTE_PROVEEDOR = "Cuenta corriente de proveedores";

        public static class CommonStrings
        {
            public const string BuscadorCliente = "Buscar cliente";
            public const string Cobranza = "Cobranza";
            public const string Pago = "Pago";
            public const string PorcentajeRecargoCtaCteInvalido = "El porcentaje de recargo no es válido. ¿Desea continuar sin recargo?";

            public static class VentasPuntoDeVenta
            {
                public const string DetalleFactura = "Detalle de factura";
                public const string DetallePago = "Detalle de pago";
            }
        }

        /// <summary>
        /// OnStartup
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                // Catches exceptions thrown while the base class raises the Startup event,
                // including those from its handlers.
                base.OnStartup(e);
            }
            catch (Exception ex)
            {
                BaseLibrary.BaseUtil.LogException(ex);
                Application.Current.Shutdown();
            }
        }
    }
}
