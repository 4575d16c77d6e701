namespace PuntoDeVenta {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Lenguajes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Lenguajes() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("PuntoDeVenta.Lenguajes", typeof(Lenguajes).Assembly);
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

        internal static string Esp_Spa__Ingrese_Clave {
            get {
                return ResourceManager.GetString("Esp_Spa__Ingrese_Clave", resourceCulture);
            }
        }

        internal static string Esp_Spa__Ingrese_Usuario {
            get {
                return ResourceManager.GetString("Esp_Spa__Ingrese_Usuario", resourceCulture);
            }
        }
    }
}
