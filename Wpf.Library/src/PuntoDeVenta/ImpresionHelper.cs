/*
 * Builds and prints sales documents and product labels, and saves PDF copies of the documents. The
 * sales entry points copy their domain objects (quotes, invoices, deposits, exchange tickets) into
 * a FacturaVO and pass it to ImprimirReporteTelerik. That method picks a report layout or the
 * plain-text ticket, fills captions and parameters, rounds totals, prints the copies and hands the
 * report to GuardarPDF, which writes the PDF and may offer to email it. Delivery notes and
 * receipts have their own report routines that also end in GuardarPDF. Label printing is
 * dispatched by ImprimirVarias to a SATO, Brother, Zebra or report-based printer path. Static
 * fields carry shared state: resultado keeps the last PDF path, and facturaPrint and _maxChars
 * pass the text ticket from ImprimirGenericText to its page handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Drawing.Printing;
using Telerik.Reporting;
using System.Windows.Forms;
using System.Diagnostics;
using ElleVex.Entities.ValueObjects;
using static ElleVex.Modelo.Cache;
using ElleVex.Modelo;
using Wpf.Library;
using ElleVex.Entities;
using System.Configuration;
using BaseLibrary;
using Telerik.Reporting.Drawing;
using ElleVex.Modelo.Entities;
using SATOPrinting;
using ReportProcessor = Telerik.Reporting.Processing.ReportProcessor;
using TextBox = Telerik.Reporting.TextBox;
using PictureBox = Telerik.Reporting.PictureBox;
using PageSettings = Telerik.Reporting.Drawing.PageSettings;
using Report = Telerik.Reporting.Report;
namespace PuntoDeVenta
{
	/// <summary>
	/// Every member is static, so the three static fields below are shared by every caller in the
	/// process, including calls made on other threads.
	/// </summary>
	public class ImpresionHelper
	{
		/// <summary>
		/// Set from GuardarPDF's return value by ImprimirReporteTelerik, the object overload of
		/// ImprimirRemitoTelerik and ImprimirReciboTelerik. ImprimirReciboPagoTelerik does not
		/// store it. It stays empty when rendering or writing the PDF fails before the file exists.
		/// </summary>
		public static string resultado = string.Empty;
		/// <summary>
		/// Legend added when a type A document goes to a client whose fiscal condition contains
		/// "monotributista". Depending on the path it ends up in the FE comandera footer box,
		/// appended to Vendedor on the page layout, or appended to the comandera "leyenda"
		/// parameter.
		/// </summary>
		const string _textoFCAMonotributista = "El crédito fiscal discriminado en el presente comprobante, sólo podrá ser computado a efectos del Régimen de Sostenimiento e Inclusión Fiscal para Pequeños Contribuyentes de la Ley Nº 27.618";
        // Factura que se imprime en modo texto
        public static FacturaVO facturaPrint;
        /// <summary>
        /// Character width of the text ticket. It starts at 33, and each time info_comandera.txt is
        /// printed it is set to the length of that file's first line. The new value stays for every
        /// later ticket in the process.
        /// </summary>
        private static int _maxChars = 33;

        /// <summary>
        /// Prints the aligned invoice layout with captions only, at the configured invoice margins.
        /// codigoComprobante is passed to MostrarItemsReporte as the letter, so VAT captions appear
        /// only when it contains A or M. Afterwards the value boxes in the header, detail and
        /// totals sections are emptied, so no document data is printed.
        /// </summary>
        public static void ImprimirReporteTelerikPrueba(string codigoComprobante, string descripcionTipoComprobante)
        {
            try
            {
                Report reporte = new ReporteFacturaAlineada();
                ReportProcessor reportProcessor = new ReportProcessor();
                PrinterSettings currentP = new PrinterSettings();
                currentP.Copies = 1;

                // The four values are used in the order left, right, top, bottom, both for the
                // printer margins here and for the report page margins in pixels below. The array
                // must have at least four entries.
                int[] m = Configuraciones.MargenesFactura;
                int margen = 30;
                // If facturaMargen is missing or not an integer, TryParse leaves margen at 0.
                int.TryParse(ConfigurationManager.AppSettings["facturaMargen"], out margen);
                currentP.DefaultPageSettings.Margins = new Margins(m[0], m[1], m[2], m[3]);
                // The number is empty and tipoPresupuestoA is false, so the letter alone decides
                // whether the VAT rows keep their captions or lose their borders.
                MostrarItemsReporte(reporte, codigoComprobante, descripcionTipoComprobante, "", false, "");
                (((reporte.Items[0].Items["textBox10"]) as TextBox)).Value = "";
                (((reporte.Items[0].Items["textBox11"]) as TextBox)).Value = "";

                (((reporte.Items[2].Items[0].Items["textBox4"]) as TextBox)).Value = "";
                (((reporte.Items[2].Items[0].Items["textBox5"]) as TextBox)).Value = "";
                (((reporte.Items[2].Items[0].Items["textBox6"]) as TextBox)).Value = "";
                (((reporte.Items[2].Items[0].Items["textBox28"]) as TextBox)).Value = "";
                (((reporte.Items[2].Items[0].Items["textBox26"]) as TextBox)).Value = "";

                (((reporte.Items[1].Items["textBox33"]) as TextBox)).Value = "";
                (((reporte.Items[1].Items["textBox34"]) as TextBox)).Value = "";
                (((reporte.Items[1].Items["textBox29"]) as TextBox)).Value = "";
                (((reporte.Items[1].Items["textBox32"]) as TextBox)).Value = "";
                (((reporte.Items[1].Items["textBox40"]) as TextBox)).Value = "";
                (((reporte.Items[1].Items["textBox39"]) as TextBox)).Value = "";

                // Wraps the report instance so ReportProcessor can print it. The same wrapper
                // pattern is used by every printing method in this class.
                InstanceReportSource instanceReportSource = new InstanceReportSource();
                instanceReportSource.ReportDocument = reporte;

                // A new PageSettings replaces the layout's own page settings before the margins
                // are written to it. Without this, the layout's designed margins would apply.
                instanceReportSource.ReportDocument.PageSettings = new PageSettings();
                //// MARGENES 
                instanceReportSource.ReportDocument.PageSettings.Margins = new MarginsU(new Unit(m[0], UnitType.Pixel),
                    new Unit(m[1], UnitType.Pixel),
                    new Unit(m[2], UnitType.Pixel),
                    new Unit(m[3], UnitType.Pixel));

                // currentP has no printer name set, so the job goes to the system default printer
                // with one copy.
                reportProcessor.PrintReport(instanceReportSource, currentP);
            }
            catch (Exception ex)
            {
                // Any exception raised while filling or printing, including a box name that is not
                // found in the layout, reaches the user as this single message with the cause
                // attached.
                Util.HandleException(new ApplicationException("No se ha podido imprimir la factura.", ex));
            }
        }

        /// <summary>
        /// Sets the fixed captions of the delivery-note layouts: the letter box gets a solid
        /// border, and the heading, number, date, client, VAT, phone and CUIT captions are filled.
        /// The detail table is taken as the first item of section 1, whereas the invoice layout
        /// keeps it in section 2. No box is null-checked, so every named box must exist in both
        /// delivery-note layouts.
        /// </summary>
        private static void MostrarItemsReporteRemito(Report reporte, string letra, string tipoComprobante, string numero)
        {
            (((reporte.Items[0].Items["textBox7"]) as TextBox)).Value = letra;
            (((reporte.Items[0].Items["textBox8"]) as TextBox)).Value = tipoComprobante;
            (reporte.Items[0].Items["textBox7"] as TextBox).Style.BorderStyle.Default = BorderType.Solid;
            (((reporte.Items[0].Items["textBox11"]) as TextBox)).Value = numero;
            (((reporte.Items[0].Items["textBox9"]) as TextBox)).Value = "NRO.";
            (((reporte.Items[0].Items["textBox12"]) as TextBox)).Value = "FECHA";

            (((reporte.Items[0].Items["textBox21"]) as TextBox)).Value = "Cliente:";
            (((reporte.Items[0].Items["textBox22"]) as TextBox)).Value = "Dirección:";
            (((reporte.Items[0].Items["textBox23"]) as TextBox)).Value = "IVA:";

            (((reporte.Items[0].Items["textBox13"]) as TextBox)).Value = "Teléfono";
            (((reporte.Items[0].Items["textBox14"]) as TextBox)).Value = "CUIT";

            (((reporte.Items[1].Items[0].Items["textBox1"]) as TextBox)).Value = "CANTIDAD";
            (((reporte.Items[1].Items[0].Items["textBox2"]) as TextBox)).Value = "DESCRIPCIÓN";
        }

        /// <summary>
        /// Writes the captions of the aligned page layout and decides whether the VAT breakdown
        /// shows. The breakdown captions are set for a letter containing A or M, or for an A-type
        /// quote. Otherwise the eight VAT boxes lose their borders and four of them are emptied, so
        /// a B, C or X document shows only subtotal and total. The condition of sale is appended to
        /// its caption; the default empty value prints just "Cond. venta: ".
        /// </summary>
        private static void MostrarItemsReporte(Report reporte, string letra, string tipoComprobante, string numero, bool tipoPresupuestoA = false, string condicionVenta = "")
        {
            (((reporte.Items[0].Items["textBox7"]) as TextBox)).Value = letra;
            (((reporte.Items[0].Items["textBox8"]) as TextBox)).Value = tipoComprobante;
            (reporte.Items[0].Items["textBox7"] as TextBox).Style.BorderStyle.Default = BorderType.Solid;
            (((reporte.Items[0].Items["textBox11"]) as TextBox)).Value = numero;
            (((reporte.Items[0].Items["textBox9"]) as TextBox)).Value = "NRO.";
            (((reporte.Items[0].Items["textBox12"]) as TextBox)).Value = "FECHA";

            (((reporte.Items[0].Items["textBox21"]) as TextBox)).Value = "Cliente:";
            (((reporte.Items[0].Items["textBox22"]) as TextBox)).Value = "Dirección:";
            (((reporte.Items[0].Items["textBox23"]) as TextBox)).Value = "IVA:";
            (((reporte.Items[0].Items["textBox15"]) as TextBox)).Value = "Cond. venta: " + condicionVenta;

            (((reporte.Items[0].Items["textBox13"]) as TextBox)).Value = "Teléfono";
            (((reporte.Items[0].Items["textBox14"]) as TextBox)).Value = "CUIT";

            (((reporte.Items[1].Items["textBox30"]) as TextBox)).Value = "Subtotal:";
            (((reporte.Items[1].Items["textBox31"]) as TextBox)).Value = "Total:";
            // Example: letter "X" with tipoPresupuestoA true still gets the 21% and 10.5%
            // captions, as an A-type quote does. Letter "B" with the flag false skips this block.
            if ((letra.Contains("A") || letra.Contains("M")) | tipoPresupuestoA)
            {
                (((reporte.Items[1].Items["textBox35"]) as TextBox)).Value = "Subtotal IVA 21%:";
                (((reporte.Items[1].Items["textBox36"]) as TextBox)).Value = "IVA 21%:";
                (((reporte.Items[1].Items["textBox37"]) as TextBox)).Value = "IVA 10,5%:";
                (((reporte.Items[1].Items["textBox38"]) as TextBox)).Value = "Subtotal IVA 10,5%:";
            }

            // The "as" cast gives null when the cell is missing, so a layout without the
            // detail-table column captions skips this block instead of failing.
            if (((reporte.Items[2].Items[0].Items["textBox1"]) as TextBox) != null)
            {
                (((reporte.Items[2].Items[0].Items["textBox1"]) as TextBox)).Value = "CANTIDAD";
                (((reporte.Items[2].Items[0].Items["textBox2"]) as TextBox)).Value = "DESCRIPCIÓN";
            }
            // A delivery note has no price columns, so the price, VAT and amount column titles
            // keep whatever the layout already holds.
            if (tipoComprobante != "REMITO")
            {
                if (((reporte.Items[2].Items[0].Items["textBox3"]) as TextBox) != null)
                {
                    (((reporte.Items[2].Items[0].Items["textBox3"]) as TextBox)).Value = "PRECIO UNIT.";
                    (((reporte.Items[2].Items[0].Items["textBox27"]) as TextBox)).Value = "IVA";
                    (((reporte.Items[2].Items[0].Items["textBox25"]) as TextBox)).Value = "IMPORTE";
                }
            }

            // This is the exact negation of the earlier condition, so each call either sets the
            // VAT captions or hides those boxes, never both.
            if (!letra.Contains("A") & !letra.Contains("M") & !tipoPresupuestoA)
            {
                (((reporte.Items[1].Items["textBox35"]) as TextBox)).Style.BorderStyle.Default = BorderType.None;
                (((reporte.Items[1].Items["textBox36"]) as TextBox)).Style.BorderStyle.Default = BorderType.None;
                (((reporte.Items[1].Items["textBox37"]) as TextBox)).Style.BorderStyle.Default = BorderType.None;
                (((reporte.Items[1].Items["textBox38"]) as TextBox)).Style.BorderStyle.Default = BorderType.None;
                (((reporte.Items[1].Items["textBox33"]) as TextBox)).Style.BorderStyle.Default = BorderType.None;
                (((reporte.Items[1].Items["textBox34"]) as TextBox)).Style.BorderStyle.Default = BorderType.None;
                (((reporte.Items[1].Items["textBox40"]) as TextBox)).Style.BorderStyle.Default = BorderType.None;
                (((reporte.Items[1].Items["textBox39"]) as TextBox)).Style.BorderStyle.Default = BorderType.None;

                (((reporte.Items[1].Items["textBox33"]) as TextBox)).Value = "";
                (((reporte.Items[1].Items["textBox34"]) as TextBox)).Value = "";
                (((reporte.Items[1].Items["textBox40"]) as TextBox)).Value = "";
                (((reporte.Items[1].Items["textBox39"]) as TextBox)).Value = "";

                // The VAT column title and its matching cell are emptied only when the table has
                // them. This keeps the detail rows free of a VAT column for non-A documents.
                if (((reporte.Items[2].Items[0].Items["textBox27"]) as TextBox) != null)
                {
                    (((reporte.Items[2].Items[0].Items["textBox27"]) as TextBox)).Value = "";
                    (((reporte.Items[2].Items[0].Items["textBox28"]) as TextBox)).Value = "";
                }



            }

            // With the aligned-invoice setting on, textBox53 in the totals section is emptied
            // whenever the layout contains it.
            if (ElleVex.Modelo.Cache.Configuraciones.FacturaAlineada)
            {
                if (((reporte.Items[1].Items["textBox53"]) as TextBox) != null)
                {
                    (((reporte.Items[1].Items["textBox53"]) as TextBox)).Value = "";
                }
            }



        }

        /// <summary>
        /// Same caption logic as MostrarItemsReporte, but for the electronic comandera layout,
        /// where the header is section 1 and the totals are section 2. Nothing is null-checked, so
        /// every named box must exist in that layout. A missing box throws into the caller's catch.
        /// </summary>
        private static void MostrarItemsReporteComanderaFE(Report reporte, string letra, string tipoComprobante, string numero, string condicionVenta, bool tipoPresupuestoA = false)
        {
            (((reporte.Items[1].Items["textBox7"]) as TextBox)).Value = letra;
            (((reporte.Items[1].Items["textBox8"]) as TextBox)).Value = tipoComprobante;
            (reporte.Items[1].Items["textBox7"] as TextBox).Style.BorderStyle.Default = BorderType.Solid;
            (((reporte.Items[1].Items["textBox44"]) as TextBox)).Value = numero;
            (((reporte.Items[1].Items["textBox27"]) as TextBox)).Value = "NRO.";
            (((reporte.Items[1].Items["textBox4"]) as TextBox)).Value = "FECHA";

            (((reporte.Items[1].Items["textBox21"]) as TextBox)).Value = "Cliente:";
            (((reporte.Items[1].Items["textBox22"]) as TextBox)).Value = "Dirección:";
            (((reporte.Items[1].Items["textBox23"]) as TextBox)).Value = "IVA:";
            (((reporte.Items[1].Items["textBox29"]) as TextBox)).Value = "Condición de venta: " + condicionVenta;

            (((reporte.Items[1].Items["textBox33"]) as TextBox)).Value = "Teléfono";
            (((reporte.Items[1].Items["textBox30"]) as TextBox)).Value = "CUIT";

            (((reporte.Items[2].Items["textBox20"]) as TextBox)).Value = "Subtotal:";
            (((reporte.Items[2].Items["textBox31"]) as TextBox)).Value = "Total:";
            // The same A, M or A-type-quote rule as the page layout decides whether the 21% and
            // 10.5% rows get captions.
            if ((letra.Contains("A") || letra.Contains("M")) | tipoPresupuestoA)
            {
                (((reporte.Items[2].Items["textBox35"]) as TextBox)).Value = "Subtotal IVA 21%:";
                (((reporte.Items[2].Items["textBox36"]) as TextBox)).Value = "IVA 21%:";
                (((reporte.Items[2].Items["textBox37"]) as TextBox)).Value = "IVA 10,5%:";
                (((reporte.Items[2].Items["textBox38"]) as TextBox)).Value = "Subtotal IVA 10,5%:";
            }

            (((reporte.Items[1].Items["textBox3"]) as TextBox)).Value = "CANT";
            (((reporte.Items[1].Items["textBox6"]) as TextBox)).Value = "DESCRIPCIÓN";

            // For delivery notes, the price, VAT and amount headers keep the layout's values.
            if (tipoComprobante != "REMITO")
            {
                (((reporte.Items[1].Items["textBox16"]) as TextBox)).Value = "PRECIO";
                (((reporte.Items[1].Items["textBox9"]) as TextBox)).Value = "IVA";
                (((reporte.Items[1].Items["textBox11"]) as TextBox)).Value = "IMPORTE";
            }

            // For every other letter, the VAT rows lose their borders and their value boxes are
            // emptied, so only subtotal and total remain on the ticket.
            if (!letra.Contains("A") & !letra.Contains("M") & !tipoPresupuestoA)
            {
                (((reporte.Items[2].Items["textBox35"]) as TextBox)).Style.BorderStyle.Default = BorderType.None;
                (((reporte.Items[2].Items["textBox36"]) as TextBox)).Style.BorderStyle.Default = BorderType.None;
                (((reporte.Items[2].Items["textBox37"]) as TextBox)).Style.BorderStyle.Default = BorderType.None;
                (((reporte.Items[2].Items["textBox38"]) as TextBox)).Style.BorderStyle.Default = BorderType.None;
                (((reporte.Items[2].Items["textBox19"]) as TextBox)).Style.BorderStyle.Default = BorderType.None;
                (((reporte.Items[2].Items["textBox34"]) as TextBox)).Style.BorderStyle.Default = BorderType.None;
                (((reporte.Items[2].Items["textBox40"]) as TextBox)).Style.BorderStyle.Default = BorderType.None;
                (((reporte.Items[2].Items["textBox39"]) as TextBox)).Style.BorderStyle.Default = BorderType.None;

                (((reporte.Items[2].Items["textBox19"]) as TextBox)).Value = "";
                (((reporte.Items[2].Items["textBox34"]) as TextBox)).Value = "";
                (((reporte.Items[2].Items["textBox40"]) as TextBox)).Value = "";
                (((reporte.Items[2].Items["textBox39"]) as TextBox)).Value = "";
            }
        }

		/// <summary>
		/// Central routine for every report-based sales document. It loads configuration if needed,
		/// reads the shop header lines and diverts to the text ticket when that is configured. It
		/// then settles the copy count, adjusts detail lines, chooses the layout, sets QR, CAE,
		/// logo, printer, margins and captions, rounds the lines and VAT subtotals, binds the data,
		/// prints each copy, saves the PDF and removes the locality added to the client address. It
		/// changes the FacturaVO it receives, for example CAE, CAEVto, Vendedor and descriptions.
		/// The object parameter matches the ParameterizedThreadStart signature, and the argument
		/// must be a FacturaVO or the cast throws into the outer catch.
		/// </summary>
		[STAThread]
        public static void ImprimirReporteTelerik(Object f)
        {
			try
			{
				FacturaVO factura = (FacturaVO)f;
				// When the configuration cache is still empty it is loaded here, because every
				// later decision in this method reads Configuraciones.
				if (ElleVex.Modelo.Cache.Configuraciones == null) ElleVex.Modelo.Cache.CargarConfiguraciones(true, false);
                // The setting is held as a string. Only a case-insensitive "true" turns electronic
                // invoicing on, and a null setting counts as off.
                bool facturaElectronica = ElleVex.Modelo.Cache.Configuraciones.FacturaElectronica != null && ElleVex.Modelo.Cache.Configuraciones.FacturaElectronica.ToLower() == "true";
                #region Info facturacion
                // The shop header lines are read before the text-ticket branch. The text ticket
                // prints them from the same FacturaVO properties.
                if (File.Exists(BaseUtil.ArchivoCarpetaCC("info_factura.txt")))
				{
					try
					{
						List<string> infoFactura = new List<string>();
						using (StreamReader sr = File.OpenText(BaseUtil.ArchivoCarpetaCC("info_factura.txt")))
						{
							string linea = sr.ReadLine();
							while (linea != null)
							{
								infoFactura.Add(linea);
								linea = sr.ReadLine();
							}
							// info_factura.txt needs at least seven lines. With fewer, the
							// indexing throws, the catch logs the error, and the lines read before
							// that point are kept.
							if (infoFactura.Count > 0)
							{
								factura.TextoAdicionalNombreComercio1 = infoFactura[0];
								factura.TextoAdicionalNombreComercio2 = infoFactura[1];
								factura.TextoAdicionalNombreComercio3 = infoFactura[2];
								factura.TextoAdicionalNombreComercio4 = infoFactura[3];
								factura.TextoAdicionalNombreComercio5 = infoFactura[4];
								factura.TextoAdicionalNombreComercio6 = infoFactura[5];
								factura.TextoAdicionalNombreComercio7 = infoFactura[6];
							}
						}//using
						
					}
					catch (Exception e2)
					{

						// A read failure is only logged. Printing continues with whatever header
						// lines were set before the failure.
						BaseUtil.LogException(e2);
					}
					
				}

                #endregion Info facturacion

                // A text-only comandera skips the report pipeline entirely, so no PDF is saved for
                // that document.
                if (EsComanderaSoloTexto(factura))
                {
                    ImprimirGenericText(factura);
                    return;
                }

				// Decides whether the report goes to the comandera layouts. The text-only
				// comandera has already returned above, so it never reaches this point.
				bool comandera = EsComandera(factura);
				int copias = 1;
				// Configured copies are used unless F5 prints are limited to a single copy. On the
				// comandera the configured copies always apply.
				if (!string.IsNullOrEmpty(Configuraciones.facturaCopias) && ((!Configuraciones.F5unaSolaCopia || !factura.ImpresionF5) || comandera))
					copias = int.Parse(Configuraciones.facturaCopias);

                // Detail lines are changed in place before the layout is chosen, so the caller's
                // detail objects keep the new prices and descriptions.
                foreach (FacturaDetalleVO r in factura.Detalles)
                {
                    // Chequeo si alguno tiene solo la seña establecida
                    if(r.precioSenia > 0) 
                    {
                        // For a responsible-type invoice the deposit price is multiplied by 1.21
                        // before SetPrecio: a deposit of 100 is passed as 121. Other invoices pass
                        // 100 unchanged. The line total is then rebuilt from the price SetPrecio
                        // stores times the quantity.
                        r.SetPrecio(factura.EsFacturaResponsable() ? r.precioSenia * new decimal(1.21) : r.precioSenia, r.iva);
                        r.total = r.precio * r.cantidad;
                    }
                    if (r.Producto != null)
                    {
                        // Showing only the code takes priority over code plus description. With
                        // product code "A12" and product description "Shirt", the first setting
                        // gives "A12" and the second gives "A12 Shirt". Both read the product's
                        // own description, not the line's.
                        if (Configuraciones.FacturaSoloCodigo)
                        {
                            r.descripcion = r.Producto.codigo;
                        }
                        else if (Configuraciones.ImprimirCodigoFacturas)
                        {
                            r.descripcion = r.Producto.codigo + " " + r.Producto.descripcion;
                        }
                    }
                }

                // Per-document copy settings for delivery notes, receipts, quotes and exchange
                // tickets override the general invoice copies.
                if (factura.DescripcionTipoComprobante == "REMITO" && !string.IsNullOrEmpty(Configuraciones.remitoCopias))
				{
					copias = int.Parse(Configuraciones.remitoCopias);
				} else if (factura.DescripcionTipoComprobante == "RECIBO" && !string.IsNullOrEmpty(Configuraciones.reciboCopias))
				{
					copias = int.Parse(Configuraciones.reciboCopias);
				} else if (factura.DescripcionTipoComprobante == "PRESUPUESTO" && !string.IsNullOrEmpty(Configuraciones.presupuestoCopias))
				{
					copias = int.Parse(Configuraciones.presupuestoCopias);
				} else if (factura.DescripcionTipoComprobante == "TICKET DE CAMBIO" && !string.IsNullOrEmpty(Configuraciones.ticketCambioCopias))
				{
					copias = int.Parse(Configuraciones.ticketCambioCopias);
				}

                // Invoice margins, in the order left, right, top, bottom. The page layout uses all
                // four, and the comandera uses only the left one.
                int[] m = Configuraciones.MargenesFactura;

				bool feComandera = Configuraciones.FEComandera;
				Report reporte;
				if (comandera)
				{
					// On the comandera the F5 copy count overrides all earlier copy counts
					// whenever F5 goes to the comandera.
					if (!string.IsNullOrEmpty(Configuraciones.copiasComanderaF5) && (Configuraciones.F5Comandera || Configuraciones.F5ComanderaSoloTexto))
						copias = int.Parse(Configuraciones.copiasComanderaF5);

                    // Layout priority: the 62 comandera whenever it is configured, then the
                    // electronic 80 layout when FE on comandera is enabled and the invoice has a
                    // CAE, and otherwise the standard comandera layout.
                    if (Configuraciones.Comandera62)
                        reporte = new ReporteFacturaComandera62();
                    else if (feComandera && !string.IsNullOrEmpty(factura.CAE))
                        reporte = new ReporteFacturaComanderaElec80();
                    else
                        reporte = new ReporteFacturaComandera();

					// When F5 prints on the comandera without prices, the amount header and the
					// amount cell of the detail row are hidden.
					if (factura.ImpresionF5 && Configuraciones.ComanderaF5SinPrecio)
					{
						reporte.Items[1].Items["textBox11"].Visible = false;
						reporte.Items[0].Items["textBox13"].Visible = false;
                    }

                    // In unit-price mode one header is blanked, the other becomes "P/U", and the
                    // row cell is bound through the report expression "=Fields.precio" to each
                    // detail's precio.
                    if (Configuraciones.ComanderaConPrecioUnitario)
                    {
                        (((reporte.Items[1].Items["textBox8"]) as TextBox)).Value = "";
                        (((reporte.Items[1].Items["textBox9"]) as TextBox)).Value = "P/U";
                        (((reporte.Items[0].Items["textBox14"]) as TextBox)).Value = "=Fields.precio";
                    }
                    else
                    {
                        // Without unit prices, the P/U header and cell are hidden only on the
                        // standard comandera layout. The electronic and 62 layouts keep that
                        // column.
                        if (!feComandera && !Configuraciones.Comandera62)
                        {
                            reporte.Items[1].Items["textBox9"].Visible = false;
                            reporte.Items[0].Items["textBox14"].Visible = false;
                        }
                    }

                    // Footer texts for the electronic comandera apply only to responsible-type
                    // invoices that have a CAE. The footer box is made visible before its text is
                    // chosen.
                    if (feComandera && factura.EsFacturaResponsable() && !string.IsNullOrEmpty(factura.CAE))
					{
						reporte.Items[2].Items["textBox57"].Visible = true;

						if (Configuraciones.IngresosBrutosVentas && factura.Percepciones.Count > 0)
						{
							// The total is the sum of all perception amounts rounded to 2
							// decimals, for example 10.004 and 5.003 give 15.01. The caption shows
							// only the first entry's percentage, even when entries with several
							// rates are present.
							factura.TotalPercepciones = Math.Round(factura.Percepciones.Sum(p => p.Value), 2);
							reporte.Items[2].Items["textBox55"].Visible = true;
							reporte.Items[2].Items["textBox56"].Visible = true;
							(((reporte.Items[2].Items["textBox55"]) as TextBox)).Value = "Percep.IIBB";
							(((reporte.Items[2].Items["textBox57"]) as TextBox)).Value = string.Format("Percepciones IIBB {0} %", Math.Round(factura.Percepciones.FirstOrDefault().Key.porcentaje, 2));

							// factura.Cliente and its CondicionFiscal must be set on this path,
							// because the description is read without a null check.
							if (factura.Cliente.CondicionFiscal.descripcion.ToLower().Contains("monotributista"))
							{
								(((reporte.Items[2].Items["textBox57"]) as TextBox)).Value += Environment.NewLine + _textoFCAMonotributista;
							}
						}
						else
						{
							// Without perceptions, the footer box holds only the monotributista
							// legend, and it stays as the layout has it for other clients.
							if (factura.Cliente.CondicionFiscal.descripcion.ToLower().Contains("monotributista"))
							{
								(((reporte.Items[2].Items["textBox57"]) as TextBox)).Value = _textoFCAMonotributista;
							}
						}
					}
				
				} else
				{
					// Electronic invoicing or the aligned setting adds address, perception and
					// seller adjustments. Both branches build the same aligned layout.
					if (Configuraciones.FacturaAlineada | facturaElectronica)
					{
						reporte = new ReporteFacturaAlineada();
						if (factura.Cliente != null && !string.IsNullOrEmpty(factura.Cliente.direccion) && !string.IsNullOrEmpty(factura.Cliente.localidad))
						{
							// The locality is stripped off first and then appended again. This
							// stops ", locality" from repeating if the same client goes through
							// here more than once.
							factura.Cliente.direccion = factura.Cliente.direccion.Replace(", " + factura.Cliente.localidad, "");
							factura.Cliente.direccion += ", " + factura.Cliente.localidad;
						}

						// Perceptions show on the page layout only for responsible-type invoices
						// when gross-income perception is on and at least one perception exists.
						// The total is rounded the same way as on the comandera.
						if (factura.EsFacturaResponsable() && Configuraciones.IngresosBrutosVentas && factura.Percepciones.Count > 0)
						{
							factura.TotalPercepciones = Math.Round(factura.Percepciones.Sum(p => p.Value), 2);
							reporte.Items[1].Items["textBox55"].Visible = true;
							reporte.Items[1].Items["textBox56"].Visible = true;
							reporte.Items[1].Items["textBox57"].Visible = true;
							(((reporte.Items[1].Items["textBox55"]) as TextBox)).Value = "Percep.IIBB";
							(((reporte.Items[1].Items["textBox57"]) as TextBox)).Value = string.Format("Percepciones IIBB {0} %", Math.Round(factura.Percepciones.FirstOrDefault().Key.porcentaje, 2));
						}

						// The prefix is written into the caller's object, so the bound seller
						// field prints as "Vendedor: name".
						if (!string.IsNullOrEmpty(factura.Vendedor))
							factura.Vendedor = "Vendedor: " + factura.Vendedor;
					}
					else
					{
						reporte = new ReporteFacturaAlineada();
					}
				}

				// The | binds tighter than &&, so a CAE is required in every case. The condition
				// is (electronic or PDF-only or FE on comandera) and a CAE is present.
				if ((facturaElectronica || factura.SoloPDF) | feComandera && !string.IsNullOrEmpty(factura.CAE))
				{
					try
					{
						System.Drawing.Image qr = null;
                        // When no QR is stored with the invoice, it is downloaded from a web
                        // service queried with the invoice number and CAE. A network failure jumps
                        // to the catch below and also skips the CAE and expiry text formatting
                        // that follows.
                        if (string.IsNullOrEmpty(factura.QRBase64SVG))
                        {
                            using (var client = new System.Net.WebClient())
                            using (var stream = new MemoryStream(client.DownloadData(string.Format("https://api.qrfactura.example/home/qrdesktop?nro={0}&cae={1}", factura.numero, factura.CAE))))
                            {
                                // A service call can succeed and still return an empty body. In
                                // that case no QR image is set and the document prints without it.
                                if (stream.Length > 0)  //un webservice puede devolver ok=false y un stream vacío
                                    qr = System.Drawing.Image.FromStream(stream);
                            }
                        }
                        else
                        {
                            // The stored text is base64-decoded and loaded with Image.FromStream,
                            // so it must hold an image format that System.Drawing can read.
                            qr = System.Drawing.Image.FromStream(new MemoryStream(System.Convert.FromBase64String(factura.QRBase64SVG)));
                        }

                        // The QR is copied into a new Bitmap and placed in section 2 on the
                        // electronic comandera layout and in section 1 on the page layout. With no
                        // image, the barcode box keeps its layout content.
                        if (qr != null)
                        {
							if (feComandera)
								(((reporte.Items[2].Items["barcode1"] as PictureBox)).Value) = new System.Drawing.Bitmap(qr);
							else
								(((reporte.Items[1].Items["barcode1"] as PictureBox)).Value) = new System.Drawing.Bitmap(qr);
						}

						// The CAE fields are rewritten in place as display text. Anything that
						// reads factura.CAE afterwards gets "CAE: ..." instead of the raw code.
						factura.CAE = "CAE: " + factura.CAE;
						// CAEVto must arrive as yyyyMMdd. For example "20240315" becomes
						// "15/03/2024". A shorter string throws, and the catch below logs it and
						// skips the rest of this block.
						string dia = factura.CAEVto.Substring(6, 2);
						string mes = factura.CAEVto.Substring(4, 2);
						string anio = factura.CAEVto.Substring(0, 4);
						factura.CAEVto = "Fecha vto.: " + string.Format("{0}/{1}/{2}", dia, mes, anio);
						// The code shown on the document is prefixed with "Cód. ". The FE
						// comandera later sets its "codigo" parameter again from the raw
						// CodComprobante.
						factura.CodigoFactura = "Cód. " + factura.CodComprobante;
					}
					catch (Exception exc) { BaseUtil.LogException(exc); }
				}

					// The logo is read from the shop folder. The electronic comandera keeps its
					// picture box in section 1, and other layouts use section 0 only when a
					// pictureBox1 exists there. A bad image file is logged and printing goes on
					// without the logo.
					if (File.Exists(BaseUtil.ArchivoCarpetaCC("logo.jpg")))
					{
						try
						{
							if (feComandera && !string.IsNullOrEmpty(factura.CAE))
							{
								(((reporte.Items[1].Items["pictureBox1"]) as PictureBox)).Value = System.Drawing.Image.FromFile(BaseUtil.ArchivoCarpetaCC("logo.jpg"));
							}
							else
							if (reporte.Items[0].Items["pictureBox1"] != null)
							{
								(((reporte.Items[0].Items["pictureBox1"]) as PictureBox)).Value = System.Drawing.Image.FromFile(BaseUtil.ArchivoCarpetaCC("logo.jpg"));
							}
						}
						catch (Exception e2)
						{
							BaseUtil.LogException(e2);
						}
						
					}
				ReportProcessor reportProcessor = new ReportProcessor();

				PrinterSettings currentP = new PrinterSettings();
				// Each copy is printed as a separate job by the loop further down so that each can
				// get its own label, so the driver copy count stays at 1.
				currentP.Copies = 1;
				int margen = 30;
				
				int.TryParse(ConfigurationManager.AppSettings["facturaMargen"], out margen);

				if (comandera)
				{
					// The comandera gets a fixed 60 bottom margin, and the other margins are left
					// at zero.
					currentP.DefaultPageSettings.Margins = new Margins(0, 0, 0, 60);

					// Without a configured comandera name, the job goes to the default printer.
					if (!string.IsNullOrEmpty(Configuraciones.nombreComandera))
					{
						currentP.PrinterName = Configuraciones.nombreComandera;
						BaseUtil.LogText("Comandera: " + (currentP.PrinterName ?? "default"));
					}
				} else
				{
					currentP.DefaultPageSettings.Margins = new Margins(m[0], m[1], m[2], m[3]);
				}
				// The client name is used only by the standard comandera "cliente" parameter. An
				// empty string stands for no client.
				string cliente = string.Empty;
				if (factura.Cliente != null)
                {
					cliente = factura.Cliente.razonSocial;
				}

				// Credit-note types are detected by "NC" in the code, and their heading overrides
				// the document description.
				if(factura.TipoFactura.codigo.Contains("NC"))
					factura.DescripcionTipoComprobante = "NOTA DE CRÉDITO";

				// The condition of sale is "Contado" unless at least one payment is current
				// account, in which case it is "Cta.Cte.". No payments at all leaves "Contado".
				string condVenta = "Contado";
				if (factura.Pagos != null && factura.Pagos.Any(p => p.IdTipoPago == (int)TipoPagoEnum.CtaCte))
					condVenta = "Cta.Cte.";

				if (!comandera)
				{
					// Captions are written through MostrarItemsReporte only for electronic, X, R,
					// PDF-only or F5 documents. Any other type that is not an A type only gets its
					// VAT values emptied in the else-if below.
					if (facturaElectronica || factura.TipoFactura.codigo == "X" || factura.TipoFactura.codigo == "R" || factura.SoloPDF || factura.ImpresionF5)
					{
						// F5 prints always show letter X. Otherwise the letter is the invoice type
						// code with "NC" removed, so "NCA" shows as "A".
						string tipod = factura.ImpresionF5 ? "X" : factura.TipoFactura.codigo.Replace("NC", "");
						// When invoice M is enabled, a type A invoice is printed as M and the M
						// withholding notice is added.
						if (Configuraciones.FacturaM && tipod == "A")
						{
							tipod = "M";
							(((reporte.Items[0].Items["textBox59"]) as TextBox)).Value = "LA OPERACION IGUAL O MAYOR A UN MIL PESOS ($ 1.000.-) ESTA SUJETA A RETENCION";
						}
						// PresupuestoA and the condition of sale travel with the letter, so an
						// A-type quote printed as X still shows the VAT captions.
						MostrarItemsReporte(reporte, tipod, factura.DescripcionTipoComprobante, factura.numero, factura.PresupuestoA, condVenta);
						if (factura.DescripcionTipoComprobante == "REMITO")
						{
							// A delivery note hides the totals section and the price columns, and
							// prefixes each description with the product code.
							reporte.Items[1].Visible = false;
							(((reporte.Items[2].Items[0].Items["textBox6"]) as TextBox)).Value = "";
							(((reporte.Items[2].Items[0].Items["textBox28"]) as TextBox)).Value = "";
							(((reporte.Items[2].Items[0].Items["textBox26"]) as TextBox)).Value = "";
							foreach (FacturaDetalleVO d in factura.Detalles)
							{
								// Every detail must have a Producto here. When
								// ImprimirCodigoFacturas is on, the description may already start
								// with the code from the earlier loop.
								d.descripcion = string.Format("{0} {1}", d.Producto.codigo, d.descripcion);
							}
						}

						// poner leyenda monotributista si corresponde
						if ((facturaElectronica || factura.SoloPDF) && tipod == "A" && !feComandera)
						{
							// The legend goes into the seller text because the page layout prints
							// Vendedor as a bound field. Cliente must not be null at this point.
							if (factura.Cliente.CondicionFiscal.descripcion.ToLower().Contains("monotributista"))
							{
								factura.Vendedor = factura.Vendedor + Environment.NewLine + _textoFCAMonotributista;
							}
						}
					} else if (!factura.TipoFactura.codigo.Contains("A"))
					{
						(((reporte.Items[1].Items["textBox33"]) as TextBox)).Value = "";
						(((reporte.Items[1].Items["textBox34"]) as TextBox)).Value = "";
						(((reporte.Items[1].Items["textBox40"]) as TextBox)).Value = "";
						(((reporte.Items[1].Items["textBox39"]) as TextBox)).Value = "";
						(((reporte.Items[2].Items[0].Items["textBox28"]) as TextBox)).Value = "";
					}

					// Leyenda de seguridad e higiene
					if (!string.IsNullOrEmpty(Configuraciones.seguridadEHigiene))
					{
						// The text is appended to whatever textBox59 already holds, so with
						// invoice M it follows the withholding notice directly.
						TextBox t = ((reporte.Items[0].Items["textBox59"]) as TextBox);
						t.Value += "Seguridad e Higiene Nro. " + Configuraciones.seguridadEHigiene;
					}
					// The item count and the observations below share textBox42. When both
					// settings are on, the observation text replaces the count.
					if (Configuraciones.ImprimirCantidadItemsFactura)
					{
						(((reporte.Items[2].Items["textBox42"]) as TextBox)).Visible = true;
						(((reporte.Items[2].Items["textBox42"]) as TextBox)).Value =
							"Items: " + factura.ObtenerCantidadItems().ToString();
					}
					if (Configuraciones.ObservacionesEnFactura)
					{
                        // Exchange tickets show the configured exchange text. Other documents show
                        // the client's web field, and only when a client is present.
                        if (factura.DescripcionTipoComprobante == "TICKET DE CAMBIO" && !string.IsNullOrEmpty(Configuraciones.ticketCambioTexto))
                        {
                            ((reporte.Items[2].Items["textBox42"]) as TextBox).Visible = true;
                            (((reporte.Items[2].Items["textBox42"]) as TextBox)).Value = Configuraciones.ticketCambioTexto;
                        }
                        else if (factura.Cliente != null)
						{
							((reporte.Items[2].Items["textBox42"]) as TextBox).Visible = true;
							(((reporte.Items[2].Items["textBox42"]) as TextBox)).Value = factura.Cliente.web;
						}
					}
				}
				else
				{
					// tipo stays empty unless the electronic comandera path sets it. Because of
					// that, the monotributista legend further down can only be added on that path.
					string tipo = string.Empty;
					if (feComandera && !string.IsNullOrEmpty(factura.CAE))
					{
						// Same letter rule as the page layout: F5 always gives X, otherwise "NC"
						// is removed from the type code, and with invoice M enabled an A becomes
						// M.
						tipo = factura.ImpresionF5 ? "X" : factura.TipoFactura.codigo.Replace("NC", "");
						if (Configuraciones.FacturaM && tipo == "A")
						{
							tipo = "M";
						}
						MostrarItemsReporteComanderaFE(reporte, tipo, factura.DescripcionTipoComprobante, factura.numero, condVenta, factura.PresupuestoA);
						// This value is replaced later by the raw CodComprobante before printing,
						// so that later value is the one the layout receives.
						reporte.ReportParameters["codigo"].Value = factura.CodigoFactura;
						reporte.ReportParameters["fecha"].Value = factura.FechaSinHora;
						reporte.ReportParameters["vendedor"].Value = factura.Vendedor ?? string.Empty;
						reporte.ReportParameters["com1"].Value = factura.TextoAdicionalNombreComercio1 ?? string.Empty;
						reporte.ReportParameters["com2"].Value = factura.TextoAdicionalNombreComercio2 ?? string.Empty;
						reporte.ReportParameters["com3"].Value = factura.TextoAdicionalNombreComercio3 ?? string.Empty;
						reporte.ReportParameters["com5"].Value = factura.TextoAdicionalNombreComercio5 ?? string.Empty;
						reporte.ReportParameters["com6"].Value = factura.TextoAdicionalNombreComercio6 ?? string.Empty;
						reporte.ReportParameters["com7"].Value = factura.TextoAdicionalNombreComercio7 ?? string.Empty;

						// With a client, the client's data fills the parameters, with empty
						// strings for a missing address or phone. Without a client the document is
						// addressed to "Consumidor final".
						if (factura.Cliente != null)
						{
							reporte.ReportParameters["razonSocial"].Value = factura.Cliente.razonSocial;
							reporte.ReportParameters["direccion"].Value = factura.Cliente.direccion ?? string.Empty;
							reporte.ReportParameters["condicionFiscal"].Value = factura.Cliente.CondicionFiscal.descripcion;
							reporte.ReportParameters["cuit"].Value = factura.Cliente.cuit;
							reporte.ReportParameters["telefono"].Value = factura.Cliente.telefono ?? string.Empty;
						} else
						{
							reporte.ReportParameters["razonSocial"].Value = "Consumidor final";
							reporte.ReportParameters["direccion"].Value = "";
							reporte.ReportParameters["condicionFiscal"].Value = "";
							reporte.ReportParameters["cuit"].Value = "";
							reporte.ReportParameters["telefono"].Value = "";
						}

						// At this point CAE and CAEVto already carry the "CAE: " and "Fecha vto.:
						// " prefixes added in the QR block, unless that block failed early.
						reporte.ReportParameters["CAE"].Value = factura.CAE;
						reporte.ReportParameters["CAEVto"].Value = factura.CAEVto;
					}

					// With the ticket setting on, every comandera document is headed "TICKET".
					// Otherwise it uses the document's own description.
					if (ElleVex.Modelo.Cache.Configuraciones.ComanderaComoTicket)
						reporte.ReportParameters["cambio"].Value = "TICKET";
					else
						reporte.ReportParameters["cambio"].Value = factura.DescripcionTipoComprobante;

					// Both texts are reset before the optional header and footer files are read,
					// so values left in the layout never print.
					reporte.ReportParameters["leyenda"].Value = string.Empty;
					reporte.ReportParameters["encabezado"].Value = string.Empty;

                    if (File.Exists(BaseUtil.ArchivoCarpetaCC("info_comandera.txt")))
                    {
                        List<string> infoComandera = new List<string>();
                        using (StreamReader sr = File.OpenText(BaseUtil.ArchivoCarpetaCC("info_comandera.txt")))
                        {
                            string linea = sr.ReadLine();
                            while (linea != null)
                            {
                                infoComandera.Add(linea);
                                linea = sr.ReadLine();
                            }
                        }
                        // The lines of the header file are joined with the platform newline into
                        // one parameter value. An empty file gives an empty header.
                        reporte.ReportParameters["encabezado"].Value = string.Join(Environment.NewLine, infoComandera);
                    }

                    // The "Pagos:" heading starts the legend whether or not payment lines follow
                    // it.
                    StringBuilder sbPagos = new StringBuilder("Pagos: " + Environment.NewLine);
					// Payment lines are listed only when codes are printed on invoices and the
					// document is not an exchange ticket.
					if (Configuraciones.ImprimirCodigoFacturas && factura.DescripcionTipoComprobante != "TICKET DE CAMBIO")
					{
						if (factura.Pagos != null && factura.Pagos.Count > 0)
						{
							foreach (PagoVO p in factura.Pagos)
							{
								// Each payment prints its amount in the current culture's currency
								// format, then the payment type, then the card name. A payment
								// with no type name prints "efectivo" in its place.
								sbPagos.AppendLine(string.Format("{0} {1} {2}", p.Importe.ToString("C2"), string.IsNullOrEmpty(p.TipoPagoNombre) ? "efectivo" : p.TipoPagoNombre, p.NombreTarjeta));
							}
						}
						else
						{
                            // With no recorded payments, the whole invoice total is listed as one
                            // cash payment.
                            sbPagos.AppendLine(string.Format("{0} {1}", factura.total.ToString("C2"), "efectivo"));
						}

						
					}

					// Payments are placed before any legend text, and later additions are appended
					// after them. The order matters because each step extends what is already
					// there.
					reporte.ReportParameters["leyenda"].Value = sbPagos.ToString() + reporte.ReportParameters["leyenda"].Value?.ToString();

                    // si es monotributo y sale con factura A en comandera ponemos la leyenda acá
                    if ((facturaElectronica || factura.SoloPDF) && tipo == "A" && factura.Cliente.CondicionFiscal.descripcion.ToLower().Contains("monotributista"))
                    {
                        // factura.Cliente must be set here, since its fiscal condition is read
                        // without a null check once the other two conditions hold.
                        reporte.ReportParameters["leyenda"].Value = reporte.ReportParameters["leyenda"].Value?.ToString() + Environment.NewLine + _textoFCAMonotributista;
                    }

                    if (factura.DescripcionTipoComprobante == "TICKET DE CAMBIO")
                    {
                        // Exchange tickets get the configured exchange text appended after the
                        // payments and any monotributista legend.
                        reporte.ReportParameters["leyenda"].Value = reporte.ReportParameters["leyenda"].Value?.ToString() + Environment.NewLine + Configuraciones.ticketCambioTexto;
                    }

                    
                    if (File.Exists(BaseUtil.ArchivoCarpetaCC("info_comandera_pie.txt")))
                    {
                        List<string> infoComandera = new List<string>();
                        using (StreamReader sr = File.OpenText(BaseUtil.ArchivoCarpetaCC("info_comandera_pie.txt")))
                        {
                            string linea = sr.ReadLine();
                            while (linea != null)
                            {
                                infoComandera.Add(linea);
                                linea = sr.ReadLine();
                            }
                        }
                        // The footer file lines go last, after a newline, so they always close the
                        // legend.
                        reporte.ReportParameters["leyenda"].Value = reporte.ReportParameters["leyenda"].Value?.ToString() + Environment.NewLine + string.Join(Environment.NewLine, infoComandera);
                    }

                    
                }

				

				// The detail list to bind is rebuilt by FacturaVO from its details and discounts.
				// The detail objects in this list get the display rounding below.
				List<FacturaDetalleVO> detallesFactura = new List<FacturaDetalleVO>();
				// Responsible-type invoices and delivery notes use the A breakdown of details and
				// discounts. All other documents use the B/C breakdown.
				if (factura.EsFacturaResponsable() || factura.EsRemitoResponsable())
					detallesFactura = factura.ObtenerDetallesYDescuentosA();
				else
					detallesFactura = factura.ObtenerDetallesYDescuentosBC();

				// Lines are rounded to 2 decimals only for display. precioSet holds the rounded
				// price.
				detallesFactura.ForEach(r =>
				{
					r.precioSet = Math.Round(r.precio, 2);
					r.total = Math.Round(r.total, 2);
				});

				// Calculamos subtotales por IVA, etc
				for (int i = 0; i < factura.IVAs.Length; i++)
				{
					// Each slot holds the N2 text of the subtotal for the matching rate in IVAs.
					// In an en-US culture 1234.5 becomes "1,234.50".
					factura.subtotalIVA[i] = factura.GetSubTotal(factura.IVAs[i]).ToString("N2");
				}

				// Totals use AwayFromZero rounding, so 10.005 becomes 10.01. The default banker's
				// rounding would give 10.00.
				factura.subtotal = Math.Round(factura.subtotal, 2, MidpointRounding.AwayFromZero);
				factura.total = Math.Round(factura.total, 2, MidpointRounding.AwayFromZero);

				// Redondeos y cosas de presentacion
				for (int i = 0; i < factura.IVAs.Length; i++)
					factura.importeIVA[i] = Math.Round(factura.importeIVA[i], 2, MidpointRounding.AwayFromZero);

				InstanceReportSource instanceReportSource = new InstanceReportSource();

				instanceReportSource.ReportDocument = reporte;
				// A new PageSettings replaces the layout's own before the paper kind and margins
				// are set on it below.
				instanceReportSource.ReportDocument.PageSettings = new PageSettings();

				if (comandera)
				{
					if (feComandera && !string.IsNullOrEmpty(factura.CAE))
					{
						// Index 2 of the VAT arrays is 21% and index 1 is 10.5%, so base21 and
						// importe21 read the index-2 values.
						reporte.ReportParameters["codigo"].Value = factura.CodComprobante;
						reporte.ReportParameters["base21"].Value = factura.SubtotalIVA2;
						reporte.ReportParameters["base10"].Value = factura.SubtotalIVA1;
						reporte.ReportParameters["importe21"].Value = factura.ImporteIVA2.ToString("N2");
						reporte.ReportParameters["importe10"].Value = factura.ImporteIVA1.ToString("N2");
						reporte.ReportParameters["Subtotal"].Value = factura.subtotal.ToString("N2");
						reporte.ReportParameters["total"].Value = factura.total.ToString("N2");
						reporte.ReportParameters["TotalPercepciones"].Value = factura.TotalPercepciones.ToString("N2");
					}
					else
					{
						reporte.ReportParameters["cliente"].Value = cliente;
						// The hh specifier is a 12-hour clock with no AM/PM marker, so a time of
						// 15:30 prints as 03:30.
						reporte.ReportParameters["fecha"].Value = factura.fecha.ToString("dd/MM/yyyy hh:mm");
						reporte.ReportParameters["total"].Value = factura.total.ToString("N2");
						reporte.ReportParameters["numero"].Value = factura.numero;
					}
					// The comandera layout binds directly to the detail list. The page layout
					// binds to the invoice and gives the list to its inner table.
					reporte.DataSource = detallesFactura;
					// Para la comandera hacemos un truco para el margen izquierdo
					instanceReportSource.ReportDocument.PageSettings.PaperKind = System.Drawing.Printing.PaperKind.Custom;
				} else
				{
					// On the page layout the detail table is the first item of section 2, and it
					// gets the prepared list while the report itself binds to the invoice.
					int indice = 2;
					reporte.DataSource = factura;
					((reporte.Items[indice].Items[0]) as Table).DataSource = detallesFactura;
				}

				
				// On the comandera only the configured left margin is kept, with 50 px at the
				// bottom. The page layout uses all four configured margins in pixels.
				if (comandera)
					instanceReportSource.ReportDocument.PageSettings.Margins = new MarginsU(new Unit(m[0], UnitType.Pixel), new Unit(0, UnitType.Pixel), new Unit(0, UnitType.Pixel), new Unit(50, UnitType.Pixel));
				else
					instanceReportSource.ReportDocument.PageSettings.Margins = new MarginsU(new Unit(m[0], UnitType.Pixel),
					new Unit(m[1], UnitType.Pixel), 
					new Unit(m[2], UnitType.Pixel), 
					new Unit(m[3], UnitType.Pixel));
				// Each copy is printed with its own label: ORIGINAL, DUPLICADO, TRIPLICADO. From
				// the fourth copy on, the TRIPLICADO label is kept. A failed copy is logged and
				// the next one still prints.
				if (!factura.SoloPDF)
				{
					for (int i = 1; i <= copias; i++)
					{
						switch (i)
						{
							case 1: factura.Duplicado = "ORIGINAL"; break;
							case 2: factura.Duplicado = "DUPLICADO"; break;
							case 3: factura.Duplicado = "TRIPLICADO"; break;
						}
						// The electronic comandera reads the copy label from a parameter. Layouts
						// bound to the invoice read the Duplicado property set just above.
						if (feComandera && !string.IsNullOrEmpty(factura.CAE))
							reporte.ReportParameters["duplicado"].Value = factura.Duplicado;

						try
						{
							reportProcessor.PrintReport(instanceReportSource, currentP);
						}
						catch (Exception exc) 
						{ 
							BaseUtil.LogException(exc);
						}
						
					}
				}

                // The PDF is always saved as ORIGINAL, whatever copy label was printed last.
                factura.Duplicado = "ORIGINAL";
                // The PDF is rendered from the same report source after printing, and this is the
                // only output when SoloPDF is set.
                resultado = GuardarPDF(reportProcessor, instanceReportSource, factura, facturaElectronica);

                // This removes the ", locality" suffix added before printing, so the client object
                // leaves with its address as it came in.
                if (factura.Cliente != null && !string.IsNullOrEmpty(factura.Cliente.direccion) && !string.IsNullOrEmpty(factura.Cliente.localidad))
                {
                    factura.Cliente.direccion = factura.Cliente.direccion.Replace(", " + factura.Cliente.localidad, "");
                }
            }
            catch (Exception ex)
			{
                // The exception is both logged and shown, so the user sees the fixed message even
                // when only a late step failed.
                BaseUtil.LogException(ex);
				Util.HandleException(new ApplicationException("No se ha podido imprimir la factura.", ex));
			}


		}

        /// <summary>
        /// Renders the report source to PDF and writes it to the Comprobantes folder. Quotes, and
        /// non-F5 electronic documents for a client with an email, can also be sent by email. It
        /// returns the file path. If rendering or writing fails it returns an empty string. An
        /// exception raised after the file is written, for example while sending, still returns the
        /// path, because res is assigned before the email step.
        /// </summary>
        private static string GuardarPDF(ReportProcessor processor, InstanceReportSource source, FacturaVO factura, bool facturaElectronica)
        {
            string res = string.Empty;
            try
            {
                string assemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                string dir = Path.GetDirectoryName(assemblyPath);
                var d = new DirectoryInfo(dir);
                // PDFs are written to a Comprobantes folder placed next to the application folder,
                // one level above the assembly.
                string pdfPath = Path.Combine(d.Parent.FullName, "Comprobantes");
                if (!Directory.Exists(pdfPath))
                    Directory.CreateDirectory(pdfPath);

                // RenderReport runs the report again with no device settings and returns the PDF
                // bytes in DocumentBytes.
                var pdf = processor.RenderReport("PDF", source, null);
                // The file name depends on document type and number, so reprinting the same number
                // overwrites the earlier PDF.
                string pdfFile = Path.Combine(pdfPath, string.Format("Comprobante {0} {1}{2}.pdf", factura.TipoFactura.codigo, factura.numero, factura.ImpresionF5 ? " manual" : string.Empty));
                // Quotes, delivery notes and receipts use their own prefix with just the number,
                // which drops the type code and the "manual" suffix.
                if (factura.DescripcionTipoComprobante == "PRESUPUESTO")
                {
                    pdfFile = Path.Combine(pdfPath, string.Format("Presupuesto {0}.pdf", factura.numero));
                } else if (factura.DescripcionTipoComprobante == "REMITO")
                {
                    pdfFile = Path.Combine(pdfPath, string.Format("Remito {0}.pdf", factura.numero));
                } else if (factura.DescripcionTipoComprobante == "RECIBO")
                {
                    pdfFile = Path.Combine(pdfPath, string.Format("Recibo {0}.pdf", factura.numero));
                }

                // FileMode.Create truncates an existing file with the same name, so the new
                // document replaces it.
                using (System.IO.FileStream fs = new FileStream(pdfFile, System.IO.FileMode.Create))
                {
                    fs.Write(pdf.DocumentBytes, 0, pdf.DocumentBytes.Length);
                }
                res = pdfFile;

                // Envío por email
                if (factura.Cliente != null && !string.IsNullOrEmpty(factura.Cliente.email) && (factura.DescripcionTipoComprobante == "PRESUPUESTO" || (!factura.ImpresionF5 && facturaElectronica)))
                {
                    // The address is trimmed and lower-cased before it is validated, shown and
                    // used as the recipient.
                    var email = factura.Cliente.email.Trim().ToLower();
                    // An invalid address shows a warning and skips sending, but the PDF path is
                    // still returned.
                    if (!BaseLibrary.EmailHelper.IsValidEmail(email))
                    {
                        Wpf.Library.Util.ShowWarningTopMost("Factura Electrónica", "El email del cliente no es válido: " + email);
                        return pdfFile;
                    }
                    // If the user declines, nothing is sent and the PDF path is still returned.
                    if (Wpf.Library.Util.ShowQuestionTopMost("Factura Electrónica", string.Format("¿Desea enviar el comprobante por email a '{0}'?", email)))
                    {
                        var texto = "";
                        // The optional text file adds shop-specific wording to the message body.
                        // If the file is absent, an empty string is passed.
                        if (File.Exists(BaseUtil.ArchivoCarpetaCC("texto_factura.txt")))
                        {
                            // Texto adicional del email
                            using (StreamReader sr = File.OpenText(BaseUtil.ArchivoCarpetaCC("texto_factura.txt")))
                            {
                                texto = sr.ReadToEnd();
                            }
                        }
                        
                        // The sender display name is the first shop header line. The greeting uses
                        // the client's nombre, or razonSocial when nombre is null. The subject is
                        // "Presupuesto" for quotes and "Comprobante" plus the number for
                        // everything else.
                        BaseLibrary.EmailHelper.SendEmailPlain(new Email()
                        {
                            FriendlyFrom = factura.TextoAdicionalNombreComercio1,
                            AddressesTo = email,
                            PlainMessage = BaseLibrary.EmailHelper.ObtenerTextoFacturaEmail(
                                factura.numero,
                                factura.Cliente.nombre ?? factura.Cliente.razonSocial,
                                factura.TextoAdicionalNombreComercio1,
                                factura.TextoAdicionalNombreComercio2,
                                factura.TextoAdicionalNombreComercio3,
                                factura.TextoAdicionalNombreComercio4,
                                factura.TextoAdicionalNombreComercio5,
                                factura.TextoAdicionalNombreComercio6,
                                factura.TextoAdicionalNombreComercio7,
                                texto,
								factura.DescripcionTipoComprobante
                            ),
                            Subject = factura.DescripcionTipoComprobante == "PRESUPUESTO" ? "Presupuesto" : "Comprobante " + factura.numero,
                            Attachment = new System.Net.Mail.Attachment(pdfFile)
                        });
                        // This is a warning only. The email has already been sent at this point.
                        if (email.Contains("hotmail.com") || email.Contains("gmail.com") || email.Contains("yahoo.com")) {
                            Wpf.Library.Util.ShowWarningTopMost("Factura Electrónica", "Tenga en cuenta que ciertos proveedores de email como Hotmail, GMail y Yahoo muchas veces rechazan los correos automáticos por lo cual le recomendamos notificar a sus clientes para que revisen en SPAM/No Deseado.");
                        }
                            
                    }
                }
                return pdfFile;


            }
            catch (Exception ex2) { BaseUtil.LogException(ex2); }
            return res;
        }

        /// <summary>
        /// Matching against the list is exact and case-sensitive, so "Ticket" and "TICKET" are
        /// different entries. "REMITO" and "ORDEN DE PAGO" are not listed, so those documents
        /// always use the page layouts.
        /// </summary>
        private static bool EsComandera(FacturaVO factura)
        {
            var tiposComanderas = new string[] {
                "FACTURA",
                "TICKET DE CAMBIO",
                "SEÑA",
                "COMPROBANTE NO FISCAL",
                "NOTA DE CRÉDITO",
                "DEVOLUCIÓN",
                "RECIBO",
                "PRESUPUESTO",
                "Ticket"
            };

            // The comandera is used only for the listed document types. It is used either always,
            // or only for F5 prints when F5 is routed to the comandera.
            return tiposComanderas.Contains(factura.DescripcionTipoComprobante) && (ElleVex.Modelo.Cache.Configuraciones.UtilizarComandera || (ElleVex.Modelo.Cache.Configuraciones.F5Comandera && factura.ImpresionF5));
        }


        /// <summary>
        /// This uses the same type list as EsComandera. It is checked first in
        /// ImprimirReporteTelerik, so when both comandera modes are configured the text-only mode
        /// wins.
        /// </summary>
        private static bool EsComanderaSoloTexto(FacturaVO factura)
        {
            var tiposComanderas = new string[] {
                "FACTURA",
                "TICKET DE CAMBIO",
                "SEÑA",
                "COMPROBANTE NO FISCAL",
                "NOTA DE CRÉDITO",
                "DEVOLUCIÓN",
                "RECIBO",
                "PRESUPUESTO",
                "Ticket"
            };

            // This follows the same rule as EsComandera, but for the text-only comandera, which
            // prints through ImprimirGenericText instead of a report.
            return tiposComanderas.Contains(factura.DescripcionTipoComprobante) && (ElleVex.Modelo.Cache.Configuraciones.UtilizarComanderaSoloTexto || (ElleVex.Modelo.Cache.Configuraciones.F5ComanderaSoloTexto && factura.ImpresionF5));
        }

        /// <summary>
        /// Converts a quote into a FacturaVO with type code X and the heading PRESUPUESTO, then
        /// prints it through ImprimirReporteTelerik. Quote copies, the comandera rule and the quote
        /// email rule therefore all apply. PresupuestoA is true for an A-type quote, which makes
        /// the VAT breakdown show even though the letter is X.
        /// </summary>
        public static void ImprimirPresupuestoTelerik(object p)
		{
			try
			{
				PresupuestoVO prs = (PresupuestoVO)p;
				FacturaVO factura = new FacturaVO()
				{
					Cliente = prs.Cliente,
					fecha = prs.Fecha,
					numero = prs.NroPresupuesto,
					Detalles = new List<FacturaDetalleVO>(),
                    subtotal = prs.subtotal,
					total = prs.total,
					DescripcionTipoComprobante = "PRESUPUESTO",
					TipoFactura = new ElleVex.Entities.TipoFactura
					{
						codigo = "X"
					},
					Descuentos = prs.Descuentos,
                    PresupuestoA = prs.idTipoPresupuesto == (int)TipoFacturaEnum.A
				};
				// Index 1 holds VAT 10.5% and index 2 holds VAT 21%. Totals and printouts read
				// importeIVA in this order.
				factura.importeIVA[1] = prs.importeIva105;
				factura.importeIVA[2] = prs.importeIva;

				foreach (PresupuestoDetalleVO dBC in prs.Detalles)
				{
					// Quote lines are copied field by field, including their discounts. The price
					// goes through SetPrecio so it is stored the same way as on invoice lines.
					FacturaDetalleVO d = new FacturaDetalleVO()
					{
						cantidad = dBC.cantidad,
						descripcion = dBC.descripcion,
						iva = dBC.iva,
						importeIva = dBC.importeIva,
						subTotal = dBC.subTotal,
						total = dBC.total,
						Producto = dBC.Producto,
						Descuentos = dBC.Descuentos
					};

					d.SetPrecio(dBC.precio, dBC.iva);
					factura.Detalles.Add(d);
				}
				// The outer catch here and the catch inside ImprimirReporteTelerik both report
				// errors. A failure in printing itself is handled inside the called method.
				ImprimirReporteTelerik(factura);
			}
			catch (Exception exc)
			{
				Util.HandleException(new ApplicationException("No se ha podido imprimir el presupuesto.", exc));
			}
		}

		/// <summary>
		/// The caller's object is relabelled as a deposit before printing, so it keeps "SEÑA" as
		/// its description after this call.
		/// </summary>
		public static void ImprimirSeniaTelerik(FacturaVO factura)
		{
			factura.DescripcionTipoComprobante = "SEÑA";
			ImprimirReporteTelerik(factura);
		}

		/// <summary>
		/// Builds a delivery-note FacturaVO with no prices, sets the extra text and the type code,
		/// and passes it to the object overload. A soloPDF of true skips the printer and only saves
		/// the PDF.
		/// </summary>
		public static void ImprimirRemitoTelerik(Remito remito, string textoAdicional = null, bool soloPDF = false)
		{
			try
			{
				FacturaVO factura = new FacturaVO()
				{
					Cliente = remito.Cliente,
					fecha = remito.fecha,
					numero = remito.numero,
					Detalles = new List<FacturaDetalleVO>(),
					DescripcionTipoComprobante = "REMITO",
					TipoFactura = new ElleVex.Entities.TipoFactura { codigo = "X" },
					SoloPDF = soloPDF
				};
				// A delivery note uses type R only when there is no extra text and the shop's
				// fiscal condition is "responsable". Otherwise it stays X.
				if (string.IsNullOrEmpty(textoAdicional) && Configuraciones.condicionFiscal.ToLower() == "responsable")
				{
					factura.TipoFactura = new ElleVex.Entities.TipoFactura { codigo = "R" };
				}
				factura.TextoAdicional = textoAdicional;
				// Only quantity, description and product are copied. The next method rebuilds each
				// description from the product, so every detail needs a Producto.
				factura.Detalles.AddRange(remito.RemitoDetalle.Select(pd => new FacturaDetalleVO
				{
					cantidad = pd.cantidad,
					descripcion = pd.descripcion,
					Producto = pd.Producto
				}));
				// factura is a FacturaVO, not a Remito, so this call resolves to the object
				// overload below.
				ImprimirRemitoTelerik(factura);
			}
			catch (Exception exc)
			{
				Util.HandleException(new ApplicationException("No se ha podido imprimir el remito.", exc));
			}
		}

		/// <summary>
		/// Prints a delivery note on its own layouts instead of through ImprimirReporteTelerik. It
		/// rebuilds descriptions, reads the shop header lines, rounds totals and sends the
		/// configured copies as one job through the printer copy count. The PDF is always saved,
		/// including when SoloPDF suppresses printing.
		/// </summary>
		public static void ImprimirRemitoTelerik(Object fac)
		{
			try
			{
				FacturaVO factura = (FacturaVO)fac;

				// Every detail line must have a Producto here, because a null one throws.
				foreach (FacturaDetalleVO r in factura.Detalles)
				{
					// Example: code "A12" and product description "Shirt" give "A12 Shirt". The
					// line's own description is replaced, not extended.
					r.descripcion = string.Format("{0} {1}", r.Producto.codigo, r.Producto.descripcion);
				}

				// Unlike the invoice path, the file is opened without an existence check. A
				// missing file raises an exception that is logged, and the header lines stay
				// empty.
				try
				{
					List<string> infoFactura = new List<string>();
					using (StreamReader sr = File.OpenText(BaseUtil.ArchivoCarpetaCC("info_factura.txt")))
					{
						string linea = sr.ReadLine();
						while (linea != null)
						{
							infoFactura.Add(linea);
							linea = sr.ReadLine();
						}
						if (infoFactura.Count > 0)
						{
							factura.TextoAdicionalNombreComercio1 = infoFactura[0];
							factura.TextoAdicionalNombreComercio2 = infoFactura[1];
							factura.TextoAdicionalNombreComercio3 = infoFactura[2];
							factura.TextoAdicionalNombreComercio4 = infoFactura[3];
							factura.TextoAdicionalNombreComercio5 = infoFactura[4];
							factura.TextoAdicionalNombreComercio6 = infoFactura[5];
							factura.TextoAdicionalNombreComercio7 = infoFactura[6];
						}
					}
				}
				catch (Exception exc)
				{
					BaseUtil.LogException(exc);
				}
				factura.subtotal = Math.Round(factura.subtotal, 2, MidpointRounding.AwayFromZero);
				factura.total = Math.Round(factura.total, 2, MidpointRounding.AwayFromZero);

				// Cantidad total y redondeo de IVA
				factura.CantidadTotal = factura.Detalles.Sum(d => d.cantidad);

				for (int i = 0; i < factura.IVAs.Length; i++)
					factura.importeIVA[i] = Math.Round(factura.importeIVA[i], 2, MidpointRounding.AwayFromZero);

				// remitoCopias must hold an integer here. If it is empty or not a number, the
				// delivery note is not printed.
				int copias = int.Parse(Configuraciones.remitoCopias);

				Report reporte;

				if (Configuraciones.RemitoGrande)
				{
					reporte = new ReporteRemitoGrande();
				}
				else
				{
					reporte = new ReporteRemito();
				}

				if (File.Exists(BaseUtil.ArchivoCarpetaCC("logo.jpg")))
				{
					try
					{
						(((reporte.Items[0].Items["pictureBox1"]) as PictureBox)).Value = System.Drawing.Image.FromFile(BaseUtil.ArchivoCarpetaCC("logo.jpg"));
					}
					catch (Exception e2)
					{
						BaseUtil.LogException(e2);
					}
				}
				ReportProcessor reportProcessor = new ReportProcessor();

				PrinterSettings currentP = new PrinterSettings();
				// The configured count goes to the printer driver, so all copies are identical and
				// carry no per-copy label.
				currentP.Copies = (short)copias;
				int margen = 30;
				int.TryParse(ConfigurationManager.AppSettings["facturaMargen"], out margen);
				// This single margin value is used for all four printer margins and, in pixels,
				// for the report page.
				currentP.DefaultPageSettings.Margins = new Margins(margen, margen, margen, margen);

				reporte.DataSource = factura;
				((reporte.Items[1].Items[0]) as Table).DataSource = factura.Detalles;
				// The large layout gets an empty letter. The normal layout shows the type code,
				// either X or R.
				if (Configuraciones.RemitoGrande)
				{
					MostrarItemsReporteRemito(reporte, "", "REMITO", factura.numero);
				}
				else
				{
					MostrarItemsReporteRemito(reporte, factura.TipoFactura.codigo, "REMITO", factura.numero);
				}

				// When the number is not to be shown, both the number caption and its value are
				// hidden.
				if (!Configuraciones.RemitoMuestraNumero)
				{
					(reporte.Items[0].Items["textBox9"] as TextBox).Visible = false;
					(reporte.Items[0].Items["textBox11"] as TextBox).Visible = false;
				}

				// The client's web field prints as the observation, and only when a client is
				// present.
				if (Configuraciones.ObservacionesEnFactura && factura.Cliente != null)
				{
					(reporte.Items[1].Items["textBox42"] as TextBox).Visible = true;
					(((reporte.Items[1].Items["textBox42"]) as TextBox)).Value = factura.Cliente.web;
				}

				InstanceReportSource instanceReportSource = new InstanceReportSource();
				instanceReportSource.ReportDocument = reporte;
				instanceReportSource.ReportDocument.PageSettings = new PageSettings();
				// MARGENES 				
				instanceReportSource.ReportDocument.PageSettings.Margins = new MarginsU(new Unit(margen, UnitType.Pixel));
				if (!factura.SoloPDF)
					reportProcessor.PrintReport(instanceReportSource, currentP);

				resultado = GuardarPDF(reportProcessor, instanceReportSource, factura, false);
			}
			catch (Exception ex)
			{
				Util.HandleException(new ApplicationException("No se ha podido imprimir el remito.", ex));
			}
		}

		/// <summary>
		/// Builds an exchange ticket from a delivery note and prints it through
		/// ImprimirReporteTelerik. It carries the linked invoice's number when one exists.
		/// ImpresionF5 is true, so the letter is X and the F5 comandera and F5 copy settings apply.
		/// Lines copy no prices.
		/// </summary>
		public static void ImprimirTicketCambioTelerik(Remito remito)
		{
			try
			{
				FacturaVO factura = new FacturaVO()
				{
					Cliente = remito.Cliente,
					fecha = remito.fecha,
					numero = remito.Factura != null ? remito.Factura.numero : remito.numero,
					Detalles = new List<FacturaDetalleVO>(),
					DescripcionTipoComprobante = "TICKET DE CAMBIO",
					TipoFactura = new ElleVex.Entities.TipoFactura() { codigo = "X" },
					TextoAdicionalTicketCambio = ElleVex.Modelo.Cache.Configuraciones.ticketCambioTexto,
					ImpresionF5 = true
				};
				// The detail lines come from the invoice the delivery note is linked to, so
				// remito.Factura must not be null.
				foreach (ElleVex.Entities.FacturaDetalle fd in remito.Factura.Detalles)
				{
					// Only quantity, description, VAT rate and product are copied, so the exchange
					// ticket lists items without amounts.
					FacturaDetalleVO r = new FacturaDetalleVO()
					{
						cantidad = fd.cantidad,
						descripcion = fd.descripcion,
						iva = fd.iva,
						Producto = fd.Producto
					};

					factura.Detalles.Add(r);
				}

				ImprimirReporteTelerik(factura);
			}
			catch (Exception exc)
			{
				Util.HandleException(new ApplicationException("No se ha podido imprimir el remito.", exc));
			}
		}

		/// <summary>
		/// Builds a FacturaVO from a stored invoice with its CAE and expiry, then prints it through
		/// ImprimirReporteTelerik. importeIva and importeIva105 must have values, because reading
		/// .Value on an empty nullable throws into the catch. The VAT array is built as 0, 10.5%
		/// amount, 21% amount to match the index order used elsewhere.
		/// </summary>
		public static void ImprimirFacturaTelerik(Factura fac, string cae, string vencimiento)
		{
			try
			{
				FacturaVO factura = new FacturaVO()
				{
					fecha = fac.fecha,
					numero = fac.numero,
					Detalles = new List<FacturaDetalleVO>(),
					Descuentos = new List<DescuentoVO>(),
					DescripcionTipoComprobante = "FACTURA",
					TipoFactura = fac.TipoFactura,
					ImpresionF5 = false,
					subtotal = fac.subtotal,
					importeIva = fac.importeIva.Value,
					importeIva105 = fac.importeIva105.Value,
					importeIVA = new decimal[] { 0, fac.importeIva105.Value, fac.importeIva.Value },
					total = fac.total,
					
					CAE = cae,
					CAEVto = vencimiento
				};

				if (fac.idCliente.HasValue)
				{
					// The client is loaded by id. An invoice without a client id prints as
					// consumidor final where a layout uses that default.
					factura.Cliente = new OrquestadorClientes().ObtenerCliente(fac.idCliente.Value).Valores;
				}

				if (fac.idUsuarioVenta.HasValue)
				{
					// If the user lookup reports an error or returns nothing, Vendedor stays unset
					// and no seller line prints.
					var usr = new OrquestadorUsuarios().ObtenerUsuario(fac.idUsuarioVenta.Value);
					if (!usr.HuboError && usr.Valores != null)
						factura.Vendedor = usr.Valores.nombre;
				}
					

				// Each line total is shown before its discount: a 90 total with a 10 discount is
				// copied as 100. Discounts are carried separately in Descuentos.
				foreach (FacturaDetalle r in fac.Detalles)
				{
					FacturaDetalleVO d = new FacturaDetalleVO()
					{
						cantidad = r.cantidad,
						descripcion = r.descripcion,
						iva = r.iva,
						Producto = r.Producto,
						importeIva = r.importeIva.Value,
						total = r.total + r.descuento
					};
					// A line without a product is priced with 0 VAT.
					d.SetPrecio(r.precio, r.Producto != null ? r.Producto.GetIVA() : 0m);

					factura.Detalles.Add(d);
				}

				// Invoice discounts are copied into the printable discount list. A null or empty
				// list leaves the list created above empty.
				if (fac.Descuentos != null && fac.Descuentos.Count > 0)
				{
					foreach (Descuento dto in fac.Descuentos)
					{
						DescuentoVO d = new DescuentoVO()
						{
							descuento = dto.descuento,
							importe = dto.importe,
							valor = dto.valor,
							Tipo = dto.Tipo
						};

						factura.Descuentos.Add(d);
					}
				}
				ImprimirReporteTelerik(factura);

			}
			catch (Exception exc)
			{
				Util.HandleException(new ApplicationException("No se ha podido imprimir el comprobante.", exc));
			}


		}

		/// <summary>
		/// Same conversion as ImprimirFacturaTelerik but for a non-fiscal F5 print. The type is X,
		/// there is no CAE, no seller lookup and no VAT array, and ImpresionF5 is true so the F5
		/// copy and comandera settings apply. soloPDF skips the printer and only saves the PDF.
		/// </summary>
		public static void ImprimirFacturaF5Telerik(Factura fac, bool soloPDF = false)
		{
			try
			{
				FacturaVO factura = new FacturaVO()
				{
					fecha = fac.fecha,
					numero = fac.numero,
					Detalles = new List<FacturaDetalleVO>(),
					Descuentos = new List<DescuentoVO>(),
					DescripcionTipoComprobante = "COMPROBANTE NO FISCAL",
					TipoFactura = new ElleVex.Entities.TipoFactura() { codigo = "X" },
					ImpresionF5 = true,
					SoloPDF = soloPDF,
					subtotal = fac.subtotal,
					importeIva = fac.importeIva.Value,
					importeIva105 = fac.importeIva105.Value,
					total = fac.total
				};

				if (fac.idCliente.HasValue)
				{
					factura.Cliente = new OrquestadorClientes().ObtenerCliente(fac.idCliente.Value).Valores;
				}

				// Line totals add the discount back, as in the fiscal invoice path, and SetPrecio
				// gets the product's VAT or 0 for lines without a product.
				foreach (FacturaDetalle r in fac.Detalles)
				{
					FacturaDetalleVO d = new FacturaDetalleVO()
					{
						cantidad = r.cantidad,
						descripcion = r.descripcion,
						iva = r.iva,
						Producto = r.Producto,
						importeIva = r.importeIva.Value,
						total = r.total + r.descuento
					};

					d.SetPrecio(r.precio, r.Producto != null ? r.Producto.GetIVA() : 0m);

					factura.Detalles.Add(d);
				}

				if (fac.Descuentos != null && fac.Descuentos.Count > 0)
				{
					foreach (Descuento dto in fac.Descuentos)
					{
						DescuentoVO d = new DescuentoVO()
						{
							descuento = dto.descuento,
							importe = dto.importe,
							valor = dto.valor,
							Tipo = dto.Tipo
						};

						factura.Descuentos.Add(d);
					}
				}
				ImprimirReporteTelerik(factura);

			}
			catch (Exception exc)
			{
				Util.HandleException(new ApplicationException("No se ha podido imprimir el comprobante.", exc));
			}

		}

		/// <summary>
		/// Prints a payment receipt for an invoice. The amount is written out in words, and the
		/// payments are listed from both the passed PagoVO list and the receipt's own Pago records.
		/// recibo.Factura must be set, with both VAT amounts present. Copies go to the driver as
		/// one job, and the receipt always prints before the PDF is saved.
		/// </summary>
		public static void ImprimirReciboTelerik(Recibo recibo, List<PagoVO> pagos = null)
		{
			try
			{
				FacturaVO factura = new FacturaVO()
				{
					Cliente = recibo.Cliente,
					fecha = recibo.Fecha,
					numero = recibo.Numero,
					Detalles = new List<FacturaDetalleVO>(),
					DescripcionTipoComprobante = "RECIBO",
					TipoFactura = new ElleVex.Entities.TipoFactura() { codigo = "X" },
					subtotal = recibo.Factura.subtotal,
					total = recibo.Factura.total,
					Pagos = pagos
				};
				factura.importeIVA[1] = recibo.Factura.importeIva105.Value;
				factura.importeIVA[2] = recibo.Factura.importeIva.Value;

				// An empty setting means one copy. A value that is not an integer throws into the
				// outer catch and nothing prints.
				int copias = string.IsNullOrEmpty(Configuraciones.reciboCopias) ? 1 : int.Parse(Configuraciones.reciboCopias);

				if (File.Exists(BaseUtil.ArchivoCarpetaCC("info_factura.txt")))
				{
					try
					{
						List<string> infoFactura = new List<string>();
						using (StreamReader sr = File.OpenText(BaseUtil.ArchivoCarpetaCC("info_factura.txt")))
						{
							string linea = sr.ReadLine();
							while (linea != null)
							{
								infoFactura.Add(linea);
								linea = sr.ReadLine();
							}
						}
						if (infoFactura.Count > 0)
						{
							factura.TextoAdicionalNombreComercio1 = infoFactura[0];
							factura.TextoAdicionalNombreComercio2 = infoFactura[1];
							factura.TextoAdicionalNombreComercio3 = infoFactura[2];
							factura.TextoAdicionalNombreComercio4 = infoFactura[3];
							factura.TextoAdicionalNombreComercio5 = infoFactura[4];
							factura.TextoAdicionalNombreComercio6 = infoFactura[5];
							factura.TextoAdicionalNombreComercio7 = infoFactura[6];
						}
					}
					catch (Exception exc)
					{
						BaseUtil.LogException(exc);
					}
				}

				Report report;
				// RECIBO is on the comandera list, so with the comandera enabled the receipt uses
				// the comandera layouts. This method has no text-only branch.
				bool esComandera = EsComandera(factura);
				if (esComandera)
				{
					if (ElleVex.Modelo.Cache.Configuraciones.Comandera62)
						report = new ReporteFacturaComandera62();
					else
						report = new ReporteFacturaComandera();
				} else
				{
					report = new ReporteFacturaAlineada();
					if (File.Exists(BaseUtil.ArchivoCarpetaCC("logo.jpg")))
					{
						try
						{
							(((report.Items[0].Items["pictureBox1"]) as PictureBox)).Value = System.Drawing.Image.FromFile(BaseUtil.ArchivoCarpetaCC("logo.jpg"));
						}
						catch (Exception e2)
						{
							BaseUtil.LogException(e2);
						}
					}
				}
				ReportProcessor reportProcessor = new ReportProcessor();

				PrinterSettings currentP = new PrinterSettings();
				currentP.Copies = (short)copias;
				int margen = 30;
				int.TryParse(ConfigurationManager.AppSettings["facturaMargen"], out margen);
				// On the comandera every margin is zero, whatever the configured value.
				if (esComandera)
					margen = 0;
				currentP.DefaultPageSettings.Margins = new Margins(margen, margen, margen, margen);

				report.DataSource = factura;

				InstanceReportSource instanceReportSource = new InstanceReportSource();
				instanceReportSource.ReportDocument = report;
				instanceReportSource.ReportDocument.PageSettings = new PageSettings();
				// MARGENES 				
				instanceReportSource.ReportDocument.PageSettings.Margins = new MarginsU(new Unit(margen, UnitType.Pixel));

				string cliente = string.Empty;
				if (factura.Cliente != null)
				{
					cliente = factura.Cliente.razonSocial;
				}

				if (!esComandera)
				{
					// With letter X the VAT rows are hidden. The detail table is then hidden and
					// the second and third items of section 2 are shown, found by position, as the
					// amount sentence and the concept text.
					MostrarItemsReporte(report, "X", "RECIBO", recibo.Numero);
					(((report.Items[2].Items[0] as Table))).Visible = false;
					(((report.Items[2].Items[1] as TextBox))).Visible = true;
					(((report.Items[2].Items[2] as TextBox))).Visible = true;
					(((report.Items[2].Items[1] as TextBox))).Value = string.Format("Recibí(mos) la suma de {0} pesos.", NumeroATexto.EnLetras(Convert.ToDouble(recibo.Factura.total)));

					// The concept starts with the paid invoice number. Payment lines are appended
					// below it after two blank lines.
					string textoConceptos = string.Format("En concepto de Pago Factura Nro. {0}{1}", recibo.Factura.numero, Environment.NewLine);


					if (factura.Pagos != null && factura.Pagos.Count > 0)
					{
						textoConceptos += Environment.NewLine;
						textoConceptos += Environment.NewLine;
						foreach (PagoVO p in factura.Pagos)
						{
							// Enum.GetName gives the name of the matching TipoPagoEnum member, or
							// null when the id matches none, and null formats as an empty string.
							string tipoPago = Enum.GetName(typeof(TipoPagoEnum), p.IdTipoPago);
							textoConceptos += string.Format("{0} {1}", tipoPago, p.Importe.ToString("C2"));

							if (p.IdTipoPago == (int)TipoPagoEnum.Cheque)
							{
								// For cheques the bank is loaded by id. IdBanco and
								// FechaVencimiento must have values for cheque payments, or the
								// .Value reads throw.
								ElleVex.Modelo.Entities.Banco b = new OrquestadorBancos().ObtenerBanco(p.IdBanco.Value);
								textoConceptos += string.Format(" Nro: {0} {1} Fecha venc.: {2}", p.NumeroComprobante, b.nombre, p.FechaVencimiento.Value.ToString("dd/MM/yyyy"));
							}

							textoConceptos += Environment.NewLine;
						}
					}

					if (recibo.Pago != null && recibo.Pago.Count > 0)
					{
						textoConceptos += Environment.NewLine;
						textoConceptos += Environment.NewLine;
						foreach (ElleVex.Entities.Pago p in recibo.Pago)
						{
							string tipoPago = Enum.GetName(typeof(TipoPagoEnum), p.IdTipoPago);
							textoConceptos += string.Format("{0} {1}", tipoPago, p.Importe.ToString("C2"));

							if (p.IdTipoPago == (int)TipoPagoEnum.Cheque)
							{
								// The cheque is looked up by receipt number with a 0 first
								// argument. If it is not found, its details are left out.
								ElleVex.Modelo.Entities.Cheque c = new OrquestadorCheques().ObtenerCheque(0, p.numeroComprobante);
								if (c != null)
								{
									// A found cheque adds its number, bank and due date in
									// dd/MM/yyyy form.
									textoConceptos += string.Format(" Nro: {0} {1} Fecha venc.: {2}", p.numeroComprobante, c.banco, c.fechaVencimiento.ToString("dd/MM/yyyy"));
								}
							}

							textoConceptos += Environment.NewLine;
						}
					}

					(((report.Items[2].Items[2] as TextBox))).Value = textoConceptos;
				} else
				{
					(((report.Items[0].Items["textBox13"]) as TextBox)).Visible = false;
					(((report.Items[0].Items["textBox14"]) as TextBox)).Visible = false;
					(((report.Items[0].Items["textBox15"]) as TextBox)).Visible = false;
					(((report.Items[0].Items["textBox17"]) as TextBox)).Visible = false;
					(((report.Items[0].Items["textBox13"]) as TextBox)).Value = "";
					(((report.Items[0].Items["textBox14"]) as TextBox)).Value = "";
					(((report.Items[0].Items["textBox15"]) as TextBox)).Value = "";
					(((report.Items[0].Items["textBox17"]) as TextBox)).Value = "";
					(((report.Items[0].Items["textBox42"]) as TextBox)).Visible = true;
					(((report.Items[0].Items["textBox41"]) as TextBox)).Visible = true;
					(((report.Items[0].Items["textBox42"]) as TextBox)).Value = string.Format("Recibí(mos) la suma de {0} pesos.", NumeroATexto.EnLetras(Convert.ToDouble(recibo.Factura.total)));
					(((report.Items[0].Items["textBox41"]) as TextBox)).Value = string.Format("En concepto de Pago Factura Nro. {0}", recibo.Factura.numero);
					(((report.Items[1].Items["textBox3"]) as TextBox)).Visible = false;
					(((report.Items[1].Items["textBox6"]) as TextBox)).Visible = false;
					(((report.Items[1].Items["textBox9"]) as TextBox)).Visible = false;
					(((report.Items[1].Items["textBox11"]) as TextBox)).Visible = false;

					// On the comandera the receipt fills the shared comandera parameters. The
					// "cambio" heading is the document description, RECIBO.
					instanceReportSource.ReportDocument.PageSettings.PaperKind = System.Drawing.Printing.PaperKind.Custom;
					report.ReportParameters["cliente"].Value = cliente;
					report.ReportParameters["fecha"].Value = factura.fecha.ToString("dd/MM/yyyy hh:mm");
					report.ReportParameters["total"].Value = factura.total.ToString("N2");
					report.ReportParameters["numero"].Value = factura.numero;
					report.ReportParameters["cambio"].Value = factura.DescripcionTipoComprobante;
					report.ReportParameters["leyenda"].Value = string.Empty;
					report.ReportParameters["encabezado"].Value = string.Empty;
				}

				// Printing happens unconditionally here. There is no SoloPDF check in this receipt
				// path.
				reportProcessor.PrintReport(instanceReportSource, currentP);

				resultado = GuardarPDF(reportProcessor, instanceReportSource, factura, false);


			}
			catch (Exception ex)
			{

				Util.HandleException(new ApplicationException("No se ha podido imprimir el recibo.", ex));
			}

		}

		/// <summary>
		/// Prints a receipt or payment order from a prepared FacturaVO on the comandera or page
		/// layout, then saves the PDF. The heading comes from DescripcionTipoComprobante. Only
		/// "ORDEN DE PAGO" changes the sentence to money handed over instead of received. Copies
		/// are sent as one job with the driver copy count.
		/// </summary>
		public static void ImprimirReciboPagoTelerik(FacturaVO factura)
		{
			try
			{
				// An empty receipt copy count is set to 1 and saved back to the configuration
				// before printing.
				if (string.IsNullOrEmpty(Configuraciones.reciboCopias))
				{
					Configuraciones.reciboCopias = "1";
					new OrquestadorParametros().GuardarConfiguraciones(Configuraciones);
				}
				int copias = int.Parse(Configuraciones.reciboCopias);

				Report report;
				// "ORDEN DE PAGO" is not on the comandera list, so payment orders always use the
				// page layout.
				bool esComandera = EsComandera(factura);
				if (esComandera)
                {
					if (ElleVex.Modelo.Cache.Configuraciones.Comandera62)
						report = new ReporteFacturaComandera62();
					else
						report = new ReporteFacturaComandera();
				}
				else report = new ReporteFacturaAlineada();
				ReportProcessor reportProcessor = new ReportProcessor();

				PrinterSettings currentP = new PrinterSettings();
				currentP.Copies = (short)copias;
				int margen = 30;
				int.TryParse(ConfigurationManager.AppSettings["facturaMargen"], out margen);
				if (esComandera)
					margen = 0;
				currentP.DefaultPageSettings.Margins = new Margins(margen, margen, margen, margen);

				report.DataSource = factura;

				InstanceReportSource instanceReportSource = new InstanceReportSource();
				instanceReportSource.ReportDocument = report;
				instanceReportSource.ReportDocument.PageSettings = new PageSettings();
				// MARGENES 				
				instanceReportSource.ReportDocument.PageSettings.Margins = new MarginsU(new Unit(margen, UnitType.Pixel));

				string cliente = string.Empty;
				if (factura.Cliente != null)
				{
					cliente = factura.Cliente.razonSocial;
				}

				if (!esComandera)
				{
					MostrarItemsReporte(report, "X", factura.DescripcionTipoComprobante, factura.numero);
					(((report.Items[2].Items[0] as Table))).Visible = false;
					(((report.Items[2].Items[1] as TextBox))).Visible = true;
					(((report.Items[2].Items[2] as TextBox))).Visible = true;
                    // A payment order reads "Entregamos la suma de…", and every other heading
                    // reads "Recibí(mos) la suma de…", with the total in words.
                    if(factura.DescripcionTipoComprobante == "ORDEN DE PAGO")
					    (((report.Items[2].Items[1] as TextBox))).Value = string.Format("Entregamos la suma de {0} pesos.", NumeroATexto.EnLetras(Convert.ToDouble(factura.total)));
                    else
                        (((report.Items[2].Items[1] as TextBox))).Value = string.Format("Recibí(mos) la suma de {0} pesos.", NumeroATexto.EnLetras(Convert.ToDouble(factura.total)));

					string textoConceptos = string.Format("En concepto de Pago Factura Nro. {0}", factura.numero);
                    // A non-empty TextoAdicional replaces the default "Pago Factura" concept.
                    // Example: "Anticipo" gives "En concepto de Anticipo".
                    if (!string.IsNullOrEmpty(factura.TextoAdicional))
                        textoConceptos = string.Format("En concepto de {0}", factura.TextoAdicional);

					if (factura.Pagos != null && factura.Pagos.Count > 0)
					{
						textoConceptos += Environment.NewLine;
						textoConceptos += Environment.NewLine;
						foreach (PagoVO p in factura.Pagos)
						{
							string tipoPago = Enum.GetName(typeof(TipoPagoEnum), p.IdTipoPago);
							textoConceptos += string.Format("{0} {1}", tipoPago, p.Importe.ToString("C2"));

							if (p.IdTipoPago == (int)TipoPagoEnum.Cheque)
							{
								ElleVex.Modelo.Entities.Banco b = new OrquestadorBancos().ObtenerBanco(p.IdBanco.Value);
								textoConceptos += string.Format(" Nro: {0} {1} Fecha venc: {2}", p.NumeroComprobante, b.nombre, p.FechaVencimiento.Value.ToString("dd/MM/yyyy"));
							}

							textoConceptos += Environment.NewLine;
						}
					}

					(((report.Items[2].Items[2] as TextBox))).Value = textoConceptos;
				} else
				{
					(((report.Items[0].Items["textBox13"]) as TextBox)).Visible = false;
					(((report.Items[0].Items["textBox14"]) as TextBox)).Visible = false;
					(((report.Items[0].Items["textBox15"]) as TextBox)).Visible = false;
					(((report.Items[0].Items["textBox17"]) as TextBox)).Visible = false;
					(((report.Items[0].Items["textBox13"]) as TextBox)).Value = "";
					(((report.Items[0].Items["textBox14"]) as TextBox)).Value = "";
					(((report.Items[0].Items["textBox15"]) as TextBox)).Value = "";
					(((report.Items[0].Items["textBox17"]) as TextBox)).Value = "";
					(((report.Items[0].Items["textBox42"]) as TextBox)).Visible = true;
					(((report.Items[0].Items["textBox41"]) as TextBox)).Visible = true;
					(((report.Items[0].Items["textBox42"]) as TextBox)).Value = string.Format("Recibí(mos) la suma de {0} pesos.", NumeroATexto.EnLetras(Convert.ToDouble(factura.total)));
					// Without a number the concept line on the comandera is left empty instead of
					// showing "Nro. " with nothing after it.
					if(!string.IsNullOrEmpty(factura.numero))
						(((report.Items[0].Items["textBox41"]) as TextBox)).Value = string.Format("En concepto de Pago Factura Nro. {0}", factura.numero);
					else
						(((report.Items[0].Items["textBox41"]) as TextBox)).Value = "";

					(((report.Items[1].Items["textBox3"]) as TextBox)).Visible = false;
					(((report.Items[1].Items["textBox6"]) as TextBox)).Visible = false;
					(((report.Items[1].Items["textBox9"]) as TextBox)).Visible = false;
					(((report.Items[1].Items["textBox11"]) as TextBox)).Visible = false;

					instanceReportSource.ReportDocument.PageSettings.PaperKind = System.Drawing.Printing.PaperKind.Custom;
					report.ReportParameters["cliente"].Value = cliente;
					report.ReportParameters["fecha"].Value = factura.fecha.ToString("dd/MM/yyyy hh:mm");
					report.ReportParameters["total"].Value = factura.total.ToString("N2");
					report.ReportParameters["numero"].Value = factura.numero ?? "";
					report.ReportParameters["cambio"].Value = factura.DescripcionTipoComprobante;
					report.ReportParameters["leyenda"].Value = string.Empty;
					report.ReportParameters["encabezado"].Value = string.Empty;
				}

				reportProcessor.PrintReport(instanceReportSource, currentP);

                // The returned path is not kept, so resultado keeps the value of an earlier print.
                GuardarPDF(reportProcessor, instanceReportSource, factura, false);


			}
			catch (Exception ex)
			{

				Util.HandleException(new ApplicationException("No se ha podido imprimir el recibo.", ex));
			}

		}


		/// <summary>
		/// Loads an HTML file into a WinForms WebBrowser and opens the print dialog once loading
		/// finishes. The method returns right after starting navigation. Only an exception while
		/// creating the browser or the Uri starts an external iexplore.exe process on the file.
		/// </summary>
		public static void ImprimirHTMLToPrinter(string archivoHTML)
		{
			if (string.IsNullOrEmpty(archivoHTML) || !File.Exists(archivoHTML))
			{
				Util.ShowWarning("Imprimir", "No ha seleccionado ninguna impresión");
				return;
			}
			try
			{
				// The browser prints only after DocumentCompleted fires. An exception while
				// setting it up falls back to opening the file in iexplore.
				WebBrowser wb = new WebBrowser();
				wb.DocumentCompleted += WebBrowserForPrinting_DocumentCompleted;
				// new Uri with a relative path throws UriFormatException, which sends the file to
				// the external process instead.
				wb.Url = new Uri(archivoHTML);
				return;
			}
			catch (Exception e) { BaseUtil.LogException(e); }
			// va con iexplore
			Process pr = new Process();
			pr.StartInfo.FileName = "iexplore.exe";
			pr.StartInfo.Arguments = archivoHTML;
			pr.Start();
		}

		/// <summary>
		/// Runs when the document has loaded. It opens the print dialog and then disposes the
		/// browser, so the handler works only once per browser instance.
		/// </summary>
		private static void WebBrowserForPrinting_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			try
			{
				WebBrowser wb = ((WebBrowser)sender);
				wb.ShowPrintDialog();
				wb.Dispose();
			} catch (Exception e2) {

				BaseUtil.LogException(e2);
			}
		}


		/// <summary>
		/// Like ImprimirHTMLToPrinter, but the loaded page is printed with no dialog. The Uri is
		/// required to be absolute, so a relative path falls back to the external process.
		/// </summary>
		public static void ImprimirDialog(string archivoHTML)
		{
			if (string.IsNullOrEmpty(archivoHTML) || !File.Exists(archivoHTML))
			{
				Util.ShowWarning("Imprimir", "No ha seleccionado ninguna impresión");
				return;
			}
			try
			{
				WebBrowser wb = new WebBrowser();
				wb.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(PrintDocument);
				wb.Url = new System.Uri(archivoHTML, System.UriKind.Absolute);
				return;
			}
			catch (Exception e) { BaseUtil.LogException(e); }
			// va con iexplore
			Process pr = new Process();
			pr.StartInfo.FileName = "iexplore.exe";
			pr.StartInfo.Arguments = archivoHTML;
			pr.Start();
		}

		/// <summary>
		/// Print sends the page straight to the default printer. The browser is then disposed, and
		/// this handler has no exception handling of its own.
		/// </summary>
		private static void PrintDocument(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			((WebBrowser)sender).Print();
			((WebBrowser)sender).Dispose();
		}

		public static void ImprimirVariasSATO(List<ProductoVO> productos, bool imprimirSegundoPrecio)
		{
			try
			{
				foreach (ProductoVO prod in productos)
				{
					// Under 10 labels, one job is sent with the copy count. From 10 up, one job is
					// sent per label.
					if (prod.cantidad < 10)
					{
						// The quantity is cut to an integer, so 2.7 labels prints 2. The same cut
						// applies in the per-label loop below.
						ImprimirSATO(prod, (int)prod.cantidad);
					}
					else
					{
						for (int i = 0; i < (int)prod.cantidad; i++)
							ImprimirSATO(prod, 1);
					}
				}
			}
			catch (Exception exc)
			{
				// With the WinForms setting, ImprimirSATO rethrows its errors, and they end up
				// here as a handled message.
				Util.HandleException(exc);
			}
		}

		/// <summary>
		/// Prints a product label on a SATO printer from the etiqueta.prn template in the Etiquetas
		/// folder one level above the application folder. Placeholders in the template are replaced
		/// by product values, and the template's quantity command sets the copy count. Startup
		/// failures show a warning and return. Print failures are thrown under WinForms and shown
		/// otherwise.
		/// </summary>
		public static void ImprimirSATO(ProductoVO prod, int copias)
		{
			try
			{
				string producto = prod.descripcion;
                string precio = string.Empty;
                if (prod.precio.HasValue)
                {
                    // Example: a price of 1234.56 prints as "1,235" without decimals or "1,234.56"
                    // with them in an en-US culture. A product without a price prints an empty
                    // price.
                    if (ElleVex.Modelo.Cache.Configuraciones.EtiquetaPrecioSinDecimales)
                        precio = prod.precio.Value.ToString("N0");
                    else
                        precio = prod.precio.Value.ToString("N2");
                }
				string codigo = prod.codigo;
				string precio2 = prod.precio2String;
				string talle = prod.talle;

                bool aparte = false;
                // The setting must parse as a boolean. Anything other than "true" or "false" in
                // any case leaves the price off the label.
                bool.TryParse(Configuraciones.impresoraEtiquetaPrecioEnEtiqueta, out aparte);

                string assemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                string dir = Path.GetDirectoryName(assemblyPath);
                var d = new DirectoryInfo(dir);
                string archivoEtiquetaPrn = Path.Combine(d.Parent.FullName, "Etiquetas", "etiqueta.prn");
                
                Print sato = new Print();

                string printer = Configuraciones.impresoraSATO;
                // Iniciar returns 1 on success. Any other value means the template or printer
                // could not be prepared, and ErrorNumero says why.
                int retValor = sato.Iniciar(archivoEtiquetaPrn, printer);
                if (retValor != 1)
                {
                    // Error 101 is reported as a missing printer and 103 as a missing template
                    // file. Any other number shows its raw code and description.
                    if (sato.ErrorNumero == 101)
                    {
                        Util.ShowWarningTopMost("SATO", $"No se encuentra la impresora '{printer}'");
                    }
                    else if (sato.ErrorNumero == 103)
                    {
                        Util.ShowWarningTopMost("SATO", $"No se encuentra la etiqueta '{archivoEtiquetaPrn}'");
                    }
                    else {
                        Util.ShowWarningTopMost("SATO", $"Error inesperado Iniciar {sato.ErrorNumero} {sato.ErrorDescripcion}");
                    }

                    BaseUtil.LogText($"Error {sato.ErrorNumero} {sato.ErrorDescripcion}");
                    return;
                }

                // "CODIGOLARGOAAAAAAAAA" is a prefix of the first placeholder, so the longer one
                // must be replaced first. Reversing the order would replace only part of the
                // longer token.
                sato.ReemplazarValores("CODIGOLARGOAAAAAAAAAAAAABCDEFGHIJK", codigo);
                sato.ReemplazarValores("CODIGOLARGOAAAAAAAAA", codigo);
                sato.ReemplazarValores("codigolargo123456789tallecolor", codigo);
                sato.ReemplazarValores("PRODUCTO", producto);
                sato.ReemplazarValores("PRECIO", aparte ? precio : string.Empty);
                // The size text gets a "Lts: " prefix when the paint-shop setting is on, and
                // "Talle " otherwise.
                if(Configuraciones.Pintureria)
                    sato.ReemplazarValores("TALLE", "Lts: " + talle);
                else
                    sato.ReemplazarValores("TALLE", "Talle " + talle);
                // The label template's Q1 quantity command is replaced with the requested copy
                // count, for example "Q3".
                sato.ReemplazarValores("Q1", "Q" + copias.ToString());

                // PrintLabel returns 1 on success. Any other value is logged together with its
                // error number and description.
                int valor = sato.PrintLabel();
                if (valor != 1)
                {
                    // Mostrar error de impresion de etiqueta
                    string err = $"Error {sato.ErrorNumero} {sato.ErrorDescripcion}";
                    BaseUtil.LogText(err);
                    // Under WinForms, errors are thrown to the caller. Otherwise they are shown in
                    // a topmost warning.
                    if(Configuraciones.WinForms)
                        throw new ApplicationException(err);

                    Util.ShowWarningTopMost("SATO", $"Error {sato.ErrorNumero} {sato.ErrorDescripcion}");
                }
            }
			catch (Exception exc)
			{
				// Under WinForms the exception goes up to the caller, including the one thrown
				// just above. Otherwise it is shown through Util.HandleException.
				if(Configuraciones.WinForms)
					throw;
				Util.HandleException(exc);
			}
		}

		/// <summary>
		/// Same SATO flow as the product overload, but it takes values that are already formatted.
		/// The size always gets the "Talle " prefix, with no paint-shop variant.
		/// </summary>
		public static void ImprimirSATO(string producto, string precio, string codigo, int copias, string precio2, string talle)
		{
			try
			{
                bool aparte = false;
                bool.TryParse(Configuraciones.impresoraEtiquetaPrecioEnEtiqueta, out aparte);

                string assemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
				string dir = Path.GetDirectoryName(assemblyPath);
				var d = new DirectoryInfo(dir);
                string archivoEtiquetaPrn = Path.Combine(d.Parent.FullName, "Etiquetas", "etiqueta.prn");
				Print sato = new Print();
				
				string printer = Configuraciones.impresoraSATO;
				int retValor = sato.Iniciar(archivoEtiquetaPrn, printer);
				if (retValor != 1)
				{
					if (sato.ErrorNumero == 101)
					{
						Util.ShowWarningTopMost("SATO", $"No se encuentra la impresora '{printer}'");
					}
                    else if (sato.ErrorNumero == 103)
                    {
                        Util.ShowWarningTopMost("SATO", $"No se encuentra la etiqueta '{archivoEtiquetaPrn}'");
                    }
                    else {
						Util.ShowWarningTopMost("SATO", $"Error inesperado Iniciar {sato.ErrorNumero} {sato.ErrorDescripcion}");
                    }

					BaseUtil.LogText($"Error {sato.ErrorNumero} {sato.ErrorDescripcion}");
					return;
				}

				sato.ReemplazarValores("CODIGOLARGOAAAAAAAAAAAAABCDEFGHIJK", codigo);
				sato.ReemplazarValores("CODIGOLARGOAAAAAAAAA", codigo);
				sato.ReemplazarValores("codigolargo123456789tallecolor", codigo);
				sato.ReemplazarValores("PRODUCTO", producto);
				sato.ReemplazarValores("PRECIO", aparte ? precio : string.Empty);
				sato.ReemplazarValores("TALLE", "Talle " + talle);
				sato.ReemplazarValores("Q1", "Q" + copias.ToString());
				
				int valor = sato.PrintLabel();
				if (valor != 1)
				{
					// Mostrar error de impresion de etiqueta
					string err = $"Error {sato.ErrorNumero} {sato.ErrorDescripcion}";
					BaseUtil.LogText(err);
					if(Configuraciones.WinForms)
						throw new ApplicationException(err);
					else
						Util.ShowWarningTopMost("SATO", $"Error {sato.ErrorNumero} {sato.ErrorDescripcion}");

				}

			}
			catch (Exception exc)
			{
				if(Configuraciones.WinForms)
					throw;
				else
					Util.HandleException(exc);
			}
		}

		/// <summary>
		/// Prints a label through the Brother b-PAC COM library. It opens an .lbx template named
		/// after the configured label mode, fills the named objects, and prints the requested
		/// copies. A missing mode, file or open failure throws an ApplicationException into the
		/// catch.
		/// </summary>
		public static void ImprimirBrother(string producto, string precio, string codigo, int copias, string precio2)
		{
			try
			{
				if(string.IsNullOrEmpty(ElleVex.Modelo.Cache.Configuraciones.impresoraEtiquetasModoImpresion))
					throw new ApplicationException("Debe definir una etiqueta en las configuraciones");

				bool aparte = false;
				bool.TryParse(Configuraciones.impresoraEtiquetaPrecioEnEtiqueta, out aparte);
				// When no second price is configured, precio2 is emptied, so the template name has
				// no " 2P" part and no second price prints.
				if (string.IsNullOrEmpty(Configuraciones.segundoPrecioEtiqueta)) precio2 = string.Empty;
				// The .lbx file name is built from mode and variant. For example mode "62" with
				// variant "x" and no price gives "62 x sin precio.lbx", and a second price adds "
				// 2P".
				string nombreArchivoEtiqueta = $"{ElleVex.Modelo.Cache.Configuraciones.impresoraEtiquetasModoImpresion} {ElleVex.Modelo.Cache.Configuraciones.impresoraEtiquetasModo}{(!aparte ? " sin precio" : string.Empty)}{(!string.IsNullOrEmpty(precio2) ? " 2P" : string.Empty)}.lbx";
				string assemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
				string dir = Path.GetDirectoryName(assemblyPath);
				var d = new DirectoryInfo(dir);
				string docPath = Path.Combine(d.Parent.FullName, "Etiquetas", nombreArchivoEtiqueta);
				// The template must exist in the Etiquetas folder one level above the application
				// folder.
				if (!File.Exists(docPath))
					throw new ApplicationException($"No se encuentra la etiqueta '{nombreArchivoEtiqueta}'");

				bpac.IDocument doc = new bpac.DocumentClass();
				if (!doc.Open(docPath))
					throw new ApplicationException($"No se puede abrir la etiqueta {docPath}");

				doc.SetMarginLeftRight(0, 0);
				// GetObject gives null when the template has no object with that name, and each
				// assignment below is skipped in that case. Templates can therefore omit fields.
				bpac.Object oProducto = doc.GetObject("producto");
				bpac.Object oCodigo = doc.GetObject("codigo");
				bpac.Object oPrecio = doc.GetObject("precio");
				bpac.Object oPrecio2 = doc.GetObject("precio2");
				if (oProducto != null )
				{
					oProducto.Text = producto;
				}
				if (oCodigo != null )
				{
					oCodigo.Text = codigo;
				}
				// Both prices print with a "$ " prefix, and only when the price setting is on.
				// Example: "1,234.56" becomes "$ 1,234.56".
				if (oPrecio != null && aparte)
				{
					oPrecio.Text = $"$ {precio}";
				}
				if (oPrecio2 != null && aparte)
				{
					oPrecio2.Text = $"$ {precio2}";
				}

				// Print quality is the library default unless the high-quality setting is on. The
				// same option is passed to both StartPrint and PrintOut.
				var printOptions = bpac.PrintOptionConstants.bpoDefault;
				if (Configuraciones.BrotherAltaCalidad)
					printOptions = bpac.PrintOptionConstants.bpoQuality;

				// The order matters: StartPrint opens the job under a name containing the code,
				// PrintOut adds the copies, EndPrint sends it, and Close releases the template.
				doc.StartPrint($"Etiqueta {codigo}", printOptions);

				doc.PrintOut(copias, printOptions);
				doc.EndPrint();
				doc.Close();
			}
			catch (Exception ex)
			{
				// Under WinForms the exception goes up to the caller. Otherwise it is shown
				// through Util.HandleException.
				if (Configuraciones.WinForms)
				{
					// A failure to create the b-PAC COM object mentions CLSID, and is shown as
					// "install b-PAC".
					if (ex.Message.Contains("CLSID")) throw new ApplicationException("Debe instalar Brother BPAC");
					throw;
					
				}
				else
					Util.HandleException(ex);
			}
		}

		/// <summary>
		/// Prints each product on the Brother printer. Despite its name, the precio2 variable holds
		/// the formatted first price, and the product's second price text is passed separately.
		/// Quantities are cut to integers for the copy count.
		/// </summary>
		public static void ImprimirVariasBrother(List<ProductoVO> productos, bool imprimirSegundoPrecio)
		{
			try
			{
				foreach (ProductoVO prod in productos)
				{
					string precio2 = string.Empty;
					if (prod.precio.HasValue)
					{
						if (ElleVex.Modelo.Cache.Configuraciones.EtiquetaPrecioSinDecimales)
							precio2 = prod.precio.Value.ToString("N0");
						else
							precio2 = prod.precio.Value.ToString("N2");
					}

					ImprimirBrother(prod.descripcion, precio2, prod.codigo, (int)prod.cantidad, prod.precio2String);
				}
			}
			catch (Exception exc)
			{
				Util.HandleException(exc);
			}
		}

		/// <summary>
		/// Chooses the label printer path. An empty brand or "Ninguna" uses the report-based
		/// labels. Otherwise the brand text decides: text containing "brother" goes to Brother,
		/// "sato" goes to SATO, and any other text goes to Zebra.
		/// </summary>
		public static void ImprimirVarias(List<ProductoVO> lista)
		{
			bool imprimirSegundoPrecio = !string.IsNullOrEmpty(Configuraciones.segundoPrecioEtiqueta);
			if (!string.IsNullOrEmpty(Configuraciones.impresoraEtiquetasMarca) &&
				Configuraciones.impresoraEtiquetasMarca != "Ninguna")
			{
				string marca = Configuraciones.impresoraEtiquetasMarca.ToLower();
				// The brand is lower-cased only when it comes from the configuration. Text read
				// from etiquetadora.txt is used as it is, so it must be written in lower case to
				// match.
				var archivoEtiq = BaseUtil.ArchivoCarpetaCC("etiquetadora.txt");
				// If etiquetadora.txt exists, its content picks the label printer brand instead of
				// the configured brand. Any brand other than brother or sato goes to Zebra.
				if (File.Exists(archivoEtiq))
					marca = File.ReadAllText(archivoEtiq);
                // The chosen brand text is logged before dispatching, so the path taken can be
                // checked in the log.
                BaseUtil.LogText(marca);
                if (marca.Contains("brother"))
				{
					ImprimirVariasBrother(lista, imprimirSegundoPrecio);
				}
				else if(marca.Contains("sato"))
				{
					// SATO
					ImprimirVariasSATO(lista, imprimirSegundoPrecio);
				} else
				{
					// Zebra
					ImprimirVariasZebra(lista, imprimirSegundoPrecio);
				}
			}
			else
			{
				ImprimirVariasTelerik(lista, imprimirSegundoPrecio);
			}
		}

		/// <summary>
		/// Formats each product's price as the SATO path does and prints it on the Zebra printer.
		/// Quantities are cut to integers for the copy count.
		/// </summary>
		public static void ImprimirVariasZebra(List<ProductoVO> productos, bool imprimirSegundoPrecio)
		{
			try
			{
				foreach (ProductoVO prod in productos)
				{
					string precio = string.Empty;
					if (prod.precio.HasValue)
					{
						if (ElleVex.Modelo.Cache.Configuraciones.EtiquetaPrecioSinDecimales)
							precio = prod.precio.Value.ToString("N0");
						else
							precio = prod.precio.Value.ToString("N2");
					}
					ImprimirZebra(prod.descripcion, precio, prod.codigo, (int)prod.cantidad, prod.precio2String, prod.talle, prod.color);
				}
			}
			catch (Exception exc)
			{
				Util.HandleException(exc);
			}
		}

		/// <summary>
		/// Prints product labels with a report layout on the default printer, one report row per
		/// label. The layout is chosen from the configured label mode and whether a second price is
		/// configured. Column spacing and barcode type come from the application settings. A
		/// missing label mode throws and is shown through Util.HandleException.
		/// </summary>
		public static void ImprimirVariasTelerik(List<ProductoVO> productos, bool imprimirSegundoPrecio)
		{
			try
			{
				Report reporte;
				ReportProcessor reportProcessor = new ReportProcessor();

				PrinterSettings currentP = new PrinterSettings();
				currentP.Copies = (short)1;

				int[] m = Configuraciones.MargenesEtiquetas;
				currentP.DefaultPageSettings.Margins = new Margins(m[0], m[1], m[2], m[3]);

				string modoImpresionEtiqueta = Configuraciones.impresoraEtiquetasModoImpresion;
				if (modoImpresionEtiqueta == null)
					throw new ApplicationException("Debe definir una etiqueta en las configuraciones");

				int separacionEtiquetasEnPx = 0;
				string codigoBarras = ConfigurationManager.AppSettings["etiquetaCodigoBarras"];
				// A missing or non-numeric spacing setting leaves the label columns 0 pixels
				// apart.
				int.TryParse(ConfigurationManager.AppSettings["etiquetaSeparacionEtiquetasPx"], out separacionEtiquetasEnPx);
				List<ProductoVO> prods = new List<ProductoVO>();

				bool aparte = false;
				bool.TryParse(Configuraciones.impresoraEtiquetaPrecioEnEtiqueta, out aparte);

				foreach (ProductoVO p in productos)
				{
					// Each product is repeated once per unit, so the report prints one label per
					// row. A fractional quantity rounds up: 2.5 gives 3 labels.
					for (int i = 0; i < p.cantidad; i++)
					{
						prods.Add(new ProductoVO()
						{
							codigo = p.codigo,
							descripcion = p.descripcion,
							precioString = aparte ? $"$ {p.precio}" : string.Empty,
							precio2String = aparte ? $"$ {p.precio2String}" : string.Empty
						}
						);
					}
				}

				// Mode "64SC" has no two-price layout, so with a second price it falls back to the
				// 64 two-price layout like any other unknown mode.
				if (imprimirSegundoPrecio)
				{
					switch (modoImpresionEtiqueta)
					{
						case "64": reporte = new Etiqueta642P(); break;
						case "65": reporte = new Etiqueta652P(); break;
						default: reporte = new Etiqueta642P(); break;
					}
				}
				else
				{
					switch (modoImpresionEtiqueta)
					{
						case "64": reporte = new Etiqueta64(); break;
						case "65": reporte = new Etiqueta65(); break;
						case "64SC": reporte = new Etiqueta64SC(); break;
						default: reporte = new Etiqueta64(); break;
					}
				}

				// Without a price on the label, the price fields in the template are blanked.
				if (!aparte)
				{
					try
					{
						(((reporte.Items["detail"].Items["textBox1"]) as TextBox)).Value = "";
						// textBox3 is emptied only when the layout has it. The three-column and
						// two-price layouts can differ here.
						if ((((reporte.Items["detail"].Items["textBox3"]) as TextBox)) != null)
						{
							(((reporte.Items["detail"].Items["textBox3"]) as TextBox)).Value = "";
						}
					}
					catch (Exception exc)
					{
						BaseUtil.LogException(exc);
					}

				}

				var detalle = (reporte.Items["detail"]) as DetailSection;
				// The configured pixel spacing goes between the label columns of the detail
				// section.
				detalle.ColumnSpacing = new Unit(separacionEtiquetasEnPx, UnitType.Pixel);
				// The symbology name must match a Telerik SymbologyType exactly, or Enum.Parse
				// throws. Template 64SC has no barcode.
				if (!string.IsNullOrEmpty(codigoBarras) && modoImpresionEtiqueta != "64SC")
				{
					(reporte.Items["detail"].Items["barcode1"] as Barcode).Symbology = (Barcode.SymbologyType)System.Enum.Parse(typeof(Barcode.SymbologyType), codigoBarras);
				}
				reporte.DataSource = prods;

				InstanceReportSource instanceReportSource = new InstanceReportSource();
				instanceReportSource.ReportDocument = reporte;

				reportProcessor.PrintReport(instanceReportSource, currentP);
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		/// <summary>
		/// Prints one product's label copies with a report layout on a printer picked in a print
		/// dialog. Cancelling the dialog returns without printing or any message. A non-empty
		/// precio2 switches to the two-price layout.
		/// </summary>
		public static void ImprimirTelerik(string producto, string precio, string codigo, int copias, string precio2)
		{
			try
			{
				Report reporte;
				ReportProcessor reportProcessor = new ReportProcessor();
				PrintDialog pd = new PrintDialog();
				if (pd.ShowDialog() != DialogResult.OK)
					return;
				PrinterSettings currentP = pd.PrinterSettings;

				int[] m = Configuraciones.MargenesEtiquetas;
				currentP.DefaultPageSettings.Margins = new Margins(m[0], m[1], m[2], m[3]);

				List<ProductoVO> prods = new List<ProductoVO>();

				bool aparte = false;
				bool.TryParse(Configuraciones.impresoraEtiquetaPrecioEnEtiqueta, out aparte);

				// One row is added per copy, so the report prints as many labels as copias. Zero
				// or a negative value produces no rows.
				for (int i = 0; i < copias; i++)
					prods.Add(new ProductoVO()
					{
						codigo = codigo,
						descripcion = producto,
						precioString = aparte ? $"$ {precio}" : string.Empty,
						precio2String = aparte ? $"$ {precio2}" : string.Empty
					}
					);

				string modoImpresionEtiqueta = ElleVex.Modelo.Cache.Configuraciones.impresoraEtiquetasModoImpresion;
				if (modoImpresionEtiqueta == null)
					throw new ApplicationException("Debe definir una etiqueta en las configuraciones");

				int separacionEtiquetasEnPx = 0;
				string codigoBarras = ConfigurationManager.AppSettings["etiquetaCodigoBarras"];
				int.TryParse(ConfigurationManager.AppSettings["etiquetaSeparacionEtiquetasPx"], out separacionEtiquetasEnPx);

				// Here the two-price layout depends on the precio2 argument and not on the
				// second-price setting that ImprimirVariasTelerik reads.
				if (!string.IsNullOrEmpty(precio2))
				{
					switch (modoImpresionEtiqueta)
					{
						case "64": reporte = new Etiqueta642P(); break;
						case "65": reporte = new Etiqueta652P(); break;
						default: reporte = new Etiqueta642P(); break;
					}
				}
				else
				{
					switch (modoImpresionEtiqueta)
					{
						case "64": reporte = new Etiqueta64(); break;
						case "65": reporte = new Etiqueta65(); break;
						case "64SC": reporte = new Etiqueta64SC(); break;
						default: reporte = new Etiqueta64(); break;
					}
				}

				var detalle = (reporte.Items["detail"]) as DetailSection;
				detalle.ColumnSpacing = new Unit(separacionEtiquetasEnPx, UnitType.Pixel);
				if (!string.IsNullOrEmpty(codigoBarras) && modoImpresionEtiqueta != "64SC")
				{
					(reporte.Items["detail"].Items["barcode1"] as Barcode).Symbology = (Barcode.SymbologyType)System.Enum.Parse(typeof(Barcode.SymbologyType), codigoBarras);
				}
				reporte.DataSource = prods;

				InstanceReportSource instanceReportSource = new InstanceReportSource();
				instanceReportSource.ReportDocument = reporte;

				reportProcessor.PrintReport(instanceReportSource, currentP);
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		/// <summary>
		/// Builds Zebra printer instructions for one label and sends them once per copy. The
		/// printer is the configured Zebra printer, or the first installed printer whose name looks
		/// like a Zebra. A missing label mode throws, and errors are rethrown under WinForms.
		/// </summary>
		public static void ImprimirZebra(string producto, string precio, string codigo, int copias, string precio2, string talle = null, string color = null)
		{
			try
			{
                if (string.IsNullOrEmpty(ElleVex.Modelo.Cache.Configuraciones.impresoraEtiquetasModoImpresion))
                    throw new ApplicationException("Debe definir una etiqueta en las configuraciones");

                bool aparte = false;
				bool.TryParse(Configuraciones.impresoraEtiquetaPrecioEnEtiqueta, out aparte);

				// A second price is printed only when a second-price label is configured.
				bool masdeUno = !string.IsNullOrEmpty(Configuraciones.segundoPrecioEtiqueta);
				string modoImpresionEtiqueta = ElleVex.Modelo.Cache.Configuraciones.impresoraEtiquetasModoImpresion;

                // Prices get a "$" prefix with no space: "1,234.56" becomes "$1,234.56". The first
                // price is emptied when the price setting is off, and the second is emptied when
                // no second price is configured.
                precio = string.IsNullOrEmpty(precio) || aparte == false ? string.Empty : string.Format("${0}", precio);
				precio2 = string.IsNullOrEmpty(precio2) || masdeUno == false ? string.Empty : string.Format("${0}", precio2);
				// The margins are joined in the order left, right, top, bottom, separated by
				// semicolons.
				string margenes = string.Format("{0};{1};{2};{3}", Configuraciones.margenEtiquetaIzquierdo, Configuraciones.margenEtiquetaDerecho, Configuraciones.margenEtiquetaSuperior, Configuraciones.margenEtiquetaInferior);
				// With no label margins set, the joined string is ";;;", and it is passed as null
				// so the label uses its defaults.
				if (margenes == ";;;") margenes = null;
				// Double templates print two labels per job, so copies are halved: 5 becomes 2. A
				// result of 0 is raised to 1.
				if (modoImpresionEtiqueta.ToUpper().Contains("DOBLE") || modoImpresionEtiqueta.ToUpper().Contains("DOUBLE"))
					copias /= 2;
				if (copias == 0) copias = 1;
				ImpresoraZebraLabel zl = new ImpresoraZebraLabel(producto, precio, precio2, codigo, modoImpresionEtiqueta, codigo, margenes, talle, color);
				// ToZebraInstruction builds the printer command text once, and the same text is
				// sent for every copy.
				string contents = zl.ToZebraInstruction();

				string nombreImpresora = Configuraciones.impresoraZebra;

				if (string.IsNullOrEmpty(nombreImpresora))
					nombreImpresora = ObtenerNombreImpresoraZebra();

				BaseUtil.LogText($"nombreImpresora: {nombreImpresora}  copias: {copias}");

				// One print job is sent per copy. A copy count of 5 on a double template was
				// halved above to 2 jobs.
				for (int i = 0; i < copias; i++)
				{
					new Com.SharpZebra.Printing.ZebraPrinter(nombreImpresora).Print(contents);
				}

			}
			catch (Exception ex)
			{
				BaseUtil.LogException(ex);
				if(Configuraciones.WinForms)
					throw;
				Util.HandleException(ex);
			}
		}

		/// <summary>
		/// Returns the first installed printer whose name contains "zdesigner" or "zebra", in any
		/// case.
		/// </summary>
		private static string ObtenerNombreImpresoraZebra()
		{
			foreach (String printer in PrinterSettings.InstalledPrinters)
			{
				if (printer.ToLower().Contains("zdesigner") || printer.ToLower().Contains("zebra"))
				{
					return printer;
				}
			}
			// If no printer name contains zdesigner or zebra, a fixed printer name is used.
			return "ZDesigner TLP 2844";
		}

		/// <summary>
		/// Returns the first installed printer whose name contains the given text, ignoring case,
		/// or null when none matches. nombre must not be null.
		/// </summary>
		private static string ObtenerNombreImpresora(string nombre)
		{
			foreach (String printer in PrinterSettings.InstalledPrinters)
			{
				if (printer.ToLower().Contains(nombre.ToLower()))
				{
					return printer;
				}
			}
			return null;
		}

		/// <summary>
		/// Prints the plain-text ticket on the default printer through a PrintDocument. Each line
		/// of the ticket is drawn by the PrintPage handler below.
		/// </summary>
		public static void ImprimirGenericText(FacturaVO factura)
		{
			// The print handler reads the invoice from the static facturaPrint, so it must be set
			// before Print() runs. Printing two tickets at once from different threads would mix
			// them up.
			facturaPrint = factura;
			System.Drawing.Printing.PrintDocument documento = new System.Drawing.Printing.PrintDocument();
			documento.DocumentName = string.Format("Comprobante Nro. {0}", factura.numero);
			documento.PrintPage += new PrintPageEventHandler(PrintTextFileHandler);
			// Print runs the PrintPage handler before it returns, so facturaPrint is read while
			// this call is still active.
			documento.Print();
		}

		/// <summary>
		/// Draws the whole text ticket on one page. The order is: optional header file, date,
		/// ticket heading, shop lines, seller and client, detail rows, VAT and total rows, the
		/// exchange text, and then the footer file or blank padding. Widths come from _maxChars,
		/// and every row is drawn at the left edge.
		/// </summary>
		private static void PrintTextFileHandler(object sender, PrintPageEventArgs ppeArgs)
		{
			// The text ticket is laid out by counting characters, so page margins are cleared and
			// every row starts at x = 0.
			ppeArgs.PageSettings.Margins = new Margins(0, 0, 0, 0);
			System.Drawing.Graphics g = ppeArgs.Graphics;
			int renglon = 0;
			int maxDesc = 14;
			List<FacturaDetalleVO> detalles;

			if (File.Exists(BaseUtil.ArchivoCarpetaCC("info_comandera.txt")))
			{
				using (StreamReader sr = File.OpenText(BaseUtil.ArchivoCarpetaCC("info_comandera.txt")))
				{
					string linea = sr.ReadLine();
					// The first line of info_comandera.txt sets the character width of the whole
					// ticket. A 40-character first line makes every padded and centred row 40
					// wide.
					if (linea != null)
						_maxChars = linea.Length;
					if (_maxChars < 30) maxDesc = 14;
					while (linea != null)
					{
						PrintStringLine(linea, renglon, g);
						renglon++;
						linea = sr.ReadLine();
					}
				}
			}

			// Each PrintStringLine call draws one row at renglon times the font height, so renglon
			// must go up after every printed line or the next line overwrites it.
			PrintStringLine(string.Empty, renglon, g);
			renglon++;
			PrintStringLine(string.Empty, renglon, g);
			renglon++;
			// The date is right-aligned to the ticket width. At 33 columns the 10-character date
			// gets 23 leading spaces.
			PrintStringLine(DateTime.Today.ToString("dd/MM/yyyy").PadLeft(_maxChars), renglon, g);
			renglon++;

			if (File.Exists(BaseUtil.ArchivoCarpetaCC("info_comandera_pie.txt")))
			{
				// If there is a footer file, the ticket shows its number in the header. Otherwise
				// it shows the "not valid as an invoice" text instead.
				PrintStringLine(string.Format("TICKET NRO. {0}", facturaPrint.numero).PadLeft(_maxChars), renglon, g);
				renglon++;
			}
			else
			{
				// Center pads the text to _maxChars so it sits in the middle of the row.
				PrintStringLine(TextoTicket.Center("TICKET", _maxChars), renglon, g);
				renglon++;
				PrintStringLine(TextoTicket.Center("NO VALIDO COMO FACTURA", _maxChars), renglon, g);
				renglon++;
			}

			PrintStringLine(string.Empty, renglon, g);
			renglon++;

			// ImprimirReporteTelerik read these lines into facturaPrint before calling the text
			// path. Here the file check only decides whether they are printed.
			if (File.Exists(BaseUtil.ArchivoCarpetaCC("info_factura.txt")))
			{
				PrintStringLine(facturaPrint.TextoAdicionalNombreComercio1, renglon, g);
				renglon++;
				PrintStringLine(facturaPrint.TextoAdicionalNombreComercio2, renglon, g);
				renglon++;
				PrintStringLine(facturaPrint.TextoAdicionalNombreComercio3, renglon, g);
				renglon++;
				PrintStringLine(facturaPrint.TextoAdicionalNombreComercio4, renglon, g);
				renglon++;
				PrintStringLine(facturaPrint.TextoAdicionalNombreComercio5, renglon, g);
				renglon++;
				PrintStringLine(facturaPrint.TextoAdicionalNombreComercio6, renglon, g);
				renglon++;
				PrintStringLine(facturaPrint.TextoAdicionalNombreComercio7, renglon, g);
				renglon++;
			}

			PrintStringLine(string.Empty, renglon, g);
			renglon++;

			if (!string.IsNullOrEmpty(facturaPrint.Vendedor))
			{
				// Seller and client rows are cut to the ticket width by ObtenerDesc instead of
				// wrapping.
				PrintStringLine(ObtenerDesc("VENDEDOR: " + facturaPrint.Vendedor, _maxChars), renglon, g);
				renglon++;
			}
			if (facturaPrint.Cliente != null && !string.IsNullOrEmpty(facturaPrint.Cliente.razonSocial))
			{
				PrintStringLine(ObtenerDesc("CLIENTE: " + facturaPrint.Cliente.razonSocial, _maxChars), renglon, g);
				renglon++;
			}

			PrintStringLine(string.Empty, renglon, g);
			renglon++;

			// The same split between the A breakdown and the B/C breakdown as the report path
			// decides which detail lines and discounts are listed.
			if (facturaPrint.EsFacturaResponsable())
				detalles = facturaPrint.ObtenerDetallesYDescuentosA();
			else
				detalles = facturaPrint.ObtenerDetallesYDescuentosBC();

			// Below 23 columns a detail row does not fit on one line, so each item is printed as
			// two rows: quantity and description, then unit price and amount.
			if (_maxChars < 23)
				PrintStringLine("CANT. DESC. P/U IMP.", renglon, g);
			else
				PrintStringLine("CANT. DESCRIPCION   P/U  IMPORTE", renglon, g);
			renglon++;

			foreach (FacturaDetalleVO detalle in detalles)
			{
				if (_maxChars < 23)
				{
					// On narrow tickets the description gets 18 characters on its own row. The
					// numbers go on the following row.
					PrintStringLine(GetTextoRenglon22(detalle, 18, false), renglon, g);
					renglon++;
					// The second row of a narrow item prints only price and amount.
					// GetTextoRenglon22 does not use maxDesc when soloImporte is true.
					PrintStringLine(GetTextoRenglon22(detalle, maxDesc, true), renglon, g);
					renglon++;
				}
				else
				{
					// Wide tickets fit quantity, a 9-character description, unit price and amount
					// on one row.
					PrintStringLine(GetTextoRenglon(detalle, maxDesc), renglon, g);
					renglon++;
				}
			}

			if (facturaPrint.EsFacturaResponsable())
			{
				PrintStringLine(string.Empty, renglon, g);
				renglon++;
				// Responsible-type invoices print subtotal and both VAT amounts, with index 2 as
				// 21% and index 1 as 10.5%.
				PrintStringLine(GetTextoRenglon("SUBTOTAL", facturaPrint.subtotal), renglon, g);
				renglon++;
				PrintStringLine(GetTextoRenglon("IVA 21%", facturaPrint.importeIVA[2]), renglon, g);
				renglon++;
				PrintStringLine(GetTextoRenglon("IVA 10,5%", facturaPrint.importeIVA[1]), renglon, g);
				renglon++;
			}

			PrintStringLine(string.Empty, renglon, g);
			renglon++;

			// The TOTAL row is left out when the total is zero or negative.
			if (facturaPrint.total > 0)
			{
				PrintStringLine(GetTextoRenglon("TOTAL", facturaPrint.total), renglon, g);
				renglon++;
			}

			try
			{
				// The configured exchange text prints on every text ticket, not only on exchange
				// tickets. A failure here is logged, and the footer still prints.
				PrintStringLine(string.Empty, renglon, g);
				renglon++;
				PrintStringLine(Configuraciones.ticketCambioTexto, renglon, g);
				renglon++;
			}
			catch (Exception exc)
			{
				BaseUtil.LogException(exc);
			}

			if (File.Exists(BaseUtil.ArchivoCarpetaCC("info_comandera_pie.txt")))
			{
				using (StreamReader sr = File.OpenText(BaseUtil.ArchivoCarpetaCC("info_comandera_pie.txt")))
				{
					string linea = sr.ReadLine();
					while (linea != null)
					{
						PrintStringLine(linea, renglon, g);
						renglon++;
						linea = sr.ReadLine();
					}
				}
			}
			else
			{
				// Without a footer file, six blank rows and a dot end the ticket.
				for (int i = 0; i < 6; i++)
				{
					PrintStringLine(string.Empty, renglon, g);
					renglon++;
				}
				PrintStringLine(".", renglon, g);
				renglon++;
			}

			// The handler waits one second before ending the page. HasMorePages is always false,
			// so the whole ticket is one page however long it is.
			System.Threading.Thread.Sleep(1000);
			ppeArgs.HasMorePages = false;
		}

		private static string GetNumeroRenglon(decimal numero)
		{
			// This normalises the N2 text to comma decimals with no thousands separator, whatever
			// the culture. "1,234.50" becomes "1234,50" and "1.234,50" becomes "1234,50".
			string texto = numero.ToString("N2");
			// With no thousands separator only one symbol is present and the text is returned as
			// formatted. Under a dot-decimal culture 12.5 stays "12.50".
			if (texto.Contains(".") && texto.Contains(","))
			{
				// The decimal separator is whichever symbol comes last. If the dot comes first it
				// is the thousands separator and is removed.
				if (texto.LastIndexOf(".") < texto.LastIndexOf(","))
				{
					texto = texto.Replace(".", "");
				}
				else
				{
					texto = texto.Replace(",", "");
					texto = texto.Replace(".", ",");
				}
			}
			return texto;
		}

		/// <summary>
		/// Builds one detail row for tickets of 23 or more columns. Quantity and the cut
		/// description come first, then the price and amount each padded to 7. PadLeft never
		/// truncates, so an 8-character amount such as "12345,00" makes the row wider than planned.
		/// </summary>
		private static string GetTextoRenglon(FacturaDetalleVO renglon, int maxDesc)
		{
			string importe = GetNumeroRenglon(renglon.total);
			string precio = GetNumeroRenglon(renglon.precio);
			// The description is cut to maxDesc - 5 characters. With maxDesc = 14 that is 9, which
			// leaves room for the quantity and the two 7-wide numbers.
			string texto = string.Format("{0} {1}", renglon.cantidad.ToString().PadRight(2), ObtenerDesc(renglon.descripcion, maxDesc - 5));
			// A row with a zero or negative total shows only quantity and description, padded to
			// the ticket width.
			if (renglon.total > 0)
				return string.Format("{0} {1} {2}", texto, precio.PadLeft(7), importe.PadLeft(7));
			else
				return texto.PadRight(_maxChars);
		}

		/// <summary>
		/// Builds the two rows of a narrow-ticket item. Without soloImporte it returns the quantity
		/// and description cut to maxDesc. With soloImporte it returns three spaces, then price and
		/// amount each padded to 7. Both rows are padded to _maxChars.
		/// </summary>
		private static string GetTextoRenglon22(FacturaDetalleVO renglon, int maxDesc, bool soloImporte = false)
		{
			if (!soloImporte)
				return string.Format("{0} {1}", renglon.cantidad.ToString().PadRight(2), ObtenerDesc(renglon.descripcion, maxDesc)).PadRight(_maxChars);

			string importe = GetNumeroRenglon(renglon.total);
			string precio = GetNumeroRenglon(renglon.precio);
			return string.Format("   {0} {1}", precio.PadLeft(7), importe.PadLeft(7)).PadRight(_maxChars);
		}

		/// <summary>
		/// Builds a label-and-amount row for subtotal, VAT and total. A label longer than _maxChars
		/// - 11, or an amount longer than 10 in C2 format, is not cut and makes the row wider than
		/// the ticket.
		/// </summary>
		private static string GetTextoRenglon(string texto, decimal monto)
		{
			// The label is padded to _maxChars - 11 and the amount to 10. With the one separating
			// space the row is exactly _maxChars wide; at 33 that is 22 + 1 + 10.
			return string.Format("{0} {1}", texto.PadRight(_maxChars - 11), monto.ToString("C2").PadLeft(10));
		}

		/// <summary>
		/// Example: with count 9, "Camisa azul" becomes "Camisa az", and any text of 9 characters
		/// or fewer is returned whole.
		/// </summary>
		private static string ObtenerDesc(string p, int count)
		{
			// This cuts text to at most count characters. A null p throws here, so callers must
			// pass a string.
			if (p.Length < count)
				return p;
			else
				return p.Substring(0, count);
		}

		private static void PrintStringLine(string text, int count, System.Drawing.Graphics g)
		{
			// A 10-point generic monospace font gives each character the same width, so the padded
			// columns line up. A new font is created for every row.
			System.Drawing.Font fuente = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 10f);
			// The row's vertical position is row index times the height of a 10pt monospace font.
			// This keeps the spacing the same on every printer.
			float y = count * fuente.GetHeight(g);
			// Rows are drawn in black at x = 0 with default string formatting. Text longer than
			// the paper width is clipped by the printer and does not wrap.
			g.DrawString(text, fuente, System.Drawing.Brushes.Black, 0f, y, new System.Drawing.StringFormat());
		}
	}
}
