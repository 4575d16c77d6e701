/*
 * Shows a matrix of new categories (rows) against all existing sizes (columns), with a checkbox in
 * each cell, for the third product-migration step. Each checkbox is named C{row}T{column}, and
 * clicking it adds or removes that name in _listaActualesMarcadas, with the size column as the
 * value. Accepting creates each category, saves a category-size link for every checked cell,
 * refreshes the category cache, asks the popup to close through DebeCerrar and then clears the
 * step's size table. Cancelling saves nothing; it only closes and lets the step write its
 * template.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PuntoDeVenta
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using ElleVex.Entities;
    using ElleVex.Entities.ValueObjects;
    using ElleVex.Modelo;
    using BaseLibrary;
    using Wpf.Library;

    /// <summary>
    /// Interaction logic for ControlEditorTallesNuevasCategorias.xaml
    /// </summary>
    public sealed partial class ControlEditorTallesNuevasCategorias : UserControl, IPopupChild, IPopupChildClose
    {
        private OrquestadorParametros _gestorParametros;
        /// <summary>
        /// Its list of sizes is read once, and that list fixes the column order.
        /// </summary>
        private OrquestadorTalles _gestorTalle;
        private OrquestadorCategorias _gestorCategoria;

        /// <summary>
        /// Category descriptions in row order: grid row i+1 belongs to entry i.
        /// </summary>
        private List<string> _listaCategorias;
        /// <summary>
        /// These three hold only the parts of the last clicked checkbox name.
        /// </summary>
        private string categoria = string.Empty;
        private string talle = string.Empty;
        private string control = string.Empty;

        /// <summary>
        /// Checked cells: the key is the checkbox name and the value is the 1-based size column as
        /// text, e.g. "C2T3" maps to "3".
        /// </summary>
        private Dictionary<string, string> _listaActualesMarcadas;
        /// <summary>
        /// Positions must stay stable, because column j+1 is built from ElementAt(j) and saving
        /// maps it back the same way.
        /// </summary>
        private IEnumerable<Talle> _listaTalles;

        /// <summary>
        /// Migration step that receives the follow-up call after accept or cancel.
        /// </summary>
        private ControlMigracionProductosPaso3 _vp3;

        /// <summary>
        /// Raised with true by both accept and cancel to ask the hosting popup to close.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        public ControlEditorTallesNuevasCategorias(List<string> listaCategorias, ControlMigracionProductosPaso3 vp3)
        {
            InitializeComponent();
            this._listaCategorias = listaCategorias;
            this._vp3 = vp3;
            // Init must run first, because it creates the orchestrators and the dictionary that
            // loading and clicks use.
            Init();
            CargarTallesCategorias();
        }

        #region "Metodos"
        void Init()
        {
            _gestorParametros = new OrquestadorParametros();
            _gestorTalle = new OrquestadorTalles();
            _gestorCategoria = new OrquestadorCategorias();
            _listaActualesMarcadas = new Dictionary<string, string>();
            titleTextBlock.Text = ReportResources.EditorTalles;
        }

        void CargarTallesCategorias()
        {
            _listaTalles = _gestorTalle.ObtenerTodosTalles();
            

            int cantidadTalles = _listaTalles.Count();
            int cantidadCategorias = _listaCategorias.Count;
            string descripcion = string.Empty;

            // One extra row holds the header; for example, 2 categories give 3 rows of 30 pixels.
            for (int i = 0; i < (cantidadCategorias + 1); i++)
            {
                matrixGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(30) });
            }

            // Column 0 holds the category names.
            matrixGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(300) });
            //Primera fila
            AgregarTextBlockTablaConDatos(0, 0, Captions.TallesCategoriasNuevas, TextAlignment.Left);

            // Header row: one 46-pixel column per size, showing its description centred.
            for (int j = 0; j < cantidadTalles; j++)
            {
                descripcion = _listaTalles.ElementAt(j).descripcion;

                matrixGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(46) });
                AgregarTextBlockTablaConDatos(0, j + 1, descripcion, TextAlignment.Center);
            }

            // Each category row gets its name in column 0 and one checkbox per size at column j+1.
            for (int i = 0; i < cantidadCategorias; i++)
            {
                matrixGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(300) });
                AgregarTextBlockTablaConDatosDePrimeraColumna(i + 1, 0, _listaCategorias[i]);

                for (int j = 0; j < cantidadTalles; j++)
                {
                    descripcion = _listaTalles.ElementAt(j).descripcion;

                    matrixGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(46) });
                    AgregarTextBlockTablaConCheckBox(i + 1, j + 1, descripcion);
                }
            }
        }

        void AgregarTextBlockTablaConDatos(int fila, int columna, string valor, TextAlignment alineacion)
        {
            // Header cell style: bold text on a light grey background, placed into the given grid
            // cell.
            TextBlock texto = new TextBlock();
            texto.Text = valor;
            texto.Background = new SolidColorBrush(Colors.LightGray);
            texto.Margin = new Thickness(12, 2, 0, 0);
            texto.FontSize = 14;
            texto.FontWeight = FontWeights.Bold;
            texto.TextAlignment = alineacion;

            Grid.SetRow(texto, fila);
            Grid.SetColumn(texto, columna);
            matrixGrid.Children.Add(texto);
        }

        void AgregarTextBlockTablaConDatosDePrimeraColumna(int fila, int columna, string valor)
        {
            // Row label, without the header styling.
            TextBlock texto = new TextBlock();
            texto.Text = valor;
            texto.Margin = new Thickness(12, 2, 0, 0);
            texto.TextAlignment = TextAlignment.Left;

            Grid.SetRow(texto, fila);
            Grid.SetColumn(texto, columna);
            matrixGrid.Children.Add(texto);
        }

        void AgregarTextBlockTablaConCheckBox(int fila, int columna, string descripcion)
        {
            CheckBox combo = new CheckBox();
            // The name encodes the cell, and both ChequearControl and GuardarRelaciones rely on
            // it; for example, row 2, column 3 gives "C2T3".
            combo.Name = "C" + fila + "T" + columna;
            combo.Background = new SolidColorBrush(Colors.White);
            combo.Margin = new Thickness(12, 0, 0, 0);
            combo.HorizontalAlignment = HorizontalAlignment.Center;
            // Every checkbox shares this one click handler.
            combo.Click += new RoutedEventHandler(ChequearControl);

            Grid.SetRow(combo, fila);
            Grid.SetColumn(combo, columna);
            matrixGrid.Children.Add(combo);
        }

        private void ChequearControl(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox check = sender as CheckBox;

                // "C2T3" splits on 'C' into "" and "2T3", then "2T3" splits on 'T' into "2" and
                // "3".
                string[] array = check.Name.Split('C')[1].Split('T');

                categoria = array[0];
                talle = array[1];
                control = "C" + categoria + "T" + talle;

                // Checking adds the key and unchecking removes it; any exception, such as adding a
                // key already present, is dropped by the empty catch.
                if (check.IsChecked.Value)
                {
                    _listaActualesMarcadas.Add(control, talle);
                }
                else
                    _listaActualesMarcadas.Remove(control);
            }
            catch { }
        }

        private void AceptarClic(object sender, RoutedEventArgs e)
        {
            // Saving comes before closing; errors while saving are reported inside
            // GuardarRelaciones and do not stop the close.
            GuardarRelaciones();

            if (DebeCerrar != null)
                DebeCerrar(this, new GenericEventArgs<bool>(true));

            // Runs after the close request has been raised.
            _vp3.AMigracionLimpiarTablaTalles();
        }

        void GuardarRelaciones()
        {
            try
            {
                int cantidadCategorias = _listaCategorias.Count;
                int cantidadTalles = _listaTalles.Count();
                Categoria entCategoria = null;
                Talle entTalle = null;
                List<int> resultado = null;


                string clave = string.Empty;
                string respuesta = string.Empty;
                // Categories are saved in list order, each as a new Categoria with only its
                // description set.
                for (int i = 0; i < cantidadCategorias; i++)
                {
                    entCategoria = new Categoria();
                    entCategoria.descripcion = _listaCategorias.ElementAt(i);
                    _gestorCategoria.GuardarCategoria(entCategoria);

                    resultado = new List<int>();
                    for (int j = 0; j < cantidadTalles; j++)
                    {
                        // Rebuilds the checkbox name for row i+1 and size column j+1.
                        clave = string.Format("C{0}T{1}", ((i + 1).ToString()), ((j + 1).ToString()));

                        // A missing key gives null, so unchecked cells are skipped.
                        respuesta = _listaActualesMarcadas.Where(g => g.Key == clave).Select(g => g.Value).FirstOrDefault();

                        // The stored column is 1-based, and subtracting one gives the ElementAt
                        // index; for example, "3" becomes index 2, the third size.
                        if (!string.IsNullOrEmpty(respuesta))
                            resultado.Add(int.Parse(respuesta) - 1);
                    }

                    // Each checked size is linked to the category saved just above.
                    foreach (var item in resultado)
                    {
                        entTalle = _listaTalles.ElementAt(item);

                        if (entTalle != null)
                            _gestorCategoria.GuardarTalleCategoria(new CategoriaTalle()
                            {
                                Categoria = entCategoria,
                                Talle = entTalle
                            });
                    }
                }

                // Runs once after all categories, and only if no exception stopped the loop.
                Cache.RefrescarCacheCategorias(false);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Both Omitir and Cancelar use this handler. Nothing is saved; the popup is asked to
        /// close, then the migration step's EscribirPlantilla runs.
        /// </summary>
        private void CancelarClic(object sender, RoutedEventArgs e)
        {
            if (DebeCerrar != null)
                DebeCerrar(this, new GenericEventArgs<bool>(true));

            _vp3.EscribirPlantilla();
        }
        #endregion


        #region IPopupChild Members

        /// <summary>
        /// Stored and returned for IPopupChild; nothing else in this control reads it.
        /// </summary>
        private char selectedLetter;
        public char GetSelectedLetter()
        {
            return selectedLetter;
        }

        public void SetSelectedLetter(char letter)
        {
            this.selectedLetter = letter;
        }

        #endregion
    }
}
