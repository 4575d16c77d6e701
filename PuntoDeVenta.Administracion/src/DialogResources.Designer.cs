[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
public sealed class DialogResources {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    internal DialogResources() {
    }
    
    public static global::System.Resources.ResourceManager GetResourceManager() {
        if (resourceMan == null) {
            resourceMan = new global::System.Resources.ResourceManager(StringTable.nf(-210852785), typeof(DialogResources).Assembly);
        }
        return resourceMan;
    }
    
    public static global::System.Globalization.CultureInfo GetCulture() {
        return resourceCulture;
    }
    
    public static void SetCulture(global::System.Globalization.CultureInfo culture) {
        resourceCulture = culture;
    }
    
    public static string GetMessage01() {
        return GetResourceManager().GetString(StringTable.nf(-210852737), resourceCulture);
    }
    
    public static string GetMessage02() {
        return GetResourceManager().GetString(StringTable.nf(-210852702), resourceCulture);
    }
    
    public static string GetMessage03() {
        return GetResourceManager().GetString(StringTable.nf(-210852677), resourceCulture);
    }
    
    public static string GetMessage04() {
        return GetResourceManager().GetString(StringTable.nf(-210852635), resourceCulture);
    }
    
    public static string GetMessage05() {
        return GetResourceManager().GetString(StringTable.nf(-210852593), resourceCulture);
    }
    
    public static string GetMessage06() {
        return GetResourceManager().GetString(StringTable.nf(-210852543), resourceCulture);
    }
    
    public static string GetMessage07() {
        return GetResourceManager().GetString(StringTable.nf(-210852494), resourceCulture);
    }
    
    public static string GetMessage08() {
        return GetResourceManager().GetString(StringTable.nf(-210852453), resourceCulture);
    }
    
    public static string GetMessage09() {
        return GetResourceManager().GetString(StringTable.nf(-210852427), resourceCulture);
    }
    
    public static string GetMessage10() {
        return GetResourceManager().GetString(StringTable.nf(-210852392), resourceCulture);
    }
    
    public static string GetMessage11() {
        return GetResourceManager().GetString(StringTable.nf(-210852345), resourceCulture);
    }
    
    public static string GetMessage12() {
        return GetResourceManager().GetString(StringTable.nf(-210852307), resourceCulture);
    }
    
    public static string GetMessage13() {
        return GetResourceManager().GetString(StringTable.nf(-210852264), resourceCulture);
    }
    
    public static string GetMessage14() {
        return GetResourceManager().GetString(StringTable.nf(-210852220), resourceCulture);
    }
    
    public static string GetMessage15() {
        return GetResourceManager().GetString(StringTable.nf(-210852183), resourceCulture);
    }
    
    public static string GetMessage16() {
        return GetResourceManager().GetString(StringTable.nf(-210852138), resourceCulture);
    }
    
    public static string GetMessage17() {
        return GetResourceManager().GetString(StringTable.nf(-210852089), resourceCulture);
    }
    
    public static string GetMessage18() {
        return GetResourceManager().GetString(StringTable.nf(-210852041), resourceCulture);
    }
    
    public static string GetMessage19() {
        return GetResourceManager().GetString(StringTable.nf(-210852004), resourceCulture);
    }
    
    public static string GetMessage20() {
        return GetResourceManager().GetString(StringTable.nf(-210851983), resourceCulture);
    }
}
