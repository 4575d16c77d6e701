using System;
using System.Windows.Controls;
using BaseLibrary;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// The general settings as shown at the first start of the back office.
    /// </summary>
    public sealed partial class ControlInicioConfiguracionesGeneral : UserControl, IPopupChild, IPopupChildClose
    {
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        public ControlInicioConfiguracionesGeneral()
        {
            InitializeComponent();
            ControlConfiguracionesGeneral configuraciones = new ControlConfiguracionesGeneral();
            configuraciones.DebeCerrar += (s, e) => { if (DebeCerrar != null) DebeCerrar(this, e); };
            ConfiguracionesContent.Content = configuraciones;
        }
    }
}
