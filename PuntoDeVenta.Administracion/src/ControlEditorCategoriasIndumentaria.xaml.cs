/*
 * Lets the user browse, filter, create, edit and delete categories and choose which sizes belong
 * to each one. Categories load into a ListCollectionView filtered by the search box. Selecting one
 * fills the name box and a size grid, where checkbox clicks keep Talleactuales up to date next to
 * the originally linked Talleoriginales. Saving goes through OrquestadorCategorias, relinks the
 * sizes, refreshes the caches and, when branches are enabled, appends the returned XML to a
 * per-category file that a publishing popup receives. Deleting can first move products to another
 * category through a picker popup, and unloading reports the last saved name to subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Documents;
using System.IO;
using BaseLibrary;
using ElleVex.Entities.ValueObjects;
using ElleVex.Entities;
using ElleVex.Modelo;
using Wpf.Library;
using DataGrid = Microsoft.Windows.Controls.DataGrid;
using DataGridTextColumn = Microsoft.Windows.Controls.DataGridTextColumn;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlEditorCategoriasIndumentaria.xaml
    /// </summary>
    public sealed partial class ControlEditorCategoriasIndumentaria : UserControl, IPopupChild, IPopupChildClose, IPopupVideo
    {
        #region | Members |

        /// <summary>
        /// Shared orchestrator for listing, checks, saves and deletions; GuardarTalleCategoria and
        /// OBtenerTallesBaseGenerico create their own orchestrator instances instead.
        /// </summary>
        private OrquestadorCategorias _orquestador = new OrquestadorCategorias();
        /// <summary>
        /// Category being edited. Null means new-category mode, so btnGuardar_Click creates one
        /// through CrearCategoria. It is set by list selection and the edit button, and cleared by
        /// Cancelar and NuevoProducto.
        /// </summary>
        private Categoria _categoria;
        /// <summary>
        /// Size ids currently checked in the grid; check_Click adds and removes them and
        /// GuardarTalleCategoria links each one on save.
        /// </summary>
        private List<int> Talleactuales = new List<int>();
        /// <summary>
        /// Size ids linked when the category was loaded; HuboCambios compares them against
        /// Talleactuales to detect size changes.
        /// </summary>
        private List<int> Talleoriginales = new List<int>();
        /// <summary>
        /// Name of the last saved category; while it stays empty the unload handler raises no
        /// notice.
        /// </summary>
        private string Cambiocategoria = string.Empty;
        /// <summary>
        /// Category whose products await reassignment while the picker popup is open;
        /// buscadorCategorias_SeleccionarCategoria reads and clears it.
        /// </summary>
        private Categoria CategoriaAEliminar;

        #endregion

        #region | Constructor |

        /// <summary>
        /// InitializeComponent must run first because IniciarControles and IniciarGenerador use the
        /// named XAML elements.
        /// </summary>
        public ControlEditorCategoriasIndumentaria()
        {
            InitializeComponent();
            IniciarControles();
            IniciarGenerador();

            Talleactuales = new List<int>();
            this.Unloaded += ControlEditorCategorias_Unloaded;
        }

        /// <summary>
        /// Opens directly in new-category mode with a prefilled name.
        /// </summary>
        public ControlEditorCategoriasIndumentaria(string NombreNuevoProducto)
        {
            InitializeComponent();
            IniciarControles();
            IniciarGenerador();
            Talleactuales = new List<int>();

            // NuevoProducto clears nameTextBox, so the given name has to be assigned after this
            // call.
            NuevoProducto();
            nameTextBox.Text = NombreNuevoProducto;

            this.Unloaded += ControlEditorCategorias_Unloaded;
        }

        #endregion

        #region | Events |

        /// <summary>
        /// Delegate chain for the saved-name notice, managed only through the Add and Remove
        /// methods below.
        /// </summary>
        private EventHandler<GenericEventArgs<String>> AvisarGuardadoCategoria;

        /// <summary>
        /// This overload and the Categoria overload share a name; the handler's argument type picks
        /// the delegate chain.
        /// </summary>
        public void AddCategoryNameHandler(EventHandler<GenericEventArgs<String>> e)
        {
            this.AvisarGuardadoCategoria = (EventHandler<GenericEventArgs<String>>)System.Delegate.Combine(this.AvisarGuardadoCategoria, e);
        }

        public void RemoveCategoryNameHandler(EventHandler<GenericEventArgs<String>> e)
        {
            this.AvisarGuardadoCategoria = (EventHandler<GenericEventArgs<String>>)System.Delegate.Remove(this.AvisarGuardadoCategoria, e);
        }

        /// <summary>
        /// Delegate chain told which category was double-clicked in the list.
        /// </summary>
        private EventHandler<GenericEventArgs<Categoria>> SeleccionarCategoria;
        
        public void AddCategoryNameHandler(EventHandler<GenericEventArgs<Categoria>> e)
        {
            this.SeleccionarCategoria = (EventHandler<GenericEventArgs<Categoria>>)System.Delegate.Combine(this.SeleccionarCategoria, e);
        }

        public void RemoveCategoryNameHandler(EventHandler<GenericEventArgs<Categoria>> e)
        {
            this.SeleccionarCategoria = (EventHandler<GenericEventArgs<Categoria>>)System.Delegate.Remove(this.SeleccionarCategoria, e);
        }

        /// <summary>
        /// Reports the last saved name once the control is unloaded, and only if a save set
        /// Cambiocategoria.
        /// </summary>
        private void ControlEditorCategorias_Unloaded(object sender, RoutedEventArgs e)
        {
            if (AvisarGuardadoCategoria != null && !string.IsNullOrEmpty(Cambiocategoria))
            {
                AvisarGuardadoCategoria(this, new GenericEventArgs<string>(Cambiocategoria));
            }
        }

        #endregion

        #region | Methods |

        /// <summary>
        /// Reloads the full category list on every call and reapplies the search filter. On a
        /// failed result it returns and keeps the previous ItemsSource.
        /// </summary>
        private void IniciarControles()
        {
            try
            {
                ResultadoOperacionGenerica<List<Categoria>> resultadioCategorias = _orquestador.ListarCategorias();
                //Si hubo algun error, informar
                if (!Util.EvaluarResultadoOperacionSinOk(resultadioCategorias, "Editor de Categorías"))
                    return;

                ListCollectionView collectionView = new ListCollectionView(resultadioCategorias.Valores);
                collectionView.Filter = filterPredicate;

                categoryListBox.ItemsSource = collectionView;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Case-insensitive substring match of the description against the search text; an empty
        /// search shows every category. Example: "cam" matches "Camisas" because both sides are
        /// lowercased first.
        /// </summary>
        private bool filterPredicate(object item)
        {
            String filterString = searchTextBox.Text;
            Categoria categoria = (Categoria)item;

            if (!String.IsNullOrEmpty(filterString))
            {
                if (categoria.descripcion.ToLower().Contains(filterString.ToLower()))
                    return true;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Puts the selected category into edit mode: the list and buttons lock and the edit panel
        /// and size grid unlock.
        /// </summary>
        private void btnEditar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (categoryListBox.SelectedItem == null)
                {
                    Util.ShowWarning("Editor de Categorías", "Debe escoger una categoría para editar.");
                    return;
                }
                _categoria = categoryListBox.SelectedItem as Categoria;
                nameTextBox.Text = _categoria.descripcion;
               
                habilitarEdicionVentanaEditor(_categoria);
                cambiarhabilitacioncontroles(false);

            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Loads the lazy size links if needed, then shows a fresh grid of every size with the
        /// linked ones checked.
        /// </summary>
        private void habilitarEdicionVentanaEditor(Categoria categoria)
        {
            if (!categoria.CategoriaTalle.IsLoaded)
            {
                categoria.CategoriaTalle.Load();
            }

            // Crear una colección de objetos TalleGenerico que contenga obligatoriamente todos los talles y marca (bit "Selected=true") los
            // que pertenecen a la categoría
            IEnumerable<GenericItemVO> _GenericoResult = OBtenerTallesBaseGenerico();

            // The two id lists are refreshed here on every call, and emptied when the category
            // has no links.
            if (categoria.CategoriaTalle.Any())
            {
                // Both lists come from the same links, so HuboCambios sees no size change until a
                // checkbox is clicked.
                List<CategoriaTalle> listaCat= categoria.CategoriaTalle.ToList<CategoriaTalle>();
                Talleactuales = listaCat.Select(x => x.Talle.id).ToList();
                Talleoriginales = listaCat.Select(x => x.Talle.id).ToList();
                // Matching compares text: links to sizes 3 and 7 check the rows whose Clave is "3"
                // and "7" and leave every other row unchecked.
                foreach (GenericItemVO x in _GenericoResult)
                {
                    x.Selected = false;
                    foreach (CategoriaTalle element in listaCat)
                    {
                        if (x.Clave == element.Talle.id.ToString())
                        {
                            x.Selected = true;
                        }
                    }
                }
            }
            else
            {
                Talleactuales = new List<int>();
                Talleoriginales = new List<int>();
            }

            // Replaces the grid source with the newly built rows, so earlier check states are not
            // carried over.
            talleGrid.ItemsSource = _GenericoResult;
        }

        /// <summary>
        /// Delete flow: ask to confirm, reassign products if any, delete, write and publish the
        /// branch XML, then reload.
        /// </summary>
        private void btnEliminar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (categoryListBox.SelectedItem == null)
                {
                    Util.ShowWarning("Editor de Categorías", "Debe escoger una categoría para eliminar.");
                    return;
                }

                if (!Util.ShowQuestion("Editor de Categorías", "¿Realmente desea eliminar esta categoría?"))
                    return;

                //Cargar la categoria a ser eliminada
                Categoria categoriaEliminar = categoryListBox.SelectedItem as Categoria;

                BaseLibrary.ResultadoOperacion resultadoEliminacionCategoria;
                // When products use this category the user must confirm again and pick a target
                // category before deletion goes ahead.
                if (this._orquestador.HayProductosConCategoriaAsociada(categoriaEliminar))
                {
                    if (!Util.ShowQuestion("Editor de Categorías", "Existen productos asociados a la categoría que ha elegido. Al eliminar la categoría estos productos perderán su asociación." +
                        "¿Desea continuar con la operación?"))
                        return;

                    ControlBuscadorCategoria ctrlBuscadorCategoria = new ControlBuscadorCategoria(categoriaEliminar);
                    ctrlBuscadorCategoria.SubscribeCategorySelected(buscadorCategorias_SeleccionarCategoria);
                    // The picker's subscription moves the products while the dialog is open; only
                    // its dialog result decides whether deletion continues.
                    Popup popUp = Util.CrearPopup("Vincular productos con:", 600, 300, ctrlBuscadorCategoria, false);

                    //guardar la categoria que se quiere eliminar
                    this.CategoriaAEliminar = categoriaEliminar;

                    //esto traera elegida una categoria posterior a la eliminada
                    bool? result = popUp.ShowDialog();
                    //si no eligio reasignar eliminar, cierra el popup
                    if (!result.HasValue || result.HasValue && !result.Value)
                    {
                        this.CategoriaAEliminar = null;
                        return;
                    }
                }

                // Reached when no products are linked, or after the picker closed with a true
                // result.
                resultadoEliminacionCategoria = this._orquestador.EliminarCategoria(categoriaEliminar);
                if (Util.EvaluarResultadoOperacion(resultadoEliminacionCategoria, "Editor de Categorías"))
                {
                    // File name comes from the returned id, e.g. id 15 gives "categorias.15.xml"
                    // in the working directory; AppendAllText creates the file or adds to it.
                    string path = string.Format(@"categorias.{0}.xml", resultadoEliminacionCategoria.Id);
                    File.AppendAllText(path, resultadoEliminacionCategoria.XmlSucursales);
                    PublicarCambiosSucursales(path);
                    cambiarhabilitacioncontroles(true);
                    // Caches are refreshed before IniciarControles so the reloaded list reflects
                    // the deletion.
                    ElleVex.Modelo.Cache.RefrescarCacheCategorias();
                    ElleVex.Modelo.Cache.RefrescarCacheTalles();
                    IniciarControles();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Runs while the picker dialog is open: moves products from the pending category to the
        /// chosen one, then clears the pending field.
        /// </summary>
        void buscadorCategorias_SeleccionarCategoria(object sender, GenericEventArgs<Categoria> e)
        {
            try
            {
                this._orquestador.PasarProductosACategoria(this.CategoriaAEliminar, e.Valor);
                this.CategoriaAEliminar = null;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Save flow: validate the name, skip unchanged edits, reject duplicate new names, save,
        /// relink sizes, refresh and publish.
        /// </summary>
        private void btnGuardar_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // Stays true only for a new category; false marks edit mode, which makes the old
                // size links get deleted before relinking.
                bool guardarTalles = true;
             

                //Validar
                if (String.IsNullOrEmpty(nameTextBox.Text.Trim()))
                {
                    Util.ShowWarning("Editor de Categorías", "Debe propocionar un nombre para la categoría.");
                    return;
                }
                // Util.EsNombreValido decides validity; the warning names the characters it
                // refuses.
                if (!Util.EsNombreValido(nameTextBox.Text.Trim()))
                {
                    Util.ShowWarning("Editor de Categorías", "Algún carácter inválido. Compruebe no contiene & ' .");
                    return;
                }

                //Si estoy editando
                if (_categoria != null)
                {
                    //Verificar si hubo cambios
                    if (!HuboCambios())
                    {
                        Cancelar();
                        return;
                    }

                }
                else
                {
                    // The duplicate-name check runs only for new categories; a rename in edit mode
                    // is not checked here.
                    if (this._orquestador.ExisteCategoria(nameTextBox.Text))
                    {
                        Util.ShowWarning("Editor de Categorías", "Ya existe una categoría con este nombre.");
                        return;
                    }
                }
                //Preparar objeto a guardar
                string xmlEliminacionCategoriaTalle=string.Empty;
                if (_categoria == null)
                {
                    _categoria = _orquestador.CrearCategoria(nameTextBox.Text);
                }
                else
                {
                    guardarTalles = false; 
                }
                // Matters in edit mode, where the edited text must be copied onto the existing
                // category before saving.
                _categoria.descripcion = nameTextBox.Text;

                //Guardar
                BaseLibrary.ResultadoOperacion xmlResultado = _orquestador.GuardarCategoria(_categoria);
                ElleVex.Modelo.Cache.RefrescarCacheCategorias();
                string xml=string.Empty;
                // Set before the result is checked, so the unload notice carries this name even
                // when the save reports an error.
                this.Cambiocategoria = nameTextBox.Text;
                //Informar si hubo error
                if (Util.EvaluarResultadoOperacion(xmlResultado, "Editor de Categorías"))
                {
                    if (!guardarTalles)
                    {
                        // In edit mode, once the save succeeds, all existing size links are deleted.
                        // GuardarTalleCategoria then re-adds every id in Talleactuales. The returned
                        // XML records the deletions for the branches.
                        xmlEliminacionCategoriaTalle=ReconstruirTallesCategoria();
                    }
                    // Sizes are linked under the id returned by the successful save.
                    xml=GuardarTalleCategoria(xmlResultado.Id, guardarTalles);
                    ElleVex.Modelo.Cache.RefrescarCacheCategorias();
                    ElleVex.Modelo.Cache.RefrescarCacheTalles();
                    Cancelar();
                
                    // Hay que publicar cambios en Sucursales ya sea si el primer insert se realizó o no (ya que puede estar en false)
                    if (ElleVex.Modelo.Sucursales.Habilitado && !string.IsNullOrEmpty(xmlResultado.XmlSucursales))
                    {
                        // The file gets the category XML, then the link deletions, then the new
                        // links, in that order.
                        string path2 = string.Format(@"categorias.{0}.xml", xmlResultado.Id);
                        File.AppendAllText(path2, xmlResultado.XmlSucursales + xmlEliminacionCategoriaTalle+xml);
                        PublicarCambiosSucursales(path2);
                    }
                    Cancelar();

                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Shows the publishing popup only when branches are enabled and extended security is off;
        /// otherwise the written file gets no popup here.
        /// </summary>
        private void PublicarCambiosSucursales(string path)
        {
            try
            {
                // publico los cambios en sucursales:
                if (!ElleVex.Modelo.Cache.Configuraciones.UsaSeguridadExtendida && ElleVex.Modelo.Sucursales.Habilitado)
                {
                    ControlPublicarCambiosSucursales controlPublCambiosSuc = new ControlPublicarCambiosSucursales(path, false);

                    Popup popUpCambiosSucursales = Util.CrearPopup("Cambios en sucursales", 420, 400, controlPublCambiosSuc, false);
                    popUpCambiosSucursales.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// True when the name or the set of sizes differs. Example: originals [2,5] and current
        /// [5,2] have equal counts and an empty Except, so nothing changed; current [2,9] leaves 5
        /// in the Except, so something did.
        /// </summary>
        private bool HuboCambios()
        {
            bool retorno = false;
            if (_categoria.descripcion != nameTextBox.Text ||
                Talleactuales.Count != Talleoriginales.Count ||
                Talleoriginales.Except(Talleactuales).Any())
            {
                retorno = true;
            }
            return retorno;
        }

        /// <summary>
        /// Loads the links if needed and returns an empty string when there are none; otherwise it
        /// returns the XML from BorrarTalleCategoria, which the save appends.
        /// </summary>
        private string ReconstruirTallesCategoria()
        {
            if (!_categoria.CategoriaTalle.IsLoaded)
            {
                _categoria.CategoriaTalle.Load();
            }
            if (!_categoria.CategoriaTalle.Any())
                return string.Empty;
            return _orquestador.BorrarTalleCategoria(_categoria);
        }

        /// <summary>
        /// Links each id in Talleactuales to the category fetched by IdCategoria and concatenates
        /// the branch XML of every link save. An empty list or an unknown id gives an empty string.
        /// </summary>
        private string GuardarTalleCategoria(int IdCategoria, bool guardarSucursales)
        {
            StringBuilder Xml = new StringBuilder();
            OrquestadorCategorias orquestador = new OrquestadorCategorias();
            OrquestadorTalles orquestadortalles = new OrquestadorTalles();
            Talle talles = null;
            // aca parsear e ir por cada uno de los objetos generico:
            if (Talleactuales.Any())
            {
                // Fetched again by id, so new and edited categories are handled the same way.
                Categoria categoriaDatamapper = (new OrquestadorCategorias()).ObtenerCategoriaById(IdCategoria);
                if (categoriaDatamapper != null)
                {
                    foreach (int y in Talleactuales)
                    {
                        talles = orquestadortalles.ObtenerTalleById(y) ;
                        
                        CategoriaTalle CategoriatalleGuardar = new CategoriaTalle()
                        {
                             Categoria= categoriaDatamapper ,
                              Talle=talles,
                             
                        };
                      BaseLibrary.ResultadoOperacion resultadoTalleCategori = orquestador.GuardarTalleCategoria(CategoriatalleGuardar);
                      Xml.Append(resultadoTalleCategori.XmlSucursales);
                    }
                }
            }
            return  Xml.ToString() ;
        }

        /// <summary>
        /// Returns to browse mode: clears the edit state and the size lists, and reloads the list
        /// and grid. If the list still has a selection, RecuperarValoresCategoria fills the editor
        /// from it again.
        /// </summary>
        private void Cancelar()
        {
            _categoria = null;
            cambiarhabilitacioncontroles(true);
            Talleactuales = new List<int>();
            Talleoriginales = new List<int>();
            IniciarControles();
            IniciarGenerador();
            nameTextBox.Clear();
            RecuperarValoresCategoria();
        }

        private void btnCargar_Click(object sender, RoutedEventArgs e)
        {
            NuevoProducto();
        }

        /// <summary>
        /// New-category mode: clears the name and _categoria and unlocks the edit panel and grid.
        /// Talleactuales is left as it is.
        /// </summary>
        private void NuevoProducto()
        {
            try
            {
                nameTextBox.Clear();
                _categoria = null;
                cambiarhabilitacioncontroles(false);
                this.UpdateLayout();

                nameTextBox.Focus();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Enter in the name box moves focus to the save button.
        /// </summary>
        private void txtNombre_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (Wpf.Library.Util.Enter(e, nameTextBox))
            {
                this.UpdateLayout();
                saveButton.Focus();
            }
        }

        /// <summary>
        /// Only moves focus to the name box; any exception is ignored.
        /// </summary>
        private void btnLimpiarBusqueda_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                nameTextBox.Focus();
            }
            catch
            { 
                //Se bao silenciosamente
            }
        }

        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            Cancelar();
        }

        private void dgIndumentaria_CellEditEnding(object sender, Microsoft.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
        }

        /// <summary>
        /// Fills the grid with unchecked rows for all sizes. With the Pintureria setting on, the
        /// title and column header are relabeled.
        /// </summary>
        private void IniciarGenerador()
        {
            // el valor que se va a guardar en la base será el ID del módelo:
            (talleGrid as DataGrid).ItemsSource = OBtenerTallesBaseGenerico();
            
            if (ElleVex.Modelo.Cache.Configuraciones.Pintureria)
            { 
                titleTextBlock.Text = titleTextBlock.Text.Replace("Categoría de indumentaria", "Celdas a utilizar");
                (talleColumn as DataGridTextColumn).Header="Celda";
            }
            
        }

        private void dgIndumentaria_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
           
        }

        /// <summary>
        /// Unchecking runs the server checks and changes at click time, not at save. Checking only
        /// adds the id to Talleactuales. The id comes from the checkbox's own row item.
        /// </summary>
        private void check_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox chkSelected = sender as CheckBox;

                // Clave holds the size id as text, set in OBtenerTallesBaseGenerico; a non-numeric
                // value makes Parse throw into the handler below.
                int idSeleccionado = Int32.Parse((chkSelected.DataContext as GenericItemVO).Clave);

                // After the click, a false IsChecked means the user just unchecked the size.
                if (chkSelected.IsChecked != null && !chkSelected.IsChecked.Value)
                {
                    //Estoy editando agregando un generico existente, verificar que no exista stock en la categoria talle.
                    if (this._categoria != null)
                    {
                        // If the orchestrator refuses, the box is checked again and the id stays
                        // in Talleactuales.
                        if (!_orquestador.PuedeRemoverTalleEnCategoria(this._categoria.id, idSeleccionado))
                        {
                            Util.ShowInfo("Editor de Categorías", "No es posible desvincular este talle de la categoria $$elegida en el campo $$, asi como  de los productos que poseen este talle.");
                            chkSelected.IsChecked = true;
                            return;
                        }
                        else
                        {
                            // This runs at once and is not undone if the edit is later cancelled.
                            _orquestador.AnularProductosSinStockByCategoriaTalle(this._categoria.id, idSeleccionado);
                        }
                    }
                    Talleactuales.Remove(idSeleccionado);
                }
                else
                {
                    Talleactuales.Add(idSeleccionado);
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Builds a new list with one unchecked row per size: Clave is the id as text and Valor is
        /// the description.
        /// </summary>
        private IEnumerable<GenericItemVO> OBtenerTallesBaseGenerico()
        {
            IEnumerable<TalleVO> Talles = (new OrquestadorTalles()).ObtenerTalles();
            List<GenericItemVO> i = new List<GenericItemVO>();

            foreach (TalleVO element in Talles)
            {
                i.Add(new GenericItemVO
                {
                    Clave = element.Id.ToString(),
                    Valor = element.Descripcion,
                    Selected = false,
                });
            }
            return i;
        }

        #endregion

        #region | ABM Generico |

        /// <summary>
        /// Any selection change reloads the editor from the selected category.
        /// </summary>
        private void lbCategorias_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                RecuperarValoresCategoria();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
 
        /// <summary>
        /// Selecting a category makes it the save target, so saving afterwards edits it. With no
        /// selection it returns and leaves _categoria null.
        /// </summary>
        private void RecuperarValoresCategoria()
        {
            _categoria = categoryListBox.SelectedItem as Categoria;
            if (_categoria == null)
                return;
            
            nameTextBox.Text = _categoria.descripcion;

            this.habilitarEdicionVentanaEditor(_categoria);
        }

        /// <summary>
        /// Refresh runs filterPredicate again for each item; errors are only logged.
        /// </summary>
        private void txtBusqueda_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                (categoryListBox.ItemsSource as ListCollectionView).Refresh();
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Fixed key returned for IPopupVideo.
        /// </summary>
        public string NombreVideo
        {
            get { return "abmindumentaria"; }
        }

        /// <summary>
        /// Raises SeleccionarCategoria, then DebeCerrar, only when something is selected and a
        /// selection handler is subscribed.
        /// </summary>
        private void lbCategorias_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (this.categoryListBox.SelectedItem != null && SeleccionarCategoria != null)
                {
                    SeleccionarCategoria(this, new GenericEventArgs<Categoria>(this.categoryListBox.SelectedItem as Categoria));

                    //"Enganio" a el cierre del popup ya que este al recibir este evento, cierra
                    if (this.DebeCerrar != null)
                    {
                        this.DebeCerrar(this, new GenericEventArgs<bool>(true));
                    }
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Evento lanzado cuando se elige una categoria y debe cerrarse
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        /// <summary>
        /// True enables the clear, delete and edit buttons and the list box and disables listPanel,
        /// editPanel and the size grid; false does the reverse.
        /// </summary>
        private void cambiarhabilitacioncontroles(bool editar)
        {
            clearButton.IsEnabled = editar;
            deleteButton.IsEnabled = editar;
            editButton.IsEnabled = editar;
            categoryListBox.IsEnabled = editar;
            listPanel.IsEnabled = !editar;
            editPanel.IsEnabled = !editar;
            talleGrid.IsEnabled = !editar;

        }

        #endregion
    }
}
