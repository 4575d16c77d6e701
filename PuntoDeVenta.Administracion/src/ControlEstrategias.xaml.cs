/*
 * Shows supervisors two stock strategy lists: products without recent sales, and products whose
 * stock needs reordering. RefrescarDetalles fills both panels through OrquestadorEstrategias, and
 * the refresh button calls it again. Each reorder entry is a link; clicking it, or the reorder
 * button, fetches the reorder list with safety stock and opens it in a modal
 * ControlProductosAReponer popup. The utilizarStockMinimo setting is read from the cache before
 * each reorder query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using PuntoDeVenta.Ioc;
using Wpf.Library;

namespace PuntoDeVenta
{
	public sealed partial class ControlEstrategias : UserControl, IPopupChild
	{
		private OrquestadorProductos orqProd = new OrquestadorProductos();
		private OrquestadorStock orqStock = new OrquestadorStock();
		/// <summary>
		/// The lists in this control are loaded only through this orchestrator.
		/// </summary>
		private OrquestadorEstrategias orqEstrategias = new OrquestadorEstrategias();

		public ControlEstrategias()
		{
			try
			{
				InitializeComponent();

				// Users below Supervisor get the initialized but empty control: no title and no
				// lists.
				if (!Global.EsUsuarioRolOMayor(RolesEnum.Supervisor))
					return;

				TitleLabel.Text = ReportResources.TituloEstrategias;

				RefrescarDetalles();
			}
			catch (Exception exp)
			{
				Util.HandleException(exp);
			}
		}

		private void RefrescarDetalles()
		{
			MostrarProductosSinVentas();
			MostrarProductosReponerStock();
		}

		private void MostrarProductosReponerStock()
		{
			try
			{
				// A missing or empty setting counts as false; any other text must parse as a
				// boolean, or bool.Parse throws and the catch below handles it.
				var utilizarStockMinimo = !string.IsNullOrEmpty(Cache.Configuraciones.utilizarStockMinimo) && bool.Parse(Cache.Configuraciones.utilizarStockMinimo);

				ResultadoOperacionGenerica<List<Producto>> resultadoOp = orqEstrategias.ObtenerProductosAReponer(utilizarStockMinimo);
				if (!Util.EvaluarResultadoOperacionSinOk(resultadoOp, "Productos a reponer"))
					return;

				// The panel is cleared only after a successful query, so a failed query leaves the
				// previous entries in place.
				ReorderPanel.Children.Clear();

				int i = 1;
				foreach (var item in resultadoOp.Valores)
				{
					// Entries are numbered from 1 in the order returned, and the number and
					// description are shortened together with ShortTo(20) before the stock is
					// appended.
					var txt = string.Format("{0} - Stock: {1}", string.Format("({0}) {1}", i, item.descripcion).ShortTo(20), item.stock.Value.ToString(Formato.Vista.Cantidad));

					var ctrl = new ControlLink(item.descripcion, txt);

					ctrl.ToolTip = string.Format("({0}) '{1}' - Stock: {2}", i, item.descripcion, item.stock.Value.ToString(Formato.Vista.Moneda));
					ctrl.CambiarFamiliaFuente(new FontFamily(Ioc.Init.FontFamilyLetras));
					ctrl.CambiarGrosorFuente(FontWeights.Bold);
					// Clicks go to LinkClickAReponer, which passes the event's Valor on as the
					// description for the popup.
					ctrl.AgregarEventoClick(LinkClickAReponer);

					ReorderPanel.Children.Add(ctrl);
					i++;
				}
			}
			catch (Exception exp)
			{
				Util.HandleException(exp);
			}
		}

		private void LinkClickAReponer(object sender, GenericEventArgs<string> e)
		{
			var utilizarStockMinimo = !string.IsNullOrEmpty(Cache.Configuraciones.utilizarStockMinimo) && bool.Parse(Cache.Configuraciones.utilizarStockMinimo);

			// Queries the list again on each click instead of reusing the rows shown in the panel.
			ResultadoOperacionGenerica<List<ProductoStockSeguridad>> resultadoOp = orqEstrategias.ObtenerProductosAReponerConStock(utilizarStockMinimo);
			if (!Util.EvaluarResultadoOperacionSinOk(resultadoOp, "Productos a reponer"))
				return;

			MostrarProdutosAReponer(resultadoOp.Valores, e.Valor);
		}

		/// <summary>
		/// Muestra los productos sin ventas recientes
		/// </summary>
		private void MostrarProductosSinVentas()
		{
			try
			{
				decimal maximoPorDia;
				var resultadoOp = orqEstrategias.ObtenerProductosSinVentas(out maximoPorDia);
				// An ApplicationException result only sets the label to "Error" and leaves the
				// panel untouched; other errors go through the generic evaluation below.
				if (resultadoOp.HuboError && resultadoOp.Excepcion is ApplicationException)
				{
					UnsoldLabel.Text = "Error";
					return;
				}

				if (!Util.EvaluarResultadoOperacionSinOk(resultadoOp, "Productos sin ventas"))
					return;

				UnsoldPanel.Children.Clear();

				int i = 1;
				// Entries are sorted by OrdenDiasSinVenta, highest first, and numbered in that
				// order.
				foreach (var item in resultadoOp.Valores.OrderByDescending(p => p.OrdenDiasSinVenta))
				{
					var tb = new TextBlock { TextWrapping = System.Windows.TextWrapping.Wrap, FontWeight = FontWeights.Bold };

					tb.ToolTip = string.Format("({0}) '{1}' - Días sin venta: {2}", i, item.descripcion, item.DiasSinVenta);
					tb.Text = string.Format("{0} - Días: {1}", string.Format("({0}) {1}", i, item.descripcion).ShortTo(25), item.DiasSinVenta);
					tb.FontFamily = new FontFamily(Ioc.Init.FontFamilyLetras);

					UnsoldPanel.Children.Add(tb);
					i++;
				}

				// Set only after the panel is filled, so the label keeps "Error" or its previous
				// text on failure.
				UnsoldLabel.Text = "Productos no vendidos las últimas 3 semanas";
			}
			catch (Exception exp)
			{
				Util.HandleException(exp);
			}
		}

		private void btnRefrescarProductosSinVentas_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Reloads both lists, not only the unsold products one.
				RefrescarDetalles();
			}
			catch (Exception exp)
			{
				Util.HandleException(exp);
			}
		}

		private void btnProductosReponer_Click(object sender, RoutedEventArgs e)
		{
			MostrarProductosReponer();
		}

		/// <summary>
		/// Same query as a link click, but the popup opens without a description.
		/// </summary>
		private void MostrarProductosReponer()
		{
			try
			{
				var utilizarStockMinimo = !string.IsNullOrEmpty(Cache.Configuraciones.utilizarStockMinimo) && bool.Parse(Cache.Configuraciones.utilizarStockMinimo);

				ResultadoOperacionGenerica<List<ProductoStockSeguridad>> resultadoOp = orqEstrategias.ObtenerProductosAReponerConStock(utilizarStockMinimo);
				if (!Util.EvaluarResultadoOperacionSinOk(resultadoOp, "Productos a reponer"))
					return;

				MostrarProdutosAReponer(resultadoOp.Valores);
			}
			catch (Exception exp)
			{
				Util.HandleException(exp);
			}
		}

		private void MostrarProdutosAReponer(List<ProductoStockSeguridad> productos)
		{
			// ShowDialog blocks until the 1000 by 420 popup is closed.
			var ventana = (Window)Util.CrearPopup("Productos a reponer", 1000, 420, new ControlProductosAReponer(productos), false, false);
			ventana.ShowDialog();
		}

		private void MostrarProdutosAReponer(List<ProductoStockSeguridad> productos, string descripcion)
		{
			// Same popup as the overload above, with the clicked link's value passed to
			// ControlProductosAReponer as the description.
			var ventana = (Window)Util.CrearPopup("Productos a reponer", 1000, 420, new ControlProductosAReponer(productos, descripcion), false, false);
			ventana.ShowDialog();
		}
	}
}
