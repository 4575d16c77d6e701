[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
internal sealed class PrintResources {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    internal PrintResources() {
    }
    
    internal static global::System.Resources.ResourceManager GetResourceManager() {
        if (resourceMan == null) {
            resourceMan = new global::System.Resources.ResourceManager("PrintResources", typeof(PrintResources).Assembly);
        }
        return resourceMan;
    }
    
    internal static string ie() {
        return GetResourceManager().GetString("ie", resourceCulture);
    }
    
    internal static string ii() {
        return GetResourceManager().GetString("ii", resourceCulture);
    }
    
    internal static string jg() {
        return GetResourceManager().GetString("jg", resourceCulture);
    }
    
    internal static string jd() {
        return GetResourceManager().GetString("jd", resourceCulture);
    }
    
    internal static string GetNombreSucursal() {
        return GetResourceManager().GetString("GetNombreSucursal", resourceCulture);
    }
    
    internal static string NombreDeLaDireccion {
        get {
            return GetResourceManager().GetString("NombreDeLaDireccion", resourceCulture);
        }
    }
    
    internal static string faltanteCaja() {
        return GetResourceManager().GetString("faltanteCaja", resourceCulture);
    }
    
    internal static string ventasDelDia() {
        return GetResourceManager().GetString("ventasDelDia", resourceCulture);
    }
    
    internal static string tituloModificacionPrecios() {
        return GetResourceManager().GetString("tituloModificacionPrecios", resourceCulture);
    }
}
