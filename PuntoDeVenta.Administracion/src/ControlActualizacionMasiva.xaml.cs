/*
 * A WPF popup control that applies one bulk change to products. The constructor fills the
 * category, supplier, season and increment combos from their orchestrators and focuses the amount
 * box once the control is loaded. On Apply, it checks the amount, builds a confirmation text from
 * the chosen filters and asks the user. It then passes everything to
 * OrquestadorProductos.ActualizarMasivamente and reports the returned change count. Enter-key
 * handlers move focus through the fields toward the Apply button.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ElleVex.Modelo;
using Wpf.Library;

namespace PuntoDeVenta
{
	/// <summary>
	/// Lógica de interacción para ControlActualizacionMasiva.xaml
	/// </summary>
	public sealed partial class ControlActualizacionMasiva : IPopupChild
	{
		/// <summary>
		/// The combos are filled before Loaded fires, and the focus call is deferred to Loaded so
		/// it runs once the control is inside its window.
		/// </summary>
		public ControlActualizacionMasiva()
		{
			InitializeComponent();
			CargarCategoriasCombo();
			CargarProveedoresCombo();
			Loaded += delegate { TxtMonto.Focus(); };
			CargarTemporadasCombo();
			CargarUtilidades();

			// This ComboTipo entry exists only when Repuestos is enabled, and its text becomes a
			// possible value of atributo in btnAplicar_OnClick.
			if (Cache.Configuraciones.Repuestos)
			{
				ComboTipo.Items.Add(new ComboBoxItem { Content = global::StringTable.Lookup(-210817424) });
			}
		}

		private void CargarUtilidades()
		{
			// Offers the fixed values 0, 1 and 2, with index 2 (value 2) as the default.
			// btnAplicar_OnClick casts SelectedItem to int and resets the combo to index 2 after a
			// successful update.
			ComboIncremento.ItemsSource = new[] { 0, 1, 2 };
			ComboIncremento.SelectedIndex = 2;
		}

		private void CargarTemporadasCombo()
		{
			var orq = new OrquestadorEntidadesSimples();

			// Index 0 starts selected. btnAplicar_OnClick reads SelectedValue as int? and adds the
			// season to the confirmation only when it is non-null and greater than 0.
			ComboTemporadas.ItemsSource = orq.ObtenerTemporadaValoresCombo();
            ComboTemporadas.SelectedIndex = 0;
		}

		private void CargarCategoriasCombo()
		{
			// Any failure is handed to Util.HandleException and the constructor goes on loading
			// the other combos.
			try
			{
				var ork = new OrquestadorCategorias();
				ComboCategorias.ItemsSource = ork.ListarCategoriasCombo().Valores;
				ComboCategorias.SelectedIndex = 0;
			}
			catch(System.Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void CargarProveedoresCombo()
		{
			try
			{
				var ork = new OrquestadorProveedores();
				// Sorting by razonSocial happens before binding, so SelectedIndex 0 picks the
				// first supplier in that order.
				ComboProveedores.ItemsSource = ork.ListarProveedoresCombo().Valores.OrderBy(x => x.razonSocial);
				ComboProveedores.SelectedIndex = 0;
			}
			catch (System.Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void btnAplicar_OnClick(object sender, RoutedEventArgs e)
		{
			try
			{
				decimal valor;

				// Rejects text that doesn't parse and exactly zero, but lets negative amounts
				// through. For example, "0" or "abc" shows the warning, refocuses TxtMonto and
				// stops.
				if (!decimal.TryParse(TxtMonto.Text, out valor) || valor == 0)
				{
					Util.ShowWarning(global::StringTable.Lookup(-210817413), global::StringTable.Lookup(-210817386));

					TxtMonto.Focus();

					return;
				}

				// atributo is the visible Content text of the chosen ComboTipo item, passed
				// unchanged to ActualizarMasivamente and lowercased only for messages.
				var atributo = (ComboTipo.SelectedItem as ComboBoxItem).Content.ToString();
				int idCategoria = (int)ComboCategorias.SelectedValue;
				int idProveedor = (int)ComboProveedores.SelectedValue;
				int? idTemporada = (int?)ComboTemporadas.SelectedValue;

				// The confirmation starts from the lowercased attribute and gains a fragment only
				// for each filter whose id is positive. The season text comes from the selected
				// Temporada's Descripcion.
				var msg = string.Format(global::StringTable.Lookup(-210817350), atributo.ToLower());

				if (idCategoria > 0) msg += global::StringTable.Lookup(-210817277) + ComboCategorias.Text;
				if (idProveedor > 0) msg += global::StringTable.Lookup(-210817253) + ComboProveedores.Text;
				if (idTemporada != null && idTemporada.Value > 0) msg += global::StringTable.Lookup(-210817231) + (ComboTemporadas.SelectedItem as Temporada).Descripcion;

				msg += global::StringTable.Lookup(-210817207);

				// Answering no leaves every product untouched.
				if (!Util.ShowQuestion(global::StringTable.Lookup(-210817413), msg)) return;

				// With both category and supplier at 0 this only shows an extra notice; the update
				// still runs afterward.
				if (idCategoria == 0 && (idProveedor == 0))
				{
					Util.ShowInfo(global::StringTable.Lookup(-210817413), global::StringTable.Lookup(-210817199));
				}

				int categoriaUtilidad = (int)ComboIncremento.SelectedItem;

				var ork = new OrquestadorProductos();

				// idTemporada may be null here, and the return value is read as the number of
				// changes made.
				var cambios = ork.ActualizarMasivamente(atributo, valor, idCategoria, idProveedor, idTemporada, categoriaUtilidad);
				if (cambios == 0)
				{
					var message = global::StringTable.Lookup(-210817095);

					// The extra text is appended only when the lowercased attribute equals that
					// particular table entry.
					if (atributo.ToLower() == global::StringTable.Lookup(-210817040)) message += global::StringTable.Lookup(-210817028);
                    
					Util.ShowInfo(global::StringTable.Lookup(-210817413), message);
				}
				else
				{
					Util.ShowInfo(global::StringTable.Lookup(-210817413), string.Format(global::StringTable.Lookup(-210819017), atributo.ToLower(), cambios));

					// On success every input goes back to its constructor default, so the next run
					// starts fresh.
					ComboCategorias.SelectedIndex = 0;
					ComboProveedores.SelectedIndex = 0;
					ComboTemporadas.SelectedIndex = 0;
					ComboIncremento.SelectedIndex = 2;
                    ComboTipo.SelectedIndex = 0;
                    TxtMonto.Clear();
				}
			}
			catch (System.Exception ex)
			{
				Util.HandleException(ex);
			}
		}

        /// <summary>
        /// Enter moves focus along the chain ComboTipo → TxtMonto → ComboCategorias →
        /// ComboProveedores → BtnAplicar.
        /// </summary>
        private void txtValor_OnKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e))
                {
                    ComboCategorias.Focus();
                }
            }
            catch (System.Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void cmbAtributo_OnKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e))
                {
                    TxtMonto.Focus();
                }
            }
            catch (System.Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void cmbCategoria_OnKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e))
                {
                    ComboProveedores.Focus();
                }
            }
            catch (System.Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void cmbProveedor_OnKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e))
                {
                    BtnAplicar.Focus();
                }
            }
            catch (System.Exception ex)
            {
                Util.HandleException(ex);
            }
        }
    }
}
