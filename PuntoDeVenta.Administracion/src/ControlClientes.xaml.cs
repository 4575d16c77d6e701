/*
 * A WPF user control for maintaining customers. It lists them in a grid filtered by company name
 * and edits one at a time in a detail panel bound to a Cliente. Saves and deletes go through
 * OrquestadorClientes, while each customer's current-account limit is kept in an encrypted JSON
 * file apart from the customer records. The constructor loads country-dependent labels, then combo
 * box sources, then the grid. CargarGrilla runs again after each successful save or delete, limit
 * change or direct seller association, so the grid shows fresh records with limits merged from the
 * file. Edit state lives in the detail grid's DataContext: a new Cliente when adding, the selected
 * grid item when modifying, null once cleared.
 */
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Modelo;
using static ElleVex.Modelo.Cache;
using ElleVex.Modelo.Entities.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Wpf.Library;
using System.IO;

namespace PuntoDeVenta
{
	/// <summary>
	/// ControlClientes.xaml の相互作用ロジック
	/// </summary>
	public sealed partial class ControlClientes : UserControl, Wpf.Library.IPopupChild, IPopupParentClose, IPopupVideo, IResizeControl
	{
		#region Eventos

		/// <summary>
		/// Raised by VerMenos with Width times ResizeFactor and by VerMas with WindowWidth, so the
		/// host can resize the window to match the layout.
		/// </summary>
		public event EventHandler<GenericEventArgs<double>> Resize = null;

		#endregion Eventos

		#region Propiedades

		/// <summary>
		/// Set by the host. VerMas asks to return to this width.
		/// </summary>
		public double WindowWidth { get; set; }

		#endregion Propiedades

		/// <summary>
		/// Shared instance used for loading, saving, deleting and seller association;
		/// ValidarCliente creates its own instance instead.
		/// </summary>
		private OrquestadorClientes objOrquestador;
		/// <summary>
		/// Each flag ties a field to the control that follows it in Enter order. A LostFocus check
		/// sets the flag on bad input, and the next control's GotFocus handler sends focus back to
		/// the field and clears the flag.
		/// </summary>
		private bool banderaModificarEmail;
		private bool banderaModificarObservaciones;
		private bool banderaModificarLimite;
		private bool banderaModificarCuit;
		private bool banderaModificarTelefono;
		/// <summary>
		/// Seller picked while a customer is being edited; it is only applied after that customer
		/// saves successfully, and LimpiarCliente drops it.
		/// </summary>
		private Vendedor objVendedor;
		/// <summary>
		/// Filled from Configuraciones.pais in CargarParametrosIniciales and passed to the
		/// fiscal-condition and province lookups, so it must be set before CargarInformacion runs.
		/// </summary>
		private string strPais = string.Empty;
		/// <summary>
		/// Country-dependent name of the customer document, inserted into warning texts through
		/// string.Format.
		/// </summary>
		private string strValorDocumentoCliente = string.Empty;

		/// <summary>
		/// The call order matters: CargarParametrosIniciales sets strPais, which CargarInformacion
		/// needs, and the combo sources are filled before the grid loads.
		/// </summary>
		public ControlClientes()
		{
			this.InitializeComponent();
			this.objOrquestador = new OrquestadorClientes();
			this.CargarParametrosIniciales();
			this.CargarInformacion();
			this.CargarGrilla();
			this.TitleTextBlock.Text = global::ReportResources.TituloClientes();
		}

		/// <summary>
		/// Sets the country code and the document caption used by the grid column header, the
		/// warning texts and CuitLabel.
		/// </summary>
		private void CargarParametrosIniciales()
		{
			this.strPais = Configuraciones.pais;
			this.CuitHeaderColumn.HeaderTemplate = new ValueDataTemplateHeaderConvert().ObtenerHeaderByPais(true);
			this.strValorDocumentoCliente = new ValueCuitConverter().ObtenerCuitNombreByPais(true);
			CuitLabel.Text = new ValueCuitConverter().ObtenerCuitNombreByPais(true);
		}

		/// <summary>
		/// Fills every combo box in sequence. If one lookup throws, the remaining combos stay empty
		/// and the error goes to HandleException.
		/// </summary>
		private void CargarInformacion()
		{
			try
			{
				CondicionFiscalComboBox.ItemsSource = new OrquestadorCondicionFiscal().GetCondicionesFiscales(this.strPais);
				ProvinciaComboBox.ItemsSource = new OrquestadorProvincias().GetProvincias(this.strPais);
				TipoPagoComboBox.ItemsSource = new OrquestadorFacturacion().ObtenerTiposPagoValidoClienteDefault().Valores;
				TipoPagoComboBox.SelectedIndex = 0;
				List<ListaPrecios> listaPrecios = new OrquestadorListaPrecios().ObtenerListasPrecios().Valores;
				// An extra entry that only has a name is inserted at index 0, and index 0 is then
				// selected, so a new form starts on that entry instead of a real price list.
				listaPrecios.Insert(0, new ListaPrecios() { nombre = global::StringTable.Lookup(-210821184) });
				ListaPreciosComboBox.ItemsSource = listaPrecios;
				ListaPreciosComboBox.SelectedIndex = 0;
			}
			catch (Exception ex)
			{
				Wpf.Library.Util.HandleException(ex);
			}
		}

		/// <summary>
		/// Loads every customer (empty filter), runs the one-time limit migration, merges limits
		/// from the encrypted file and wraps the list in a filtered view. If the service result
		/// fails evaluation, the method returns and leaves the grid unchanged.
		/// </summary>
		private void CargarGrilla()
		{
			try
			{
				ResultadoOperacionGenerica<List<Cliente>> resultado = this.objOrquestador.ObtenerClientes(string.Empty);
				
				if (!Wpf.Library.Util.EvaluarResultadoOperacionSinOk(resultado, global::StringTable.Lookup(-210821168)))
					return;

				// The grid is unbound before rebuilding, so an exception past this point leaves
				// the grid empty.
				this.ClientesDataGrid.ItemsSource = null;
				// While the migrated flag is false, limits stored as a JSON parameter are copied
				// into the encrypted file. The same value is then written to the stored
				// configuration and to the cached field, so the copy runs only once.
				if (!Configuraciones.LimitesCtaCteMigrados)
				{
					var aux = new OrquestadorParametros().GetJSONDeserializedValue<List<ClienteCtaCteVO>>(global::StringTable.Lookup(-210821145));
					BaseLibrary.BaseUtil.SaveJSONEncryptedValueToFile(BaseLibrary.BaseUtil.ArchivoCarpetaCC(global::StringTable.Lookup(-210821124)), aux);
					OrquestadorParametros.GuardarConfiguracion(global::StringTable.Lookup(-210823145), global::StringTable.Lookup(-210823117));
					ElleVex.Modelo.Cache.Configuraciones.limitesCtaCteMigrados = global::StringTable.Lookup(-210823117);
				}
				
				// The file is the only source of limits shown in the grid. Each customer takes the
				// limit of the first entry whose IdCliente matches its id, and customers with no
				// entry keep the value loaded from the service. For example, an entry {IdCliente
				// 7, LimiteCtaCte 500} makes customer 7 show 500.
				List<ClienteCtaCteVO> lista = BaseLibrary.BaseUtil.GetJSONDecryptedValueFromFile<List<ClienteCtaCteVO>>(BaseLibrary.BaseUtil.ArchivoCarpetaCC(global::StringTable.Lookup(-210821124)));
				if (lista != null)
				{
					foreach (var item in resultado.Valores)
					{
						var cliente = lista.Where(x => x.IdCliente == item.id).FirstOrDefault();
						if (cliente != null)
						{
							item.LimiteCtaCte = cliente.LimiteCtaCte;
						}
					}
				}
				
				// The Filter delegate is kept on the view so txtBuscar_TextChanged only needs
				// Refresh to reapply the search. The same text is reapplied when the grid reloads.
				var source = new ListCollectionView(resultado.Valores);
				source.Filter = ObtenerClientes;
				this.ClientesDataGrid.ItemsSource = source;
				this.UpdateLayout();
				this.SearchTextBox.Focus();
			}
			catch (Exception ex)
			{
				Wpf.Library.Util.HandleException(ex);
			}
		}

		/// <summary>
		/// The cast assumes the source is the ListCollectionView built by CargarGrilla; nothing is
		/// refreshed before the first successful load.
		/// </summary>
		private void txtBuscar_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (ClientesDataGrid.ItemsSource != null)
				(ClientesDataGrid.ItemsSource as ListCollectionView).Refresh();
		}

		/// <summary>
		/// Case-insensitive substring match on razonSocial only; an empty search box keeps every
		/// row. For example, "ana" matches "Mariana SA".
		/// </summary>
		private bool ObtenerClientes(object item)
		{
			string texto = this.SearchTextBox.Text;
			Cliente cliente = (Cliente)item;
			if (string.IsNullOrEmpty(texto) || cliente.razonSocial.ToLower().Contains(texto.ToLower()))
				return true;
			return false;
		}

		#region Eventos

		/// <summary>
		/// Validates in a fixed order, and each failure shows a warning, focuses the field and
		/// returns without saving. The checks are: a bound Cliente, the demo limit, company name,
		/// fiscal condition, document, ValidarCliente, then address, province and locality for
		/// Responsable. After that, combo and checkbox values are copied into the entity and saved.
		/// </summary>
		private void btnGuardar_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (!(ClienteDetailsGrid.DataContext is Cliente))
				{
					Wpf.Library.Util.ShowWarning(global::StringTable.Lookup(-210823106), global::StringTable.Lookup(-210827063));
					RazonSocialTextBox.Focus();
					return;
				}
				Cliente objCliente = ClienteDetailsGrid.DataContext as Cliente;

				#region Chequeo Demo
				
				// Applies only to new customers (id 0) in demo mode. It counts non-voided
				// customers in the model and blocks when adding one would exceed 5: with 5 active,
				// 5+1=6 is rejected; with 4, 5 is allowed.
				if (BaseUtil.EsDemo && objCliente.id == 0) {
					if (ElleVex.Entities.GlobalEntities.Modelo.Cliente.Count(_ => !_.fechaAnulado.HasValue) + 1 > 5)
					{
						Wpf.Library.Util.ShowWarningTopMost(global::StringTable.Lookup(-210823084), global::StringTable.Lookup(-210823056));
						return;
					}
				}
				#endregion
					
				// Checks the text box itself rather than the bound razonSocial property.
				if (string.IsNullOrWhiteSpace(RazonSocialTextBox.Text))
				{
					RazonSocialTextBox.Focus();
					Wpf.Library.Util.ShowWarning(global::StringTable.Lookup(-210823106), global::StringTable.Lookup(-210823012));
					return;
				}
				if (CondicionFiscalComboBox.SelectedItem == null)
				{
					CondicionFiscalComboBox.Focus();
					Wpf.Library.Util.ShowWarning(global::StringTable.Lookup(-210823106), global::StringTable.Lookup(-210822974));
					return;
				}
				CondicionFiscal condicionFiscal = CondicionFiscalComboBox.SelectedItem as CondicionFiscal;
				
				// A document is mandatory for every condition except ConsumidorFinal, and its
				// format is checked with Util.EsCUITValido only when the country requires document
				// validation.
				if (condicionFiscal.id != (int)CondicionFiscalEnum.ConsumidorFinal)
				{
					if (string.IsNullOrWhiteSpace(CuitTextBox.Text))
					{
						CuitTextBox.Focus();
						Wpf.Library.Util.ShowWarning(global::StringTable.Lookup(-210823106), string.Format(global::StringTable.Lookup(-210822932), this.strValorDocumentoCliente));
						return;
					}

					if (OrquestadorRegionalizacion.RequiereValidarCuitClienteByPais() && !Wpf.Library.Util.EsCUITValido(CuitTextBox.Text))
					{
						CuitTextBox.Focus();
						Wpf.Library.Util.ShowWarning(global::StringTable.Lookup(-210823106), global::StringTable.Lookup(-210822905));
						return;
					}
				}
				
				if (condicionFiscal.id != (int)CondicionFiscalEnum.ConsumidorFinal)
				{
					if (string.IsNullOrWhiteSpace(CuitTextBox.Text))
					{
						CuitTextBox.Focus();
						Wpf.Library.Util.ShowWarning(global::StringTable.Lookup(-210823106), string.Format(global::StringTable.Lookup(-210822932), this.strValorDocumentoCliente));
						return;
					}

					if (OrquestadorRegionalizacion.RequiereValidarCuitClienteByPais() && !Wpf.Library.Util.EsCUITValido(CuitTextBox.Text))
					{
						CuitTextBox.Focus();
						Wpf.Library.Util.ShowWarning(global::StringTable.Lookup(-210823106), global::StringTable.Lookup(-210822905));
						return;
					}
				}
				
				// Copied before ValidarCliente because that method reads
				// cliente.CondicionFiscal.id.
				objCliente.CondicionFiscal = CondicionFiscalComboBox.SelectedItem as CondicionFiscal;

				if (!this.ValidarCliente(objCliente))
					return;
				
				// The Responsable checks read direccion and localidad from the bound entity, but
				// take the province from the combo selection, which is copied to the entity only
				// afterwards.
				if (objCliente.CondicionFiscal.id == (int)CondicionFiscalEnum.Responsable && string.IsNullOrEmpty(objCliente.direccion))
				{
					DireccionTextBox.Focus();
					Wpf.Library.Util.ShowWarning(global::StringTable.Lookup(-210823106), global::StringTable.Lookup(-210822867));
					return;
				}
				Provincia proviancia = ProvinciaComboBox.SelectedItem as Provincia;
				if (objCliente.CondicionFiscal.id == (int)CondicionFiscalEnum.Responsable && proviancia == null)
				{
					ProvinciaComboBox.Focus();
					Wpf.Library.Util.ShowWarning(global::StringTable.Lookup(-210823106), global::StringTable.Lookup(-210822794));
					return;
				}
				if (objCliente.CondicionFiscal.id == (int)CondicionFiscalEnum.Responsable && string.IsNullOrEmpty(objCliente.localidad))
				{
					LocalidadTextBox.Focus();
					Wpf.Library.Util.ShowWarning(global::StringTable.Lookup(-210823106), global::StringTable.Lookup(-210822705));
					return;
				}
				objCliente.Provincia = proviancia;
				// Combo values are cast to int and copied only when something is selected;
				// otherwise a modified customer keeps its previous price list and payment type
				// ids.
				if (ListaPreciosComboBox.SelectedValue != null)
					objCliente.idListaPrecios = (int)ListaPreciosComboBox.SelectedValue;

				if (TipoPagoComboBox.SelectedValue != null)
					objCliente.idTipoPago = (int)TipoPagoComboBox.SelectedValue;

				// A null document is stored as an empty string.
				if(string.IsNullOrEmpty(objCliente.cuit))
					objCliente.cuit = string.Empty;

				// The nullable IsChecked value is cast to bool and stored as 1 or 0.
				objCliente.IdIIBB = (bool)IibbCheckBox.IsChecked ? 1 : 0;
				objCliente.ConvenioMultilateral = (bool)ConvenioMultilateralCheckBox.IsChecked ? 1 : 0;
				// Guarda cliente
				ResultadoOperacion resultado = this.objOrquestador.Guardar(objCliente);

				// Runs only after a successful save. The seller is associated next, then branch
				// changes are published, then the form is cleared, the grid reloaded and the panel
				// disabled.
				if (Wpf.Library.Util.EvaluarResultadoOperacion(resultado, global::StringTable.Lookup(-210822616)))
				{
					if (objVendedor != null)
					{
						this.objOrquestador.AsociarVendedor(objCliente, objVendedor);
					}

					// With branches enabled and XML returned, the XML is written to a temp file
					// named from the saved Id and handed to the publish popup. AppendAllText adds
					// to any existing file of that name.
					if (ElleVex.Modelo.Sucursales.Habilitado && !string.IsNullOrEmpty(resultado.XmlSucursales))  {
						var archivo = BaseUtil.GetTempFile(string.Format(global::StringTable.Lookup(-210822594), resultado.Id));
						File.AppendAllText(archivo, resultado.XmlSucursales);
						this.PublicarCambiosSuc(archivo);
					}

					this.LimpiarCliente();
					this.CargarGrilla();
					this.HabilitarDatosCliente(false);
					this.CtaCteButton.IsEnabled = false;
				}
			}
			catch (Exception ex)
			{
				Wpf.Library.Util.HandleException(ex);
			}
		}

		/// <summary>
		/// Shows the modal publish dialog only when branches are enabled and extended security is
		/// off; otherwise the temp file is left untouched.
		/// </summary>
		private void PublicarCambiosSuc(string archivo) {
			try {
				if (ElleVex.Modelo.Sucursales.Habilitado && !Configuraciones.UsaSeguridadExtendida)
				{
					var control = new ControlPublicarCambiosSucursales(archivo, false);
					var p = Wpf.Library.Util.CrearPopup(global::StringTable.Lookup(-210820216), 420, 400, control, false, false);
					p.ShowDialog();
				}
			} catch (Exception ex) {
				Wpf.Library.Util.HandleException(ex);
			}
		}

		/// <summary>
		/// Returns false after the first failing check, focusing the related field. A duplicate
		/// document blocks saving only for conditions other than ConsumidorFinal. A document that
		/// fails OrquestadorClientes.EsCUITValido asks the user whether to correct it. A duplicate
		/// company name always blocks.
		/// </summary>
		private bool ValidarCliente(Cliente cliente)
		{
			OrquestadorClientes orquestadorClientes = new OrquestadorClientes();
			if (cliente.CondicionFiscal.id != (int)CondicionFiscalEnum.ConsumidorFinal && orquestadorClientes.ExisteCUITCliente(cliente).Valores)
			{
				CuitTextBox.Focus();
				Wpf.Library.Util.ShowWarning(global::StringTable.Lookup(-210822572), string.Format(global::StringTable.Lookup(-210822558), this.strValorDocumentoCliente));
				return false;
			}

			if (!string.IsNullOrEmpty(cliente.cuit) && !OrquestadorClientes.EsCUITValido(cliente.cuit))
			{
				// Answering yes returns to the document field to correct it; answering no accepts
				// the value and continues to the name check.
				if (Wpf.Library.Util.ShowQuestion(global::StringTable.Lookup(-210822527), global::StringTable.Lookup(-210822516)))
				{
					CuitTextBox.Focus();
					return false;
				}
			}

			if (orquestadorClientes.ExisteRazonSocialCliente(cliente).Valores)
			{
				RazonSocialTextBox.Focus();
				Wpf.Library.Util.ShowWarning(global::StringTable.Lookup(-210822572), global::StringTable.Lookup(-210822450));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Metodo que limpia todos los componentes de captura de datos en este control de usuario.
		/// </summary>
		private void LimpiarCliente()
		{
			CuitTextBox.Clear();
			DireccionTextBox.Clear();
			RazonSocialTextBox.Clear();
			TelefonoTextBox.Clear();
			LimiteTextBox.Clear();
			CodigoPostalTextBox.Clear();
			EmailTextBox.Clear();
			LocalidadTextBox.Clear();
			ObservacionesTextBox.Clear();
			ProvinciaComboBox.SelectedItem = null;
			CondicionFiscalComboBox.SelectedItem = null;
			ListaPreciosComboBox.SelectedItem = null;
			TipoPagoComboBox.SelectedItem = null;
			// Dropping the DataContext is what marks "not editing": Control_ObtenerVendedor and
			// btnSeleccionarVendedor_Click test it for null.
			ClienteDetailsGrid.DataContext = null;
			ClienteDetailsGrid.IsEnabled = false;
			objVendedor = null;
			IibbCheckBox.IsChecked = false;
			ConvenioMultilateralCheckBox.IsChecked = false;
		}

		/// <summary>
		/// Enables the button on any selection change, including a cleared selection; the handlers
		/// behind it check SelectedItem themselves.
		/// </summary>
		private void aPDataGridClientes_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			CtaCteButton.IsEnabled = true;
		}

		private void btnNuevo_Click(object sender, RoutedEventArgs e)
		{
			this.AgregarCliente();
		}

		/// <summary>
		/// Binds a fresh Cliente and clears every combo so no value from a previous edit carries
		/// over. Even on an exception a new Cliente is still bound, so Save has a target.
		/// </summary>
		private void AgregarCliente()
		{
			try
			{
				this.HabilitarDatosCliente(true);

				this.ClienteDetailsGrid.DataContext = new Cliente();
				this.CondicionFiscalComboBox.SelectedItem = null;
				this.ListaPreciosComboBox.SelectedItem = null;
				this.ProvinciaComboBox.SelectedItem = null;
				this.TipoPagoComboBox.SelectedItem = null;
				this.RazonSocialTextBox.Focus();
			}
			catch (Exception ex)
			{
				this.ClienteDetailsGrid.DataContext = new Cliente();
				Wpf.Library.Util.HandleException(ex);
			}
		}

		private void HabilitarDatosCliente(bool habilitado)
		{
			this.ClienteDetailsGrid.IsEnabled = habilitado;
			this.SaveButton.IsEnabled = habilitado;
			this.CancelButton.IsEnabled = habilitado;
			// The account button is only usable while the form is not in edit mode.
			this.CtaCteButton.IsEnabled = !habilitado;
			this.TipoPagoLabel.IsEnabled = habilitado;
			this.TipoPagoComboBox.IsEnabled = habilitado;
		}

		/// <summary>
		/// Requires a selected customer and a confirmation. On success it publishes branch changes
		/// the same way as a save, then reloads the grid before clearing the form.
		/// </summary>
		private void btnEliminar_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (!(ClientesDataGrid.SelectedItem is Cliente))
				{
					Wpf.Library.Util.ShowWarning(global::StringTable.Lookup(-210813395), global::StringTable.Lookup(-210827063));
					return;
				}
				if (Wpf.Library.Util.ShowQuestion(global::StringTable.Lookup(-210815310), global::StringTable.Lookup(-210822410)))
				{
					ResultadoOperacion resultado = this.objOrquestador.EliminarCliente(ClientesDataGrid.SelectedItem as Cliente);
					if (Wpf.Library.Util.EvaluarResultadoOperacion(resultado, global::StringTable.Lookup(-210822357))) {

						if (ElleVex.Modelo.Sucursales.Habilitado && !string.IsNullOrEmpty(resultado.XmlSucursales))  {
							var archivo = BaseUtil.GetTempFile(string.Format(global::StringTable.Lookup(-210822594), resultado.Id));
							File.AppendAllText(archivo, resultado.XmlSucursales);
							this.PublicarCambiosSuc(archivo);
						}

						this.CargarGrilla();
						this.LimpiarCliente();
						this.HabilitarDatosCliente(false);
						this.CtaCteButton.IsEnabled = false;
					}
				}
			}
			catch (Exception ex)
			{
				Wpf.Library.Util.HandleException(ex);
			}
		}

		private void btnCtaCte_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (!(ClientesDataGrid.SelectedItem is Cliente))
				{
					Wpf.Library.Util.ShowWarning(global::StringTable.Lookup(-210813395), global::StringTable.Lookup(-210827063));
					return;
				}
				// Opens the current-account view for the selected customer as a modal popup at
				// maximum popup size.
				ControlCtaCte controlCtaCte = new ControlCtaCte(ClientesDataGrid.SelectedItem as Cliente);
				Window popup = Wpf.Library.Util.CrearPopup(global::StringTable.Lookup(-210816239), Wpf.Library.Util.PopupMaxWidth, Wpf.Library.Util.PopupMaxHeight, controlCtaCte, false, false);
				popup.ShowDialog();
			}
			catch (Exception ex)
			{
				Wpf.Library.Util.HandleException(ex);
			}
		}

		/// <summary>
		/// First reverts unsaved changes on the previously bound customer, then binds the grid item
		/// itself, so edits change the object shown in the grid. Fiscal condition and province are
		/// selected by object, while price list and payment type are selected by id through
		/// SelectedValue.
		/// </summary>
		private void btnModificar_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (!(ClientesDataGrid.SelectedItem is Cliente))
				{
					Wpf.Library.Util.ShowWarning(global::StringTable.Lookup(-210813395), global::StringTable.Lookup(-210827063));
					return;
				}
				if (this.ClientesDataGrid.SelectedItem != null)
				{
					this.HabilitarDatosCliente(true);
				}
				this.DeshacerCambiosClienteSeleccionado();
				Cliente objCliente = ((Cliente)ClientesDataGrid.SelectedItem);
				this.ClienteDetailsGrid.DataContext = objCliente;
				this.CondicionFiscalComboBox.SelectedItem = objCliente.CondicionFiscal;
				this.ProvinciaComboBox.SelectedItem = objCliente.Provincia;
				this.ListaPreciosComboBox.SelectedValue = objCliente.idListaPrecios;
				this.TipoPagoComboBox.SelectedValue = objCliente.idTipoPago;
				this.IibbCheckBox.IsChecked = objCliente.IdIIBB == 1;
				this.ConvenioMultilateralCheckBox.IsChecked = objCliente.ConvenioMultilateral == 1;
			}
			catch (Exception ex)
			{
				Wpf.Library.Util.HandleException(ex);
			}
		}

		/// <summary>
		/// Enter or Down moves focus in a fixed order: name, document, fiscal condition, address,
		/// phone, province, locality, postal code, limit, notes, email, price list, payment type,
		/// then Save. Combo box handlers react only to Enter, leaving arrow keys to the combo box.
		/// </summary>
		private void RazonSocialTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (Wpf.Library.Util.Enter(e) || e.Key == Key.Down)
			{
				this.UpdateLayout();
				this.CuitTextBox.Focus();
			}
		}

		private void CuitTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (Wpf.Library.Util.Enter(e) || e.Key == Key.Down)
			{
				this.UpdateLayout();
				this.CondicionFiscalComboBox.Focus();
			}
		}

		private void CondicionFiscalComboBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (Wpf.Library.Util.Enter(e))
			{
				this.UpdateLayout();
				this.DireccionTextBox.Focus();
			}
		}

		private void DireccionTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (Wpf.Library.Util.Enter(e) || e.Key == Key.Down)
			{
				this.UpdateLayout();
				this.TelefonoTextBox.Focus();
			}
		}

		private void TelefonoTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (Wpf.Library.Util.Enter(e) || e.Key == Key.Down)
			{
				this.UpdateLayout();
				this.ProvinciaComboBox.Focus();
			}
		}

		private void ProvinciaComboBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (Wpf.Library.Util.Enter(e))
			{
				this.UpdateLayout();
				this.LocalidadTextBox.Focus();
			}
		}

		private void LocalidadTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (Wpf.Library.Util.Enter(e) || e.Key == Key.Down)
			{
				this.UpdateLayout();
				this.CodigoPostalTextBox.Focus();
			}
		}

		private void CodigoPostalTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (Wpf.Library.Util.Enter(e) || e.Key == Key.Down)
			{
				this.UpdateLayout();
				this.LimiteTextBox.Focus();
			}
		}

		private void LimiteTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (Wpf.Library.Util.Enter(e) || e.Key == Key.Down)
			{
				this.UpdateLayout();
				this.ObservacionesTextBox.Focus();
			}
		}

		private void ObservacionesTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (Wpf.Library.Util.Enter(e) || e.Key == Key.Down)
			{
				this.UpdateLayout();
				this.EmailTextBox.Focus();
			}
		}

		private void EmailTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (Wpf.Library.Util.Enter(e) || e.Key == Key.Down)
			{
				this.UpdateLayout();
				this.ListaPreciosComboBox.Focus();
			}
		}

		private void ListaPreciosComboBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (Wpf.Library.Util.Enter(e))
			{
				this.UpdateLayout();
				this.TipoPagoComboBox.Focus();
			}
		}

		private void cboTipoPago_KeyDown(object sender, KeyEventArgs e)
		{
			if (Wpf.Library.Util.Enter(e))
			{
				this.UpdateLayout();
				this.SaveButton.Focus();
			}
		}

		/// <summary>
		/// Starts with focus on the name field and no grid selection; any exception here is
		/// ignored.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				RazonSocialTextBox.Focus();
				this.ClientesDataGrid.SelectedIndex = -1;
			}
			catch
			{
			}
		}

		#endregion Eventos

		#region PopUp

		/// <summary>
		/// When a popup closes, unsaved edits on the bound customer are reverted through
		/// GlobalEntities.DeshacerCambios.
		/// </summary>
		public void PopupCerrado(object sender, GenericEventArgs<bool> e)
		{
			this.DeshacerCambiosClienteSeleccionado();
		}

		private void DeshacerCambiosClienteSeleccionado()
		{
			GlobalEntities.DeshacerCambios(ClienteDetailsGrid.DataContext as Cliente);
		}
		#endregion PopUp

		private void btnLimpiar_Click(object sender, RoutedEventArgs e)
		{
			this.LimpiarCliente();
		}

		/// <summary>
		/// Non-decimal text only triggers a warning and sets the flag that makes
		/// ObservacionesTextBox_GotFocus send focus back. The text itself is kept.
		/// </summary>
		private void LimiteTextBox_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!string.IsNullOrEmpty(LimiteTextBox.Text) && !Wpf.Library.Util.EsDecimal(LimiteTextBox.Text))
			{
				this.banderaModificarLimite = true;
				Wpf.Library.Util.ShowWarning(global::StringTable.Lookup(-210822572), global::StringTable.Lookup(-210822334));
				return;
			}
		}

		/// <summary>
		/// The email pattern comes from the string table. A mismatch sets the flag read by
		/// ListaPreciosComboBox_GotFocus.
		/// </summary>
		private void EmailTextBox_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!string.IsNullOrEmpty(EmailTextBox.Text) && !Regex.IsMatch(EmailTextBox.Text, global::StringTable.Lookup(-210822265)))
			{
				this.banderaModificarEmail = true;
				Wpf.Library.Util.ShowWarning(global::StringTable.Lookup(-210822572), global::StringTable.Lookup(-210822169));
				return;
			}
		}

		/// <summary>
		/// Runs only when the country requires document validation. Non-numeric text is flagged
		/// when no condition is selected or the condition is not ConsumidorFinal, and
		/// CondicionFiscalComboBox_GotFocus then returns focus here.
		/// </summary>
		private void CuitTextBox_LostFocus(object sender, RoutedEventArgs e)
		{
			CondicionFiscal condicionFiscal = CondicionFiscalComboBox.SelectedItem as CondicionFiscal;
			if (OrquestadorRegionalizacion.RequiereValidarCuitClienteByPais() && !string.IsNullOrEmpty(CuitTextBox.Text) && !Wpf.Library.Util.EsDecimal(CuitTextBox.Text))
			{
				if (condicionFiscal == null || condicionFiscal.id != (int)CondicionFiscalEnum.ConsumidorFinal)
				{
					this.banderaModificarCuit = true;
					Wpf.Library.Util.ShowWarning(global::StringTable.Lookup(-210822572), global::StringTable.Lookup(-210824177));
					return;
				}
			}
		}

		/// <summary>
		/// Reads the notes flag; if set, it sends focus back to notes and clears the flag.
		/// </summary>
		private void EmailTextBox_GotFocus(object sender, RoutedEventArgs e)
		{
			if (banderaModificarObservaciones)
			{
				this.ObservacionesTextBox.Focus();
				this.banderaModificarObservaciones = false;
				return;
			}
		}

		/// <summary>
		/// Consumes the flag set by LimiteTextBox_LostFocus and puts focus back on the limit field.
		/// </summary>
		private void ObservacionesTextBox_GotFocus(object sender, RoutedEventArgs e)
		{
			if (banderaModificarLimite)
			{
				this.LimiteTextBox.Focus();
				this.banderaModificarLimite = false;
				return;
			}
		}

		/// <summary>
		/// Consumes the flag set by CuitTextBox_LostFocus and puts focus back on the document
		/// field.
		/// </summary>
		private void CondicionFiscalComboBox_GotFocus(object sender, RoutedEventArgs e)
		{
			if (banderaModificarCuit)
			{
				this.CuitTextBox.Focus();
				this.banderaModificarCuit = false;
				return;
			}
		}

		/// <summary>
		/// Reads the phone flag; if set, it sends focus back to the phone field and clears the
		/// flag.
		/// </summary>
		private void ProvinciaComboBox_GotFocus(object sender, RoutedEventArgs e)
		{
			if (banderaModificarTelefono)
			{
				this.TelefonoTextBox.Focus();
				this.banderaModificarTelefono = false;
				return;
			}
		}

		/// <summary>
		/// Consumes the flag set by EmailTextBox_LostFocus and puts focus back on the email field.
		/// </summary>
		private void ListaPreciosComboBox_GotFocus(object sender, RoutedEventArgs e)
		{
			if (banderaModificarEmail)
			{
				this.EmailTextBox.Focus();
				this.banderaModificarEmail = false;
				return;
			}
		}

		/// <summary>
		/// Edits the current-account limit of the selected customer, which must already be saved
		/// (id 0 is rejected). The dialog is prefilled with the limit stored in the file, or 0 when
		/// there is no entry, formatted with a format string from the string table.
		/// BuscarPendiente_InputOk stores the result.
		/// </summary>
		private void btnCtaCte_Click_1(object sender, RoutedEventArgs e)
		{
			try {
				var cli = ClientesDataGrid.SelectedItem as Cliente;
				if (!(cli is Cliente)) {
					Wpf.Library.Util.ShowWarning(global::StringTable.Lookup(-210824117), global::StringTable.Lookup(-210827063));
					this.RazonSocialTextBox.Focus();
					return;
				}
				if (cli.id == 0) {
					Wpf.Library.Util.ShowWarning(global::StringTable.Lookup(-210824117), global::StringTable.Lookup(-210824096));
					return;
				}

				var listaClientesExistentes = BaseUtil.GetJSONDecryptedValueFromFile<List<ClienteCtaCteVO>>(BaseUtil.ArchivoCarpetaCC(global::StringTable.Lookup(-210821124)));
				
				decimal limiteCompra = 0;

				if (listaClientesExistentes != null) {
					var clienteCtaCte = listaClientesExistentes.Where(x =>x.IdCliente == cli.id).FirstOrDefault();

					if(clienteCtaCte != null)
						limiteCompra = clienteCtaCte.LimiteCtaCte;
				}
				
				var form = new InputWindow(global::StringTable.Lookup(-210824018), global::StringTable.Lookup(-210822572), limiteCompra.ToString(global::StringTable.Lookup(-210815439)), false);
				form.InputOk += new EventHandler<GenericEventArgs<string>>(this.BuscarPendiente_InputOk);
				form.ShowDialog();
			} catch (Exception ex) {
				Wpf.Library.Util.HandleException(ex);
			}
		}

		/// <summary>
		/// Parses the input with decimal.TryParse under the current culture and rejects text that
		/// is not a number. It rereads the file, creating an empty list when it returns null, then
		/// updates the matching entry or adds a new one, writes the file back and reloads the grid.
		/// For example, an entry for id 12 holding 100 becomes 250 after "250" is entered.
		/// </summary>
		private void BuscarPendiente_InputOk(object sender, GenericEventArgs<string> e) {
			try {
				decimal limite;
				if (!decimal.TryParse(e.Valor, out limite)) {
					Wpf.Library.Util.ShowWarning(global::StringTable.Lookup(-210824117), global::StringTable.Lookup(-210823956));
					return;
				}
				var orParam = new OrquestadorParametros();

				var listaClientesExistentes = BaseUtil.GetJSONDecryptedValueFromFile<List<ClienteCtaCteVO>>(BaseUtil.ArchivoCarpetaCC(global::StringTable.Lookup(-210821124)));
				
				if (listaClientesExistentes == null)
					listaClientesExistentes = new List<ClienteCtaCteVO>();

				// Relies on the grid selection still being the customer the modal dialog was
				// opened for.
				var cliActual = ClientesDataGrid.SelectedItem as Cliente;
				var cliente = listaClientesExistentes.Where(x =>x.IdCliente == cliActual.id).FirstOrDefault(); 
				if(cliente == null) {
					cliente = new ClienteCtaCteVO() {
						IdCliente = cliActual.id,
						Nombre = cliActual.razonSocial,
						LimiteCtaCte = limite
					};
					listaClientesExistentes.Add(cliente);
				} else {
					cliente.LimiteCtaCte = limite;
				}
				
				BaseUtil.SaveJSONEncryptedValueToFile(BaseUtil.ArchivoCarpetaCC(global::StringTable.Lookup(-210821124)), listaClientesExistentes);

				Wpf.Library.Util.ShowInfo(global::StringTable.Lookup(-210824117), global::StringTable.Lookup(-210823919));

				CargarGrilla();

			} catch (Exception ex) {
				Wpf.Library.Util.HandleException(ex);
			}
		}

        private void btnVerMasMenos_Click(object sender, RoutedEventArgs e)
        {
            // The button text holds the view state. The compared text must match the lowercase
            // form of one of the texts set in VerMenos and VerMas, or the toggle never
            // switches back.
            if (ToggleDetailsButton.Content.ToString().ToLower() != global::StringTable.Lookup(-210823873))
                this.VerMas();
            else
                this.VerMenos();
        }

        #region IResizeControl

        /// <summary>
        /// VerMenos asks the host for Width times this factor; a width of 1000 requests 650.
        /// </summary>
        public double ResizeFactor { get { return 0.65; } }

        /// <summary>
        /// Compact layout. It hides phone, limit, email, payment type and the details group, and
        /// moves document, address and province into column 1 at rows 3 to 5, with locality at row
        /// 6. Detail columns 2 and 3 and search columns 0 and 1 get zero width. The labels of
        /// hidden fields now caption the moved controls, so TelefonoLabel shows the document name
        /// and LimiteLabel the province. Errors are only logged.
        /// </summary>
        public void VerMenos()
        {
            try
            {
                this.TelefonoLabel.Text = new ValueCuitConverter().ObtenerCuitNombreByPais(true);
                this.TelefonoTextBox.Visibility = System.Windows.Visibility.Collapsed;
                this.LocalidadLabel.Text = global::StringTable.Lookup(-210823857);
                this.LimiteLabel.Text = new ValueProvinciaConverter().Convert();
                this.LimiteTextBox.Visibility = System.Windows.Visibility.Collapsed;
                this.EmailLabel.Text = global::StringTable.Lookup(-210823840);
                this.EmailTextBox.Visibility = System.Windows.Visibility.Collapsed;
                this.CuitTextBox.SetValue(Grid.RowProperty, 3);
                this.CuitTextBox.SetValue(Grid.ColumnProperty, 1);
                this.DireccionTextBox.SetValue(Grid.RowProperty, 4);
                this.DireccionTextBox.SetValue(Grid.ColumnProperty, 1);
                this.ProvinciaComboBox.SetValue(Grid.RowProperty, 5);
                this.ProvinciaComboBox.SetValue(Grid.ColumnProperty, 1);
                this.LocalidadTextBox.SetValue(Grid.RowProperty, 6);
                this.TipoPagoLabel.Visibility = System.Windows.Visibility.Collapsed;
                this.TipoPagoComboBox.Visibility = System.Windows.Visibility.Collapsed;
                this.ClienteDetailsGrid.ColumnDefinitions[2].Width = new GridLength(0);
                this.ClienteDetailsGrid.ColumnDefinitions[3].Width = new GridLength(0);
                this.SearchGrid.ColumnDefinitions[0].Width = new GridLength(0);
                this.SearchGrid.ColumnDefinitions[1].Width = new GridLength(0);
                this.DetailsGroupBox.Visibility = System.Windows.Visibility.Collapsed;
                this.ToggleDetailsButton.Content = global::StringTable.Lookup(-210823823);

                if (Resize != null) Resize(this, new GenericEventArgs<double>(this.Width * this.ResizeFactor));
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Restores the full layout. Document, address and province return to column 3 at rows 0 to
        /// 2, locality to row 4, and the column widths are restored. It also resets CuitLabel and
        /// asks the host for WindowWidth. Errors are only logged.
        /// </summary>
        public void VerMas()
        {
            try
            {
                this.TelefonoLabel.Text = global::StringTable.Lookup(-210823809);
                this.CuitLabel.Text = new ValueCuitConverter().ObtenerCuitNombreByPais(true);
                this.TelefonoTextBox.Visibility = System.Windows.Visibility.Visible;
                this.LocalidadLabel.Text = global::StringTable.Lookup(-210823840);
                this.LimiteLabel.Text = global::StringTable.Lookup(-210823793);
                this.LimiteTextBox.Visibility = System.Windows.Visibility.Visible;
                this.EmailLabel.Text = global::StringTable.Lookup(-210823772);
                this.EmailTextBox.Visibility = System.Windows.Visibility.Visible;
                this.CuitTextBox.SetValue(Grid.RowProperty, 0);
                this.CuitTextBox.SetValue(Grid.ColumnProperty, 3);
                this.DireccionTextBox.SetValue(Grid.RowProperty, 1);
                this.DireccionTextBox.SetValue(Grid.ColumnProperty, 3);
                this.ProvinciaComboBox.SetValue(Grid.RowProperty, 2);
                this.ProvinciaComboBox.SetValue(Grid.ColumnProperty, 3);
                this.LocalidadTextBox.SetValue(Grid.RowProperty, 4);
                this.TipoPagoLabel.Visibility = System.Windows.Visibility.Visible;
                this.TipoPagoComboBox.Visibility = System.Windows.Visibility.Visible;
                this.ClienteDetailsGrid.ColumnDefinitions[0].Width = new GridLength(100);
                this.ClienteDetailsGrid.ColumnDefinitions[1].Width = new GridLength(100, GridUnitType.Star);
                this.ClienteDetailsGrid.ColumnDefinitions[2].Width = new GridLength(100);
                this.ClienteDetailsGrid.ColumnDefinitions[3].Width = new GridLength(100, GridUnitType.Star);
                this.SearchGrid.ColumnDefinitions[0].Width = new GridLength(100);
                this.SearchGrid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
                this.DetailsGroupBox.Visibility = System.Windows.Visibility.Visible;
                this.ToggleDetailsButton.Content = global::StringTable.Lookup(-210823759);
                if (Resize != null) Resize(this, new GenericEventArgs<double>(this.WindowWidth));
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Shows the warning only when there is neither a grid selection nor a bound customer;
        /// either one is enough to open the seller picker.
        /// </summary>
        private void btnSeleccionarVendedor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!(ClientesDataGrid.SelectedItem is Cliente) && ClienteDetailsGrid.DataContext == null){
					Wpf.Library.Util.ShowWarning(global::StringTable.Lookup(-210813395), global::StringTable.Lookup(-210827063));
					return;
				}

				var control = new ControlSeleccionarVendedor();
				control.ObtenerVendedor += new EventHandler<GenericEventArgs<Vendedor>>(this.Control_ObtenerVendedor);
				var p = Wpf.Library.Util.CrearPopup(global::StringTable.Lookup(-210823743), 320, 345, control,false,false);
				p.ShowDialog();

			}
			catch (Exception ex)
			{
				Wpf.Library.Util.HandleException(ex);
			}
		}

		/// <summary>
		/// With no customer bound, the seller is associated at once with the grid selection and the
		/// grid reloads. During an edit it is only stored, is applied after the next successful
		/// save, and is dropped if the form is cleared first.
		/// </summary>
		private void Control_ObtenerVendedor(object sender, GenericEventArgs<Vendedor> e)
		{
			try
			{
				if (ClienteDetailsGrid.DataContext == null)
				{
					var cliente = this.ClientesDataGrid.SelectedItem as Cliente;
					this.objOrquestador.AsociarVendedor(cliente, e.Valor);
					this.CargarGrilla();
				}
				else
				{
					this.objVendedor = e.Valor;
				}

			}
			catch (Exception ex)
			{
				Wpf.Library.Util.HandleException(ex);
			}
		}

		/// <summary>
		/// The video name returned to the host comes from the string table.
		/// </summary>
		public string NombreVideo { get { return global::StringTable.Lookup(-210823714); } }

		#endregion IResizeControl
    }
}
