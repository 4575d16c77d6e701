[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
public sealed class ValidationResources {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    internal ValidationResources() {
    }
    
    internal static global::System.Resources.ResourceManager GetResourceManager() {
        if (resourceMan == null) {
            resourceMan = new global::System.Resources.ResourceManager("ValidationResources", typeof(ValidationResources).Assembly);
        }
        return resourceMan;
    }
    
    internal static string INGRESE_MONTO {
        get {
            return GetResourceManager().GetString("INGRESE_MONTO", resourceCulture);
        }
    }
    
    internal static string MONTO_INVALIDO {
        get {
            return GetResourceManager().GetString("MONTO_INVALIDO", resourceCulture);
        }
    }
    
    internal static string Sistema_Nombre_Tarjeta {
        get {
            return GetResourceManager().GetString("Sistema_Nombre_Tarjeta", resourceCulture);
        }
    }
}
