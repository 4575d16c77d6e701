/*
 * Finishes the product migration wizard, and runs as soon as the control loads. It reads the sheet
 * rows under the headers, using the column mapping from step 2. It then takes one of three paths.
 * The stock or prices option updates existing products in place. A file recognised as the template
 * imports products. Any other file first creates the missing categories and then writes the
 * template. The chosen path ends by enabling the close button, which raises DebeCerrar and closes
 * the wizard through step 2.
 */
namespace PuntoDeVenta
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using BaseLibrary;
    using ElleVex.Entities;
    using ElleVex.Entities.EntidadesAuxiliares;
    using ElleVex.Modelo;
    using SpreadsheetLight;
    using Wpf.Library;

    /// <summary>
    /// Last step of the product migration: applies the columns mapped in step 2 to the rows of the
    /// sheet (MigracionProductos). With the stock or prices option of step 1 it updates those of
    /// the products by code. Otherwise the first pass creates the sheet's new categories (in
    /// clothing, with the sizes chosen for each one in ControlEditorTallesNuevasCategorias) and
    /// writes the template to fill, ImportarProductosPaso2.xlsx, beside the sheet with every mapped
    /// column; the pass over that template creates or updates the products by code.
    /// </summary>
    public sealed partial class ControlMigracionProductosPaso3 : UserControl, IPopupChild, IPopupChildClose
    {
        /// <summary>
        /// EsImportacion recognises this name on a later run, so a sheet opened under it takes the
        /// import path.
        /// </summary>
        private const string NombrePlantilla = "ImportarProductosPaso2.xlsx";

        private readonly string archivo;
        private readonly Dictionary<string, string> mapeo;
        private readonly ControlMigracionProductosPaso2 paso2;
        /// <summary>
        /// Step 1 sets this option. Accion2 and Accion3 skip both category creation and the
        /// template.
        /// </summary>
        private readonly MigrationStep accion;
        private readonly OrquestadorCategorias gestorCategorias = new OrquestadorCategorias();
        /// <summary>
        /// Set in UserControl_Loaded and read again by EscribirPlantilla when the sizes editor
        /// calls back after the popup.
        /// </summary>
        private List<Dictionary<string, string>> filas;

        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        public ControlMigracionProductosPaso3(MigrationContext contexto)
        {
            InitializeComponent();
            this.archivo = contexto.Get<string>();
            // A missing mapping becomes an empty one, so the reading code always gets a
            // dictionary.
            this.mapeo = contexto.Get<Dictionary<string, string>>() ?? new Dictionary<string, string>();
            this.paso2 = contexto.Get<ControlMigracionProductosPaso2>();
            this.accion = contexto.Get<MigrationStep>();
            titleTextBlock.Text = Path.GetFileName(this.archivo);
        }

        private bool EsImportacion
        {
            // The match ignores case and runs over the full path, so a folder whose name contains
            // it also counts.
            get { return this.archivo.ToLower().Contains("importarproductospaso2"); }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.filas = this.LeerFilas();
                this.Informar(string.Format("Filas leídas: {0}", this.filas.Count));

                if (this.accion == MigrationStep.Accion2 || this.accion == MigrationStep.Accion3)
                {
                    this.Informar(string.Format("Productos actualizados: {0}", MigracionProductos.Aplicar(this.filas, this.accion)));
                    this.Terminar();
                    return;
                }

                if (this.EsImportacion)
                {
                    this.ImportarProductos();
                    this.Terminar();
                    return;
                }

                // Take a sheet where only Jeans already exists, with rows " Remeras " and
                // "REMERAS". Both are trimmed and turned into descriptions by CrearCategoria. If
                // those differ only in case, Distinct keeps the first one. Jeans is then dropped
                // by ExisteCategoria.
                List<string> nuevas = this.filas.Select(f => MigracionProductos.Valor(f, MigracionProductos.Categoria))
                    .Where(c => !string.IsNullOrWhiteSpace(c))
                    .Select(c => this.gestorCategorias.CrearCategoria(c.Trim()).descripcion)
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .Where(c => !this.gestorCategorias.ExisteCategoria(c))
                    .ToList();

                // ShowDialog blocks until the editor closes. The return keeps the template from
                // being written twice, because the editor's callback writes it.
                if (Cache.EsIndumentaria && nuevas.Count > 0)
                {
                    // The editor saves the categories with their sizes and then calls
                    // AMigracionLimpiarTablaTalles, or EscribirPlantilla when they are skipped.
                    var editor = new ControlEditorTallesNuevasCategorias(nuevas, this);
                    Util.CrearPopup(ReportResources.EditorTalles, Util.PopupMaxWidth, Util.PopupMaxHeight, editor, false, false).ShowDialog();
                    return;
                }

                foreach (string nombre in nuevas)
                {
                    // A failed save is reported and the loop goes on with the next name.
                    ResultadoOperacion resultado = this.gestorCategorias.GuardarCategoria(this.gestorCategorias.CrearCategoria(nombre));
                    this.Informar(resultado.HuboError ? resultado.Mensaje : string.Format("Categoría creada: {0}", nombre));
                }
                // The category cache is refreshed so that later lookups, such as GetCategoria
                // during the import, see the new categories.
                Cache.RefrescarCacheCategorias(false);

                this.EscribirPlantilla();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
                // The close button is enabled so the user can leave after an error, but it does
                // not get focus.
                this.closeButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Called by the sizes editor once the new categories and their sizes are saved: the size
        /// cache is loaded again and the migration goes on.
        /// </summary>
        public void AMigracionLimpiarTablaTalles()
        {
            Cache.RefrescarCacheTalles();
            this.Informar("Categorías y talles guardados.");
            this.EscribirPlantilla();
        }

        /// <summary>
        /// Writes the template to import, with one row per row of the sheet and one column per
        /// mapped option, and ends the step.
        /// </summary>
        public void EscribirPlantilla()
        {
            try
            {
                // The template is written into the folder that holds the sheet being migrated.
                string plantilla = Path.Combine(Path.GetDirectoryName(this.archivo), NombrePlantilla);
                using (SLDocument documento = new SLDocument())
                {
                    // The headers are the first row's keys, in its key order. With no rows, the
                    // saved workbook has no cells.
                    List<string> opciones = this.filas.Count > 0 ? this.filas[0].Keys.ToList() : new List<string>();
                    for (int j = 0; j < opciones.Count; j++)
                    {
                        documento.SetCellValue(1, j + 1, opciones[j]);
                        for (int i = 0; i < this.filas.Count; i++)
                        {
                            string valor = MigracionProductos.Valor(this.filas[i], opciones[j]);
                            // Take two options and three rows: the headers go to row 1, columns 1
                            // and 2, and the data goes to rows 2 to 4. Category values go through
                            // CrearCategoria so they match the names created above. A null value
                            // becomes an empty string.
                            documento.SetCellValue(i + 2, j + 1, valor != null && opciones[j] == MigracionProductos.Categoria ? this.gestorCategorias.CrearCategoria(valor).descripcion : valor ?? string.Empty);
                        }
                    }
                    documento.SaveAs(plantilla);
                }
                this.Informar(string.Format("Plantilla para importar los productos: {0}", plantilla));
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
            // Terminar sits outside the try, so the close button is enabled even when saving
            // fails.
            this.Terminar();
        }

        private void ImportarProductos()
        {
            int creados = 0, actualizados = 0, sinCodigo = 0;
            foreach (Dictionary<string, string> fila in this.filas)
            {
                string codigo = MigracionProductos.Valor(fila, MigracionProductos.Codigo), descripcion = MigracionProductos.Valor(fila, MigracionProductos.Descripcion),
                    precio = MigracionProductos.Valor(fila, MigracionProductos.Precio), categoria = MigracionProductos.Valor(fila, MigracionProductos.Categoria);
                // A row without a code is counted in sinCodigo and changes nothing.
                if (codigo == null)
                {
                    sinCodigo++;
                    continue;
                }

                // Cached products with the same code are searched, and only one without
                // idUsuarioAnula is reused.
                Producto producto = Cache.GetProducto(codigo).FirstOrDefault(p => !p.idUsuarioAnula.HasValue);
                if (producto == null)
                {
                    // A new product starts active and gets a fresh Guid as prodSucId.
                    producto = new Producto { activo = true, codigo = codigo, prodSucId = Guid.NewGuid().ToString() };
                    GlobalEntities.Modelo.AddToProducto(producto);
                    creados++;
                }
                else
                {
                    actualizados++;
                }

                // Only non-null cells overwrite a field, so a blank column keeps the stored value.
                if (descripcion != null)
                    producto.descripcion = this.paso2.NormalizeText(descripcion);
                if (precio != null)
                    producto.precio = BaseUtil.ParseIntelligent(precio);
                // A category name that GetCategoria does not find leaves the product's current
                // category unchanged.
                if (categoria != null)
                    producto.Categoria = this.gestorCategorias.GetCategoria(categoria) ?? producto.Categoria;
            }

            // All rows are saved in one call, after the loop has finished.
            GlobalEntities.SaveChanges();
            Cache.RefrescarCacheProductos();

            this.Informar(string.Format("Productos creados: {0}", creados));
            this.Informar(string.Format("Productos actualizados: {0}", actualizados));
            this.Informar(string.Format("Filas sin código: {0}", sinCodigo));
        }

        /// <summary>The rows under the header row that step 2 found.</summary>
        private List<Dictionary<string, string>> LeerFilas()
        {
            // FileShare.ReadWrite lets the sheet be read while another process has it open for
            // writing.
            using (FileStream stream = File.Open(this.archivo, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                SLDocument documento = new SLDocument(stream);
                // Step 2 locates where the headers end, and only the rows below that point are
                // read.
                return MigracionProductos.LeerFilas(documento, this.paso2.locateRendOfHeaders(documento), this.mapeo);
            }
        }

        private void Informar(string texto)
        {
            this.resultsListBox.Items.Add(texto);
        }

        private void Terminar()
        {
            this.closeButton.IsEnabled = true;
            this.closeButton.Focus();
        }

        private void CerrarClic(object sender, RoutedEventArgs e)
        {
            // The true value is sent before the wizard is asked to close.
            if (this.DebeCerrar != null)
                this.DebeCerrar(this, new GenericEventArgs<bool>(true));

            // The whole wizard ends with this step.
            this.paso2.RequestClose();
        }
    }
}
