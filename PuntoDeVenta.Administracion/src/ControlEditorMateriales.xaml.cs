/*
 * Edits the list of materials in a grid. New materials are added from a text box, the selected one
 * can be deleted when OrquestadorMateriales allows it, and description edits made in the grid are
 * checked and then saved in bulk. _descripcionMaterial carries a row's description from
 * BeginningEdit to CellEditEnding, so an unchanged or rejected edit can be recognized. After each
 * create, delete or bulk save, ControlarPublicacionSucursales may write the returned branch XML to
 * a file and open a dialog to publish it. The grid is reloaded from the orchestrator after each
 * create and delete.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using BaseLibrary;
using Wpf.Library;

namespace PuntoDeVenta
{
    public sealed partial class ControlEditorMateriales : UserControl
    {
        #region Atributos

        /// <summary>
        /// Created in the constructor; if the constructor fails, the exception is reported and this
        /// stays null.
        /// </summary>
        private OrquestadorMateriales _gestor;
        /// <summary>
        /// Description as it was when the current cell edit began; set to empty after an accepted
        /// change.
        /// </summary>
        private string _descripcionMaterial;
        #endregion

        #region Constructores

        public ControlEditorMateriales()
        {
            InitializeComponent();

            try
            {
                _gestor = new OrquestadorMateriales();
                this.Inicializar();
                this.titleTextBlock.Text = ReportResources.EditorMateriales;
            }
            catch (Exception exc)
            {
                Util.HandleException(exc);
            }
        }
        #endregion

        #region Eventos
        private void _grdMateriales_BeginningEdit(object sender, Microsoft.Windows.Controls.DataGridBeginningEditEventArgs e)
        {
            // A row that is not a MaterialVO leaves the stored description unchanged.
            MaterialVO material = e.Row.Item as MaterialVO;
            if (material == null)
                return;
            _descripcionMaterial = material.Descripcion;
        }

        private void _grdMateriales_CellEditEnding(object sender, Microsoft.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            string nuevaDescripcion = (e.EditingElement as TextBox).Text;
            // An edit that keeps the same text ends without any check.
            if (nuevaDescripcion == _descripcionMaterial)
            {
                return;
            }
            // A blank description cancels the edit, so the cell stays in edit mode.
            if (string.IsNullOrEmpty(nuevaDescripcion))
            {
                Util.ShowWarning(Captions.EditorMateriales, Messages.NoSePuedeDejarDescripcionEnBlanco);
                e.Cancel = true;
                return;
            }
            // A name that already exists cancels the edit and puts the old text back in the
            // editor.
            if (_gestor.ExisteMaterial(nuevaDescripcion))
            {
                Util.ShowWarning(Captions.EditorMateriales, Messages.DescripcionRepetida);
                e.Cancel = true;
                (e.EditingElement as TextBox).Text = this._descripcionMaterial;
                return;
            }
            // Clearing it lets the next comparison start fresh; the change itself is persisted
            // only by the save button.
            _descripcionMaterial = string.Empty;
        }

        private void _txtNombreMaterial_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e, newMaterialTextBox))
                {
                    this.UpdateLayout();
                    addMaterialButton.Focus();// para evitar que salte del frame por el KeyboardNavigation
                }
            }
            catch (Exception exc)
            {
                Util.HandleException(exc);
            }
        }

        private void _btNuevoMaterial_Click(object sender, RoutedEventArgs e)
        {
            // Only a completely empty name is refused; a name made of spaces passes this check.
            if (newMaterialTextBox.Text == string.Empty)
            {
                Util.ShowWarning(Captions.EditorMateriales, Messages.IngreseNombreMaterial);
                return;
            }
            if (this.ControlarExistenciaMaterial(newMaterialTextBox.Text))
            {
                Util.ShowWarning(Captions.EditorMateriales, Messages.YaExisteMaterial);
                return;
            }
            Material material = new Material()
            {
                descripcion = newMaterialTextBox.Text,
            };
            // The returned result carries the Id and branch XML that
            // ControlarPublicacionSucursales uses.
            ResultadoOperacion resultado = _gestor.CrearMaterial(material);
            this.LimpiarDatos();
            Util.ShowInfo(Captions.EditorMateriales, string.Format(Messages.MaterialConExito, material.descripcion));

            ControlarPublicacionSucursales(resultado);

            this.ActualizarListaBindeable();
        }

        void ControlarPublicacionSucursales(ResultadoOperacion resultado)
        {
            try
            {
                // Publishing is offered only when branches are enabled, the result has branch XML
                // and extended security is off.
                if (ElleVex.Modelo.Sucursales.Habilitado && !string.IsNullOrEmpty(resultado.XmlSucursales) && !Cache.Configuraciones.UsaSeguridadExtendida)
                {
                    // The file name is built from the result Id; for example, Id 57 gives
                    // ProductoNuevo57.xml in the temporary documents folder.
                    string fname = string.Format(Const.DIRECTORIO_DOCUMENTOS_TEMPORALES + "/ProductoNuevo{0}.xml", resultado.Id);
                    // Appends, so an existing file with the same name grows rather than being
                    // replaced.
                    File.AppendAllText(fname, resultado.XmlSucursales);

                    //lanza el aviso para publicar
                    ControlPublicarCambiosSucursales c = new ControlPublicarCambiosSucursales(fname, false);
                    Window w = Util.CrearPopup(".:: Publicar cambios en las sucursales ::.", 420, 400, c, false, false);
                    // The dialog is modal, so the caller goes on, for example to reload the grid,
                    // only after it closes.
                    w.ShowDialog();
                }
            }
            catch (Exception exc)
            {
                Util.HandleException(exc);
            }
        }

        bool ControlarExistenciaMaterial(string nombre)
        {
            return _gestor.ExisteMaterial(nombre);
        }

        void LimpiarDatos()
        {
            newMaterialTextBox.Text = string.Empty;
        }

        private void _btBorrarMaterial_Click(object sender, RoutedEventArgs e)
        {
            //Controla que haya un material selccionado
            if (!(materialsGrid.SelectedItem is MaterialVO))
            {
                Util.ShowWarning(Captions.EditorMateriales, Messages.SeleccioneUnMaterial);
                return;
            }
            // The same Id drives both the dependency check and the delete.
            int id = (materialsGrid.SelectedItem as MaterialVO).Id;
            //Controlar dependencias del material
            if (!this._gestor.PuedeBorrarMaterial(id))
            {
                Util.ShowWarning(Captions.EditorMateriales, Messages.NoSePuedeEliminarMaterial);
                return;
            }
            //Eliminar el material
            ResultadoOperacion resultado = this._gestor.BorrarMaterial(id);
            // Success is shown as soon as the delete call returns, before any branch publishing.
            Util.ShowInfo(Captions.EditorMateriales, Messages.MaterialEliminado);

            ControlarPublicacionSucursales(resultado);

            //actualizar datagrid
            this.ActualizarListaBindeable();
        }

        void ActualizarListaBindeable()
        {
            // Replaces the grid's source with a fresh list from the orchestrator.
            this.materialsGrid.ItemsSource = this._gestor.ObtenerMateriales();
        }

        private void _btGuardarMariales_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Passes the grid's underlying collection, cast to List<MaterialVO>, so all edited
                // row objects are sent in one call.
                ResultadoOperacion res = this._gestor.GuardarCambiosMateriales(materialsGrid.Items.SourceCollection as List<MaterialVO>);
                Util.ShowInfo(Captions.EditorMateriales,Messages.MaterialesGuaradadosConExito);

                ControlarPublicacionSucursales(res);
            }
            catch (Exception)
            {
                // An exception from the save ends in this failure message; the publishing step
                // reports its own errors.
                Util.ShowInfo(Captions.EditorMateriales,Messages.NoSeGuaradronMaterialesConExito);
            }
            
        }
        #endregion

        #region Metodos

        void Inicializar()
        {
            // The initial load is just the grid reload.
            this.ActualizarListaBindeable();
        }
        #endregion
    }
}
