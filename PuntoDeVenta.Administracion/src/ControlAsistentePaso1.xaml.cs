/*
 * The first page of a step-by-step wizard shown in a popup. BtnContinuar is turned on or off from
 * the checkbox handlers. Moving on raises DebeCerrar and then opens step 2 as a modal popup.
 * Several hyperlinks open string-table targets through the shell.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using ElleVex.Modelo;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Lógica de interacción para ControlAsistentePaso1.xaml
    /// </summary>
    public sealed partial class ControlAsistentePaso1 : IPopupChildClose
    {
        private OrquestadorParametros orqParametros;

        public ControlAsistentePaso1()
        {
            this.InitializeComponent();
            Inicializar();
        }
        
        /// <summary>
        /// Raised with true just before another wizard page is opened. When no handler is attached,
        /// the null check makes raising it a no-op.
        /// </summary>
        public event EventHandler<BaseLibrary.GenericEventArgs<Boolean>> DebeCerrar;

        private void Inicializar()
        {
            orqParametros = new OrquestadorParametros();
        }

        private void btnSiguientePaso_OnClick(object sender, RoutedEventArgs e)
        {
            // The close request goes out first, then ShowDialog blocks here until the step 2
            // window is closed.
            if (DebeCerrar != null) DebeCerrar(this, new BaseLibrary.GenericEventArgs<Boolean>(true));

            ControlAsistentePaso2 control = new ControlAsistentePaso2();
            Window win = Util.CrearPopup(global::StringTable.Lookup(-210818879), Util.PopupMaxWidth, 640, control, false, false);
            win.ShowDialog();
        }

        private void chkHabilitarEmpresa_Unchecked(object sender, RoutedEventArgs e)
        {
            // Clearing this box always disables Continue, whatever CheckAceptar holds.
            BtnContinuar.IsEnabled = false;
        }

        private void chkHabilitarEmpresa_Checked(object sender, RoutedEventArgs e)
        {
            // Continue is enabled only if CheckAceptar is already checked when this box becomes
            // checked.
            BtnContinuar.IsEnabled = CheckAceptar.IsChecked.Value;
        }

        private void hplVerVideoCategorias_OnClick(object sender, RoutedEventArgs e)
        {
            // Process.Start hands the looked-up string to the shell, which opens it with the
            // system's default handler.
            Process.Start(global::StringTable.Lookup(-210818846));
        }

        private void hplVerVideoCondIvaCompras_OnClick(object sender, RoutedEventArgs e)
        {
            Process.Start(global::StringTable.Lookup(-210818789));
        }

        private void hplVerVideoParametros_OnClick(object sender, RoutedEventArgs e)
        {
            Process.Start(global::StringTable.Lookup(-210818719));
        }

        private void hplVerVideoPuntosVenta_OnClick(object sender, RoutedEventArgs e)
        {
            Process.Start(global::StringTable.Lookup(-210818644));
        }

        private void hplVerVideoCondIvaVentas_OnClick(object sender, RoutedEventArgs e)
        {
            Process.Start(global::StringTable.Lookup(-210818577));
        }
    }
}
