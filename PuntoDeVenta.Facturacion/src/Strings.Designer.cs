namespace PuntoDeVenta {
    using System;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PuntoDeVenta.Strings", typeof(Strings).Assembly);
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
        ///   Looks up a localized string similar to {0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10};{11}.
        /// </summary>
        internal static string ArchivoHorarioLinea {
            get {
                return ResourceManager.GetString("ArchivoHorarioLinea", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error de codificación de texto. Página de códigos OEM: {0}. Cultura: {1}..
        /// </summary>
        internal static string Error65001Mensaje {
            get {
                return ResourceManager.GetString("Error65001Mensaje", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to UltimaSenalDeVida.txt.
        /// </summary>
        internal static string LastSignOfLifeFileName {
            get {
                return ResourceManager.GetString("LastSignOfLifeFileName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Validación.
        /// </summary>
        internal static string Main_shwTitle {
            get {
                return ResourceManager.GetString("Main_shwTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to productos.csv.
        /// </summary>
        internal static string ProductServiceTimeSpanKey {
            get {
                return ResourceManager.GetString("ProductServiceTimeSpanKey", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ProductsServiceTimeSpan.
        /// </summary>
        internal static string ProductsServiceTimeSpan {
            get {
                return ResourceManager.GetString("ProductsServiceTimeSpan", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SucursalBuffer.txt.
        /// </summary>
        internal static string SucursalBufferFileName {
            get {
                return ResourceManager.GetString("SucursalBufferFileName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SucursalActual.txt.
        /// </summary>
        internal static string SucursalFileName {
            get {
                return ResourceManager.GetString("SucursalFileName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Verifique los datos ingresados..
        /// </summary>
        internal static string Sucursales_Icono1 {
            get {
                return ResourceManager.GetString("Sucursales_Icono1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El código debe tener 10 caracteres..
        /// </summary>
        internal static string Validacion_p1 {
            get {
                return ResourceManager.GetString("Validacion_p1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Validación.
        /// </summary>
        internal static string Validacion_p2 {
            get {
                return ResourceManager.GetString("Validacion_p2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Se extendió el período de prueba..
        /// </summary>
        internal static string Validacion_p3 {
            get {
                return ResourceManager.GetString("Validacion_p3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to La licencia se activó..
        /// </summary>
        internal static string Validacion_p4 {
            get {
                return ResourceManager.GetString("Validacion_p4", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El código ingresado no es válido para este equipo..
        /// </summary>
        internal static string Validacion_p5 {
            get {
                return ResourceManager.GetString("Validacion_p5", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Archivo de texto (*.txt)|*.txt.
        /// </summary>
        internal static string Validation_Dlg {
            get {
                return ResourceManager.GetString("Validation_Dlg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sucursal {0}: error al procesar el archivo {1}: {2}.
        /// </summary>
        internal static string archivoSucursalErrorMensaje {
            get {
                return ResourceManager.GetString("archivoSucursalErrorMensaje", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sucursal {0}: archivo procesado {1}.
        /// </summary>
        internal static string archivoSucursalProcesadoMensaje {
            get {
                return ResourceManager.GetString("archivoSucursalProcesadoMensaje", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sucursal {0}: {1} archivos procesados.
        /// </summary>
        internal static string archivosSucursalesProcesadosMensaje {
            get {
                return ResourceManager.GetString("archivosSucursalesProcesadosMensaje", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sucursal {0}: la carpeta {1} no está disponible.
        /// </summary>
        internal static string arhivosDisponiblesMensaje {
            get {
                return ResourceManager.GetString("arhivosDisponiblesMensaje", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sucursal {0}: backup enviado a {1}.
        /// </summary>
        internal static string enviandoBackupMensaje {
            get {
                return ResourceManager.GetString("enviandoBackupMensaje", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Datos_v2.sdf.
        /// </summary>
        internal static string nombreArchivoSQLServer {
            get {
                return ResourceManager.GetString("nombreArchivoSQLServer", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sucursal {0}: procesando el archivo {1}.
        /// </summary>
        internal static string updateVersionMensaje {
            get {
                return ResourceManager.GetString("updateVersionMensaje", resourceCulture);
            }
        }

        /// <summary>
        ///   The demo-extension code prefix of Validacion: the resources hold no such text.
        /// </summary>
        internal static string fake {
            get {
                return ResourceManager.GetString("fake", resourceCulture);
            }
        }
    }
}
