/*
 * The third wizard page. It raises DebeCerrar and then opens either step 2 (back) or step 4 as a
 * modal popup. This follows the same close-then-show pattern as the earlier steps.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ElleVex.Modelo;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Lógica de interacción para ControlAsistentePaso3.xaml
    /// </summary>
    public sealed partial class ControlAsistentePaso3 : IPopupChildClose
    {
        private OrquestadorParametros orqParametros;

        public ControlAsistentePaso3()
        {
            this.InitializeComponent();
            Inicializar();
        }

        public event EventHandler<BaseLibrary.GenericEventArgs<Boolean>> DebeCerrar;

        private void Inicializar()
        {
            orqParametros = new OrquestadorParametros();
        }

        private void lnkAnterior_OnClick(object sender, RoutedEventArgs e)
        {
            if (DebeCerrar != null) DebeCerrar(this, new BaseLibrary.GenericEventArgs<Boolean>(true));

            ControlAsistentePaso2 control = new ControlAsistentePaso2();
            // The title key here is the same one step 1 uses when it opens step 2, so the window
            // title matches either way.
            Window win = Util.CrearPopup(global::StringTable.Lookup(-210818879), Util.PopupMaxWidth, 640, control, false, false);
            win.ShowDialog();
        }

        private void lnkVerVideoDatosEmpresa_OnClick(object sender, RoutedEventArgs e)
        {
            // Although the handler is named for a video link, it closes this page and opens
            // ControlAsistentePaso4 rather than starting a process.
            if (DebeCerrar != null) DebeCerrar(this, new BaseLibrary.GenericEventArgs<Boolean>(true));

            ControlAsistentePaso4 control = new ControlAsistentePaso4();
            Window win = Util.CrearPopup(global::StringTable.Lookup(-210818330), Util.PopupMaxWidth, 640, control, false, false);
            win.ShowDialog();
        }
    }
}
