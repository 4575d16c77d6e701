using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.EntidadesAuxiliares;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using static ElleVex.Modelo.Cache;
using SpreadsheetLight;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Permite configurar la migración de productos siendo allí donde se define el algoritmos de mapeo entre
    /// los campos definidos en el excel y los campos de la base de datos.
    /// </summary>
    public sealed partial class ControlMigracionProductosPaso2 : UserControl, IComponentConnector, IPopupChild, IPopupChildClose
    {
        #region Constructor

        /// <summary>
        /// Diccionario con el encabezado de cada columna del excel y los valores de las filas siguientes.
        /// </summary>
        private Dictionary<string, List<string>> fieldsAndHeaders;
        
        /// <summary>
        /// Cantidad de columnas vacías encontradas en la fila de encabezados.
        /// </summary>
        private int nempty;

        /// <summary>
        /// Cantidad de columnas vacías previas a la primera columna con encabezado.
        /// </summary>
        private int? icellFieldBBDD = null;
        
        /// <summary>
        /// El tipo de negocio.
        /// </summary>
        private MigrationStep tipoNegocio;

        /// <summary>
        /// Indica si se maneja indumentaria.
        /// </summary>
        private bool indumentaria;

        /// <summary>
        /// El mapeo entre cada encabezado del excel y el campo seleccionado.
        /// </summary>
        private Dictionary<string, string> hashCodeValueTextBoxes = new Dictionary<string, string>();

        /// <summary>
        /// Indica si todavía se está llenando el grid.
        /// </summary>
        private bool primeraVez = true;

        /// <summary>
        /// La ruta al archivo a migrar.
        /// </summary>
        private string archivo = string.Empty;

        /// <summary>
        /// Indica si el archivo es compatible con el asistente.
        /// </summary>
        private bool continuar = true;

        /// <summary>
        /// Indica si ya existen productos registrados en el sistema.
        /// </summary>
        private bool hayProductosRegistrados;

        /// <summary>
        /// Constructor base.
        /// </summary>
        /// <param name="archivo">El archivo.</param>
        public ControlMigracionProductosPaso2(string archivo)
        {
            // Inicializamos el componente con el archivo.
            SetUpFromFile(archivo);
            // Runs after SetUpFromFile, even when the file was rejected, and queries the product
            // store once per construction. Products added while this step is open do not change
            // which validation strategy applies.
            this.refrescarBtnContinuar();
        }

        /// <summary>
        /// Determina si existen o no productos en el sistema (porque la primera vez tiene que insertar los
        /// registros obligatorios).
        /// </summary>
        private void refrescarBtnContinuar()
        {
            this.hayProductosRegistrados = new OrquestadorProductos().HayProductosRegistrados();
        }

        /// <summary>
        /// Constructor al que le pasamos el tipo de negocio.
        /// </summary>
        /// <param name="archivo">El archivo excel de migración inicial.</param>
        /// <param name="tipo">El tipo de negocio sobre el cual se realizará la migración.</param>
        public ControlMigracionProductosPaso2(string archivo, MigrationStep tipo)
        {
            // Seteamos el tipo de negocio.
            this.tipoNegocio = tipo;

            // Inicializamos el componente con el archivo.
            SetUpFromFile(archivo);
            this.refrescarBtnContinuar();
        }

        #endregion

        #region IPopupChild

        /// <summary>
        /// Evento usado para que la ventana padre se de cuenta de que debe cerrar el hijo.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;
        
        #endregion

        #region Métodos públicos

        /// <summary>
        /// Inicializa el componente con el archivo XLS/XLSX pasado por parámetro.
        /// </summary>
        /// <param name="archivo">Ruta al archivo XLS/XLSX que contiene la información a migrar.</param>
        public void SetUpFromFile(string archivo)
        {
            // Stored before loading. btnSiguiente checks this path to choose the mode and passes
            // it to step 3.
            this.archivo = archivo;

            // Invocamos a InitializeComponent.
            this.InitializeComponent();

            // Y cargamos el excel a sets de datos.
            this.cargarExcel(archivo);

            // bool.Parse accepts only "True" or "False" (any case, surrounding spaces ignored).
            // Any other setting throws here, inside the constructor.
            if (this.continuar)
            {
                // Determinamos si se maneja indumentaria.
                this.indumentaria = bool.Parse(Configuraciones.indumentaria);

                // Llenamos el grid dinámico con comboboxes necesarios para el mapeo de los campos y titulos.
                this.llenarGrid();

                // From here on, selection changes update the mapping.
                this.primeraVez = false;
            }
            else
            {
                // Hidden keeps the button's space in the layout; only the Cancel link remains.
                this.continueButton.Visibility = Visibility.Hidden;
            }
        }

        #endregion

        #region Cargar el excel a campos y verificar (privado)

        /// <summary>
        /// Carga el excel pasado por parámetro determinando allí los encabezados y los valores de cada columna
        /// para poder, luego, llenar el combobox.
        /// </summary>
        /// <param name="archivo">Ruta al archivo a cargar.</param>
        private void cargarExcel(string archivo)
        {
            // Rebuilt on every load. The header scan below covers columns A to Y only; a header in
            // column Z or beyond is never read.
            this.fieldsAndHeaders = new Dictionary<string, List<string>>();

            // Abrimos el archivo de forma que nos permita concurrencia.
            using (FileStream file = File.Open(archivo, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // Creamos un documento.
                SLDocument sl = new SLDocument(file);
                string s = string.Empty;
                List<string> headers = null;

                // Passes only when at least two of rows 1 to 9 have three or more filled cells in
                // columns A to I, e.g. a title row plus one data row. A sheet whose only such row
                // is the title row is rejected here, leaving fieldsAndHeaders empty.
                if (!this.validarheadersEnVariasFilasDistintas(sl))
                {
                    this.continuar = false;
                    Util.ShowWarning(StringTable.Lookup(-210776192), "El archivo seleccionado no es compatible con el asistente,"
                        + " verifique que los encabezados estén en una única fila."
                        + " Conserve únicamente una fila con los encabezados y guarde nuevamente el archivo.");
                    return;
                }

                // Buscamos la fila donde se encuentran los encabezados.
                int irendOfHeaders = this.locateRendOfHeaders(sl);

                // Iteramos por la fila de encabezados, desde la columna 'A' hasta la 'Y'.
                for (char c = 'a'; c < 'z'; c++)
                {
                    // Obtenemos el encabezado de la columna.
                    s = sl.GetCellValueAsString(c.ToString().ToUpper() + irendOfHeaders);

                    if (string.IsNullOrEmpty(s))
                    {
                        // Demasiadas columnas vacías entre las primeras columnas no se aceptan.
                        if (c < 'f')
                        {
                            // Only empties in columns A to E are counted, so this fires only when
                            // all five are empty; nempty is reset before returning. Empty headers
                            // from F onward are skipped without limit.
                            if (this.nempty == 4)
                            {
                                this.nempty = 0;
                                Util.ShowWarning(StringTable.Lookup(-210776192), "El número de columnas vacías existentes en el archivo "
                                    + " supera al aceptado por la aplicación.");
                                return;
                            }
                            else
                            {
                                this.nempty++;
                            }
                        }
                    }
                    else
                    {
                        // Guardamos la cantidad de columnas vacías previas si todavía no se guardó.
                        if (!this.icellFieldBBDD.HasValue)
                        {
                            // Captured only at the first non-empty header. Empty headers are
                            // counted only in columns A to E, and the scan stops at the fifth, so
                            // the first header always lies in A to E and this value is 0 to 4. For
                            // example, headers starting in column C give 2. It stays null when A
                            // to E are all empty.
                            this.icellFieldBBDD = new int?(this.nempty);
                        }

                        // Inicializamos el miembro.
                        headers = new List<string>();

                        // Iteramos por las filas 2 a 5 cargando los valores de la columna.
                        for (int i = 2; i < 6; i++)
                        {
                            // Y colocamos el campo al final.
                            headers.Add(sl.GetCellValueAsString(c.ToString().ToUpper() + i));
                        }

                        // Cargamos en el diccionario el encabezado con sus valores.
                        if (!this.fieldsAndHeaders.ContainsKey(s))
                        {
                            // Sample values always come from rows 2 to 5, whatever row holds the
                            // headers, so each list has exactly four entries. A repeated header
                            // text keeps the first column's samples and gets a single grid column.
                            // Grid position j therefore need not match the spreadsheet column.
                            this.fieldsAndHeaders.Add(s, headers);
                        }

                        if (!this.hashCodeValueTextBoxes.ContainsKey(s))
                        {
                            // Seeding every header with an empty value means each header reaches
                            // step 3 in the mapping, even one whose combo never matched an option.
                            // mapCombobox later overwrites the entry.
                            this.hashCodeValueTextBoxes.Add(s, string.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the row, among rows 1 to 9, with the most filled cells in columns A to I.
        /// Example: titles in row 1 filling A to F (6 cells) and data in row 2 filling A to H (8
        /// cells) give row 2.
        /// </summary>
        internal int locateRendOfHeaders(SLDocument fromWho)
        {
            Dictionary<int, int> rowColumnAmounts = new Dictionary<int, int>();
            int cAmount = 0;
            int row = 0;

            // Nos fijamos entre las primeras 9 filas cuál posee mayor cantidad de celdas con texto.
            for (int i = 1; i < 10; i++)
            {
                // Contamos las celdas con texto de las columnas 'A' a la 'I'.
                for (char c = 'a'; c < 'j'; c++)
                {
                    row = i;
                    if (!string.IsNullOrEmpty(fromWho.GetCellValueAsString(c.ToString().ToUpper() + i)))
                    {
                        cAmount++;
                    }
                }

                rowColumnAmounts.Add(row, cAmount);
                cAmount = 0;
            }

            int? columnMax = rowColumnAmounts.Max(c => c.Value);

            return rowColumnAmounts.Where(c => c.Value == columnMax).FirstOrDefault().Key;
        }

        private Boolean validarheadersEnVariasFilasDistintas(SLDocument fromWho)
        {
            Dictionary<int, int> rowColumnAmounts = new Dictionary<int, int>();
            int cAmount = 0;
            int row = 0;

            // Nos fijamos en las primeras 9 filas cuántas celdas con texto posee cada una.
            for (int i = 1; i < 10; i++)
            {
                row = i;

                // Contamos las celdas con texto de las columnas 'A' a la 'I'.
                for (char c = 'a'; c < 'j'; c++)
                {
                    if (!string.IsNullOrEmpty(fromWho.GetCellValueAsString(c.ToString().ToUpper() + i)))
                    {
                        cAmount++;
                    }
                }               
                
                rowColumnAmounts.Add(row, cAmount);
                cAmount = 0;
            }

            // El archivo es compatible si hay más de una fila con al menos 3 celdas con texto.
            if (rowColumnAmounts.Any(c => c.Value >= 3))
            {
                Int32 headersRows = 0;

                headersRows = rowColumnAmounts.Where(c => c.Value >= 3).Count();

                return headersRows > 1;
            }

            return false;
        }
        #endregion

        #region Llenar grid (privado)

        /// <summary>
        /// Llena el grid con las opciones.
        /// </summary>
        private void llenarGrid()
        {
            // Obtenemos la cantidad de columnas a anexar.
            int columnas = this.fieldsAndHeaders.Count;
            // Columns are 220 wide for up to four headers, else 160. Combos and text blocks are
            // 158 wide, so they fit either width.
            double width = columnas <= 4 ? 220 : 160;

            string curField = string.Empty;

            // Creamos todos los rows.
            for (int i = 0; i < 6; i++)
            {
                // Row 0 holds the combo, row 1 the header text and rows 2 to 5 the four samples.
                this.comboGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(30) });
            }

            // Y ahora todos los cols.
            for (int j = 0; j < columnas; j++)
            {
                // Y todos los elementos que van dentro.
                for (int i = 1; i < 6; i++)
                {
                    if (i == 1)
                    {
                        // fieldsAndHeaders is read by position here and in cb_SelectionChanged. It
                        // only ever gains entries, so position j names the same header in both
                        // places.
                        curField = this.fieldsAndHeaders.ElementAt(j).Key;

                        // Creamos la columna.
                        this.comboGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(width) });

                        // Y creamos tanto el combobox como el textblock.
                        this.setCB(0, j, curField);
                        this.setTB(i, j, curField);
                    }
                    else
                    {
                        // Sample ipos goes to row ipos + 2. Each list has exactly four entries, so
                        // ElementAt stays in range.
                        for (int ipos = 0; ipos < 4; ipos++)
                        {
                            this.setTB(ipos + 2, j, this.fieldsAndHeaders.ElementAt(j).Value.ElementAt(ipos));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Setea el combo-box en la fila pasada por parámetro seteando según el campo de negocio y el campo duro.
        /// </summary>
        /// <param name="iposrow">Indica la posición en la fila que le corresponde al combobox.</param>
        /// <param name="ipos">La posición n-plo del campo dentro de la lista.</param>
        /// <param name="fieldBusiness">Campo de negocio.</param>
        private void setCB(int iposrow, int ipos, string fieldBusiness)
        {
            // Creamos el combo-box.
            System.Windows.Controls.ComboBox cb = new System.Windows.Controls.ComboBox();
            // cb_SelectionChanged recovers the column index from this name.
            cb.Name = string.Format(StringTable.Lookup(-210777614), iposrow, ipos);

            // Agregamos el manejador al evento.
            cb.SelectionChanged += new SelectionChangedEventHandler(this.cb_SelectionChanged);

            List<GenericItemVO> dataSource = new List<GenericItemVO>();
            string value = string.Empty;

            // indumentaria and tipoNegocio must be set before llenarGrid runs. SetUpFromFile
            // parses indumentaria just before it, and the two-argument constructor sets
            // tipoNegocio before calling SetUpFromFile. Any MigrationStep other than the four
            // listed leaves the list empty.
            if (this.indumentaria)
            {
                switch (this.tipoNegocio)
                {
                    case MigrationStep.Indumentaria:
                    case MigrationStep.Carniceria:
                        dataSource = this.ObtenerGenericItemVOs();
                        break;
                    case MigrationStep.Pintura:
                        dataSource = this.ObtenerGenericItemVOsPintureria();
                        break;
                    case MigrationStep.Farmacias:
                        dataSource = this.ObtenerGenericItemIndumentaria();
                        break;
                }
            }
            else
            {
                // Every list starts with the "nada" entry at index 0, the fallback selection. The
                // same Clave may carry a different Valor from one list to another. The mapping and
                // all validations use the Valor text, so the role a column fills depends on which
                // list was built.
                dataSource.Add(new GenericItemVO() { Clave = "nada", Valor = StringTable.Lookup(-210796000) });
                dataSource.Add(new GenericItemVO() { Clave = StringTable.Lookup(-210818115), Valor = StringTable.Lookup(-210778045) });
                dataSource.Add(new GenericItemVO() { Clave = StringTable.Lookup(-210818078), Valor = StringTable.Lookup(-210815868) });
                dataSource.Add(new GenericItemVO() { Clave = StringTable.Lookup(-210777590), Valor = StringTable.Lookup(-210788370) });
                dataSource.Add(new GenericItemVO() { Clave = StringTable.Lookup(-210777582), Valor = StringTable.Lookup(-210814288) });
                dataSource.Add(new GenericItemVO() { Clave = StringTable.Lookup(-210777574), Valor = StringTable.Lookup(-210795230) });
                dataSource.Add(new GenericItemVO() { Clave = StringTable.Lookup(-210777566), Valor = StringTable.Lookup(-210814244) });
                dataSource.Add(new GenericItemVO() { Clave = StringTable.Lookup(-210777558), Valor = StringTable.Lookup(-210777993) });
                dataSource.Add(new GenericItemVO() { Clave = StringTable.Lookup(-210777550), Valor = StringTable.Lookup(-210805844) });
                dataSource.Add(new GenericItemVO() { Clave = StringTable.Lookup(-210777542), Valor = StringTable.Lookup(-210814195) });
                dataSource.Add(new GenericItemVO() { Clave = StringTable.Lookup(-210777534), Valor = StringTable.Lookup(-210777525) });
            }

            // Farmacias también ofrece la opción del talle que exige la validación de la primera migración.
            if (this.tipoNegocio == MigrationStep.Farmacias)
            {
                dataSource.Add(new GenericItemVO() { Clave = dataSource.Count.ToString(), Valor = this.representacionTalle() });
            }

            int i_index = -1;
            // The first fragment found in the lowercased header wins, so the order of these tests
            // decides headers that contain more than one fragment. Matching is by Clave, so the
            // index found is right for whichever list was built above.
            if (fieldBusiness.ToLower().Contains(StringTable.Lookup(-210777968)))
            {
                i_index = dataSource.FindIndex(item => item.Clave == StringTable.Lookup(-210818115));
            }
            else if (fieldBusiness.ToLower().Contains(StringTable.Lookup(-210777953)))
            {
                i_index = dataSource.FindIndex(item => item.Clave == StringTable.Lookup(-210818078));
            }
            else if (fieldBusiness.ToLower().Contains(StringTable.Lookup(-210777940)))
            {
                i_index = dataSource.FindIndex(item => item.Clave == StringTable.Lookup(-210777590));
            }
            else if (fieldBusiness.ToLower().Contains(StringTable.Lookup(-210777925)))
            {
                i_index = dataSource.FindIndex(item => item.Clave == StringTable.Lookup(-210777582));
            }
            else if (fieldBusiness.ToLower().Contains(StringTable.Lookup(-210777907)))
            {
                i_index = dataSource.FindIndex(item => item.Clave == StringTable.Lookup(-210777574));
            }
            else if (fieldBusiness.ToLower().Contains(StringTable.Lookup(-210777889))
                || fieldBusiness.ToLower().Contains(StringTable.Lookup(-210777876)))
            {
                i_index = dataSource.FindIndex(item => item.Clave == StringTable.Lookup(-210777566));
            }
            else if (fieldBusiness.ToLower().Contains(StringTable.Lookup(-210777863)))
            {
                i_index = dataSource.FindIndex(item => item.Clave == StringTable.Lookup(-210777558));
            }
            else if (fieldBusiness.ToLower().Contains(StringTable.Lookup(-210777853))
                || fieldBusiness.ToLower().Contains(StringTable.Lookup(-210777840)))
            {
                i_index = dataSource.FindIndex(item => item.Clave == StringTable.Lookup(-210777550));
            }
            else
            {
                // Headers matching no fragment are preselected to this Clave.
                i_index = dataSource.FindIndex(item => item.Clave == StringTable.Lookup(-210777534));
            }

            // Seteamos los valores con los valores y el datasource.
            cb.ItemsSource = dataSource;
            cb.DisplayMemberPath = StringTable.Lookup(-210801718);
            // Setting SelectedIndex raises SelectionChanged at once, while primeraVez is still
            // true, so the handler ignores it and the mapping is written explicitly below.
            cb.SelectedIndex = (i_index == -1) ? 0 : i_index;

            cb.Width = 158;
            cb.Height = 32;

            // Ajustamos las posiciones de la columna y fila.
            Grid.SetRow(cb, iposrow);
            Grid.SetColumn(cb, ipos);

            // Y finalmente agregamos el combo-box al grid dinámico para poder utilizarlo.
            this.comboGrid.Children.Add(cb);

            // Después de añadirlo al grid, mapeamos el campo.
            if (i_index != -1)
            {
                value = dataSource.ElementAt(i_index).Valor;
                this.mapCombobox(fieldBusiness, value);
            }
        }

        private List<GenericItemVO> ObtenerGenericItemVOs()
        {
            return new List<GenericItemVO>()
            {
                new GenericItemVO() { Clave = "nada", Valor = StringTable.Lookup(-210796000) }
                , new GenericItemVO() { Clave = StringTable.Lookup(-210818115), Valor = StringTable.Lookup(-210778045) }
                , new GenericItemVO() { Clave = StringTable.Lookup(-210818078), Valor = StringTable.Lookup(-210815868) }
                , new GenericItemVO() { Clave = StringTable.Lookup(-210777590), Valor = StringTable.Lookup(-210788370) }
                , new GenericItemVO() { Clave = StringTable.Lookup(-210777582), Valor = StringTable.Lookup(-210814288) }
                , new GenericItemVO() { Clave = StringTable.Lookup(-210777574), Valor = StringTable.Lookup(-210795230) }
                , new GenericItemVO() { Clave = StringTable.Lookup(-210777566), Valor = StringTable.Lookup(-210778019) }
                , new GenericItemVO() { Clave = StringTable.Lookup(-210777558), Valor = StringTable.Lookup(-210778003) }
                , new GenericItemVO() { Clave = StringTable.Lookup(-210777550), Valor = StringTable.Lookup(-210814244) }
                , new GenericItemVO() { Clave = StringTable.Lookup(-210777542), Valor = StringTable.Lookup(-210777506) }
                , new GenericItemVO() { Clave = StringTable.Lookup(-210777534), Valor = StringTable.Lookup(-210805844) }
                , new GenericItemVO() { Clave = StringTable.Lookup(-210777481), Valor = StringTable.Lookup(-210777525) }
                , new GenericItemVO() { Clave = StringTable.Lookup(-210770659), Valor = StringTable.Lookup(-210814195) }
            };
        }
        #endregion

        #region Métodos privados

        /// <summary>
        /// Obtiene las opciones para pinturerías.
        /// </summary>
        /// <returns>La lista de opciones.</returns>
        private List<GenericItemVO> ObtenerGenericItemVOsPintureria()
        {
            return new List<GenericItemVO>()
            {
                new GenericItemVO() { Clave = "nada", Valor = StringTable.Lookup(-210796000) }
                , new GenericItemVO() { Clave = StringTable.Lookup(-210818115), Valor = StringTable.Lookup(-210778045) }
                , new GenericItemVO() { Clave = StringTable.Lookup(-210818078), Valor = StringTable.Lookup(-210815868) }
                , new GenericItemVO() { Clave = StringTable.Lookup(-210777590), Valor = StringTable.Lookup(-210788370) }
                , new GenericItemVO() { Clave = StringTable.Lookup(-210777582), Valor = StringTable.Lookup(-210814288) }
                , new GenericItemVO() { Clave = StringTable.Lookup(-210777574), Valor = StringTable.Lookup(-210795230) }
                , new GenericItemVO() { Clave = StringTable.Lookup(-210777566), Valor = StringTable.Lookup(-210778019) }
                , new GenericItemVO() { Clave = StringTable.Lookup(-210777558), Valor = StringTable.Lookup(-210778003) }
                , new GenericItemVO() { Clave = StringTable.Lookup(-210777550), Valor = StringTable.Lookup(-210814244) }
                , new GenericItemVO() { Clave = StringTable.Lookup(-210777542), Valor = StringTable.Lookup(-210777506) }
                , new GenericItemVO() { Clave = StringTable.Lookup(-210777534), Valor = this.representacionTalle() }
                , new GenericItemVO() { Clave = StringTable.Lookup(-210777481), Valor = StringTable.Lookup(-210777460) }
                , new GenericItemVO() { Clave = StringTable.Lookup(-210770659), Valor = StringTable.Lookup(-210805844) }
                , new GenericItemVO() { Clave = StringTable.Lookup(-210777448), Valor = StringTable.Lookup(-210777525) }
                , new GenericItemVO() { Clave = StringTable.Lookup(-210777439), Valor = StringTable.Lookup(-210814195) }
            };
        }

        /// <summary>
        /// Obtiene la representación del talle según la configuración.
        /// </summary>
        /// <returns>El texto de la opción.</returns>
        private string representacionTalle()
        {
            // This text is both an option in the Pintura list and the value the Farmacias check in
            // verificarCamposUnicosResetStrategy looks for. Configuraciones.Pintureria is read
            // each time, so both places see the same text only while the setting is unchanged.
            if (Configuraciones.Pintureria)
                return StringTable.Lookup(-210790228);
            else
                return StringTable.Lookup(-210777472);
        }

        /// <summary>
        /// Obtiene las opciones incluyendo los talles registrados.
        /// </summary>
        /// <returns>La lista de opciones.</returns>
        private List<GenericItemVO> ObtenerGenericItemIndumentaria()
        {
            List<GenericItemVO> toRet = new List<GenericItemVO>();

            int reminder = 0;

            // Obtenemos los talles.
            IEnumerable<TalleVO> accord = new OrquestadorTalles().ObtenerTalles();

            toRet.Add(new GenericItemVO() { Clave = "nada", Valor = StringTable.Lookup(-210796000) });
            toRet.Add(new GenericItemVO() { Clave = StringTable.Lookup(-210818115), Valor = StringTable.Lookup(-210778045) });
            toRet.Add(new GenericItemVO() { Clave = StringTable.Lookup(-210818078), Valor = StringTable.Lookup(-210815868) });
            toRet.Add(new GenericItemVO() { Clave = StringTable.Lookup(-210777590), Valor = StringTable.Lookup(-210788370) });
            toRet.Add(new GenericItemVO() { Clave = StringTable.Lookup(-210777582), Valor = StringTable.Lookup(-210814288) });
            toRet.Add(new GenericItemVO() { Clave = StringTable.Lookup(-210777574), Valor = StringTable.Lookup(-210795230) });
            toRet.Add(new GenericItemVO() { Clave = StringTable.Lookup(-210777566), Valor = StringTable.Lookup(-210778019) });
            toRet.Add(new GenericItemVO() { Clave = StringTable.Lookup(-210777558), Valor = StringTable.Lookup(-210778003) });
            toRet.Add(new GenericItemVO() { Clave = StringTable.Lookup(-210777550), Valor = StringTable.Lookup(-210814244) });
            toRet.Add(new GenericItemVO() { Clave = StringTable.Lookup(-210777542), Valor = StringTable.Lookup(-210777506) });
            toRet.Add(new GenericItemVO() { Clave = StringTable.Lookup(-210777534), Valor = StringTable.Lookup(-210814195) });

            // The eleven fixed entries above occupy indexes 0 to 10, so size entries get keys
            // "11", "12" and so on. With three sizes they take 11 to 13, and the last two entries
            // take 14 and 15.
            reminder = 11;

            // Agregamos todos los talles.
            foreach (TalleVO actual in accord)
            {
                toRet.Add(new GenericItemVO() { Clave = reminder.ToString(), Valor = string.Format(StringTable.Lookup(-210777430), actual.Descripcion) });
                reminder++;
            }

            toRet.Add(new GenericItemVO() { Clave = reminder.ToString(), Valor = StringTable.Lookup(-210777460) });

            toRet.Add(new GenericItemVO() { Clave = (reminder + 1).ToString(), Valor = StringTable.Lookup(-210805844) });

            return toRet; // Retornamos el fruto de nuestra inventiva.
        }

        #endregion
        
        #region Manejadores

        /// <summary>
        /// Manejador de evento del cambio de selección del combo-box: mapea el encabezado de la columna
        /// con el item seleccionado.
        /// </summary>
        /// <param name="sender">Control combobox que disparó el evento.</param>
        /// <param name="e">Argumentos.</param>
        private void cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // While llenarGrid runs, setting SelectedIndex in setCB fires this handler before the
            // grid is complete. setCB writes the initial mapping itself, so events are ignored
            // until SetUpFromFile clears primeraVez.
            if (this.primeraVez)
            {
                return;
            }

            // Casteamos a combo-box y obtenemos la posición en el array de campos.
            ComboBox cb = sender as ComboBox;
            // The column index is read from character 14 onward of the name built in setCB. The
            // name format there must keep exactly 14 characters before the column index and
            // nothing after it, or this parse fails or maps the wrong header.
            int ipos = int.Parse(cb.Name.Substring(14));

            // Obtenemos la key del truhán.
            string strKey = this.fieldsAndHeaders.ElementAt(ipos).Key;

            // Mapeamos el combobox.
            this.mapCombobox(strKey, (cb.SelectedItem as GenericItemVO).Valor);
        }

        /// <summary>
        /// Mapea el combobox actual.
        /// </summary>
        /// <param name="actual">El campo al cual le corresponde el item seleccionado en el combobox.</param>
        /// <param name="strSelectedItem">El item que seleccionó el usuario</param>
        private void mapCombobox(string actual, string strSelectedItem)
        {
            // Removing first lets Add replace an existing mapping, so each header has at most one
            // entry.
            if (this.hashCodeValueTextBoxes.ContainsKey(actual))
            {
                this.hashCodeValueTextBoxes.Remove(actual);
            }
            this.hashCodeValueTextBoxes.Add(actual, strSelectedItem);
        }

        /// <summary>
        /// Establece el texto box en la fila correspondiente.
        /// </summary>
        /// <param name="iposrow">Indica la fila a la cual le corresponde el textbox.</param>
        /// <param name="ipos">Indica la posición en la columna de la tabla que debe ubicar al textbox..</param>
        /// <param name="strHeader">Una de las posibles opciones para esta columna de excel.</param>
        private void setTB(int iposrow, int ipos, string strHeader)
        {
            // Creamos el textbox.
            System.Windows.Controls.TextBlock tb = new System.Windows.Controls.TextBlock();
            tb.Name = string.Format(StringTable.Lookup(-210777412), iposrow, ipos);
            tb.Text = strHeader;

            // Ajustamos el tamaño, el margen y el ajuste de línea.
            tb.Width = 158;
            tb.Height = 28;
            tb.Margin = new Thickness(2, 0, 0, 0);
            tb.TextWrapping = TextWrapping.Wrap;

            // Seteamos las filas y columnas de manera, obviamente, dinámica.
            Grid.SetRow(tb, iposrow);
            Grid.SetColumn(tb, ipos);

            // Y ahora lo agregamos al grid.
            this.comboGrid.Children.Add(tb);
        }

        /// <summary>
        /// Manejador del evento al que se apunta cuando se le hace clic en siguiente y se abre el paso siguiente.
        /// </summary>
        /// <param name="sender">Objeto que dispara el evento.</param>
        /// <param name="e">Argumentos del evento.</param>
        private void btnSiguiente_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Chequeamos si el archivo corresponde a la importación de artículos.
                Boolean importarArticulos = this.archivo.ToLower().Contains("importarproductospaso2");

                // The mode is chosen by the file path. A path containing "importarproductospaso2",
                // in any case, takes the article-import check below. Any other path runs
                // verificarCamposUnicos, which may show dialogs, tick the confirmation box or
                // raise DebeCerrar.
                if (!importarArticulos && !this.verificarCamposUnicos())
                {
                    // Los campos seleccionados no son válidos.
                    return;
                }
                // Entonces quiere importar los artículos, chequeamos los campos seleccionados.
                else if (importarArticulos)
                {
                    // Import mode only requires at least one column mapped to each of these two
                    // texts; more than one of each is accepted.
                    int codigoSum = this.hashCodeValueTextBoxes.Values.Count(c => c == StringTable.Lookup(-210814288));
                    int precioSum = this.hashCodeValueTextBoxes.Values.Count(c => c == StringTable.Lookup(-210815868));

                    // Ahora verificamos que por lo menos se haya seteado un campo de cada tipo.
                    if (codigoSum <= 0 || precioSum <= 0)
                    {
                        Util.ShowWarning(StringTable.Lookup(-210777373), StringTable.Lookup(-210777342));
                        return;
                    }
                }

                if (importarArticulos && !Util.ShowQuestion(StringTable.Lookup(-210776119), "¿Está seguro que desea generar los artículos a importar ahora?", null))
                {
                    return;
                }

                if (!importarArticulos && !Util.ShowQuestion(StringTable.Lookup(-210776119), "¿Está seguro que desea insertar los campos obligatorios ahora?", null))
                {
                    return;
                }

                MigrationContext contexto = new MigrationContext();

                // Pasamos al paso siguiente el archivo y el mapeo de los campos del excel.
                contexto.Set(this.archivo);
                contexto.Set(this.hashCodeValueTextBoxes);
                // Includes a tick made by verificarCamposUnicosResetStrategy during this same
                // click.
                contexto.Set(this.confirmCheckBox.IsChecked.Value);
                // Holds 0 to 4, the empty columns before the first header, or null when no header
                // was found in columns A to E.
                contexto.Set(this.icellFieldBBDD);
                contexto.Set(this);
                contexto.Set(this.tipoNegocio);
                ControlMigracionProductosPaso3 controlCreacionFinal = new ControlMigracionProductosPaso3(contexto);
                controlCreacionFinal.DebeCerrar += this.finalizoTransaccion;

                // Abrimos el popup siguiente donde se verán los resultados transaccionales de la finalización.
                Window popup = (Util.CrearPopup(StringTable.Lookup(-210777132), 1024, 740, controlCreacionFinal, false, false) as Window);
                // Blocks until step 3's popup closes; this step stays open behind it.
                popup.ShowDialog();
            }
            catch (Exception exc)
            {
                Util.StopWait();
                Util.HandleException(exc);
            }
        }

        /// <summary>
        /// Manejador del evento que indica que la ventana puede terminar de cerrarse.
        /// </summary>
        /// <param name="sender">Objeto disparador.</param>
        /// <param name="e">Argumentos del evento.</param>
        private void finalizoTransaccion(object sender, GenericEventArgs<bool> e)
        {
        }

        /// <summary>
        /// Determina si las opciones del excel son únicas o no.
        /// </summary>
        /// <returns>Si los campos seleccionados son válidos.</returns>
        private bool verificarCamposUnicos()
        {
            // With products already present, the lighter add checks apply. Otherwise the first
            // migration must insert the mandatory records, checked by the reset strategy.
            if (this.hayProductosRegistrados)
            {
                return this.verificarCamposUnicosAddStrategy();
            }
            else
            {
                return this.verificarCamposUnicosResetStrategy();
            }
        }

        /// <summary>
        /// Verifica que los campos obligatorios de la primera migración sean congruentes.
        /// </summary>
        /// <returns>Si es válido o no.</returns>
        private bool verificarCamposUnicosResetStrategy()
        {
            // Shown for every missing required mapping; duplicates get their own messages.
            string curRestr = StringTable.Lookup(-210778813);

            int dropOpcion1 = this.hashCodeValueTextBoxes.Values.Count(c => c == StringTable.Lookup(-210778045));
            int dropOpcion2 = this.hashCodeValueTextBoxes.Values.Count(c => c == StringTable.Lookup(-210815868));
            int dropOpcion3 = this.hashCodeValueTextBoxes.Values.Count(c => c == StringTable.Lookup(-210788370));
            int dropOpcion4 = this.hashCodeValueTextBoxes.Values.Count(c => c == StringTable.Lookup(-210814288));
            int dropOpcion5 = this.hashCodeValueTextBoxes.Values.Count(c => c == StringTable.Lookup(-210795230));
            int dropIndumentaria1 = this.hashCodeValueTextBoxes.Values.Count(c => c == StringTable.Lookup(-210778019));
            int dropOpcion6 = this.hashCodeValueTextBoxes.Values.Count(c => c == StringTable.Lookup(-210814244));
            int dropIndumentaria2 = this.hashCodeValueTextBoxes.Values.Count(c => c == StringTable.Lookup(-210778003));
            int dropOpcion7 = this.hashCodeValueTextBoxes.Values.Count(c => c == StringTable.Lookup(-210777993));

            // Checks run in this order and stop at the first failure, so only one warning is shown
            // per click.
            if (dropOpcion1 == 0)
            {
                Util.ShowWarning(StringTable.Lookup(-210776192), curRestr);
                return false;
            }
            else if (dropOpcion1 > 1)
            {
                Util.ShowWarning(StringTable.Lookup(-210776192), StringTable.Lookup(-210778973));
                return false;
            }

            if (dropOpcion2 == 0)
            {
                Util.ShowWarning(StringTable.Lookup(-210776192), curRestr);
                return false;
            }
            else if (dropOpcion2 > 1)
            {
                Util.ShowWarning(StringTable.Lookup(-210776192), StringTable.Lookup(-210778637));
                return false;
            }

            // Zero and several mappings both fail with the same generic message.
            if (dropOpcion3 != 1)
            {
                Util.ShowWarning(StringTable.Lookup(-210776192), curRestr);
                return false;
            }

            // The two limits below apply only in indumentaria mode; outside it these texts may be
            // mapped any number of times.
            if (this.indumentaria)
            {
                if (dropIndumentaria1 > 1)
                {
                    Util.ShowWarning(StringTable.Lookup(-210776192), StringTable.Lookup(-210778581));
                    return false;
                }

                if (dropIndumentaria2 > 1)
                {
                    Util.ShowWarning(StringTable.Lookup(-210776192), StringTable.Lookup(-210778492));
                    return false;
                }
            }

            if (dropOpcion4 == 0)
            {
                // A missing mapping for this text is accepted only with the confirmation box
                // ticked or after the user agrees. Declining raises DebeCerrar so the wizard
                // closes. Agreeing ticks the box, so the question is not asked again and step 3
                // receives true.
                if (!this.confirmCheckBox.IsChecked.Value)
                {
                    if (!Util.ShowQuestion(StringTable.Lookup(-210776192), StringTable.Lookup(-210778409), null))
                    {
                        if (this.DebeCerrar != null)
                        {
                            // Asks the parent to close this step after the user declined.
                            this.DebeCerrar(this, new GenericEventArgs<bool>(true));
                        }

                        return false;
                    }

                    this.confirmCheckBox.IsChecked = true;
                }
            }
            else if (dropOpcion4 > 1)
            {
                Util.ShowWarning(StringTable.Lookup(-210776192), StringTable.Lookup(-210778904));
                return false;
            }

            if (dropOpcion5 > 1)
            {
                Util.ShowWarning(StringTable.Lookup(-210776192), StringTable.Lookup(-210778220));
                return false;
            }

            if (dropOpcion6 > 1)
            {
                Util.ShowWarning(StringTable.Lookup(-210776192), StringTable.Lookup(-210778126));
                return false;
            }

            if (dropOpcion7 > 1)
            {
                Util.ShowWarning(StringTable.Lookup(-210776192), StringTable.Lookup(-210780084));
                return false;
            }

            string valorTalle = this.representacionTalle();

            // For Farmacias, some column must be mapped to the size text from representacionTalle.
            if (this.tipoNegocio == MigrationStep.Farmacias && !this.hashCodeValueTextBoxes.Any((kvp) => kvp.Value == valorTalle))
            {
                Util.ShowWarning(StringTable.Lookup(-210776192), StringTable.Lookup(-210779981));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Verificar que los campos unicos del caso de la estrategia add sean correctos.
        /// </summary>
        /// <returns> es valido o no.</returns>
        private bool verificarCamposUnicosAddStrategy()
        {
            string total = StringTable.Lookup(-210777109);
            int dropOpcion1 = this.hashCodeValueTextBoxes.Values.Count(c => c == StringTable.Lookup(-210778045));
            int dropOpcion4 = this.hashCodeValueTextBoxes.Values.Count(c => c == StringTable.Lookup(-210814288));
            int dropOpcion3 = this.hashCodeValueTextBoxes.Values.Count(c => c == StringTable.Lookup(-210788370));

            // At least one of these two must be mapped; both may be present, once each.
            if (dropOpcion1 <= 0 && dropOpcion4 <= 0)
            {
                Util.ShowWarning(StringTable.Lookup(-210776192), total);
                return false;
            }

            if (dropOpcion3 != 1)
            {
                Util.ShowWarning(StringTable.Lookup(-210776192), total);
                return false;
            }

            if (dropOpcion1 > 1)
            {
                Util.ShowWarning(StringTable.Lookup(-210776192), StringTable.Lookup(-210778973));
                return false;
            }

            if (dropOpcion4 > 1)
            {
                Util.ShowWarning(StringTable.Lookup(-210776192), StringTable.Lookup(-210778904));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Helper method que remueve los acentos de una codificación.
        /// </summary>
        /// <param name="content">El contenido a remover y analizar.</param>
        /// <returns>El texto normalizado.</returns>
        public string NormalizeText(string content)
        {
            // Creamos el encoding de 1251.
            byte[] utf8rusBytes = System.Text.Encoding.GetEncoding(1251).GetBytes(content);
            // Only bytes below 128 survive the ASCII decode; any other byte becomes '?'. The regex
            // then replaces that '?' and every other character outside its list with "ñ", so "A/B"
            // becomes "AñB".
            string urf8rus = System.Text.Encoding.ASCII.GetString(utf8rusBytes);

            // Creamos el regex.
            System.Text.RegularExpressions.Regex any = new System.Text.RegularExpressions.Regex(@"[^\w\d\-_~,;:\[\]\(\).\s\']");

            // Y finalmente retornamos el fruto de nuestro trabajo-
            return any.Replace(urf8rus, "ñ");
        }

        /// <summary>
        /// Manejador de evento del botón 'cancelar'.
        /// </summary>
        /// <param name="sender">Objeto disparador del evento.</param>
        /// <param name="e">Argumentos del evento.</param>
        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            if (this.DebeCerrar != null)
            {
                this.DebeCerrar(this, new GenericEventArgs<bool>(true));
            }
        }

        #endregion

        /// <summary>
        /// Raises DebeCerrar with true, as the Cancel link does.
        /// </summary>
        public void RequestClose()
        {
            if (this.DebeCerrar != null)
            {
                this.DebeCerrar(this, new GenericEventArgs<bool>(true));
            }
        }
    }
}
