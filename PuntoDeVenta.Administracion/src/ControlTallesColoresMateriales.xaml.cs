/*
 * Manages two editable lists, talles and colores, each shown in a grid backed by a
 * ListCollectionView whose filter reads a search box. The orchestrators built in Inicializar load
 * the rows, check for duplicates, and create, update or delete records. After each create, update
 * or delete, the matching Cache is refreshed and the grid is rebuilt. The _colorSelected and
 * _talleSelected fields decide whether a save creates or updates. When branch sync applies, the
 * XML from a create or update is appended to a file and shown in a publishing popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using Microsoft.Windows.Controls;
using Wpf.Library;
using System.Windows.Data;
using System.IO;

namespace PuntoDeVenta
{
    public sealed partial class ControlTallesColoresMateriales : UserControl, IPopupChild, IPopupChildClose, IPopupVideo
    {
        //Talles
        #region Talles

        #region Campos

        OrquestadorTalles _orquestadorTalles;
        /// <summary>
        /// Both orchestrators are created once in Inicializar and serve every load, duplicate check
        /// and write for their own grid.
        /// </summary>
        OrquestadorColores _orquestadorColores;

        /// <summary>
        /// Description of the talle row captured when a grid cell edit begins, so CellEditEnding
        /// can skip unchanged values and put the old text back when the new one is a duplicate.
        /// </summary>
        string _tallePrevious;

        bool _estoyEditandoCanal = false;

        /// <summary>
        /// Null means the talle form creates a new record. ButtonModificarTalle_Click sets it so
        /// the next save updates instead, and SetEditControlsModeTalle resets it to null.
        /// </summary>
        TalleVO _talleSelected;

        /// <summary>
        /// Null means the color form creates; ButtonEditar_Click sets it so the next save updates,
        /// and SetEditControlsMode resets it to null.
        /// </summary>
        ColorVO _colorSelected;

        /// <summary>
        /// Raised with true before a quick-add popup opens, letting the host close this control
        /// first.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        #endregion

        #region Ctor's

        /// <summary>
        /// With the default false the talles tab is selected; passing true leaves tab selection to
        /// the XAML.
        /// </summary>
        public ControlTallesColoresMateriales(bool noMostrarTab = false)
        {
            this.Inicializar();

            if (!noMostrarTab)
            {
                this.TallesTab.IsSelected = true;
            }
        }

        /// <summary>
        /// Opened from the product wizard step: only the talle form is usable, the colores tab is
        /// hidden, and the form starts in add mode. The wizard step is then asked to close and a
        /// wait indicator is started.
        /// </summary>
        public ControlTallesColoresMateriales(ControlAsistentePaso4 ctrl)
        {
            this.Inicializar();
            this.TallesTab.IsSelected = true;
            this.TalleFormGrid.Visibility = Visibility.Visible;
            this.ColoresTab.Visibility = Visibility.Hidden;
            this.TalleActionsPanel.Visibility = Visibility.Visible;
            // False enables the add and edit panels, disables the edit and delete buttons, and
            // clears the box and _talleSelected.
            this.SetEditControlsModeTalle(false);

            ctrl.RaiseCloseRequested();

            Util.Wait();            
        }
        /// <summary>
        /// Same talle-only layout as the wizard constructor, but the vendedores control is asked to
        /// save its data before the wait indicator starts.
        /// </summary>
        public ControlTallesColoresMateriales(ControlVendedores ctrl)
        {
            this.Inicializar();
            this.TallesTab.IsSelected = true;
            this.TalleFormGrid.Visibility = Visibility.Visible;
            this.ColoresTab.Visibility = Visibility.Hidden;
            this.TalleActionsPanel.Visibility = Visibility.Visible;
            this.SetEditControlsModeTalle(false);

            ctrl.GuardarDatos();

            Util.Wait();

        }

        #endregion        

        private void Inicializar()
        {
            // Must run before any named element such as TallesTab is touched below.
            InitializeComponent();

            try
            {
                _orquestadorTalles = new OrquestadorTalles();
                _orquestadorColores = new OrquestadorColores();

                // In Pintureria mode the talles tab and title are relabelled; KeyMsgs and the
                // message keys below switch with the same flag.
                if (Cache.Configuraciones.Pintureria)
                {
                    TallesTab.Header = "Materiales";
                    TalleTitleBlock.Text = "Materiales";
                }
            }
            catch (Exception e)
            {
                Util.HandleException(e);
            }

            // Both grids load after the try block, so they load even when setup reported an
            // exception.
            this.CargarTalles();
            this.CargarColores();
        }

        /// <summary>
        /// Each call wraps a freshly fetched list in a new view, so the grid's previous view and
        /// any pending cell edits are discarded. Filtro runs per row on every Refresh.
        /// </summary>
        private void CargarTalles()
        {

            ListCollectionView collection = new ListCollectionView(_orquestadorTalles.ObtenerTalles().ToList());
            collection.Filter = Filtro;
            
            TallesGrid.ItemsSource = collection;
        }

        private void CargarColores()
        {
            ListCollectionView collection = new ListCollectionView(_orquestadorColores.ObtenerColores().ToList());
            collection.Filter = FiltroMateriales;

            ColorsGrid.ItemsSource = collection;
        }

        /// <summary>
        /// Case-insensitive substring match on Descripcion; an empty search box keeps every row.
        /// Example: "az" keeps "Azul Marino" and drops "Rojo".
        /// </summary>
        private bool FiltroMateriales(object item)
        {
            string filtro = ColorSearchBox.Text;
            ColorVO c = item as ColorVO;

            if (!string.IsNullOrEmpty(filtro))
            {
                if (c.Descripcion.ToLower().Contains(filtro.ToLower()))
                    return true;
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Same rule as FiltroMateriales on talle descriptions: "xl" keeps both "XL" and "XXL",
        /// while an empty box keeps all rows.
        /// </summary>
        private bool Filtro(object item)
        {
            string filtro = TalleSearchBox.Text;
            TalleVO t = item as TalleVO;

            if (!string.IsNullOrEmpty(filtro))
            {
                if (t.Descripcion.ToLower().Contains(filtro.ToLower()))
                    return true;
                else
                    return false;
            }
            return true;
        }

        #region Eventos

        private void LinkAltaRapidaTalle_Click(object sender, RoutedEventArgs e)
        {

        }

        void PopUp_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The empty catch keeps a failed focus call from interrupting loading.
        /// </summary>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                TalleDescriptionBox.Focus();
            }
            catch { }
        }

        /// <summary>
        /// Opens the color form for a new record: panels enabled, edit and delete disabled, and
        /// _colorSelected cleared so the save creates.
        /// </summary>
        private void ButtonNuevo_Click(object sender, RoutedEventArgs e)
        {
            this.SetEditControlsMode(false);
        }

        /// <summary>
        /// Requires a selected row, then loads its description into the form for an update.
        /// </summary>
        private void ButtonEditar_Click(object sender, RoutedEventArgs e)
        {
            if (ColorsGrid.SelectedItem == null)
            {
                Util.ShowWarning(Messages.Atencion, Messages.ValidarAAR505);

                return;
            }

            // Must come before the assignment below, because SetEditControlsMode sets
            // _colorSelected back to null.
            this.SetEditControlsMode(false);

            _colorSelected = ColorsGrid.SelectedItem as ColorVO;

            ColorDescriptionBox.Text = _colorSelected.Descripcion;
        }

        /// <summary>
        /// Deletes the selected color only when the orchestrator allows it, then removes products
        /// tied to that color, refreshes the cache and rebuilds the grid.
        /// </summary>
        private void ButtonEliminar_Click(object sender, RoutedEventArgs e)
        {

            if (ColorsGrid.SelectedItem == null)
            {
                Util.ShowWarning(Messages.Atencion, Messages.ValidarAAR506);

                return;
            }

            string idColor = (ColorsGrid.SelectedItem as ColorVO).IdColor;

            if (!_orquestadorColores.PuedeBorrarColor(idColor))
            {
                Util.ShowWarning(Messages.Atencion, Messages.ValidarAAR507);

                return;
            }

            // The color is removed first, then products referring to its id.
            _orquestadorColores.EliminarColor(idColor);
            _orquestadorColores.EliminarProductosPorColorEliminado(idColor);

            Util.ShowInfo(Messages.Atencion, Messages.ValidarAAR508);

            Cache.RefrescarCacheColores();

            this.CargarColores();
        }


        /// <summary>
        /// Enter in ColorDescriptionBox moves focus to the save button; UpdateLayout first brings
        /// the layout up to date before the focus change.
        /// </summary>
        private void TalleTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e, ColorDescriptionBox))
                {
                    this.UpdateLayout();

                    SaveColorButton.Focus();                    
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Blank or whitespace-only text is rejected. Otherwise a null _colorSelected means create,
        /// and a set one means update that record.
        /// </summary>
        private void ButtonGuardar_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(ColorDescriptionBox.Text.Trim()))
            {
                ColorDescriptionBox.Focus();

                Util.ShowWarning(Messages.Atencion, Messages.ValidarAAR502);

                return;
            }

            if (_colorSelected == null)
                this.GuardarColor();
            else
                this.ActualizarColor();
        }

        /// <summary>
        /// Returns the color panel to browse mode, with edit and delete enabled and the form
        /// disabled, then reloads the grid and clears the box.
        /// </summary>
        private void ButtonNuevoColor_Click(object sender, RoutedEventArgs e)
        {
            this.SetEditButtonsState(true);

            this.CargarColores();

            Cache.RefrescarCacheColores();

            ColorDescriptionBox.Clear();
            ColorDescriptionBox.Focus();
        }

        /// <summary>
        /// True is browse mode, with edit and delete buttons enabled and both form panels disabled;
        /// false is the reverse.
        /// </summary>
        private void SetEditButtonsState(bool nuevo)
        {
            EditColorButton.IsEnabled = nuevo;
            DeleteColorButton.IsEnabled = nuevo;
            ColorAddPanel.IsEnabled = !nuevo;
            ColorEditPanel.IsEnabled = !nuevo;
        }

        /// <summary>
        /// Rejects the new text when the orchestrator reports a match for this id and description.
        /// Otherwise it loads the stored color by code, replaces its description and saves it. The
        /// form then returns to browse mode and the cache and grid are reloaded before the sync
        /// popup.
        /// </summary>
        private void ActualizarColor()
        {
            if (this.ExisteColorByIdAndDescripcion(_colorSelected.IdColor, ColorDescriptionBox.Text))
            {
                ColorDescriptionBox.Focus();

                Util.ShowWarning(Messages.Atencion, Messages.ValidarAAR503);

                return;
            }

            // The entity is fetched again by code rather than built from the grid row, so fields
            // other than descripcion are kept.
            Color c = _orquestadorColores.ObtenerColorByCodigo(_colorSelected.IdColor);

            c.descripcion = ColorDescriptionBox.Text;

            ResultadoOperacion res = _orquestadorColores.ActualizarColor(c);

            // Also clears _colorSelected, so the next save creates unless a row is picked again.
            this.SetEditControlsMode(true);

            Cache.RefrescarCacheColores();

            this.CargarColores();

            Util.ShowWarning(Messages.Atencion,
                             Messages.TallesColoresMaterialesImposibleActualizarPrecios);

            CrearPopupSincronizadorColorActualizado(res);
        }

        /// <summary>
        /// Acts only when branches are enabled, the result carries XML, and extended security is
        /// off. The XML is appended to a file whose name is formatted with res.Sid, and that file
        /// is handed to a modal publishing popup. It differs from CrearPopupSincronizador only in
        /// the lookup key used for the file name.
        /// </summary>
        private void CrearPopupSincronizadorColorActualizado(ResultadoOperacion res)
        {
            try
            {
                if (ElleVex.Modelo.Sucursales.Habilitado &&
                    !string.IsNullOrEmpty(res.XmlSucursales) &&
                    !Cache.Configuraciones.UsaSeguridadExtendida)
                {
                    string archivo = string.Format(StringTable.Lookup(-210864516), res.Sid);

                    // AppendAllText creates the file when it does not exist and appends to it
                    // otherwise.
                    File.AppendAllText(archivo, res.XmlSucursales);

                    ControlPublicarCambiosSucursales ctrl = new ControlPublicarCambiosSucursales(archivo, false);

                    Util.CrearPopup(StringTable.Lookup(-210820216), 420, 400, ctrl, false, false).ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Sync popup used after a color is created and after a talle is created or updated. The
        /// conditions and steps match CrearPopupSincronizadorColorActualizado, apart from the file
        /// name key.
        /// </summary>
        private void CrearPopupSincronizador(ResultadoOperacion res)
        {
            try
            {
                if (ElleVex.Modelo.Sucursales.Habilitado &&
                    !string.IsNullOrEmpty(res.XmlSucursales) &&
                    !Cache.Configuraciones.UsaSeguridadExtendida)
                {
                    string archivo = string.Format(StringTable.Lookup(-210864496), res.Sid);

                    File.AppendAllText(archivo, res.XmlSucursales);

                    ControlPublicarCambiosSucursales ctrl = new ControlPublicarCambiosSucursales(archivo, false);

                    Util.CrearPopup(StringTable.Lookup(-210820216), 420, 400, ctrl, false, false).ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Rejects a description that already exists. Otherwise it builds a color whose id comes
        /// from the orchestrator's random-code call with argument 3, creates it, confirms, and
        /// offers the sync popup.
        /// </summary>
        private void GuardarColor()
        {
            if (this.ExisteColorByDescripcion(ColorDescriptionBox.Text))
            {
                ColorDescriptionBox.Focus();

                Util.ShowWarning(Messages.Atencion, Messages.ValidarAAR503);

                return;
            }

            Color nuevo = new Color()
            {
                descripcion = ColorDescriptionBox.Text,
                id = _orquestadorColores.ObtenerCodigoColorRandom(3)
            };

            ResultadoOperacion res = _orquestadorColores.CrearColor(nuevo);

            Util.ShowInfo(Messages.Atencion,
                          string.Format(Messages.ValidarAAR504, nuevo.descripcion));

            // The popup is modal, so browse mode and the reload happen only after it closes.
            CrearPopupSincronizador(res);
            this.SetEditControlsMode(true);

            Cache.RefrescarCacheColores();
            this.CargarColores();
        }

        private bool ExisteColorByIdAndDescripcion(string codigo, string descripcion)
        {
            return _orquestadorColores.ExisteColorByIdAndDescripcion(codigo, descripcion);
        }

        private bool ExisteColorById(string codigo)
        {
            return _orquestadorColores.ExisteColorById(codigo);
        }
        private bool ExisteColorByDescripcion(string descripcion)
        {
            return _orquestadorColores.ExisteColorByDescripcion(descripcion);
        }

        /// <summary>
        /// Resets the color form: clears the box, applies the button state, and refreshes layout so
        /// the box can take focus. It also drops _colorSelected, so callers that need a selection
        /// set it afterwards.
        /// </summary>
        private void SetEditControlsMode(bool nuevo)
        {
            try
            {
                ColorDescriptionBox.Clear();

                SetEditButtonsState(nuevo);

                this.UpdateLayout();

                ColorDescriptionBox.Focus();

                _colorSelected = null;
            }
            catch (Exception e)
            {
                Util.HandleException(e);
            }
        }

        /// <summary>
        /// Enter anywhere in this handler's scope, not tied to a box, moves focus to the color save
        /// button.
        /// </summary>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e))
                {
                    this.UpdateLayout();

                    SaveColorButton.Focus();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }


        /// <summary>
        /// Caption for every talle-side message box; it follows the Pintureria flag like the tab
        /// header.
        /// </summary>
        private string KeyMsgs
        {
            get
            {
                if (Cache.Configuraciones.Pintureria)
                    return "Materiales";
                else
                    return "Talle";
            }
        }

        /// <summary>
        /// Validates an in-grid talle edit without saving it; the rows are persisted by
        /// ButtonGuardarGrilla_Click. An unchanged value passes. Empty text cancels the edit, and
        /// an existing description cancels it and restores _tallePrevious. The cast assumes the
        /// editing element is a TextBox.
        /// </summary>
        private void DataGridTalles_CellEditEnding(object sender, Microsoft.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            string newValue = (((TextBox)e.EditingElement)).Text;

            if (newValue == _tallePrevious) return;
            if (String.IsNullOrEmpty(newValue))
            {
                Util.ShowWarning(KeyMsgs, Messages.ValidarAAR501);
                e.Cancel = true;
                return;
            }

            if (_orquestadorTalles.ExisteTalle(newValue))
            {
                string key = Messages.TallesColoresMaterialesExisteEseTalle;
                
                if (Cache.Configuraciones.Pintureria)
                    key = Messages.TallesColoresMaterialesExisteEseColor;

                Util.ShowWarning(KeyMsgs, key);

                e.Cancel = true;

                ((TextBox)e.EditingElement).Text = _tallePrevious;

                return;
            }

            // Cleared only after a change is accepted, so a cancelled edit keeps the old value for
            // the next check.
            _tallePrevious = String.Empty;
        }


        /// <summary>
        /// Records the row's text before editing so CellEditEnding can compare and restore it.
        /// </summary>
        void DataGridTalles_BeginningEdit(object sender, Microsoft.Windows.Controls.DataGridBeginningEditEventArgs e)
        {
            _tallePrevious = ((TalleVO)e.Row.Item).Descripcion;
        }

        #region Editar Talle

        /// <summary>
        /// Enter in TalleDescriptionBox moves focus to the talle save button.
        /// </summary>
        private void TalleTextBox_KeyUp_1(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e, TalleDescriptionBox))
                {
                    this.UpdateLayout();

                    SaveTalleButton.Focus();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Same Enter handling on key down, without tying it to a specific box.
        /// </summary>
        private void TalleTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e))
                {
                    this.UpdateLayout();

                    SaveTalleButton.Focus();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Opens the talle form for a new record, with _talleSelected cleared.
        /// </summary>
        private void ButtonEditarTalle_Click(object sender, RoutedEventArgs e)
        {
            SetEditControlsModeTalle(false);
        }

        /// <summary>
        /// Requires a selected talle, then loads it into the form for an update.
        /// </summary>
        private void ButtonModificarTalle_Click(object sender, RoutedEventArgs e)
        {
            if (TallesGrid.SelectedItem == null)
            {
                Util.ShowWarning(KeyMsgs, StringTable.Lookup(-210864287));

                return;
            }

            // Must come before _talleSelected is set, because SetEditControlsModeTalle nulls it.
            SetEditControlsModeTalle(false);

            _talleSelected = TallesGrid.SelectedItem as TalleVO;

            TalleDescriptionBox.Text = _talleSelected.Descripcion;
        }

        /// <summary>
        /// Deletes the selected talle only when the orchestrator allows it. Products tied to that
        /// id are then removed, the cache refreshed and the grid reloaded. The no-selection warning
        /// switches wording in Pintureria mode.
        /// </summary>
        private void ButtonEliminarTalle_Click(object sender, RoutedEventArgs e)
        {
            if (TallesGrid.SelectedItem == null)
            {
                string key = Messages.TallesColoresMaterialesSeleccioneTalleBorrar;

                if (Cache.Configuraciones.Pintureria)
                    key = Messages.TallesColoresMaterialesSeleccioneColorBorrar;

                Util.ShowWarning(KeyMsgs, key);

                return;
            }

            int id = (TallesGrid.SelectedItem as TalleVO).Id;

            if (!_orquestadorTalles.PuedeBorrarTalle(id))
            {
                Util.ShowWarning(KeyMsgs, Messages.ValidarAAR509);

                return;
            }

            _orquestadorTalles.BorrarTalle(id);
            _orquestadorTalles.BorrarProductosPorTalleEliminado(id);

            Util.ShowInfo(KeyMsgs, Messages.TallesColoresMaterialesTalleEliminadoCorrectamente);

            Cache.RefrescarCacheTalles();

            this.CargarTalles();
        }

        /// <summary>
        /// Blank text is rejected; a null _talleSelected creates, and a set one updates. Focus then
        /// moves to the cancel button on every path after validation.
        /// </summary>
        private void ButtonGuardarTalle_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(TalleDescriptionBox.Text.Trim()))
            {
                TalleDescriptionBox.Focus();

                Util.ShowWarning(KeyMsgs, Messages.ValidarAAR502);

                return;
            }

            if (_talleSelected == null)
                GuardarTalle();
            else
                ActualizarTalle();

            CancelTalleButton.Focus();
        }

        /// <summary>
        /// Mirrors ActualizarColor for talles, using an int id. Duplicate and post-update warnings
        /// follow the Pintureria flag, and the result goes to the shared sync popup.
        /// </summary>
        private void ActualizarTalle()
        {
            if (this.ExisteTalleByIdAndDescripcion(_talleSelected.Id, TalleDescriptionBox.Text))
            {
                TalleDescriptionBox.Focus();

                string key = Messages.TallesColoresMaterialesYaExisteEseTalle;

                if (Cache.Configuraciones.Pintureria)
                    key = Messages.TallesColoresMaterialesYaExisteEseColor;

                Util.ShowWarning(KeyMsgs, key);

                return;
            }

            // Fetching the stored entity keeps its other fields while only the description
            // changes.
            Talle t = _orquestadorTalles.ObtenerTalleById(_talleSelected.Id);

            t.descripcion = TalleDescriptionBox.Text;

            ResultadoOperacion res = _orquestadorTalles.ActualizarTalle(t);

            SetEditControlsModeTalle(true);

            Cache.RefrescarCacheTalles();
            CargarTalles();

            string keyWarning = Messages.TallesColoresMaterialesImposibleActualizarTalles;

            if (Cache.Configuraciones.Pintureria)
                keyWarning = Messages.TallesColoresMaterialesImposibleActualizarColores;

            Util.ShowWarning(KeyMsgs, keyWarning);

            CrearPopupSincronizador(res);
        }

        /// <summary>
        /// Rejects an existing description, then creates a talle with only its description set; no
        /// id is assigned here, unlike GuardarColor.
        /// </summary>
        private void GuardarTalle()
        {
            if (this.ExisteTalle(TalleDescriptionBox.Text))
            {
                TalleDescriptionBox.Focus();

                string key = Messages.TallesColoresMaterialesYaExisteEseTalle;

                if (Cache.Configuraciones.Pintureria)
                    key = Messages.TallesColoresMaterialesYaExisteEseColor;

                Util.ShowWarning(KeyMsgs, key);

                return;
            }

            Talle t = new Talle()
            {
                descripcion = TalleDescriptionBox.Text
            };

            ResultadoOperacion res = _orquestadorTalles.CrearTalle(t);

            Util.ShowInfo(KeyMsgs,
                          string.Format(Messages.TallesColoresMaterialesTalleAgregadoCorrectamente, t.descripcion));

            CrearPopupSincronizador(res);
            SetEditControlsModeTalle(true);

            Cache.RefrescarCacheTalles();
            CargarTalles();

            _estoyEditandoCanal = true;
            
        }

        /// <summary>
        /// Returns the talle panel to browse mode, reloads the grid and clears the box.
        /// </summary>
        private void ButtonNuevoTalle_Click(object sender, RoutedEventArgs e)
        {
            SetEditButtonsStateTalle(true);

            CargarTalles();

            TalleDescriptionBox.Clear();
            TalleDescriptionBox.Focus();
        }

        private void SetEditControlsModeTalle(bool nuevo)
        {
            try
            {
                TalleDescriptionBox.Clear();

                SetEditButtonsStateTalle(nuevo);

                this.UpdateLayout();

                TalleDescriptionBox.Focus();

                _talleSelected = null;
            }
            catch (Exception e)
            {
                Util.HandleException(e);
            }
        }

        /// <summary>
        /// True is browse mode, with edit and delete enabled and both form panels disabled; false
        /// enables the form instead.
        /// </summary>
        private void SetEditButtonsStateTalle(bool nuevo)
        {
            EditTalleButton.IsEnabled = nuevo;
            DeleteTalleButton.IsEnabled = nuevo;
            TalleAddPanel.IsEnabled = !nuevo;
            TalleEditPanel.IsEnabled = !nuevo;
        }

        private void ButtonCancelar_Click(object sender, System.Windows.RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Saves all in-grid talle edits at once by passing the list behind the view, then
        /// refreshes the cache and rebuilds the grid. Any exception here only shows a failure
        /// message.
        /// </summary>
        private void ButtonGuardarGrilla_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // SourceCollection is the list given to the view in CargarTalles, so it holds rows
                // edited in the grid.
                _orquestadorTalles.GuardarCambiosTalles(
                    (TallesGrid.ItemsSource as ListCollectionView).SourceCollection as List<TalleVO>);

                Util.ShowInfo(KeyMsgs, Messages.TallesColoresMaterialesCambiosGuardadosCorrectamente);

                Cache.RefrescarCacheTalles();
                CargarTalles();

                TalleDescriptionBox.Focus();
            }
            catch (Exception)
            {
                Util.ShowInfo(KeyMsgs, Messages.TallesColoresMaterialesProblemasGuardarDatos);
            }
        }

        private bool ExisteTalle(string p)
        {
            return _orquestadorTalles.ExisteTalle(p);
        }
        /// <summary>
        /// Delegates to the two-argument ExisteTalle overload with the id and the new description.
        /// </summary>
        private bool ExisteTalleByIdAndDescripcion(int codigo, string descripcion)
        {
            return _orquestadorTalles.ExisteTalle(codigo, descripcion);
        }

        #endregion

        /// <summary>
        /// Video name exposed through IPopupVideo.
        /// </summary>
        public string NombreVideo
        {
            get { return Messages.TallesColoresMaterialesVideoFardaExplicacion; }
        }

        /// <summary>
        /// Re-runs FiltroMateriales over the color view. Exceptions, such as an ItemsSource that is
        /// not yet set, are only logged.
        /// </summary>
        private void TextoMateriales_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                (ColorsGrid.ItemsSource as ListCollectionView).Refresh();
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Re-runs Filtro over the talle view; exceptions are logged, not shown.
        /// </summary>
        private void TextoTalle_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                (TallesGrid.ItemsSource as ListCollectionView).Refresh();
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }
        #endregion

        /// <summary>
        /// Asks the host to close this control, then opens the vendedores control in a modal popup.
        /// The wait indicator starts on Loaded and stops on ContentRendered.
        /// </summary>
        private void LinkAltaRapidaCanal_Click(object sender, RoutedEventArgs e)
        {
            if (DebeCerrar != null)
                DebeCerrar(this, new GenericEventArgs<bool>(true));

            Wpf.Library.Popup pop = Util.CrearPopup(Messages.Vendedores.TituloVendedores,
                                        Util.PopupMaxWidth,
                                        Util.PopupMaxHeight,
                                        (new ControlVendedores(true, 5)), true);

            pop.Loaded += pop_Loaded;
            pop.ContentRendered += pop_ContentRendered;

            pop.ShowDialog();
        }

        void pop_Loaded(object sender, EventArgs e)
        {
            Util.Wait();
        }

        void pop_ContentRendered(object sender, EventArgs e)
        {
            Util.StopWait();
        }

        /// <summary>
        /// Asks the host to close this control, then opens the wizard step in a fixed 1220 by 640
        /// modal popup.
        /// </summary>
        private void LinkAltaRapidaProducto_Click(object sender, RoutedEventArgs e)
        {
            if (DebeCerrar != null)
                DebeCerrar(this, new GenericEventArgs<bool>(true));

            ControlAsistentePaso4 ctrl = new ControlAsistentePaso4();

            Wpf.Library.Popup pop = Util.CrearPopup(
                Messages.EditorEquivalencias.TituloProductosRapido,
                1220,
                640,
                ctrl);

            pop.ShowDialog();
        }
        #endregion
    }
}
