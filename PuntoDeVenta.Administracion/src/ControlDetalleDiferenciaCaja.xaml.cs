/*
 * Shows a list of cash-box differences in a popup grid. The constructor binds the given list
 * directly as the grid's items.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;

using Wpf.Library;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;

namespace PuntoDeVenta
{
	/// <summary>
	/// Lógica de interacción para ControlDetalleDiferenciaCaja.xaml
	/// </summary>
	public partial class ControlDetalleDiferenciaCaja : UserControl, IPopupChild
	{
		public ControlDetalleDiferenciaCaja(List<DiferenciaCajaVO> diferencias)
		{
			try
			{
				InitializeComponent();

				this.detailGrid.ItemsSource = diferencias;
			}
			catch (Exception ex)
			{
				// Any failure while loading the layout or binding goes to the shared exception
				// handler.
				Util.HandleException(ex);
			}
		}
	}
}
