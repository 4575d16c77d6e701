/*
 * Lists invoices with their discounts in a grid and shows the sum of all discounts as currency in
 * the current culture.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ElleVex.Entities.ValueObjects;
using Wpf.Library;
using System.Collections.Generic;

namespace PuntoDeVenta
{
	public sealed partial class ControlFacturasDescuentos : IPopupChild
	{
		public ControlFacturasDescuentos(List<FacturaVO> descuentos)
		{
			InitializeComponent();
			try
			{
				DgFacturasDescuentos.ItemsSource =  descuentos;

				// An empty list sums to 0; a null list throws here and the error goes to
				// Util.HandleException.
				decimal total = descuentos.Sum(p => p.descuento);
				TotalText.Text = total.ToString("C");

			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}
	}
}
