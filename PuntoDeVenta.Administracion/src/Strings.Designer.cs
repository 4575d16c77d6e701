namespace PuntoDeVenta {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Strings() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("PuntoDeVenta.Strings", typeof(Strings).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string Common_Advertencia {
            get {
                return ResourceManager.GetString("Common_Advertencia", resourceCulture);
            }
        }

        internal static string Common_ArchSucursales {
            get {
                return ResourceManager.GetString("Common_ArchSucursales", resourceCulture);
            }
        }

        internal static string Common_EnableSQLServer {
            get {
                return ResourceManager.GetString("Common_EnableSQLServer", resourceCulture);
            }
        }

        internal static string Common_EnableSQLServerParams {
            get {
                return ResourceManager.GetString("Common_EnableSQLServerParams", resourceCulture);
            }
        }

        internal static string Common_FolderSucursales {
            get {
                return ResourceManager.GetString("Common_FolderSucursales", resourceCulture);
            }
        }

        internal static string Common_Informacion {
            get {
                return ResourceManager.GetString("Common_Informacion", resourceCulture);
            }
        }

        internal static string ElleVexCerradorupdateEXE {
            get {
                return ResourceManager.GetString("ElleVexCerradorupdateEXE", resourceCulture);
            }
        }

        internal static string FalseString {
            get {
                return ResourceManager.GetString("FalseString", resourceCulture);
            }
        }

        internal static string Main_shwTitle {
            get {
                return ResourceManager.GetString("Main_shwTitle", resourceCulture);
            }
        }

        internal static string MinusSign {
            get {
                return ResourceManager.GetString("MinusSign", resourceCulture);
            }
        }

        internal static string PATH_XML_CATEGORIA_SUCURSALES {
            get {
                return ResourceManager.GetString("PATH_XML_CATEGORIA_SUCURSALES", resourceCulture);
            }
        }

        internal static string Sucursales_Ajuste {
            get {
                return ResourceManager.GetString("Sucursales_Ajuste", resourceCulture);
            }
        }

        internal static string Sucursales_DesDemo {
            get {
                return ResourceManager.GetString("Sucursales_DesDemo", resourceCulture);
            }
        }

        internal static string Sucursales_Icono1 {
            get {
                return ResourceManager.GetString("Sucursales_Icono1", resourceCulture);
            }
        }

        internal static string Sucursales_Icono2 {
            get {
                return ResourceManager.GetString("Sucursales_Icono2", resourceCulture);
            }
        }

        internal static string Sucursales_Radio {
            get {
                return ResourceManager.GetString("Sucursales_Radio", resourceCulture);
            }
        }

        internal static string Sucursales_Radio_Nota {
            get {
                return ResourceManager.GetString("Sucursales_Radio_Nota", resourceCulture);
            }
        }

        internal static string Sucursales_basededatos {
            get {
                return ResourceManager.GetString("Sucursales_basededatos", resourceCulture);
            }
        }

        internal static string Sucursales_basededatos_title {
            get {
                return ResourceManager.GetString("Sucursales_basededatos_title", resourceCulture);
            }
        }

        internal static string Sucursales_chgSucursal {
            get {
                return ResourceManager.GetString("Sucursales_chgSucursal", resourceCulture);
            }
        }

        internal static string Sucursales_grpOptions {
            get {
                return ResourceManager.GetString("Sucursales_grpOptions", resourceCulture);
            }
        }

        internal static string Sucursales_st {
            get {
                return ResourceManager.GetString("Sucursales_st", resourceCulture);
            }
        }

        internal static string TrueString {
            get {
                return ResourceManager.GetString("TrueString", resourceCulture);
            }
        }

        internal static string Validacion_p1 {
            get {
                return ResourceManager.GetString("Validacion_p1", resourceCulture);
            }
        }

        internal static string Validacion_p2 {
            get {
                return ResourceManager.GetString("Validacion_p2", resourceCulture);
            }
        }

        internal static string Validacion_p3 {
            get {
                return ResourceManager.GetString("Validacion_p3", resourceCulture);
            }
        }

        internal static string Validacion_p4 {
            get {
                return ResourceManager.GetString("Validacion_p4", resourceCulture);
            }
        }

        internal static string Validacion_p5 {
            get {
                return ResourceManager.GetString("Validacion_p5", resourceCulture);
            }
        }

        internal static string Validation_Dlg {
            get {
                return ResourceManager.GetString("Validation_Dlg", resourceCulture);
            }
        }

        internal static string fake {
            get {
                return ResourceManager.GetString("fake", resourceCulture);
            }
        }

        internal static string tsrvSQLEXE {
            get {
                return ResourceManager.GetString("tsrvSQLEXE", resourceCulture);
            }
        }
    }
}
