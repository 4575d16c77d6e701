/*
 * A WPF user control that can be hosted as a popup child through IPopupChild; its constructor
 * loads the layout declared in the matching XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlWeb.xaml
    /// </summary>
    public sealed partial class ControlWeb : UserControl, IPopupChild
    {
        public ControlWeb()
        {
            InitializeComponent();
        }

        private void btnLogIn_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
