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
    /// sheet. The first pass creates the sheet's new categories (in clothing, with the sizes chosen
    /// for each one in ControlEditorTallesNuevasCategorias) and writes the template to fill,
    /// ImportarProductosPaso2.xlsx, beside the sheet; the pass over that template creates or
    /// updates the products by code.
    /// </summary>
    public sealed partial class ControlMigracionProductosPaso3 : UserControl, IPopupChild, IPopupChildClose
    {
        private const string NombrePlantilla = "ImportarProductosPaso2.xlsx";

        private readonly string archivo;
        private readonly Dictionary<string, string> mapeo;
        private readonly ControlMigracionProductosPaso2 paso2;
        private readonly OrquestadorCategorias gestorCategorias = new OrquestadorCategorias();
        private List<FilaMigracion> filas;

        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        public ControlMigracionProductosPaso3(MigrationContext contexto)
        {
            InitializeComponent();
            this.archivo = contexto.Get<string>();
            this.mapeo = contexto.Get<Dictionary<string, string>>() ?? new Dictionary<string, string>();
            this.paso2 = contexto.Get<ControlMigracionProductosPaso2>();
            titleTextBlock.Text = Path.GetFileName(this.archivo);
        }

        private bool EsImportacion
        {
            get { return this.archivo.ToLower().Contains("importarproductospaso2"); }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.filas = this.LeerFilas();
                this.Informar(string.Format("Filas leídas: {0}", this.filas.Count));

                if (this.EsImportacion)
                {
                    this.ImportarProductos();
                    this.Terminar();
                    return;
                }

                List<string> nuevas = this.filas.Select(f => f.Categoria)
                    .Where(c => !string.IsNullOrWhiteSpace(c))
                    .Select(c => this.gestorCategorias.CrearCategoria(c.Trim()).descripcion)
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .Where(c => !this.gestorCategorias.ExisteCategoria(c))
                    .ToList();

                if (Cache.EsIndumentaria && nuevas.Count > 0)
                {
                    // The editor saves the categories with their sizes and then calls
                    // AMigracionLimpiarTablaTalles, or cmd when they are skipped.
                    var editor = new ControlEditorTallesNuevasCategorias(nuevas, this);
                    Util.CrearPopup(ReportResources.EditorTalles, Util.PopupMaxWidth, Util.PopupMaxHeight, editor, false, false).ShowDialog();
                    return;
                }

                foreach (string nombre in nuevas)
                {
                    ResultadoOperacion resultado = this.gestorCategorias.GuardarCategoria(this.gestorCategorias.CrearCategoria(nombre));
                    this.Informar(resultado.HuboError ? resultado.Mensaje : string.Format("Categoría creada: {0}", nombre));
                }
                Cache.RefrescarCacheCategorias(false);

                this.cmd();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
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
            this.cmd();
        }

        /// <summary>
        /// Writes the template to import, with one row per row of the sheet, and ends the step.
        /// </summary>
        public void cmd()
        {
            try
            {
                string plantilla = Path.Combine(Path.GetDirectoryName(this.archivo), NombrePlantilla);
                using (SLDocument documento = new SLDocument())
                {
                    documento.SetCellValue("A1", StringTable.Lookup(-210814288));
                    documento.SetCellValue("B1", StringTable.Lookup(-210788370));
                    documento.SetCellValue("C1", StringTable.Lookup(-210778045));
                    documento.SetCellValue("D1", StringTable.Lookup(-210815868));

                    int i = 2;
                    foreach (FilaMigracion fila in this.filas)
                    {
                        documento.SetCellValue(i, 1, fila.Codigo);
                        documento.SetCellValue(i, 2, fila.Descripcion);
                        documento.SetCellValue(i, 3, string.IsNullOrWhiteSpace(fila.Categoria) ? string.Empty : this.gestorCategorias.CrearCategoria(fila.Categoria.Trim()).descripcion);
                        documento.SetCellValue(i, 4, fila.Precio);
                        i++;
                    }
                    documento.SaveAs(plantilla);
                }
                this.Informar(string.Format("Plantilla para importar los productos: {0}", plantilla));
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
            this.Terminar();
        }

        private void ImportarProductos()
        {
            int creados = 0, actualizados = 0, sinCodigo = 0;
            foreach (FilaMigracion fila in this.filas)
            {
                if (string.IsNullOrWhiteSpace(fila.Codigo))
                {
                    sinCodigo++;
                    continue;
                }

                string codigo = fila.Codigo.Trim();
                Producto producto = Cache.GetProducto(codigo).FirstOrDefault(p => !p.idUsuarioAnula.HasValue);
                if (producto == null)
                {
                    producto = new Producto { activo = true, codigo = codigo, prodSucId = Guid.NewGuid().ToString() };
                    GlobalEntities.Modelo.AddToProducto(producto);
                    creados++;
                }
                else
                {
                    actualizados++;
                }

                if (!string.IsNullOrWhiteSpace(fila.Descripcion))
                    producto.descripcion = fila.Descripcion.Trim();
                if (!string.IsNullOrWhiteSpace(fila.Precio))
                    producto.precio = BaseUtil.ParseIntelligent(fila.Precio.Trim());
                if (!string.IsNullOrWhiteSpace(fila.Categoria))
                    producto.Categoria = this.gestorCategorias.GetCategoria(fila.Categoria.Trim()) ?? producto.Categoria;
            }

            GlobalEntities.SaveChanges();
            Cache.RefrescarCacheProductos();

            this.Informar(string.Format("Productos creados: {0}", creados));
            this.Informar(string.Format("Productos actualizados: {0}", actualizados));
            this.Informar(string.Format("Filas sin código: {0}", sinCodigo));
        }

        /// <summary>
        /// The rows under the header row that step 2 found, until the first row with none of the
        /// mapped columns filled.
        /// </summary>
        private List<FilaMigracion> LeerFilas()
        {
            List<FilaMigracion> leidas = new List<FilaMigracion>();
            using (FileStream stream = File.Open(this.archivo, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                SLDocument documento = new SLDocument(stream);
                int filaEncabezados = this.paso2.locateRendOfHeaders(documento);

                // The mapping is keyed by header text; each mapped option keeps the first column
                // with that option, as step 2 keeps the first column of a repeated header.
                Dictionary<string, string> columnas = new Dictionary<string, string>();
                for (char c = 'A'; c < 'Z'; c++)
                {
                    string encabezado = documento.GetCellValueAsString(c.ToString() + filaEncabezados);
                    string opcion;
                    if (!string.IsNullOrEmpty(encabezado) && this.mapeo.TryGetValue(encabezado, out opcion)
                        && !string.IsNullOrEmpty(opcion) && !columnas.ContainsKey(opcion))
                    {
                        columnas.Add(opcion, c.ToString());
                    }
                }

                for (int i = filaEncabezados + 1; ; i++)
                {
                    FilaMigracion fila = new FilaMigracion
                    {
                        Codigo = Celda(documento, columnas, StringTable.Lookup(-210814288), i),
                        Descripcion = Celda(documento, columnas, StringTable.Lookup(-210788370), i),
                        Categoria = Celda(documento, columnas, StringTable.Lookup(-210778045), i),
                        Precio = Celda(documento, columnas, StringTable.Lookup(-210815868), i)
                    };
                    if (string.IsNullOrEmpty(fila.Codigo) && string.IsNullOrEmpty(fila.Descripcion)
                        && string.IsNullOrEmpty(fila.Categoria) && string.IsNullOrEmpty(fila.Precio))
                    {
                        break;
                    }
                    if (!string.IsNullOrEmpty(fila.Descripcion))
                        fila.Descripcion = this.paso2.NormalizeText(fila.Descripcion);
                    leidas.Add(fila);
                }
            }
            return leidas;
        }

        private static string Celda(SLDocument documento, Dictionary<string, string> columnas, string opcion, int fila)
        {
            string columna;
            return columnas.TryGetValue(opcion, out columna) ? documento.GetCellValueAsString(columna + fila) : string.Empty;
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
            if (this.DebeCerrar != null)
                this.DebeCerrar(this, new GenericEventArgs<bool>(true));

            // The whole wizard ends with this step.
            this.paso2.RequestClose();
        }

        private class FilaMigracion
        {
            public string Codigo { get; set; }
            public string Descripcion { get; set; }
            public string Categoria { get; set; }
            public string Precio { get; set; }
        }
    }
}
