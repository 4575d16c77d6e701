[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
public sealed class ReportResources {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    internal ReportResources() {
    }
    
    internal static global::System.Resources.ResourceManager GetResourceManager() {
        if (resourceMan == null) {
            resourceMan = new global::System.Resources.ResourceManager("ReportResources", typeof(ReportResources).Assembly);
        }
        return resourceMan;
    }
    
    internal static string AgregarPorNombreCodigo {
        get {
            return GetResourceManager().GetString("AgregarPorNombreCodigo", resourceCulture);
        }
    }
    
    internal static string ControlListasPrecios_txtNotaEdicion {
        get {
            return GetResourceManager().GetString("ControlListasPrecios_txtNotaEdicion", resourceCulture);
        }
    }
    
    internal static string EditorCuentas {
        get {
            return GetResourceManager().GetString("EditorCuentas", resourceCulture);
        }
    }
    
    internal static string EditorMateriales {
        get {
            return GetResourceManager().GetString("EditorMateriales", resourceCulture);
        }
    }
    
    internal static string EditorTalles {
        get {
            return GetResourceManager().GetString("EditorTalles", resourceCulture);
        }
    }
    
    internal static string GetHelpMessage() {
        return GetResourceManager().GetString("GetHelpMessage", resourceCulture);
    }
    
    internal static string NombreEmpresa() {
        return GetResourceManager().GetString("NombreEmpresa", resourceCulture);
    }
    
    internal static string SimboloMoneda {
        get {
            return GetResourceManager().GetString("SimboloMoneda", resourceCulture);
        }
    }
    
    internal static string StockDotUltimoDolar {
        get {
            return GetResourceManager().GetString("StockDotUltimoDolar", resourceCulture);
        }
    }
    
    internal static string TituloEstrategias {
        get {
            return GetResourceManager().GetString("TituloEstrategias", resourceCulture);
        }
    }
    
    internal static string Traslado {
        get {
            return GetResourceManager().GetString("Traslado", resourceCulture);
        }
    }
    
    internal static string bienVenida() {
        return GetResourceManager().GetString("bienVenida", resourceCulture);
    }
    
    internal static string TituloCajaGrande() {
        return GetResourceManager().GetString("TituloCajaGrande", resourceCulture);
    }
    
    internal static string TituloClientes() {
        return GetResourceManager().GetString("TituloClientes", resourceCulture);
    }
    
    internal static string TituloCompras() {
        return GetResourceManager().GetString("TituloCompras", resourceCulture);
    }
    
    internal static string TituloProveedores() {
        return GetResourceManager().GetString("TituloProveedores", resourceCulture);
    }
}
