namespace PuntoDeVenta.Properties {
    using System;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PuntoDeVenta.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Anulación.
        /// </summary>
        internal static string Anulacion {
            get {
                return ResourceManager.GetString("Anulacion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ¿Desea anular el movimiento de cuenta corriente?.
        /// </summary>
        internal static string AnulacionCtaCte {
            get {
                return ResourceManager.GetString("AnulacionCtaCte", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cantidad inválida.
        /// </summary>
        internal static string CONTROLCOMPRAS_STR5 {
            get {
                return ResourceManager.GetString("CONTROLCOMPRAS_STR5", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El producto ya está asignado a otra línea del pedido..
        /// </summary>
        internal static string CONTROLCONVERTIRPEDIDOFACTURA_STR13 {
            get {
                return ResourceManager.GetString("CONTROLCONVERTIRPEDIDOFACTURA_STR13", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reasignado.
        /// </summary>
        internal static string CONTROLCONVERTIRPEDIDOFACTURA_STR14 {
            get {
                return ResourceManager.GetString("CONTROLCONVERTIRPEDIDOFACTURA_STR14", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pedido.
        /// </summary>
        internal static string CONTROLCONVERTIRPEDIDOFACTURA_STR4 {
            get {
                return ResourceManager.GetString("CONTROLCONVERTIRPEDIDOFACTURA_STR4", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El pedido no tiene productos para facturar..
        /// </summary>
        internal static string CONTROLCONVERTIRPEDIDOFACTURA_STR5 {
            get {
                return ResourceManager.GetString("CONTROLCONVERTIRPEDIDOFACTURA_STR5", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to La cantidad debe ser un número..
        /// </summary>
        internal static string CONTROLCONVERTIRPEDIDOFACTURA_STR6 {
            get {
                return ResourceManager.GetString("CONTROLCONVERTIRPEDIDOFACTURA_STR6", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Seleccione un producto de la grilla..
        /// </summary>
        internal static string CONTROLCONVERTIRPEDIDOFACTURA_STR7 {
            get {
                return ResourceManager.GetString("CONTROLCONVERTIRPEDIDOFACTURA_STR7", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Descuentos.
        /// </summary>
        internal static string CONTROLDESCUENTOS_STR1 {
            get {
                return ResourceManager.GetString("CONTROLDESCUENTOS_STR1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ayuda.
        /// </summary>
        internal static string CONTROLDESCUENTOS_STR10 {
            get {
                return ResourceManager.GetString("CONTROLDESCUENTOS_STR10", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Descuento por porcentaje: ingrese un valor entre 1 y 100..
        /// </summary>
        internal static string CONTROLDESCUENTOS_STR11 {
            get {
                return ResourceManager.GetString("CONTROLDESCUENTOS_STR11", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Descuento por importe: ingrese un importe que no supere el total..
        /// </summary>
        internal static string CONTROLDESCUENTOS_STR12 {
            get {
                return ResourceManager.GetString("CONTROLDESCUENTOS_STR12", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recargo: ingrese un porcentaje o importe negativo..
        /// </summary>
        internal static string CONTROLDESCUENTOS_STR13 {
            get {
                return ResourceManager.GetString("CONTROLDESCUENTOS_STR13", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Seleccione porcentaje o importe..
        /// </summary>
        internal static string CONTROLDESCUENTOS_STR2 {
            get {
                return ResourceManager.GetString("CONTROLDESCUENTOS_STR2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El porcentaje no es válido..
        /// </summary>
        internal static string CONTROLDESCUENTOS_STR3 {
            get {
                return ResourceManager.GetString("CONTROLDESCUENTOS_STR3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El porcentaje debe ser distinto de cero y no superar 100..
        /// </summary>
        internal static string CONTROLDESCUENTOS_STR4 {
            get {
                return ResourceManager.GetString("CONTROLDESCUENTOS_STR4", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El total quedaría por debajo de lo ya pagado. .
        /// </summary>
        internal static string CONTROLDESCUENTOS_STR5 {
            get {
                return ResourceManager.GetString("CONTROLDESCUENTOS_STR5", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Quite pagos antes de aplicar el descuento..
        /// </summary>
        internal static string CONTROLDESCUENTOS_STR6 {
            get {
                return ResourceManager.GetString("CONTROLDESCUENTOS_STR6", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El importe no es válido..
        /// </summary>
        internal static string CONTROLDESCUENTOS_STR7 {
            get {
                return ResourceManager.GetString("CONTROLDESCUENTOS_STR7", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El importe supera el total..
        /// </summary>
        internal static string CONTROLDESCUENTOS_STR8 {
            get {
                return ResourceManager.GetString("CONTROLDESCUENTOS_STR8", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ingrese un porcentaje o un importe. Un valor negativo es un recargo..
        /// </summary>
        internal static string CONTROLDESCUENTOS_STR9 {
            get {
                return ResourceManager.GetString("CONTROLDESCUENTOS_STR9", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Facturar pedido.
        /// </summary>
        internal static string CONVERTIRPEDIDOFACTURA_STR1 {
            get {
                return ResourceManager.GetString("CONVERTIRPEDIDOFACTURA_STR1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Buscar producto.
        /// </summary>
        internal static string CONVERTIRPEDIDOFACTURA_STR2 {
            get {
                return ResourceManager.GetString("CONVERTIRPEDIDOFACTURA_STR2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to La cobranza fue registrada..
        /// </summary>
        internal static string Cobranza_Registrada {
            get {
                return ResourceManager.GetString("Cobranza_Registrada", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cobranza de cliente.
        /// </summary>
        internal static string Cobranza_de_cliente {
            get {
                return ResourceManager.GetString("Cobranza_de_cliente", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Confirmar anulación.
        /// </summary>
        internal static string ConfirmarAnular {
            get {
                return ResourceManager.GetString("ConfirmarAnular", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Debe ingresar un monto válido..
        /// </summary>
        internal static string DebeIngresarMontoValido {
            get {
                return ResourceManager.GetString("DebeIngresarMontoValido", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Debe ingresar el motivo y el monto..
        /// </summary>
        internal static string DebeIngresarMotivoYMonto {
            get {
                return ResourceManager.GetString("DebeIngresarMotivoYMonto", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Debe ingresar un importe..
        /// </summary>
        internal static string DebeIngresarUnImporte {
            get {
                return ResourceManager.GetString("DebeIngresarUnImporte", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Debe seleccionar un cliente..
        /// </summary>
        internal static string DebeSeleccionarUnCliente {
            get {
                return ResourceManager.GetString("DebeSeleccionarUnCliente", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Debe seleccionar un proveedor..
        /// </summary>
        internal static string DebeSeleccionarUnProveedor {
            get {
                return ResourceManager.GetString("DebeSeleccionarUnProveedor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ¿Desea abrir una caja para registrar el pago?.
        /// </summary>
        internal static string DesearAbrirUnaCajaXPagoCtaCte {
            get {
                return ResourceManager.GetString("DesearAbrirUnaCajaXPagoCtaCte", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El valor ingresado no es válido. ¿Desea continuar?.
        /// </summary>
        internal static string ElValorIngresadoNoEsValidoDesearContinuar {
            get {
                return ResourceManager.GetString("ElValorIngresadoNoEsValidoDesearContinuar", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Porcentaje.
        /// </summary>
        internal static string IngresarMonto {
            get {
                return ResourceManager.GetString("IngresarMonto", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recargo.
        /// </summary>
        internal static string IngreseElMonto {
            get {
                return ResourceManager.GetString("IngreseElMonto", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to La caja no se encuentra abierta.
        /// </summary>
        internal static string NoSeEncuentraAbierta {
            get {
                return ResourceManager.GetString("NoSeEncuentraAbierta", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No se registrará la operación..
        /// </summary>
        internal static string NoSeRegistraraLaOperacion {
            get {
                return ResourceManager.GetString("NoSeRegistraraLaOperacion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pago.
        /// </summary>
        internal static string Pago {
            get {
                return ResourceManager.GetString("Pago", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Proveedor.
        /// </summary>
        internal static string Proveedor {
            get {
                return ResourceManager.GetString("Proveedor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El pago en cuenta corriente tiene recargo. Ingrese el porcentaje..
        /// </summary>
        internal static string SeEncuentraConfiguradoElPago {
            get {
                return ResourceManager.GetString("SeEncuentraConfiguradoElPago", resourceCulture);
            }
        }
    }
}
