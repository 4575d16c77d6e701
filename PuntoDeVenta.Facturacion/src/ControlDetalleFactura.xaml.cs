/*
 * Shows the detail of a sale invoice, a purchase invoice or a delivery note in a popup. For sale
 * invoices it also offers printing, previewing, emailing and cancelling shopping invoices. Only
 * the Factura constructor stores the invoice and builds _FacturaAfip, and the click handlers read
 * both fields, so the handlers depend on a control built through that constructor. Each print or
 * email handler first looks for the PDF in the PDF folder beside the base path. If the file is
 * missing, it asks ImpresionHelper to generate it, then checks the file again before opening or
 * sending it. Closing is signalled to the host through the DebeCerrar event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Wpf.Library;
using ElleVex.Entities;
using ElleVex.Modelo;
using static ElleVex.Modelo.Cache;
using ElleVex.Modelo.Entities.ValueObjects;
using BaseLibrary;
using System.Diagnostics;
using System.IO;
using ElleVex.Entities.ValueObjects;

namespace PuntoDeVenta {
    public partial class ControlDetalleFactura : UserControl, IPopupChild, IPopupChildClose {
        /// <summary>
        /// Sale invoice set by the Factura constructor; the handlers read its number, type, client
        /// and amounts from here.
        /// </summary>
        private Factura _Factura;
        /// <summary>
        /// Holds the number, client, CAE data and the seven additional text lines used for printing
        /// and email. It is filled in the Factura constructor and by TextoAdicionalDIDISTA.
        /// </summary>
        private FacturaVO _FacturaAfip;

        public ControlDetalleFactura(Factura factura) {
            try {
                this.InitializeComponent();
                this.txtNumero.Text = "Factura N°:" + factura.numero;
                // Grid rows combine the invoice's details and discounts, as returned by
                // ObtenerDetallesYDescuentos.
                this.DataGridProductos.ItemsSource = factura.ObtenerDetallesYDescuentos();
                // importeIva is only shown when it has a value, like importeIva105 below.
                if (factura.importeIva.HasValue) {
                    this.txtIVA21.Text = factura.importeIva.Value.ToString("N2");
                }
                if (factura.importeIva105.HasValue) {
                    this.txtIVA105.Text = factura.importeIva105.Value.ToString("N2");
                }
                this.txtsubtotal.Text = factura.subtotal.ToString("N2");
                this.txtDescuentos.Text = factura.TotalDescuentos.ToString("N2");
                this.txtTotal.Text = factura.total.ToString("N2");
                // Loading the type reference here makes sure TipoFactura.codigo is available when
                // the handlers build PDF file names from it.
                if (factura.TipoFactura == null)
                {
                    factura.TipoFacturaReference.Load();
                }
                if (_FacturaAfip == null)
                {
                    _FacturaAfip = new FacturaVO();
                }
                this._Factura = factura;
                this._FacturaAfip.numero = factura.numero;
                if (factura.idCliente.HasValue)
                {
                    // The client's values are kept so the email button can be shown below and
                    // EnviarEmailFactura can use the client's name.
                    this._FacturaAfip.Cliente = new OrquestadorClientes().ObtenerCliente(factura.idCliente.Value).Valores;
                }

                // The origin is compared without regard to case. "krypton" invoices get the
                // shopping buttons. The cancel button appears only when Configuraciones.Shoppings
                // is on, and the email button only when the client has a non-empty email.
                if (!string.IsNullOrEmpty(factura.origen) && factura.origen.ToLower() == "krypton")
                {
                    this.ButtonsShoppingStackPanel.Visibility = Visibility.Visible;
                    if (Configuraciones.Shoppings)
                    {
                        this.buttonAnular.Visibility = Visibility.Visible;
                    }
                    if (this._FacturaAfip.Cliente != null && !string.IsNullOrEmpty(this._FacturaAfip.Cliente.email))
                    {
                        this.buttonEnviarEmail.Visibility = Visibility.Visible;
                    }
                }
                else if ((!string.IsNullOrEmpty(factura.origen) && factura.origen.ToLower() == "afip") || (!string.IsNullOrEmpty(Configuraciones.FacturaElectronica) && Configuraciones.FacturaElectronica.ToLower() == "true"))
                {
                    // The AFIP panel appears for origin "afip" or when FacturaElectronica is the
                    // text "true" in any case. Only the latter replaces _FacturaAfip with the
                    // stored electronic invoice, so numero, Cliente and CAE then come from
                    // whatever that call returns.
                    if ((!string.IsNullOrEmpty(Configuraciones.FacturaElectronica) && Configuraciones.FacturaElectronica.ToLower() == "true"))
                    {
                        this._FacturaAfip = OrquestadorFacturacion.ObtenerFacturaElectronicaExistente(factura.id);
                    }
                    this.ButtonsAFIPStackPanel.Visibility = Visibility.Visible;
                }
            } catch (Exception ex) {
                // Any failure while filling the view goes to Util.HandleException instead of
                // propagating, so the caller still gets a possibly partly filled control.
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Purchase invoices show only the purchase lines and total, with the IVA, subtotal and
        /// discount labels hidden; _Factura stays null in this case.
        /// </summary>
        public ControlDetalleFactura(FacturaCompra factura) {
            try {
                this.InitializeComponent();
                this.DataGridProductos.ItemsSource = factura.Compra;
                this.txtivalabel1.Visibility = System.Windows.Visibility.Hidden;
                this.txtivalabel2.Visibility = System.Windows.Visibility.Hidden;
                this.txtsubtotallabel.Visibility = System.Windows.Visibility.Hidden;
                this.txtDescuentoslabel.Visibility = System.Windows.Visibility.Hidden;
                this.txtTotal.Text = factura.total.Value.ToString("N2");
            } catch (Exception ex) {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Delivery notes show only their detail lines; every amount label, including the total, is
        /// hidden.
        /// </summary>
        public ControlDetalleFactura(Remito remito) {
            try
            {
                this.InitializeComponent();
                this.DataGridProductos.ItemsSource = remito.RemitoDetalle;
                this.txtivalabel1.Visibility = System.Windows.Visibility.Hidden;
                this.txtivalabel2.Visibility = System.Windows.Visibility.Hidden;
                this.txtsubtotallabel.Visibility = System.Windows.Visibility.Hidden;
                this.txtDescuentoslabel.Visibility = System.Windows.Visibility.Hidden;
                this.txtTotallabel.Visibility = System.Windows.Visibility.Hidden;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Backing delegate for DebeCerrar; it is raised with true after a shopping cancellation so
        /// the host popup can close.
        /// </summary>
        private EventHandler<GenericEventArgs<bool>> _DebeCerrar;
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar {
            add { _DebeCerrar += value; }
            remove { _DebeCerrar -= value; }
        }

        //Imprimir la Factura
        private void OnShowFacturaClick(object sender, RoutedEventArgs e) {
            try {
                // The path is the base path's parent, then CarpetaPDF, then FacturaN formatted
                // with the type code and number. An existing file is opened without being
                // regenerated.
                string arch = Path.Combine(BaseUtil.GetBasePath().Parent.FullName, ConstantesCC.CarpetaPDF, string.Format(ConstantesCC.FacturaN, this._Factura.TipoFactura.codigo, this._Factura.numero));
                if (File.Exists(arch))
                {
                    showFactura(arch);
                    return;
                }
                string cae = null;
                string caeVto = null;
                // The CAE and its expiry are passed only when the AFIP invoice has a CAE;
                // otherwise both stay null for the printer.
                if (this._FacturaAfip != null && !string.IsNullOrEmpty(this._FacturaAfip.CAE))
                {
                    cae = this._FacturaAfip.CAE;
                    caeVto = this._FacturaAfip.CAEVto;
                }
                ImpresionHelper.ImprimirFacturaTelerik(this._Factura, cae, caeVto);

                // The second existence check confirms that ImprimirFacturaTelerik wrote the
                // expected file; if it did not, a warning names the invoice number.
                if (File.Exists(arch))
                {
                    showFactura(arch);
                }
                else
                {
                    Util.ShowWarning("No se pudo generar el archivo pdf", "Problemas para generar la factura N°:" + this._Factura.numero);
                }
            } catch (Exception ex) {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Opens the PDF by starting the reader executable at a fixed install path, with the file
        /// path as its only argument. If that executable is absent, Start throws and the calling
        /// handler's catch reports it.
        /// </summary>
        private static void showFactura(string arch)
        {
            Process process = new Process();
            process.StartInfo.FileName = "C:\\Program Files (x86)\\Adobe\\Acrobat Reader DC\\Reader\\AcroRd32.exe";
            process.StartInfo.Arguments = arch;
            process.Start();
        }

        //Enviar por email la factura electronica
        private void OnShowFacturaTicketClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // This is the same file name as in OnShowFacturaClick, so a PDF printed earlier is
                // reused. Sending also requires a client, because EnviarEmailFactura looks the
                // client up by idCliente.
                string arch = Path.Combine(BaseUtil.GetBasePath().Parent.FullName, ConstantesCC.CarpetaPDF, string.Format(ConstantesCC.FacturaN, this._Factura.TipoFactura.codigo, this._Factura.numero));

                if (File.Exists(arch) && this._Factura.idCliente.HasValue)
                {
                    this.EnviarEmailFactura(arch);
                    return;
                }
                string cae = null;
                string caeVto = null;
                if (this._FacturaAfip != null && !string.IsNullOrEmpty(this._FacturaAfip.CAE))
                {
                    cae = this._FacturaAfip.CAE;
                    caeVto = this._FacturaAfip.CAEVto;
                }

                ImpresionHelper.ImprimirFacturaTelerik(this._Factura, cae, caeVto);

                if (File.Exists(arch) && this._Factura.idCliente.HasValue)
                {
                    this.EnviarEmailFactura(arch);
                }
                else
                {
                    Util.ShowWarning("No se pudo generar el archivo pdf", "Problemas para generar la factura N°:" + this._Factura.numero);
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Email path for shopping invoices. It uses the FacturaF5N name, built from the number
        /// only, and when that file is missing it generates it with ImprimirFacturaF5Telerik,
        /// passing true, before trying again.
        /// </summary>
        private void OnEmailClick(object sender, RoutedEventArgs e) {
            try {
                //obtengo la factura pdf
                string arch = Path.Combine(BaseUtil.GetBasePath().Parent.FullName, ConstantesCC.CarpetaPDF, string.Format(ConstantesCC.FacturaF5N, this._Factura.numero));
                if (File.Exists(arch) && this._Factura.idCliente.HasValue) {
                   this.EnviarEmailFactura(arch);
                   return;
                }
                ImpresionHelper.ImprimirFacturaF5Telerik(this._Factura, true);
                if (File.Exists(arch) && this._Factura.idCliente.HasValue) {
                   this.EnviarEmailFactura(arch);
                } else {
                    Util.ShowWarning("No se pudo generar el archivo pdf", "Problemas para generar la factura N°:" + this._Factura.numero);
                }

            } catch (Exception ex) {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Re-reads the client's email through OrquestadorClientes, stops with a warning when
        /// EmailHelper.IsValidEmail rejects it, and sends only after the user confirms. The sender
        /// name and body come from _FacturaAfip, which TextoAdicionalDIDISTA refreshes first.
        /// </summary>
        private void EnviarEmailFactura(string arch)
        {
            var emailCliente = new OrquestadorClientes().ObtenerCliente(this._Factura.idCliente.Value).Valores.email;
            if (!EmailHelper.IsValidEmail(emailCliente)) {
                Util.ShowWarningTopMost("No se pudo generar el archivo pdf", "No se pudo verificar el Email del Cliente, por favor actualicelo: " + emailCliente);
                return;
            }

            if (Util.ShowQuestionTopMost("No se pudo generar el archivo pdf", string.Format(@"Desea enviar la factura por email a: {0}
Si el Email es incorrecto cancele la operación", emailCliente), null)) {

                //si tiene texto adicional incluido idista (antes del envío)
                this.TextoAdicionalDIDISTA();
                // The signature defaults to empty and is read whole from the CC folder file only
                // when that file exists.
                string firma = string.Empty;
                if (File.Exists(BaseLibrary.BaseUtil.ArchivoCarpetaCC(ConstantesCC.NombreArchivoFirmaEmail)))
                {
                    using (StreamReader reader = File.OpenText(BaseLibrary.BaseUtil.ArchivoCarpetaCC(ConstantesCC.NombreArchivoFirmaEmail)))
                    {
                        //lee todas las lineas del archivo
                        firma = reader.ReadToEnd();
                    }
                }
                // The sender display name is the first additional text line. The body uses the
                // client's nombre, or razonSocial when nombre is null, plus the seven business
                // lines and the signature, and the PDF is attached.
                EmailHelper.SendEmailPlain(new BaseLibrary.Email() {
                    FriendlyFrom = this._FacturaAfip.TextoAdicionalNombreComercio1,
                    AddressesTo = emailCliente,
                    PlainMessage = EmailHelper.ObtenerTextoFacturaEmail(this._FacturaAfip.numero, this._FacturaAfip.Cliente.nombre ?? this._FacturaAfip.Cliente.razonSocial, this._FacturaAfip.TextoAdicionalNombreComercio1, this._FacturaAfip.TextoAdicionalNombreComercio2, this._FacturaAfip.TextoAdicionalNombreComercio3, this._FacturaAfip.TextoAdicionalNombreComercio4, this._FacturaAfip.TextoAdicionalNombreComercio5, this._FacturaAfip.TextoAdicionalNombreComercio6, this._FacturaAfip.TextoAdicionalNombreComercio7, firma, string.Empty),
                    Subject = "Factura N°:" + this._FacturaAfip.numero,
                    Attachment = new System.Net.Mail.Attachment(arch)
                });
				
				// After sending, addresses containing these webmail names get an extra notice
				// suggesting other ways to deliver the invoice.
				if (emailCliente.Contains("hotmail") || emailCliente.Contains("yahoo") || emailCliente.Contains("gmail"))
				{
					Util.ShowWarningTopMost("No se pudo generar el archivo pdf", "Si el Email de envio NO llega al Cliente, deberá optar por entregar via mail, Imprimir Factural o Guardar en disco.");
				}
            }
        }

        /// <summary>
        /// Copies the first seven lines of the Didista file into TextoAdicionalNombreComercio1 to
        /// 7. A missing file only shows a warning and leaves the fields unchanged, and an empty
        /// file changes nothing. A file with one to six lines throws at the first absent index; the
        /// catch logs it and keeps the lines already copied.
        /// </summary>
        private void TextoAdicionalDIDISTA()
        {
            if (!File.Exists(BaseLibrary.BaseUtil.ArchivoCarpetaCC(ConstantesCC.NombreArchivoDidista)))
            {
                Util.ShowWarningTopMost("Emisión Factura", ConstantesCC.NombreArchivoDidista + " no existe en la carpeta Drive:\\ElleVexMysql. Contactese con soporte");
                return;
            }
            var info = new List<string>();
            try
            {
                using (StreamReader reader = File.OpenText(BaseLibrary.BaseUtil.ArchivoCarpetaCC(ConstantesCC.NombreArchivoDidista)))
                {
                    //lee todas las lineas del archivo
                    string line = reader.ReadLine();
                    while (line != null)
                    {
                        info.Add(line);
                        line = reader.ReadLine();
                    }
                }
                if (info.Count > 0)
                {
                    this._FacturaAfip.TextoAdicionalNombreComercio1 = info[0];
                    this._FacturaAfip.TextoAdicionalNombreComercio2 = info[1];
                    this._FacturaAfip.TextoAdicionalNombreComercio3 = info[2];
                    this._FacturaAfip.TextoAdicionalNombreComercio4 = info[3];
                    this._FacturaAfip.TextoAdicionalNombreComercio5 = info[4];
                    this._FacturaAfip.TextoAdicionalNombreComercio6 = info[5];
                    this._FacturaAfip.TextoAdicionalNombreComercio7 = info[6];
                }

            }
            catch (Exception ex)
            {
                // Read and indexing errors are only logged, so sending continues with whatever
                // text lines _FacturaAfip already holds.
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// The preview uses the FacturaVistaPrevia file name. An existing file is opened; otherwise
        /// ImprimirFacturaF5Telerik is called with false, and nothing is opened here.
        /// </summary>
        private void PrevisualizarFactura_Click(object sender, RoutedEventArgs e) {
            try
            {
                //obtengo la factura pdf
                string arch = Path.Combine(BaseUtil.GetBasePath().Parent.FullName, ConstantesCC.CarpetaPDF, string.Format(ConstantesCC.FacturaVistaPrevia, this._Factura.TipoFactura.codigo, this._Factura.numero));
                if (File.Exists(arch))
                {
                    showFactura(arch);
                }
                else
                {
                    ImpresionHelper.ImprimirFacturaF5Telerik(this._Factura, false);
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Removes the perception from a shopping invoice and optionally rewrites its total.
        /// Nothing happens unless the user confirms the first question; after that, DebeCerrar is
        /// raised whether or not the total was corrected.
        /// </summary>
        private void OnCancelarShoppinClick(object sender, RoutedEventArgs e) {
            try {
                List<FacturaPercepcionVO> lPerc = new List<FacturaPercepcionVO>();
                // A failure while fetching perceptions is swallowed, leaving the empty list, so
                // totalPercep becomes zero.
                try {
                    lPerc = new OrquestadorPercepciones().ObtenerPercepcionesFacturaVenta(this._Factura.id).ToList();
                }
                catch { }
                var totalPercep = lPerc.Count > 0 ? lPerc.Sum(x => x.monto) : decimal.Zero;
                var totalIVA = this._Factura.importeIva.Value;
                // The net taxed amount is the total minus IVA minus perceptions; for example,
                // total 130, IVA 21 and perceptions 9 give 100.
                var totalNetoGravado = this._Factura.total - totalIVA - totalPercep;

                var orq = new OrquestadorFacturacion();
                if (Util.ShowQuestion("Desea eliminar solo la Percepción?", "Eliminar Solo Percepción", null))
                {
                    orq.AnularFacturaShopping(this._Factura.numero, this._Factura.TipoFactura, this._Factura.fecha, totalNetoGravado, totalIVA, totalPercep, this._Factura.Pago.ToList(), null, false);
                    Util.ShowInfo("Percepción Anulada", "Se anuló la percepción en esta factura de Shopping");
                    if (Util.ShowQuestion("Corregir Monto Factura", "Desea corregir el monto de la factura actual con el que indica el Shopping? ", null))
                    {
                        var frm = new InputWindow("Importe Total", "Importe Total", this._Factura.total.ToString(BaseUtil.FormatoImporte), false);
                        if (frm.ShowDialog().Value)
                        {
                            // The entered text is parsed by Util.ParseIntelligent. Only a result
                            // above zero is saved; anything else shows a warning and leaves the
                            // invoice untouched.
                            var newMontoFactura = Util.ParseIntelligent(frm.GetInputField());
                            if (newMontoFactura > decimal.Zero)
                            {
                                this._Factura.total = newMontoFactura;
                                // The subtotal assumes 21%: a total of 121 gives subtotal 100 and
                                // importeIva 21. For the debit-note code the subtotal is then
                                // reset to the total, 121, while importeIva keeps 21.
                                this._Factura.subtotal = newMontoFactura / 1.21M;
                                this._Factura.importeIva = this._Factura.total - this._Factura.subtotal;
                                //esto es en caso de la nota de debito
                                if (this._Factura.TipoFactura.codigo == ConstantesCC.CodigoNotasDebito)
                                {
                                    this._Factura.subtotal = this._Factura.total;
                                }
                                // Entity changes are saved before GuardarDatosShopping receives
                                // the corrected invoice together with its perceptions.
                                GlobalEntities.SaveChanges();
                                orq.GuardarDatosShopping(this._Factura, lPerc, true);
                                Util.ShowInfo("Corregir Monto Factura", "El monto de la factura se actualizó correctamente");
                            }
                            else
                            {
                                Util.ShowWarning("Importe Total", "Monto incorrecto");
                            }
                        }
                    }
                    // Raised with true so the hosting popup closes; skipped when nothing has
                    // subscribed.
                    if (_DebeCerrar != null)
                        _DebeCerrar(this, new GenericEventArgs<bool>(true));
                }
            }
        	catch (Exception ex) {
                Util.HandleException(ex);
            }
        }
    }
}
