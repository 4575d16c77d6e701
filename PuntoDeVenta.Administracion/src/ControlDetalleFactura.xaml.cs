/*
 * Displays the lines and totals of a sale invoice or a purchase invoice in a popup. For sale
 * invoices, the user can open the invoice PDF, mail it to the customer, open the F5 layout, or
 * force-cancel the invoice. The sale-invoice constructor fills the totals and chooses which panels
 * and buttons to show from the invoice origin and configuration. It may also fetch the
 * electronic-invoice record that holds the CAE. Printing and mailing both build the same export
 * path, generate the PDF when it is missing, and check again. Cancelling may queue the action for
 * publishing to the master database and then raises DebeCerrar.
 */
using System;
using System.Diagnostics;
using System.Net.Mail;
using System.Windows;
using System.Windows.Controls;

using ElleVex.Entities;
using System.IO;
using BaseLibrary;
using ElleVex.Entities.ValueObjects;
using static ElleVex.Modelo.Cache;
using ElleVex.Modelo;
using System.Collections.Generic;

using Wpf.Library;

namespace PuntoDeVenta
{
	public partial class ControlDetalleFactura : UserControl, IPopupChild, IPopupChildClose
	{
		/// <summary>
		/// Sale invoice shown by this control; assigned at the end of the sale-invoice constructor
		/// and read by the button handlers to build paths, print, mail and cancel.
		/// </summary>
		private Factura factura;
		/// <summary>
		/// Null until fetched, either in the constructor under the AFIP controller setting or
		/// before mailing. Its CAE and CAE due date are passed to PDF generation when the CAE is
		/// non-empty.
		/// </summary>
		private FacturaVO facturaVO; //CAE (Factura electrónica)
		/// <summary>
		/// Raised with true after a forced cancellation so the hosting popup can close.
		/// </summary>
		public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

		public ControlDetalleFactura(Factura factura)
		{
			try
			{
				this.InitializeComponent();

				// Grid rows combine the invoice detail lines with its discounts, as returned by
				// the entity.
				this.detailGrid.ItemsSource = factura.ObtenerDetallesYDescuentos();

                this.ivaText.Text = factura.importeIva.Value.ToString(Constantes.FORMATO_IMPORTE_STD);
                // The 10.5% VAT amount is optional; when it has no value its text is left
                // unchanged.
                if (factura.importeIva105.HasValue)
                {
                    this.iva105Text.Text = factura.importeIva105.Value.ToString(Constantes.FORMATO_IMPORTE_STD);
                }
                this.subtotalText.Text = factura.subtotal.ToString(Constantes.FORMATO_IMPORTE_STD);
                this.discountText.Text = factura.TotalDescuentos.ToString(Constantes.FORMATO_IMPORTE_STD);
                this.totalText.Text = factura.total.ToString(Constantes.FORMATO_IMPORTE_STD);

                // Loads the related invoice type when it is not yet loaded, since its code is part
                // of the PDF file name used by the print and mail handlers.
                if (factura.TipoFactura == null)
                {
                    factura.TipoFacturaReference.Load();
                }

                // Origin checks lower-case the value, so "ECommerce" and "ecommerce" match alike.
                // E-commerce invoices show the origin panel and never the electronic-invoice
                // panel.
                if (!String.IsNullOrEmpty(factura.origen) && factura.origen.ToLower() == "ecommerce")
                {
                    originPanel.Visibility = Visibility.Visible;
                }
                else if ((!String.IsNullOrEmpty(factura.origen) && factura.origen.ToLower() == "recupero-cae") || (!String.IsNullOrEmpty(Cache.Configuraciones.FacturaElectronica)
                        && Cache.Configuraciones.FacturaElectronica.ToLower() == Constantes.CONTROLADOR_FACTURAELECTRONICA_AFIP) )
                {
                    // The CAE record is fetched only under the AFIP controller setting; a
                    // "recupero-cae" invoice without that setting shows the panel while facturaVO
                    // stays null.
                    if (!String.IsNullOrEmpty(Cache.Configuraciones.FacturaElectronica)
                        && Cache.Configuraciones.FacturaElectronica.ToLower() == Constantes.CONTROLADOR_FACTURAELECTRONICA_AFIP)
                    {
                        this.facturaVO = OrquestadorFacturacion.ObtenerFacturaElectronicaExistente(factura.id);
                    }

                    electronicInvoicePanel.Visibility = Visibility.Visible;
                }

                // Cancelling is offered only when configuration allows it and the invoice did not
                // come from e-commerce; an empty origin counts as not e-commerce.
                if (Cache.Configuraciones.PermiteAnularFactura && (String.IsNullOrEmpty(factura.origen) || factura.origen.ToLower() != "ecommerce"))
                {
                    this.cancelInvoiceButton.Visibility = Visibility.Visible;
                }

                // Stored last, so the handlers see it only when the setup above completed.
                this.factura = factura;
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

        /// <summary>
        /// Purchase-invoice variant: binds the purchase lines, hides the VAT, 10.5% VAT, subtotal
        /// and discount labels, and fills only the total.
        /// </summary>
        public ControlDetalleFactura(FacturaCompra factura)
        {
            try
            {
                this.InitializeComponent();

                this.detailGrid.ItemsSource = factura.Compra;

                this.ivaLabel.Visibility = Visibility.Collapsed;
                this.iva105Label.Visibility = Visibility.Collapsed;
                this.subtotalLabel.Visibility = Visibility.Collapsed;
                this.discountLabel.Visibility = Visibility.Collapsed;

                this.totalText.Text = factura.total.Value.ToString(Constantes.FORMATO_IMPORTE_STD);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

		private void btnImprimirFactura_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The path is the parent of the application base folder, then the export folder,
				// then a name formatted from the invoice type code and number.
				string rutaArchivoPdf = System.IO.Path.Combine(BaseUtil.GetBasePath().Parent.FullName, Constantes.CARPETA_EXPORTACION, String.Format(Constantes.FORMATO_NOMBRE_ARCHIVO_EXPORTACION_FACTURA, this.factura.TipoFactura.codigo, this.factura.numero));

				// An existing PDF is reused as is; generation happens only when the file is
				// missing.
				if (File.Exists(rutaArchivoPdf))
				{
					AbrirArchivoPDF(rutaArchivoPdf);
				}
				else
				{
					String cae = null; String caevto = null;
					// CAE and its due date are passed only when the electronic record exists with
					// a non-empty CAE; otherwise both stay null.
					if (this.facturaVO != null && !String.IsNullOrEmpty(this.facturaVO.CAE))
					{
						cae = this.facturaVO.CAE;
						caevto = this.facturaVO.CAEVto;
					}

					ImpresionHelper.ImprimirFacturaTelerik(this.factura, cae, caevto);

					// Generation is expected to write the file at the same path; if it still does
					// not exist, the user gets a warning with the invoice number.
					if (File.Exists(rutaArchivoPdf))
					{
						AbrirArchivoPDF(rutaArchivoPdf);
					}
					else
					{
						Wpf.Library.Util.ShowWarning("Atención", "No se generó el archivo PDF en carpeta: bin\\pdfs correspondiente al comprobante nro: "+factura.numero);
					}
				}
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private static void AbrirArchivoPDF(String rutaArchivo)
		{
			Process process = new Process();
			// The path is wrapped in quotes so that a path with spaces reaches explorer as one
			// argument; explorer then opens the file with its associated viewer.
			process.StartInfo = new ProcessStartInfo() { FileName = "explorer", Arguments = "\"" + rutaArchivo + "\"" };
			process.Start();
		}

		private void btnEnviarPorMail_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				string rutaArchivoPdf = System.IO.Path.Combine(BaseUtil.GetBasePath().Parent.FullName, Constantes.CARPETA_EXPORTACION, String.Format(Constantes.FORMATO_NOMBRE_ARCHIVO_EXPORTACION_FACTURA, this.factura.TipoFactura.codigo, this.factura.numero));

                // Mailing needs both the PDF and a customer id. When either is missing, the PDF is
                // regenerated and both conditions are checked again; if one still fails, the
                // missing-PDF warning is shown.
                if (File.Exists(rutaArchivoPdf) && factura.idCliente.HasValue)
				{
					EnviarMailFacturaPDF(rutaArchivoPdf);
				}
				else
				{

					String cae = null; String caevto = null;
					if (this.facturaVO != null && !String.IsNullOrEmpty(this.facturaVO.CAE))
					{
						cae = this.facturaVO.CAE;
						caevto = this.facturaVO.CAEVto;
					}

					ImpresionHelper.ImprimirFacturaTelerik(this.factura, cae, caevto);

					if (File.Exists(rutaArchivoPdf) && factura.idCliente.HasValue)
					{
						EnviarMailFacturaPDF(rutaArchivoPdf);
					}
					else
					{
						Wpf.Library.Util.ShowWarning("Atención", "No se generó el archivo PDF en carpeta: bin\\pdfs correspondiente al comprobante nro: " + factura.numero);
					}
				}
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void EnviarMailFacturaPDF(string rutaArchivoPdf)
		{
            // Looks up the customer by the invoice's customer id; the mail goes to that customer's
            // stored address.
            string email = new OrquestadorClientes().ObtenerCliente(factura.idCliente.Value).Valores.email;

            // An invalid address stops here with a warning that shows the address, before any
            // confirmation or sending.
            if (!EmailHelper.IsValidEmail(email))
            {
				Wpf.Library.Util.ShowWarningTopMost("Atención", "La dirección de correo del cliente no es válida.\n Compruebe la misma: " + email);
				return;
            }

			bool resultado = Wpf.Library.Util.ShowQuestionTopMost("Atención", String.Format("Confirme que se va a enviar el mail a: {0} ", email), null);
			if (resultado)
			{
                // The electronic record must exist before the next step, which writes the store
                // texts into it, and before the message is built from it.
                if (this.facturaVO == null)
                {
                    this.facturaVO = OrquestadorFacturacion.ObtenerFacturaElectronicaExistente(factura.id);
                }

                //Cargar de nuevo en factura los datos del comercio desde archivo
                this.ActualizarTextoAdicionalNombreComercio();

				String texto = String.Empty;
				// Optional extra body text is read from a file in the CC folder; when the file is
				// absent the text stays empty.
				if (File.Exists(BaseUtil.ArchivoCarpetaCC(Constantes.DIRECTORIO_TEXTO_AUTOMATIC_MAIL)))
				{
					using (StreamReader sr = File.OpenText(BaseUtil.ArchivoCarpetaCC(Constantes.DIRECTORIO_TEXTO_AUTOMATIC_MAIL)))
					{
						texto = sr.ReadToEnd();
					}
				}

				// The sender display name is the first store text. The body combines the invoice
				// number, the customer name (or the company name when the name is null), the seven
				// store texts and the extra text. The PDF is attached.
				EmailHelper.SendEmailPlain(new Email
				{
					FriendlyFrom = this.facturaVO.TextoAdicionalNombreComercio1,
					AddressesTo = email,
					PlainMessage = EmailHelper.ObtenerTextoFacturaEmail(facturaVO.numero, facturaVO.Cliente.nombre ?? facturaVO.Cliente.razonSocial,
						this.facturaVO.TextoAdicionalNombreComercio1, this.facturaVO.TextoAdicionalNombreComercio2, this.facturaVO.TextoAdicionalNombreComercio3, this.facturaVO.TextoAdicionalNombreComercio4,
						this.facturaVO.TextoAdicionalNombreComercio5, this.facturaVO.TextoAdicionalNombreComercio6, this.facturaVO.TextoAdicionalNombreComercio7, texto, string.Empty),
					Subject = "Mail automático - Nro Factura: " + this.facturaVO.numero,
					Attachment = new Attachment(rutaArchivoPdf)
				});

				// Addresses containing these provider domains get an extra advisory about mail
				// setup after sending.
				if (email.Contains("hotmail") || email.Contains("live.com.ar") || email.Contains("outlook.com"))
				{
					Wpf.Library.Util.ShowWarningTopMost("Atención", "Recomendamos seguir los pasos del autoriespuesta indicados en DESCARGAS de nuestra página web https://www.proveedor-sistemas.example para el correcto envío y recepción de comprobantes a casillas de correo electrónico tipo Gmail, Hotmail y similares.");
				}
			}
		}

        /// <summary>
        /// Reads the store-description file line by line. When the file has any lines, copies the
        /// first seven, in order, into the seven TextoAdicionalNombreComercio fields of facturaVO,
        /// overwriting their values. An empty file leaves the fields unchanged.
        /// </summary>
        private void ActualizarTextoAdicionalNombreComercio()
        {
            List<String> lDatos = new List<String>();
            using (StreamReader sr = File.OpenText(BaseUtil.ArchivoCarpetaCC("DatosTextoAdicionalNombreOAsunto.txt")))
            {
                String nextLine;
                while ((nextLine = sr.ReadLine()) != null)
                {
                    lDatos.Add(nextLine);
                }
            }

            if (lDatos.Count > 0)
            {
                this.facturaVO.TextoAdicionalNombreComercio1 = lDatos[0];
                this.facturaVO.TextoAdicionalNombreComercio2 = lDatos[1];
                this.facturaVO.TextoAdicionalNombreComercio3 = lDatos[2];
                this.facturaVO.TextoAdicionalNombreComercio4 = lDatos[3];
                this.facturaVO.TextoAdicionalNombreComercio5 = lDatos[4];
                this.facturaVO.TextoAdicionalNombreComercio6 = lDatos[5];
                this.facturaVO.TextoAdicionalNombreComercio7 = lDatos[6];
            }
        }

		private void btnEditarFacturaC_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Uses the F5 file-name format, so this PDF is separate from the one the print and
				// mail buttons use. When it is missing, ImpresionHelper produces the F5 layout
				// instead of a file being opened.
				string rutaArchivoPdf = System.IO.Path.Combine(BaseUtil.GetBasePath().Parent.FullName, Constantes.CARPETA_EXPORTACION, String.Format(Constantes.FORMATO_NOMBRE_ARCHIVO_EXPORTACION_FACTURA_F5, this.factura.TipoFactura.codigo, this.factura.numero));

				if (File.Exists(rutaArchivoPdf))
				{
					this.factura.TipoFacturaReference.Load();
					Process process = new Process();
					process.StartInfo = new ProcessStartInfo() { FileName = "explorer", Arguments = "\"" + rutaArchivoPdf + "\"" };
					process.Start();
				}
				else
				{
					ImpresionHelper.ImprimirFacturaF5Telerik(this.factura, false);
				}
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void btnAnularFacturaForzada_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The user must confirm; the message points to a separate tool for publishing the
				// queued actions.
				bool isAnulada = Wpf.Library.Util.ShowQuestion("Atención", "Confirme que quiere anular la factura? Luego utilice respveloz.exe para publicar la(s) acción(es)", null);
				if (isAnulada)
				{
					// Forced cancellation returns the text of the action taken, which is handed on
					// for possible publishing between branches.
					var res = new OrquestadorFacturacion().AnularFacturaForce(this.factura.id);

					EvaluarPublicarComprobante(res, this.factura.id);

                    // The close request is raised after cancelling, whether or not anything was
                    // published.
                    if (DebeCerrar != null)
                    {
                        DebeCerrar(this, new GenericEventArgs<bool>(true));
                    }
				}
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		/// <summary>
		/// Publishes only when branches are enabled, the action text is non-empty, extended
		/// security is off, and the branch in use differs from this installation's branch number.
		/// The text is appended to a pending file named from the invoice id, so repeated
		/// cancellations of one invoice accumulate in that file. A modal popup then sends it.
		/// </summary>
		private void EvaluarPublicarComprobante(string textoAccion, int idFactura)
		{
			try
			{
				if (ElleVex.Modelo.Sucursales.Habilitado && !String.IsNullOrEmpty(textoAccion) && !Cache.Configuraciones.UsaSeguridadExtendida && Cache.Configuraciones.SucursalEnUso != Cache.Configuraciones.nroSucursal)
				{
					string archivoPendiente = string.Format(Constantes.FORMATO_EXPORTACION_RESPALDO_VENTA_NODO, idFactura);
					File.AppendAllText(archivoPendiente, textoAccion);

					ControlPublicarCambiosSucursales ventana = new ControlPublicarCambiosSucursales(archivoPendiente);
					Window popup = Util.CrearPopup("Enviando cambios a la base de datos maestra", 420, 400, ventana);
					popup.ShowDialog();
				}
			}
			catch (Exception ex)
			{
				// Errors are handled here, so a publishing failure does not stop the caller from
				// raising DebeCerrar.
				Util.HandleException(ex);
			}
		}
	}
}
