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
    
    internal static string MensajeBienvenida() {
        return GetResourceManager().GetString("MensajeBienvenida", resourceCulture);
    }
    
    internal static string TituloProductosAReponer() {
        return GetResourceManager().GetString("TituloProductosAReponer", resourceCulture);
    }
    
    internal static string TituloBuscadorProductos() {
        return GetResourceManager().GetString("TituloBuscadorProductos", resourceCulture);
    }
    
    internal static string FechaDesde() {
        return GetResourceManager().GetString("FechaDesde", resourceCulture);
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
