/*
 * Sends invoices, credit notes, a non-fiscal ticket and Z closings through Impresora and
 * OrquestadorCaja to the fiscal printer drivers, then compares the commands each driver recorded.
 * DriverFiscal.Enviados holds the serial drivers' commands with a model prefix, and
 * HasarImpresoraFiscalRG3561.Enviados holds the network Hasar's commands with an address prefix.
 * Enviados joins only what both lists gained during one action. The constructor sets the fiscal
 * IVA type, copies, serial port, speed and the address the 2G model uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.ImpresoraFiscal;
using ElleVex.Modelo;
using ElleVex.Modelo.Entities.ValueObjects;
using ElleVex.Modelo.Fiscal;
using FiscalNET;
using hfl.argentina;
using Xunit;

namespace PuntoDeVenta.Tests
{
    /// <summary>
    /// Fiscal printers: the invoice and the Z closing as they reach the driver stand-ins, which
    /// record each command ("model: command" for the serial drivers, "address: command" for the
    /// second-generation Hasar).
    /// </summary>
    [Collection("Impresoras")]
    public class ImpresoraFiscalTests
    {
        /// <summary>
        /// The model strings as configured; the tests expect the first to record under TM2000, the
        /// second under H715 and the 2G model under the configured IP address.
        /// </summary>
        const string Epson = "TM2000AF/TM2000AF+", Hasar = "SMH/P-715F", Hasar2G = "SMH/PT-1000F";

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test and undoes the
        /// marca and modelo changes made in CierreZ.
        /// </summary>
        public ImpresoraFiscalTests()
        {
            Cache.Configuraciones = new ConfiguracionesVO
            {
                FacturaTipoIva = "I", FacturasCantidadCopias = "1", IPFiscal2G = "127.0.0.1",
                ImpresoraFiscalPuerto = "COM1", ImpresoraFiscalVelocidad = "9600"
            };
        }

        /// <summary>
        /// These port and speed values are the ones expected in the serial drivers' opening
        /// command, IF_OPEN|COM1|9600.
        /// </summary>
        static ConexionImpresora Conexion(string marca, string modelo) =>
            new ConexionImpresora { Marca = marca, Modelo = modelo, Puerto = "COM1", Velocidad = 9600 };

        /// <summary>Two lines for 4000 in all, 1000 of it by credit card; condicionFiscal 0 = none.</summary>
        static FacturaVO Factura(string codigo, string cuit, int condicionFiscal, bool notaDeCredito = false)
        {
            // The total of 4000 is 2 x 1500 + 1 x 1000; ComprobanteOriginalImpresoraFiscal is the
            // document a credit note refers to and is expected in Hasar's SetEmbarkNumber.
            var factura = new FacturaVO
            {
                EsFactura = true, esNotaDeCredito = notaDeCredito, TipoFactura = new TipoFactura { codigo = codigo }, total = 4000,
                ComprobanteOriginalImpresoraFiscal = "0001-00000041",
                Cliente = new Cliente { razonSocial = "Gómez SA", cuit = cuit, direccion = "Av. Corrientes 123" },
                Detalles = new List<FacturaDetalleVO>
                {
                    new FacturaDetalleVO { descripcion = "Remera lisa", cantidad = 2, precio = 1500, iva = 21 },
                    new FacturaDetalleVO { descripcion = "Jean azul", cantidad = 1, precio = 1000, iva = 21 }
                }
            };
            // With 0 the client has no CondicionFiscal at all, and a type A invoice is then
            // expected to throw before any command is sent.
            if (condicionFiscal > 0)
                factura.Cliente.CondicionFiscal = new CondicionFiscal { id = condicionFiscal };
            // Only the card part is added as a payment; the tests expect the remaining 4000 - 1000
            // = 3000 to be sent as Efectivo.
            factura.Pagos.Add(new PagoVO { IdTipoPago = (int)TipoPagoEnum.Credito, Importe = 1000 });
            return factura;
        }

        /// <summary>The commands both recorders got while the action ran.</summary>
        static string[] Enviados(Action accion)
        {
            // Both counts are taken before the action so a test sees only its own commands,
            // although the lists keep growing across tests.
            int serie = DriverFiscal.Enviados.Count, red = HasarImpresoraFiscalRG3561.Enviados.Count;
            accion();
            // Serial commands come first and network ones after, so an exact-order comparison is
            // meaningful only when a single driver kind is used.
            return DriverFiscal.Enviados.Skip(serie).Concat(HasarImpresoraFiscalRG3561.Enviados.Skip(red)).ToArray();
        }

        [Fact]
        public void Epson_PrintsTheInvoiceWithItsItemsAndPayments()
        {
            string numero = null;
            var enviados = Enviados(() => numero = Impresora.ImprimirFactura(Conexion("EPSON", Epson), Factura("B", "12345678", 4)));

            // The whole sequence is checked in order, from opening and sync to closing; the name
            // loses its accent (Gómez becomes Gomez), IVA is sent as the fraction 0.21, and card
            // comes before cash.
            Assert.Equal(new[]
            {
                "TM2000: IF_OPEN|COM1|9600", "TM2000: @SINCRO",
                "TM2000: @FACTABRE|T|C|B|1|P|17|I|F|Gomez SA||DNI|12345678|N|Av. Corrientes 123|||-|-|C",
                "TM2000: @FACTITEM|Remera lisa|2|1500|0.21|X|1|0||||0|0",
                "TM2000: @FACTITEM|Jean azul|1|1000|0.21|X|1|0||||0|0",
                "TM2000: @FACTPAGO|Tarjeta de crédito|1000|T",
                "TM2000: @FACTPAGO|Efectivo|3000|T",
                "TM2000: @PONEENCABEZADO|11|", "TM2000: @PONEENCABEZADO|12|", "TM2000: @PONEENCABEZADO|13|",
                "TM2000: @FACTCIERRA|T|B|FINAL", "TM2000: IF_CLOSE"
            }, enviados);
            // The returned number is expected to equal the driver's answer to IF_READ(3).
            Assert.Equal(new DriverFiscal().IF_READ(3), numero);
        }

        [Fact]
        public void Epson_LetterAndDocumentFollowTheInvoice()
        {
            // Picks out the single FACTABRE command, because only the opening decides the letter,
            // the buyer type and the document kind.
            Func<FacturaVO, string> abre = f => Enviados(() => Impresora.ImprimirFactura(Conexion("EPSON", Epson), f))
                .Single(c => c.Contains("@FACTABRE"));

            string facturaA = abre(Factura("A", "30712345678", 1));
            Assert.StartsWith("TM2000: @FACTABRE|T|C|A|", facturaA);
            Assert.Contains("|I|I|Gomez SA||CUIT|30712345678|", facturaA);
            // A credit note changes the second field from T to M and keeps letter B.
            Assert.StartsWith("TM2000: @FACTABRE|M|C|B|", abre(Factura("NCB", "12345678", 4, notaDeCredito: true)));

            // A type A invoice for a client with no fiscal condition must throw
            // ApplicationException and send nothing, not even the opening or sync.
            Assert.Empty(Enviados(() => Assert.Throws<ApplicationException>(() =>
                Impresora.ImprimirFactura(Conexion("EPSON", Epson), Factura("A", "30712345678", 0)))));
        }

        [Fact]
        public void Hasar_PrintsTheInvoiceWithItsItemsAndPayments()
        {
            string numero = null;
            var enviados = Enviados(() => numero = Impresora.ImprimirFactura(Conexion("HASAR", Hasar), Factura("B", "12345678", 4)));

            // Hasar's order differs from Epson's: header lines and customer data come before the
            // receipt opens, IVA goes as 21.00, and a Subtotal comes before the payments.
            Assert.Equal(new[]
            {
                "H715: IF_OPEN|COM1|9600", "H715: @Sincro",
                "H715: @SetHeaderTrailer|10|", "H715: @SetHeaderTrailer|11|", "H715: @SetHeaderTrailer|12|", "H715: @SetHeaderTrailer|13|",
                "H715: @SetCustomerData|Gomez SA|12345678|B|2|Av. Corrientes 123",
                "H715: @OpenFiscalReceipt|B|T",
                "H715: @PrintLineItem|Remera lisa|2|1500|21.00|M|0.00|0|T",
                "H715: @PrintLineItem|Jean azul|1|1000|21.00|M|0.00|0|T",
                "H715: @Subtotal|P|Subtotal|0",
                "H715: @TotalTender|Tarjeta de crédito|1000|T|0",
                "H715: @TotalTender|Efectivo|3000|T|0",
                "H715: @CloseFiscalReceipt", "H715: IF_CLOSE"
            }, enviados);
            Assert.Equal(new DriverFiscal().IF_READ(3), numero);
        }

        [Fact]
        public void Hasar_InvoiceAGoesWithoutIva_CreditNoteAsDnfhOfTheOriginal()
        {
            var facturaA = Enviados(() => Impresora.ImprimirFactura(Conexion("HASAR", Hasar), Factura("A", "30712345678", 1)));
            Assert.Contains("H715: @SetCustomerData|Gomez SA|30712345678|I|C|Av. Corrientes 123", facturaA);
            Assert.Contains("H715: @OpenFiscalReceipt|A|T", facturaA);
            Assert.Contains("H715: @PrintLineItem|Remera lisa|2|1500|21.00|M|0.00|0|B", facturaA);

            var notaDeCredito = Enviados(() => Impresora.ImprimirFactura(Conexion("HASAR", Hasar), Factura("NCB", "12345678", 4, notaDeCredito: true)));
            // The credit note is expected to go as a DNFH that references the original
            // 0001-00000041, and never to open or close a fiscal receipt.
            Assert.Contains("H715: @SetEmbarkNumber|1|0001-00000041", notaDeCredito);
            Assert.Contains("H715: @OpenDNFH|S|T|", notaDeCredito);
            Assert.Contains("H715: @CloseDNFH", notaDeCredito);
            Assert.DoesNotContain(notaDeCredito, c => c.Contains("FiscalReceipt"));
        }

        [Fact]
        public void Hasar2G_PrintsTheInvoiceOnTheConfiguredAddress()
        {
            string numero = null;
            var enviados = Enviados(() => numero = Impresora.ImprimirFactura(Conexion("HASAR", Hasar2G), Factura("A", "30712345678", 1)));

            // The 2G driver first connects to IPFiscal2G and sets its timeouts and log file, then
            // loads the customer, opens FacturaA, prints the items, subtotal and payments, and
            // closes, with no serial IF_OPEN or IF_CLOSE.
            Assert.Equal(new[]
            {
                "127.0.0.1: conectar|127.0.0.1", "127.0.0.1: establecerTiempoDeEspera|10000",
                "127.0.0.1: establecerTiempoDeEsperaLecturaEscritura|25000", "127.0.0.1: archivoRegistro|hasar.log",
                "127.0.0.1: CargarDatosCliente|Gomez SA|30712345678|ResponsableInscripto|CUIT|Av. Corrientes 123|||",
                "127.0.0.1: AbrirDocumento|FacturaA",
                "127.0.0.1: ImprimirItem|Remera lisa|2|1500|GravadoEInscripto|21|MontoTotalculoIva|SinIvaDescripcion|0|DisplayConfirmacion|SinImpuestosNiTributos|",
                "127.0.0.1: ImprimirItem|Jean azul|1|1000|GravadoEInscripto|21|MontoTotalculoIva|SinIvaDescripcion|0|DisplayConfirmacion|SinImpuestosNiTributos|",
                "127.0.0.1: ConsultarSubtotal|Imprimir|DisplayConfirmacion",
                "127.0.0.1: ImprimirPago|Tarjeta de crédito|1000|PagoContraLaTotalizaridelDocumento",
                "127.0.0.1: ImprimirPago|Efectivo|3000|PagoContraLaTotalizaridelDocumento",
                "127.0.0.1: CerrarDocumento"
            }, enviados);
            // The number is expected from the closing response, padded to eight digits.
            Assert.Equal(new HasarImpresoraFiscalRG3561().CerrarDocumento().getNumeroComprobante().ToString("00000000"), numero);
        }

        [Fact]
        public void Hasar2G_NonFiscalTicketGoesOnlyThroughItsOwnDriver()
        {
            // The ticket must report success, and every command recorded during it must carry the
            // network prefix, so nothing reached the serial driver.
            var enviados = Enviados(() => Assert.True(Impresora.ImprimirDocumentoNoFiscal(Conexion("HASAR", Hasar2G), Factura("B", "12345678", 4))));

            Assert.NotEmpty(enviados);
            Assert.All(enviados, e => Assert.StartsWith("127.0.0.1: ", e));
        }

        [Fact]
        public void CierreZ_GoesToTheConfiguredPrinter_OtherBrandsFail()
        {
            // Each case sets marca and modelo in the shared configuration and expects that
            // printer's Z command when Cierres(true, false) runs.
            var casos = new[]
            {
                Tuple.Create("EPSON", Epson, "TM2000: @CIERREZ"),
                Tuple.Create("HASAR", Hasar, "H715: @DailyClose|Z"),
                Tuple.Create("HASAR", Hasar2G, "127.0.0.1: CerrarJornadaFiscal|Z_CierreFiscalDiario")
            };
            foreach (var caso in casos)
            {
                Cache.Configuraciones.ImpresoraFiscalMarca = caso.Item1;
                Cache.Configuraciones.ImpresoraFiscalModelo = caso.Item2;
                Assert.Contains(caso.Item3, Enviados(() => new OrquestadorCaja().Cierres(true, false)));
            }

            // An unknown brand must throw CierreFiscalException with no command sent, while
            // ImprimirFactura is expected to return null for it instead of throwing.
            Cache.Configuraciones.ImpresoraFiscalMarca = "Olivetti";
            Assert.Empty(Enviados(() => Assert.Throws<CierreFiscalException>(() => new OrquestadorCaja().Cierres(true, false))));
            Assert.Null(Impresora.ImprimirFactura(Conexion("Olivetti", Epson), Factura("B", "12345678", 4)));
        }
    }
}
