/*
 * Shows the stock-transfer text files in the shared folder for the current branch and lets the
 * user view, accept or reject each one. The constructor checks the branch folder and calls
 * CargarTransferencias, which parses each file name into a grid row. The hyperlink handlers
 * receive the file's full path through CommandParameter. Accepting runs ProcesarTransferencia on a
 * BackgroundWorker, which applies each MOV line and records per-line progress under a new GUID.
 * Rejecting emails the reason, writes a copy with origin and destination swapped into the origin
 * branch's folder, and moves the original to the OUT folder.
 */
using BaseLibrary;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using static ElleVex.Modelo.Cache;
using static ElleVex.Modelo.Global;
using ElleVex.Notificaciones;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.IO;
using System.Windows.Controls;
using System.Windows.Documents;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlTransferenciasEnTransito.xaml
    /// </summary>
    public sealed partial class ControlTransferenciasEnTransito : UserControl, IPopupChild
    {
        public ControlTransferenciasEnTransito()
        {
            InitializeComponent();

            try
            {
                // Transfers for this branch are looked up under
                // dropbox/Transferencias/<nroSucursal>; if that folder is missing, the user is
                // warned and the grid stays unbound.
                string fullPath = System.IO.Path.Combine(Configuraciones.dropbox, "Transferencias", Configuraciones.nroSucursal);
                if (!Directory.Exists(fullPath))
                {
                    Util.ShowWarning("No hay transferencias enviadas.", "Control de Transferencias");
                    return;
                }

                CargarTransferencias(fullPath);
            }
            catch (Exception exc)
            {
                Util.HandleException(exc);
            }
        }

        /// <summary>
        /// Rebuilds the grid from file names alone, without opening the files. The expected name
        /// shape is transferencia_&lt;14-digit
        /// timestamp&gt;_&lt;origin&gt;_&lt;destination&gt;_&lt;count&gt;.txt.
        /// </summary>
        private void CargarTransferencias(string fullPath)
        {
            List<Sucursal> lstSucs = ElleVex.Modelo.Sucursales.ObtenerSucursales();
            FileInfo[] files = new DirectoryInfo(fullPath).GetFiles("transferencia_*.txt");

            List<TransferenciaVO> listContenedor = new List<TransferenciaVO>();
            foreach (FileInfo file in files)
            {
                string[] spl = file.Name.Split('_');
                // Split on '_' gives spl[1] as the timestamp, read as yyyy MM dd HH mm ss by fixed
                // substrings at offsets 0, 4, 6, 8, 10 and 12. A shorter or non-numeric part
                // throws, which the caller's catch handles.
                DateTime fecha = new DateTime(int.Parse(spl[1].Substring(0, 4)), int.Parse(spl[1].Substring(4, 2)), int.Parse(spl[1].Substring(6, 2)), int.Parse(spl[1].Substring(8, 2)), int.Parse(spl[1].Substring(10, 2)), int.Parse(spl[1].Substring(12, 2)));
                string origen = lstSucs.Where(x => x.nroSucursal == spl[2]).FirstOrDefault().NombreSucursal;
                string destino = spl[3];

                // Only files where this branch is the destination or the origin are shown. Others
                // in the folder are skipped.
                if (Configuraciones.nroSucursal == destino || Configuraciones.nroSucursal == spl[2])
                {
                    listContenedor.Add(new TransferenciaVO()
                    {
                        Archivo = file.FullName,
                        FechaString = fecha.ToString("dd/MM/yy hh:mm"),
                        Origen = origen,
                        Cantidad = spl[4].Contains(".txt") ? spl[4].Split('.')[0] : spl[4],
                        Log = System.IO.Path.Combine(Configuraciones.dropbox, "Transferencias", System.IO.Path.ChangeExtension(spl[4].Contains(".txt") ? file.Name.Replace(".txt", ".log") : file.Name, "log"))
                    });
                }
            }

            // Clearing ItemsSource first drops the old binding before the freshly built list is
            // assigned.
            this.transfersGrid.ItemsSource = null;
            this.transfersGrid.ItemsSource = listContenedor;

            return;
        }

        /// <summary>
        /// Opens a modal detail popup for the clicked file. If the file yields no movements,
        /// indexing the first item throws and HandleException reports it.
        /// </summary>
        private void Click_Link(object sender, RoutedEventArgs e)
        {
            try
            {
                List<TransferenciaProdVO> lstProductos = ElleVex.Modelo.Sucursales.ObtenerMovimientosArchivo(((Hyperlink)sender).CommandParameter.ToString());
                Util.CrearPopup("Detale de Transferencia", 800, 600, new ControlDetalleTransferencia(lstProductos[0].idRemito, lstProductos), false, false).ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void Click_AceptarTransferencia(object sender, RoutedEventArgs e)
        {
            try
            {
                string archivo = ((Hyperlink)sender).CommandParameter.ToString();

                // Stock is only touched after the user confirms.
                if (Util.ShowQuestion("Esto descontará y agregará el stock a las sucuales indicadas en cada movimiento del archivo.", "Aceptar Transferencia", null))
                {
                    // The file is processed off the UI thread. The user is told to expect an email
                    // rather than waiting here.
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += new DoWorkEventHandler(ProcesarTransferencia);
                    bw.RunWorkerAsync(archivo);
                    Util.ShowInfo("Se esta comenzando a actualizar el stock, se le notificará por email al finalizar.", "Aceptar Transferencia");

                    string Path = System.IO.Path.Combine(Configuraciones.dropbox, "Transferencias", Configuraciones.nroSucursal);
                    // The reload runs right away on the UI thread and does not wait for the worker
                    // to finish.
                    CargarTransferencias(Path);
                }
            }
            catch (Exception exc)
            {
                Util.HandleException(exc);
            }
        }

        /// <summary>
        /// Worker body for an accepted transfer. It opens a transaction record under a new GUID,
        /// then walks the file line by line, calling ActualizarTransaccionSucursales after every
        /// line with its running number.
        /// </summary>
        private void ProcesarTransferencia(object sender, DoWorkEventArgs e)
        {
            string archivo = e.Argument.ToString();
            string guid = Guid.NewGuid().ToString();

            ElleVex.Modelo.Sucursales.ComenzarTransaccionSucursales(archivo, guid);
            Orquestadores Ctrl_Abm_Orquestadores = new Orquestadores();
            string Path = System.IO.Path.Combine(Configuraciones.dropbox, "Transferencias", Configuraciones.nroSucursal);
            // The text is read into memory before the file is renamed, so the loop below works
            // from this copy.
            string text = File.ReadAllText(archivo);

            string bckPath = System.IO.Path.ChangeExtension(archivo, "bck-txt");
            // Renaming to .bck-txt removes the .txt extension that the listing searches for, so
            // the file stops showing as pending while it is processed.
            File.Move(archivo, bckPath);

            int cont = 1;
            using (StringReader reader = new StringReader(text))
            {
                // The first line is a header and is not treated as a movement.
                string header = reader.ReadLine();

                string line = reader.ReadLine();
                while (line != null)
                {
                    try
                    {
                        line = line.Replace("\r", "");

                        // The record type is the first space-separated token with '[' removed, so
                        // a line starting "[MOV ..." gives "MOV". Any other type is not applied
                        // but still counts toward progress.
                        string tipo = line.Split(' ')[0].Replace("[", string.Empty);
                        if (tipo == "MOV")
                        {
                            TransferenciaProdVO tpvo = BaseUtil.MapProperties<TransferenciaProdVO>("MOV", line);
                            BaseUtil.LogText("Procesando producto: " + tpvo.codigo + " - " + DateTime.Now.ToString("dd/MM/yy HH:mm:ss"), false);

                            // When this branch is the origin, the plain stock transfer is used;
                            // when it is the destination, the coordinated variant is used. A line
                            // matching neither branch is only logged.
                            if (tpvo.sucursalOrigen == Configuraciones.nroSucursal)
                            {
                                Ctrl_Abm_Orquestadores.ProcTransferenciaStock(tpvo, Path, string.Empty);
                            }
                            else if (tpvo.sucursalDestino == Configuraciones.nroSucursal)
                            {
                                Ctrl_Abm_Orquestadores.ProcTransferenciaStockCoordinada(tpvo, Path, string.Empty);
                            }
                            else
                            {
                                BaseUtil.LogText(string.Format("Las sucursales: {0}, {1} no coinciden con la sucursal en comparación {2}", tpvo.sucursalOrigen, tpvo.sucursalDestino, Configuraciones.nroSucursal), true);
                            }
                        }

                        ElleVex.Modelo.Sucursales.ActualizarTransaccionSucursales(guid, cont, false);
                        line = reader.ReadLine();
                        cont++;
                    }
                    catch (Exception exc)
                    {
                        // A failing line is recorded with its error message and skipped, so one
                        // bad movement does not stop the rest of the file.
                        ElleVex.Modelo.Sucursales.ActualizarTransaccionSucursales(guid, cont, false, exc.Message);
                        BaseUtil.LogException(exc);
                        line = reader.ReadLine();
                        cont++;
                    }
                }
            }

            // The final call passes true with cont one past the last line read, for example 4
            // after three body lines. The backup is then deleted, so a file that still has a
            // .bck-txt copy did not reach this point.
            ElleVex.Modelo.Sucursales.ActualizarTransaccionSucursales(guid, cont, true);
            File.Delete(bckPath);

            Path = System.IO.Path.Combine(Configuraciones.dropbox, "Transferencias");
            string destino = System.IO.Path.Combine(Path, System.IO.Path.GetFileName(System.IO.Path.ChangeExtension(archivo, "log")));
            if (File.Exists(destino))
            {
                File.Move(destino, destino.Replace(".txt", "-original.txt"));
            }
        }

        private void Click_RechazarTransferencia(object sender, RoutedEventArgs e)
        {
            // Rejecting needs both the confirmation and a non-blank reason from the input window.
            if (Util.ShowQuestion("Esto rechazará el remito y modificará el usuario y fecha original del mismo.", "Rechazar Transferencia", null))
            {
                //Pedimos el motivo de rechazo del remito
                InputWindow rz = new InputWindow("Esto rechazará el remito y modificará el usuario y fecha original del mismo.", "Rechazar remito:", null, false);
                if (rz.ShowDialog().Value && !string.IsNullOrWhiteSpace(rz.GetInputField()))
                {
                    string file = ((Hyperlink)sender).CommandParameter.ToString();

                    //Leemos la cabecera para obtener los datos originales
                    string[] connum = System.IO.Path.GetFileName(file).Split('_');
                    // The original timestamp and origin branch name come from the file name,
                    // parsed the same way as in CargarTransferencias. They identify the transfer
                    // in the email.
                    DateTime FechaOrig = new DateTime(int.Parse(connum[1].Substring(0, 4)), int.Parse(connum[1].Substring(4, 2)), int.Parse(connum[1].Substring(6, 2)), int.Parse(connum[1].Substring(8, 2)), int.Parse(connum[1].Substring(10, 2)), int.Parse(connum[1].Substring(12, 2)));
                    string nombreOrigen = ElleVex.Modelo.Sucursales.ObtenerSucursales().Where(x => x.nroSucursal == connum[2]).FirstOrDefault().NombreSucursal;

                    //Mandamos avisar a administración del rechazo
                    BaseLibrary.Email myMessage = new BaseLibrary.Email();
                    myMessage.AddressesTo = ConfiguracionEmails.emailCuentas;
                    myMessage.isHTML = true;
                    myMessage.Subject = "Rechazo de Remito Sucursal " + Configuraciones.SucursalEnUso;
                    myMessage.HtmlMessage = string.Format(
                        "<b>Avisar al depósito.</b><br />" +
                        "<strong>REMITO:</strong> {0} - <strong>ORIGEN:</strong> {1}.<br />" +
                        "<strong>RECHAZADO POR:</strong> {2}<br />" +
                        "<strong>MOTIVO:</strong> {3}", FechaOrig, nombreOrigen, Usuario.nombre, rz.GetInputField());
                    BaseLibrary.EmailHelper.SendEmail(myMessage);

                    //Sacamos el archivo de la carpeta de "OUT" y lo mandamos a la carpeta de depósito
                    string Path = System.IO.Path.Combine(Configuraciones.dropbox, "Transferencias");

                    // The new name swaps parts 2 and 3, so a file from branch A to B is renamed as
                    // if sent from B to A.
                    string nombre = connum[0] + "_" + connum[1] + "_" + connum[3] + "_" + connum[2] + "_" + connum[4] + ".txt";
                    string text = File.ReadAllText(file);

                    // The header fields are swapped in two passes: TO=B becomes TO=A, then FROM=A
                    // becomes FROM=B. The first result contains no "FROM=", so the second replace
                    // cannot undo it.
                    text = text.Replace("TO=" + connum[3], "TO=" + connum[2])
                               .Replace("FROM=" + connum[2], "FROM=" + connum[3]);

                    // The returned file goes into the origin branch's subfolder, where that
                    // branch's control will list it. A .log copy is also placed in the shared
                    // Transferencias folder.
                    string NewfilePath = System.IO.Path.Combine(Path, connum[2], nombre);
                    string NewfilePath_log = System.IO.Path.Combine(Path, System.IO.Path.GetFileName(System.IO.Path.ChangeExtension(NewfilePath, "log")));
                    File.WriteAllText(NewfilePath, text);
                    File.Copy(NewfilePath, NewfilePath_log);


                    string oldfile = System.IO.Path.Combine(Path, System.IO.Path.GetFileName(System.IO.Path.ChangeExtension(file, "log")));

                    string path = System.IO.Path.Combine(Configuraciones.dropbox, "Transferencias", "OUT", Configuraciones.nroSucursal);
                    // The rejected original leaves this branch's folder and is kept under
                    // OUT/<nroSucursal> with an .old extension, so it no longer appears here.
                    File.Move(file, System.IO.Path.Combine(path, System.IO.Path.GetFileName(System.IO.Path.ChangeExtension(file, "old"))));
                    File.Move(oldfile, oldfile.Replace(".txt", "-PorUsuario" + Usuario.id.ToString() + ".txt"));

                    Util.ShowInfo("Enviado a departamento de depósito.", "Rechazar remito");

                    //Recargar control
                    string Path2 = System.IO.Path.Combine(Configuraciones.dropbox, "Transferencias", Configuraciones.nroSucursal);
                    CargarTransferencias(Path2);
                }
                else
                {
                    // This warning is reached when the input window is cancelled or the reason is
                    // left blank; nothing is sent or moved.
                    Util.ShowWarning("Esto rechazará el remito y modificará el usuario y fecha original del mismo.", "Rechazar remito");
                }
            }
        }
    }
}
