using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Modelo;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Un control para editar categorías
    /// </summary>
    public sealed partial class ControlEditorCategorias : UserControl, IPopupChild
    {
        #region Clase privada

        /// <summary>
        /// El orquestador
        /// </summary>
        private readonly OrquestadorCategorias _orquestador = new OrquestadorCategorias();

        /// <summary>
        /// La categoria seleccionada para editar
        /// </summary>
        private Categoria categoriaSeleccionadaParaEditar;

        /// <summary>
        /// Evento que se lanza cuando se guarda la categoria
        /// </summary>
        private EventHandler<GenericEventArgs<string>> eguardado;

        /// <summary>
        /// El nombre de categoria guardado
        /// </summary>
        private string nombreCategoriaGuardado = string.Empty;

        /// <summary>
        /// La categoria que fue usada anteriormente en productos, y se va a pasar productos a una nueva categoria
        /// </summary>
        private Categoria categoriaAPasarLosProductos;

        #endregion

        #region Constructores

        /// <summary>
        /// Inicializa la pantalla
        /// </summary>
        public ControlEditorCategorias()
        {
            InitializeComponent();            
            CargarCategorias();
            TitleTextBlock.Text = ReportResources.GetHelpMessage();
            Unloaded += ControlEditorCategorias_Unloaded;
        }

        /// <summary>
        /// Abre el control con un nombre ya cargado
        /// </summary>
        /// <param name="nombreCategoria"></param>
        public ControlEditorCategorias(string nombreCategoria)
        {
            InitializeComponent();
            CargarCategorias();
            // Enters name-editing mode and clears the box first, so the given name must be
            // assigned after this call or it would be wiped.
            TerminarEditarCategoria();
            NameTextBox.Text = nombreCategoria;
            TitleTextBlock.Text = ReportResources.GetHelpMessage();
            Unloaded += ControlEditorCategorias_Unloaded;
        }

        #endregion

        #region Eventos

        /// <summary>
        /// Evento que se lanza cuando se guarda la categoria
        /// </summary>
        public void AddCategoryFileSaved(EventHandler<GenericEventArgs<string>> evento)
        {
            eguardado += evento;
        }

        /// <summary>
        /// Evento que se lanza cuando se guarda la categoria
        /// </summary>
        public void RemoveCategoryFileSaved(EventHandler<GenericEventArgs<string>> evento)
        {
            eguardado -= evento;
        }

        /// <summary>
        /// Recibe aviso de que se cerro el control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ControlEditorCategorias_Unloaded(object sender, RoutedEventArgs e)
        {
            if (eguardado != null)
            {
                // Raised on every unload, including when nothing was saved. In that case the
                // argument is an empty string.
                eguardado(this, new GenericEventArgs<string>(nombreCategoriaGuardado));
            }
        }

        #endregion

        #region Carga de datos

        /// <summary>
        /// Carga las categorias
        /// </summary>
        private void CargarCategorias()
        {
            try
            {
                var resListar = _orquestador.ListarCategorias();
                // On failure the list keeps its previous items.
                if (!Util.EvaluarResultadoOperacionSinOk(resListar, Mensajes.titVentanaNeg)){
                    return;    
                }                
                CategoriesList.ItemsSource = resListar.Valores;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        #endregion

        #region Eventos para editar categoria

        /// <summary>
        /// Ve los detalles de la categoria seleccionada
        /// </summary>
        /// <param name="sender">El que lanzo este evento</param>
        /// <param name="e">Contiene informacion acerca de este evento</param>
        private void btnEditar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (CategoriesList.SelectedItem == null)
                {
                    Util.ShowWarning(Mensajes.titVentanaNeg, Mensajes.debeSelecCategoriaEditar);
                    return;
                }
                // Items are expected to be Categoria. Anything else gives null, and the next line
                // throws into the handler below.
                categoriaSeleccionadaParaEditar = CategoriesList.SelectedItem as Categoria;
                NameTextBox.Text = categoriaSeleccionadaParaEditar.descripcion;
                EditarCategoria(false);                
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        #endregion

        #region Eventos de eliminación de categorias

        /// <summary>
        /// Elimina una categoría
        /// </summary>
        /// <param name="sender">El que lanzo este evento</param>
        /// <param name="e">Contiene informacion acerca de este evento</param>
        private void btnEliminar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (CategoriesList.SelectedItem == null)
                {
                    Util.ShowWarning(Mensajes.titVentanaNeg, Mensajes.debeSelecCategoriaEliminar);
                    return;
                }
                if (!Util.ShowQuestion(Mensajes.titVentanaNeg, Mensajes.realmenteQuiereEliminarCategoria))
                {
                    return;
                }
                var categoria = CategoriesList.SelectedItem as Categoria;
                ResultadoOperacion res;

                // si tiene articulos la categoria, hay que pasarlos a otra
                if (_orquestador.HayProductosConCategoriaAsociada(categoria))
                {
                    if (!Util.ShowQuestion(Mensajes.titVentanaNeg, Mensajes.antesDeEliminarCategoriaTieneQueSeleccionar))
                    {
                        return;
                    }
                    var wucBuscar = new ControlBuscadorCategoria(categoria);
                    wucBuscar.SubscribeCategorySelected(wucBuscarCategoria_CategoriaSeleccionada);
                    var popup = Util.CrearPopup(Mensajes.tituloInformacion, 600, 300, wucBuscar, false, false);                    
                    // Set before the modal popup opens because
                    // wucBuscarCategoria_CategoriaSeleccionada reads it while the dialog is still
                    // showing. It is set after subscribing, but nothing can fire until ShowDialog
                    // runs.
                    categoriaAPasarLosProductos = categoria;
                    
                    // ShowDialog returns a nullable bool. Deletion goes ahead only when it is
                    // true; closing the popup any other way clears the pending category and keeps
                    // the category.
                    if (popup.ShowDialog() != true)
                    {
                        categoriaAPasarLosProductos = null;
                        return;    
                    }
                }
                res = _orquestador.EliminarCategoria(categoria);
                if (Util.EvaluarResultadoOperacion(res, Mensajes.titVentanaNeg))
                {
                    // Crea el archivo para determinar a que sucursales corresponde
                    var fileName = string.Format(Strings.PATH_XML_CATEGORIA_SUCURSALES, res.Id);
                    // Written whenever the deletion succeeds, whether or not branches are enabled.
                    // AppendAllText creates the file if missing and otherwise adds to it.
                    // Publishing still depends on the checks inside PublicarCambios_Sync.
                    File.AppendAllText(fileName, res.XmlSucursales);

                    // primero refresco la cache y luego publico los cambios a las sucursales
                    Cache.RefrescarCacheCategorias(false);
                    PublicarCambios_Sync(fileName);

                    // Returns to list mode and reloads so the deleted category disappears from the
                    // list.
                    EditarCategoria(true);
                    CargarCategorias();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Recibe el callback de la categoria seleccionada
        /// </summary>
        /// <param name="sender">El que lanzo este evento</param>
        /// <param name="e">Contiene la categoria seleccionada</param>
        private void wucBuscarCategoria_CategoriaSeleccionada(object sender, GenericEventArgs<Categoria> e)
        {
            try
            {
                // Products are moved as soon as a target is picked, before the popup closes and
                // before EliminarCategoria runs. The field is cleared afterwards so a later
                // selection cannot reuse the old source.
                _orquestador.PasarProductosACategoria(categoriaAPasarLosProductos, e.Valor);
                categoriaAPasarLosProductos = null;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        #endregion

        #region Eventos para guardar categoria

        /// <summary>
        /// Guarda los cambios a la categoria actual
        /// </summary>
        /// <param name="sender">El que lanzo este evento</param>
        /// <param name="e">Contiene informacion acerca de este evento</param>
        private void btnGuardarCategoria_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(NameTextBox.Text.Trim()))
                {
                    Util.ShowWarning(Mensajes.tituloInformacion, Mensajes.debeIngNombreCategoria);
                    return;
                }
                if (!Util.EsNombreValido(NameTextBox.Text.Trim()))
                {
                    Util.ShowWarning(Mensajes.tituloInformacion, Mensajes.nombreIngIncorrecto);
                    return;
                }

                // Compruebo si el nombre que ingresó es el mismo que ya tenía -------------------------------
                // En ese caso, no necesito cuestionar si el usuario quiere modificar la descripción
                if (categoriaSeleccionadaParaEditar != null)
                {
                    // Exact, case-sensitive comparison against the untrimmed text. When the name
                    // is unchanged, nothing is saved and the form resets to list mode.
                    if (categoriaSeleccionadaParaEditar.descripcion == NameTextBox.Text)
                    {
                        // NuevaCategoria clears the selection, returns to list mode, reloads and
                        // empties the name box.
                        NuevaCategoria();
                        return;
                    }
                }
                //--------------------------------------------------------------------------------------------
                // el usuario ingreso una nueva descripción
                if (_orquestador.ExisteCategoria(NameTextBox.Text))
                {
                    Util.ShowWarning(Mensajes.tituloInformacion, Mensajes.existeCategoria);
                    return;
                }
                // A new category is created only when none was picked for editing. Otherwise the
                // selected instance is renamed in place.
                if (categoriaSeleccionadaParaEditar == null)
                {
                    categoriaSeleccionadaParaEditar = _orquestador.CrearCategoria(NameTextBox.Text);
                }
                categoriaSeleccionadaParaEditar.descripcion = NameTextBox.Text;
                // Recorded before the save result is known. The Unloaded handler reports it even
                // if GuardarCategoria fails.
                nombreCategoriaGuardado = NameTextBox.Text;
                var resGuardar = _orquestador.GuardarCategoria(categoriaSeleccionadaParaEditar);
                if (Util.EvaluarResultadoOperacion(resGuardar, Mensajes.titVentanaNeg))
                {
                    // When branches are disabled or the result carries no branch XML, no file is
                    // written and nothing is published.
                    if (ElleVex.Modelo.Sucursales.Habilitado && !string.IsNullOrEmpty(resGuardar.XmlSucursales))
                    {
                        // Crear el archivo para determinar a que sucursales corresponde
                        var writePath = string.Format(Strings.PATH_XML_CATEGORIA_SUCURSALES, resGuardar.Id);
                        File.AppendAllText(writePath, resGuardar.XmlSucursales);

                        // publico los cambios a las otras sucursales
                        PublicarCambios_Sync(writePath);
                    }

                    NuevaCategoria();
                }

                // Runs after any save attempt that got past validation, even a failed one. It does
                // not run on the early returns above.
                Cache.RefrescarCacheCategorias(false);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Publica los cambios en esta sucursal a las remotas
        /// </summary>
        /// <param name="filePath">El path de los datos a actualizar</param>
        private void PublicarCambios_Sync(string filePath)
        {
            try
            {
                // Publishing needs branches enabled and extended security off. Otherwise the file
                // already written stays in place and no popup is shown.
                if (ElleVex.Modelo.Sucursales.Habilitado && !Cache.Configuraciones.UsaSeguridadExtendida)
                {
                    var sp = new ControlPublicarCambiosSucursales(filePath, false);
                    var window = Util.CrearPopup(Mensajes.tituloActualizandoServidoresRemotos, 420, 400, sp, false, false);
                    // Blocks until the publishing popup closes, so the caller's next step (reset
                    // or reload) waits for it. The dialog result is ignored.
                    window.ShowDialog();
                }               
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Empieza de nuevo con una nueva categoria
        /// </summary>
        private void NuevaCategoria()
        {
            categoriaSeleccionadaParaEditar = null;
            EditarCategoria(true);
            CargarCategorias();
            NameTextBox.Clear();
        }

        /// <summary>
        /// Cambia el estado de editor de categorias
        /// </summary>
        /// <param name="editando">true habilita editar y eliminar desde la lista, false habilita la edicion del nombre</param>
        private void EditarCategoria(bool editando)
        {
            // True means list mode: Edit and Delete are enabled and the name box with Save/Cancel
            // is disabled. False is the reverse. NewButton is never touched. ListActionsPanel
            // contains EditActionsPanel, so disabling it disables the name box too.
            EditButton.IsEnabled = editando;
            DeleteButton.IsEnabled = editando;
            EditActionsPanel.IsEnabled = !editando;
            ListActionsPanel.IsEnabled = !editando;
        }

        /// <summary>
        /// Empieza a cargar una nueva categoria
        /// </summary>
        /// <param name="sender">El que lanzo este evento</param>
        /// <param name="e">Contiene informacion acerca de este evento</param>
        private void btnNuevo_Click(object sender, RoutedEventArgs e)
        {
            TerminarEditarCategoria();            
        }

        /// <summary>
        /// Limpia el nombre y habilita la edicion de la categoria
        /// </summary>
        private void TerminarEditarCategoria()
        {
            try
            {
                // limpia los campos y habilita la edicion
                categoriaSeleccionadaParaEditar = null;
                NameTextBox.Clear();
                EditarCategoria(false);
                // Applies the enabled state just set before moving focus into the name box.
                this.UpdateLayout();
                NameTextBox.Focus();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Si presiona Enter, pasa el foco al boton de guardar
        /// </summary>
        /// <param name="sender">El que lanzo este evento</param>
        /// <param name="e">Contiene informacion acerca de este evento</param>
        private void txtNombreCategoria_KeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e, NameTextBox))
            {
                // Same as above, but focus goes to Save, so Enter then Enter again saves.
                UpdateLayout();
                SaveButton.Focus();
            }
        }

        /// <summary>
        /// Cuando se carga el control, pone el cursor parpadeando en descripción
        /// </summary>
        /// <param name="sender">El que lanzo este evento</param>
        /// <param name="e">Contiene informacion acerca de este evento</param>
        private void ControlEditorCategorias_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A failed focus on load is ignored on purpose; it only affects where the cursor
                // starts.
                NameTextBox.Focus();
            }
            catch
            {                 
            }
        }

        /// <summary>
        /// Cancela la edicion y vuelve al estado inicial
        /// </summary>
        /// <param name="sender">El que lanzo este evento</param>
        /// <param name="e">Contiene informacion acerca de este evento</param>
        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            NuevaCategoria();
        }
        
        #endregion
    }
}
