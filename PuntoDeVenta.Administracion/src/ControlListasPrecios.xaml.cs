using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Modelo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Library;

namespace PuntoDeVenta
{
    public sealed partial class ControlListasPrecios : UserControl, IPopupChild, IPopupVideo
    {
        #region Variables
        /// <summary>
        /// Filled by iniciarListados and bound to the grid. It is replaced on every reload.
        /// </summary>
        List<ListaPrecios> listasPreciosCache;
        OrquestadorListaPrecios orquestador;
        ListaPrecios listaPreciosSeleccionada;
        /// <summary>
        /// True while an existing list is shown or edited, false while a new one is being created.
        /// Handlers that change typeComboBox.SelectedIndex set this first, because
        /// cbTipoListaPrecio_SelectionChanged opens the price popup only when it is false.
        /// </summary>
        bool datosCargadosPreciosParaCrear;
        /// <summary>
        /// Alternates on each Enter in the type combo: the first Enter opens the drop-down, the
        /// next one moves focus to the save button.
        /// </summary>
        bool habilitarEnterTipoListaPrecios = true;

        /// <summary>
        /// Prices captured from the popup for a list that is not saved yet. Null means none were
        /// captured, and guardarListaPrecios then will not create the list.
        /// </summary>
        List<Precios_ListaPrecios> precios_ListaPreciosSeleccionada;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ControlListasPrecios()
        {
            InitializeComponent();

            this.TitleTextBlock.Text = ReportResources.ControlListasPrecios_txtNotaEdicion;

            orquestador = new OrquestadorListaPrecios();

            iniciarListados();
            cargarTiposListasPrecios();
            nuevoRegistro();
        }

        /// <summary>
        /// Rellena el combobox con los tipos de listas de precios
        /// </summary>
        private void cargarTiposListasPrecios()
        {
            // Keys are list-type ids: 1 is discount-based and 2 is cost-based. Elsewhere the id is
            // taken as SelectedIndex + 1, so the entries must stay in this order with consecutive
            // keys from 1.
            Dictionary<int, string> dic = new Dictionary<int, string>();
            dic.Add(1, Idioma.ControlListasPrecios_txtListaDescuentos);
            dic.Add(2, Idioma.ControlListasPrecios_txtListaPrecios);

            typeComboBox.ItemsSource = dic;
        }

        /// <summary>
        /// Carga el listado 
        /// </summary>
        private void iniciarListados()
        {
            try
            {
                var resultado = orquestador.ObtenerListasPrecios();
                if (!Util.EvaluarResultadoOperacionSinOk(resultado, Idioma.ControlListasPrecios_msgMostrarListasPreciosError))
                    return;

                listasPreciosCache = resultado.Valores;

                // Se obtiene el % de aumento de la lista de precios a partir del nombre
                foreach (ListaPrecios lp in listasPreciosCache)
                {
                    string nombre = lp.nombre;

                    // Example: in "Mayoreo $15" the "$" is at position 8, so the text "15" is
                    // parsed. With no "$", IndexOf returns -1 and the whole name is parsed, but
                    // the posicion check below then discards the result.
                    int posicion = nombre.IndexOf("$");
                    decimal aux = Util.Parse(nombre.Substring(posicion + 1));

                    // Only a "$" followed by a positive value overwrites porcentaje. Otherwise the
                    // stored value stays.
                    if (posicion >= 0 && aux > 0)
                    {
                        lp.porcentaje = aux;
                    }
                }
                // Saves the percentages just set from the names before the grid is bound.
                GlobalEntities.SaveChanges();
                this.priceListsGrid.ItemsSource = listasPreciosCache;
                // Starts with no row selected. dgListasPrecios_SelectionChanged ignores a null
                // selection.
                this.priceListsGrid.SelectedItem = null;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Debe establecer el estado inicial del formulario
        /// </summary>
        private void limpiarFormulario()
        {
            this.nameTextBox.Clear();
            this.detailsGrid.DataContext = null;
            this.detailsGrid.IsEnabled = false;
            this.datosCargadosPreciosParaCrear = false;
            this.typeComboBox.IsEnabled = true;
            // With the flag false and the index at -1, cbTipoListaPrecio_SelectionChanged returns
            // without opening the popup.
            this.typeComboBox.SelectedIndex = -1;

            // Se inicializa en null para indicar que no hay ninguna nueva lista de precio
            this.precios_ListaPreciosSeleccionada = null;
            this.listaPreciosSeleccionada = null;
        }

        /// <summary>
        /// Se muestran los detalles del item listaPrecios seleccionado
        /// </summary>
        private void dgListasPrecios_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (this.priceListsGrid.SelectedItem != null)
                {
                    this.listaPreciosSeleccionada = this.priceListsGrid.SelectedItem as ListaPrecios;

                    this.desactivarBotonesListaPrecios(true);

                    this.detailsGrid.DataContext = listaPreciosSeleccionada;
                    // Set before SelectedIndex below so the type combo's handler does not open the
                    // price popup for a list that already exists.
                    this.datosCargadosPreciosParaCrear = true; // Hay que decir que está editando
                    this.typeComboBox.IsEnabled = false;

                    // Maps idTipoLista back to the combo index (1 → 0, 2 → 1). A list with no type
                    // gives -1.
                    this.typeComboBox.SelectedIndex = listaPreciosSeleccionada.idTipoLista.HasValue ? listaPreciosSeleccionada.idTipoLista.Value - 1 : -1;

                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Guarda
        /// </summary>
        private void guardarListaPrecios(object sender, RoutedEventArgs e)
        {
            guardarListaPrecios();
        }

        /// <summary>
        /// Guarda Lista de alores
        /// </summary>
        private void guardarListaPrecios()
        {
            try
            {
                ResultadoOperacion resultado = null;

                // Validaciones para no tener valores vacíos
                if (this.nameTextBox.Text.Trim().Length == 0)
                {
                    Util.ShowWarning(Idioma.General_msgValidarTituloBuscar, Idioma.ControlListasPrecios_msgCrearErrorValidarNombreVacio);
                    return;
                }

                if (this.typeComboBox.SelectedIndex == -1)
                {
                    // no se seleccionó ningún tipo de lista
                    Util.ShowWarning(Idioma.General_msgValidarTituloBuscar, Idioma.ControlListasPrecios_msgCrearErrorValidarTipoListaVacio);
                    return;
                }

                // Create path: the new list is saved together with the prices captured from the
                // popup.
                if (!datosCargadosPreciosParaCrear)
                {
                    ListaPrecios lpr = new ListaPrecios();
                    lpr.nombre = this.nameTextBox.Text;
                    lpr.idTipoLista = this.typeComboBox.SelectedIndex + 1;
                    lpr.porcentaje = Util.Parse(this.percentageTextBox.Text);

                    // No fue posible capturar los datos relacionados con el precio
                    if (this.precios_ListaPreciosSeleccionada == null)
                    {
                        Util.ShowWarning(Idioma.ControlListasPrecios_msgSIN_precios_ListaPrecios, Idioma.ControlListasPrecios_msgGUARDAR_PRECIOS);

                        this.cambiarPrecios(lpr.idTipoLista.Value, null);
                        return;
                    }


                    resultado = orquestador.GuardarListaPrecios(lpr, this.precios_ListaPreciosSeleccionada);
                }
                else
                {
                    this.listaPreciosSeleccionada.nombre = this.nameTextBox.Text;
                    this.listaPreciosSeleccionada.idTipoLista = this.typeComboBox.SelectedIndex + 1;
                    this.listaPreciosSeleccionada.porcentaje = Util.Parse(this.percentageTextBox.Text);

                    resultado = orquestador.ActualizarListaPrecios(this.listaPreciosSeleccionada);
                }

                //Disparará un mensaje informativo si es que tuvo éxito
                if (Util.EvaluarResultadoOperacion(resultado, Idioma.ControlListasPrecios_msgEditarListaPreciosExito))
                {
                    limpiarFormulario();
                    iniciarListados();
                    this.datosCargadosPreciosParaCrear = false;

                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Limpie los campos para crear un nuevo registro, y habilita el formulario
        /// </summary>
        private void nuevoRegistro(object sender, RoutedEventArgs e)
        {
            nuevoRegistro();
        }

        /// <summary>
        /// Limpie los campos para crear un nuevo registro, y habilita el formulario
        /// </summary>
        private void nuevoRegistro()
        {
            try
            {
                this.detailsGrid.IsEnabled = true;
                this.detailsGrid.DataContext = new ListaPrecios();
                this.typeComboBox.IsEnabled = true;

                // Create mode. Resetting SelectedItem below gives index -1, and the type combo
                // handler returns on that.
                datosCargadosPreciosParaCrear = false;
                this.typeComboBox.SelectedItem = null;

                desactivarBotonesListaPrecios(false);
                this.nameTextBox.Focus();
            }
            catch (Exception ex)
            {
                this.detailsGrid.DataContext = new ListaPrecios();
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Anulará el registro seleccionado en el listado 
        /// </summary>
        private void eliminarRegistro(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.listaPreciosSeleccionada == null)
                {
                    Util.ShowWarning(Idioma.ControlListasPrecios_msgConTituloError, Idioma.ControlListaPrecio_msgEliminarErrorObjetoNulo);
                    return;
                }

                if (Util.ShowQuestion(global::StringTable.Lookup(-210815310), Idioma.ControlListasPrecios_msgEliminarConfirmacion, null))
                {
                    // The form is cleared and the grid reloaded whatever result Anular returns.
                    Util.EvaluarResultadoOperacion(orquestador.Anular(this.listaPreciosSeleccionada), Idioma.ControlListasPrecios_msgEliminarExito);
                    limpiarFormulario();
                    this.iniciarListados();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Se Activará el campo que solicita el porcentaje de la lista de precios y abrirá el campo de los Descuentos en la Lista de Precios
        /// </summary>
        private void activarModoEdicion(object sender, RoutedEventArgs e)
        {
            if (this.listaPreciosSeleccionada == null)
            {
                Util.ShowWarning(Idioma.ControlListasPrecios_msgConTituloError, Idioma.ControlListasPrecios_msgEditarErrorListaNoSeleccionada);
                return;
            }

            // Set before the combo index changes, so the popup opens only through the explicit
            // call at the end, which passes the list id.
            datosCargadosPreciosParaCrear = true;
            desactivarControles(true);

            this.typeComboBox.IsEnabled = false;

            try
            {
                int idListaPrecio = this.listaPreciosSeleccionada.id;
                
                this.nameTextBox.Text = this.listaPreciosSeleccionada.nombre;
                
                if(this.listaPreciosSeleccionada.porcentaje.HasValue)
                    this.percentageTextBox.Text = this.listaPreciosSeleccionada.porcentaje.Value.ToString(Idioma.General_formatoNumero2Decimales);
                
                this.typeComboBox.SelectedIndex = this.listaPreciosSeleccionada.idTipoLista.HasValue ? this.listaPreciosSeleccionada.idTipoLista.Value - 1 : -1;

                // Id 0 means the list has not been stored yet. The fields are already filled when
                // this returns.
                if (idListaPrecio == 0)
                {
                    Util.ShowWarning(Idioma.ControlListasPrecios_msgConTituloError, Idioma.ControlListasPrecios_msgEditarErrorListaNoSeleccionada);
                    return;
                }

                if (!this.listaPreciosSeleccionada.idTipoLista.HasValue)
                {
                    Util.ShowWarning(Idioma.General_msgValidarTituloBuscar, Idioma.ControlListasPrecios_msgCrearErrorValidarTipoListaVacio);
                    return;
                }

                // Passing the id selects the popup constructor meant for an existing list.
                cambiarPrecios(this.listaPreciosSeleccionada.idTipoLista.Value, idListaPrecio);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Este método activa ó desactiva los controles de la ventana principal 
        /// </summary>
        /// <param name="habilitarControles">Parámetro boolean que habilita o desabilita los controles de la ventana </param>
        private void desactivarControles(bool habilitarControles)
        {
            this.detailsGrid.IsEnabled = habilitarControles; // Los campos del nombre y el porcentaje
        }

        private void desactivarBotonesListaPrecios(bool habilitarBotones)
        {
            this.deleteButton.IsEnabled = habilitarBotones;
            this.editButton.IsEnabled = habilitarBotones;
        }

        /// <summary>
        /// Este evento sirve para activar o desactivar la teclas de control al cambiar de tipo de lista de precio
        /// </summary>
        private void cbTipoListaPrecio_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A type cannot be chosen before a name. Undoing the selection re-enters this handler
            // with index -1, and it returns at the next check.
            if (this.typeComboBox.SelectedIndex != -1 && this.nameTextBox.Text.Trim().Length == 0)
            {
                Util.ShowWarning(Idioma.General_msgValidarTituloBuscar, Idioma.ControlListasPrecios_msgCrearErrorValidarTipoListaVacio);
                this.typeComboBox.SelectedIndex = -1;
                this.nameTextBox.Focus();
                return;
            }

            if (datosCargadosPreciosParaCrear || this.typeComboBox.SelectedIndex == -1)
                return;

            // Index 0 becomes type 1 (discounts) and index 1 becomes type 2 (cost).
            this.cambiarPrecios(this.typeComboBox.SelectedIndex + 1);
        }

        /// <summary>
        /// Evento que se dispara cuando se debe de realizar la edición de los precios para la creación de la nueva lista
        /// </summary>
        /// <param name="tipoListaPrecios">tipo de lista de precio</param>
        /// <param name="idListaPrecio">Id de la lista de precios</param>
        private void cambiarPrecios(int tipoListaPrecios, int? idListaPrecio = null)
        {
            ControlEditarListaPreciosByDescuentos controlEditarListaPreciosByDescuentos;
            ControlEditarListaPrecios controlEditarListaPrecios;
            // Type 1 opens the discount editor. Any other value, including 2, opens the cost-based
            // editor.
            switch (tipoListaPrecios)
            {
                // es una lista de precios por descuento
                case 1:
                    if (idListaPrecio == null)
                        controlEditarListaPreciosByDescuentos = new ControlEditarListaPreciosByDescuentos(this.nameTextBox.Text, this.percentageTextBox.Text);
                    else
                        controlEditarListaPreciosByDescuentos = new ControlEditarListaPreciosByDescuentos(idListaPrecio.Value, this.nameTextBox.Text, this.percentageTextBox.Text);

                    controlEditarListaPreciosByDescuentos.AddPriceChangedHandler(capturarDatosSeleccionados);
                    controlEditarListaPreciosByDescuentos.DebeCerrar += ControlEditarListaPrecios_CapturarDatosSeleccionadosyGuardar;
                    Window ventanaEditarListaPreciosByDescuentos = Util.CrearPopup(Idioma.ControlListasPrecios_opcionEditarListaPrecios, Util.PopupMaxWidth, Util.PopupMaxHeight, controlEditarListaPreciosByDescuentos, false, false);
                    // ShowDialog blocks until the popup closes, so the handlers attached above can
                    // fire while it is open.
                    ventanaEditarListaPreciosByDescuentos.ShowDialog();
                    break;

                default:
                    // es una lista de precios dependiente del costo
                    if (idListaPrecio == null)
                        controlEditarListaPrecios = new ControlEditarListaPrecios(this.nameTextBox.Text, this.percentageTextBox.Text);
                    else
                        controlEditarListaPrecios = new ControlEditarListaPrecios(idListaPrecio.Value, this.nameTextBox.Text, this.percentageTextBox.Text);

                    controlEditarListaPrecios.AddPricesChanged(capturarDatosSeleccionados);
                    controlEditarListaPrecios.DebeCerrar += ControlEditarListaPrecios_CapturarDatosSeleccionadosyGuardar;
                    Window ventanaEditarListaPreciosByDescuentosAux = Util.CrearPopup(Idioma.ControlListasPrecios_opcionEditarListaPrecios, Util.PopupMaxWidth, Util.PopupMaxHeight, controlEditarListaPrecios, false, false);
                    ventanaEditarListaPreciosByDescuentosAux.ShowDialog();
                    break;
            }
        }

        /// <summary>
        /// Evento que se dispapara cuando ya se realizaron todas las operaciones y se debe de cerrar la ventana para la edición de precios para la nueva Lista
        /// </summary>
        private void ControlEditarListaPrecios_CapturarDatosSeleccionadosyGuardar(object sender, GenericEventArgs<bool> e)
        {
            // Once the popup finishes, the form resets and the lists reload, which drops any
            // captured prices.
            limpiarFormulario();
            iniciarListados();
            this.datosCargadosPreciosParaCrear = false;
        }

        /// <summary>
        /// Obtendrá los precios que el usuario ha seleccionado para crear la lista de precios
        /// </summary>
        void capturarDatosSeleccionados(object sender, GenericEventArgs<Dictionary<decimal, List<Precios_ListaPrecios>>> e)
        {
            // Only the first dictionary entry is used: its key becomes the percentage and its list
            // becomes the captured prices. An empty dictionary gives key 0 and a null list, which
            // leaves nothing captured.
            this.percentageTextBox.Text = e.Valor.FirstOrDefault().Key.ToString(Idioma.General_formatoNumero2Decimales);
            this.precios_ListaPreciosSeleccionada = e.Valor.FirstOrDefault().Value;
        }

        /// <summary>
        /// Poniendo el foco cuando se carga el control
        /// </summary>
        private void controlListasPrecios_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.nameTextBox.Focus();
            }
            catch
            {
            }
        }

        private void txtNombre_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                // Marked handled so Enter only moves focus to the type combo.
                e.Handled = true;
                this.typeComboBox.Focus();
            }
        }

        private void cbTipoListaPrecio_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                if (habilitarEnterTipoListaPrecios)
                {
                    this.typeComboBox.IsDropDownOpen = true;
                    habilitarEnterTipoListaPrecios = false;
                }
                else
                {
                    this.saveButton.Focus();
                    habilitarEnterTipoListaPrecios = true;
                }
            }
        }
        
        /// <summary>
        /// Obtiene la vista para cerrarlo
        /// </summary>
        public string NombreVideo
        {
            get { return Idioma.ControlListasPrecios_opcionListasPrecios; }
        }
    }
}
