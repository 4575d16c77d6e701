/*
 * Runs test operations on fiscal printers from a popup, using the printer family in
 * OperationCombo, the port in ConnectionCombo and the speed in BaudRateCombo. Five button handlers
 * each switch on the family text and send the work to a method for that printer driver; each
 * handler catches, logs and shows any exception. There are three driver styles. EpsonTicket and
 * HasarTicket open a serial port through CreateEpsonTicket or CreateHasarTicket and end with
 * IF_CLOSE, HasarImpresoraFiscalRG3561 connects to an IP address, and the static Impresora is
 * configured, connected and then disconnected. The PrinterModelCombo text picks the document to
 * print: its first entry gives a framed slip with no fiscal value, its second a Z close, and any
 * other entry a fiscal document built from that text.
 */
#region

using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ElleVex.ImpresoraFiscal;
using static ElleVex.Modelo.Cache;
using hfl.argentina;
using FiscalNET;
using Wpf.Library;
using Util = Wpf.Library.Util;
using BaseLibrary;
using PuntoDeVenta.Hasar;

#endregion


namespace PuntoDeVenta
{
	/// <summary>
	/// Interaction logic for ControlFiscal.xaml
	/// </summary>
	public sealed partial class ControlFiscal : IPopupChild
	{
		public ControlFiscal()
		{
			InitializeComponent();
			// The box starts with the saved address. The RG3561 Z, daily-close and audit methods
			// read the box, while AbrirYCerrarComprobanteFiscalBEMATECHEP1000 reads
			// Configuraciones.IPFiscal2G directly, so edits typed into the box don't reach that
			// method.
			IpAddressTextBox.Text = Configuraciones.IPFiscal2G;
			// The documents and headers that the buttons compare their texts with.
			Llenar(PrinterModelCombo, -210769571, -210769442, -210821372, -210821364, -210821356, -210821348, -210821338, -210821328);
			// Both header combos get the same four texts in the same order. getEncabezado1 and
			// getEncabezado2 map each text back to a value, so a text added here needs a matching
			// branch there or it falls to their empty-string result.
			Llenar(Header1Combo, -210770451, -210770437, -210781148, -210770425);
			Llenar(Header2Combo, -210770451, -210770437, -210781148, -210770425);
		}

		/// <summary>
		/// Adds one ComboBoxItem per text id, in argument order, with the looked-up text as
		/// Content. The comparisons elsewhere match on that Content string, so the order of ids
		/// sets which entry each index means.
		/// </summary>
		private static void Llenar(ComboBox combo, params int[] textos)
		{
			foreach (int texto in textos)
				combo.Items.Add(new ComboBoxItem { Content = global::StringTable.Lookup(texto) });
			// Selecting index 0 gives each combo filled here a starting selection, which the later
			// (SelectedValue as ComboBoxItem).Content reads depend on.
			combo.SelectedIndex = 0;
		}

		private void AbrirYCerrarComprobanteNoFiscal(object sender, RoutedEventArgs e)
		{
			try
			{
				// A missing selection, or an item that is not a ComboBoxItem, throws a
				// NullReferenceException that the catch below reports. OperationCombo always has a
				// selection from SelectedIndex 0, as ConnectionCombo has.
				var operacion = (OperationCombo.SelectedValue as ComboBoxItem).Content.ToString();
				var puerto = (ConnectionCombo.SelectedValue as ComboBoxItem).Content.ToString();

				// The case labels must equal the OperationCombo item text exactly. A text that
				// matches no label does nothing and shows no message.
				switch (operacion)
				{
					case "Epson 1G":
						// The non-fiscal test for this family only sends a sync command and closes
						// the port; it prints no document of its own.
						AbrirYCerrarComprobanteNoFiscalEpson1G(puerto, false);
						break;
					case "Epson 2G":
						AbrirYCerrarComprobanteNoFiscalEpson1G(puerto, true);
						break;
					case "Hasar 2G":
						AbrirYCerrarComprobanteNoFiscalHasar2G(puerto);
						break;
					case "BEMATECH EP1000":
						Util.ShowInfo("Fiscal", "La operacion no esta soportada");
						break;
					case "Axion 765":
						Util.ShowInfo("Fiscal", "La operacion no esta soportada");
						break;

				}
			}
			catch (Exception ex)
			{
				BaseUtil.LogException(ex);
				Util.HandleException(ex);
			}
		}


		/// <summary>
		/// Same dispatch as the non-fiscal handler, but every family has a fiscal routine; the
		/// second-generation family reuses the first-generation method with segundaGeneracion true.
		/// </summary>
		private void AbrirYCerrarComprobanteFiscal(object sender, RoutedEventArgs e)
		{
			try
			{
				var operacion = (OperationCombo.SelectedValue as ComboBoxItem).Content.ToString();
				var puerto = (ConnectionCombo.SelectedValue as ComboBoxItem).Content.ToString();
				switch (operacion)
				{
					case "Epson 1G":
						AbrirYCerrarComprobanteFiscalEpson1G(puerto, false);
						break;
					case "Epson 2G":
						AbrirYCerrarComprobanteFiscalEpson1G(puerto, true);
						break;
					case "Hasar 2G":
						AbrirYCerrarComprobanteFiscalHasar2G(puerto);
						break;
					case "BEMATECH EP1000":
						AbrirYCerrarComprobanteFiscalBEMATECHEP1000();
						break;
					case "Axion 765":
						AbrirYCerrarComprobanteFiscalAxion765(puerto);
						break;
				}
			}
			catch (Exception ex)
			{
				BaseUtil.LogException(ex);
				Util.HandleException(ex);
			}
		}

		/// <summary>
		/// Drives the RG3561 driver over the network and reports failures as exceptions rather than
		/// return codes; the catch below asks the printer for its last error before cancelling.
		/// </summary>
		private void AbrirYCerrarComprobanteFiscalBEMATECHEP1000()
		{
			var hprinter = new HasarImpresoraFiscalRG3561();
			try
			{
				var modelo = (PrinterModelCombo.SelectedValue as ComboBoxItem).Content.ToString();
				hprinter.conectar(Configuraciones.IPFiscal2G);
				hprinter.establecerTiempoDeEspera(10000);
				hprinter.establecerTiempoDeEsperaLecturaEscritura(25000);
				hprinter.archivoRegistro("registro.txt");

				// The first model entry prints a generic document of dashed separator lines around
				// fixed texts, then closes it; no fiscal data is sent.
				if (modelo == global::StringTable.Lookup(-210769571))
				{
					hprinter.AbrirDocumento(HasarImpresoraFiscalRG3561.TiposComprobante.DocumentoGenerico);
					var atributos = new Hasar_Funcs.AtributosDeTexto();
					hprinter.ImprimirTextoGenerico(atributos, "--------------------");
					hprinter.ImprimirTextoGenerico(atributos, "- NO TIENE VALOR FISCAL -");
					hprinter.ImprimirTextoGenerico(atributos, "--------------------");
					hprinter.ImprimirTextoGenerico(atributos, global::StringTable.Lookup(-210769494));
					hprinter.ImprimirTextoGenerico(atributos, "--------------------");
					hprinter.ImprimirTextoGenerico(atributos, global::StringTable.Lookup(-210769459));
					hprinter.ImprimirTextoGenerico(atributos, "--------------------");
					hprinter.CerrarDocumento();
				}
				else if (modelo == global::StringTable.Lookup(-210769442))
				{
					// The second model entry issues a Z close of the fiscal day and prints nothing
					// else.
					hprinter.CerrarJornadaFiscal(HasarImpresoraFiscalRG3561.TipoReporte.CierreZ);
				}
				else
				{
					// Every other model entry is a fiscal document. letra is the model text with
					// one looked-up substring removed, and tipo takes one of two looked-up values
					// depending on whether that substring was present.
					var letra = modelo.Replace(global::StringTable.Lookup(-210769427), string.Empty);
					var tipo = modelo.Contains(global::StringTable.Lookup(-210769427)) ? global::StringTable.Lookup(-210802053) : global::StringTable.Lookup(-210769418);
					// The returned headers are not used here; the calls still throw when a header
					// combo has no ComboBoxItem selected, and the outer catch then cancels on the
					// printer.
					getEncabezado1();
					getEncabezado2();
					Util.ShowInfo("BEMATECH EP1000", string.Format(global::StringTable.Lookup(-210769410), tipo, letra));

					var atributosZona = new Hasar_Funcs.AtributosDeTexto();
					hprinter.ConfigurarZona(1, atributosZona, global::StringTable.Lookup(-210769379), HasarImpresoraFiscalRG3561.TiposDeEstacion.EstacionPorDefecto, HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario.Zona1Encabezado);
					hprinter.ConfigurarZona(2, atributosZona, global::StringTable.Lookup(-210769345), HasarImpresoraFiscalRG3561.TiposDeEstacion.EstacionPorDefecto, HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario.Zona1Encabezado);
					hprinter.ConfigurarZona(3, atributosZona, global::StringTable.Lookup(-210769310), HasarImpresoraFiscalRG3561.TiposDeEstacion.EstacionPorDefecto, HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario.Zona1Encabezado);

					// Customer data is loaded only when the model text contains the text that the
					// chain below maps to FacturaA.
					if (modelo.Contains(global::StringTable.Lookup(-210821372)))
						hprinter.CargarDatosCliente(global::StringTable.Lookup(-210769290), global::StringTable.Lookup(-210769278), HasarImpresoraFiscalRG3561.TiposDeResponsabilidadesCliente.ResponsableInscripto, HasarImpresoraFiscalRG3561.TiposDeDocumentoCliente.TipoCuit, global::StringTable.Lookup(-210769260), string.Empty, string.Empty, string.Empty);

					// FacturaB stays the default when the model text equals none of the six
					// compared texts.
					var tipoComprobante = HasarImpresoraFiscalRG3561.TiposComprobante.FacturaB;
					try
					{
						if (modelo == global::StringTable.Lookup(-210821372))
							tipoComprobante = HasarImpresoraFiscalRG3561.TiposComprobante.FacturaA;
						else if (modelo == global::StringTable.Lookup(-210821364))
							tipoComprobante = HasarImpresoraFiscalRG3561.TiposComprobante.FacturaB;
						else if (modelo == global::StringTable.Lookup(-210821356))
							tipoComprobante = HasarImpresoraFiscalRG3561.TiposComprobante.FacturaC;
						else if (modelo == global::StringTable.Lookup(-210821348))
							tipoComprobante = HasarImpresoraFiscalRG3561.TiposComprobante.NotaDeCreditoA;
						else if (modelo == global::StringTable.Lookup(-210821338))
							tipoComprobante = HasarImpresoraFiscalRG3561.TiposComprobante.NotaDeCreditoB;
						else if (modelo == global::StringTable.Lookup(-210821328))
							tipoComprobante = HasarImpresoraFiscalRG3561.TiposComprobante.NotaDeCreditoC;

						hprinter.AbrirDocumento(tipoComprobante);
					}
					catch (Exception exApertura)
					{
						// The message is upper-cased before the check, so only the upper-case form
						// of the looked-up text matches. On a match the fiscal day is closed with
						// a Z report, customer data is reloaded for that document type and the
						// open is retried once. Any other failure to open is swallowed here, and
						// item printing below goes ahead.
						if (exApertura.Message.ToUpper().Contains(global::StringTable.Lookup(-210769241)))
						{
							hprinter.CerrarJornadaFiscal(HasarImpresoraFiscalRG3561.TipoReporte.CierreZ);
							if (modelo.Contains(global::StringTable.Lookup(-210821372)))
								hprinter.CargarDatosCliente(global::StringTable.Lookup(-210769222), global::StringTable.Lookup(-210769196), HasarImpresoraFiscalRG3561.TiposDeResponsabilidadesCliente.ResponsableInscripto, HasarImpresoraFiscalRG3561.TiposDeDocumentoCliente.TipoCuit, global::StringTable.Lookup(-210769178), string.Empty, string.Empty, string.Empty);
							hprinter.AbrirDocumento(tipoComprobante);
						}
					}

					// For the document type that loads customer data, the price is sent as a base
					// price of 0.05 / 1.21 ≈ 0.04132, so that adding 21% gives back 0.05. Other
					// types send 0.05 as a total price. The payment of 0.05 below matches both.
					var monto = 0.05;
					hprinter.ImprimirItem(global::StringTable.Lookup(-210769157), 1d,
						modelo.Contains(global::StringTable.Lookup(-210821372)) ? monto / 1.21 : monto,
						HasarImpresoraFiscalRG3561.CondicionesIVA.Gravado, 21d,
						HasarImpresoraFiscalRG3561.ModosDeMonto.ModoSumaMonto,
						HasarImpresoraFiscalRG3561.ModosDeImpuestosInternos.IIVariablePorcentual, 0d,
						HasarImpresoraFiscalRG3561.ModosDeDisplay.DisplayNo,
						modelo.Contains(global::StringTable.Lookup(-210821372)) ? HasarImpresoraFiscalRG3561.ModosDePrecio.ModoPrecioBase : HasarImpresoraFiscalRG3561.ModosDePrecio.ModoPrecioTotal,
						global::StringTable.Lookup(-210818115));
					hprinter.ConsultarSubtotal(HasarImpresoraFiscalRG3561.ImpresionSubtotal.ImprimirSubtotal, HasarImpresoraFiscalRG3561.ModosDeDisplay.DisplayNo);
					hprinter.ImprimirPago(global::StringTable.Lookup(-210769139), monto, HasarImpresoraFiscalRG3561.ModosDePago.Pagar);
					hprinter.CerrarDocumento();
				}

				// Reached after any of the three branches completes without an exception.
				Util.ShowInfo("BEMATECH EP1000", global::StringTable.Lookup(-210769125));
			}
			catch (Exception ex)
			{
				// Logs the printer's last error code, description, context and parameter name,
				// then cancels the open document so the printer is not left mid-receipt before the
				// exception is shown.
				var ultimoError = hprinter.ConsultarUltimoError();
				BaseUtil.LogText(string.Format(global::StringTable.Lookup(-210769098), ultimoError.getUltimoError(), ultimoError.getDescripcion(), ultimoError.getContexto(), ultimoError.getNombreParametro()), false);
				hprinter.Cancelar();
				Util.HandleException(ex);
			}
		}

		/// <summary>
		/// Each step returns an int where 0 means success. A nonzero result only shows a warning,
		/// and the steps after it still run.
		/// </summary>
		private void AbrirYCerrarComprobanteFiscalHasar2G(string puerto)
		{
			var hprinter = CreateHasarTicket(puerto);
			var modelo = (PrinterModelCombo.SelectedValue as ComboBoxItem).Content.ToString();
			var result = 0;

			// Separator and text lines go out through the non-fiscal receipt commands; their
			// return codes are not checked.
			if (modelo == global::StringTable.Lookup(-210769571))
			{
				hprinter.OpenNonFiscalReceipt();
				hprinter.PrintNonFiscalText("--------------------", global::StringTable.Lookup(-210825227));
				hprinter.PrintNonFiscalText("- NO TIENE VALOR FISCAL -", global::StringTable.Lookup(-210825227));
				hprinter.PrintNonFiscalText("--------------------", global::StringTable.Lookup(-210825227));
				hprinter.PrintNonFiscalText(global::StringTable.Lookup(-210769494), global::StringTable.Lookup(-210825227));
				hprinter.PrintNonFiscalText("--------------------", global::StringTable.Lookup(-210825227));
				hprinter.PrintNonFiscalText(global::StringTable.Lookup(-210769459), global::StringTable.Lookup(-210825227));
				hprinter.PrintNonFiscalText("--------------------", global::StringTable.Lookup(-210825227));
				hprinter.CloseNonFiscalReceipt();
			}
			else if (modelo == global::StringTable.Lookup(-210769442))
			{
				hprinter.DailyClose("Z");
			}
			else
			{
				var letra = modelo.Replace(global::StringTable.Lookup(-210769427), string.Empty);
				var tipo = modelo.Contains(global::StringTable.Lookup(-210769427)) ? global::StringTable.Lookup(-210802053) : global::StringTable.Lookup(-210769418);
				getEncabezado1();
				getEncabezado2();
				Util.ShowInfo("Hasar 2G", string.Format(global::StringTable.Lookup(-210769410), tipo, letra));

				// Opens the fiscal receipt with the tipo worked out above; the letter is not
				// passed to this call.
				result = hprinter.OpenFiscalReceipt(tipo, global::StringTable.Lookup(-210769418));
				if (result != 0)
					Util.ShowWarning("Hasar 2G", global::StringTable.Lookup(-210768978));

				// When letra equals the FacturaA text, the unit price is 1 / 1.21 ≈ 0.8264 and the
				// last argument takes a different looked-up value. Otherwise the price is 1,
				// matching the tender of 1 below.
				result = hprinter.PrintLineItem(global::StringTable.Lookup(-210769157), 1d,
					letra == global::StringTable.Lookup(-210821372) ? 1 / 1.21 : 1d,
					global::StringTable.Lookup(-210768945), global::StringTable.Lookup(-210802053), global::StringTable.Lookup(-210801066), global::StringTable.Lookup(-210825227),
					letra == global::StringTable.Lookup(-210821372) ? global::StringTable.Lookup(-210821364) : global::StringTable.Lookup(-210769418));
				if (result != 0)
					Util.ShowWarning("Hasar 2G", global::StringTable.Lookup(-210768933));

				result = hprinter.Subtotal(global::StringTable.Lookup(-210768904), global::StringTable.Lookup(-210770944), global::StringTable.Lookup(-210825227));
				if (result != 0)
					Util.ShowWarning("Hasar 2G", global::StringTable.Lookup(-210770929));

				result = hprinter.TotalTender(global::StringTable.Lookup(-210769139), 1d, global::StringTable.Lookup(-210769418), global::StringTable.Lookup(-210825227));
				if (result != 0)
					Util.ShowWarning("Hasar 2G", global::StringTable.Lookup(-210770905));

				result = hprinter.CloseFiscalReceipt();
				if (result != 0)
					Util.ShowWarning("Hasar 2G", global::StringTable.Lookup(-210770878));
			}

			// The port is closed on all three paths. The final success message shows even after
			// earlier warnings.
			result = hprinter.IF_CLOSE();
			if (result != 0)
				Util.ShowWarning("Hasar 2G", global::StringTable.Lookup(-210770844));

			Util.ShowInfo("Hasar 2G", global::StringTable.Lookup(-210769125));
		}

		/// <summary>
		/// Only a sync round trip over the port. The success message depends on Sincro, and the
		/// port is closed whatever it returned.
		/// </summary>
		private void AbrirYCerrarComprobanteNoFiscalHasar2G(string puerto)
		{
			var hprinter = CreateHasarTicket(puerto);

			var result = hprinter.Sincro();
			if (result != 0)
				Util.ShowWarning("Hasar 2G", "Error en sincro");

			hprinter.IF_CLOSE();

			if (result == 0)
				Util.ShowInfo("Hasar 2G", "Comprobante NO fiscal abierto y cerrado");
		}

		/// <summary>
		/// segundaGeneracion only changes the printer name that CreateEpsonTicket sets; the
		/// commands are the same for both generations.
		/// </summary>
		private void AbrirYCerrarComprobanteNoFiscalEpson1G(string puerto, bool segundaGeneracion = false)
		{
			var fprinter = CreateEpsonTicket(puerto, segundaGeneracion);

			var result = fprinter.SINCRO();
			if (result != 0)
				Util.ShowWarning("Epson 1G", "Error en sincro");

			fprinter.IF_CLOSE();

			if (result == 0)
				Util.ShowInfo("Epson 1G", "Comprobante NO fiscal abierto y cerrado");
		}

		/// <summary>
		/// Opens and closes the port without sending a command, so a zero IF_CLOSE result is the
		/// only thing that triggers the message.
		/// </summary>
		private void ZResponsableHasar2G(string puerto)
		{
			var hprinter = CreateHasarTicket(puerto);

			var result = hprinter.IF_CLOSE();
			if (result == 0)
				Util.ShowInfo("Hasar 2G", "Comprobante fiscal abierto y cerrado");
		}

		/// <summary>
		/// Connects to the address typed in IpAddressTextBox and then reports success without
		/// sending a command or checking any result.
		/// </summary>
		private void ZResponsableBEMATECHEP1000()
		{
			var hprinter = new HasarImpresoraFiscalRG3561();
			hprinter.conectar(IpAddressTextBox.Text);

			Util.ShowInfo("BEMATECH EP1000", "Comprobante fiscal abierto y cerrado");
		}

		private void ZResponsableEpson1G(string puerto, bool segundaGeneracion)
		{
			var fprinter = CreateEpsonTicket(puerto, segundaGeneracion);

			var result = fprinter.IF_CLOSE();
			if (result == 0)
				Util.ShowInfo("Epson 1G", "Comprobante fiscal abierto y cerrado");
		}

		/// <summary>
		/// The port is passed as a number with "COM" removed, for example "COM3" becomes "3".
		/// int.Parse throws FormatException on a non-numeric speed text, and the calling handler
		/// catches it.
		/// </summary>
		private void ZResponsableAxion765(string puerto)
		{
			Impresora.ConfigurarVelocidad(int.Parse((BaudRateCombo.SelectedValue as ComboBoxItem).Content.ToString()));
			Impresora.ConfigurarPuerto(puerto.Replace("COM", string.Empty));

			var result = Impresora.Conectar();
			// A result above zero is an error code. Its description is written into a
			// StringBuilder with capacity 500 and shown under a title that ends with the code.
			if (result > 0)
			{
				var descripcion = new StringBuilder();
				Impresora.ConsultarDescripcionDeError(result, descripcion, 500);
				Util.ShowInfo(global::StringTable.Lookup(-210770752) + result.ToString(), descripcion.ToString());
				return;
			}

			Impresora.Desconectar();
			Util.ShowInfo("Epson 1G", "Comprobante fiscal abierto y cerrado");
		}

		/// <summary>
		/// sinErrores keeps only the first failing step's warning on screen; later steps still run
		/// but stay silent. For example, if FACTABRE fails, its warning shows and a failing
		/// FACTITEM or FACTPAGO adds none.
		/// </summary>
		private void AbrirYCerrarComprobanteFiscalEpson1G(string puerto, bool segundaGeneracion = false)
		{
			BaseUtil.LogText(global::StringTable.Lookup(-210770739) + (segundaGeneracion ? global::StringTable.Lookup(-210805538) : global::StringTable.Lookup(-210805520)), true);
			var modelo = (PrinterModelCombo.SelectedValue as ComboBoxItem).Content.ToString();
			var fprinter = CreateEpsonTicket(puerto, segundaGeneracion);
			var sinErrores = true;
			var result = 0;

			// The non-fiscal and Z branches ignore return codes, so result is still 0 when
			// IF_CLOSE runs after them.
			if (modelo == global::StringTable.Lookup(-210769571))
			{
				fprinter.NOFISABRE();
				fprinter.NOFISITEM("--------------------");
				fprinter.NOFISITEM("- NO TIENE VALOR FISCAL -");
				fprinter.NOFISITEM("--------------------");
				fprinter.NOFISITEM(global::StringTable.Lookup(-210769494));
				fprinter.NOFISITEM("--------------------");
				fprinter.NOFISITEM(global::StringTable.Lookup(-210769459));
				fprinter.NOFISITEM("--------------------");
				fprinter.NOFISCIERRA(global::StringTable.Lookup(-210769418));
			}
			else if (modelo == global::StringTable.Lookup(-210769442))
			{
				fprinter.CIERREZ();
			}
			else
			{
				// For the second generation, both the form value and tipo are replaced after the
				// first-generation values are computed.
				var formulario = global::StringTable.Lookup(-210770676);
				var letra = modelo.Replace(global::StringTable.Lookup(-210769427), string.Empty);
				var tipo = modelo.Contains(global::StringTable.Lookup(-210769427)) ? global::StringTable.Lookup(-210802053) : global::StringTable.Lookup(-210769418);
				var encabezado1 = getEncabezado1();
				var encabezado2 = getEncabezado2();
				if (segundaGeneracion)
				{
					tipo = modelo.Contains(global::StringTable.Lookup(-210769427)) ? global::StringTable.Lookup(-210770667) : global::StringTable.Lookup(-210824638);
					formulario = global::StringTable.Lookup(-210770659);
				}

				Util.ShowInfo("Epson 1G", string.Format(global::StringTable.Lookup(-210769410), tipo, letra));
				BaseUtil.LogText(global::StringTable.Lookup(-210770650) + tipo, true);

				// esA selects the customer-related arguments of FACTABRE. The two header values
				// fill several text fields, which lets a test send normal text, null or a DEL
				// character in them.
				var esA = letra == global::StringTable.Lookup(-210821372);
				result = fprinter.FACTABRE(tipo, global::StringTable.Lookup(-210821356), letra, global::StringTable.Lookup(-210818115), global::StringTable.Lookup(-210768904), formulario,
					letra == global::StringTable.Lookup(-210821356) ? global::StringTable.Lookup(-210802053) : global::StringTable.Lookup(-210787701),
					esA ? global::StringTable.Lookup(-210787701) : global::StringTable.Lookup(-210824638),
					esA ? global::StringTable.Lookup(-210822572) : global::StringTable.Lookup(-210770633),
					encabezado1,
					esA ? global::StringTable.Lookup(-210822527) : global::StringTable.Lookup(-210770610),
					esA ? global::StringTable.Lookup(-210769196) : global::StringTable.Lookup(-210770600),
					global::StringTable.Lookup(-210770667),
					esA ? global::StringTable.Lookup(-210770585) : global::StringTable.Lookup(-210770633),
					encabezado1, encabezado1, encabezado1, encabezado1,
					global::StringTable.Lookup(-210821356));
				if (result != 0)
				{
					Util.ShowWarning("Epson 1G", global::StringTable.Lookup(-210770561));
					sinErrores = false;
				}

				// For letter-A documents, the price is 1 / 1.21 ≈ 0.8264 with a rate of 0.21,
				// giving a gross of about 1. The three text fields take encabezado2.
				result = fprinter.FACTITEM(global::StringTable.Lookup(-210769157), 1d, esA ? 1 / 1.21 : 1d, 0.21, global::StringTable.Lookup(-210802053), 1, 0d, encabezado2, encabezado2, encabezado2, 0d, 0d);
				if (result != 0 && sinErrores)
				{
					Util.ShowWarning("Epson 1G", global::StringTable.Lookup(-210770537));
					sinErrores = false;
				}

				result = fprinter.FACTPAGO(global::StringTable.Lookup(-210769139), 1d, global::StringTable.Lookup(-210769418));
				if (result != 0 && sinErrores)
				{
					Util.ShowWarning("Epson 1G", global::StringTable.Lookup(-210770513));
					sinErrores = false;
				}

				result = fprinter.FACTCIERRA(tipo, letra, global::StringTable.Lookup(-210770489));
				if (result != 0 && sinErrores)
				{
					Util.ShowWarning("Epson 1G", global::StringTable.Lookup(-210770477));
					sinErrores = false;
				}
			}

			// An IF_CLOSE failure warns only when no earlier step warned. The final message shows
			// either way.
			result = fprinter.IF_CLOSE();
			if (result != 0 && sinErrores)
				Util.ShowWarning("Epson 1G", global::StringTable.Lookup(-210770844));

			Util.ShowInfo("Epson 1G", global::StringTable.Lookup(-210769125));
		}

		/// <summary>
		/// Impresora is static, so the speed and port set here stay configured for later calls.
		/// Every early return after a successful Conectar calls Desconectar first.
		/// </summary>
		private void AbrirYCerrarComprobanteFiscalAxion765(string puerto)
		{
			var modelo = (PrinterModelCombo.SelectedValue as ComboBoxItem).Content.ToString();
			Impresora.ConfigurarVelocidad(int.Parse((BaudRateCombo.SelectedValue as ComboBoxItem).Content.ToString()));
			Impresora.ConfigurarPuerto(puerto.Replace("COM", string.Empty));

			var result = Impresora.Conectar();
			if (result > 0)
			{
				var descripcion = new StringBuilder();
				Impresora.ConsultarDescripcionDeError(result, descripcion, 500);
				Util.ShowInfo(global::StringTable.Lookup(-210770752) + result.ToString(), descripcion.ToString());
				return;
			}

			if (modelo == global::StringTable.Lookup(-210769571))
			{
				// The non-fiscal slip opens a document of type 21. Only that open is checked; the
				// text lines and CerrarComprobante results are ignored.
				result = Impresora.AbrirComprobante(21);
				if (result > 0)
				{
					var descripcion = new StringBuilder();
					Impresora.ConsultarDescripcionDeError(result, descripcion, 500);
					Util.ShowInfo(global::StringTable.Lookup(-210770752) + result.ToString(), descripcion.ToString());
					Impresora.Desconectar();
					return;
				}

				Impresora.ImprimirTextoLibre("--------------------");
				Impresora.ImprimirTextoLibre("- NO TIENE VALOR FISCAL -");
				Impresora.ImprimirTextoLibre("--------------------");
				Impresora.ImprimirTextoLibre(global::StringTable.Lookup(-210769494));
				Impresora.ImprimirTextoLibre("--------------------");
				Impresora.ImprimirTextoLibre(global::StringTable.Lookup(-210769459));
				Impresora.ImprimirTextoLibre("--------------------");
				Impresora.CerrarComprobante();
			}
			else if (modelo == global::StringTable.Lookup(-210769442))
			{
				result = Impresora.ImprimirCierreZ();
				if (result > 0)
				{
					var descripcion = new StringBuilder();
					Impresora.ConsultarDescripcionDeError(result, descripcion, 500);
					Util.ShowInfo(global::StringTable.Lookup(-210770752) + result.ToString(), descripcion.ToString());
					Impresora.Desconectar();
					return;
				}
			}
			else
			{
				var letra = modelo.Replace(global::StringTable.Lookup(-210769427), string.Empty);
				// tipo is an int here, 3 or 2 depending on whether the model text contains the
				// same substring used for letra. The test string returned by PruebaFiscalEpson2G
				// is shown as the message.
				var tipo = modelo.Contains(global::StringTable.Lookup(-210769427)) ? 3 : 2;
				Util.ShowInfo("Epson 1G", string.Format(global::StringTable.Lookup(-210769410), tipo, letra));
				Util.ShowInfo("Epson 1G", Impresora.PruebaFiscalEpson2G(puerto, letra, tipo, int.Parse((BaudRateCombo.SelectedValue as ComboBoxItem).Content.ToString()), false));
			}

			// Runs after the text and fiscal branches and after a successful Z; failures there
			// have already disconnected and returned.
			Impresora.Desconectar();
			Util.ShowInfo("Epson 1G", global::StringTable.Lookup(-210769125));
		}


		/// <summary>
		/// Maps Header1Combo's text to the value sent as a header: one of two looked-up texts,
		/// null, or a single DEL character (char 127). An unmatched text gives an empty string. A
		/// missing selection throws NullReferenceException.
		/// </summary>
		private string getEncabezado1()
		{
			var encabezado = (Header1Combo.SelectedValue as ComboBoxItem).Content.ToString();
			if (encabezado == global::StringTable.Lookup(-210770451))
				return global::StringTable.Lookup(-210814731);
			if (encabezado == global::StringTable.Lookup(-210770437))
				return global::StringTable.Lookup(-210828609);
			if (encabezado == global::StringTable.Lookup(-210781148))
				return null;
			if (encabezado == global::StringTable.Lookup(-210770425))
				return Convert.ToChar(127).ToString();

			return string.Empty;
		}

		/// <summary>
		/// Same mapping as getEncabezado1, read from Header2Combo; the Epson fiscal routine puts
		/// this result in three item text fields.
		/// </summary>
		private string getEncabezado2()
		{
			var encabezado = (Header2Combo.SelectedValue as ComboBoxItem).Content.ToString();
			if (encabezado == global::StringTable.Lookup(-210770451))
				return global::StringTable.Lookup(-210814731);
			if (encabezado == global::StringTable.Lookup(-210770437))
				return global::StringTable.Lookup(-210828609);
			if (encabezado == global::StringTable.Lookup(-210781148))
				return null;
			if (encabezado == global::StringTable.Lookup(-210770425))
				return Convert.ToChar(127).ToString();

			return string.Empty;
		}

		/// <summary>
		/// Sets up the ticket before opening the port: serial number, printer name by generation,
		/// event handlers and tracing. If IF_OPEN returns nonzero, it closes and tries once more,
		/// and a second failure throws. The caller owns the open ticket and must end with IF_CLOSE.
		/// </summary>
		public EpsonTicket CreateEpsonTicket(string puerto, bool segundaGeneracion)
		{
			var fisco = new EpsonTicket();
			fisco.SerialNumber = BaseUtil.SerialFiscal;
			fisco.Printer = segundaGeneracion ? "EPSON TM-U950 2G" : "EPSON TM-U950";
			fisco.OnDriverEvent += Fisco_DriverError;
			fisco.OnFiscalEvent += fisco_FiscalError;
			fisco.IF_TRACE(true);


			// The speed is parsed from BaudRateCombo on each attempt, so a non-numeric text throws
			// FormatException before any retry.
			if (fisco.IF_OPEN(puerto, int.Parse((BaudRateCombo.SelectedValue as ComboBoxItem).Content.ToString())) != 0)
			{
				fisco.IF_CLOSE();
				if (fisco.IF_OPEN(puerto, int.Parse((BaudRateCombo.SelectedValue as ComboBoxItem).Content.ToString())) != 0)
				{
					throw new Exception("No se pudo establecer la comunicacion con la impresora fiscal");
				}
			}
			return fisco;
		}

		/// <summary>
		/// Same open-close-retry sequence as CreateEpsonTicket, with one fixed printer name for
		/// both uses.
		/// </summary>
		public HasarTicket CreateHasarTicket(string puerto)
		{
			var fisco = new HasarTicket();
			fisco.SerialNumber = BaseUtil.SerialFiscal;
			fisco.Printer = "HASAR SMH/P 250 F";
			fisco.OnDriverEvent += Fisco_DriverError;
			fisco.OnFiscalEvent += fisco_FiscalError;
			fisco.IF_TRACE(true);


			if (fisco.IF_OPEN(puerto, int.Parse((BaudRateCombo.SelectedValue as ComboBoxItem).Content.ToString())) != 0)
			{
				fisco.IF_CLOSE();
				if (fisco.IF_OPEN(puerto, int.Parse((BaudRateCombo.SelectedValue as ComboBoxItem).Content.ToString())) != 0)
				{
					throw new Exception("No se pudo establecer la comunicacion con la impresora fiscal");
				}
			}
			return fisco;
		}

		/// <summary>
		/// Both event handlers have empty bodies, so driver and fiscal events are dropped. Failures
		/// show only through return codes and exceptions.
		/// </summary>
		private static void fisco_FiscalError(ushort code, ushort info)
		{
		}

		private static void Fisco_DriverError(DriverError code)
		{
		}

		/// <summary>
		/// Every branch opens and closes a connection and reports success; none prints a Z report.
		/// </summary>
		private void ZResponsable(object sender, RoutedEventArgs e)
		{
			try
			{
				var operacion = (OperationCombo.SelectedValue as ComboBoxItem).Content.ToString();
				var puerto = (ConnectionCombo.SelectedValue as ComboBoxItem).Content.ToString();
				switch (operacion)
				{
					case "Epson 1G":
						ZResponsableEpson1G(puerto, false);
						break;
					case "Epson 2G":
						ZResponsableEpson1G(puerto, true);
						break;
					case "Hasar 2G":
						ZResponsableHasar2G(puerto);
						break;
					case "BEMATECH EP1000":
						ZResponsableBEMATECHEP1000();
						break;
					case "Axion 765":
						ZResponsableAxion765(puerto);
						break;
				}
			}
			catch (Exception ex)
			{
				BaseUtil.LogException(ex);
				Util.HandleException(ex);
			}
		}

		/// <summary>
		/// The BEMATECH case calls the parameterless overload, which uses the RG3561 network
		/// driver. The Hasar case calls the serial overload with the port.
		/// </summary>
		private void CerrarJornadaFiscal(object sender, RoutedEventArgs e)
		{
			try
			{
				var operacion = (OperationCombo.SelectedValue as ComboBoxItem).Content.ToString();
				var puerto = (ConnectionCombo.SelectedValue as ComboBoxItem).Content.ToString();
				switch (operacion)
				{
					case "Epson 1G":
						CerrarJornadaFiscalEpson1G(puerto, false);
						break;
					case "Epson 2G":
						CerrarJornadaFiscalEpson1G(puerto, true);
						break;
					case "Hasar 2G":
						CerrarJornadaFiscalHasar2G(puerto);
						break;
					case "BEMATECH EP1000":
						CerrarJornadaFiscalHasar2G();
						break;
					case "Axion 765":
						CerrarJornadaFiscalAxion765(puerto);
						break;
				}
			}
			catch (Exception ex)
			{
				BaseUtil.LogException(ex);
				Util.HandleException(ex);
			}
		}

		/// <summary>
		/// Errors from this driver arrive as exceptions caught by CerrarJornadaFiscal, so reaching
		/// the message means the Z close call returned.
		/// </summary>
		private void CerrarJornadaFiscalHasar2G()
		{
			var hprinter = new HasarImpresoraFiscalRG3561();
			hprinter.conectar(IpAddressTextBox.Text);
			hprinter.establecerTiempoDeEspera(10000);
			hprinter.establecerTiempoDeEsperaLecturaEscritura(25000);
			hprinter.archivoRegistro("registro.txt");

			hprinter.CerrarJornadaFiscal(HasarImpresoraFiscalRG3561.TipoReporte.CierreZ);

			Util.ShowInfo("Hasar 2G", "Impresion de cierre z Epson 1G correcta");
		}

		/// <summary>
		/// The port is closed whether or not CIERREZ succeeded. Exactly one of the warning or the
		/// success message shows.
		/// </summary>
		private void CerrarJornadaFiscalEpson1G(string puerto, bool segundaGeneracion)
		{
			var fprinter = CreateEpsonTicket(puerto, segundaGeneracion);

			var result = fprinter.CIERREZ();
			if (result != 0)
				Util.ShowWarning("Epson 1G", "Error en cierre z");

			fprinter.IF_CLOSE();
			if (result == 0)
				Util.ShowInfo("Epson 1G", "Impresion de cierre z Epson 1G correcta");
		}

		/// <summary>
		/// If either Z box is empty, the first-generation family warns and stops. Other families
		/// stop only when both dates are empty, and agregadoAuditoria then leaves both Z numbers at
		/// 0. For example, the serial family with empty Z boxes and only the From date set reports
		/// Z 0 to 0 by number.
		/// </summary>
		private void AuditoriaPorZ(object sender, RoutedEventArgs e)
		{
			try
			{
				var operacion = (OperationCombo.SelectedValue as ComboBoxItem).Content.ToString();
				var agregadoAuditoria = false;
				if (string.IsNullOrEmpty(ZetaFromTextBox.Text) || string.IsNullOrEmpty(ZetaToTextBox.Text))
				{
					if (operacion == "Epson 1G")
					{
						Util.ShowWarning("Impresora Fiscal", "Los numero de Z estan vacios");
						return;
					}
					if (!FromDatePicker.SelectedDate.HasValue)
					{
						if (!ToDatePicker.SelectedDate.HasValue)
						{
							Util.ShowWarning("Impresora Fiscal", "Las fechas estan vacias");
							return;
						}
					}
					agregadoAuditoria = true;
				}
				var puerto = (ConnectionCombo.SelectedValue as ComboBoxItem).Content.ToString();
				short numeroZDesde = 0;
				short numeroZHasta = 0;
				switch (operacion)
				{
					case "Epson 1G":
						// short.Parse throws FormatException on an empty box, which can happen for
						// the second-generation family because the empty check above only stops
						// the first. It also throws OverflowException above 32767. The handler's
						// catch reports both.
						numeroZDesde = short.Parse(ZetaFromTextBox.Text);
						numeroZHasta = short.Parse(ZetaToTextBox.Text);
						ControlFiscalAuditoriaPorZEpson1G(puerto, false, numeroZDesde, numeroZHasta);
						break;
					case "Epson 2G":
						numeroZDesde = short.Parse(ZetaFromTextBox.Text);
						numeroZHasta = short.Parse(ZetaToTextBox.Text);
						ControlFiscalAuditoriaPorZEpson1G(puerto, true, numeroZDesde, numeroZHasta);
						break;
					case "Hasar 2G":
						if (!agregadoAuditoria)
						{
							numeroZDesde = short.Parse(ZetaFromTextBox.Text);
							numeroZHasta = short.Parse(ZetaToTextBox.Text);
						}
						// With Z boxes filled and both dates set, the callee still reports by
						// date, because it checks the dates first.
						ControlFiscalAuditoriaPorZHasar2G(puerto, numeroZDesde, numeroZHasta, FromDatePicker.SelectedDate, ToDatePicker.SelectedDate);
						break;
					case "BEMATECH EP1000":
						if (!agregadoAuditoria)
						{
							numeroZDesde = short.Parse(ZetaFromTextBox.Text);
							numeroZHasta = short.Parse(ZetaToTextBox.Text);
						}
						ControlFiscalAuditoriaPorZHasar2G(numeroZDesde, numeroZHasta, FromDatePicker.SelectedDate, ToDatePicker.SelectedDate);
						break;
					case "Axion 765":
						if (!agregadoAuditoria)
						{
							numeroZDesde = short.Parse(ZetaFromTextBox.Text);
							numeroZHasta = short.Parse(ZetaToTextBox.Text);
						}
						ControlFiscalAuditoriaPorZAxion765(puerto, numeroZDesde, numeroZHasta, FromDatePicker.SelectedDate, ToDatePicker.SelectedDate);
						break;
				}
			}
			catch (Exception ex)
			{
				BaseUtil.LogException(ex);
				Util.HandleException(ex);
			}
		}

		/// <summary>
		/// Reports by date range only when both dates are present, otherwise by Z number range,
		/// always with item detail.
		/// </summary>
		private void ControlFiscalAuditoriaPorZHasar2G(short numeroZDesde, short numeroZHasta, DateTime? fechaZDesde, DateTime? fechaZHasta)
		{
			var hprinter = new HasarImpresoraFiscalRG3561();
			hprinter.conectar(IpAddressTextBox.Text);
			hprinter.establecerTiempoDeEspera(10000);
			hprinter.establecerTiempoDeEsperaLecturaEscritura(25000);
			hprinter.archivoRegistro("registro.txt");

			if (fechaZDesde.HasValue && fechaZHasta.HasValue)
				hprinter.ReportarZetasPorFecha(fechaZDesde.Value, fechaZHasta.Value, HasarImpresoraFiscalRG3561.TipoReporteAuditoria.DetalladoItems);
			else
				hprinter.ReportarZetasPorNumeroZeta(numeroZDesde, numeroZHasta, HasarImpresoraFiscalRG3561.TipoReporteAuditoria.DetalladoItems);

			Util.ShowInfo("Hasar 2G", "Impresion de Auditoria por Z Epson 1G correcta");
		}

		/// <summary>
		/// Dates are sent as "dd-MM-yyyy", with a two-digit day and month and a four-digit year.
		/// The "D" argument is passed unchanged for both the date and the number query.
		/// </summary>
		private void ControlFiscalAuditoriaPorZHasar2G(string puerto, short numeroZDesde, short numeroZHasta, DateTime? fechaZDesde, DateTime? fechaZHasta)
		{
			var hasar = CreateHasarTicket(puerto);

			var result = 0;
			if (fechaZDesde.HasValue && fechaZHasta.HasValue)
				result = hasar.DailyCloseByDate(fechaZDesde.Value.ToString("dd-MM-yyyy"), fechaZHasta.Value.ToString("dd-MM-yyyy"), "D");
			else
				result = hasar.DailyCloseByNumber(numeroZDesde, numeroZHasta, "D");

			if (result != 0)
				Util.ShowWarning("Hasar 2G", "Error en Auditoria por Z");

			hasar.IF_CLOSE();
			if (result == 0)
				Util.ShowInfo("Hasar 2G", "Impresion de Auditoria por Z Epson 1G correcta");
		}

		/// <summary>
		/// Serial Z close. The port is closed before the success message, and the message shows
		/// only for a zero result.
		/// </summary>
		private void CerrarJornadaFiscalHasar2G(string puerto)
		{
			var hasar = CreateHasarTicket(puerto);

			var result = hasar.DailyClose("Z");

			if (result != 0)
				Util.ShowWarning("Hasar 2G", "Error en cierre z");

			hasar.IF_CLOSE();
			if (result == 0)
				Util.ShowInfo("Hasar 2G", "Impresion de cierre z Epson 1G correcta");
		}

		private void ControlFiscalAuditoriaPorZEpson1G(string puerto, bool segundaGeneracion, short numeroZDesde, short numeroZHasta)
		{
			var fprinter = CreateEpsonTicket(puerto, segundaGeneracion);

			// Audits by Z number only, with the Z range as parsed in AuditoriaPorZ.
			var result = fprinter.AUDITORIAZ(numeroZDesde, numeroZHasta, "D");
			if (result != 0)
				Util.ShowWarning("Epson 1G", "Error en Auditoria por Z");

			fprinter.IF_CLOSE();
			if (result == 0)
				Util.ShowInfo("Epson 1G", "Impresion de Auditoria por Z Epson 1G correcta");
		}

		/// <summary>
		/// The result of Conectar is not checked here, unlike the other Impresora routines. Z
		/// numbers are zero-padded to four digits, for example 7 becomes "0007", while 12345 stays
		/// "12345" because PadLeft never shortens.
		/// </summary>
		private void ControlFiscalAuditoriaPorZAxion765(string puerto, short numeroZDesde, short numeroZHasta, DateTime? fechaZDesde, DateTime? fechaZHasta)
		{
			// Prepara el puerto serie
			var puertoValido = puerto.Replace("COM", string.Empty);

			// Both the Z numbers and the dates go through the same ImprimirAuditoria call with a
			// first argument of 500.
			Impresora.ConfigurarVelocidad((int.Parse((BaudRateCombo.SelectedValue as ComboBoxItem).Content.ToString())));
			Impresora.ConfigurarPuerto(puertoValido);

			Impresora.Conectar();
			if (fechaZDesde.HasValue && fechaZHasta.HasValue)
				Impresora.ImprimirAuditoria(500, fechaZDesde.Value.ToString(global::StringTable.Lookup(-210770083)), fechaZHasta.Value.ToString(global::StringTable.Lookup(-210770083)));
			else
				Impresora.ImprimirAuditoria(500, numeroZDesde.ToString().PadLeft(4, '0'), numeroZHasta.ToString().PadLeft(4, '0'));

			Impresora.Desconectar();

			Util.ShowInfo("Epson 1G", "Impresion de Auditoria por Z Epson 1G correcta");
		}

		/// <summary>
		/// Desconectar runs before the Z result is checked, so the port is released whether the
		/// close succeeded or failed.
		/// </summary>
		private void CerrarJornadaFiscalAxion765(string puerto)
		{
			// Prepara el puerto serie
			var puertoValido = puerto.Replace("COM", string.Empty);

			Impresora.ConfigurarVelocidad((int.Parse((BaudRateCombo.SelectedValue as ComboBoxItem).Content.ToString())));
			Impresora.ConfigurarPuerto(puertoValido);

			var result = Impresora.Conectar();
			if (result > 0)
			{
				var descripcion = new StringBuilder();
				Impresora.ConsultarDescripcionDeError(result, descripcion, 500);
				Util.ShowInfo(global::StringTable.Lookup(-210770752) + result.ToString(), descripcion.ToString());
				return;
			}
			// A failed Z close shows its error description instead of the message below.
			result = Impresora.ImprimirCierreZ();

			Impresora.Desconectar();
			if (result > 0)
			{
				var descripcion = new StringBuilder();
				Impresora.ConsultarDescripcionDeError(result, descripcion, 500);
				Util.ShowInfo(global::StringTable.Lookup(-210770752) + result.ToString(), descripcion.ToString());
				return;
			}

			Util.ShowInfo("Epson 1G", "Impresion de cierre z Epson 1G correcta");
		}

	}
}
