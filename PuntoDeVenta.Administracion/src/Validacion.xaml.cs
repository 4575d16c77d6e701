/*
 * Modal activation window: a code typed in PasswordBox, if accepted, moves the license expiration
 * forward through LicenseManager, sets Activated and closes. Demo builds also take a six-character
 * code that adds a few days. Full codes are ten digits holding a day, a month and two CPU id
 * fragments. The window can also save LicenseManager.BuildLicenseReport to a file.
 */
#region

using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using BaseLibrary;
using Wpf.Library;
using System.Windows.Navigation;

#endregion

namespace PuntoDeVenta
{
    public sealed partial class Validacion : Window
    {
        #region Fields

        /// <summary>
        /// Success flag the caller reads after the window closes. The new modifier hides Window's
        /// inherited Activated event.
        /// </summary>
        public new bool Activated;
        private readonly string _machineId;

        #endregion

        public Validacion(string machineId)
        {
            InitializeComponent();
            Util.SetNoResize(this);

            _machineId = machineId;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var source = PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;
            source.AddHook(WndProc);
        }

        /// <summary>
        /// Message 61 is marked handled, so default processing skips it; every other message passes
        /// through.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam,
            ref bool handled)
        {
            switch (msg)
            {
                case 61:
                    handled = true;
                    break;
            }

            return IntPtr.Zero;
        }

        #region events

        private void btnSeeMachineID_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CmdValiAct_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (PasswordBox.Password.Trim().Length == 0)
                {
                    Util.ShowInfoTopMost(Strings.Validacion_p2, Strings.Sucursales_Icono1);
                    return;
                }

                ValidacionActivacion();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        [STAThread]
        private void ValidacionActivacion()
        {
            var input = PasswordBox.Password.Trim();
            // Demo code: the digit at index 5 is the number of days, so a final 3 sets the
            // expiration to today plus three days.
            if (BaseUtil.EsDemo && input.StartsWith(Strings.fake) && input.Length == 6)
            {
                LicenseManager.ExtendExpiration(BaseUtil.DiaCompleto(DateTime.Today.AddDays(int.Parse(input.Substring(5, 1)))));
                Util.ShowInfoTopMost(Strings.Main_shwTitle, Strings.Validacion_p3);
                Activated = true;
                Close();
                return;
            }

            if (input.Length != 10)
            {
                Util.ShowWarningTopMost(Strings.Main_shwTitle, Strings.Validacion_p1);
                return;
            }
            // Trace "270AB151CD": (270-100)/17 = 10 is the day and (151-100)/17 = 3 is the month.
            // AB and CD are the CPU fragments. Non-digits make int.Parse throw, and an impossible
            // date makes DateTime throw; both exceptions reach CmdValiAct_Click's handler.
            var day = (int.Parse(input.Substring(0, 3)) - 100) / 17;
            var month = (int.Parse(input.Substring(5, 3)) - 100) / 17;
            var nextExpiration = BaseUtil.DiaCompleto(new DateTime(DateTime.Today.Year, month, day));
            // A date already past this year moves to next year.
            if (DateTime.Today > nextExpiration) nextExpiration = nextExpiration.AddYears(1);
            var ret = LicenseManager.MatchCpuId(input.Substring(3, 2), input.Substring(8, 2));
            // Needs both matching CPU fragments and a future date; otherwise Validacion_p5 shows
            // and the window stays open.
            if (ret && nextExpiration > DateTime.Today)
            {
                LicenseManager.ExtendExpiration(nextExpiration);
                Util.ShowInfoTopMost(Strings.Main_shwTitle, Strings.Validacion_p4);
                Activated = true;
                Close();
                return;
            }
            Util.ShowWarningTopMost(Strings.Main_shwTitle, Strings.Validacion_p5);
        }

        private void OpenEmail(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo(e.Uri.ToString()));
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Opens in the Desktop folder; cancelling writes nothing.
        /// </summary>
        private void SaveMachineIdCopy()
        {
            var sfd = new SaveFileDialog();
            sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            sfd.Filter = Strings.Validation_Dlg;
            if (sfd.ShowDialog(this).Value)
                using (var w = File.CreateText(sfd.FileName))
                    w.WriteLine(LicenseManager.BuildLicenseReport());
        }

        private void btnArchivo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveMachineIdCopy();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        #endregion
    }
}
