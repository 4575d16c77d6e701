/*
 * Builds a settings panel that first creates its visual tree, loads options and configuration, and
 * then hides or disables elements according to flags in Cache.Configuraciones. When the
 * branch-controls setting in Sucursales is on, it shows a tab that reports three things: whether
 * the local branch folder holds a sucursal.txt file, whether two named processes are running, and
 * one line per branch with address and port text read from files in that branch's folder.
 * Listeners for configuration changes are added and removed through a lock-free compare-and-swap
 * loop on a delegate field. Errors while reading branch data are logged through BaseUtil instead
 * of being shown to the user.
 */
using ElleVex.Entities.ValueObjects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ElleVex.Modelo;
using ElleVex.Entities;
using System.Threading;
using System.Windows.Threading;
using BaseLibrary;
using System.Windows.Media;
using Wpf.Library;

namespace PuntoDeVenta
{
    public sealed partial class ControlConfiguracionesGeneral : UserControl, System.Windows.Markup.IComponentConnector, IPopupChild, IPopupChildClose
    {
        private OrquestadorParametros parametersOrchestrator;
        private List<ItemConfiguracionVO> configurationItems;
        /// <summary>
        /// Multicast delegate for configuration-change listeners; it is written only through the
        /// compare-and-swap loops below, so concurrent add and remove calls cannot overwrite each
        /// other's updates.
        /// </summary>
        private EventHandler<GenericEventArgs<bool>> configurationChanged;
        private EventHandler<GenericEventArgs<bool>> secondaryChanged;

        internal Button ApplyButton;
        internal TabControl SettingsTabs;
        internal TabItem GeneralTab;
        internal Grid GeneralGrid;
        internal ComboBox BackupComboBox;
        internal CheckBox AutoBackupCheck;
        internal DecimalTextBox MaxDiscountTextBox;
        internal DecimalTextBox MinDiscountTextBox;
        internal CheckBox AllowNegativeStockCheck;
        internal CheckBox PrintTicketCheck;
        internal CheckBox ShowPricesCheck;
        internal CheckBox RoundPricesCheck;
        internal CheckBox EnableSoundCheck;
        internal ComboBox DefaultCurrencyCombo;
        internal ComboBox DefaultTaxCombo;
        internal ComboBox PaperSizeCombo;
        internal ComboBox PrinterCombo;
        internal CheckBox ShowLogoCheck;
        internal CheckBox ShowFooterCheck;
        internal TextBox FooterTextBox;
        internal CheckBox ShowDateCheck;
        internal ComboBox DateFormatCombo;
        internal Button ResetDefaultsButton;
        internal CheckBox UseBarcodeCheck;
        internal Button RestoreButton;
        internal CheckBox ConfirmDeleteCheck;
        internal CheckBox ShowStockCheck;
        internal CheckBox ShowCategoryCheck;
        internal TextBox PrefixTextBox;
        internal CheckBox RequireCustomerCheck;
        internal CheckBox PrintCopyCheck;
        internal TextBox SuffixTextBox;
        internal TextBox CompanyNameTextBox;
        internal CheckBox ShowAddressCheck;
        internal TextBox PhoneTextBox;
        internal CheckBox ShowPhoneCheck;
        internal ComboBox LanguageCombo;
        internal ComboBox ThemeCombo;
        internal TabItem SalesTab;
        internal Grid SalesGrid;
        internal RadioButton CashPaymentRadio;
        internal RadioButton CardPaymentRadio;
        internal TextBox ReceiptHeaderTextBox;
        internal CheckBox EnableInvoiceCheck;
        internal ComboBox InvoiceTypeCombo;
        internal Button ExportButton;
        internal ComboBox SellerCombo;
        internal ComboBox StoreCombo;
        internal TextBlock StatusTextBlock;
        internal ComboBox WarehouseCombo;
        internal ComboBox CashierCombo;
        internal TextBlock LimitTextBlock;
        internal ComboBox PriceListCombo;
        internal CheckBox ShowDiscountCheck;
        internal CheckBox ShowTaxCheck;
        internal ComboBox ScaleCombo;
        internal ComboBox UnitCombo;
        internal CheckBox EnableScannerCheck;
        internal Slider VolumeSlider;
        internal Button TestPrintButton;
        internal CheckBox AutoCutCheck;
        internal TabItem NotificationsTab;
        internal Button SendTestEmailButton;
        internal ComboBox SmtpCombo;
        internal Button ChangePasswordButton;
        internal Button BackupNowButton;
        internal CheckBox AutoUpdateCheck;

        private bool isInitialized;
        private bool showAlertsFlag = true;
        private bool printOnSaleFlag = true;
        private bool stockAlertsFlag = true;
        private bool priceRoundingFlag = true;
        private bool meliEnabledFlag = true;
        private bool receiptEmailFlag = true;
        private bool invoiceAutoFlag = true;
        private string selectedBranchFolder = string.Empty;

        /// <summary>
        /// InitializeComponent has to run first because every later step reads or changes the named
        /// elements it creates; the remaining steps then adjust those elements from cached
        /// configuration flags.
        /// </summary>
        public ControlConfiguracionesGeneral()
        {
            InitializeComponent();
            InitializeOptions();
            LoadConfiguration();

            if (!Cache.Configuraciones.MELIHabilitado)
            {
                ApplyTaxCheck.Visibility = Visibility.Collapsed;
            }

            LoadBranchSettings();

            // With extended security on, editing of the payment type, tax rate, total rounding and
            // receipt footer is blocked, and the build text and link list are hidden; LinksPanel
            // is the panel LoadBranches fills, so the branch lines are hidden too.
            if (Cache.Configuraciones.UsaSeguridadExtendida)
            {
                PaymentTypeCombo.IsEnabled = false;
                TaxRateTextBox.IsEnabled = false;
                RoundTotalCheck.IsEnabled = false;
                BuildTextBlock.Visibility = System.Windows.Visibility.Collapsed;
                LinksPanel.Visibility = System.Windows.Visibility.Collapsed;
                ReceiptFooterTextBox.IsEnabled = false;
            }

            if (Cache.Configuraciones.OcultarContacto)
            {
                ContactPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Reads the current delegate, builds a combined copy and swaps it in only if the field
        /// still holds the value read. If another thread changed it in between, CompareExchange
        /// returns that newer value and the loop retries with it. Adding the same handler twice
        /// registers it twice.
        /// </summary>
        public void AddConfigurationChangedHandler(EventHandler<GenericEventArgs<bool>> handler)
        {
            EventHandler<GenericEventArgs<bool>> actual = this.configurationChanged;
            EventHandler<GenericEventArgs<bool>> esperado;
            do
            {
                esperado = actual;
                EventHandler<GenericEventArgs<bool>> nuevo = (EventHandler<GenericEventArgs<bool>>)Delegate.Combine(esperado, handler);
                actual = Interlocked.CompareExchange<EventHandler<GenericEventArgs<bool>>>(ref this.configurationChanged, nuevo, esperado);
            }
            while ((object)actual != esperado);
        }

        /// <summary>
        /// Uses the same retry loop as the add method; Delegate.Remove drops the last occurrence of
        /// the handler and returns the list unchanged when the handler isn't in it, so removing an
        /// unknown handler leaves the field as it was.
        /// </summary>
        public void RemoveConfigurationChangedHandler(EventHandler<GenericEventArgs<bool>> handler)
        {
            EventHandler<GenericEventArgs<bool>> actual = this.configurationChanged;
            EventHandler<GenericEventArgs<bool>> esperado;
            do
            {
                esperado = actual;
                EventHandler<GenericEventArgs<bool>> nuevo = (EventHandler<GenericEventArgs<bool>>)Delegate.Remove(esperado, handler);
                actual = Interlocked.CompareExchange<EventHandler<GenericEventArgs<bool>>>(ref this.configurationChanged, nuevo, esperado);
            }
            while ((object)actual != esperado);
        }

        /// <summary>
        /// An exception from any step is logged and swallowed, so the control still opens, but it
        /// stops the steps after it; for example, a throw in RefreshProcessStatus means
        /// LoadBranches never runs.
        /// </summary>
        private void LoadBranchSettings()
        {
            try
            {
                if (ElleVex.Modelo.Sucursales.MostrarControlesSucursales)
                {
                    AboutTab.Visibility = System.Windows.Visibility.Visible;
                    RefreshProcessStatus();
                    LoadBranches();
                }
                else
                {
                    AboutTab.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        private void LoadBranches()
        {
            // The branch folder is <dropbox>\ElleVex\<nroSucursal>. For example, dropbox
            // "D:\Box" and nroSucursal "3" give "D:\Box\ElleVex\3". A null part makes
            // Path.Combine throw, which the caller logs, and the branch list is then skipped.
            string carpetaSucursal = Path.Combine(Cache.Configuraciones.dropbox, ElleVex.Modelo.Sucursales.CarpetaSucursales, Cache.Configuraciones.nroSucursal);
            // The status turns green only when both the folder and its sucursal.txt exist; if
            // either is missing, the text turns red and names the path that was checked.
            if (Directory.Exists(carpetaSucursal) && HasBranchConfiguration(carpetaSucursal))
            {
                CopyrightTextBlock.Foreground = new SolidColorBrush(Colors.DarkGreen);
                CopyrightTextBlock.Text = "Config Sucursal OK";
            }
            else
            {
                CopyrightTextBlock.Foreground = new SolidColorBrush(Colors.Red);
                CopyrightTextBlock.Text = string.Format("Error al Buscar el inicio de sistema que monitorea la sucursal: {0}.", carpetaSucursal);
            }

            // Each branch has its own try block, so one unreadable folder only logs an error and
            // the remaining branches are still listed.
            foreach (Sucursal sucursal in ElleVex.Modelo.Sucursales.ObtenerSucursales())
            {
                try
                {
                    string archivoIpv4 = Path.Combine(sucursal.Carpeta, "ipv4.txt");
                    string archivoIpv6 = Path.Combine(sucursal.Carpeta, "ipv6.txt");
                    string archivoPuerto = Path.Combine(sucursal.Carpeta, "puerto.txt");
                    // These defaults appear when a file is absent; file contents are used exactly
                    // as read, including any trailing newline.
                    string ipv4 = "sin ip";
                    string ipv6 = string.Empty;
                    string puerto = "sin puerto";
                    if (File.Exists(archivoIpv4))
                    {
                        ipv4 = File.ReadAllText(archivoIpv4);
                    }

                    if (File.Exists(archivoIpv6))
                    {
                        ipv6 = "IPv6: " + File.ReadAllText(archivoIpv6);
                    }

                    if (File.Exists(archivoPuerto))
                    {
                        puerto = File.ReadAllText(archivoPuerto);
                    }

                    // Each line shows the branch name, IPv4 text and port. Nothing here clears
                    // LinksPanel first, so a second call would append a second set of lines.
                    LinksPanel.Children.Add(new TextBlock
                    {
                        Text = $"Sucursal: {sucursal.NombreSucursal}    |    IPv4: {ipv4}    |    PORT: {puerto}"
                    });
                }
                catch (Exception ex)
                {
                    BaseUtil.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Returns true only when sucursal.txt exists directly inside the given folder; the file's
        /// contents are never read.
        /// </summary>
        private bool HasBranchConfiguration(string path)
        {
            return File.Exists(Path.Combine(path, "sucursal.txt"));
        }

        /// <summary>
        /// Two separate process-name checks drive two status texts. With no process named
        /// ccpd_nativo, the license notice becomes visible and the version text turns red;
        /// otherwise the notice is hidden but keeps its layout space, and the text turns green.
        /// IsMeliRunning sets the support text in the same way.
        /// </summary>
        private void RefreshProcessStatus()
        {
            if (Process.GetProcessesByName("ccpd_nativo").Length == 0)
            {
                LicenseTextBlock.Visibility = System.Windows.Visibility.Visible;
                VersionTextBlock.Foreground = new SolidColorBrush(Colors.Red);
                VersionTextBlock.Text = "Tienes que abrir tu Dropbox.";
            }
            else
            {
                LicenseTextBlock.Visibility = Visibility.Hidden;
                VersionTextBlock.Foreground = new SolidColorBrush(Colors.DarkGreen);
                VersionTextBlock.Text = "Dropbox abierto.";
            }

            if (IsMeliRunning())
            {
                SupportTextBlock.Text = "Dropbox abierto.";
                SupportTextBlock.Foreground = new SolidColorBrush(Colors.DarkGreen);
            }
            else
            {
                SupportTextBlock.Text = "Tienes que abrir tu Dropbox.";
                SupportTextBlock.Foreground = new SolidColorBrush(Colors.Red);
            }
        }

        /// <summary>
        /// Handles a hyperlink navigation: it opens a fixed folder in the file explorer, then
        /// blocks the calling thread for five seconds before re-checking process status, so a
        /// process started in that time shows up as running.
        /// </summary>
        private void OpenMeliLink(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            try
            {
                Process.Start("explorer.exe", @"C:\Users\usuario\Dropbox (Empresa)\PDV_Configurador\PDV_Configurador\bin\Release");
                Thread.Sleep(5000);
                RefreshProcessStatus();
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Returns true when at least one process named ccsd_nativo exists; this name differs from
        /// the one RefreshProcessStatus checks directly.
        /// </summary>
        private bool IsMeliRunning()
        {
            return Process.GetProcessesByName("ccsd_nativo").Length != 0;
        }
    }
}
