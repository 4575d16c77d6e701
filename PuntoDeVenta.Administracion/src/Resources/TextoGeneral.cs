/*
 * Keeps fixed Spanish texts as compile-time constants. Each value is copied into the code that
 * reads it at build time, so a change shows only after that code is rebuilt.
 */
namespace PuntoDeVenta.Resources
{
    /// <summary>
    /// Texts of the running-account payment entry.
    /// </summary>
    internal static class TextoGeneral
    {
        /// <summary>
        /// Customer and supplier texts are kept as parallel pairs with matching wording, such as
        /// the two finder titles and the two selection prompts.
        /// </summary>
        public const string Clientes = "Clientes";
        public const string ControlBuscadorClientes = "Buscar cliente";
        public const string ControlBuscadorProveedores = "Buscar proveedor";
        public const string DebeIngresarCodigoOImporte = "Debe ingresar el código o el importe.";
        public const string DebeIngresarImporte = "Debe ingresar el importe.";
        public const string DebeSeleccionarClienteParaContinuar = "Debe seleccionar un cliente para continuar.";
        public const string DebeSeleccionarProveedorParaContinuar = "Debe seleccionar un proveedor para continuar.";
        public const string EstaSeguroQueDeseaEliminarLaOperacion = "¿Está seguro de que desea eliminar la operación?";
        public const string LaOperacionFueExitosa = "La operación fue exitosa.";
        public const string OperacionExitosa = "Operación exitosa.";
        public const string PagoCtaCte = "Pago cuenta corriente";
        public const string Proveedores = "Proveedores";
    }
}
