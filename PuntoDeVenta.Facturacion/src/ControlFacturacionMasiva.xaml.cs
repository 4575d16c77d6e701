/*
 * Drives a bulk-invoicing screen: a semicolon-separated customer file fills lista, then one or
 * more debit files add their amounts to the customers whose number matches. The selected invoices
 * are then authorized, printed, logged and later emailed. The fields lista and listaErrores are
 * the state shared by the handlers, so the order of use matters. Customers are imported first (the
 * debit import refuses an empty list), then debits, which alone select invoices and write the
 * piece count that Facturar_DoWork parses from TextoAdicional. Invoicing runs on a
 * BackgroundWorker that reads the controls through the Obtener helpers and rebinds the grid
 * through RefrescarGrilla on the UI thread. btnEnviar_Click later reads the log that invoicing
 * appends to.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Linq;
using System.Windows.Threading;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Markup;

using Wpf.Library;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using ElleVex.Modelo.Entities.ValueObjects;
using ElleVex.WPF.Viewer;

using BaseLibrary;
using PuntoDeVenta.AFIP.wsfe1;
using ElleVex.Facturacion;
using SpreadsheetLight;
using System.Windows.Forms;
using System.Net;
using System.Net.Mail;

using System.Net.NetworkInformation;
namespace PuntoDeVenta
{
    /// <summary>
    /// Lógica de interacción para ControlFacturacionMasiva.xaml
    /// </summary>
    public sealed partial class ControlFacturacionMasiva : System.Windows.Controls.UserControl, IPopupChild
    {
        /// <summary>
        /// All three date pickers start at today. txtCuit is prefilled from the first line of a
        /// configuration file that contains a marker string.
        /// </summary>
        public ControlFacturacionMasiva()
        {
            this.InitializeComponent();

            dpFechaDesde.SelectedDate = DateTime.Today;
            dpFechaHasta.SelectedDate = DateTime.Today;
            dpFechaVencimiento.SelectedDate = DateTime.Today;

            // A missing file leaves txtCuit empty, and btnFacturar_Click then refuses to invoice
            // until the user types a value.
            if (File.Exists(BaseUtil.ArchivoCarpetaCC(Cadenas.Obtener(-458458186))))
            {
                using (StreamReader file = File.OpenText(BaseUtil.ArchivoCarpetaCC(Cadenas.Obtener(-458458186))))
                {
                    string linea = file.ReadLine();
                    // Stops at the first line containing the marker. If no line has it, linea ends
                    // as null and the box is left untouched.
                    while (linea != null && !linea.Contains(Cadenas.Obtener(-458483948)))
                    {
                        linea = file.ReadLine();
                    }

                    if (!string.IsNullOrEmpty(linea) && linea.Contains(Cadenas.Obtener(-458483948)))
                    {
                        // The stored value is the matching line with the marker and two other
                        // strings removed. Any other text on that line stays in the box.
                        this.txtCuit.Text = linea.Replace(Cadenas.Obtener(-458483948), string.Empty).Replace(Cadenas.Obtener(-458471295), string.Empty).Replace(Cadenas.Obtener(-458473230), string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Cap on the amount of each piece when an invoice is split. See btnImportarDebitos_Click,
        /// which computes the count, and Facturar_DoWork, which builds the pieces.
        /// </summary>
        private static readonly decimal importe_maximo = 999M;
        /// <summary>
        /// Working list of invoices, one per imported customer. It is replaced on each customer
        /// import and narrowed by each debit import.
        /// </summary>
        private List<FacturaVO> lista = new List<FacturaVO>();
        /// <summary>
        /// Debit rows whose customer number matched no invoice. These are written out by
        /// ExportarErrores.
        /// </summary>
        private List<Debito> listaErrores = new List<Debito>();

        /// <summary>
        /// Writes the rows shown in the grid to a spreadsheet, in grid order. Row 1 holds nine
        /// headers and the data starts at row 2.
        /// </summary>
        private void btnExportar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog dialogo = new SaveFileDialog();
                dialogo.Filter = Cadenas.Obtener(-458483961);
                if (dialogo.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                using (SLDocument sl = new SLDocument())
                {
                    sl.SetCellValue(1, 1, Cadenas.Obtener(-458483846));
                    sl.SetCellValue(1, 2, Cadenas.Obtener(-458483857));
                    sl.SetCellValue(1, 3, Cadenas.Obtener(-458483886));
                    sl.SetCellValue(1, 4, Cadenas.Obtener(-458483880));
                    sl.SetCellValue(1, 5, Cadenas.Obtener(-458483892));
                    sl.SetCellValue(1, 6, Cadenas.Obtener(-458484034));
                    sl.SetCellValue(1, 7, Cadenas.Obtener(-458484061));
                    sl.SetCellValue(1, 8, Cadenas.Obtener(-458484065));
                    sl.SetCellValue(1, 9, Cadenas.Obtener(-458472290));
                    int lugar = 2;
                    // ItemsSource is cast with as. If nothing has been imported it is null, the
                    // loop throws, and the catch passes the exception to HandleException.
                    foreach (FacturaVO item in grdFacturas.ItemsSource as List<FacturaVO>)
                    {
                        sl.SetCellValue(lugar, 1, item.Cliente.razonSocial);
                        sl.SetCellValue(lugar, 2, item.Cliente.cuit);
                        sl.SetCellValue(lugar, 3, item.Cliente.cbu);
                        sl.SetCellValue(lugar, 4, item.Cliente.email);
                        sl.SetCellValue(lugar, 5, item.total);
                        sl.SetCellValue(lugar, 6, item.estado);
                        sl.SetCellValue(lugar, 7, item.TextoAdicional);
                        sl.SetCellValue(lugar, 8, item.Cliente.nroCliente);
                        sl.SetCellValue(lugar, 9, item.CAE);
                        lugar++;
                    }

                    sl.SaveAs(dialogo.FileName);
                }

                Wpf.Library.Util.ShowInfo(Cadenas.Obtener(-458464795), Cadenas.Obtener(-458484083));
            }
            catch (Exception excepcion)
            {
                Wpf.Library.Util.HandleException(excepcion);
            }
        }

        /// <summary>
        /// Builds one invoice per line of the chosen file and discards any previous invoices and
        /// debit errors.
        /// </summary>
        private void btnImportarClientes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog dialogo = new OpenFileDialog();
                dialogo.Filter = Cadenas.Obtener(-458484005);
                if (dialogo.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                // Both lists are recreated, so debits added earlier are dropped along with their
                // customers.
                lista = new List<FacturaVO>();
                listaErrores = new List<Debito>();

                using (StreamReader file = File.OpenText(dialogo.FileName))
                {
                    // Unlike the debit files, the first line is not skipped, so a header line is
                    // parsed as data.
                    string linea = file.ReadLine();
                    while (linea != null)
                    {
                        // A line with fewer than 8 fields, or whose eighth field is not an
                        // integer, throws here and is skipped silently by the empty catch.
                        try
                        {
                            string[] detalle = linea.Split(';');
                            FacturaVO factura = new FacturaVO()
                            {
                                idTipoFactura = TipoFacturaEnum.CuotaSistema.GetHashCode(),
                                fecha = DateTime.Today,
                                Cliente = new Cliente()
                                {
                                    razonSocial = detalle[0].Trim().ToUpper(),
                                    nombre = detalle[1].Trim().ToUpper(),
                                    cuit = LimpiarCuit(detalle[2]),
                                    cbu = detalle[3].Replace(Cadenas.Obtener(-458484021), string.Empty).Trim(),
                                    email = detalle[4].Replace(Cadenas.Obtener(-458471295), string.Empty).ToLower(),
                                    telefono = detalle[5] != Cadenas.Obtener(-458484173) ? detalle[5].Trim() : string.Empty,
                                    direccion = detalle[6].Trim().ToUpper(),
                                    nroCliente = int.Parse(detalle[7])
                                },
                                SoloPDF = true
                            };

                            // An empty company name falls back to the person's name, which is what
                            // appears in the grid and exports.
                            if (string.IsNullOrEmpty(factura.Cliente.razonSocial))
                            {
                                factura.Cliente.razonSocial = factura.Cliente.nombre;
                            }

                            // Only lines with exactly 11 fields carry an existing number, CAE and
                            // CAE expiry. Facturar_DoWork then uses that number and, with a CAE
                            // present, skips the authorization request.
                            if (detalle.Length == 11)
                            {
                                factura.numero = detalle[8];
                                factura.CAE = detalle[9];
                                factura.CAEVto = detalle[10];
                            }

                            lista.Add(factura);
                        }
                        catch (Exception)
                        {
                        }

                        linea = file.ReadLine();
                    }
                }

                this.grdFacturas.ItemsSource = null;
                // The grid gets a copy sorted by name; lista keeps the file's order.
                this.grdFacturas.ItemsSource = this.lista.OrderBy(f => f.Cliente.nombre).ToList();

                lblCantidad.Text = Cadenas.Obtener(-458484178);
                lblTotal.Text = Cadenas.Obtener(-458484196);
            }
            catch (Exception excepcion)
            {
                Wpf.Library.Util.HandleException(excepcion);
            }
        }

        /// <summary>
        /// Adds the debits in one or more files to the matching invoices, selects them, and decides
        /// how many pieces each invoice is billed in.
        /// </summary>
        private void btnImportarDebitos_Click(object sender, RoutedEventArgs e)
        {
            // Passed through to CrearFacturaDetalle; its meaning lies in that method.
            int tope_tarjeta_sin_identificar = 21;

            try
            {
                System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
                openFileDialog1.Filter = Cadenas.Obtener(-458484211);
                openFileDialog1.Multiselect = true;
                if (openFileDialog1.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                if (this.lista.Count == 0)
                {
                    Wpf.Library.Util.ShowWarning(Cadenas.Obtener(-458464795), Cadenas.Obtener(-458484099));
                    return;
                }

                // Resets every invoice first, so importing the same debit files twice does not
                // double the totals.
                foreach (FacturaVO factura in this.lista)
                {
                    factura.seleccionada = false;
                    factura.subtotal = 0M;
                    factura.total = 0M;
                    factura.Detalles = null;
                }

                listaErrores = new List<Debito>();

                OrquestadorFacturacion orquestador = new OrquestadorFacturacion();
                foreach (string sourceFilename in openFileDialog1.FileNames)
                {
                    using (StreamReader file = File.OpenText(sourceFilename))
                    {
                        string linea = file.ReadLine();
                        // The first line of each file is discarded as a header.
                        linea = file.ReadLine();
                        while (linea != null)
                        {
                            try
                            {
                                string[] detalle = linea.Split(';');

                                // Only rows with more than 10 fields and a non-empty amount field
                                // count. Shorter rows are ignored without being logged as errors.
                                if (detalle.Length > 10 && !string.IsNullOrEmpty(detalle[9]))
                                {
                                    int nroClienteCbu;
                                    bool nroClienteValido = int.TryParse(detalle[2], out nroClienteCbu);
                                    string cbu = detalle[3];
                                    string importeEnCentavos = detalle[9];

                                    // Only the first customer with this number is matched. Later
                                    // duplicates in the customer list never receive debits. A number
                                    // that does not parse matches no customer.
                                    FacturaVO buscar = !nroClienteValido ? null : this.lista.Where(f => f.Cliente.nroCliente == nroClienteCbu).FirstOrDefault();
                            
                                    // The amount field is in cents, and a separator is inserted
                                    // before its last two digits. A field shorter than two
                                    // characters makes Insert throw, and the row is skipped.
                                    decimal importe = Wpf.Library.Util.Parse(importeEnCentavos.Insert(importeEnCentavos.Length - 2, Cadenas.Obtener(-458484149)));

                                    if (buscar != null)
                                    {                                        
                                        // Amounts accumulate, so a customer with debits of 500 and
                                        // 700 ends with a total of 1200.
                                        buscar.subtotal += importe;
                                        buscar.total += importe;
                                        buscar.Detalles = null;
                                        // The details are cleared and rebuilt from the running
                                        // total on each debit. The invoice therefore keeps a
                                        // single detail line that reflects the sum, not one line
                                        // per debit.
                                        orquestador.CrearFacturaDetalle(1M, this.txtDescripcion.Text, buscar, this.txtDescripcion.Text, buscar.total, null, false, this.txtDescripcion.Text, null, tope_tarjeta_sin_identificar, null);
                                        buscar.seleccionada = true;
                                        buscar.estado = Cadenas.Obtener(-458484301);
                                        buscar.TextoAdicional = Cadenas.Obtener(-458459254);
                                    }
                                    else
                                    {
                                        // When the number does not parse, the raw field is
                                        // recorded, so the error sheet shows exactly what the file
                                        // held.
                                        this.listaErrores.Add(new Debito() { cliente = nroClienteValido ? nroClienteCbu.ToString() : detalle[2], cbu = this.FormatearCbu(cbu), importe = importe, error = Cadenas.Obtener(-458484320) });
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }

                            linea = file.ReadLine();
                        }
                    }
                }

                // Invoices without a CUIT that total 1000 or more are split. The piece count goes
                // in TextoAdicional, which Facturar_DoWork parses back as an int.
                foreach (FacturaVO factura in this.lista.Where(f => f.seleccionada && string.IsNullOrEmpty(f.Cliente.cuit) && f.total >= 1000))
                {
                    factura.estado = Cadenas.Obtener(-458484337);

                    // Example: a total of 2500 gives ceiling(2500 / 999) = ceiling(2.5025) = 3
                    // pieces, which are later billed as 999, 999 and 502.
                    factura.TextoAdicional = Math.Ceiling(factura.total / 999M).ToString();
                }

                // A customer whose debits sum to exactly zero is marked and unselected, so it is
                // shown but not invoiced.
                foreach (FacturaVO factura in this.lista.Where(f => f.seleccionada && f.total == decimal.Zero))
                {
                    factura.estado = Cadenas.Obtener(-458484249);
                    factura.seleccionada = false;
                }

                // Customers that never matched a debit have no estado and are dropped from lista
                // itself, not just from the grid. A later debit import can only match the
                // customers kept here.
                this.lista = this.lista.Where(f => !string.IsNullOrEmpty(f.estado)).ToList();

                this.grdFacturas.ItemsSource = null;
                // The sort puts selected invoices first, then orders by state, by total descending
                // and by name. RefrescarGrilla and the invoicing loop use the same order.
                this.grdFacturas.ItemsSource = this.lista.OrderByDescending(f => f.seleccionada).ThenBy(f => f.estado).ThenByDescending(f => f.total).ThenBy(f => f.Cliente.razonSocial).ToList();

                // Both labels count only selected invoices, so zero-total rows are excluded from
                // the count and the sum.
                this.lblCantidad.Text = string.Format(Cadenas.Obtener(-458484271), this.lista.Where(f => f.seleccionada).Count());
                this.lblTotal.Text = string.Format(Cadenas.Obtener(-458484275), this.lista.Where(f => f.seleccionada).Sum(f => f.total).ToString(Cadenas.Obtener(-458461963)));

                if (this.listaErrores.Count > 0)
                {
                    Wpf.Library.Util.ShowWarning(Cadenas.Obtener(-458464795), Cadenas.Obtener(-458484424));
                    // If the user cancels the save dialog, the errors remain only in listaErrores
                    // until the next import.
                    this.ExportarErrores();
                }
            }
            catch (Exception excepcion)
            {
                Wpf.Library.Util.HandleException(excepcion);
            }
        }

        /// <summary>
        /// Drops the first character and characters 9 to 11 of the trimmed text. Text shorter than
        /// 12 characters is returned trimmed but otherwise unchanged.
        /// </summary>
        private string FormatearCbu(string texto)
        {
            texto = texto.Trim();
            return texto.Length < 12 ? texto : texto.Substring(1, 8) + texto.Substring(12);
        }

        /// <summary>
        /// Strips three strings from the text, places a prefix in front, and rebuilds it as
        /// follows: the first 8 characters, the character at index 8, an inserted string, 13
        /// characters from index 9, and the character at index 22. Anything beyond index 22 is
        /// dropped, and a text shorter than 23 characters after the prefix makes Substring throw.
        /// </summary>
        private string ArmarCbu(string texto)
        {
            texto = Cadenas.Obtener(-458470970) + texto.Replace(Cadenas.Obtener(-458473230), string.Empty).Replace(Cadenas.Obtener(-458484149), string.Empty).Replace(Cadenas.Obtener(-458471295), string.Empty).Trim();
            string VO = texto.Substring(0, 8);
            string v0 = texto.Substring(8, 1);
            string v1 = Cadenas.Obtener(-458484363) + texto.Substring(9, 13);
            string v2 = texto.Substring(22, 1);
            return VO + v0 + v1 + v2;
        }

        /// <summary>
        /// Writes listaErrores to a spreadsheet with four columns. It has no catch of its own, so
        /// failures surface in the caller's handler.
        /// </summary>
        private void ExportarErrores()
        {
            SaveFileDialog dialogo = new SaveFileDialog();
            dialogo.Filter = Cadenas.Obtener(-458483961);
            if (dialogo.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            using (SLDocument sl = new SLDocument())
            {
                sl.SetCellValue(1, 1, Cadenas.Obtener(-458465849));
                sl.SetCellValue(1, 2, Cadenas.Obtener(-458484357));
                sl.SetCellValue(1, 3, Cadenas.Obtener(-458471784));
                sl.SetCellValue(1, 4, Cadenas.Obtener(-458484383));
                int lugar = 2;
                foreach (Debito item in this.listaErrores)
                {
                    sl.SetCellValue(lugar, 1, item.cliente);
                    sl.SetCellValue(lugar, 2, item.cbu);
                    sl.SetCellValue(lugar, 3, item.importe);
                    sl.SetCellValue(lugar, 4, item.error);
                    lugar++;
                }

                sl.SaveAs(dialogo.FileName);
            }
        }

        /// <summary>
        /// Checks the inputs and the network on the UI thread, then starts invoicing on a
        /// BackgroundWorker.
        /// </summary>
        private void btnFacturar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The description, CUIT and point of sale are all required. Facturar_DoWork uses
                // them for the detail text and the authorization calls.
                if (string.IsNullOrEmpty(this.txtDescripcion.Text))
                {
                    Wpf.Library.Util.ShowWarning(Cadenas.Obtener(-458484395), Cadenas.Obtener(-458484406));
                    return;
                }

                if (string.IsNullOrEmpty(this.txtCuit.Text))
                {
                    Wpf.Library.Util.ShowWarning(Cadenas.Obtener(-458484395), Cadenas.Obtener(-458484576));
                    return;
                }

                if (string.IsNullOrEmpty(this.txtPuntoVenta.Text))
                {
                    Wpf.Library.Util.ShowWarning(Cadenas.Obtener(-458484395), Cadenas.Obtener(-458484582));
                    return;
                }

                // This only checks that a network interface is up; it does not check that the
                // service can be reached.
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    Wpf.Library.Util.ShowWarning(Cadenas.Obtener(-458484395), Cadenas.Obtener(-458460014));
                    return;
                }

                // The wait state is ended by RefrescarGrilla on success or by the outer catch in
                // Facturar_DoWork. No completion handler is attached to the worker.
                Wpf.Library.Util.Wait();

                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += Facturar_DoWork;
                worker.RunWorkerAsync();
            }
            catch (Exception excepcion)
            {
                Wpf.Library.Util.HandleException(excepcion);
            }
        }

        /// <summary>
        /// Runs on the worker thread. It requests a starting voucher number, then authorizes,
        /// prints and logs each selected invoice, splitting it into pieces when its piece count is
        /// above 1.
        /// </summary>
        private void Facturar_DoWork(object sender, DoWorkEventArgs e)
        {
            int tope_tarjeta_sin_identificar = 21;

            try
            {
                OrquestadorFacturacion orquestador = new OrquestadorFacturacion();
                TipoFactura tipoFactura = orquestador.ObtenerTipoFactura(TipoFacturaEnum.CuotaSistema.GetHashCode()).Valores;
                AFIPFE afip = new AFIPFE();

                // The global configuration is reloaded and then overwritten with this form's CUIT
                // and point of sale, so other code reading the cache sees these values from now
                // on.
                ElleVex.Modelo.Cache.CargarConfiguraciones(true, false);
                ElleVex.Modelo.Cache.Configuraciones.FacturaElectronica = Cadenas.Obtener(-458468117);
                ElleVex.Modelo.Cache.Configuraciones.cuit = this.ObtenerCuit();
                ElleVex.Modelo.Cache.Configuraciones.PuntoDeVenta = this.ObtenerPuntoVenta();

                // This overload returns an int that is used as the first voucher number. It is
                // advanced locally after each successful authorization rather than requested
                // again.
                int numeroAfip = afip.AFIP_Solicitar_CAE(PedidoToken.FEToken(), PedidoToken.FESign(), long.Parse(this.ObtenerCuit().Replace(Cadenas.Obtener(-458473230), string.Empty)), int.Parse(this.ObtenerPuntoVenta()), 11);
                // The number is formatted as the point of sale padded to 4 digits, a separator,
                // and the number padded to 8 digits. For example, point 3 and number 125 give
                // 0003, the separator, then 00000125.
                string numeroElleVex = this.ObtenerPuntoVenta().PadLeft(4, '0') + Cadenas.Obtener(-458473230) + numeroAfip.ToString().PadLeft(8, '0');

                foreach (FacturaVO factura in this.lista.Where(f => f.seleccionada).OrderByDescending(f => f.seleccionada).ThenBy(f => f.estado).ThenByDescending(f => f.total).ThenBy(f => f.Cliente.razonSocial))
                {
                    try
                    {
                        decimal totalTmp = factura.total;

                        factura.TipoFactura = tipoFactura;

                        // The count is read once before the loop, so overwriting TextoAdicional
                        // with the print result inside the loop does not change it. A value that
                        // does not parse throws and is recorded in estado by the catch below.
                        int cantidad = int.Parse(factura.TextoAdicional);

                        for (int i = 1; i <= cantidad; i++)
                        {
                            // Every piece after the first is a voucher of its own, so it drops the
                            // previous piece's number and CAE and requests new ones.
                            if (i > 1)
                            {
                                factura.numero = null;
                                factura.CAE = null;
                            }

                            // An invoice imported with its own number keeps that number for its
                            // first piece. Every other piece takes the current counter value.
                            if (string.IsNullOrEmpty(factura.numero))
                            {
                                factura.numero = numeroElleVex;
                            }

                            // Each piece is a separate voucher with its own detail line. For a
                            // total of 2500 split in 3, pieces 1 and 2 bill 999 each, and piece 3
                            // bills 2500 - 2 × 999 = 502.
                            if (cantidad > 1)
                            {
                                if (i < cantidad)
                                {
                                    factura.total = importe_maximo;
                                    factura.subtotal = importe_maximo;
                                    factura.Detalles.Clear();
                                    orquestador.CrearFacturaDetalle(1M, this.ObtenerDescripcion(), factura, this.ObtenerDescripcion(), importe_maximo, null, false, this.ObtenerDescripcion(), null, tope_tarjeta_sin_identificar, null);
                                }
                                else
                                {
                                    decimal importe = totalTmp - ((cantidad - 1) * importe_maximo);
                                    factura.total = importe;
                                    factura.subtotal = importe;
                                    factura.Detalles.Clear();
                                    orquestador.CrearFacturaDetalle(1M, this.ObtenerDescripcion(), factura, this.ObtenerDescripcion(), importe, null, false, this.ObtenerDescripcion(), null, tope_tarjeta_sin_identificar, null);
                                }
                            }

                            ResultadoOperacion resultadoOperacion = null;

                            // An invoice imported with a CAE skips the request, so
                            // resultadoOperacion stays null and the counter is not advanced for
                            // it.
                            if (string.IsNullOrEmpty(factura.CAE))
                            {
                                resultadoOperacion = this.SolicitarCae(factura);
                            }

                            // Printing and logging happen only when a CAE exists. The counter
                            // advances only when the CAE was requested here: a failed request, or
                            // an invoice imported with its CAE, leaves it where it is, so the next
                            // invoice reuses the number.
                            if (!string.IsNullOrEmpty(factura.CAE))
                            {
                                ImpresionHelper.ImprimirReporteTelerik(factura);
                                // The print result is cloned before it is stored, because
                                // ImpresionHelper.resultado is a static member that the next print
                                // overwrites.
                                string resultado = ImpresionHelper.resultado.Clone().ToString();

                                factura.estado = Cadenas.Obtener(-458484486);
                                factura.TextoAdicional = resultado;

                                // Appends one line per authorized piece to the log that
                                // btnEnviar_Click reads back. Among the format arguments, the
                                // number comes first and the email seventh.
                                File.AppendAllText(Cadenas.Obtener(-458484502), string.Format(Cadenas.Obtener(-458484520), factura.numero, factura.Cliente.razonSocial, factura.Cliente.cuit, factura.total, factura.CAE, factura.CAEVto, factura.Cliente.email, Environment.NewLine));

                                if (resultadoOperacion != null)
                                {
                                    numeroAfip++;
                                    numeroElleVex = this.ObtenerPuntoVenta().PadLeft(4, '0') + Cadenas.Obtener(-458473230) + numeroAfip.ToString().PadLeft(8, '0');
                                }
                            }
                            else if (resultadoOperacion != null && resultadoOperacion.HuboError)
                            {
                                factura.estado = resultadoOperacion.Mensaje;
                            }
                        }

                        // After splitting, the invoice's total goes back to the full amount, but
                        // its detail line and subtotal keep the values of the last piece.
                        if (cantidad > 1)
                        {
                            factura.total = totalTmp;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one invoice is recorded in its state, and the loop moves on
                        // to the next invoice.
                        factura.estado = Cadenas.Obtener(-458484699) + ex.Message;
                    }
                }

                // The grid is rebound on the UI thread, because controls cannot be touched from
                // the worker thread.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)RefrescarGrilla);
            }
            catch (Exception ex)
            {
                // If the starting number or the setup fails, no invoice is processed and the grid
                // is not refreshed. Only the wait state is cleared and the exception is logged.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)    delegate()
                {
                    Wpf.Library.Util.StopWait();
                });

                BaseUtil.LogException(ex, false);
            }
        }

        /// <summary>
        /// Reads the invoicing log line by line and emails each listed voucher's file from a
        /// Tarjetas folder beside the application's folder.
        /// </summary>
        private void btnEnviar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DirectoryInfo dTemporal = new DirectoryInfo(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                // The destination is the parent of the folder that holds the executing assembly,
                // combined with Tarjetas.
                string dDestino = System.IO.Path.Combine(dTemporal.Parent.FullName, "Tarjetas");

                using (StreamReader file = File.OpenText(Cadenas.Obtener(-458484502)))
                {
                    string linea = file.ReadLine();
                    while (linea != null)
                    {
                        string[] item = linea.Split(';');
                        // The file name is built from the line's first field, which matches the
                        // voucher number's position among the log's format arguments.
                        string Then = System.IO.Path.Combine(dDestino, string.Format(Cadenas.Obtener(-458484713), item[0]));

                        // The seventh field is used as the address. Any exception, such as a
                        // missing attachment, ends the loop, so the remaining lines are not sent.
                        EnviarEmail(item[6], Then, item[0]);

                        linea = file.ReadLine();
                    }
                }
            }
            catch (Exception ex)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)    delegate()
                {
                    Wpf.Library.Util.StopWait();
                });

                BaseUtil.LogException(ex, false);
            }
        }

        /// <summary>
        /// Sends one plain-text email with the voucher number in the subject and body, through
        /// BaseLibrary.EmailHelper.
        /// </summary>
        private void EnviarEmail(string email, string attachment, string id)
        {
            Email e = new Email();
            e.FriendlyFrom = Cadenas.Obtener(-458484725);
            e.AddressesTo = email;
            e.PlainMessage = "Envío de comprobante Nro. " + id + Environment.NewLine + Environment.NewLine + Cadenas.Obtener(-458484725) + Environment.NewLine + Cadenas.Obtener(-458484651);
            e.Subject = Cadenas.Obtener(-458484806) + id;
            // Creating the Attachment from a path opens the file, so a missing file throws here,
            // before anything is sent.
            e.Attachment = new Attachment(attachment);

            BaseLibrary.EmailHelper.SendEmailPlain(e);
        }

        /// <summary>
        /// Uploads the named file to an address formed by a fixed prefix plus the file's name,
        /// using stored credentials. The argument is typed as object and converted with ToString.
        /// </summary>
        private void SubirArchivo(object filename)
        {
            using (WebClient client = new WebClient())
            {
                client.Credentials = new NetworkCredential(Cadenas.Obtener(-458484846), Cadenas.Obtener(-458484751));
                client.UploadFile(Cadenas.Obtener(-458484767) + Path.GetFileName(filename.ToString()), Cadenas.Obtener(-458484789), filename.ToString());
            }
        }

        /// <summary>
        /// Null or empty input gives an empty string. Otherwise the text is trimmed and three
        /// separator strings are removed.
        /// </summary>
        private string LimpiarCuit(string sent)
        {
            if (string.IsNullOrEmpty(sent))
            {
                return string.Empty;
            }

            sent = sent.Trim().Replace(Cadenas.Obtener(-458473230), string.Empty).Replace(Cadenas.Obtener(-458484149), string.Empty).Replace(Cadenas.Obtener(-458471295), string.Empty);

            return sent;
        }

        /// <summary>
        /// Requests a CAE for one invoice and stores the CAE and its expiry on it. Failures are
        /// returned as an error ResultadoOperacion instead of being thrown.
        /// </summary>
        private ResultadoOperacion SolicitarCae(FacturaVO factura)
        {
            // A missing network is only logged; the request still goes ahead and fails inside the
            // try.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                BaseUtil.LogText(Cadenas.Obtener(-458460014), true);
            }

            // The CUIT and point of sale are read through the Dispatcher, because this runs on the
            // invoicing worker thread.
            if (string.IsNullOrEmpty(this.ObtenerCuit()) || string.IsNullOrEmpty(this.ObtenerPuntoVenta()))
            {
                Wpf.Library.Util.ShowWarning(Cadenas.Obtener(-458457480), Cadenas.Obtener(-458459934));
                return new ResultadoOperacion(true, Cadenas.Obtener(-458459934), new ApplicationException(Cadenas.Obtener(-458459934)));
            }

            try
            {
                AFIPFE afip = new AFIPFE();
                // The CUIT has a separator removed before long.Parse. The three dates come from
                // the pickers through the UI thread.
                FECAEDetResponse response = afip.AFIP_Solicitar_CAE(PedidoToken.FEToken(), PedidoToken.FESign(), long.Parse(this.ObtenerCuit().Replace(Cadenas.Obtener(-458473230), string.Empty)), int.Parse(this.ObtenerPuntoVenta()), factura, 2, this.ObtenerFechaDesde(), this.ObtenerFechaHasta(), this.ObtenerFechaVencimiento());
 
                // A null response leaves the CAE empty, so the caller neither prints the invoice
                // nor advances the number, even though a success result is returned.
                if (response != null)
                {
                    factura.CAE = response.CAE;
                    factura.CAEVto = response.CAEFchVto;
                }
            }
            catch (Exception exAfip)
            {
                return new ResultadoOperacion(true, exAfip.Message, exAfip);
            }

            return new ResultadoOperacion(Cadenas.Obtener(-458460118));
        }

        /// <summary>
        /// Each Obtener helper reads one control synchronously through Dispatcher.Invoke, so the
        /// worker thread can use its value. WPF controls may only be accessed from their own
        /// thread.
        /// </summary>
        private DateTime? ObtenerFechaDesde()
        {
            DateTime? date = null;
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)    delegate()
            {
                date = this.dpFechaDesde.SelectedDate;
            });

            return date;
        }

        private DateTime? ObtenerFechaHasta()
        {
            DateTime? date = null;
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)    delegate()
            {
                date = this.dpFechaHasta.SelectedDate;
            });

            return date;
        }

        private DateTime? ObtenerFechaVencimiento()
        {
            DateTime? Now = null;
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)    delegate()
            {
                Now = this.dpFechaVencimiento.SelectedDate;
            });

            return Now;
        }

        private string ObtenerDescripcion()
        {
            string descripcion = null;
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)    delegate()
            {
                descripcion = this.txtDescripcion.Text;
            });

            return descripcion;
        }

        private string ObtenerCuit()
        {
            string cuit = null;
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)    delegate()
            {
                cuit = this.txtCuit.Text;
            });

            return cuit;
        }

        private string ObtenerPuntoVenta()
        {
            string puntoVenta = null;
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)    delegate()
            {
                puntoVenta = this.txtPuntoVenta.Text;
            });

            return puntoVenta;
        }

        private bool ObtenerSeleccionada()
        {
            bool seleccionada = false;
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)    delegate()
            {
                // IsChecked.Value throws if the check box is in the indeterminate (null) state.
                seleccionada = this.chkSeleccionar.IsChecked.Value;
            });

            return seleccionada;
        }

        /// <summary>
        /// Must run on the UI thread; Facturar_DoWork invokes it through the Dispatcher.
        /// </summary>
        private void RefrescarGrilla()
        {
            // Setting ItemsSource to null first makes the grid rebind to the new sorted copy, and
            // the rows are shown in the same order as the invoicing loop.
            this.grdFacturas.ItemsSource = null;
            this.grdFacturas.ItemsSource = this.lista.OrderByDescending(f => f.seleccionada).ThenBy(f => f.estado).ThenByDescending(f => f.total).ThenBy(f => f.Cliente.razonSocial).ToList();

            Wpf.Library.Util.StopWait();
        }
    }
}
