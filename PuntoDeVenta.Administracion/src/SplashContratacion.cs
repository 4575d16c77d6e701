/*
 * Offers a contract link whose address depends on the country, and closes when a link is followed.
 * A failure while building the link shuts the application down. Following a link opens it in the
 * system's default handler, waits a second and closes the window. The YaComencePago link is the
 * exception and only closes the window.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using ElleVex.Modelo;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for SplashContratacion.xaml
    /// </summary>
    public partial class SplashContratacion : Window
    {
        public SplashContratacion()
        {
            InitializeComponent();

            try
            {
                var converter = new Wpf.Library.ValueNavigationConverter();
                hlContrato.NavigateUri = converter.GetNavigateUriByPais();
            }
            catch (Exception ex)
            {
                Wpf.Library.Util.HandleException(ex);
                Application.Current.Shutdown();
            }
        }

        private void hlActualizacion_RequestNavigate(object sender, RoutedEventArgs e)
        {
            try
            {
                // This value is a marker, not an address, so it closes the window without starting
                // a process.
                if ((sender as Hyperlink).NavigateUri.ToString() == "YaComencePago")
                {
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() => Close()));
                    return;
                }

                Process.Start(new ProcessStartInfo((sender as Hyperlink).NavigateUri.ToString()));

                // The handler runs on the UI thread, so this sleep keeps the window up for a
                // second before it closes.
                Thread.Sleep(1000);
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() => Close()));
            }
            catch
            {
                // Any error, including a failed Process.Start, still closes the window.
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() => Close()));
            }
            // Marks the event handled after a link was opened or an error occurred, so the
            // hyperlink's own navigation does not run as well.
            e.Handled = true;
        }
    }
}
