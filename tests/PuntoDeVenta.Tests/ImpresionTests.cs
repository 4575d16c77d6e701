/*
 * Drives ImpresionHelper's Telerik print calls with sales documents built in code, then checks the
 * printed lines and, for some documents, the PDF left on disk. Imprimir notes how many reports
 * ReportProcessor.PrintedReports already holds, runs the print call and returns the one report it
 * added. AssertPdf reads the path in ImpresionHelper.resultado, so it must follow the print call
 * it checks. Each test first replaces Cache.Configuraciones, and that configuration is what the
 * expected layout depends on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using Telerik.Reporting.Processing;
using Xunit;

namespace PuntoDeVenta.Tests
{
    /// <summary>
    /// The till's printouts through ImpresionHelper: what the recorded printer got and the PDF
    /// kept in Comprobantes.
    /// </summary>
    [Collection("Impresoras")]
    public class ImpresionTests
    {
        /// <summary>
        /// Set below as the invoice's QRBase64SVG; no assertion reads it back.
        /// </summary>
        const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==";

        /// <summary>
        /// The buyer's name, CUIT and address are the strings later searched for in the printed
        /// lines.
        /// </summary>
        static Cliente Cliente() => new Cliente { razonSocial = "Gómez SA", cuit = "12345678", direccion = "Av. Corrientes 123" };

        /// <summary>
        /// The detail totals add up to the header total: 2 x 1500 = 3000 plus 1 x 1000 = 1000 gives
        /// 4000, the total each test expects to see printed.
        /// </summary>
        static FacturaVO Factura() => new FacturaVO
        {
            EsFactura = true, TipoFactura = new TipoFactura { codigo = "B" }, numero = "0003-00000042",
            fecha = new DateTime(2024, 3, 2), subtotal = 4000, total = 4000, Cliente = Cliente(),
            Detalles = new List<FacturaDetalleVO>
            {
                new FacturaDetalleVO { descripcion = "Remera lisa", cantidad = 2, precio = 1500, iva = 21, total = 3000 },
                new FacturaDetalleVO { descripcion = "Jean azul", cantidad = 1, precio = 1000, iva = 21, total = 1000 }
            }
        };

        /// <summary>
        /// Returns the single report printed by the action, so tests can read its Lines or
        /// ReportName.
        /// </summary>
        static PrintedReport Imprimir(Action imprimir)
        {
            // Counting first lets Skip(antes) leave out reports printed by earlier tests, which
            // stay in the shared list.
            int antes = ReportProcessor.PrintedReports.Count;
            imprimir();
            // Assert.Single fails when the action printed nothing or printed more than one report.
            return Assert.Single(ReportProcessor.PrintedReports.Skip(antes));
        }

        static void AssertPdf(string nombre, params string[] textos)
        {
            // Only the file name is compared, so the folder the PDF went to doesn't affect the
            // check.
            Assert.Equal(nombre, Path.GetFileName(ImpresionHelper.resultado));
            // The bytes are decoded as Windows-1252 so accented text such as Gómez can match as a
            // plain substring; this only works while the searched text appears literally in the
            // file.
            string pdf = Encoding.GetEncoding(1252).GetString(File.ReadAllBytes(ImpresionHelper.resultado));
            foreach (string texto in textos)
                Assert.Contains(texto, pdf);
        }

        [Fact]
        public void FacturaElectronica_CarriesNumberClientItemsTotalAndCae()
        {
            // A new configuration object is assigned, so settings from other tests, such as
            // comandera, don't carry into this layout.
            Cache.Configuraciones = new ConfiguracionesVO { WinForms = true, FacturaElectronica = "true" };
            var factura = Factura();
            factura.DescripcionTipoComprobante = "FACTURA"; // as ControlFacturacion prints a sale
            factura.CAE = "74123456789012";
            // Given as yyyyMMdd and expected back as dd/MM/yyyy: 20240312 prints as Fecha vto.:
            // 12/03/2024.
            factura.CAEVto = "20240312";
            factura.QRBase64SVG = Png;

            var lineas = Imprimir(() => ImpresionHelper.ImprimirReporteTelerik(factura)).Lines;

            // Amounts are formatted with N2 under the current culture, so the expected lines
            // follow the machine's separators; an item line is quantity | description | unit price
            // | total, e.g. 2 | Remera lisa | 1500 | 3000.
            foreach (string linea in new[]
            {
                "B", "0003-00000042", "Gómez SA", "12345678",
                string.Format("2 | Remera lisa | {0:N2} | {1:N2}", 1500m, 3000m),
                string.Format("1 | Jean azul | {0:N2} | {0:N2}", 1000m),
                4000m.ToString("N2"), "CAE: 74123456789012", "Fecha vto.: 12/03/2024"
            })
                Assert.Contains(linea, lineas);
            // The name joins the letter and the number: B and 0003-00000042 give Comprobante B
            // 0003-00000042.pdf.
            AssertPdf("Comprobante B 0003-00000042.pdf", "0003-00000042", "CAE: 74123456789012");
        }

        [Fact]
        public void Comandera_TicketCarriesNumberClientItemsAndTotal()
        {
            // With comandera set, the same invoice is expected on ReporteFacturaComandera, so the
            // report name is checked as well as the content.
            Cache.Configuraciones = new ConfiguracionesVO { WinForms = true, comandera = "true" };
            var factura = Factura();
            factura.DescripcionTipoComprobante = "FACTURA";

            var impreso = Imprimir(() => ImpresionHelper.ImprimirReporteTelerik(factura));

            Assert.Equal("ReporteFacturaComandera", impreso.ReportName);
            foreach (string linea in new[] { "0003-00000042", "Gómez SA", "Remera lisa", 3000m.ToString("N2"), "Jean azul", 4000m.ToString("N2") })
                Assert.Contains(linea, impreso.Lines);
        }

        [Fact]
        public void Recibo_CarriesAmountInWordsInvoiceAndPayments()
        {
            // One copy is configured, and Imprimir asserts exactly one new report.
            Cache.Configuraciones = new ConfiguracionesVO { WinForms = true, reciboCopias = "1" };
            var recibo = new Recibo
            {
                Numero = "0001-00000005", Fecha = new DateTime(2024, 3, 2), Cliente = Cliente(),
                Factura = new Factura { numero = "0003-00000042", subtotal = 4000, total = 4000, importeIva = 694.21m, importeIva105 = 0 }
            };
            // IdTipoPago 3 is expected to print as Credito and 1 as Efectivo; 1000 + 3000 make the
            // 4000 that is written out as Cuatro Mil.
            var pagos = new List<PagoVO> { new PagoVO { IdTipoPago = 3, Importe = 1000 }, new PagoVO { IdTipoPago = 1, Importe = 3000 } };

            var lineas = Imprimir(() => ImpresionHelper.ImprimirReciboTelerik(recibo, pagos)).Lines;

            // Payment amounts are expected in C2 currency format, while the total uses N2.
            foreach (string linea in new[]
            {
                "RECIBO", "0001-00000005", "Gómez SA", "Recibí(mos) la suma de Cuatro Mil pesos.",
                "En concepto de Pago Factura Nro. 0003-00000042", "Credito " + 1000m.ToString("C2"), "Efectivo " + 3000m.ToString("C2"),
                4000m.ToString("N2")
            })
                Assert.Contains(linea, lineas);
            // The receipt PDF is named after the receipt's own number, not the invoice's.
            AssertPdf("Recibo 0001-00000005.pdf", "0001-00000005", "Cuatro Mil");
        }

        /// <summary>As ControlFacturacion saves a type A quote and ControlPresupuestos reprints it.</summary>
        [Fact]
        public void PresupuestoAReimpreso_LlevaSuIva()
        {
            // The using block disposes the database set up for this test when the test ends.
            using (new BaseDeDatos())
            {
                Cache.Configuraciones = new ConfiguracionesVO { pais = "ARG", WinForms = true, presupuestoCopias = "1" };
                Global.Usuario = new Usuario { id = 1 };
                // A price of 1210 with 21% IVA is 1000 net plus 210 per unit, so two units carry
                // 420 of IVA, the figure asserted below.
                var producto = new Producto { codigo = "P1", descripcion = "Remera lisa", precio = 1210, iva = 21, activo = true };
                GlobalEntities.Modelo.Producto.AddObject(producto);
                GlobalEntities.SaveChanges();
                var facturacion = new OrquestadorFacturacion();
                FacturaVO presupuesto = facturacion.CrearFactura((int)TipoFacturaEnum.A);
                facturacion.CrearFacturaDetalle(2, "Remera lisa", presupuesto, "P1", 1210, producto, false, "Remera lisa", null, 21);
                // Run after the detail is added so the quote's totals include it before it is
                // saved.
                presupuesto.Recalcular();
                presupuesto.numero = "00000001";
                var orquestador = new OrquestadorPresupuesto();
                // The quote is saved with the type A values and then read back by Id, so the
                // printout comes from stored data rather than from the object built above.
                int id = orquestador.AgregarPresupuesto(presupuesto, 21, facturacion.ObtenerTipoFactura((int)TipoFacturaEnum.A).Valores, "1").Id;
                // The user is cleared before printing, so the reprint runs with no user set.
                Global.Usuario = null;

                var lineas = Imprimir(() => ImpresionHelper.ImprimirPresupuestoTelerik(orquestador.ObtenerPresupuestoCompleto(id))).Lines;

                // The amount is the line right after the label; if the label is absent, IndexOf
                // gives -1, the check reads the first line and the assertion fails.
                Assert.Equal(420m.ToString("N2"), lineas[lineas.IndexOf("IVA 21%:") + 1]);
            }
        }

        [Fact]
        public void TicketF5DeLaVenta_VaALaComanderaDeF5()
        {
            Cache.Configuraciones = new ConfiguracionesVO { WinForms = true, f5Comandera = "true" };
            var factura = Factura();
            // ImpresionF5 together with f5Comandera is expected to send even a Ticket to
            // ReporteFacturaComandera.
            factura.ImpresionF5 = true;
            factura.DescripcionTipoComprobante = "Ticket"; // as ControlFacturacion.ImprimirReporte prints an F5 sale

            Assert.Equal("ReporteFacturaComandera", Imprimir(() => ImpresionHelper.ImprimirReporteTelerik(factura)).ReportName);
        }
    }
}
