/*
 * The second wizard page, placed between steps 1 and 3. Both navigation handlers raise DebeCerrar
 * first and then open the neighbouring step as a new modal popup. The handler returns only after
 * that popup's ShowDialog ends.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ElleVex.Modelo;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Lógica de interacción para ControlAsistentePaso2.xaml
    /// </summary>
    public sealed partial class ControlAsistentePaso2 : IPopupChildClose
    {
        private OrquestadorParametros orqParametros;

        public ControlAsistentePaso2()
        {
            this.InitializeComponent();
            Inicializar();
        }

        public event EventHandler<BaseLibrary.GenericEventArgs<Boolean>> DebeCerrar;

        private void Inicializar()
        {
            orqParametros = new OrquestadorParametros();
        }

        private void btnSiguientePaso_OnClick(object sender, RoutedEventArgs e)
        {
            // Closing is requested before step 3 is created, so the old and new pages are not both
            // left open by this handler.
            if (DebeCerrar != null) DebeCerrar(this, new BaseLibrary.GenericEventArgs<Boolean>(true));

            ControlAsistentePaso3 control = new ControlAsistentePaso3();
            Window win = Util.CrearPopup(global::StringTable.Lookup(-210818466), Util.PopupMaxWidth, 640, control, false, false);
            win.ShowDialog();
        }

        private void lnkAnterior_OnClick(object sender, RoutedEventArgs e)
        {
            if (DebeCerrar != null) DebeCerrar(this, new BaseLibrary.GenericEventArgs<Boolean>(true));

            // Going back builds a new ControlAsistentePaso1, so step 1's checkboxes and Continue
            // button start from their initial state again.
            ControlAsistentePaso1 control = new ControlAsistentePaso1();
            Window win = Util.CrearPopup(global::StringTable.Lookup(-210818433), Util.PopupMaxWidth, 640, control, false, false);
            win.ShowDialog();
        }
    }
}
