/*
 * Shows the sales from OrquestadorMELI.ObtenerVentas in a grid, for one seller when built with a
 * seller id and otherwise for all, and lets each order be moved to a branch. On load it first
 * makes sure a valid token exists, opening MELILogin if not. It then fills the header and caches
 * the branch list with a placeholder first entry. Changing a row's branch combo asks for
 * confirmation, transfers the order and reloads the grid. Closing is always requested from the
 * host by raising DebeCerrar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Library;
using BaseLibrary;
using BaseLibrary.MELI;
using ElleVex.Modelo;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for MELIVentas.xaml
    /// </summary>
    public partial class MELIVentas : UserControl, Wpf.Library.IPopupChild, Wpf.Library.IPopupChildClose
    {
        OrquestadorMELI oMELI = new OrquestadorMELI();
        #region Eventos

        public event EventHandler<GenericEventArgs<Boolean>> DebeCerrar;

        #endregion Eventos

        #region Constructor

        public MELIVentas()
        {
            InitializeComponent();
            Loaded += MELIVentas_Loaded;
        }

        /// <summary>
        /// Null or empty makes Filtrar ask for sales without a seller filter.
        /// </summary>
        string seller_id;
        public MELIVentas(string seller_id)
            : this()
        {
            this.seller_id = seller_id;
        }

        void MELIVentas_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A false result means the popup was asked to close or the token is still invalid,
                // and nothing else is loaded.
                if (!ValidarLogin())
                    return;

                nicknameTextBlock.Text = Cache.MELIUser.nickname;

                userInfoPanel.Visibility = Visibility.Visible;

                var lista = ElleVex.Modelo.Sucursales.ObtenerSucursales();
                // The placeholder sits at index 0 and is enabled, so it can appear as the initial
                // choice. The selection handler ignores ids of zero or less.
                lista.Insert(0, new Sucursal() { NombreSucursal = "(seleccione una sucursal)", Habilitada = true });

                Cache.MELISucursales = lista;

                Filtrar();
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        private void Filtrar()
        {
            // Clearing first makes the grid drop its old rows before the new list is assigned.
            salesDataGrid.ItemsSource = null;

            if (!String.IsNullOrEmpty(seller_id))
                salesDataGrid.ItemsSource = oMELI.ObtenerVentas(seller_id);
            else
                salesDataGrid.ItemsSource = oMELI.ObtenerVentas();
        }

        void cbSucursales_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ComboBox combo = sender as ComboBox;

                int idSucursal = (int)combo.SelectedValue;

                // Ids of zero or less and disabled combos end here without a prompt.
                if ((idSucursal <= 0) || (!combo.IsEnabled))
                    return;

                var sucursal = ((Sucursal)combo.SelectedItem).NombreSucursal;
                string message = String.Format("Desea transferir este pedido hacia {0}?", sucursal);

                if (!Util.ShowQuestion("Confirmar operación", message))
                {
                    return;
                }

                // The order id is not bound to the combo. It is read from the first child of the
                // combo's parent WrapPanel, which must be a Button whose CommandParameter holds
                // the order id as an int. Any other layout throws, and the error is reported by
                // HandleException.
                var wrappedControls = (WrapPanel)combo.Parent;

                var button = ((Button)wrappedControls.Children[0]);

                var orderId = (int)button.CommandParameter;
                oMELI.TransferirItemASucursal(orderId, idSucursal);

                // The grid is rebuilt from ObtenerVentas so the order shows under its new branch.
                Filtrar();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private bool ValidarLogin()
        {
            if (!Cache.IsMELITokenValid())
            {
                var winLogin = new MELILogin(false)
                {
                    Width = Util.PopupMaxWidth,
                    Height = Util.PopupMaxHeight
                };

                winLogin.ShowDialog();

                // Without a DebeCerrar subscriber the method does not return here and falls
                // through to the final token check.
                if (!Cache.IsMELITokenValid() && DebeCerrar != null)
                {
                    DebeCerrar.Invoke(this, new GenericEventArgs<bool>(true));
                    return false;
                }
            }

            return Cache.IsMELITokenValid();
        }

        void LinkCambiarUsuario(object sender, MouseButtonEventArgs e)
        {
            Logout();
        }

        private void Logout()
        {
            // The session is cleared before the new login dialog opens. The popup is closed
            // afterwards even if the login dialog failed, since that error is only logged.
            OrquestadorMELI.LogOut();
            //Primero obtener nuevos valores
            try
            {
                var login = new MELILogin(true);
                login.ShowDialog();
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }

            //Luego cerrar el popup actual (esta ventana)
            if (DebeCerrar != null)
                DebeCerrar.Invoke(this, new GenericEventArgs<bool>(true));
        }

        #endregion Constructor
    }
}
