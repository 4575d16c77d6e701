using System.Globalization;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Resources;

namespace ElleVex.Facturacion
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0"), DebuggerNonUserCode]
    public sealed class Mensajes
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;
        internal Mensajes()
        {
        }
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static System.Resources.ResourceManager ResourceManager()
        {
            if (object.ReferenceEquals(resourceMan, null))
            {
                System.Resources.ResourceManager temp = new System.Resources.ResourceManager(p.hu(1172060908), typeof(Mensajes).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
        public static System.Globalization.CultureInfo Culture()
        {
            return resourceCulture;
        }
        public static void Culture(System.Globalization.CultureInfo value)
        {
            resourceCulture = value;
        }
        public static string Mensaje01()
        {
            return ResourceManager().GetString(p.hu(1172060806), resourceCulture);
        }

        public static string Mensaje02()
        {
            return ResourceManager().GetString(p.hu(1172060756), resourceCulture);
        }

        public static string Mensaje03()
        {
            return ResourceManager().GetString(p.hu(1172060790), resourceCulture);
        }

        public static string Mensaje04()
        {
            return ResourceManager().GetString(p.hu(1172060701), resourceCulture);
        }

        public static string Mensaje05()
        {
            return ResourceManager().GetString(p.hu(1172060672), resourceCulture);
        }

        public static string Mensaje06()
        {
            return ResourceManager().GetString(p.hu(1172061151), resourceCulture);
        }

        public static string Mensaje07()
        {
            return ResourceManager().GetString(p.hu(1172061174), resourceCulture);
        }

        public static string Mensaje08()
        {
            return ResourceManager().GetString(p.hu(1172061074), resourceCulture);
        }

        public static string Mensaje09()
        {
            return ResourceManager().GetString(p.hu(1172061107), resourceCulture);
        }

        public static string Mensaje10()
        {
            return ResourceManager().GetString(p.hu(1172061001), resourceCulture);
        }

        public static string Mensaje11()
        {
            return ResourceManager().GetString(p.hu(1172061038), resourceCulture);
        }

        public static string Mensaje12()
        {
            return ResourceManager().GetString(p.hu(1172060939), resourceCulture);
        }

        public static string Mensaje13()
        {
            return ResourceManager().GetString(p.hu(1172060967), resourceCulture);
        }

        public static string Mensaje14()
        {
            return ResourceManager().GetString(p.hu(1172060409), resourceCulture);
        }

        public static string Mensaje15()
        {
            return ResourceManager().GetString(p.hu(1172060306), resourceCulture);
        }

        public static string Mensaje16()
        {
            return ResourceManager().GetString(p.hu(1172060334), resourceCulture);
        }

        public static string Mensaje17()
        {
            return ResourceManager().GetString(p.hu(1172060232), resourceCulture);
        }

        public static string Mensaje18()
        {
            return ResourceManager().GetString(p.hu(1172060258), resourceCulture);
        }

        public static string Mensaje19()
        {
            return ResourceManager().GetString(p.hu(1172060219), resourceCulture);
        }

        public static string Mensaje20()
        {
            return ResourceManager().GetString(p.hu(1172060624), resourceCulture);
        }

        public static string Mensaje21()
        {
            return ResourceManager().GetString(p.hu(1172060654), resourceCulture);
        }

        public static string Mensaje22()
        {
            return ResourceManager().GetString(p.hu(1172060547), resourceCulture);
        }

        public static string Mensaje23()
        {
            return ResourceManager().GetString(p.hu(1172060500), resourceCulture);
        }

        public static string Mensaje24()
        {
            return ResourceManager().GetString(p.hu(1172060542), resourceCulture);
        }

        public static string Mensaje25()
        {
            return ResourceManager().GetString(p.hu(1172060514), resourceCulture);
        }

        public static string Mensaje26()
        {
            return ResourceManager().GetString(p.hu(1172060418), resourceCulture);
        }

        public static string Mensaje27()
        {
            return ResourceManager().GetString(p.hu(1172060452), resourceCulture);
        }

        public static string Mensaje28()
        {
            return ResourceManager().GetString(p.hu(1172047563), resourceCulture);
        }
    }
}
