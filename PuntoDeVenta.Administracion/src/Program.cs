using System;

namespace PuntoDeVenta
{
    public sealed partial class App
    {
        /// <summary>
        /// A second start of the back office only brings the running one to the front.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            App app = new App();
            WpfSingleInstance.EnsureSingleInstance(typeof(App).Assembly.GetName().Name, app);
            app.InitializeComponent();
            app.Run();
        }
    }
}
