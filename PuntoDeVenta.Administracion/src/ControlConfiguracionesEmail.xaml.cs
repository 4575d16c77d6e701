/*
 * Code-behind for an email settings control used as a popup child; it only loads its XAML content
 * and adds no logic.
 */
#region UsingDirectives

using System.Windows;
using System.Windows.Controls;
using Wpf.Library;

#endregion

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlConfiguracionesEmail.xaml
    /// </summary>
    public partial class ControlConfiguracionesEmail : UserControl, IPopupChild
    {
        public ControlConfiguracionesEmail()
        {
            InitializeComponent();
        }
    }
}
