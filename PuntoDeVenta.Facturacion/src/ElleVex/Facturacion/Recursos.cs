using System.Globalization;
using System.Resources;

namespace ElleVex.Facturacion
{
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal sealed class Recursos
    {

        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal Recursos()
        {
        }
        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static System.Resources.ResourceManager ResourceManager()
        {
            if (object.ReferenceEquals(resourceMan, null))
            {
                System.Resources.ResourceManager temp = new System.Resources.ResourceManager(p.hu(1172058524), typeof(Recursos).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static System.Globalization.CultureInfo Culture()
        {
            return resourceCulture;
        }
        internal static void Culture(System.Globalization.CultureInfo value)
        {
            resourceCulture = value;
        }

        internal static string Texto01() {
            return ResourceManager().GetString(p.hu(1172058548), resourceCulture);
        }

        internal static string Texto02() {
            return ResourceManager().GetString(p.hu(1172058530), resourceCulture);
        }

        internal static string Texto03() {
            return ResourceManager().GetString(p.hu(1172058440), resourceCulture);
        }

        internal static string Texto04() {
            return ResourceManager().GetString(p.hu(1172058492), resourceCulture);
        }

        internal static string Texto05() {
            return ResourceManager().GetString(p.hu(1172058473), resourceCulture);
        }

        internal static string Texto06() {
            return ResourceManager().GetString(p.hu(1172058373), resourceCulture);
        }

        internal static string Texto07() {
            return ResourceManager().GetString(p.hu(1172061916), resourceCulture);
        }

        internal static string Texto08() {
            return ResourceManager().GetString(p.hu(1172061888), resourceCulture);
        }

        internal static string Texto09() {
            return ResourceManager().GetString(p.hu(1172061924), resourceCulture);
        }

        internal static string Texto10() {
            return ResourceManager().GetString(p.hu(1172061831), resourceCulture);
        }

        internal static string Texto11() {
            return ResourceManager().GetString(p.hu(1172061781), resourceCulture);
        }

        internal static string Texto12() {
            return ResourceManager().GetString(p.hu(1172061763), resourceCulture);
        }

        internal static string Texto13() {
            return ResourceManager().GetString(p.hu(1172061799), resourceCulture);
        }

        internal static string Texto14() {
            return ResourceManager().GetString(p.hu(1172061707), resourceCulture);
        }

        internal static string Texto15() {
            return ResourceManager().GetString(p.hu(1172061741), resourceCulture);
        }

        internal static string Texto16() {
            return ResourceManager().GetString(p.hu(1172062163), resourceCulture);
        }

        internal static string Texto17() {
            return ResourceManager().GetString(p.hu(1172062192), resourceCulture);
        }

        internal static string Texto18() {
            return ResourceManager().GetString(p.hu(1172062099), resourceCulture);
        }

        internal static string Texto19() {
            return ResourceManager().GetString(p.hu(1172062126), resourceCulture);
        }

        internal static string Texto20() {
            return ResourceManager().GetString(p.hu(1172062028), resourceCulture);
        }

        internal static string Texto21() {
            return ResourceManager().GetString(p.hu(1172062066), resourceCulture);
        }

        internal static string Texto22() {
            return ResourceManager().GetString(p.hu(1172061968), resourceCulture);
        }

        internal static string Texto23() {
            return ResourceManager().GetString(p.hu(1172062006), resourceCulture);
        }

        internal static string Texto24() {
            return ResourceManager().GetString(p.hu(1172061394), resourceCulture);
        }

        internal static string Texto25() {
            return ResourceManager().GetString(p.hu(1172061428), resourceCulture);
        }

        internal static string Texto26() {
            return ResourceManager().GetString(p.hu(1172061408), resourceCulture);
        }

        internal static string Texto27() {
            return ResourceManager().GetString(p.hu(1172061315), resourceCulture);
        }

        internal static string Texto28() {
            return ResourceManager().GetString(p.hu(1172061349), resourceCulture);
        }

        internal static string Texto29() {
            return ResourceManager().GetString(p.hu(1172061253), resourceCulture);
        }

        internal static string Texto30() {
            return ResourceManager().GetString(p.hu(1172061204), resourceCulture);
        }

        internal static string Texto31() {
            return ResourceManager().GetString(p.hu(1172061235), resourceCulture);
        }

        internal static string Texto32() {
            return ResourceManager().GetString(p.hu(1172061648), resourceCulture);
        }

        internal static string Texto33() {
            return ResourceManager().GetString(p.hu(1172061689), resourceCulture);
        }

        internal static string Texto34() {
            return ResourceManager().GetString(p.hu(1172061666), resourceCulture);
        }

        internal static string Texto35() {
            return ResourceManager().GetString(p.hu(1172061568), resourceCulture);
        }

        internal static string Texto36() {
            return ResourceManager().GetString(p.hu(1172061615), resourceCulture);
        }

        internal static string Texto37() {
            return ResourceManager().GetString(p.hu(1172061522), resourceCulture);
        }

        internal static string Texto38() {
            return ResourceManager().GetString(p.hu(1172061556), resourceCulture);
        }

        internal static string Texto39() {
            return ResourceManager().GetString(p.hu(1172061471), resourceCulture);
        }

        internal static string Texto40() {
            return ResourceManager().GetString(p.hu(1172061443), resourceCulture);
        }

        internal static string Texto41() {
            return ResourceManager().GetString(p.hu(1172060890), resourceCulture);
        }

        internal static string Texto42() {
            return ResourceManager().GetString(p.hu(1172060869), resourceCulture);
        }
    }
}
