/*
 * Runs the first step of a product migration shown in a popup: it lays out its rows by store type,
 * picks texts and images by configuration, and lets the user pick an Excel workbook. A click on
 * one of the panels may first set the migration action. CargarArchivo then asks for an .xlsx file
 * and checks its first rows with EsPlantillaValida. If the file passes, it opens
 * ControlMigracionProductosPaso2 in a modal window for that file.
 */
namespace PuntoDeVenta
{
    using BaseLibrary;
    using ElleVex.Modelo;
    using Microsoft.Win32;
    using SpreadsheetLight;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Wpf.Library;

    public sealed partial class ControlMigracionProductosPaso1 : UserControl, IPopupChild, IPopupChildClose, IPopupVideo
    {
        /// <summary>
        /// Only the three step panel handlers set this, and nothing resets it, so a later plain
        /// WrapPanel click reuses the action from the last step panel clicked.
        /// </summary>
        private MigrationStep accion;

        public ControlMigracionProductosPaso1()
        {
            this.InitializeComponent();

            // Clothing stores get three 120-high rows, one per migration panel, and the last row
            // is collapsed. Other stores keep only an 80-high first row and the 40-high last row.
            if (Cache.EsIndumentaria)
            {
                this.TitleBlock.Width = 523;

                this.RootGrid.RowDefinitions.ElementAt(0).Height = new GridLength(40);
                this.RootGrid.RowDefinitions.ElementAt(1).Height = new GridLength(40);
                this.RootGrid.RowDefinitions.ElementAt(2).Height = new GridLength(120);
                this.RootGrid.RowDefinitions.ElementAt(3).Height = new GridLength(120);
                this.RootGrid.RowDefinitions.ElementAt(4).Height = new GridLength(120);
                this.RootGrid.RowDefinitions.ElementAt(5).Height = new GridLength(0);
            }
            else
            {
                this.TitleBlock.Width = 403;

                this.RootGrid.RowDefinitions.ElementAt(0).Height = new GridLength(80);
                this.RootGrid.RowDefinitions.ElementAt(1).Height = new GridLength(0);
                this.RootGrid.RowDefinitions.ElementAt(2).Height = new GridLength(0);
                this.RootGrid.RowDefinitions.ElementAt(3).Height = new GridLength(0);
                this.RootGrid.RowDefinitions.ElementAt(4).Height = new GridLength(0);
                this.RootGrid.RowDefinitions.ElementAt(5).Height = new GridLength(40);
            }

            // Binding the grid to the control itself lets the XAML read Texto1, Texto2, Texto3,
            // Img2 and Img3 directly.
            this.RootGrid.DataContext = this;
        }

        /// <summary>
        /// Texto1 through Img3 are read only through the bindings and switch only on
        /// Cache.Configuraciones.Pintureria. They are evaluated when bound and raise no change
        /// notification, so a later change to that flag does not refresh them.
        /// </summary>
        public string Texto1
        {
            get
            {
                if (Cache.Configuraciones.Pintureria)
                {
                    return "Antes de realizar la migración de los productos a este sistema, se recomienda exportar a un archivo de Excel los productos que tiene actualmente. ";
                }
                else
                {
                    return "Para la primera carga, prepare un archivo de Excel con los productos que desee importar. ";
                }
            }
        }

        public string Texto2
        {
            get
            {
                if (Cache.Configuraciones.Pintureria)
                {
                    return "A continuación, abra el archivo exportado y copie los productos, precios y stocks a la nueva plantilla de Excel que obtendrá al finalizar este proceso.";
                }
                else
                {
                    return "A continuación, descargue la planilla de ejemplo y copie los productos, precios y stocks a la nueva plantilla de Excel que obtendrá al finalizar este proceso.";
                }
            }
        }

        public string Texto3
        {
            get
            {
                if (Cache.Configuraciones.Pintureria)
                {
                    return "Por último, seleccione la plantilla editada para completar el proceso de migración e importar la lista de productos.";
                }
                else
                {
                    return "Por último, seleccione la plantilla editada y complete el proceso para importar la lista de productos.";
                }
            }
        }

        public string Img2
        {
            get
            {
                if (Cache.Configuraciones.Pintureria)
                {
                    // Pack URIs point at images compiled into the application assembly under
                    // Resources/es-ES.
                    return "pack://application:,,,/Resources/es-ES/migra_img3_pintu.png";
                }
                else
                {
                    return "pack://application:,,,/Resources/es-ES/migra_img3.png";
                }
            }
        }

        public string Img3
        {
            get
            {
                if (Cache.Configuraciones.Pintureria)
                {
                    return "pack://application:,,,/Resources/es-ES/migra_img5_pintu.png";
                }
                else
                {
                    return "pack://application:,,,/Resources/es-ES/migra_img5.png";
                }
            }
        }

        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        private void WrapPanel_Click(object sender, RoutedEventArgs e)
        {
            this.CargarArchivo();
        }

        private void CargarArchivo()
        {
            try
            {
                OpenFileDialog fileDialog = new OpenFileDialog();

                fileDialog.Filter = "Archivo Excel (*.xlsx)|*.xlsx";

                bool? resultado = fileDialog.ShowDialog();

                // ShowDialog returns a nullable bool, and only an explicit true continues.
                // Cancelling or closing the dialog does nothing.
                if (resultado.HasValue && resultado.Value)
                {
                    // Errors from reading or validating the file, or from building the next step,
                    // are wrapped with a loading message. The outer catch handles only failures of
                    // the dialog itself.
                    try
                    {
                        string tipo = Path.GetExtension(fileDialog.FileName).ToLower();

                        // Files with these extensions get the same warning as an invalid template
                        // and are never opened.
                        if (tipo == ".off" || tipo == ".ods")
                        {
                            Util.ShowWarning("es el archivo correcto?", "Instructivo Migración");

                            return;
                        }

                        string fileName = fileDialog.FileName;
                        if (!this.EsPlantillaValida(fileName))
                        {
                            Util.ShowWarning("es el archivo correcto?", "Instructivo Migración");
                            return;
                        }

                        ControlMigracionProductosPaso2 control;
                        // With no action chosen, the single-argument constructor is used.
                        // Otherwise the chosen step goes along with the file name.
                        if (this.accion == default(MigrationStep))
                        {
                            control = new ControlMigracionProductosPaso2(fileName);
                        }
                        else
                        {
                            control = new ControlMigracionProductosPaso2(fileName, this.accion);
                        }

                        control.DebeCerrar += this.ControlMigracionProductosPaso1_DebeCerrar;

                        Window ventana = Util.CrearPopup("Migración", 1024, 620, control, false, false);
                        // ShowDialog blocks here until the second step's window closes.
                        ventana.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        Util.HandleException(new ApplicationException("Ha ocurrido un error cargando el archivo.", ex));
                    }
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void ControlMigracionProductosPaso1_DebeCerrar(object sender, GenericEventArgs<bool> e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Opening with FileShare.ReadWrite lets the workbook be read even while another process
        /// still has it open for writing. The stream is disposed when the check ends.
        /// </summary>
        private bool EsPlantillaValida(string fileName)
        {
            using (FileStream stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                SLDocument doc = new SLDocument(stream);

                Dictionary<int, int> valoresPorFila = new Dictionary<int, int>();

                int cantidadDeColumnasValidas = 0;
                int rowNo = 0;

                // Scans rows 1 to 9 and, because the inner loop stops before 'j', columns A to I.
                // It counts the non-empty cells in each row and stores that count under the row
                // number.
                for (int i = 1; i < 10; i++)
                {
                    for (char j = 'a'; j < 'j'; j++)
                    {
                        // rowNo always equals i here, so each row number is added to the
                        // dictionary exactly once.
                        rowNo = i;

                        if (!string.IsNullOrEmpty(doc.GetCellValueAsString(j.ToString().ToUpper() + i.ToString())))
                        {
                            cantidadDeColumnasValidas += 1;
                        }
                    }

                    valoresPorFila.Add(rowNo, cantidadDeColumnasValidas);
                    cantidadDeColumnasValidas = 0;
                }

                // A file is accepted when at least two of the scanned rows each have three or more
                // filled cells. For example, a header with 5 cells and one data row with 3 passes,
                // while a header row alone fails. The Any check is already covered by Count() > 1.
                return valoresPorFila.Where(x => x.Value >= 3).Any() && valoresPorFila.Where(x => x.Value >= 3).Count() > 1;
            }
        }

        /// <summary>
        /// The popup host reads this name to know which instructional video goes with this step.
        /// </summary>
        public string NombreVideo
        {
            get
            {
                return "Instructivo_Migracion.mp4";
            }
        }

        private void WrapPanelPasoNuevaPlantilla_Click(object sender, RoutedEventArgs e)
        {
            // The three step panels differ only in the action they store before running the same
            // file selection and checks.
            this.accion = MigrationStep.Accion1;
            this.CargarArchivo();
        }

        private void WrapPanelPasoStock_Click(object sender, RoutedEventArgs e)
        {
            this.accion = MigrationStep.Accion2;
            this.CargarArchivo();
        }

        private void WrapPanelPasoPrecio_Click(object sender, RoutedEventArgs e)
        {
            this.accion = MigrationStep.Accion3;
            this.CargarArchivo();
        }
    }
}
