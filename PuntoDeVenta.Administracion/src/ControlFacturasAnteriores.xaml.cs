/*
 * Searches past sales or purchase invoices in a date range, lists them in one grid, and lets the
 * user view, duplicate or cancel the selected one. Every search goes through Buscar. Buscar picks
 * the sales or purchase query from the radio button and sends any exception to
 * Util.HandleException. Grid rows are Factura or FacturaCompra objects, and each action branches
 * on that type. Duplicating, cancelling, closing a detail popup and toggling the webservice
 * checkbox all end by calling Buscar again, so the grid shows the change.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using BaseLibrary;
using ElleVex.Entities;
using Microsoft.Windows.Controls;
using Wpf.Library;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using ElleVex.Modelo;

namespace PuntoDeVenta
{
	public sealed partial class ControlFacturasAnteriores : IPopupChild
	{
		/// <summary>
		/// Sales-invoice service used for searches; the duplicate and cancel actions create their
		/// own instance.
		/// </summary>
		private readonly OrquestadorFacturacion _orquestadorFacturas = new OrquestadorFacturacion();
		private readonly OrquestadorCompra _orquestadorCompras = new OrquestadorCompra();
		public ControlFacturasAnteriores()
		{
			InitializeComponent();
			// Both dates start at today, so the first search covers only the current day.
			DateFrom.SelectedDate = DateTime.Today;
			DateTo.SelectedDate = DateTime.Today;
			// The action column is shown only when the electronic-invoice setting reads "null" in
			// any letter case.
			if (Cache.Configuraciones.FacturaElectronica.ToLower() == "null")
			{
				ActionColumn.Visibility = Visibility.Visible;
			}
		}

		private void btnBuscar_Click(object sender, RoutedEventArgs e)
		{
			Buscar();
		}

		private void Buscar()
		{
			try
			{
				// When checked, sales invoices are searched; otherwise purchase invoices. If
				// IsChecked has no value, .Value throws, and the catch below handles it like any
				// search failure.
				if (InvoicesRadio.IsChecked.Value)
				{
					BuscarFactura();
					return;
				}
				BuscarFacturaCompra();
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
			
		}

		private void BuscarFactura()
		{
			// The sales search also passes the filter text and leaves the third argument null. If
			// a date picker is cleared, SelectedDate.Value throws, and Buscar catches it.
			ResultadoOperacionGenerica<System.Collections.Generic.List<Factura>> result = _orquestadorFacturas.ObtenerFacturasAnteriores(DateFrom.SelectedDate.Value, DateTo.SelectedDate.Value, null, FilterTextBox.Text);
			// On a failed result the helper reports it and returns false, so the grid keeps its
			// previous rows.
			if (!Util.EvaluarResultadoOperacionSinOk(result, global::StringTable.Lookup(-210768637)))
			{
				return;
			}
			// Clearing ItemsSource first makes the grid rebind even when the service returns the
			// same list instance.
			InvoiceGrid.ItemsSource = null;
			InvoiceGrid.ItemsSource = result.Valores;
		}

		private void BuscarFacturaCompra()
		{
			// The purchase search ignores the filter text and uses only the date range.
			ResultadoOperacionGenerica<System.Collections.Generic.List<FacturaCompra>> result = _orquestadorCompras.ObtenerFacturasCompletas(DateFrom.SelectedDate.Value, DateTo.SelectedDate.Value);
			if (!Util.EvaluarResultadoOperacionSinOk(result, global::StringTable.Lookup(-210768637)))
			{
				return;
			}
			InvoiceGrid.ItemsSource = result.Valores;
		}

		private void Hyperlink_VerFactura(object sender, RoutedEventArgs e)
		{
			try
			{
				// Throwing here routes the message through the catch below to Util.HandleException
				// rather than a warning box.
				if (InvoiceGrid.SelectedItem == null)
				{
					throw new ApplicationException("Debe seleccionar una factura para realizar esta acción");
				}
				if (InvoiceGrid.SelectedItem is Factura)
				{
					VerFactura();
					return;
				}
				if (InvoiceGrid.SelectedItem is FacturaCompra)
				{
					VerFacturaCompra();
				}
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void Hyperlink_DuplicarFactura(object sender, RoutedEventArgs e)
		{
			try
			{
				if (InvoiceGrid.SelectedItem == null)
				{
					Util.ShowWarning("Atención", "Debe seleccionar una factura para realizar esta acción");
					return;
				}
				if (InvoiceGrid.SelectedItem is FacturaCompra)
				{
					Util.ShowWarning("Atención", "Esta opción no está disponible para facturas de compras.");
					return;
				}
				OrquestadorFacturacion o = new OrquestadorFacturacion();
				// The id comes from the clicked link's CommandParameter, not from the selected row
				// checked above, and the cast requires it to be an int.
				int idFactura = (int) (sender as Hyperlink).CommandParameter;
				Factura f = o.ObtenerFacturaConDetalles(idFactura);
				if (f == null)
				{
					Util.ShowWarning("Atención", "No se encontro la factura seleccionada");
					return;
				}
				// Only invoices whose origen equals this string-table entry can be duplicated; the
				// duplicate-number lookup below uses the same entry.
				if (f.origen != global::StringTable.Lookup(-210805244))
				{
					Util.ShowWarning("Atención", "Solo se pueden duplicar comprobantes tipo Factura");
					return;
				}
				var inputWindow = new InputWindow("Ingrese el nro. de factura nueva", "Nro. de factura", f.numero, true);
				var result = inputWindow.ShowDialog();
				if (!(result.HasValue && result.Value))
				{
					return;
				}
				string nroFactura = inputWindow.GetInputField();
				// The new number must differ from the current one and match the pattern. For
				// example, "0001-00001234" and "00001234" pass, while "1-00001234" and any
				// nine-digit number fail.
				if ((nroFactura == f.numero) || (!Regex.IsMatch(nroFactura, "^([0-9]{4}-)?[0-9]{8}$")))
				{
					Util.ShowWarning("Atención", "Debe ingresar un número de factura válido");
					return;
				}
				// A match for the same invoice type and number means the number is already taken.
				if (o.ObtenerFacturaPorNro(f.TipoFactura.id, nroFactura, global::StringTable.Lookup(-210805244)) != null)
				{
					Util.ShowWarning("Atención", "El nro. de factura ya existe");
					return;
				}
				if (!Util.ShowQuestion("Confirmación", "¿Desea usar y guardar la factura actual con” el número de factura ingresado?"))
					return;
				o.DuplicarFactura(f, nroFactura);
				Util.ShowInfo("Atención", "Se duplico la factura correctamente. Nro: " + nroFactura);
				// Putting the new number in the filter narrows the refreshed sales search to the
				// duplicate.
				FilterTextBox.Text = nroFactura;
				Buscar();
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void Hyperlink_AnularFactura(object sender, RoutedEventArgs e)
		{
			try
			{
				if (InvoiceGrid.SelectedItem == null)
				{
					Util.ShowWarning("Anular factura", "Debe seleccionar una factura para realizar esta acción");
					return;
				}
				if (InvoiceGrid.SelectedItem is FacturaCompra)
				{
					Util.ShowWarning("Anular factura", "Esta opción no está disponible para facturas de compras.Por favor vaya a la opcion Compras->Anular Factura de Compra");
					return;
				}
				OrquestadorFacturacion o = new OrquestadorFacturacion();
				// This same id from the link is what AnularFactura receives below.
				int idFactura = (int)(sender as Hyperlink).CommandParameter;
				Factura f = o.ObtenerFacturaConDetalles(idFactura);
				if (f == null)
				{
					Util.ShowWarning("Anular factura", "No se encontro la factura seleccionada");
					return;
				}
				if (f.origen != global::StringTable.Lookup(-210805244))
				{
					Util.ShowWarning("Anular factura", "Solo se pueden anular comprobantes tipo Factura");
					return;
				}
				if (!Util.ShowQuestion("Confirmación", "¿Desea anular la factura seleccionada?”"))
					return;
				// Cancelling runs only after the existence, origin and confirmation checks pass;
				// the grid is then reloaded.
				o.AnularFactura(idFactura);
				Util.ShowInfo("Anular factura", "Se anulo exitosamente la factura.");
				Buscar();
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void VerFactura()
		{
			Factura f = InvoiceGrid.SelectedItem as Factura;
			if (f == null)
			{
				throw new ApplicationException("No se pudo obtener la Factura seleccionada");
			}
			// ShowDialog blocks until the popup closes, and the Closed handler then reruns the
			// search to refresh the grid.
			var win = (Window)Util.CrearPopup("Detalle de Factura", 800, 550, new ControlDetalleFactura(f), false, false);
			win.Closed += PopUp_Closed;
			win.ShowDialog();
		}
		
		private void VerFacturaCompra()
		{
			FacturaCompra f = InvoiceGrid.SelectedItem as FacturaCompra;
			if (f == null)
			{
				throw new ApplicationException("No se pudo obtener la Factura seleccionada");
			}
			// Purchase details use the same control in a smaller 680x370 window.
			var win = (Window)Util.CrearPopup("Detalle de Factura", 680, 370, new ControlDetalleFactura(f), false, false);
			win.Closed += PopUp_Closed;
			win.ShowDialog();
		}

		private void PopUp_Closed(object sender, EventArgs e)
		{
			try
			{
				Buscar();
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void chkWebservice_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				// Returns early if the grid is not there yet or its first column is null. While
				// checked, the first column is hidden before the search reruns.
				if (InvoiceGrid == null || (InvoiceGrid.Columns[0] == null))
				{
					return;
				}
				InvoiceGrid.Columns[0].Visibility = Visibility.Collapsed;
				Buscar();
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void chkWebservice_Unchecked(object sender, RoutedEventArgs e)
		{
			try
			{
				if (InvoiceGrid == null || (InvoiceGrid.Columns[0] == null))
				{
					return;
				}
				// Unchecking shows the first column again before searching.
				InvoiceGrid.Columns[0].Visibility = Visibility.Visible;
				Buscar();
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}
	}
}
