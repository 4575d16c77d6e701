/*
 * A WPF administration panel that first decides which of its buttons to show and then opens one
 * modal popup per button. The constructor reads cached configuration flags and the current user's
 * role to set each button's visibility, and a later rule can override an earlier one. Each click
 * handler builds an administration control, wraps it in a popup sized from Util's limits or fixed
 * numbers, and calls ShowDialog. Errors from the dialog are caught and passed to
 * Util.HandleException. Some handlers stop early in demo mode, and some show a branch notice
 * before opening. Three read-only properties serve bindings through the buttons panel's
 * DataContext.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

using ElleVex.Entities;
using ElleVex.Modelo;

using Wpf.Library;
using System.Windows.Threading;
using BaseLibrary;
using ElleVex.Modelo.BE;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlPanelAdministracion.xaml
    /// </summary>
    public sealed partial class ControlPanelAdministracion : UserControl
    {
        public ControlPanelAdministracion()
        {
            InitializeComponent();

            // Binding the buttons panel to this control lets its XAML read EsIndumentaria,
            // EsModuloPedidoDisponible and MELIHabilitado; the rest of the control keeps its
            // inherited DataContext.
            this.ButtonsPanel.DataContext = this;

            // The setting is stored as a string, so an empty or null value collapses the button
            // before parsing. A non-empty value must be "true" or "false", in any letter case; for
            // example "1" makes bool.Parse throw a FormatException out of the constructor.
            RemitosButton.Visibility = !string.IsNullOrEmpty(Cache.Configuraciones.verRemito) && bool.Parse(Cache.Configuraciones.verRemito) ? Visibility.Visible : Visibility.Collapsed;
            ChecksButton.Visibility = Cache.EsModuloChequesDisponible ? Visibility.Visible : Visibility.Collapsed;

            // Price-lock mode hides seller and price-list management from every user who is not in
            // the owner role. These buttons are Collapsed here, but the cashier rule below can
            // still switch them to Hidden.
            if (Cache.Configuraciones.BloqueoPreciosNoAdmin && !Global.EsUsuarioRol(RolesEnum.Duenio))
            {
                SellersButton.Visibility = Visibility.Collapsed;
                PriceListsButton.Visibility = Visibility.Collapsed;
            }
            if (Cache.Configuraciones.ExportarBejerman)
            {
                BejermanButton.Visibility = Visibility.Visible;
            }
            else
            {
                BejermanButton.Visibility = Visibility.Collapsed;
            }

            // This runs after the price-lock rule, so for a cashier it turns those two buttons
            // into Hidden. Hidden keeps the panel layout space that Collapsed would free.
            if (Global.EsUsuarioRol(RolesEnum.Cajero))
            {
                PriceListsButton.Visibility = Visibility.Hidden;
                SellersButton.Visibility = Visibility.Hidden;
            }
            // Only the true case is set here; when the flag is false the button keeps whatever
            // visibility the XAML gives it, and the franchise rule below may still hide it.
            if (Cache.Configuraciones.TransferenciasEnTransito)
            {
                TransfersButton.Visibility = Visibility.Visible;
            }
            // The paint-shop flag picks which attribute button can appear, and the other is always
            // hidden. In both branches the chosen button shows only when the cache reports the
            // clothing mode; for example, paint shop with clothing false hides both buttons.
            if (Cache.Configuraciones.Pintureria)
            {
                PaintAttributesButton.Visibility = Cache.EsIndumentaria ? Visibility.Visible : Visibility.Hidden;
                ClothingAttributesButton.Visibility = Visibility.Hidden;
            }
            else
            {
                ClothingAttributesButton.Visibility = Cache.EsIndumentaria ? Visibility.Visible : Visibility.Hidden;
                PaintAttributesButton.Visibility = Visibility.Hidden;
            }

            // This block runs last, so it overrides every earlier decision for the buttons it
            // lists, including ones set Visible above. Buttons not listed keep their earlier
            // state, such as SellersButton and the attribute button for paint shops.
            if (Cache.Configuraciones.DuenioFranquiciaOcultar)
            {
                SearchProductsButton.Visibility = Visibility.Hidden;
                ClothingAttributesButton.Visibility = Visibility.Hidden;
                PriceListsButton.Visibility = Visibility.Hidden;
                RemitosButton.Visibility = Visibility.Hidden;
                ChecksButton.Visibility = Visibility.Hidden;
                StockButton.Visibility = Visibility.Hidden;
                CategoriesButton.Visibility = Visibility.Hidden;
                BackupButton.Visibility = Visibility.Hidden;
                VouchersButton.Visibility = Visibility.Hidden;
                CustomersButton.Visibility = Visibility.Hidden;
                SuppliersButton.Visibility = Visibility.Hidden;
                PurchasesButton.Visibility = Visibility.Hidden;
                ValidationButton.Visibility = Visibility.Hidden;
                AccountsButton.Visibility = Visibility.Hidden;
                MigrationButton.Visibility = Visibility.Hidden;
                MeliListingsButton.Visibility = Visibility.Hidden;
                PreviousInvoicesButton.Visibility = Visibility.Hidden;
                BejermanButton.Visibility = Visibility.Hidden;
                WebButton.Visibility = Visibility.Hidden;
                TransfersButton.Visibility = Visibility.Hidden;
                OrdersButton.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// With null returned, WPF creates no automation peer for this control, so UI Automation
        /// clients do not see it as an element.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer() { return null; }

        /// <summary>
        /// Bound from XAML through the DataContext set in the constructor; it reads the cache value
        /// each time.
        /// </summary>
        public bool EsIndumentaria
        {
            get { return Cache.EsIndumentaria; }
        }

        /// <summary>
        /// This property always returns true, so any binding to it always sees the order module as
        /// available.
        /// </summary>
        public bool EsModuloPedidoDisponible
        {
            get { return true; }
        }

        public bool MELIHabilitado
        {
            // Both configuration flags must be true; if either is false, bindings see false.
            get { return Cache.Configuraciones.MELIHabilitado && Cache.Configuraciones.UsaMELI; }
        }

        private void btnBuscarProductos_click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each handler in this panel follows the same pattern: it builds a new control and
                // shows it modally, and any exception from creating or showing it goes to
                // Util.HandleException instead of escaping the click event.
                Util.CrearPopup("Buscar Productos", Util.PopupMaxWidth, Util.PopupMaxHeight, new ControlBuscadorProductos(), false, false).ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnStockProducto_click(object sender, RoutedEventArgs e)
        {
            try
            {
                Util.CrearPopup("Buscar Stock", Util.PopupMaxWidth, Util.PopupMaxHeight, new ControlStock(), false, true).ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnCajaGrande_click(object sender, RoutedEventArgs e)
        {
            try
            {
                // When branches are enabled and the current branch differs from the one in use,
                // the user only gets a notice. Execution then continues, so the cash-box popup
                // still opens.
                if (ElleVex.Modelo.Sucursales.Habilitado && ElleVex.Modelo.Sucursales.ObtenerSucursalActual() != ElleVex.Modelo.Sucursales.ObtenerSucursalEnUso())
                {
                    Util.ShowInfo(S.Avisos.ATENCION, S.Avisos.TIENE_QUE_ESTAR_EN_SU_NEGOCIO(Environment.NewLine));
                }

                ControlCajaGrande cajaGrande = new ControlCajaGrande();
                // Whenever the cash box reports a balance change, its movement list is reloaded,
                // which keeps the list in step with the new balance while the dialog is open.
                cajaGrande.AddBalanceChanged((s, a) => cajaGrande.LoadMovements());
                Util.CrearPopup("Caja Grande", Util.PopupMaxWidth, Util.PopupMaxHeight, cajaGrande, false, false).ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnInformes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The reports window uses the white popup variant, made 100 units narrower and 50
                // units shorter than the standard maximum size.
                Util.CrearWhitePopup(S.Informes.INFORMES, Util.PopupMaxWidth - 100, Util.PopupMaxHeight - 50, new ControlInformes()).ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnFacturasAnteriores_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Util.CrearPopup("Ultima/s Factura/s", Util.PopupMaxWidth, Util.PopupMaxHeight, new ControlFacturasAnteriores(), false, false).ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnEditorCategorias_click(object sender, RoutedEventArgs e)
        {
            try
            {
                Popup window = new Popup();
                bool esIndumentaria;
                // This reads the raw string setting, not Cache.EsIndumentaria. A null, empty or
                // unparseable value counts as false. For example, "True" parses to true and opens
                // the 800-wide clothing editor; "yes" fails TryParse and opens the 700 by 460
                // editor.
                if (bool.TryParse(Cache.Configuraciones.indumentaria, out esIndumentaria) && esIndumentaria)
                {
                    // The Popup created above is replaced in both branches, so the dialog shown is
                    // always one from Util.CrearPopup.
                    window = Util.CrearPopup("Editor Categorias", 800, Util.PopupMaxHeight, new ControlEditorCategoriasIndumentaria(), false, false);
                }
                else
                {
                    window = Util.CrearPopup("Editor Categorias", 700, 460, new ControlEditorCategorias(), false, false);
                }
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnNuevaActualizacion_click(object sender, RoutedEventArgs e)
        {
            try
            {
                // In demo mode the user gets a warning and the method returns before any license
                // data is read.
                if (BaseUtil.EsDemo)
                {
                    Util.ShowWarning("Atención", "Esta opción no esta disponible en la versión Demo");
                    return;
                }
                // The validation window receives one string joined from three parts: the machine
                // key, a string from the string table and the license data, in that order.
                Validacion wna = new Validacion(global::LicenseManager.ReadDecryptedMachineKey() + global::StringTable.Lookup(-210775733) + global::LicenseManager.ReadLicenseData());
                wna.ShowDialog();
                // The layout is refreshed after the modal window closes, since validation may have
                // changed what the panel should show.
                this.UpdateLayout();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnClientes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // As with the cash box, this branch check only informs the user, and the customers
                // popup opens afterwards either way.
                if (ElleVex.Modelo.Sucursales.Habilitado && ElleVex.Modelo.Sucursales.ObtenerSucursalActual() != ElleVex.Modelo.Sucursales.ObtenerSucursalEnUso())
                {
                    Util.ShowInfo("Clientes", "Tiene que estar en su Negocio principal para poder administrar los Clientes" + Environment.NewLine + "Financial One - Contáctenos!");
                }
                Util.CrearPopup("Clientes", Util.PopupMaxWidth, Util.PopupMaxHeight, new ControlClientes(), false, false).ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnVendedores_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ElleVex.Modelo.Sucursales.Habilitado && ElleVex.Modelo.Sucursales.ObtenerSucursalActual() != ElleVex.Modelo.Sucursales.ObtenerSucursalEnUso())
                {
                    Util.ShowInfo("VENDEDORES", "Tiene que estar en su Negocio principal para poder administrar los Vendedores" + Environment.NewLine + "Financial One - Contáctenos!");
                }
                // The sellers control is given false and the seller column of the sales grid as
                // its constructor arguments.
                Util.CrearPopup("VENDEDORES", Util.PopupMaxWidth, Util.PopupMaxHeight, new ControlVendedores(false, DColumnasGrillaVentas.Vendedor), false, false).ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnListasPrecios_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The notice does not block access; the price-list popup opens at a fixed 650 by
                // 490 size after it.
                if (ElleVex.Modelo.Sucursales.Habilitado && ElleVex.Modelo.Sucursales.ObtenerSucursalActual() != ElleVex.Modelo.Sucursales.ObtenerSucursalEnUso())
                {
                    Util.ShowInfo("Listas Precios", "Tiene que estar en su Negocio principal para poder administrar las Listas de Precios" + Environment.NewLine + "Financial One - Contáctenos!");
                }
                Util.CrearPopup("Listas Precios", 650, 490, new ControlListasPrecios(), false, false).ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnProveedores_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ControlProveedores control = new ControlProveedores();
                // A null listener is registered before the popup is created, so no caller callback
                // is attached here.
                control.AddPopupCloseListener(null);
                Util.CrearPopup("Proveedores", Util.PopupMaxWidth, Util.PopupMaxHeight, control, false, false).ShowDialog(); 
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnCompras_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Popup popup = new Popup();
                bool esIndumentaria;
                // All three conditions must hold to get the clothing purchase screen. The clothing
                // setting must parse to true, RFID must be off, and the previous-screen option
                // must be off. For example, clothing "true" with RFID on falls to the generic
                // ControlCompras.
                if (bool.TryParse(Cache.Configuraciones.indumentaria, out esIndumentaria) && esIndumentaria
                    && !Cache.Configuraciones.UtilizarRFID && !Cache.Configuraciones.PantallaComprasAnterior)
                {
                    // Both purchase variants pass true as the last popup argument, as do the stock
                    // and vouchers popups, while most other popups here pass false.
                    popup = Util.CrearPopup("COMPRAS", Util.PopupMaxWidth, Util.PopupMaxHeight, new ControlComprasIndumentaria(), false, true);
                }
                else
                {
                    popup = Util.CrearPopup("COMPRAS", Util.PopupMaxWidth, Util.PopupMaxHeight, new ControlCompras(), false, true);
                }
                popup.ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnComprobantes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Util.CrearPopup("COMPROBANTES", Util.PopupMaxWidth, Util.PopupMaxHeight, new ControlComprobantes(), false, true).ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnBackup_click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The branch notice is informational; the backup question is still asked after it.
                if (ElleVex.Modelo.Sucursales.Habilitado && ElleVex.Modelo.Sucursales.ObtenerSucursalActual() != ElleVex.Modelo.Sucursales.ObtenerSucursalEnUso())
                {
                    Util.ShowInfo(S.Informes.BACKUPS, "Tiene que estar en su Negocio principal para poder administrar los backups (respaldo automático)" + Environment.NewLine + "Financial One - Contáctenos!");
                }
                // A backup only runs when the user confirms. The splash window is modal, so this
                // handler waits until it closes.
                if (Util.ShowQuestion(S.Informes.BACKUPS, "¿Desea hacer un nuevo Backup?"))
                {
                    new SplashBackup().ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnImportarDatosExcel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The title key depends on the paint-shop flag, while the same control is opened
                // with false in both cases, in a 500-wide popup.
                Util.CrearPopup(Cache.Configuraciones.Pintureria ? "ModificarStockPorCatalogo_Pintureria_Titulo" : "ModificarStockPorCatalogo", 500, Util.PopupMaxHeight, new ControlTallesColoresMateriales(false), false, false).ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnEditorCuentasCtaCte_click(object sender, RoutedEventArgs e)
        {
            try
            {
                Util.CrearPopup("EDITOR DE CUENTAS", 680, 520, new ControlEditorCuentas(), false, false).ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void MigracionProductos(object sender, RoutedEventArgs e)
        {
            try
            {
                // Product migration is refused in demo mode with a warning, before any control is
                // created.
                if (BaseUtil.EsDemo)
                {
                    Util.ShowWarning("Atención", "Esta opción no esta disponible en la versión Demo");
                    return;
                }

                Popup popup = null;

                ControlMigracionProductosPaso1 migracionProductosPaso1 = new ControlMigracionProductosPaso1();
                // The first-step control's DebeCerrar event is wired to btnStockSucursales_click
                // before the popup opens, so the handler is attached for the whole dialog.
                migracionProductosPaso1.DebeCerrar += btnStockSucursales_click;

                // The clothing mode needs the larger 740 by 600 popup; otherwise the same
                // first-step control fits in 480 by 320.
                if (Cache.EsIndumentaria)
                {
                    popup = Util.CrearPopup("Migración de productos", 740, 600, migracionProductosPaso1, false, false);
                }
                else
                {
                    popup = Util.CrearPopup("Migración de productos", 480, 320, migracionProductosPaso1, false, false);
                }
                popup.ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }

        }

        private void btnRemitos_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only reachable when the constructor made RemitosButton visible, which needs the
                // parsed configuration value to be true and the franchise flag to be off.
                Util.CrearPopup("Remitos", Util.PopupMaxWidth, Util.PopupMaxHeight, new ControlRemitos(), false, false).ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnMELIPublicaciones_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The listings popup is refused in demo mode with a warning, before any control is
                // created.
                if (BaseUtil.EsDemo)
                {
                    Util.ShowWarning("Atención", "Esta opción no esta disponible en la versión Demo");
                    return;
                }

                Util.CrearPopup("MercadolibrePublicaciones", Util.PopupMaxWidth, Util.PopupMaxHeight, new MELIPublicaciones(), false, false).ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnStockSucursales_click(Object sender, GenericEventArgs<bool> b)
        {

        }

        private void btnCheques_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The constructor shows this button only when the cache reports the checks module
                // as available and the franchise flag is off.
                Util.CrearPopup("Cheques", Util.PopupMaxWidth, Util.PopupMaxHeight, new ControlCheques(), false, false).ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnPedidos_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Util.CrearPopup("Pedidos", Util.PopupMaxWidth, Util.PopupMaxHeight, new ControlPedidos(), false, false).ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnExportarBejerman_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The constructor shows this export button only when its configuration flag is set
                // and the franchise flag is off. The popup has a fixed 600 by 600 size.
                Util.CrearPopup("Exportar Bejerman TXT", 600, 600, new ControlBejerman(), false, false).ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnConfiguracionWeb_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Although the handler is named for web configuration, it opens the product
                // promotions control in a fixed 600 by 600 popup.
                Util.CrearPopup("Promociones Productos", 600, 600, new ControlPromociones(), false, false).ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnTransferenciasEnTransito_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reachable only when the in-transit transfers flag made the button visible and
                // the franchise flag did not hide it afterwards.
                Util.CrearPopup("Transferencias en Tránsito de Stock", 800, 600, new ControlTransferenciasEnTransito(), false, false).ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnWebControl_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The web control opens in a fixed 800 by 600 popup instead of the standard
                // maximum size. WebButton is among the buttons that the franchise flag hides.
                Util.CrearPopup("Web Control", 800, 600, new ControlWeb(), false, false).ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
    }
}
