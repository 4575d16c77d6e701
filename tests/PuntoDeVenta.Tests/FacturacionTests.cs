using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using Xunit;

namespace PuntoDeVenta.Tests
{
    using Sucursales = ElleVex.Modelo.Sucursales;

    /// <summary>The till's jobs, through the orchestrators its screens call.</summary>
    [Collection("BaseDeDatos")]
    public class FacturacionTests : IDisposable
    {
        private readonly OrquestadorFacturacion facturacion;
        private readonly OrquestadorCaja caja;

        public FacturacionTests(BaseDeDatos db)
        {
            db.Reiniciar();
            Global.Usuario = new Usuario { id = 1, nombreUsuario = "cajero", nombre = "Cajero" };
            Cache.Configuraciones = new ConfiguracionesVO { pais = "ARG", condicionFiscal = "Monotributo" };
            facturacion = new OrquestadorFacturacion();
            caja = new OrquestadorCaja();
        }

        /// <summary>The settings and user are read by every later test: they go with this one.</summary>
        public void Dispose()
        {
            Cache.Configuraciones = null;
            Global.Usuario = null;
        }

        /// <summary>As ControlCaja.AbrirCaja saves the opening.</summary>
        private void AbrirCaja(decimal monto)
        {
            Assert.False(caja.IngresarMovimiento(caja.CrearMovimiento(false, monto, "Apertura", TipoCajaEnum.Apertura)).HuboError);
        }

        /// <summary>A product with ten units bought.</summary>
        private static Producto Producto(string codigo, decimal precio)
        {
            var producto = new Producto { codigo = codigo, descripcion = codigo, precio = precio, iva = 21, stock = 10, activo = true };
            var compra = new FacturaCompra { fecha = DateTime.Today };
            compra.Compra.Add(new Compra { Producto = producto, cantidad = 10, cantidadRestante = 10, precioUnitario = precio / 2, total = precio * 5, orden = 1 });
            GlobalEntities.Modelo.FacturaCompra.AddObject(compra);
            GlobalEntities.SaveChanges();
            return producto;
        }

        /// <summary>A document on screen with one line of the product, paid as given.</summary>
        private FacturaVO Comprobante(TipoFacturaEnum tipo, Producto producto, decimal cantidad, params PagoVO[] pagos)
        {
            FacturaVO factura = facturacion.CrearFactura((int)tipo);
            facturacion.CrearFacturaDetalle(cantidad, producto.descripcion, factura, producto.codigo, producto.precio.Value, producto, false, producto.descripcion, null, producto.iva);
            factura.Recalcular();
            factura.Pagos = pagos.ToList();
            factura.origen = "Impresa";
            return factura;
        }

        private static PagoVO Pago(TipoPagoEnum tipo, decimal importe)
        {
            return new PagoVO { IdTipoPago = (int)tipo, Importe = importe };
        }

        [Fact]
        public void LaCajaAbreConSuMonto()
        {
            Assert.False(caja.EstaCajaAbierta());
            AbrirCaja(500);
            Assert.True(caja.EstaCajaAbierta());
            Assert.Equal(500, caja.ObtenerSaldo());
        }

        [Fact]
        public void UnaVentaConEfectivoTarjetaYChequeGuardaFacturaPagosCajaChequeYStock()
        {
            AbrirCaja(100);
            Producto producto = Producto("V1", 1000);
            var cheque = new PagoVO { IdTipoPago = (int)TipoPagoEnum.Cheque, Importe = 500, NumeroComprobante = "CH-1", FechaEmision = DateTime.Today, FechaVencimiento = DateTime.Today.AddDays(30) };
            FacturaVO venta = Comprobante(TipoFacturaEnum.B, producto, 2, Pago(TipoPagoEnum.Efectivo, 700), Pago(TipoPagoEnum.Credito, 800), cheque);

            ResultadoOperacion resultado = facturacion.AgregarFactura(venta, null, "1");
            new OrquestadorPagos().RegistrarPagosDesdeFactura(venta, resultado.Id, null, true);

            Assert.False(resultado.HuboError, resultado.Mensaje);
            Factura factura = facturacion.ObtenerFacturaConDetalles(resultado.Id);
            Assert.Equal(resultado.Sid, factura.numero);
            Assert.Equal(2000, factura.total);
            Assert.Equal(3, GlobalEntities.Modelo.Pago.Count(p => p.IdFactura == resultado.Id));
            Caja movimiento = caja.ObtenerMovimientoFactura(resultado.Id);
            Assert.Equal(new decimal?[] { 700, 800, 500 }, new[] { movimiento.monto, movimiento.montoCredito, movimiento.montoCheque });
            Assert.Equal(800, caja.ObtenerSaldo());
            Assert.Equal(8, producto.stock);
            Assert.Equal("CH-1", new OrquestadorCheques().ObtenerChequesRecibidos().Single().numero);
        }

        [Fact]
        public void UnComprobanteSinImprimirTomaElNumeroSiguiente()
        {
            AbrirCaja(0);
            Producto producto = Producto("S1", 100);
            foreach (string esperado in new[] { "00000001", "00000002" })
            {
                FacturaVO venta = Comprobante(TipoFacturaEnum.B, producto, 1);
                venta.origen = "Sin Imprimir";
                venta.numero = facturacion.ObtenerNroFactura(string.Empty);
                Assert.Equal(esperado, facturacion.AgregarFactura(venta, null, "1").Sid);
            }
            Assert.Equal("00000001", facturacion.ObtenerNroFactura("B"));
        }

        [Fact]
        public void UnaFacturaElectronicaReimpresaRecuperaSuCAEYVencimiento()
        {
            AbrirCaja(0);
            FacturaVO venta = Comprobante(TipoFacturaEnum.B, Producto("E1", 100), 1);
            venta.numero = "0001-00000007";
            int id = facturacion.AgregarFactura(venta, null, "1").Id;
            // The row the WSFEv1 client (AFIPFE) logs when AFIP authorizes the invoice.
            OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO z_cae (idfactura, fecha, nro_factura, CAE, response) VALUES (0, @fecha, @numero, '7123', @response)",
                new { fecha = DateTime.Now, numero = venta.numero, response = "{\"FeDetResp\":[{\"CAE\":\"7123\",\"CAEFchVto\":\"20300101\"}]}" });

            FacturaVO reimpresa = OrquestadorFacturacion.ObtenerFacturaElectronicaExistente(id);

            Assert.Equal(new[] { "7123", "20300101" }, new[] { reimpresa.CAE, reimpresa.CAEVto });
        }

        [Fact]
        public void UnaLineaTomaElPrecioDeSuLista()
        {
            Producto producto = Producto("L1", 100);
            var lista = new ListaPrecios { nombre = "Mayorista", idUsuario = 1 };
            GlobalEntities.Modelo.AddToPrecios_ListaPrecios(new Precios_ListaPrecios { ListaPrecios = lista, Producto = producto, precio = 80, idUsuario = 1, idUsuarioUltimaModificacion = 1 });
            GlobalEntities.SaveChanges();
            Cache.RefrescarCachePreciosListas();

            FacturaVO venta = facturacion.CrearFactura((int)TipoFacturaEnum.B);
            FacturaDetalleVO linea = facturacion.CrearFacturaDetalle(2, "L1", venta, "L1", 100, producto, false, "L1", lista, 21);

            Assert.Equal(160, linea.total);
            Assert.Equal(lista.id, linea.idListaPrecio);
        }

        /// <summary>
        /// As ControlFacturacion's "Precio sin IVA" (offered by a shop that is not clothing) sells
        /// a B line of 121 at 21%: the line and the sale go at its 100 without VAT.
        /// </summary>
        [Fact]
        public void PrecioSinIvaVendeLaLineaASuNeto()
        {
            Cache.Configuraciones.condicionFiscal = "Responsable";
            AbrirCaja(0);
            FacturaVO venta = Comprobante(TipoFacturaEnum.B, Producto("SI1", 121), 1);
            FacturaDetalleVO detalle = venta.Detalles.Single();
            // mnuPrecioSinIVA_Click, on a line sold from the default list (no id).
            detalle.iva = decimal.Zero;
            detalle.Producto.IVACustom = decimal.Zero;
            detalle.SetPrecio(Convert.ToDecimal(detalle.precioSinIva), decimal.Zero);
            detalle.PrecioCustom = true;
            facturacion.ActualizarPrecioIVA(detalle, null, venta.idTipoFactura);
            venta.Recalcular();

            Factura factura = facturacion.ObtenerFacturaConDetalles(facturacion.AgregarFactura(venta, null, "1").Id);

            Assert.Equal(new[] { 100m, 100m }, new[] { factura.Detalles.Single().total, factura.total });
        }

        /// <summary>An A sale of a product without VAT (0 %) keeps the line's price.</summary>
        [Fact]
        public void UnaVentaADeUnProductoSinIvaGuardaSuPrecio()
        {
            Producto producto = Producto("EX1", 100);
            producto.iva = 0;
            FacturaVO venta = Comprobante(TipoFacturaEnum.A, producto, 1);

            Factura factura = facturacion.ObtenerFacturaConDetalles(facturacion.AgregarFactura(venta, null, "1").Id);

            Assert.Equal(new[] { 100m, 100m }, new[] { factura.Detalles.Single().precio, factura.total });
        }

        [Fact]
        public void UnaNotaDeCreditoDevuelveEfectivoSoloSiLoDevuelve()
        {
            AbrirCaja(1000);
            Producto producto = Producto("N1", 242);
            foreach (bool devuelve in new[] { false, true })
            {
                FacturaVO nc = Comprobante(TipoFacturaEnum.NCB, producto, 1);
                nc.NCDevuelveDineroAnulaTarjetas = devuelve;
                facturacion.AgregarFactura(nc, null, "1");
            }
            Assert.Equal(758, caja.ObtenerSaldo());
            Assert.Equal(12, producto.stock);
        }

        [Fact]
        public void LasNotasDeCreditoSonLasDeCadaLetraYNoLasDeDebito()
        {
            foreach (TipoFacturaEnum tipo in new[] { TipoFacturaEnum.NCA, TipoFacturaEnum.NCB, TipoFacturaEnum.NCC })
                Assert.True(facturacion.CrearFactura((int)tipo).EsNotaCredito(), tipo.ToString());
            foreach (TipoFacturaEnum tipo in new[] { TipoFacturaEnum.B, TipoFacturaEnum.NDA, TipoFacturaEnum.NDB })
                Assert.False(facturacion.CrearFactura((int)tipo).EsNotaCredito(), tipo.ToString());
        }

        [Fact]
        public void UnCambioNoCuentaLaNotaDeCreditoComoEfectivo()
        {
            AbrirCaja(0);
            Producto producto = Producto("C1", 150);
            var dtoPorNC = new PagoVO { IdTipoPago = (int)TipoPagoEnum.Efectivo, Importe = 100, EsDTOPorNC = true };
            facturacion.AgregarFactura(Comprobante(TipoFacturaEnum.B, producto, 1, dtoPorNC, Pago(TipoPagoEnum.Efectivo, 50)), null, "1");
            Assert.Equal(50, caja.ObtenerSaldo());
        }

        [Fact]
        public void UnaSeniaGuardaSuMovimientoYElStockSeMueveUnaVez()
        {
            AbrirCaja(0);
            Producto producto = Producto("D1", 400);
            var cliente = new Cliente { razonSocial = "Cliente", nroCliente = 1, idUsuario = 1 };
            GlobalEntities.Modelo.AddToCliente(cliente);
            GlobalEntities.SaveChanges();
            var seniaVO = new SeniaVO { idCliente = cliente.id, idTipoPago = (int)TipoPagoEnum.Efectivo, monto = 100, fecha = DateTime.Now, esVigente = true, Duracion = 30,
                productos = new List<SeniaProductoVO> { new SeniaProductoVO { Producto = producto, Cantidad = 1 } } };
            Senia senia = new OrquestadorSenia().CrearSenia(seniaVO).Valores;

            FacturaVO facturaSenia = Comprobante(TipoFacturaEnum.B, producto, 1, Pago(TipoPagoEnum.Efectivo, 100));
            Assert.False(facturacion.AgregarFacturaDesdeSenia(facturaSenia, 21, null, "1", senia, seniaVO).HuboError);
            Assert.Equal(100, caja.ObtenerMovimientoSenia(senia.id).monto);
            Assert.Equal(10, producto.stock);

            var pagoSenia = new PagoVO { IdTipoPago = (int)TipoPagoEnum.Senia, Importe = 100, EsSenia = true };
            facturacion.AgregarFactura(Comprobante(TipoFacturaEnum.B, producto, 1, pagoSenia, Pago(TipoPagoEnum.Efectivo, 300)), null, "1");
            Assert.Equal(9, producto.stock);
            Assert.Equal(400, caja.ObtenerSaldo());
        }

        [Fact]
        public void UnPagoDeCuentaCorrienteLlevaSuImporteALaCaja()
        {
            AbrirCaja(0);
            var sinDetalle = new CajaVO { Monto = 300, MontoEfectivo = 0 };
            facturacion.RegistrarPagos(null, null, sinDetalle);
            var conPagos = new CajaVO { Monto = 500 };
            facturacion.RegistrarPagos(new FacturaVO { Pagos = new List<PagoVO> { Pago(TipoPagoEnum.Efectivo, 200), Pago(TipoPagoEnum.Debito, 300) } }, null, conPagos);

            caja.IngresarMovimiento(caja.CrearMovimiento(false, sinDetalle, "Cobranza", TipoCajaEnum.Ingreso));
            Caja movimiento = caja.CrearMovimiento(false, conPagos, "Cobranza", TipoCajaEnum.Ingreso);
            caja.IngresarMovimiento(movimiento);

            Assert.Equal(500, caja.ObtenerSaldo());
            Assert.Equal(300, movimiento.montoDebito);
        }

        [Fact]
        public void UnaTransferenciaEscritaPorUnaSucursalLaListaLaOtra()
        {
            string dropbox = Path.Combine(Path.GetTempPath(), "FacturacionTests." + Guid.NewGuid());
            Cache.Configuraciones = new ConfiguracionesVO { dropbox = dropbox, SucursalEnUso = "1" };

            Sucursales.TransferirMercaderia(new List<TransferenciaProdVO> { new TransferenciaProdVO { codigo = "T1", cantidad = 3 } }, 2);

            // As ControlTransferenciasEnTransito reads the destination's folder: names, then items.
            string archivo = Directory.GetFiles(Path.Combine(dropbox, Sucursales.CarpetaTransferencias, "2")).Single();
            string[] partes = Path.GetFileName(archivo).Split('_');
            Assert.Equal(new[] { "1", "2", "3" }, new[] { partes[2], partes[3], partes[4].Split('.')[0] });
            Assert.Equal("T1", Sucursales.ObtenerMovimientosArchivo(archivo).Single().codigo);
        }

        /// <summary>As ControlCaja.CierreCajaParcial saves a withdrawal: into the big box, out of the till.</summary>
        [Fact]
        public void UnRetiroLlevaSuMontoDeLaCajaALaCajaGrande()
        {
            AbrirCaja(600);

            Assert.False(caja.IngresarMovimientoCajaGrande(caja.CrearMovimiento(true, 200, "Extracción Cajero", TipoCajaEnum.Ingreso), true).HuboError);
            Assert.False(caja.IngresarMovimiento(caja.CrearMovimiento(false, 200, "Retiro", TipoCajaEnum.Egreso)).HuboError);

            Assert.Equal(400, caja.ObtenerSaldo());
            Assert.Equal(200, caja.ObtenerSaldoCajaGrande());
        }

        /// <summary>
        /// As ControlCaja.CargarListaMovimientos totals the grid's income and expense columns
        /// (currency text, "$ 1.300,00" under the till's culture) with ParseIntelligent.
        /// </summary>
        [Fact]
        public void LosTotalesDeIngresosYEgresosDeLaCajaSumanSusMovimientos()
        {
            var cultura = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                var ci = new System.Globalization.CultureInfo("es-AR");
                ci.NumberFormat.NumberDecimalSeparator = ".";
                System.Threading.Thread.CurrentThread.CurrentCulture = ci;
                AbrirCaja(100);
                caja.IngresarMovimiento(caja.CrearMovimiento(false, 1300, "Ingreso", TipoCajaEnum.Ingreso));
                caja.IngresarMovimiento(caja.CrearMovimiento(false, 50.5m, "Gasto", TipoCajaEnum.Egreso));

                List<CajaVO> movimientos = caja.ListarMovimientos().Valores;
                decimal ingresos = movimientos.Where(c => !string.IsNullOrEmpty(c.ingreso) && c.IdTipoCaja != 3).Sum(c => Wpf.Library.Util.ParseIntelligent(c.ingreso));
                decimal egresos = movimientos.Where(c => !string.IsNullOrEmpty(c.egreso) && c.IdTipoCaja != 3).Sum(c => Wpf.Library.Util.ParseIntelligent(c.egreso));

                Assert.Equal(new[] { 1300m, 50.5m }, new[] { ingresos, egresos });
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = cultura;
            }
        }

        /// <summary>As ControlSenia bills a deposit and ControlListaSenia cancels it with a credit note.</summary>
        [Fact]
        public void UnaSeniaFacturadaAnuladaDejaUnaNotaDeCreditoDeSuFacturaYDevuelveLaSenia()
        {
            AbrirCaja(500);
            // ControlSenia bills the deposit's amount (AgregarFacturaAVenta).
            Producto producto = Producto("A1", 100);
            var cliente = new Cliente { razonSocial = "Cliente", nroCliente = 1, idUsuario = 1 };
            GlobalEntities.Modelo.AddToCliente(cliente);
            GlobalEntities.SaveChanges();
            var seniaVO = new SeniaVO { idCliente = cliente.id, idTipoPago = (int)TipoPagoEnum.Efectivo, monto = 100, fecha = DateTime.Now, esVigente = true, Duracion = 30,
                productos = new List<SeniaProductoVO> { new SeniaProductoVO { Producto = producto, Cantidad = 1 } } };
            var orquestadorSenia = new OrquestadorSenia();
            Senia senia = orquestadorSenia.CrearSenia(seniaVO).Valores;
            FacturaVO facturaSenia = Comprobante(TipoFacturaEnum.B, producto, 1, Pago(TipoPagoEnum.Efectivo, 100));
            int idFactura = facturacion.AgregarFacturaDesdeSenia(facturaSenia, 21, null, "1", senia, seniaVO).Id;
            new OrquestadorPagos().RegistrarPagosDesdeFactura(facturaSenia, idFactura, null, true);

            Assert.Equal(600, caja.ObtenerSaldo());

            orquestadorSenia.EliminarSenia(senia.id, true);

            Factura nc = GlobalEntities.Modelo.Factura.Single(f => f.idFacturaAnuladaNC == idFactura);
            Assert.Equal("NCB", nc.TipoFactura.codigo);
            Caja devolucion = caja.ObtenerMovimientoFactura(nc.id);
            Assert.Equal(senia.id, devolucion.idSenia);
            Assert.Equal(new object[] { (int)TipoCajaEnum.Egreso, 100m, 500m }, new object[] { devolucion.idTipoCaja, devolucion.monto, caja.ObtenerSaldo() });
        }

        /// <summary>
        /// As ControlCierreCaja saves a close that counts 550 of the 600 expected: the difference,
        /// read by the back office's "Faltantes de caja" and cash-differences report.
        /// </summary>
        [Fact]
        public void UnFaltanteAlCierreDejaElSaldoEnLoContado()
        {
            GlobalEntities.Modelo.AddToUsuario(Global.Usuario);
            GlobalEntities.SaveChanges();
            AbrirCaja(600);

            var diferencias = new CajaVO { MontoEfectivo = 550 - 600, MontoCredito = 0, MontoDebito = 0, MontoCheque = 0 };
            Assert.False(caja.IngresarMovimiento(caja.CrearMovimiento(false, diferencias, "Cierre", TipoCajaEnum.Diferencia)).HuboError);

            Assert.Equal(550, caja.ObtenerSaldo());
            Assert.Equal(50, new OrquestadorEstrategias().ObtenerFaltanteCaja().Valores.Single().Diferencia);
            Assert.Equal(-50, caja.ObtenerDiferenciaCajaPorUsuario(null, null, null).Valores.Single().monto);
        }

        /// <summary>As ControlFacturacion.GuardarSegunTipo saves a sale on a new database: the invoice, its receipt, its payments.</summary>
        [Fact]
        public void LaPrimeraVentaDeUnaBaseNuevaGuardaSuPagoYSuRecibo()
        {
            Assert.False(new OrquestadorParametros().GuardarConfiguraciones(new ConfiguracionesVO { pais = "ARG", condicionFiscal = "Monotributo" }).HuboError);
            AbrirCaja(0);
            FacturaVO venta = Comprobante(TipoFacturaEnum.C, Producto("P1", 400), 1, Pago(TipoPagoEnum.Efectivo, 400));

            ResultadoOperacion resultado = facturacion.AgregarFactura(venta, facturacion.ObtenerTipoFactura((int)TipoFacturaEnum.C).Valores, "1");
            Recibo recibo = new OrquestadorRecibos().GenerarReciboDesdeFactura(venta, resultado.Id).Valores;
            new OrquestadorPagos().RegistrarPagosDesdeFactura(venta, resultado.Id, recibo, true);

            Pago pago = GlobalEntities.Modelo.Pago.Include("Recibo").Single(p => p.IdFactura == resultado.Id);
            Assert.Equal(new object[] { 400m, "00000001" }, new object[] { pago.Importe, pago.Recibo.Numero });
        }

        /// <summary>
        /// A discount of 50 (ControlDescuentos) on a B line at 21%, in the day's profit that the back
        /// office's report and the till's daily e-mail read: without its VAT, as the report rounds it.
        /// </summary>
        [Fact]
        public void ElDescuentoDeUnaLineaBEnLaGananciaDelDiaVaSinIva()
        {
            FacturaVO venta = Comprobante(TipoFacturaEnum.B, Producto("R1", 1000), 1, Pago(TipoPagoEnum.Efectivo, 950));
            venta.CrearDescuento(venta, TipoDescuentoEnum.Monto, 50, venta.Detalles.Single(), Global.Usuario.id);
            venta.Recalcular();
            ResultadoOperacion resultado = facturacion.AgregarFactura(venta, null, "1");

            GananciaVO ganancia = facturacion.ObtenerGananciaDiaria(DateTime.Today, DateTime.Today).Single();

            Assert.Equal(41.32m, BaseUtil.Round2(ganancia.Descuentos));
            // The till's cash report (ControlCaja) shows the line's discount as SQL Compact writes money.
            Assert.Equal("DTO. $50.00", new OrquestadorEstrategias().ObtenerMovimientosCajaChicaDetalles(new List<int> { resultado.Id }).Single().descuentoString);
        }

        /// <summary>As ControlCaja undoes the sale row chosen in its grid: the invoice is annulled and its cash leaves the till.</summary>
        [Fact]
        public void DeshacerUnaVentaDesdeLaCajaSacaSuMovimiento()
        {
            AbrirCaja(100);
            int id = facturacion.AgregarFactura(Comprobante(TipoFacturaEnum.B, Producto("U1", 300), 1, Pago(TipoPagoEnum.Efectivo, 300)), null, "1").Id;

            facturacion.AnularFacturaManual(facturacion.ObtenerFacturaParaAnulacion(id));

            Assert.Equal(100, caja.ObtenerSaldo());
            Assert.DoesNotContain(caja.ListarMovimientos().Valores, m => m.idFactura == id);
        }

        /// <summary>
        /// As ControlCaja takes an account payment paid through its multiple-payment window (F8):
        /// each means of payment goes to its own column, as the close expects them.
        /// </summary>
        [Fact]
        public void UnCobroDeCuentaCorrienteConPagoMultipleSeparaLosMedios()
        {
            AbrirCaja(0);
            var facturaEnCaja = new FacturaVO { Pagos = new List<PagoVO> { Pago(TipoPagoEnum.Efectivo, 200), Pago(TipoPagoEnum.Debito, 300) } };

            Assert.False(caja.IngresarMovimiento(caja.CrearMovimientoCliente(500, "Cuenta-Corriente", TipoCajaEnum.Ingreso, 1, false, true, facturaEnCaja)).HuboError);

            CajaVO esperado = caja.ObtenerSaldoCierreCaja();
            Assert.Equal(new decimal?[] { 200, 300 }, new[] { esperado.MontoEfectivo, esperado.MontoDebito });
        }

        /// <summary>
        /// As ControlDevoluciones issues the receipt of a customer's credit (and ControlCaja a till
        /// receipt): a receipt of no invoice, on the plain receipt counter.
        /// </summary>
        [Fact]
        public void UnReciboSinFacturaTomaElNumeroDeLosRecibos()
        {
            var orquestador = new OrquestadorRecibos();
            var credito = new FacturaVO { fecha = DateTime.Now, numero = orquestador.ObtenerNroRecibo(string.Empty), Detalles = new List<FacturaDetalleVO>(),
                TipoFactura = new TipoFactura { codigo = "1" }, subtotal = 50, total = 50, Pagos = new List<PagoVO>() };

            Recibo recibo = orquestador.GenerarReciboDesdeFactura(credito, null).Valores;

            Assert.Equal(new[] { "00000001", "00000001", "00000002" }, new[] { credito.numero, recibo.Numero, orquestador.ObtenerNroRecibo(string.Empty) });
        }

        /// <summary>As ControlFacturacion.CargarFacturaAAnular copies an A invoice onto its credit note.</summary>
        [Fact]
        public void LaNotaDeCreditoDeUnaFacturaADevuelveSuTotal()
        {
            AbrirCaja(0);
            ResultadoOperacion factura = facturacion.AgregarFactura(Comprobante(TipoFacturaEnum.A, Producto("F1", 121), 2, Pago(TipoPagoEnum.Efectivo, 242)), null, "1");
            Factura facturaAAnular = facturacion.ObtenerFacturasConPagos(factura.Sid).Single();

            FacturaVO nc = facturacion.CrearFactura((int)TipoFacturaEnum.NCA);
            nc.FacturaAnularNC = facturaAAnular;
            foreach (FacturaDetalle detalle in facturaAAnular.Detalles)
                facturacion.CrearFacturaDetalleFromDetalle(nc, detalle, facturaAAnular);
            nc.Recalcular();

            Assert.Equal(new[] { 242m, 242m, 42m }, new[] { facturaAAnular.total, nc.total, nc.importeIVA[2] });
        }

        /// <summary>
        /// As ControlDetallesPago lists a credit note's payment types and selects the customer's
        /// (the entry at its id less one): a note that goes to the customer's account credits it.
        /// </summary>
        [Fact]
        public void UnaNotaDeCreditoACuentaCorrienteAcreditaAlCliente()
        {
            AbrirCaja(0);
            var cliente = new Cliente { razonSocial = "Cliente", nroCliente = 1, idUsuario = 1, saldoCtaCte = 500 };
            GlobalEntities.Modelo.AddToCliente(cliente);
            GlobalEntities.SaveChanges();
            TipoPago elegido = facturacion.ObtenerTiposPagoValidoClienteDefault().Valores[(int)TipoPagoEnum.CtaCte - 1];
            FacturaVO nc = Comprobante(TipoFacturaEnum.NCB, Producto("K1", 200), 1, Pago((TipoPagoEnum)elegido.id, 200));
            nc.idCliente = cliente.id;

            Assert.False(facturacion.AgregarFactura(nc, null, "1").HuboError);

            Assert.Equal(300, cliente.saldoCtaCte);
        }
            /// <summary>
        /// As ControlDevoluciones saves an exchange where the delivery note moves the stock
        /// (RemitoDescuentaStock): the credit note brings the returned goods back (no delivery note
        /// does), the exchange's delivery note takes the new ones out; undoing the note in ControlCaja
        /// takes them out again.
        /// </summary>
        [Fact]
        public void UnCambioConRemitoQueDescuentaStockDevuelveLoDevuelto()
        {
            Cache.Configuraciones.remitoDescuentaStock = "true";
            AbrirCaja(0);
            Producto devuelto = Producto("DV1", 100), llevado = Producto("DV2", 100);
            FacturaVO nc = Comprobante(TipoFacturaEnum.NCC, devuelto, 1, Pago(TipoPagoEnum.Efectivo, 100));
            FacturaVO cambio = Comprobante(TipoFacturaEnum.C, llevado, 1, new PagoVO { IdTipoPago = (int)TipoPagoEnum.Efectivo, Importe = 100, EsDTOPorNC = true });

            int idNC = facturacion.AgregarFactura(nc, nc.TipoFactura, "1").Id;
            int id = facturacion.AgregarFactura(cambio, cambio.TipoFactura, "1").Id;
            new OrquestadorRemitos().GenerarRemitoDesdeFactura(cambio, id, Cache.Configuraciones.RemitoDescuentaStock);

            Assert.Equal(new decimal?[] { 11, 9 }, new[] { devuelto.stock, llevado.stock });
            facturacion.AnularFacturaManual(facturacion.ObtenerFacturaParaAnulacion(idNC));
            Assert.Equal(10, devuelto.stock);
        }

        /// <summary>
        /// With IIBB perceptions on sales (set up in the back office), an A sale to a registered
        /// customer charges the catalogue's perception and keeps it with the invoice, where the
        /// invoice detail, the shopping data and the IIBB report read it.
        /// </summary>
        [Fact]
        public void UnaVentaAConPercepcionIIBBLaGuardaConLaFactura()
        {
            var percepciones = new OrquestadorPercepciones();
            percepciones.CrearTablasPercepcionesVentas(3);
            Cache.Configuraciones.ingresosBrutosVentas = "true";
            var cliente = new Cliente { razonSocial = "Cliente", nroCliente = 1, idUsuario = 1, cuit = "20123456789" };
            GlobalEntities.Modelo.AddToCliente(cliente);
            GlobalEntities.SaveChanges();
            FacturaVO venta = Comprobante(TipoFacturaEnum.A, Producto("IB1", 121), 1);
            venta.Cliente = cliente;
            venta.idCliente = cliente.id;
            venta.Recalcular();

            int id = facturacion.AgregarFactura(venta, null, "1").Id;

            Assert.Equal(3m, percepciones.ObtenerPercepcionesFacturaVenta(id).Single().monto);
        }

        /// <summary>The till's cash report (ControlCaja) shows no discount on a line sold without one.</summary>
        [Fact]
        public void UnaLineaSinDescuentoEnElDetalleDeCajaNoMuestraDescuento()
        {
            int id = facturacion.AgregarFactura(Comprobante(TipoFacturaEnum.B, Producto("S1", 100), 1, Pago(TipoPagoEnum.Efectivo, 100)), null, "1").Id;

            Assert.Equal("", new OrquestadorEstrategias().ObtenerMovimientosCajaChicaDetalles(new List<int> { id }).Single().descuentoString);
        }

        /// <summary>The cheque screens open on the cheques not cashed yet: on a new database, none.</summary>
        [Fact]
        public void LasListasDeChequesDeUnaBaseNuevaEstanVacias()
        {
            var cheques = new OrquestadorCheques();
            Assert.Empty(cheques.ObtenerChequesRecibidos());
            Assert.Empty(cheques.ObtenerChequesEmitidos());
        }

        /// <summary>
        /// ControlReportes' stock movements (BuildStockMovementsTable) pass the period's text
        /// (GetUiText): a sale and its credit note today are both listed.
        /// </summary>
        [Fact]
        public void LosMovimientosDeStockDelDiaListanLaVentaYSuDevolucion()
        {
            Producto producto = Producto("M1", 100);
            facturacion.AgregarFactura(Comprobante(TipoFacturaEnum.B, producto, 2), null, "1");
            facturacion.AgregarFactura(Comprobante(TipoFacturaEnum.NCB, producto, 1), null, "1");
            string periodo = DateTime.Today.ToString("dd/MM/yyyy") + " - " + DateTime.Today.ToString("dd/MM/yyyy");

            var movimientos = new OrquestadorStock().ListarMovimientosStock(DateTime.Today, DateTime.Today, periodo);

            Assert.Equal(new[] { "Venta", "Devolución" }, movimientos.Valores.Select(m => m.origen));
        }

        /// <summary>
        /// ControlReportes' profit per product (BuildProductProfitTable) and cost of sales
        /// (BuildSalesCostTable): 2 sold and returned count as none.
        /// </summary>
        [Fact]
        public void LaGananciaYElCostoDeVentaRestanLaNotaDeCredito()
        {
            Producto producto = Producto("G1", 1000);
            producto.costoPromedio = 500;
            facturacion.AgregarFactura(Comprobante(TipoFacturaEnum.B, producto, 2), null, "1");
            facturacion.AgregarFactura(Comprobante(TipoFacturaEnum.NCB, producto, 2), null, "1");

            GananciaVO ganancia = facturacion.ObtenerGananciaProductosCompleta(DateTime.Today, DateTime.Today, null).Single();
            CostoVentaVO costo = facturacion.ObtenerCostosVenta(DateTime.Today, DateTime.Today, null).Valores.Single();

            Assert.Equal(new[] { 0m, 0m, 0m, 0m }, new[] { ganancia.Cantidad, ganancia.Total, costo.Cantidad, costo.Costo });
        }

        /// <summary>
        /// ControlReportes' cost of sales (BuildSalesCostTable) sums each line's own cost: 2 sold at 400 each, 1 returned,
        /// by a responsable shop, whose lines store the profit on the net.
        /// </summary>
        [Fact]
        public void ElCostoDeVentaSumaElCostoDeCadaLinea()
        {
            Cache.Configuraciones.condicionFiscal = "Responsable";
            var producto = new Producto { codigo = "C1", descripcion = "C1", precio = 1000, costoPromedio = 400, iva = 21, stock = 10, activo = true };
            GlobalEntities.Modelo.AddToProducto(producto);
            GlobalEntities.SaveChanges();
            facturacion.AgregarFactura(Comprobante(TipoFacturaEnum.B, producto, 2), null, "1");
            facturacion.AgregarFactura(Comprobante(TipoFacturaEnum.NCB, producto, 1), null, "1");

            Assert.Equal(400, facturacion.ObtenerCostosVenta(DateTime.Today, DateTime.Today, null).Valores.Single().Costo);
        }

        /// <summary>ControlReportes' monthly sales (BuildMonthlySalesReport): 2000 + 500 sold, the 2000 returned.</summary>
        [Fact]
        public void LasVentasMensualesRestanLasNotasDeCredito()
        {
            Producto producto = Producto("V2", 500);
            facturacion.AgregarFactura(Comprobante(TipoFacturaEnum.B, producto, 4), null, "1");
            facturacion.AgregarFactura(Comprobante(TipoFacturaEnum.B, producto, 1), null, "1");
            facturacion.AgregarFactura(Comprobante(TipoFacturaEnum.NCB, producto, 4), null, "1");

            Assert.Equal(500, facturacion.ObtenerVentasMensual().Valores.Single().Importe);
        }

        /// <summary>As ControlDetalleFactura reprints an e-invoice whose line has a discount (ControlDescuentos).</summary>
        [Fact]
        public void UnaFacturaConDescuentoEnUnaLineaSeReimprimeConSusLineasYElDescuento()
        {
            AbrirCaja(0);
            FacturaVO venta = Comprobante(TipoFacturaEnum.B, Producto("R1", 1000), 1);
            Producto r2 = Producto("R2", 500);
            FacturaDetalleVO linea = facturacion.CrearFacturaDetalle(1, "R2", venta, "R2", 500, r2, false, "R2", null, 21);
            venta.CrearDescuento(venta, TipoDescuentoEnum.Monto, 100, linea, Global.Usuario.id);
            venta.Recalcular();
            venta.ObtenerDetallesYDescuentosBC(); // ControlFacturacion's grid
            venta.Pagos = new List<PagoVO> { Pago(TipoPagoEnum.Efectivo, 1400) };
            int id = facturacion.AgregarFactura(venta, null, "1").Id;

            FacturaVO reimpresa = OrquestadorFacturacion.ObtenerFacturaElectronicaExistente(id);

            Assert.Equal(new[] { 1000m, 400m }, reimpresa.Detalles.Select(d => d.total));
            Assert.Equal(100m, reimpresa.Detalles[1].Descuentos.Single().importe);
        }

        /// <summary>
        /// As ControlDetallesPago previews a card surcharge of 50 on a sale of 1000 with a general
        /// discount of 10 %: the preview takes off the whole 100, and the discount stays at 100.
        /// </summary>
        [Fact]
        public void ElTotalConRecargoDeUnaVentaConDescuentoGeneralRestaSuDescuento()
        {
            FacturaVO venta = Comprobante(TipoFacturaEnum.B, Producto("RG1", 1000), 1);
            DescuentoVO descuento = venta.CrearDescuento(venta, TipoDescuentoEnum.Porcentaje, 10, null, Global.Usuario.id);
            venta.Recalcular();

            Assert.Equal(950m, Math.Round(venta.ObtenerTotalConPotencialRecargo(50), 2));
            Assert.Equal(100m, descuento.importe);
        }

        /// <summary>
        /// As ControlDetalleFactura reprints a stored sale with a discount of 100 on one line: the
        /// line shows its amount before the discount and the discount below it, as the sale printed.
        /// </summary>
        [Fact]
        public void LaReimpresionDeUnaVentaConDescuentoDeLineaLoMuestraUnaVez()
        {
            Cache.Configuraciones.WinForms = true;
            AbrirCaja(0);
            FacturaVO venta = Comprobante(TipoFacturaEnum.B, Producto("RI1", 500), 1, Pago(TipoPagoEnum.Efectivo, 400));
            venta.CrearDescuento(venta, TipoDescuentoEnum.Monto, 100, venta.Detalles.Single(), Global.Usuario.id);
            venta.Recalcular();
            venta.ObtenerDetallesYDescuentosBC(); // the sale's grid (ActualizarDgData)
            Factura factura = facturacion.ObtenerFacturaConDetalles(facturacion.AgregarFactura(venta, null, "1").Id);
            int antes = Telerik.Reporting.Processing.ReportProcessor.PrintedReports.Count;

            PuntoDeVenta.ImpresionHelper.ImprimirFacturaTelerik(factura, null, null);

            IList<string> lineas = Telerik.Reporting.Processing.ReportProcessor.PrintedReports.Skip(antes).Single().Lines;
            Assert.Contains(string.Format("1 | RI1 | {0:N2} | {0:N2}", 500m), lineas);
            Assert.Contains(string.Format("1 | DTO. {0:C2}  | {1:N2} | {1:N2}", 100m, -100m), lineas);
        }

        /// <summary>
        /// On a new database, with the settings the till's start loads: the delivery note of a sale
        /// (GenerarRemito) and its receipt (GenerarRecibo) print.
        /// </summary>
        [Fact]
        public void EnUnaBaseNuevaElRemitoYElReciboDeUnaVentaSeImprimen()
        {
            Cache.CargarConfiguraciones(true, false); // as MainWindow's start
            Cache.Configuraciones.condicionFiscal = "Monotributo";
            Cache.Configuraciones.WinForms = true;
            AbrirCaja(0);
            FacturaVO venta = Comprobante(TipoFacturaEnum.C, Producto("RR1", 300), 1, Pago(TipoPagoEnum.Efectivo, 300));
            int id = facturacion.AgregarFactura(venta, null, "1").Id;
            int antes = Telerik.Reporting.Processing.ReportProcessor.PrintedReports.Count;

            PuntoDeVenta.ImpresionHelper.ImprimirRemitoTelerik(new OrquestadorRemitos().GenerarRemitoDesdeFactura(venta, id, false).Valores, null, false);
            PuntoDeVenta.ImpresionHelper.ImprimirReciboTelerik(new OrquestadorRecibos().GenerarReciboDesdeFactura(venta, id).Valores, venta.Pagos.ToList());

            Assert.Equal(new[] { "ReporteRemito", "ReporteFacturaAlineada" }, Telerik.Reporting.Processing.ReportProcessor.PrintedReports.Skip(antes).Select(r => r.ReportName));
        }

        private static Cliente NuevoCliente(decimal saldo)
        {
            var cliente = new Cliente { razonSocial = "Cliente", nroCliente = 1, idUsuario = 1, saldoCtaCte = saldo };
            GlobalEntities.Modelo.AddToCliente(cliente);
            GlobalEntities.SaveChanges();
            return cliente;
        }

        /// <summary>As ControlCaja undoes a sale on account chosen in its grid: the charge leaves the customer's account.</summary>
        [Fact]
        public void DeshacerUnaVentaACuentaCorrienteLaSacaDeLaCuenta()
        {
            AbrirCaja(0);
            Cliente cliente = NuevoCliente(200);
            FacturaVO venta = Comprobante(TipoFacturaEnum.B, Producto("CC1", 1000), 1, Pago(TipoPagoEnum.CtaCte, 1000));
            venta.idCliente = cliente.id;
            int id = facturacion.AgregarFactura(venta, null, "1").Id;

            facturacion.AnularFacturaManual(facturacion.ObtenerFacturaParaAnulacion(id));

            Assert.Equal(200, new OrquestadorCtaCte().ObtenerSaldo(cliente.id));
        }

        /// <summary>As ControlListaSenia cancels with a credit note a deposit taken by card: it goes back to the card, not out of the cash.</summary>
        [Fact]
        public void UnaSeniaConTarjetaAnuladaNoSacaEfectivoDeLaCaja()
        {
            AbrirCaja(500);
            Producto producto = Producto("ST1", 100);
            var seniaVO = new SeniaVO { idCliente = NuevoCliente(0).id, idTipoPago = (int)TipoPagoEnum.Credito, monto = 100, fecha = DateTime.Now, esVigente = true, Duracion = 30,
                productos = new List<SeniaProductoVO> { new SeniaProductoVO { Producto = producto, Cantidad = 1 } } };
            Senia senia = new OrquestadorSenia().CrearSenia(seniaVO).Valores;
            FacturaVO facturaSenia = Comprobante(TipoFacturaEnum.B, producto, 1, Pago(TipoPagoEnum.Credito, 100));
            int idFactura = facturacion.AgregarFacturaDesdeSenia(facturaSenia, 21, null, "1", senia, seniaVO).Id;
            new OrquestadorPagos().RegistrarPagosDesdeFactura(facturaSenia, idFactura, null, true);

            new OrquestadorSenia().EliminarSenia(senia.id, true);

            CajaVO esperado = caja.ObtenerSaldoCierreCaja();
            Assert.Equal(new decimal?[] { 0, 0 }, new[] { esperado.MontoEfectivo, esperado.MontoCredito });
        }

        /// <summary>
        /// As ControlFacturacion saves a credit note with a line taken in exchange, in the
        /// customer's favour, that gives the money back: the cash goes out, the account stays.
        /// </summary>
        [Fact]
        public void UnaNotaDeCreditoAFavorQueDevuelveElDineroNoAcreditaLaCuenta()
        {
            AbrirCaja(1000);
            Cliente cliente = NuevoCliente(0);
            FacturaVO nc = Comprobante(TipoFacturaEnum.NCB, Producto("NF1", 500), 1, Pago(TipoPagoEnum.Efectivo, 200));
            facturacion.CrearFacturaDetalle(-1, "NF2", nc, "NF2", 300, Producto("NF2", 300), false, "NF2", null, 21);
            nc.Recalcular();
            nc.idCliente = cliente.id;
            nc.NCDevuelveDineroAnulaTarjetas = nc.EsNCAFavor = true;

            facturacion.AgregarFactura(nc, null, "1");

            Assert.Equal(new[] { 800m, 0m }, new[] { caja.ObtenerSaldo(), new OrquestadorCtaCte().ObtenerSaldo(cliente.id) });
        }

        /// <summary>ControlListaSenia's "Duración" column: a deposit taken for 30 days lists its 30 days.</summary>
        [Fact]
        public void LaListaDeSeniasMuestraSuDuracion()
        {
            new OrquestadorSenia().CrearSenia(new SeniaVO { idCliente = NuevoCliente(0).id, idTipoPago = (int)TipoPagoEnum.Efectivo, monto = 100, fecha = DateTime.Now,
                esVigente = true, Duracion = 30, productos = new List<SeniaProductoVO>() });

            Assert.Equal(30, new OrquestadorSenia().ObtenerSenias(new SeniaVO { fechaDesde = DateTime.MinValue }).Valores.Single().Duracion);
        }

        /// <summary>
        /// As the back office's previous invoices (ControlFacturasAnteriores) duplicate an invoice
        /// whose line has a discount of 100: the copy keeps that one discount, with its line.
        /// </summary>
        [Fact]
        public void UnaFacturaDuplicadaConDescuentoDeLineaLoGuardaUnaVez()
        {
            AbrirCaja(0);
            FacturaVO venta = Comprobante(TipoFacturaEnum.C, Producto("DU1", 500), 2, Pago(TipoPagoEnum.Efectivo, 900));
            venta.CrearDescuento(venta, TipoDescuentoEnum.Monto, 100, venta.Detalles.Single(), Global.Usuario.id);
            venta.Recalcular();
            venta.ObtenerDetallesYDescuentosBC(); // the sale's grid
            Factura original = facturacion.ObtenerFacturaConDetalles(facturacion.AgregarFactura(venta, null, "1").Id);

            facturacion.DuplicarFactura(original, "00000005");

            Factura copia = facturacion.ObtenerFacturaConDetalles(facturacion.ObtenerFacturaPorNro(original.TipoFactura.id, "00000005", null).id);
            Assert.Equal(100m, copia.Descuentos.Single().importe);
            Assert.NotNull(copia.Descuentos.Single().FacturaDetalle);
        }

        /// <summary>
        /// A quote or order turned into an invoice is saved by ControlFacturacion.GuardarSegunTipo,
        /// which, once the invoice is stored, reads whether to offer the change ticket; on a new
        /// database it is not offered (the screen then links the quote or order to its invoice).
        /// </summary>
        [Fact]
        public void EnUnaBaseNuevaLaFacturaGuardadaNoOfreceElTicketDeCambio()
        {
            Cache.CargarConfiguraciones(true, false); // as MainWindow's start

            Assert.False(Cache.Configuraciones.f5TicketCambio.ToLower() == "true" || Boolean.Parse(Cache.Configuraciones.manejarTicketCambio));
        }

        /// <summary>
        /// As ControlFacturacion.CargarFacturaAAnular copies a sale whose line had a discount of 100
        /// (ControlDescuentos) onto its credit note: the note gives back what the line was charged.
        /// </summary>
        [Fact]
        public void LaNotaDeCreditoDeUnaLineaConDescuentoDevuelveLoCobrado()
        {
            FacturaVO venta = Comprobante(TipoFacturaEnum.B, Producto("ND1", 1000), 1);
            venta.CrearDescuento(venta, TipoDescuentoEnum.Monto, 100, venta.Detalles.Single(), Global.Usuario.id);
            venta.Recalcular();
            venta.ObtenerDetallesYDescuentosBC(); // the sale's grid
            Factura facturaAAnular = facturacion.ObtenerFacturaConDetalles(facturacion.AgregarFactura(venta, null, "1").Id);

            FacturaVO nc = facturacion.CrearFactura((int)TipoFacturaEnum.NCB);
            facturacion.CrearFacturaDetalleFromDetalle(nc, facturaAAnular.Detalles.Single(), facturaAAnular);
            nc.Recalcular();

            Assert.Equal(new[] { 900m, 900m }, new[] { facturaAAnular.total, nc.total });
        }

        /// <summary>
        /// An A sale and its A credit note (CargarFacturaAAnular) keep their lines without VAT alike,
        /// so the back office's sales by product (ObtenerVentasProductoSinSenia) nets them to nothing.
        /// </summary>
        [Fact]
        public void UnaVentaAYSuNotaDeCreditoANoSumanEnLasVentasPorProducto()
        {
            int id = facturacion.AgregarFactura(Comprobante(TipoFacturaEnum.A, Producto("NA1", 121), 1), null, "1").Id;
            Factura factura = facturacion.ObtenerFacturaConDetalles(id);
            FacturaVO nc = facturacion.CrearFactura((int)TipoFacturaEnum.NCA);
            facturacion.CrearFacturaDetalleFromDetalle(nc, factura.Detalles.Single(), factura);
            nc.Recalcular();
            facturacion.AgregarFactura(nc, null, "1");

            Assert.Equal(0m, new OrquestadorEstrategias().ObtenerVentasProductoSinSenia(DateTime.Today, DateTime.Today).Valores.Single().ImporteProducto);
        }

        /// <summary>
        /// The change ticket of a sale (ImprimirTicketCambioTelerik) shows its invoice's number; the
        /// credit-note window asks for it with its point of sale (0001-00000001) and finds the sale.
        /// </summary>
        [Fact]
        public void ElNumeroDelTicketDeCambioConPuntoDeVentaEncuentraLaVenta()
        {
            FacturaVO venta = Comprobante(TipoFacturaEnum.B, Producto("TC1", 100), 1);
            int id = facturacion.AgregarFactura(venta, null, "1").Id;
            Remito remito = new OrquestadorRemitos().GenerarRemitoDesdeFactura(venta, id, false).Valores;

            Assert.Equal(id, facturacion.ObtenerFacturasConPagos("0001-" + remito.Factura.numero).Single().id);
        }

        /// <summary>
        /// As ControlDevoluciones saves an exchange of 100 returned for 150 whose difference is paid
        /// with 100 in cash (ControlDetallesPagoDevolucion records 50 kept and 50 of change): the
        /// till takes the 50.
        /// </summary>
        [Fact]
        public void UnCambioPagadoConVueltoLlevaALaCajaLoCobrado()
        {
            AbrirCaja(0);
            var dtoPorNC = new PagoVO { IdTipoPago = (int)TipoPagoEnum.Efectivo, Importe = 100, EsDTOPorNC = true };
            FacturaVO cambio = Comprobante(TipoFacturaEnum.C, Producto("VU1", 150), 1, dtoPorNC, new PagoVO { IdTipoPago = (int)TipoPagoEnum.Efectivo, Importe = 50, ImporteOriginal = 100 });
            cambio.Vuelto = 50;

            facturacion.AgregarFactura(cambio, null, "1");

            Assert.Equal(50, caja.ObtenerSaldo());
        }

        /// <summary>
        /// The till's payment window (ControlDetallesPago) checks a card, cheque or account payment
        /// against the number of them a sale accepts; a new database holds those numbers, and no
        /// fiscal printer (ImpresoraFiscal, which the returns window (ControlDevoluciones) reads with
        /// Boolean.Parse as it opens).
        /// </summary>
        [Fact]
        public void EnUnaBaseNuevaLosPagosConTarjetaChequeYCuentaTienenSuLimite()
        {
            Cache.CargarConfiguraciones(true, false); // as MainWindow's start

            Assert.Equal(new[] { 2, 2, 2, 1 }, new[] { Cache.Configuraciones.TotalTarjetasCreditoAceptadas, Cache.Configuraciones.TotalTarjetasDebitoAceptadas,
                Cache.Configuraciones.TotalChequesAceptados, Cache.Configuraciones.TotalCtaCteAceptadas }.Select(int.Parse));
            Assert.False(Boolean.Parse(Cache.Configuraciones.ImpresoraFiscal));
        }

        /// <summary>
        /// As the orders window (ControlPedidos) lists the deleted orders on a new database, before
        /// any other order list has created the order tables.
        /// </summary>
        [Fact]
        public void EnUnaBaseNuevaLaListaDePedidosBorradosEstaVacia()
        {
            var filtro = new ElleVex.Modelo.Entities.ValueObjects.PedidoVO { fechaDesde = DateTime.MinValue, fechaHasta = DateTime.MaxValue, numero = string.Empty };

            Assert.Empty(new OrquestadorPedidos().ObtenerPedidosBorradosByFiltros(filtro));
        }
    }
}