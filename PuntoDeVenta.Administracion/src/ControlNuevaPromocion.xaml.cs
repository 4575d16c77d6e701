/*
 * A WPF popup control for creating or editing a promotion. The constructor loads the supplier,
 * category and price list combos, then either fills the form from the given PromocionVO or starts
 * a blank one dated today. Products reach the grid through a code lookup or a search popup, and
 * both routes end in SetSelectedProduct, which appends a row unless that product id is already
 * listed. On save, the promotion's conditions and actions are rebuilt from the current inputs, at
 * least one of each is required, and the promotion is persisted before DebeCerrar lets the host
 * close the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Windows.Controls;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Modelo;
using ElleVex.Modelo.Entities.ValueObjects;
using Wpf.Library;

namespace PuntoDeVenta
{
	/// <summary>
	/// Lógica de interacción para ControlNuevaPromocion.xaml
	/// </summary>
	public sealed partial class ControlNuevaPromocion : Wpf.Library.IPopupChild, Wpf.Library.IPopupChildClose
	{
		/// <summary>
		/// Shared lookup service used by every product code search in this control.
		/// </summary>
		private readonly OrquestadorProductos orquestadorProductos = new OrquestadorProductos();

		/// <summary>
		/// Holds the product last picked by lookup or search; AgregarProductoSeleccionadoDtGrid and
		/// ParaBusquedaDetalle read it, so it must be set before they run.
		/// </summary>
		private Producto productoSeleccionado;

		private PromocionVO promocionEditar;

		public ControlNuevaPromocion(PromocionVO promocionEditar = null)
		{
			InitializeComponent();

			// Assigned before Inic because Inic reads it to preselect combos; for a new promotion
			// it is still null there, so no preselection happens.
			this.promocionEditar = promocionEditar;
			this.Inic();

			if (this.promocionEditar != null)
			{
				// Only the product conditions go into the grid, and they are copied into a new
				// List because later code casts ItemsSource back to List<PromocionProductoVO>;
				// supplier and category conditions are restored in Inic.
				this.ProductsGrid.ItemsSource = this.promocionEditar.Condiciones.OfType<PromocionProductoVO>().ToList();
				
				this.StartDatePicker.SelectedDate = this.promocionEditar.fechaVigenciaDesde;
				this.EndDatePicker.SelectedDate = this.promocionEditar.fechaVigenciaHasta;
				this.NameTextBox.Text = this.promocionEditar.nombre;
			}
			else
			{
				// A blank promotion is created so the save handler always has an object to fill.
				this.promocionEditar = new PromocionVO();
				this.ProductsGrid.ItemsSource = new List<PromocionProductoVO>();

				this.StartDatePicker.SelectedDate = DateTime.Today;
			}
		}

		/// <summary>
		/// Raised with true after a successful save or a confirmed cancel so the hosting popup can
		/// close.
		/// </summary>
		public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

		private void Inic()
		{
			try
			{
				// The casts further down expect these sources to be List<Proveedor>,
				// List<Categoria> and List<ListaPrecios>.
				this.SupplierComboBox.ItemsSource = new OrquestadorProveedores().ListarProveedoresCombo().Valores;
				this.CategoryComboBox.ItemsSource = new OrquestadorCategorias().ListarCategoriasCombo().Valores;
				this.PriceListComboBox.ItemsSource = new OrquestadorListaPrecios().ObtenerListasPrecios().Valores;

				if (this.promocionEditar != null)
				{
					// Only the first supplier condition is restored; the save path never builds
					// more than one.
					var condPromoProv = this.promocionEditar.Condiciones.Where(x => x is PromocionProveedorVO).FirstOrDefault();
					if (condPromoProv != null)
					{
						this.SupplierComboBox.SelectedItem =
							(this.SupplierComboBox.ItemsSource as List<Proveedor>).Where(x => x.id == ((PromocionProveedorVO)condPromoProv).idProveedor).FirstOrDefault();

						// A zero minimum leaves the box empty, and the save path turns an empty
						// box back into 0.
						if (condPromoProv.cantidadMinima > 0) this.SupplierMinQuantityTextBox.Text = condPromoProv.cantidadMinima.ToString();
						if (condPromoProv.montoMinimo > 0) this.SupplierMinAmountTextBox.Text = condPromoProv.montoMinimo.ToString();
					}

					var condPromoCat = this.promocionEditar.Condiciones.Where(x => x is PromocionCategoriaVO).FirstOrDefault();
					if (condPromoCat != null)
					{
						this.CategoryComboBox.SelectedItem =
							(this.CategoryComboBox.ItemsSource as List<Categoria>).Where(x => x.id == ((PromocionCategoriaVO)condPromoCat).idCategoria).FirstOrDefault();

						if (condPromoCat.cantidadMinima > 0) this.CategoryMinQuantityTextBox.Text = condPromoCat.cantidadMinima.ToString();
						if (condPromoCat.montoMinimo > 0) this.CategoryMinAmountTextBox.Text = condPromoCat.montoMinimo.ToString();
					}

					var accionPromoList = this.promocionEditar.Acciones.Where(x => x is PromocionListaPreciosVO).FirstOrDefault();
					if (accionPromoList != null)
					{
						this.PriceListComboBox.SelectedItem = (this.PriceListComboBox.ItemsSource as List<ListaPrecios>).Where(x => x.id == ((PromocionListaPreciosVO)accionPromoList).idListaPrecios).FirstOrDefault();
						// Checking the box matters because saving adds the price list action only
						// when it is checked.
						this.PriceListCheckBox.IsChecked = true;
					}
				}
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void DpFechaVigenciaDesde_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			try
			{
				// Keeps the end date on or after the start date: if the end is three days before
				// the newly chosen start, it is moved up to the start.
				if (this.StartDatePicker.SelectedDate.HasValue)
				{
					if (this.EndDatePicker.SelectedDate.HasValue)
					{
						if (this.EndDatePicker.SelectedDate.Value < this.StartDatePicker.SelectedDate.Value)
						{
							this.EndDatePicker.SelectedDate = this.StartDatePicker.SelectedDate;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Errors here are only logged, never shown to the user.
				BaseUtil.LogException(ex);
			}
		}

		private void CbProveedoresXProducto_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			// Index 0 counts as no selection, the same rule the save path uses to decide whether
			// to build a supplier condition.
			this.SupplierQuantityCheckBox.IsEnabled = this.SupplierComboBox.SelectedItem != null && SupplierComboBox.SelectedIndex > 0;
			this.SupplierAmountCheckBox.IsEnabled = this.SupplierComboBox.SelectedItem != null && SupplierComboBox.SelectedIndex > 0;
		}

		private void CbCategoriasXProducto_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			this.CategoryQuantityCheckBox.IsEnabled = this.CategoryComboBox.SelectedItem != null && CategoryComboBox.SelectedIndex > 0;
			this.CategoryAmountCheckBox.IsEnabled = this.CategoryComboBox.SelectedItem != null && CategoryComboBox.SelectedIndex > 0;
		}

		private void BtnBuscarProducto_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				this.VerificarYBuscarProducto();
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void TbCodigoProducto_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (Util.Enter(e))
			{
				try
				{
					this.VerificarYBuscarProducto();
				}
				catch (Exception ex)
				{
					Util.HandleException(ex);
				}
			}
		}

		private void VerificarYBuscarProducto()
		{
			string codigoP = this.ProductCodeTextBox.Text.Trim();
			// An empty code opens the search popup unfiltered instead of running a lookup.
			if (codigoP.Length == 0)
			{
				this.MostrarBuscadorProductos(codigoP);
			}
			else
			{
				IEnumerable<Producto> productos = this.orquestadorProductos.ObtenerProductosCodigo(codigoP);
				// A product is added directly only for exactly one match that is not a parent
				// product; zero matches, several matches or a parent product open the search popup
				// prefilled with the code.
				if (productos.Count() == 1 && !productos.FirstOrDefault().esProductoPadre)
				{
					this.SetSelectedProduct(productos.FirstOrDefault());
				}
				else
				{
					this.MostrarBuscadorProductos(codigoP);
				}
			}
		}

		private void MostrarBuscadorProductos(string codigo)
		{
			// The search is narrowed by the supplier and category currently selected, which may be
			// the index 0 entry.
			ControlBuscadorProductos ctrBuscadorProductos = new ControlBuscadorProductos(true, codigo, this.SupplierComboBox.SelectedItem as Proveedor, this.CategoryComboBox.SelectedItem as Categoria);
			this.MostrarBuscadorProductos(ctrBuscadorProductos);
		}

		private void MostrarBuscadorProductos(ControlBuscadorProductos ctrBuscadorProductos)
		{
			var popup = Util.CrearPopup(
				"Productos",
				Util.PopupMaxWidth,
				Util.PopupMaxHeight,
				ctrBuscadorProductos);

			// The handler is attached before ShowDialog, which blocks until the popup closes; the
			// chosen product arrives through CtrBuscadorProductos_BusquedaFinalizada.
			ctrBuscadorProductos.AddProductoChosen(this.CtrBuscadorProductos_BusquedaFinalizada);

			this.UpdateLayout();
			ctrBuscadorProductos.BuscarTextBox.Focus();
			ctrBuscadorProductos.MostrarOcultarProductosPadre(true);

			popup.ShowDialog();
		}

		private void CtrBuscadorProductos_BusquedaFinalizada(object sender, GenericEventArgs<Producto> e)
		{
			this.SetSelectedProduct(e.Valor);
		}

		public void SetSelectedProduct(Producto producto)
		{
			this.productoSeleccionado = producto;
			this.AgregarProductoSeleccionadoDtGrid();
			this.ProductCodeTextBox.Focus();
		}

		private void AgregarProductoSeleccionadoDtGrid()
		{
			try
			{
				List<PromocionProductoVO> detalles = this.ProductsGrid.ItemsSource as List<PromocionProductoVO>;

				// Duplicates are detected by product id; picking the same product twice shows a
				// warning and leaves the list unchanged.
				if (detalles.Any(this.ParaBusquedaDetalle))
				{
					Util.ShowWarning("Promoción", "Este producto ya ha sido agregado");
				}
				else
				{
					PromocionProductoVO dProductoSeleccionado = new PromocionProductoVO()
					{
						idProducto = this.productoSeleccionado.id,
						codigo = this.productoSeleccionado.codigo,
						descripcion = this.productoSeleccionado.descripcion
					};

					detalles.Add(dProductoSeleccionado);

					// Setting the source to null and back forces the grid to reread the plain
					// List, which raises no change notifications.
					this.ProductsGrid.ItemsSource = null;
					this.ProductsGrid.ItemsSource = detalles;

					this.ProductCodeTextBox.Focus();
				}
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}	
		}

		private bool ParaBusquedaDetalle(PromocionProductoVO dtl)
		{
			return dtl.idProducto == this.productoSeleccionado.id;
		}

		private void DgProductosSeleccionados_CellEditEnding(object sender, Microsoft.Windows.Controls.DataGridCellEditEndingEventArgs e)
		{
			try
			{
				// The edited row's object is changed in place, so the save path picks up these
				// minimums with the grid's list.
				PromocionProductoVO targetItem = this.ProductsGrid.ItemContainerGenerator.ItemFromContainer(e.Row) as PromocionProductoVO;

				decimal cantidad;
				// Unparseable text becomes 0, and negatives are clamped below, so both "abc" and
				// "-5" store 0.
				if (!decimal.TryParse((e.EditingElement as System.Windows.Controls.TextBox).Text, out cantidad))
				{
					cantidad = 0;
				}

				// Columns are told apart by header text, which must match the XAML headers
				// exactly; edits in any other column are ignored.
				if (e.Column.Header.Equals("Cant Minima"))
				{
					if (cantidad < 0)
					{
						cantidad = 0;
					}
					targetItem.cantidadMinima = cantidad;
				}
				else if (e.Column.Header.Equals("Monto Minimo"))
				{
					if (cantidad < 0)
					{
						cantidad = 0;
					}
					targetItem.montoMinimo = cantidad;
				}
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void TbCodigoProducto_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// F12 opens the search whatever the box holds; SystemKey is checked as well because
			// F12 can arrive as a system key, for example with Alt held.
			if (e.Key == System.Windows.Input.Key.F12 || e.SystemKey == System.Windows.Input.Key.F12)
			{
				this.MostrarBuscadorProductos(this.ProductCodeTextBox.Text.Trim());
			}
		}

		private void BtnDetalleItemBorrar_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				if (this.ProductsGrid.SelectedItems == null || this.ProductsGrid.SelectedItems.Count == 0)
				{
					Util.ShowWarning("Advertencia", "No ha seleccionado ningún registro");
					return;
				}

				var detalles = this.ProductsGrid.ItemsSource as List<PromocionProductoVO>;
				foreach (var item in this.ProductsGrid.SelectedItems)
				{
					// Items are removed from the bound list and the grid is then rebound so the
					// removal shows.
					detalles.Remove(item as PromocionProductoVO);
				}
				
				this.ProductsGrid.ItemsSource = null;
				this.ProductsGrid.ItemsSource = detalles;
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void BtnGuardarPromo_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				// The name is not trimmed, so text made only of spaces passes.
				if (this.NameTextBox.Text.Length == 0)
				{
					Util.ShowWarning("Atención", "Indique un nombre");
					return;
				}

				if (!this.StartDatePicker.SelectedDate.HasValue)
				{
					// A missing start date defaults to today, while the end date may stay null.
					this.StartDatePicker.SelectedDate = DateTime.Today;
				}

				this.promocionEditar.nombre = this.NameTextBox.Text;
				this.promocionEditar.fechaVigenciaDesde = this.StartDatePicker.SelectedDate.Value;
				this.promocionEditar.fechaVigenciaHasta = this.EndDatePicker.SelectedDate;


				// General minimums are overwritten only when their box is enabled and not empty;
				// otherwise the values already on the edited promotion stay.
				if (this.GeneralMinQuantityTextBox.IsEnabled && this.GeneralMinQuantityTextBox.Text.Length > 0)
				{
					this.promocionEditar.cantidadMinima = Util.ParseIntelligent(this.GeneralMinQuantityTextBox.Text);
				}
				if (this.GeneralMinAmountTextBox.IsEnabled && this.GeneralMinAmountTextBox.Text.Length > 0)
				{
					this.promocionEditar.montoMinimo = Util.ParseIntelligent(this.GeneralMinAmountTextBox.Text);
				}


				// Conditions and actions are rebuilt from scratch on every save and replace the
				// promotion's previous lists.
				List<CondicionPromo> condicionesPromo = new List<CondicionPromo>();
				List<AccionPromo> accionesPromo = new List<AccionPromo>();

				if (this.SupplierComboBox.SelectedIndex > 0)
				{
					condicionesPromo.Add(new PromocionProveedorVO()
					{
						idProveedor = (this.SupplierComboBox.SelectedItem as Proveedor).id,
						cantidadMinima = this.SupplierMinQuantityTextBox.IsEnabled && this.SupplierMinQuantityTextBox.Text.Length > 0
							? Util.ParseIntelligent(this.SupplierMinQuantityTextBox.Text) : 0,
						montoMinimo = this.SupplierMinAmountTextBox.IsEnabled && this.SupplierMinAmountTextBox.Text.Length > 0
							? Util.ParseIntelligent(this.SupplierMinAmountTextBox.Text) : 0
					});
				}
				if (this.CategoryComboBox.SelectedIndex > 0)
				{
					condicionesPromo.Add(new PromocionCategoriaVO()
					{
						idCategoria = (this.CategoryComboBox.SelectedItem as Categoria).id,
						cantidadMinima = this.CategoryMinQuantityTextBox.IsEnabled && this.CategoryMinQuantityTextBox.Text.Length > 0
							? Util.ParseIntelligent(this.CategoryMinQuantityTextBox.Text) : 0,
						montoMinimo = this.CategoryMinAmountTextBox.IsEnabled && this.CategoryMinAmountTextBox.Text.Length > 0
							? Util.ParseIntelligent(this.CategoryMinAmountTextBox.Text) : 0
					});
				}
				// The grid's own row objects are added, including minimums set by cell edits.
				if (this.ProductsGrid.ItemsSource != null &&
				    (this.ProductsGrid.ItemsSource as List<PromocionProductoVO>).Count > 0)
				{
					condicionesPromo.AddRange(this.ProductsGrid.ItemsSource as List<PromocionProductoVO>);
				}

				// A price list action needs both the checkbox and a selected list.
				if (this.PriceListCheckBox.IsChecked == true && this.PriceListComboBox.SelectedItem != null)
				{
					accionesPromo.Add(new PromocionListaPreciosVO() { idListaPrecios = (this.PriceListComboBox.SelectedItem as ListaPrecios).id });
				}

				// On these early returns the name, dates and general minimums have already been
				// written to promocionEditar.
				if (condicionesPromo.Count == 0)
				{
					Util.ShowWarning("Atención", "No hay condiciones que cumplir");
					return;
				}
				else
				{
					this.promocionEditar.Condiciones = condicionesPromo;
				}

				if (accionesPromo.Count == 0)
				{
					Util.ShowWarning("Atención", "No hay acciones para realizar");
					return;
				}
				else
				{
					this.promocionEditar.Acciones = accionesPromo;
				}
				
				new OrquestadorPromociones().GuardarPromocion(this.promocionEditar);

				Util.ShowInfo("Promoción", "Promoción guardada correctamente");

				// With no handler attached, the promotion is still saved but nothing closes the
				// control.
				if (DebeCerrar != null)
				{
					DebeCerrar(this, new GenericEventArgs<bool>(true));
				}
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void TbPregunta_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// With no handler attached, cancel does nothing and no confirmation is asked.
			if (this.DebeCerrar != null)
			{
				if (Util.ShowQuestion("Promoción", "Esta seguro de cancelar/cerrar?"))
				{
					this.DebeCerrar(this, new GenericEventArgs<bool>(true));
				}
			}
		}
	}
}
