/*
 * Shows a panel of report buttons and opens the chosen report in a modal window. Most click
 * handlers only pass a ReportKind to AbrirReporte, which sizes a VentanaReportes to the popup
 * maximums and blocks until it closes. btnCITIPercepcion_Click instead hosts a ControlCITIAFIP in
 * a 600 by 600 popup. The constructor decides which buttons stay visible from two settings in
 * Cache.Configuraciones.
 */
using System.Windows;
using System.Windows.Controls;
using Wpf.Library;
using ElleVex.Modelo;
using ElleVex.Entities;
namespace PuntoDeVenta
{
    public sealed partial class ControlInformes : UserControl, IPopupChild
    {
        public ControlInformes()
        {
            InitializeComponent();
            // Runs before the franchise check so that, when DuenioFranquiciaOcultar is true, the
            // Hidden list below wins over the fiscal rule and BtnFiscalReport stays hidden even
            // for a ResponsableInscripto.
            DGPanel_SizeChanged();

            // Hidden, unlike Collapsed, keeps each hidden button's layout space, so the buttons
            // that remain do not shift position.
            if (Cache.Configuraciones.DuenioFranquiciaOcultar)
            {
                BtnReport1.Visibility = Visibility.Hidden;
                BtnReport2.Visibility = Visibility.Hidden;
                BtnReport5.Visibility = Visibility.Hidden;
                BtnReport6.Visibility = Visibility.Hidden;
                BtnReport7.Visibility = Visibility.Hidden;
                BtnReport8.Visibility = Visibility.Hidden;
                BtnReport9.Visibility = Visibility.Hidden;
                BtnReport11.Visibility = Visibility.Hidden;
                BtnReport15.Visibility = Visibility.Hidden;
                BtnReport16.Visibility = Visibility.Hidden;
                BtnReport18.Visibility = Visibility.Hidden;
                BtnFiscalReport.Visibility = Visibility.Hidden;
                BtnCitiaAfip.Visibility = Visibility.Hidden;
                BtnReport12.Visibility = Visibility.Hidden;
            }
        }

        private void btnVentasPorFamilia_Click(object sender, RoutedEventArgs e)
        {
            AbrirReporte(ReportKind.VentasFamilia);
        }

        private void btnVentasPorSubfamilia_Click(object sender, RoutedEventArgs e)
        {
            AbrirReporte(ReportKind.VentasSubFamilia);
        }

        private void btnVentasPorItem_Click(object sender, RoutedEventArgs e)
        {
            AbrirReporte(ReportKind.VentasItem);
        }

        private void btnRemitos_Click(object sender, RoutedEventArgs e)
        {
            AbrirReporte(ReportKind.Remitos);
        }

        private void btnGastos_Click(object sender, RoutedEventArgs e)
        {
            AbrirReporte(ReportKind.Gastos);
        }

        private void btnSaldoCtaCte_Click(object sender, RoutedEventArgs e)
        {
            AbrirReporte(ReportKind.SaldoCtaCte);
        }

        private void btnStockValorizado_Click(object sender, RoutedEventArgs e)
        {
            AbrirReporte(ReportKind.StockValorizado);
        }

        private void btnInstructivoAfip_Click(object sender, RoutedEventArgs e)
        {
            AbrirReporte(ReportKind.AfipCitiIva);
        }

        private void btnReporte5_Click(object sender, RoutedEventArgs e)
        {
            AbrirReporte(ReportKind.Reporte5);
        }

        private void btnReporte6_Click(object sender, RoutedEventArgs e)
        {
            AbrirReporte(ReportKind.Reporte6);
        }

        private void btnReporte8_Click(object sender, RoutedEventArgs e)
        {
            AbrirReporte(ReportKind.Reporte8);
        }

        private void btnReporte9_Click(object sender, RoutedEventArgs e)
        {
            AbrirReporte(ReportKind.Reporte9);
        }

        private void btnReporte4_Click(object sender, RoutedEventArgs e)
        {
            AbrirReporte(ReportKind.Reporte4);
        }

        private void btnReporte7_Click(object sender, RoutedEventArgs e)
        {
            AbrirReporte(ReportKind.Reporte7);
        }

        private void AbrirReporte(ReportKind reporte)
        {
            // The window takes Util.PopupMaxWidth and Util.PopupMaxHeight, and its content panel
            // gets 20 less width and 100 less height; for example, a 1000 by 700 window gives a
            // 980 by 600 panel. ShowDialog blocks this handler until the report window is closed.
            VentanaReportes ventana = new VentanaReportes(reporte);
            ventana.Height = Util.PopupMaxHeight;
            ventana.Width = Util.PopupMaxWidth;
            Util.SetWidthHeight(ventana.ContentPanel, ventana.Width - 20, ventana.Height - 100);
            Util.SetNoResize(ventana);
            ventana.ShowDialog();
        }

        private void DGPanel_SizeChanged()
        {
            // BtnFiscalReport is visible only when the fiscal condition is ResponsableInscripto,
            // and every other condition hides it. The method takes no event arguments and is
            // called from the constructor.
            bool visibility = Cache.Configuraciones.condicionFiscal == CondicionesFiscalesEnum.ResponsableInscripto;
            BtnFiscalReport.Visibility = visibility ? Visibility.Visible : Visibility.Hidden;
        }

        private void btnAgenteRegimenPercepcion_Click(object sender, RoutedEventArgs e)
        {
            AbrirReporte(ReportKind.CitiIvaExportacion);
        }

        private void btnCITIPercepcion_Click(object sender, RoutedEventArgs e)
        {
            // The popup returned by Util.CrearPopup is cast to Window so it can be shown modally,
            // which blocks until it is closed.
            Wpf.Library.Popup popup = Util.CrearPopup("CITI Impuestos", 600, 600, new ControlCITIAFIP(), false, false);
            ((Window)popup).ShowDialog();
        }
    }
}
