/*
 * Shows the products of one order in a popup grid. The constructor creates the order orchestrator,
 * then loads the order by id and binds its products.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Modelo;
using ElleVex.Modelo.Entities;

using Wpf.Library;

namespace PuntoDeVenta
{
	public partial class ControlDetallePedido : UserControl, IPopupChild, IPopupChildClose
	{

		private OrquestadorPedidos orquestadorPedidos;
		public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

		public ControlDetallePedido(int idPedido)
		{
			try
			{
				this.InitializeComponent();

				// Created before ArmarPedido, which depends on it.
				this.orquestadorPedidos = new OrquestadorPedidos();

				this.ArmarPedido(idPedido);
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void ArmarPedido(int idPedido)
		{
			// Loads the order first and queries its products by the id it returns.
			Pedido pedido = this.orquestadorPedidos.ObtenerPedidoById(idPedido);
			this.detailGrid.ItemsSource = this.orquestadorPedidos.ObtenerProductosByPedido(pedido.id);
		}
	}
}
