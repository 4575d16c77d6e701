/*
 * Window that builds a ControlReportes for the given ReportKind when it loads. It also keeps
 * window message 61 from default processing.
 */
#region

using System;
using System.Windows;
using System.Windows.Interop;
using BaseLibrary;
using Wpf.Library;
using ElleVex.Modelo;
using Microsoft.Win32;

#endregion

namespace PuntoDeVenta
{
    public sealed partial class VentanaReportes : Window
    {
        #region constructores y methods

        #region atributos

        private ReportKind misReportes;

        #endregion

        #endregion

        #region initialization

        public VentanaReportes(ReportKind reportes)
        {
            InitializeComponent();
            misReportes = reportes;
            Loaded += DoLoaded;
        }

        /// <summary>
        /// Fits the report inside the window with 40 spared across and 100 down, e.g. 800x600 gives
        /// 760x500.
        /// </summary>
        private void DoLoaded(object sender, RoutedEventArgs e)
        {
            var rep = new ControlReportes(misReportes);
            Util.SetWidthHeight(rep, Width - 40, Height - 100);
            ContentPanel.Children.Add(rep);
        }

        #endregion

        #region *** Métodos protegidos ***

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(WndProc);
        }

        /// <summary>
        /// Only message 61 is marked handled; every message returns zero.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case 61:
                    handled = true;
                    break;
            }

            return IntPtr.Zero;
        }

        #endregion

        #region eventos locales

        private void Close_btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Both close handlers only close the window.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion
    }
}
