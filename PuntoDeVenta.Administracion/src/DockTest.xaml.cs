/*
 * A WPF window whose only code loads its XAML layout when the window is constructed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for DockTest.xaml
    /// </summary>
    public sealed partial class DockTest : Window
    {
        public DockTest()
        {
            // Any exception thrown while loading the markup is caught and discarded, so
            // construction still completes.
            try
            {
                InitializeComponent();
            }
            catch { }
        }
    }
}
