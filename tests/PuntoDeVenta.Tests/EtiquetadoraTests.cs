/*
 * Drives the label tool's settings form through reflection: its private controls are set, its
 * Guardar handler is invoked, and files dropped into the watched folder must come out as print
 * jobs recorded by the Brother, Zebra and SATO printer libraries. Each instance uses its own
 * temporary download folder and deletes config.ejson before and after, so every test starts with
 * no saved configuration. Every form opened is kept so its folder watcher can be stopped before
 * the folder is deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using QualaTix.ConfiguracionEtiquetasWeb;
using Xunit;

namespace PuntoDeVenta.Tests
{
    /// <summary>
    /// The label tool's jobs, through its form (needs a display: the tests run under xvfb-run).
    /// </summary>
    [Collection("Impresoras")]
    public class EtiquetadoraTests : IDisposable
    {
        /// <summary>
        /// The form's assembly folder, where the form reads and writes config.ejson.
        /// </summary>
        static readonly string BinDir = Path.GetDirectoryName(typeof(Configuraciones).Assembly.Location);
        static readonly string ConfigFile = Path.Combine(BinDir, "config.ejson");
        /// <summary>
        /// The templates folder sits next to the assembly folder, under its parent.
        /// </summary>
        static readonly string Etiquetas = Path.Combine(Directory.GetParent(BinDir).FullName, "Etiquetas");
        /// <summary>
        /// A unique folder per test instance, so tests never see each other's files.
        /// </summary>
        readonly string carpeta = Path.Combine(Path.GetTempPath(), "descargas-" + Guid.NewGuid().ToString("N"));
        readonly List<Configuraciones> forms = new List<Configuraciones>();

        public EtiquetadoraTests()
        {
            Directory.CreateDirectory(carpeta);
            File.Delete(ConfigFile);
        }

        public void Dispose()
        {
            foreach (var form in forms)
            {
                // Stops the watcher before disposing, so no file event reaches a form whose folder
                // is being deleted below.
                var watcher = Campo<FileSystemWatcher>(form, "watcher");
                if (watcher != null) watcher.EnableRaisingEvents = false;
                form.Dispose();
            }
            File.Delete(ConfigFile);
            Directory.Delete(carpeta, true);
        }

        Configuraciones Abrir()
        {
            var form = new Configuraciones();
            forms.Add(form);
            return form;
        }

        /// <summary>
        /// Reads a private instance field by name. A renamed field makes GetField return null, and
        /// the test fails with a NullReferenceException.
        /// </summary>
        static T Campo<T>(Form form, string nombre) =>
            (T)typeof(Configuraciones).GetField(nombre, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        /// <summary>Clicks Guardar and closes the message boxes it opens; returns their captions.</summary>
        static List<string> Guardar(Form form)
        {
            var captions = new List<string>();
            // A Windows Forms timer ticks on the UI thread. A modal message box runs its own
            // message loop, so the ticks keep firing while the box is open and can close it, which
            // lets the invoked handler return.
            using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    // ToList copies the list first, because closing a form changes
                    // Application.OpenForms during the loop.
                    foreach (var dialogo in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        captions.Add(dialogo.Text);
                        dialogo.Close();
                    }
                };
                timer.Start();
                // Calls the private click handler directly, on this thread. It returns only after
                // every message box it opened has been closed.
                typeof(Configuraciones).GetMethod("btnGuardar_Click", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(form, new object[] { form, EventArgs.Empty });
            }
            return captions;
        }

        void GuardarConfig(string marca, string tamanio, string nombreImpresora, bool precio = true)
        {
            File.WriteAllText(ConfigFile, JsonConvert.SerializeObject(new Config
            {
                CarpetaDescargas = carpeta, ImpresoraMarca = marca, Orientacion = "Horizontal", Tamanio = tamanio,
                PrecioEnEtiqueta = precio, NombreImpresora = nombreImpresora
            }));
        }

        [Fact]
        public void Guardar_WritesTheConfigAndStartsWatching()
        {
            var form = Abrir();
            Campo<TextBox>(form, "txtCarpeta").Text = carpeta;
            Campo<ComboBox>(form, "cmbMarca").SelectedValue = "Zebra";

            // A successful save is expected to show exactly one message box, whose caption is
            // empty.
            Assert.Equal(new[] { "" }, Guardar(form));

            var config = JsonConvert.DeserializeObject<Config>(File.ReadAllText(ConfigFile));
            Assert.Equal(carpeta, config.CarpetaDescargas);
            Assert.Equal("Zebra", config.ImpresoraMarca);
            Assert.Equal(carpeta, Campo<FileSystemWatcher>(form, "watcher").Path);
        }

        [Fact]
        public void Guardar_RefusesAnEmptyOrMissingFolder()
        {
            var form = Abrir();
            // With the folder empty, then with a folder that does not exist, each save shows one
            // "Error" box. No config is written and no watcher is created.
            Assert.Equal(new[] { "Error" }, Guardar(form));
            Campo<TextBox>(form, "txtCarpeta").Text = Path.Combine(carpeta, "no-existe");
            Assert.Equal(new[] { "Error" }, Guardar(form));
            Assert.False(File.Exists(ConfigFile));
            Assert.Null(Campo<FileSystemWatcher>(form, "watcher"));
        }

        [Fact]
        public void Start_ReloadsTheSavedConfig()
        {
            // The config is written before the form opens, so the form loads it on start.
            GuardarConfig("SATO", "50x25 MM", "SATO CG408");
            var form = Abrir();
            Assert.Equal("SATO", Campo<ComboBox>(form, "cmbMarca").SelectedValue);
            Assert.Equal("50x25 MM", Campo<ComboBox>(form, "cmbTamanio").SelectedValue);
            Assert.Equal(carpeta, Campo<TextBox>(form, "txtCarpeta").Text);
            Assert.True(Campo<CheckBox>(form, "chkPrecio").Checked);
            // Opening the form is expected to copy the brand into the shared Cache settings too.
            Assert.Equal("SATO", ElleVex.Modelo.Cache.Configuraciones.impresoraEtiquetasMarca);
        }

        /// <summary>
        /// Drops a whole CSV (with a second price when given) into the folder: moved in from outside it, or, as a
        /// download, renamed there from another name (a file written in place can be taken before its text).
        /// </summary>
        string SoltarCsv(string precio2 = "", bool renombrado = false)
        {
            string csv = Path.Combine(carpeta, "etiquetas.csv");
            // Without renaming, the file is written as the folder's path plus ".csv", a sibling
            // outside the folder (e.g. …/descargas-abc.csv), and moved in. With renaming, it is
            // written inside as .crdownload and renamed to .csv.
            string escrito = renombrado ? Path.Combine(carpeta, "etiquetas.crdownload") : carpeta + ".csv";
            // One header and one row. precio2 is empty unless given, and cantidad 2 sets the
            // number of copies.
            File.WriteAllText(escrito, "producto;codigo;precio;precio2;cantidad;talle;color\nRemera lisa;7791234567890;1.500,00;" + precio2 + ";2;M;Azul\n");
            File.Move(escrito, csv);
            // Polls up to 100 × 100 ms = 10 s until the form has taken the file out of the folder.
            // If it is still there, the assertion fails.
            for (int i = 0; i < 100 && Directory.EnumerateFileSystemEntries(carpeta).Any(); i++)
                Thread.Sleep(100);
            Assert.Empty(Directory.EnumerateFileSystemEntries(carpeta));
            return csv;
        }

        [Fact]
        public void DroppedCsv_IsPrintedOnBrother()
        {
            Directory.CreateDirectory(Etiquetas);
            // An empty template whose name is the size plus the "Horizontal" orientation that
            // GuardarConfig writes.
            File.WriteAllText(Path.Combine(Etiquetas, "ETIQUETA 62 MM CONTINUO Horizontal.lbx"), "");
            GuardarConfig("BrotherQL", "ETIQUETA 62 MM CONTINUO", "(Ninguna)");
            // The printer libraries record jobs in static lists, so they are cleared before each
            // drop.
            bpac.DocumentClass.ClearPrintedJobs();
            Abrir();

            SoltarCsv();

            var job = Assert.Single(bpac.DocumentClass.PrintedJobs);
            Assert.Equal("Remera lisa", job.Texts["producto"]);
            Assert.Equal("7791234567890", job.Texts["codigo"]);
            // The Brother price field is the CSV's price with "$ " in front, and the copies come
            // from cantidad (2).
            Assert.Equal("$ 1.500,00", job.Texts["precio"]);
            Assert.Equal(2, job.Copies);
        }

        [Fact]
        public void Guardar_KeepsATypedPrinterName()
        {
            var form = Abrir();
            Campo<TextBox>(form, "txtCarpeta").Text = carpeta;
            Campo<ComboBox>(form, "cmbMarca").SelectedValue = "SATO";
            Campo<ComboBox>(form, "cmbNombreImpresora").Text = "SATO CG408";

            Assert.Equal(new[] { "" }, Guardar(form));

            Assert.Equal("SATO CG408", JsonConvert.DeserializeObject<Config>(File.ReadAllText(ConfigFile)).NombreImpresora);
            // A new form opened on the saved config must show the typed name again.
            Assert.Equal("SATO CG408", Campo<ComboBox>(Abrir(), "cmbNombreImpresora").Text);
        }

        [Fact]
        public void SecondPriceOff_PrintsOnePriceOnBrotherAndZebra()
        {
            Directory.CreateDirectory(Etiquetas);
            File.WriteAllText(Path.Combine(Etiquetas, "ETIQUETA 62 MM CONTINUO Horizontal.lbx"), "");
            GuardarConfig("BrotherQL", "ETIQUETA 62 MM CONTINUO", "(Ninguna)");
            bpac.DocumentClass.ClearPrintedJobs();
            var brother = Abrir();
            SoltarCsv("2.000,00");
            var job = Assert.Single(bpac.DocumentClass.PrintedJobs);
            Assert.Equal("$ 1.500,00", job.Texts["precio"]);
            Assert.DoesNotContain("2.000", string.Concat(job.Texts.Values));
            // Both forms watch the same folder, so the first is stopped and only the Zebra form
            // handles the second drop.
            Campo<FileSystemWatcher>(brother, "watcher").EnableRaisingEvents = false;

            GuardarConfig("Zebra", "50x25 MM", "ZDesigner GK420t");
            Com.SharpZebra.Printing.ZebraPrinter.ClearSentJobs();
            Abrir();
            SoltarCsv("2.000,00");
            string comandos = string.Concat(Com.SharpZebra.Printing.ZebraPrinter.SentJobs.Select(j => j.Commands));
            Assert.Contains("^FD$1.500,00^FS", comandos);
            Assert.DoesNotContain("2.000", comandos);
        }

        [Fact]
        public void DroppedCsv_IsPrintedOnSato()
        {
            Directory.CreateDirectory(Etiquetas);
            // A SATO template of placeholders. The expected output replaces each one and turns Q1
            // into the quantity Q2.
            File.WriteAllText(Path.Combine(Etiquetas, "etiqueta.prn"), "PRODUCTO|PRECIO|CODIGOLARGOAAAAAAAAA|TALLE|Q1");
            GuardarConfig("SATO", "50x25 MM", "SATO CG408");
            SATOPrinting.Print.LimpiarEnviados();
            Abrir();

            SoltarCsv();

            // The size is printed as "Talle M", and the price without "$".
            Assert.Equal("Remera lisa|1.500,00|7791234567890|Talle M|Q2", Assert.Single(SATOPrinting.Print.Enviados).Contenido);
        }

        [Fact]
        public void PriceOff_LeavesTheSatoLabelWithoutPrice()
        {
            Directory.CreateDirectory(Etiquetas);
            File.WriteAllText(Path.Combine(Etiquetas, "etiqueta.prn"), "PRODUCTO|PRECIO|CODIGOLARGOAAAAAAAAA|TALLE|Q1");
            GuardarConfig("SATO", "50x25 MM", "SATO CG408", precio: false);
            SATOPrinting.Print.LimpiarEnviados();
            Abrir();

            SoltarCsv();

            // With the price turned off, the PRECIO placeholder is replaced by an empty string.
            Assert.Equal("Remera lisa||7791234567890|Talle M|Q2", Assert.Single(SATOPrinting.Print.Enviados).Contenido);
        }

        [Fact]
        public void CsvRenamedIntoTheFolder_IsPrintedOnZebra()
        {
            GuardarConfig("Zebra", "50x25 MM", "ZDesigner GK420t");
            Com.SharpZebra.Printing.ZebraPrinter.ClearSentJobs();
            Abrir();

            SoltarCsv(renombrado: true);

            string comandos = string.Concat(Com.SharpZebra.Printing.ZebraPrinter.SentJobs.Select(j => j.Commands));
            // ^FD…^FS wraps each field's data in the ZPL commands sent to the Zebra.
            Assert.Contains("^FDRemera lisa^FS", comandos);
            Assert.Contains("^FD$1.500,00^FS", comandos);
            Assert.Contains("^FD7791234567890^FS", comandos);
        }

        [Fact]
        public void GuardarConOtraCarpeta_VigilaLaCarpetaNueva()
        {
            Directory.CreateDirectory(Etiquetas);
            var form = Abrir();
            Campo<TextBox>(form, "txtCarpeta").Text = Etiquetas;
            Campo<ComboBox>(form, "cmbMarca").SelectedValue = "Zebra";
            // The first save watches Etiquetas and the second switches to carpeta. The drop into
            // carpeta prints only if the watcher moved to the new folder.
            Guardar(form);
            Campo<TextBox>(form, "txtCarpeta").Text = carpeta;
            Guardar(form);
            Com.SharpZebra.Printing.ZebraPrinter.ClearSentJobs();

            SoltarCsv();

            Assert.Contains("^FDRemera lisa^FS", string.Concat(Com.SharpZebra.Printing.ZebraPrinter.SentJobs.Select(j => j.Commands)));
        }
    }
}
