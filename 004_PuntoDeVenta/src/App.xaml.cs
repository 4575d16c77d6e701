using System;
using System.Windows;

namespace PuntoDeVenta
{
    /// <summary>
    /// Lógica de interacción para App.xaml
    /// </summary>
    public sealed partial class App : System.Windows.Application
    {
        /// <summary>
        /// OnStartup
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            // An exception during startup is logged and then ends the application, instead of
            // leaving a half-initialized window open.
            try
            {
                base.OnStartup(e);
            }
            catch (Exception ex)
            {
                BaseLibrary.BaseUtil.LogException(ex);
                Application.Current.Shutdown();
            }
        }
    }
}
