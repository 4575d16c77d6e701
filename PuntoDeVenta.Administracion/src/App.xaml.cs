using System.Windows;

using System.ServiceModel;

namespace PuntoDeVenta
{
    /// <summary>
    /// Lógica de interacción para App.xaml
    /// </summary>
    public sealed partial class App : Application
    {

        public App() : base(){}

        /// <summary>
        /// Only calls the base, so startup keeps the default Application behaviour.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
        }
    }

}
