/*
 * Edits label-printer settings, saves them as JSON in config.ejson under the base path, and copies
 * them into the static Cache.Configuraciones that the print helpers read. Once a config is loaded
 * or saved, a FileSystemWatcher watches the chosen folder for CSV files. Each file it reports is
 * renamed to .proc, read row by row, and sent to the Brother, SATO or Zebra helper by brand, then
 * deleted. Cache.Configuraciones must be created in the constructor before SetCache or
 * StartWatcher writes to it, and lockObj makes the watcher callbacks run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BaseLibrary;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using Newtonsoft.Json;
using PuntoDeVenta;

namespace QualaTix.ConfiguracionEtiquetasWeb
{
    public partial class Configuraciones : Form
    {
        /// <summary>
        /// Full path of the settings file, set once in the constructor; saving deletes it and
        /// writes it again.
        /// </summary>
        string fileConfig;
        /// <summary>
        /// Stays null until a config is loaded at startup or first saved; btnGuardar_Click checks
        /// this to choose between creating the watcher and changing its folder.
        /// </summary>
        FileSystemWatcher watcher;
        /// <summary>
        /// Watcher events arrive on thread-pool threads and may overlap, so OnChanged and
        /// ProcessFile both lock on this. OnChanged calls ProcessFile while holding the lock, and
        /// Monitor locks are reentrant, so the same thread enters again without blocking.
        /// </summary>
        private Object lockObj = new Object();
        /// <summary>
        /// Key is what gets saved and cached; ProcessFile matches it by lowercase substring
        /// ("brother", "sato", otherwise Zebra), and the brand handler matches uppercase "BROTHER"
        /// and "ZEBRA".
        /// </summary>
        List<ItemConfiguracionVO> marcasEtiquetadora = new List<ItemConfiguracionVO>()
        {
            new ItemConfiguracionVO { Key = "BrotherQL", Value = "Etiquetadora Brother QL- (todas las versiones)" },
            new ItemConfiguracionVO { Key = "BrotherTD4000", Value = "Etiquetadora Brother TD-4000" },
            new ItemConfiguracionVO { Key = "Zebra", Value = "Etiquetadora Zebra" },
            new ItemConfiguracionVO { Key = "SATO", Value = "Etiquetadora SATO" },
        };
        /// <summary>
        /// Shown only for Brother brands; the saved Key becomes impresoraEtiquetasModoImpresion in
        /// the cache.
        /// </summary>
        List<ItemConfiguracionVO> tamaniosBrother = new List<ItemConfiguracionVO>()
        {
            new ItemConfiguracionVO { Key = "ETIQUETA 12MM CONTINUO", Value = "12 MM" },
            new ItemConfiguracionVO { Key = "ETIQUETA 17X54 MM", Value = "17X54 MM" },
            new ItemConfiguracionVO { Key = "ETIQUETA 17x87 MM", Value = "17x87 MM" },
            new ItemConfiguracionVO { Key = "ETIQUETA 29 MM CONTINUO", Value = "29 MM" },
            new ItemConfiguracionVO { Key = "ETIQUETA 29X90 MM", Value = "29X90 MM" },
            new ItemConfiguracionVO { Key = "ETIQUETA 38MM CONTINUO", Value = "38 MM" },
            new ItemConfiguracionVO { Key = "ETIQUETA 38x90 MM", Value = "38x90 MM" },
            new ItemConfiguracionVO { Key = "ETIQUETA 50MM CONTINUO", Value = "50 MM" },
            new ItemConfiguracionVO { Key = "ETIQUETA 52x29 MM", Value = "52x29 MM" },
            new ItemConfiguracionVO { Key = "ETIQUETA 54MM CONTINUO", Value = "54 MM" },
            new ItemConfiguracionVO { Key = "ETIQUETA 62 MM CONTINUO", Value = "62 MM" },
            new ItemConfiguracionVO { Key = "ETIQUETA 62X29 MM", Value = "62X29 MM" },
            new ItemConfiguracionVO { Key = "ETIQUETA 62X100 MM", Value = "62X100 MM" },
        };
        /// <summary>
        /// Size list used for SATO and Zebra; Keys with "(Double)" are separate entries from their
        /// single versions.
        /// </summary>
        List<ItemConfiguracionVO> tamaniosOtros = new List<ItemConfiguracionVO>()
        {
            new ItemConfiguracionVO { Key = "32x23 MM", Value = "32x23 MM" },
            new ItemConfiguracionVO { Key = "32x23 MM (Double)", Value = "32x23 MM - Doble" },
            new ItemConfiguracionVO { Key = "38x20 MM", Value = "38x20 MM" },
            new ItemConfiguracionVO { Key = "38x20 MM (Double)", Value = "38x20 MM - Doble" },
            new ItemConfiguracionVO { Key = "40x30 MM", Value = "40x30 MM" },
            new ItemConfiguracionVO { Key = "50x25 MM", Value = "50x25 MM" },
            new ItemConfiguracionVO { Key = "50x25 MM (Double)", Value = "50x25 MM - Doble" },
            new ItemConfiguracionVO { Key = "50x35 MM", Value = "50x35 MM" },
            new ItemConfiguracionVO { Key = "50x35 MM (Double)", Value = "50x35 MM - Doble" },
            new ItemConfiguracionVO { Key = "64x32 MM", Value = "64x32 MM" },
            new ItemConfiguracionVO { Key = "75x25 MM", Value = "75x25 MM" },
            new ItemConfiguracionVO { Key = "80x40 MM", Value = "80x40 MM" },
            new ItemConfiguracionVO { Key = "80x50 MM", Value = "80x50 MM" },
            new ItemConfiguracionVO { Key = "90x25 MM", Value = "90x25 MM" },
        };
        List<ItemConfiguracionVO> orientaciones = new List<ItemConfiguracionVO>()
        {
            new ItemConfiguracionVO { Key = "Horizontal", Value = "Horizontal" },
            new ItemConfiguracionVO { Key = "Vertical", Value = "Vertical" },
        };

        public Configuraciones()
        {
            try
            {
                InitializeComponent();

                fileConfig = Path.Combine(BaseUtil.GetBasePath().FullName, "config.ejson");

                // Setting cmbMarca's data source and index raises cmbMarca_SelectedIndexChanged,
                // which fills cmbTamanio, so the size combo has a list before any saved size is
                // applied.
                cmbOrientacion.DataSource = orientaciones;
                cmbOrientacion.SelectedIndex = 0;
                cmbMarca.DataSource = marcasEtiquetadora;
                cmbMarca.SelectedIndex = 0;
                // Installed printer names with "(Ninguna)" placed first, so index 0 means no
                // printer picked.
                var lstImpresoras = PrinterSettings.InstalledPrinters.Cast<string>().ToList();
                lstImpresoras.Insert(0, "(Ninguna)");
                cmbNombreImpresora.DataSource = lstImpresoras;

                // Replaces any earlier settings object; SetCache and StartWatcher write into this
                // instance, so it must exist before they run.
                Cache.Configuraciones = new ConfiguracionesVO();
                Cache.Configuraciones.WinForms = true;

                if (File.Exists(fileConfig))
                {
                    // Malformed JSON throws here and ends in the catch, which closes the form. A
                    // file that deserializes to null leaves the defaults and starts no watcher.
                    var config = JsonConvert.DeserializeObject<Config>(File.ReadAllText(fileConfig));
                    if (config != null)
                    {
                        // Brand is applied before size because changing it fires the brand
                        // handler, which swaps cmbTamanio's list; applying size first would lose
                        // it.
                        cmbMarca.SelectedValue = config.ImpresoraMarca;
                        cmbOrientacion.SelectedValue = config.Orientacion;
                        cmbTamanio.SelectedValue = config.Tamanio;
                        txtCarpeta.Text = config.CarpetaDescargas;
                        // Text, not SelectedValue, so a saved name missing from the installed
                        // printers still shows in the editable combo.
                        cmbNombreImpresora.Text = config.NombreImpresora;
                        chkPrecio.Checked = config.PrecioEnEtiqueta;
                        chkSegundoPrecio.Checked = config.SegundoPrecioEnEtiqueta;
                        // NumericUpDown throws if Value is outside Minimum..Maximum (0..100 by
                        // default), so an out-of-range saved margin lands in the catch and closes
                        // the form.
                        numMargIzq.Value = config.MargenIzq;
                        numMargDer.Value = config.MargenDer;
                        numMargSup.Value = config.MargenSup;
                        numMargInf.Value = config.MargenInf;
                        chkBrotherAltaCalidad.Checked = config.BrotherAltaCalidad;

                        StartWatcher(config);
                    }
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
                Close();
            }
        }

        /// <summary>
        /// Pushes the config into the cache, then watches config.CarpetaDescargas for *.csv. A
        /// folder that does not exist makes setting Path throw, which the caller catches. A single
        /// download can raise Changed, Created and Renamed for one file; the lock and the move to
        /// .proc mean only the first event processes it.
        /// </summary>
        private void StartWatcher(Config config)
        {
            SetCache(config);
            // SetCache does not touch this field, so it is forced to "false" only when the watcher
            // starts, not on later saves.
            Cache.Configuraciones.etiquetaPrecioSinDecimales = "false";

            watcher = new FileSystemWatcher();
            watcher.Path = config.CarpetaDescargas;
            watcher.NotifyFilter = NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.FileName;
            watcher.Filter = "*.csv";
            watcher.Changed += new FileSystemEventHandler(OnChanged);
            // A download finishes by a rename or a move into the folder.
            watcher.Created += new FileSystemEventHandler(OnChanged);
            watcher.Renamed += new RenamedEventHandler(OnChanged);
            watcher.EnableRaisingEvents = true;

            BaseUtil.LogText("Watcher started " + config.CarpetaDescargas, true);

            BaseUtil.LogText("Timer started", true);
        }

        /// <summary>
        /// Copies the config into the static cache as strings: booleans become "True" or "False",
        /// and the one printer name fills both the SATO and Zebra fields. Margins use
        /// decimal.ToString, which follows the current culture, so 2.5 may be stored as "2,5".
        /// </summary>
        private static void SetCache(Config config)
        {
            Cache.Configuraciones.impresoraSATO = config.NombreImpresora;
            Cache.Configuraciones.impresoraZebra = config.NombreImpresora;
            Cache.Configuraciones.impresoraEtiquetasMarca = config.ImpresoraMarca;
            Cache.Configuraciones.impresoraEtiquetaPrecioEnEtiqueta = config.PrecioEnEtiqueta.ToString();
            // The printing reads any text here as "second price on", so off leaves it empty.
            Cache.Configuraciones.segundoPrecioEtiqueta = config.SegundoPrecioEnEtiqueta ? bool.TrueString : null;
            Cache.Configuraciones.impresoraEtiquetasModoImpresion = config.Tamanio;
            Cache.Configuraciones.impresoraEtiquetasModo = config.Orientacion;
            Cache.Configuraciones.margenEtiquetaIzquierdo = config.MargenIzq.ToString();
            Cache.Configuraciones.margenEtiquetaDerecho = config.MargenDer.ToString();
            Cache.Configuraciones.margenEtiquetaSuperior = config.MargenSup.ToString();
            Cache.Configuraciones.margenEtiquetaInferior = config.MargenInf.ToString();
            Cache.Configuraciones.brotherAltaCalidad = config.BrotherAltaCalidad.ToString();
        }

        /// <summary>
        /// RenamedEventArgs derives from FileSystemEventArgs, so one handler serves all three
        /// events; for a rename, e.FullPath is the new name.
        /// </summary>
        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            try
            {
                lock (lockObj)
                {
                    BaseUtil.LogText("File detected " + e.FullPath, true);

                    // With no brand cached, files are left in the folder untouched.
                    if (string.IsNullOrEmpty(Cache.Configuraciones.impresoraEtiquetasMarca))
                    {
                        BaseUtil.LogText("Debe configurar la etiquetadora.", true);
                        return;
                    }
                    // A file reported but not yet visible gets one more check after 3 seconds. A
                    // second event for a file already moved to .proc also ends here and returns.
                    if (!System.IO.File.Exists(e.FullPath))
                    {
                        System.Threading.Thread.Sleep(3000);
                        if (!System.IO.File.Exists(e.FullPath))
                        {
                            BaseUtil.LogText(string.Format("No se encuentra archivo: {0}", e.FullPath), true);
                            return;
                        }
                    }
                    // For example, "lista.csv" becomes "lista.proc". An older .proc with that name
                    // is deleted first so File.Move does not throw because the target exists.
                    var fileProc = Path.ChangeExtension(e.FullPath, "proc");
                    if (File.Exists(fileProc))
                        File.Delete(fileProc);
                    File.Move(e.FullPath, fileProc);
                    BaseUtil.LogText("Move " + fileProc, true);

                    ProcessFile(fileProc);
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// The first line must begin with "producto;codigo;precio;" in any case, or the method
        /// returns from inside the using and the .proc file stays on disk. Data rows are read until
        /// end of file or the first empty line.
        /// </summary>
        private void ProcessFile(string file)
        {
            lock (lockObj)
            {
                try
                {
                    BaseUtil.LogText("ProcessFile " + file, true);
                    using (var reader = File.OpenText(file))
                    {
                        var marcaEtiq = Cache.Configuraciones.impresoraEtiquetasMarca.ToLower();

                        var strLine = reader.ReadLine();
                        if (string.IsNullOrEmpty(strLine) || !strLine.ToLower().StartsWith("producto;codigo;precio;"))
                        {
                            reader.Close();
                            return;
                        }

                        strLine = reader.ReadLine();
                        while (!string.IsNullOrEmpty(strLine))
                        {
                            try
                            {
                                var split = strLine.Split(';');
                                // Rows with fewer than 5 fields are skipped. SATO also reads field
                                // 5 and Zebra fields 5 and 6, so a 5-field row for them throws
                                // IndexOutOfRangeException; that row is logged by the general
                                // catch and skipped.
                                if (split.Length < 5)
                                {
                                    strLine = reader.ReadLine();
                                    continue;
                                }

                                if (marcaEtiq.Contains("brother"))
                                {
                                    // Fields map as 0 product, 1 code, 2 price, 3 second price, 4
                                    // quantity. A quantity of "3.00" becomes "3", which parses to
                                    // 3, but "3.50" stays unparsable and the row is logged and
                                    // skipped. Only the Brother call strips "$".
                                    ImpresionHelper.ImprimirBrother(split[0], split[2].Replace("$", ""), split[1], int.Parse(split[4].Replace(".00", "")), split[3].Replace("$", ""));
                                }
                                else if (marcaEtiq.Contains("sato"))
                                {
                                    ImpresionHelper.ImprimirSATO(split[0], split[2], split[1], int.Parse(split[4].Replace(".00", "")), split[3], split[5]);
                                }
                                else
                                {
                                    ImpresionHelper.ImprimirZebra(split[0], split[2], split[1], int.Parse(split[4].Replace(".00", "")), split[3], split[5], split[6]);
                                }
                            }
                            catch (ApplicationException ex)
                            {
                                // A helper's ApplicationException shows its message and stops the
                                // remaining rows, yet the file is still deleted afterwards.
                                MessageBox.Show(ex.Message + Environment.NewLine + "*** Por favor intente nuevamente. ***", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                break;
                            }
                            catch (Exception ex)
                            {
                                BaseUtil.LogException(ex);
                            }

                            strLine = reader.ReadLine();
                        }
                    }
                    File.Delete(file);
                }
                catch (Exception ex)
                {
                    BaseUtil.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Checks that the folder is given and exists, builds the config from the controls,
        /// rewrites the file, refreshes the cache, then starts or repoints the watcher.
        /// </summary>
        private void btnGuardar_Click(object sender, EventArgs e)
        {
            try
            {
                var carpetaDescargas = txtCarpeta.Text;
                if (string.IsNullOrEmpty(carpetaDescargas))
                {
                    MessageBox.Show("Debe indicar la carpeta de descargas.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                if (!Directory.Exists(carpetaDescargas))
                {
                    MessageBox.Show(string.Format("La carpeta {0} no existe. Debe indicar la ruta completa.", carpetaDescargas), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                var config = CrearObjetoConfig();

                if (File.Exists(fileConfig))
                    File.Delete(fileConfig);
                // The file was deleted just before, so appending writes a file that holds only the
                // new JSON.
                File.AppendAllText(fileConfig, JsonConvert.SerializeObject(config));

                SetCache(config);

                MessageBox.Show("Las configuraciones han sido guardadas");

                // The watcher is created only once; a later save points it at the folder chosen.
                if (watcher == null)
                    StartWatcher(config);
                else
                    watcher.Path = config.CarpetaDescargas;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ha ocurrido un error.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Reads each combo's SelectedItem as ItemConfiguracionVO; with nothing selected the cast
        /// yields null, the Key access throws, and btnGuardar_Click shows its generic error.
        /// </summary>
        private Config CrearObjetoConfig()
        {
            var config = new Config();
            config.ImpresoraMarca = (cmbMarca.SelectedItem as ItemConfiguracionVO).Key;
            config.Orientacion = (cmbOrientacion.SelectedItem as ItemConfiguracionVO).Key;
            config.Tamanio = (cmbTamanio.SelectedItem as ItemConfiguracionVO).Key;
            config.PrecioEnEtiqueta = chkPrecio.Checked;
            config.SegundoPrecioEnEtiqueta = chkSegundoPrecio.Checked;
            config.CarpetaDescargas = txtCarpeta.Text;
            // The name typed or picked; "(Ninguna)" is saved literally when left selected.
            config.NombreImpresora = cmbNombreImpresora.Text;
            config.MargenIzq = numMargIzq.Value;
            config.MargenDer = numMargDer.Value;
            config.MargenSup = numMargSup.Value;
            config.MargenInf = numMargInf.Value;
            config.BrotherAltaCalidad = chkBrotherAltaCalidad.Checked;
            return config;
        }

        /// <summary>
        /// Swapping cmbTamanio's data source resets its selection to the first size of the new
        /// list. Brother disables the printer name and margins and enables high quality; Zebra
        /// alone enables margins; SATO enables only the printer name.
        /// </summary>
        private void cmbMarca_SelectedIndexChanged(object sender, EventArgs e)
        {
            var marcaSel = (cmbMarca.SelectedItem as ItemConfiguracionVO).Key.ToUpper();
            if (marcaSel.Contains("BROTHER"))
            {
                cmbTamanio.DataSource = tamaniosBrother;
                cmbNombreImpresora.Enabled = false;
                grpMargenes.Enabled = false;
                chkBrotherAltaCalidad.Enabled = true;
            }
            else
            {
                cmbTamanio.DataSource = tamaniosOtros;
                cmbNombreImpresora.Enabled = true;
                chkBrotherAltaCalidad.Enabled = false;
                if (marcaSel.Contains("ZEBRA"))
                    grpMargenes.Enabled = true;
                else
                    grpMargenes.Enabled = false;
            }
        }

        /// <summary>
        /// Copies the path only when the dialog returns OK with a non-blank path; cancelling keeps
        /// the current text.
        /// </summary>
        private void btnBuscar_Click(object sender, EventArgs e)
        {
            DialogResult dres = dlgCarpeta.ShowDialog();
            if (dres == System.Windows.Forms.DialogResult.OK &&
                !string.IsNullOrWhiteSpace(dlgCarpeta.SelectedPath))
            {
                txtCarpeta.Text = dlgCarpeta.SelectedPath;
            }
        }
    }
}
