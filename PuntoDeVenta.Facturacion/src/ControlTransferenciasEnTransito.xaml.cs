/*
 * Runs a WPF panel that moves stock between branches through transfer files kept in a shared
 * folder under Configuraciones.dropbox. Transfer files in this branch's subfolder are listed in
 * dtgTransferencias. Receiving one replays its lines through the notification orchestrators and
 * records progress with Sucursales; rejecting one writes a swapped copy into the origin branch's
 * subfolder and emails the reason. New transfers are built in the itemsTransferencia list shown in
 * dgItems, then become a remito, a branch transfer and a stock decrease. Receive and reject need a
 * receiving seller first, a new transfer needs a sending seller, and all three ask for
 * Configuraciones.setransfpassword when one is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Wpf.Library;
using ElleVex.Modelo;
using ElleVex.Entities;
using BaseLibrary;
using ElleVex.Entities.ValueObjects;
using System.IO;
using static ElleVex.Modelo.Cache;

namespace PuntoDeVenta
{
    public sealed partial class ControlTransferenciasEnTransito : UserControl, IPopupChild
    {
        private bool procesando;
        /// <summary>
        /// Seller id chosen through the receiving picker (MostrarCliente_Click); 0 means none
        /// chosen, which blocks receive and reject, and the value is written into the renamed
        /// shared copy's file name.
        /// </summary>
        private int idVendedorRecibe;
        /// <summary>
        /// Seller id chosen through the sending picker (MostrarSucursalCliente_Click); while it is
        /// 0, btnRealizarTransferencia_Click refuses to send.
        /// </summary>
        private int idVendedorEnvia;
        /// <summary>
        /// Rows of the transfer being built; dgItems is bound to this same list instance, so edits
        /// here and through dgItems.ItemsSource hit one object, and the grid only shows changes
        /// after ItemsSource is reset.
        /// </summary>
        private List<TransferenciaProdVO> itemsTransferencia = new List<TransferenciaProdVO>();
        #region Constructor
        public ControlTransferenciasEnTransito()
        {
            InitializeComponent();
            try {
                //Inicializo pantalla
                var carpetaTrans = Path.Combine(Configuraciones.dropbox, p.hu(1172100085), Configuraciones.nroSucursal);
                // Without this branch's subfolder the constructor stops here, so the grid, the
                // destination combo and both date pickers stay empty or unset.
                if (!Directory.Exists(carpetaTrans)) {
                    Util.ShowWarning(p.hu(1172100078), p.hu(1172099999));
                    return;
                }
                // The folder has to exist before listing, because DirectoryInfo.GetFiles throws
                // DirectoryNotFoundException on a missing folder.
                ObtenerTransferencias(carpetaTrans);
                CargarSucursales();
                // ProcesarHistorial reads SelectedDate.Value from both pickers, so they are given
                // today's date here to start the history range.
                dpDesde.SelectedDate = DateTime.Today;
                dpHasta.SelectedDate = DateTime.Today;
            } catch (Exception ex) {
                Util.HandleException(ex);
            }
        }
        #endregion
        #region Eventos
        private void dp1_Unloaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion
        #region Metodos
        private void CargarSucursales()
        {
            // Fills the origin box with the current branch and the destination combo with enabled
            // branches sorted by name.
            txtSucursalOrigen.Text = Sucursales.ObtenerSucursalEnUsoNombre();
            var sucursales = Sucursales.ObtenerSucursalesHabilitadas(false).OrderBy(x => x.NombreSucursal).ToList();
            cmbSucursalDestino.ItemsSource = sucursales;
            // btnRealizarTransferencia_Click casts SelectedValue to int, so the property named
            // here has to be an int on the branch objects.
            cmbSucursalDestino.SelectedValuePath = p.hu(1172088140);
            cmbSucursalDestino.DisplayMemberPath = p.hu(1172100012);
        }

        /// <summary>
        /// Lists transfer files from the given folder by reading fields out of each file name,
        /// split on '_', and rebinds dtgTransferencias with the rows that involve this branch.
        /// </summary>
        private void ObtenerTransferencias(string folder)
        {
            var sucursales = Sucursales.ObtenerSucursales();
            var dirInfo = new DirectoryInfo(folder);
            var archivos = dirInfo.GetFiles(p.hu(1172099929));
            var listado = new List<TransferenciaVO>();
            foreach (var fi in archivos) {
                // Field 1 is a 14-digit timestamp, field 2 the origin branch number, field 3 the
                // destination branch number and field 4 the count, which may carry the file
                // extension.
                var partes = fi.Name.Split('_');
                // Digits 0–3 give the year, 4–5 month, 6–7 day, 8–9 hour, 10–11 minute and 12–13
                // second; int.Parse or the DateTime constructor throws when a name does not follow
                // this layout, and the constructor's catch reports it.
                var fecha = new DateTime(int.Parse(partes[1].Substring(0, 4)),
                                      int.Parse(partes[1].Substring(4, 2)),
                                      int.Parse(partes[1].Substring(6, 2)),
                                      int.Parse(partes[1].Substring(8, 2)),
                                      int.Parse(partes[1].Substring(10, 2)),
                                      int.Parse(partes[1].Substring(12, 2)));
                var nombreOrigen = sucursales.Where(x => x.nroSucursal == partes[2]).FirstOrDefault().NombreSucursal;
                var destino = partes[3];
                var sucursal = Configuraciones.nroSucursal;
                // Only files where this branch is the destination (field 3) or the origin (field
                // 2) are kept; other files in the folder are ignored.
                if (sucursal == destino || sucursal == partes[2]) {
                    listado.Add(new TransferenciaVO() {
                        Archivo = fi.FullName,
                        FechaString = fecha.ToString(p.hu(1172099918)),
                        Origen = nombreOrigen,
                        Cantidad = partes[4].Contains(p.hu(1172099952)) ? partes[4].Split('.')[0] : partes[4],
                        Log = Path.Combine(Configuraciones.dropbox, p.hu(1172100085), Path.ChangeExtension((partes[4].Contains(p.hu(1172099952)) ? fi.Name.Replace(p.hu(1172099952), p.hu(1172099940)) : fi.Name), p.hu(1172099865)))
                    });
                }
            }
            // Setting ItemsSource to null first makes the grid drop its old view, because
            // reassigning a fresh List would not otherwise raise change notifications.
            dtgTransferencias.ItemsSource = null;
            dtgTransferencias.ItemsSource = listado;
        }

        /// <summary>
        /// Opens the detail popup for a transfer file named in the hyperlink's CommandParameter,
        /// after checking that the file exists and that Sucursales returns at least one movement
        /// for it; the remito id comes from the first movement.
        /// </summary>
        private void AbrirLinkCarpeta(object sender, RoutedEventArgs e)
        {
            try {
                string CommandParameter = ((Hyperlink)sender).CommandParameter.ToString();
                if (!File.Exists(CommandParameter)) {
                    Util.ShowWarning(p.hu(1172099859), p.hu(1172099899));
                    return;
                }
                var remVO = Sucursales.ObtenerMovimientosArchivo(CommandParameter);
                if (remVO == null || remVO.Count == 0) {
                    Util.ShowWarning(p.hu(1172099859), p.hu(1172099899));
                    return;
                }
                Util.CrearPopup(p.hu(1172099308), 800, 600, new ControlDetalleTransferencia(remVO[0].idRemito, remVO), false, false).ShowDialog();
            } catch (Exception ex) {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Receives the transfer file named in the hyperlink: it checks that a receiving seller is
        /// set, asks for the password, processes the file synchronously on the UI thread, reloads
        /// the list and reports the elapsed seconds.
        /// </summary>
        private void MostrarDetalleLink(object sender, RoutedEventArgs e)
        {
            try {
                string CommandParameter = ((Hyperlink)sender).CommandParameter.ToString();
                var tienepass = !string.IsNullOrWhiteSpace(Configuraciones.setransfpassword);
                if (idVendedorRecibe == 0) {
                    Util.ShowWarning(p.hu(1172094559), p.hu(1172099216));
                    return;
                }
                var pw = new PasswordWindow(p.hu(1172099251), p.hu(1172099165));
                // Because of short-circuit evaluation the password dialog only opens when a
                // password is configured; with none set, the receive goes ahead with no prompt.
                if (!tienepass || (pw.ShowDialog().Value && pw.GetInputField() == Configuraciones.setransfpassword)) {
                    Util.ShowInfo(p.hu(1172095260), p.hu(1172099137));
                    var now = DateTime.Now;
                    // InnerRecibirTransferencia is called directly with a null sender, and the
                    // file path is passed in DoWorkEventArgs.Argument.
                    InnerRecibirTransferencia(null, new DoWorkEventArgs(CommandParameter));
                    var carpetaTrans = Path.Combine(Configuraciones.dropbox, p.hu(1172100085), Configuraciones.nroSucursal);
                    // The list is reloaded after the receive so the processed file, whose
                    // extension was changed and which was then deleted, drops out of the grid.
                    ObtenerTransferencias(carpetaTrans);
                    // The elapsed time covers the file processing and the reload, but not the time
                    // the info dialog above stays open.
                    var segundos = DateTime.Now.Subtract(now).TotalSeconds;
                    Util.ShowInfo(p.hu(1172095260), string.Format(p.hu(1172099121), segundos));
                } else {
                    Util.ShowWarning(p.hu(1172095260), p.hu(1172099572));
                }
            } catch (Exception ex) {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Replays a transfer file line by line inside a Sucursales transaction keyed by a new
        /// GUID, saves once at the end, then removes the file and renames its shared copy.
        /// </summary>
        private void InnerRecibirTransferencia(object sender, DoWorkEventArgs e)
        {
            var ruta = e.Argument.ToString();
            var guid = Guid.NewGuid().ToString();
            Sucursales.ComenzarTransaccionSucursales(ruta, guid);
            var orq = new ElleVex.Notificaciones.Orquestadores();
            string dirBKP = Path.Combine(Configuraciones.dropbox, p.hu(1172100085), Configuraciones.nroSucursal);
            // The whole text is read into memory before the file is renamed, so processing works
            // from this copy, and the listing no longer shows the file while it is handled.
            var contenido = File.ReadAllText(ruta);
            var rutaRenombrada = Path.ChangeExtension(ruta, p.hu(1172099480));
            File.Move(ruta, rutaRenombrada);
            int count = 1;
            using (var sr = new StringReader(contenido)) {
                var line = sr.ReadLine();
                // The first line is read and dropped, so processing starts at the second line; an
                // empty file leaves line null and skips the loop.
                line = sr.ReadLine();
                while (line != null) {
                    try {
                        line = line.Replace(p.hu(1172099474), p.hu(1172099466));
                        var keyOper = line.Split(' ')[0].Replace(p.hu(1172099518), string.Empty);
                        // Only lines whose leading token matches this key are mapped into a
                        // TransferenciaProdVO; other lines are just counted as progress.
                        if (keyOper == p.hu(1172099510)) {
                            var vo = BaseUtil.MapProperties<TransferenciaProdVO>(p.hu(1172099510), line);
                            BaseUtil.LogText(p.hu(1172099416) + vo.codigo + p.hu(1172090474) + DateTime.Now.ToString(p.hu(1172099395)));
                            // Routing depends on the line's own origin and destination: this
                            // branch as origin goes to ProcTransferenciaStock, as destination to
                            // ProcTransferenciaStockCoordinada, and anything else is only logged.
                            if (vo.sucursalOrigen == Configuraciones.nroSucursal) {
                                orq.ProcTransferenciaStock(vo, dirBKP, ruta);
                            } else if (vo.sucursalDestino == Configuraciones.nroSucursal) {
                                orq.ProcTransferenciaStockCoordinada(vo, dirBKP, ruta);
                            } else {
                                BaseUtil.LogText(string.Format(p.hu(1172099442), vo.sucursalOrigen, vo.sucursalDestino, Configuraciones.nroSucursal), true);
                            }
                        }

                        // count is the 1-based index of the data line; with three data lines the
                        // progress calls get 1, 2 and 3, and the closing call below gets 4.
                        Sucursales.ActualizarTransaccionSucursales(guid, count, false);
                        line = sr.ReadLine();
                        count++;
                    } catch (Exception ex) {
                        // A failing line records its exception message against its index and
                        // processing goes on with the next line, so one bad line does not stop the
                        // others.
                        Sucursales.ActualizarTransaccionSucursales(guid, count, false, ex.Message);
                        BaseUtil.LogException(ex);
                        line = sr.ReadLine();
                        count++;
                    }
                }
            }
            // All entity changes from the lines are saved in one call after the loop; if the save
            // throws, the renamed file stays on disk and the transaction is not marked complete.
            GlobalEntities.SaveChanges();
            Sucursales.ActualizarTransaccionSucursales(guid, count, true);
            File.Delete(rutaRenombrada);
            var dirTrans = Path.Combine(Configuraciones.dropbox, p.hu(1172100085));
            var rutaCopiaCompartida = Path.Combine(dirTrans, Path.GetFileName(Path.ChangeExtension(ruta, p.hu(1172099865))));
            // The matching copy in the shared parent folder, if present, is renamed with the
            // receiving seller's id inserted into its name.
            if (File.Exists(rutaCopiaCompartida))
                File.Move(rutaCopiaCompartida, rutaCopiaCompartida.Replace(p.hu(1172102876), p.hu(1172102871) + idVendedorRecibe.ToString() + p.hu(1172102876)));
        }

        /// <summary>
        /// Rejects a transfer after the seller check, the optional password and a non-blank reason;
        /// it emails the reason, writes the returned file for the origin branch, moves the received
        /// file into a backup folder and reloads the list.
        /// </summary>
        private void MostrarRechazoLink(object sender, RoutedEventArgs e)
        {
            var tienepass = !string.IsNullOrWhiteSpace(Configuraciones.setransfpassword);
            if (idVendedorRecibe == 0) {
                Util.ShowWarning(p.hu(1172094559), p.hu(1172099216));
                return;
            }
            var pw = new PasswordWindow(p.hu(1172099251), p.hu(1172102859));
            if (!tienepass || (pw.ShowDialog().Value && pw.GetInputField() == Configuraciones.setransfpassword)) {
                //Autoriza a cancelar
                var motivoWindow = new InputWindow(p.hu(1172102888), p.hu(1172102800));
                if (motivoWindow.ShowDialog().Value && !string.IsNullOrWhiteSpace(motivoWindow.GetInputField())) {
                    var fileName = Path.GetFileName(((Hyperlink)sender).CommandParameter.ToString());
                    // Same name layout as in ObtenerTransferencias; here field 2 is looked up as
                    // the branch the file goes back to.
                    var info = fileName.Split('_');
                    var fecha = new DateTime(int.Parse(info[1].Substring(0, 4)),
                                          int.Parse(info[1].Substring(4, 2)),
                                          int.Parse(info[1].Substring(6, 2)),
                                          int.Parse(info[1].Substring(8, 2)),
                                          int.Parse(info[1].Substring(10, 2)),
                                          int.Parse(info[1].Substring(12, 2)));
                    var sucursales = Sucursales.ObtenerSucursales();
                    var nombreDestino = sucursales.Where(x => x.nroSucursal == info[2]).FirstOrDefault().NombreSucursal;

                    #region Envio de mail
                    Email email = new Email();
                    email.AddressesTo = ConfiguracionEmails.emailCuentas;
                    email.isHTML = true;
                    email.Subject = p.hu(1172102747) + Configuraciones.SucursalEnUso;
                    email.HtmlMessage = string.Format(p.hu(1172102771), fecha, nombreDestino, Global.Usuario.nombre, motivoWindow.GetInputField());
                    EmailHelper.SendEmail(email);
                    #endregion
                    var carpetaTrans = Path.Combine(Configuraciones.dropbox, p.hu(1172100085));
                    // Rebuilds the name with fields 2 and 3 swapped, so the returned file is
                    // listed at the original origin branch and shows that branch as its
                    // destination.
                    var nombreArchivo = info[0] + p.hu(1172103061) + info[1] + p.hu(1172103061) + info[3] + p.hu(1172103061) + info[2] + p.hu(1172103061) + info[4] + p.hu(1172099940);
                    var contenido = File.ReadAllText(((Hyperlink)sender).CommandParameter.ToString());
                    //Cambio sucursal destino a mi numero para que aparezca la transferencia
                    contenido = contenido.Replace(p.hu(1172103053) + info[2] + p.hu(1172103092), p.hu(1172103053) + info[3] + p.hu(1172103092)).Replace(p.hu(1172103084) + info[3] + p.hu(1172103092), p.hu(1172103084) + info[2] + p.hu(1172103092));
                    // The returned file is written into the original origin branch's subfolder,
                    // and a copy is placed in the shared parent folder. An existing copy there is
                    // overwritten.
                    var nuevoOriginal = Path.Combine(carpetaTrans, info[2], nombreArchivo);
                    var nuevaCopiaEnTrans = Path.Combine(carpetaTrans, Path.GetFileName(Path.ChangeExtension(nuevoOriginal, p.hu(1172099865))));
                    File.WriteAllText(nuevoOriginal, contenido);
                    // Passing true overwrites a shared copy that already has the same name.
                    File.Copy(nuevoOriginal, nuevaCopiaEnTrans, true);
                    var txFileOriginal = Path.Combine(carpetaTrans, Path.GetFileName(Path.ChangeExtension(((Hyperlink)sender).CommandParameter.ToString(), p.hu(1172099865))));
                    var dirBackupRechazadas = Path.Combine(Configuraciones.dropbox, p.hu(1172100085), p.hu(1172102996), Configuraciones.nroSucursal);
                    // File.Move needs the rejected-backup folder for this branch to exist already;
                    // the moved file also gets a different extension there.
                    File.Move(((Hyperlink)sender).CommandParameter.ToString(), Path.Combine(dirBackupRechazadas, Path.GetFileName(Path.ChangeExtension(((Hyperlink)sender).CommandParameter.ToString(), p.hu(1172102991)))));
                    // The shared copy of the rejected file is renamed with a different marker from
                    // the one used on receive, plus the receiving seller's id.
                    if (File.Exists(txFileOriginal))
                        File.Move(txFileOriginal, txFileOriginal.Replace(p.hu(1172102876), p.hu(1172102977) + idVendedorRecibe.ToString() + p.hu(1172102876)));
                    Util.ShowInfo(p.hu(1172103029), p.hu(1172103009));
                    var carpetaTransBorrar = Path.Combine(Configuraciones.dropbox, p.hu(1172100085), Configuraciones.nroSucursal);
                    ObtenerTransferencias(carpetaTransBorrar);
                } else {
                    Util.ShowWarning(p.hu(1172078619), p.hu(1172102837));
                }
            } else {
                Util.ShowWarning(p.hu(1172095260), p.hu(1172099572));
            }
        }

        /// <summary>
        /// Reloads the history grid for the dates picked in dpDesde and dpHasta.
        /// </summary>
        private void RefrescarLink(object sender, RoutedEventArgs e)
        {
            ProcesarHistorial();
        }

        /// <summary>
        /// Rebinds dgCancelaciones with the transfers Sucursales returns for this branch between
        /// the two picked dates; a failure is passed to Util.HandleException.
        /// </summary>
        private void ProcesarHistorial()
        {
            try {
                dgCancelaciones.ItemsSource = null;
                dgCancelaciones.ItemsSource = Sucursales.ObtenerTransferenciasRealizadas(dpDesde.SelectedDate.Value, dpHasta.SelectedDate.Value, Configuraciones.nroSucursal);
            } catch (Exception ex) {
                Util.HandleException(ex);
            }
        }
        #endregion

        #region Nueva transferencia
        /// <summary>
        /// Enter or Tab with a numeric quantity moves focus to the code box; F12 opens the product
        /// search with the current code text.
        /// </summary>
        private void txtCantidad_KeyUp(object sender, KeyEventArgs e)
        {
            try {
                if (Util.Enter(e, txtCantidad) || e.Key == Key.Tab) {
                    decimal n;
                    if (decimal.TryParse(txtCantidad.Text, out n)) {
                        txtCodigo.Focus();
                        return;
                    }
                }
                if (e.Key == Key.F12)
                    ProcesarCodigo(txtCodigo.Text.Trim());
            } catch (Exception ex) {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Tab moves to the code box when the quantity is blank or numeric, and is marked handled
        /// in every case, so with an invalid number focus stays in the quantity box.
        /// </summary>
        private void txtCantidad_KeyDown(object sender, KeyEventArgs e)
        {
            try {
                if (e.Key == Key.Tab) {
                    decimal n;
                    if (txtCantidad.Text.Trim().Length == 0 || decimal.TryParse(txtCantidad.Text, out n)) {
                        UpdateLayout();
                        txtCodigo.Focus();
                    }
                    e.Handled = true;
                }
            } catch (Exception ex) {
                Util.HandleException(ex);
            }
        }

        private void btnBuscarArt_Click(object sender, RoutedEventArgs e)
        {
            try {
                AgregarProductoNT();
            } catch (Exception ex) {
                Util.HandleException(ex);
            }
        }

        private void txtCodigo_KeyDown(object sender, KeyEventArgs e)
        {
            try {
                if (Util.Enter(e))
                    try {
                        AgregarProductoNT();
                    }
                    catch (Exception ex) {
                        Util.HandleException(ex);
                    }
            } catch (Exception ex) {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Adds a product straight from the code box when exactly one non-parent product matches; a
        /// blank code, no match, several matches or a parent product open the search popup instead.
        /// </summary>
        private void AgregarProductoNT()
        {
            var codigo = txtCodigo.Text.Trim();
            if (codigo.Length == 0) {
                ProcesarCodigo(codigo);
                return;
            }
            var productos = new OrquestadorProductos().ObtenerProductosCodigo(codigo);
            if (productos.Count() == 1 && !productos.FirstOrDefault().esProductoPadre) {
                AgregarAListadoTransferencias(productos.FirstOrDefault());
            } else {
                ProcesarCodigo(codigo);
            }
        }

        private void AgregarAListadoTransferencias(Producto producto)
        {
            // A blank quantity is replaced by a default before parsing, so Util.Parse always gets
            // some text.
            if (txtCantidad.Text.Length == 0) txtCantidad.Text = p.hu(1172082491);
            // Loads the product's Proveedor reference before the product is stored in the row.
            producto.ProveedorReference.Load();
            // Each call adds a new row, so adding the same product twice gives two rows instead of
            // a larger quantity.
            itemsTransferencia.Add(new TransferenciaProdVO() {
                Producto = producto,
                cantidad = Util.Parse(txtCantidad.Text),
                nombreProducto = producto.descripcion,
                codigo = producto.codigo,
                esProductoPadre = producto.esProductoPadre
            });
            dgItems.ItemsSource = null;
            dgItems.ItemsSource = itemsTransferencia;
            // The total is the sum of every row's quantity, recomputed from the whole list after
            // each add.
            txtTotal.Text = itemsTransferencia.Sum(x => x.cantidad).ToString(p.hu(1172082248));
            txtCodigo.Clear();
            txtCantidad.Clear();
        }

        private void ProcesarCodigo(string codigo)
        {
            var controlBP = new ControlBuscadorProductos(true, codigo);
            MostrarBuscador(controlBP);
        }

        /// <summary>
        /// The choice handler is attached before the modal ShowDialog call, so each product picked
        /// while the popup is open is added through AgregarAListadoTransferenciasHandler.
        /// </summary>
        private void MostrarBuscador(ControlBuscadorProductos controlBP)
        {
            var popup = Util.CrearPopup(p.hu(1172082455), Util.PopupMaxWidth, Util.PopupMaxHeight, controlBP);
            controlBP.AddProductoChosen(AgregarAListadoTransferenciasHandler);
            this.UpdateLayout();
            controlBP.BuscarTextBox.Focus();
            popup.ShowDialog();
        }

        private void AgregarAListadoTransferenciasHandler(object sender, GenericEventArgs<Producto> e)
        {
            AgregarAListadoTransferencias(e.Valor);
        }

        /// <summary>
        /// Sends the built transfer: it checks the sending seller, optional password, destination
        /// and items, asks for confirmation, then creates the remito, records the branch transfer
        /// with the remito values and lowers stock.
        /// </summary>
        private void btnRealizarTransferencia_Click(object sender, RoutedEventArgs e)
        {
            try {
                // The button is disabled during the work; the finally block turns it back on after
                // every return path, including the seller check that returns without re-enabling
                // it.
                btnRealizarTransferencia.IsEnabled = false;
                UpdateLayout();
                var tienepass = !string.IsNullOrWhiteSpace(Configuraciones.setransfpassword);
                if (idVendedorEnvia == 0) {
                    Util.ShowWarning(p.hu(1172094559), p.hu(1172099216));
                    return;
                }
                var pw = new PasswordWindow(p.hu(1172099251), p.hu(1172102971));
                if (!tienepass || (pw.ShowDialog().Value && pw.GetInputField() == Configuraciones.setransfpassword)) {
                    if (cmbSucursalDestino.SelectedItem == null) {
                        Util.ShowWarning(p.hu(1172102948), p.hu(1172102341));
                        btnRealizarTransferencia.IsEnabled = true;
                        return;
                    }
                    // This is the same list instance as itemsTransferencia; after a finished
                    // transfer ItemsSource is null, so a second click fails this check until items
                    // are added again.
                    var listado = dgItems.ItemsSource as List<TransferenciaProdVO>;
                    if (listado == null || listado.Count == 0) {
                        Util.ShowWarning(p.hu(1172102948), p.hu(1172102292));
                        btnRealizarTransferencia.IsEnabled = true;
                        return;
                    }
                    if (!Util.ShowQuestion(p.hu(1172095260), p.hu(1172102237))) {
                        btnRealizarTransferencia.IsEnabled = true;
                        return;
                    }
                    var ordR = new OrquestadorRemitos();
                    // The remito has to exist first, because its Valores are passed into
                    // TransferirMercaderia and later printed.
                    var remFactura = ordR.GenerarRemitoDesdeTransferencia(listado, (int)cmbSucursalDestino.SelectedValue, int.Parse(Configuraciones.SucursalEnUso));
                    Sucursales.TransferirMercaderia(listado, (int)cmbSucursalDestino.SelectedValue, remFactura.Valores, idVendedorEnvia);
                    var orqStock = new ElleVex.Modelo.OrquestadorStock();
                    orqStock.AsentarDisminucionTransferenciaMercaderia(listado);
                    Util.ShowInfo(p.hu(1172102948), p.hu(1172102248));
                    var rem = remFactura.Valores;
                    // The flag is the negation of the user's answer, and the same flag is passed
                    // to ImprimirRemitoTelerik and decides the follow-up message.
                    bool imprimiendoRemito = !Wpf.Library.Util.ShowQuestion(p.hu(1172102948), p.hu(1172102571));
                    ImpresionHelper.ImprimirRemitoTelerik(rem, p.hu(1172086307), imprimiendoRemito);
                    if (imprimiendoRemito) {
                        Util.ShowInfo(p.hu(1172109210), p.hu(1172102468));
                    }
                    // A new list replaces the old one so later additions do not go into the list
                    // just transferred.
                    itemsTransferencia = new List<TransferenciaProdVO>();
                    dgItems.ItemsSource = null;
                    txtTotal.Text = p.hu(1172093772);
                    ProcesarHistorial();
                } else {
                    Util.ShowWarning(p.hu(1172095260), p.hu(1172099572));
                }
            } catch (Exception ex) {
                Util.HandleException(ex);
            } finally {
                btnRealizarTransferencia.IsEnabled = true;
            }
        }

        /// <summary>
        /// In the code box, F12 opens product search and F11 opens the sending seller picker;
        /// SystemKey is checked too, so keys reported as system keys still match.
        /// </summary>
        private void TextBox_KeyUp_1(object sender, KeyEventArgs e)
        {
            try {
                if (e.Key == Key.F12 || e.SystemKey == Key.F12) {
                    ProcesarCodigo(txtCodigo.Text.Trim());
                }
                else if (e.Key == Key.F11 || e.SystemKey == Key.F11) {
                    MostrarSucursalBuscador(true);
                }
            } catch (Exception ex) {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Opens the detail popup for the file in the hyperlink, taking the remito id from the
        /// first movement Sucursales returns.
        /// </summary>
        private void AbrirLinkCarpeta1(object sender, RoutedEventArgs e)
        {
            try {
                string CommandParameter = ((Hyperlink)sender).CommandParameter.ToString();

                var remVO = Sucursales.ObtenerMovimientosArchivo(CommandParameter);
                Util.CrearPopup(p.hu(1172099308), 800, 600, new ControlDetalleTransferencia(remVO[0].idRemito, remVO), false, false).ShowDialog();
            } catch (Exception ex) {
                Util.HandleException(ex);
            }
        }
        #endregion

        #region Nuevo selector vendedores
        private void btnBuscarVendedor_Click(object sender, RoutedEventArgs e)
        {
            MostrarBuscador(true);
        }

        /// <summary>
        /// With NT false and text present, a single match from ObtenerVendedores sets the receiving
        /// seller directly; otherwise the picker popup sets it through MostrarCliente_Click. Both
        /// callers shown pass true, so they always open the picker.
        /// </summary>
        private void MostrarBuscador(bool NT)
        {
            try {
                if (!NT && txtVendedor.Text.Trim().Length > 0) {
                    var op = new OrquestadorVendedores();
                    var result = op.ObtenerVendedores(txtVendedor.Text.Trim());
                    if (result.Valores.Count == 1) {
                        idVendedorRecibe = result.Valores[0].idUsuario;
                        txtVendedor.Text = result.Valores[0].nombre;
                        return;
                    }
                }
                var control = new Wpf.Library.ControlSeleccionarVendedor();
                control.ObtenerVendedor += new EventHandler<GenericEventArgs<Vendedor>>(MostrarCliente_Click);
                Util.CrearPopup(p.hu(1172079102), 320, 345, control).ShowDialog();
                this.UpdateLayout();
                txtCodigo.Focus();
            } catch (Exception ex) {
                Util.HandleException(ex);
            }
        }

        private void MostrarCliente_Click(object sender, GenericEventArgs<Vendedor> e)
        {
            txtVendedor.Text = e.Valor.nombre;
            idVendedorRecibe = e.Valor.idUsuario;
        }

        private void buscarVendedorControl_KeyDown(object sender, KeyEventArgs e)
        {
            try {
                if (e.Key == Key.F11 || e.SystemKey == Key.F11) {
                    MostrarBuscador(true);
                }
            } catch (Exception ex) {
                Util.HandleException(ex);
            }
        }

        #endregion

        #region Nuevo selector sucursal
        private void btnBuscarVendedorEnvio_Click(object sender, RoutedEventArgs e)
        {
            MostrarSucursalBuscador(true);
        }

        /// <summary>
        /// Picks the sending seller (idVendedorEnvia) in the same way as MostrarBuscador(bool)
        /// picks the receiving one, using txtVendedorEnvio and MostrarSucursalCliente_Click; both
        /// callers shown pass true.
        /// </summary>
        private void MostrarSucursalBuscador(bool NT)
        {
            try {
                if (!NT && txtVendedorEnvio.Text.Trim().Length > 0) {
                    var op = new OrquestadorVendedores();
                    var result = op.ObtenerVendedores(txtVendedorEnvio.Text.Trim());
                    if (result.Valores.Count == 1) {
                        idVendedorEnvia = result.Valores[0].idUsuario;
                        txtVendedorEnvio.Text = result.Valores[0].nombre;
                        txtCodigo.Focus();
                        return;
                    }
                }
                var control = new Wpf.Library.ControlSeleccionarVendedor();
                control.ObtenerVendedor += new EventHandler<GenericEventArgs<Vendedor>>(MostrarSucursalCliente_Click);
                Util.CrearPopup(p.hu(1172079102), 320, 345, control).ShowDialog();
                this.UpdateLayout();
                txtCodigo.Focus();
            } catch (Exception ex) {
                Util.HandleException(ex);
            }
        }

        private void MostrarSucursalCliente_Click(object sender, GenericEventArgs<Vendedor> e)
        {
            txtVendedorEnvio.Text = e.Valor.nombre;
            idVendedorEnvia = e.Valor.idUsuario;
        }

        /// <summary>
        /// Removes the selected rows after confirmation, with separate prompts for one row and for
        /// several, then rebinds the grid and recomputes the total.
        /// </summary>
        private void btnLimpiarItems_Click(object sender, RoutedEventArgs e)
        {
            try {
                var listado = dgItems.ItemsSource as List<TransferenciaProdVO>;
                // With nothing selected the method returns before listado is used, so a null
                // ItemsSource after a finished transfer is never dereferenced here.
                if (dgItems.SelectedItems.Count == 0) {
                    Util.ShowWarning(p.hu(1172103029), p.hu(1172085061));
                    return;
                }
                if (dgItems.SelectedItems.Count == 1) {
                    if (Util.ShowQuestion(p.hu(1172103029), p.hu(1172085007))) {
                        listado.Remove(dgItems.SelectedItem as TransferenciaProdVO);
                        dgItems.ItemsSource = null;
                        dgItems.ItemsSource = listado;
                    }
                } else if (dgItems.SelectedItems.Count > 1) {
                    if (Util.ShowQuestion(p.hu(1172103029), p.hu(1172104905))) {
                        foreach (var item in dgItems.SelectedItems) {
                            // Removal goes through the grid's shared list, so itemsTransferencia
                            // loses the same rows.
                            listado.Remove(item as TransferenciaProdVO);
                        }
                        dgItems.ItemsSource = null;
                        dgItems.ItemsSource = listado;
                    }
                }
                txtTotal.Text = listado.Sum(x => x.cantidad).ToString(p.hu(1172082248));
            } catch (Exception ex) {
                Util.HandleException(ex);
            }
        }
        #endregion
    }
}
