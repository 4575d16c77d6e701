namespace PuntoDeVenta {
    using System;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class StringResources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringResources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PuntoDeVenta.StringResources", typeof(StringResources).Assembly);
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
        ///   Looks up a localized string similar to Atención.
        /// </summary>
        internal static string Atencion {
            get {
                return ResourceManager.GetString("Atencion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El número de autorización no es válido..
        /// </summary>
        internal static string AutorizacionInvalida {
            get {
                return ResourceManager.GetString("AutorizacionInvalida", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cálculo de vuelto.
        /// </summary>
        internal static string CalculoVuelto {
            get {
                return ResourceManager.GetString("CalculoVuelto", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El cliente no puede pagar en cuenta corriente..
        /// </summary>
        internal static string ClientePorCtaCte {
            get {
                return ResourceManager.GetString("ClientePorCtaCte", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cuenta corriente con saldo deudor.
        /// </summary>
        internal static string CuentaCorrienteExcedeDias {
            get {
                return ResourceManager.GetString("CuentaCorrienteExcedeDias", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Límite de cuenta corriente.
        /// </summary>
        internal static string CuentaCorrienteExcedeLimite {
            get {
                return ResourceManager.GetString("CuentaCorrienteExcedeLimite", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El cliente tiene saldo deudor hace {0} días, más de los permitidos..
        /// </summary>
        internal static string CuentaCorrienteSuperaDias {
            get {
                return ResourceManager.GetString("CuentaCorrienteSuperaDias", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El pago supera el límite de la cuenta corriente.{0}Límite: {1}{0}Saldo: {2}{0....
        /// </summary>
        internal static string CuentaCorrienteSuperaLimite {
            get {
                return ResourceManager.GetString("CuentaCorrienteSuperaLimite", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Detalles de pago.
        /// </summary>
        internal static string DetallesPago {
            get {
                return ResourceManager.GetString("DetallesPago", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El cupón ya fue ingresado..
        /// </summary>
        internal static string ElCuponYaFueIngresado {
            get {
                return ResourceManager.GetString("ElCuponYaFueIngresado", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El importe supera el total..
        /// </summary>
        internal static string ElImporteSuperaElTotal {
            get {
                return ResourceManager.GetString("ElImporteSuperaElTotal", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ingrese el emisor o endosante, por favor..
        /// </summary>
        internal static string ElIngreseEmisorEndosantePorFav {
            get {
                return ResourceManager.GetString("ElIngreseEmisorEndosantePorFav", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El número de cheque ya está siendo utilizado..
        /// </summary>
        internal static string ElNumeroDeChequeYaEstaSiendoUtilizado {
            get {
                return ResourceManager.GetString("ElNumeroDeChequeYaEstaSiendoUtilizado", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El vuelto será {0:C}.
        /// </summary>
        internal static string ElVueltoSeraC {
            get {
                return ResourceManager.GetString("ElVueltoSeraC", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error en el campo.
        /// </summary>
        internal static string ErrorTipoCampo {
            get {
                return ResourceManager.GetString("ErrorTipoCampo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to La fecha de vencimiento debe ser mayor o igual que la fecha de emisión..
        /// </summary>
        internal static string FechaVencimientoDebeSerMayorOIgualQueFechaDeEmision {
            get {
                return ResourceManager.GetString("FechaVencimientoDebeSerMayorOIgualQueFechaDeEmision", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El importe no es válido..
        /// </summary>
        internal static string ImporteInvalido {
            get {
                return ResourceManager.GetString("ImporteInvalido", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ingrese un importe válido..
        /// </summary>
        internal static string ImporteValido {
            get {
                return ResourceManager.GetString("ImporteValido", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ingrese el número de cheque..
        /// </summary>
        internal static string IngreseNumeroCheque {
            get {
                return ResourceManager.GetString("IngreseNumeroCheque", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ingrese un importe..
        /// </summary>
        internal static string IngreseUnImporte {
            get {
                return ResourceManager.GetString("IngreseUnImporte", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ingrese un interés porcentual válido..
        /// </summary>
        internal static string InteresPorcentualValido {
            get {
                return ResourceManager.GetString("InteresPorcentualValido", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to La factura ya fue pagada..
        /// </summary>
        internal static string LaFacturaYaFuePagada {
            get {
                return ResourceManager.GetString("LaFacturaYaFuePagada", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to La fecha de emisión no puede estar vacía..
        /// </summary>
        internal static string LaFechaEmisionNoPuedeEstarVacia {
            get {
                return ResourceManager.GetString("LaFechaEmisionNoPuedeEstarVacia", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to La fecha de vencimiento no puede estar vacía..
        /// </summary>
        internal static string LaFechaVencimientoNoPuedeEstarVacia {
            get {
                return ResourceManager.GetString("LaFechaVencimientoNoPuedeEstarVacia", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Nro. de autorización del cupón.
        /// </summary>
        internal static string NroAutorizacionCupon {
            get {
                return ResourceManager.GetString("NroAutorizacionCupon", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Número de cheque.
        /// </summary>
        internal static string NumeroCheque {
            get {
                return ResourceManager.GetString("NumeroCheque", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El número de lote no es válido..
        /// </summary>
        internal static string NumeroLoteInvalido {
            get {
                return ResourceManager.GetString("NumeroLoteInvalido", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El número de lote es requerido..
        /// </summary>
        internal static string RequeridoNumeroLote {
            get {
                return ResourceManager.GetString("RequeridoNumeroLote", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Seleccione correctamente el pago..
        /// </summary>
        internal static string SelecCorrectaPago {
            get {
                return ResourceManager.GetString("SelecCorrectaPago", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Seleccione un banco..
        /// </summary>
        internal static string SeleccionarUnBanco {
            get {
                return ResourceManager.GetString("SeleccionarUnBanco", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Seleccione la cuota..
        /// </summary>
        internal static string SeleccioneCuota {
            get {
                return ResourceManager.GetString("SeleccioneCuota", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Seleccione una tarjeta..
        /// </summary>
        internal static string SeleccioneUnaTarjeta {
            get {
                return ResourceManager.GetString("SeleccioneUnaTarjeta", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Solo se aceptan {0} cheques..
        /// </summary>
        internal static string SoloChequesAceptados {
            get {
                return ResourceManager.GetString("SoloChequesAceptados", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Solo se aceptan {0} pagos en cuenta corriente..
        /// </summary>
        internal static string SoloCuentaCorrienteAceptados {
            get {
                return ResourceManager.GetString("SoloCuentaCorrienteAceptados", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Solo se aceptan {0} tarjetas de crédito..
        /// </summary>
        internal static string SoloTarjetasCreditoAceptadas {
            get {
                return ResourceManager.GetString("SoloTarjetasCreditoAceptadas", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Solo se aceptan {0} tarjetas de débito..
        /// </summary>
        internal static string SoloTarjetasDebitoAceptadas {
            get {
                return ResourceManager.GetString("SoloTarjetasDebitoAceptadas", resourceCulture);
            }
        }
    }
}
