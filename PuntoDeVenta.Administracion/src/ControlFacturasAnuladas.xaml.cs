/*
 * Shows the given list of cancelled invoices in a grid, bound directly as the grid's items source.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ElleVex.Entities;
using Wpf.Library;

namespace PuntoDeVenta
{
	public sealed partial class ControlFacturasAnuladas : IPopupChild
	{
		public ControlFacturasAnuladas(List<FacturaAnulada> facturasAnuladas)
		{
			InitializeComponent();
			CancelledGrid.ItemsSource = facturasAnuladas;
		}
	}
}
