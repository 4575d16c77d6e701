/*
 * Exposes named text resources from the Wpf.Library.RS resource file of this assembly through one
 * lazily created ResourceManager.
 */
using System.Globalization;
using System.Resources;

namespace Wpf.Library
{
    /// <summary>
    /// Textos de la biblioteca (RS.resx); Util.StringValue los busca por nombre.
    /// </summary>
    public static class RS
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                    _resourceManager = new ResourceManager("Wpf.Library.RS", typeof(RS).Assembly);
                return _resourceManager;
            }
        }

        /// <summary>
        /// When left null, GetString looks the text up for the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string Sistema_debeSeleccionarClienteValido
        {
            // A name missing from the resources yields null.
            get { return ResourceManager.GetString("Sistema_debeSeleccionarClienteValido", Culture); }
        }

        public static string CbteVentaCtaCte_mensajeIngresePagos
        {
            get { return ResourceManager.GetString("CbteVentaCtaCte_mensajeIngresePagos", Culture); }
        }
    }
}
