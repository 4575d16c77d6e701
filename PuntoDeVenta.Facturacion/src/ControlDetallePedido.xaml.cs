/*
 * Shows in a popup the products of an order, looked up by id through OrquestadorPedidos. The
 * constructor fetches the order and then loads its products into the grid. Any failure is reported
 * through Util.HandleException instead of being thrown.
 */
using System;
using System.Windows.Controls;
using Wpf.Library;
using ElleVex.Modelo;
using BaseLibrary;

namespace PuntoDeVenta {
    /// <summary>
    /// Interaction logic for ControlDetallePedido.xaml
    /// </summary>
    public partial class ControlDetallePedido : UserControl, IPopupChild, IPopupChildClose {
        private OrquestadorPedidos _OrquestadorPedidos;

        public ControlDetallePedido(int pedidoId)
        {
            try
            {
                this.InitializeComponent();
                this._OrquestadorPedidos = new OrquestadorPedidos();
                this.mostrarDetalles(pedidoId);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        //Muestro el detallle de los productos asociados a un pedido
        private void mostrarDetalles(int pedidoId)
        {
            var pedido = this._OrquestadorPedidos.ObtenerPedidoById(pedidoId);
            // Products are requested with the id of the order that was returned, not with the id
            // that was passed in.
            this.DataGridProductos.ItemsSource = this._OrquestadorPedidos.ObtenerProductosByPedido(pedido.id);
        }

        /// <summary>
        /// Backing delegate for DebeCerrar; nothing in this control raises it.
        /// </summary>
        private EventHandler<GenericEventArgs<bool>> _DebeCerrar;
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar
        {
            add { _DebeCerrar += value; }
            remove { _DebeCerrar -= value; }
        }
    }
}
