using System.Windows.Controls;

namespace PuntoDeVenta
{
    /// <summary>
    /// The general settings as shown at the first start of the back office.
    /// </summary>
    public sealed partial class ControlInicioConfiguracionesGeneral : UserControl
    {
        public ControlInicioConfiguracionesGeneral()
        {
            InitializeComponent();
        }
    }
}
