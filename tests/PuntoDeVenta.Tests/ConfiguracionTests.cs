/*
 * Tests that back-office settings, invoice counters, the CITI books and the product migration's
 * step 3 reach the database and come back through Cache, OrquestadorParametros and the other
 * orchestrators as the programs read them. Each test starts on a reset database, writes through
 * the same calls the screens use, then reloads or queries and asserts on the result. Cache and
 * Global are static and shared between tests, so some tests reload them first and clear what they
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using ElleVex.Modelo.Entities.ValueObjects;
using SpreadsheetLight;
using Xunit;

namespace PuntoDeVenta.Tests
{
    /// <summary>
    /// Back office jobs: the settings that the wizard and the settings screens save, as the
    /// programs read them back; invoice numbers; the CITI books; the product migration's step 3.
    /// </summary>
    [Collection("BaseDeDatos")]
    public class ConfiguracionTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the database is reset before every test.
        /// The shared BaseDeDatos fixture and the collection make these tests run one at a time
        /// with the other "BaseDeDatos" tests.
        /// </summary>
        public ConfiguracionTests(BaseDeDatos db)
        {
            db.Reiniciar();
        }

        [Fact]
        public void Asistente_SusConfiguracionesVuelvenConPaisYMarcas()
        {
            // Settings are strings holding "True", except emails, which is a nested object of
            // booleans and is reloaded by its own call below.
            var configuraciones = new ConfiguracionesVO { pais = "ARG", indumentaria = "True", verRemito = "True",
                emails = new ConfiguracionEmailVO { emailDiario = true, emailCierreCaja = true } };
            Assert.False(new OrquestadorParametros().GuardarConfiguraciones(configuraciones).HuboError);

            // The first call reloads settings from the database rather than keeping what is
            // already cached, so the assertions read what was saved.
            Assert.True(Cache.CargarConfiguraciones(true, false));
            Cache.CargarConfiguracionEmails();
            // Electronic invoicing is expected to follow from the country "ARG" alone, since no
            // setting for it is saved.
            Assert.True(OrquestadorRegionalizacion.FacturaElectronica());
            Assert.True(Cache.EsIndumentaria);
            Assert.True(bool.Parse(Cache.Configuraciones.verRemito));
            Assert.True(Cache.ConfiguracionEmails.emailDiario && Cache.ConfiguracionEmails.emailCierreCaja);
            Assert.False(Cache.ConfiguracionEmails.emailMensual);
        }

        [Fact]
        public void AccionesYSi_LleganAlMiembroQueLeenLosProgramas()
        {
            // "si" is expected to read as true in each of these settings. zebraFuenteChica is
            // saved as "true", but the member is expected to be false, following
            // "zebra.fuente.codigo.chica" = "no".
            OrquestadorParametros.GuardarConfiguracion("zebraFuenteChica", "true");
            OrquestadorParametros.GuardarConfiguracion("zebra.fuente.codigo.chica", "no");
            OrquestadorParametros.GuardarConfiguracion("transferencias.en.transito", "si");
            OrquestadorParametros.GuardarConfiguracion("calculadtoafinal", "si");
            OrquestadorParametros.GuardarConfiguracion("verRemito", "si");
            OrquestadorParametros.GuardarConfiguracion("activar.agrega.factura.colppy.rs", "si");

            // The saves above write the database only, so the cache must be reloaded before its
            // members reflect them.
            Cache.RecargarConfiguraciones();
            Assert.True(Cache.Configuraciones.TransferenciasEnTransito);
            Assert.True(Cache.Configuraciones.DtoAFinal);
            Assert.False(Cache.Configuraciones.ZebraFuenteChica);
            Assert.True(bool.Parse(Cache.Configuraciones.verRemito));
            Assert.True(Cache.Configuraciones.UsarColppy);
        }

        [Fact]
        public void NumerosDeFactura_SeGuardanDeTodoTipo()
        {
            var numeros = new ConfiguracionesVO { nroFacturaA = "11", nroFacturaImpresoraFiscalNCB = "12", nroReciboC = "13", nroRemito = "14",
                nroPresupuesto = "15", talonarioFacturacion = "3", talonarioFacturacionImpresoraFiscal = "4", comercio = "Tienda" };
            Assert.False(new OrquestadorParametros().GuardarConfiguracionesNroFacturas(numeros).HuboError);

            // Each expected value is paired by position with the setting name in the second array.
            // comercio is expected to stay null because this save stores only the numbering
            // fields.
            Assert.Equal(new[] { "11", "12", "13", "14", "15", "3", "4", null }, new[] { "nroFacturaA", "nroFacturaImpresoraFiscalNCB", "nroReciboC",
                "nroRemito", "nroPresupuesto", "talonarioFacturacion", "talonarioFacturacionImpresoraFiscal", "comercio" }.Select(OrquestadorParametros.GetConfig));
        }

        [Fact]
        public void CITI_VentasYCompras_LlevanTotalesDeIVAYPercepciones()
        {
            var modelo = GlobalEntities.Modelo;
            var cliente = new Cliente { razonSocial = "Gómez SA", cuit = "30-11111111-1" };
            modelo.AddToCliente(cliente);
            modelo.SaveChanges();
            // Type id 1 is used as the A type for both the sale and the purchase.
            var tipoA = modelo.TipoFactura.Single(t => t.id == 1);
            // 1000 at 21%, 100 at 10.5%, 200 at 0% and a 50 perception.
            var factura = new Factura { numero = "0001-00000001", fecha = DateTime.Today, subtotal = 1300, total = 1570.5m, importeIva = 210,
                importeIva105 = 10.5m, TipoFactura = tipoA, idCliente = cliente.id };
            // The purchase total is 1000 net + 210 VAT + 60 other taxes = 1270, which the purchase
            // book must report unchanged.
            var compra = new FacturaCompra { fecha = DateTime.Today, numeroFactura = "0002-00000007", total = 1270, iva = 21, importeIva = 210,
                otrosImpuestos = 60, TipoFactura = tipoA, Proveedor = new Proveedor { nombre = "Telas", razonSocial = "Telas SRL" } };
            modelo.AddToFactura(factura);
            modelo.FacturaCompra.AddObject(compra);
            modelo.SaveChanges();

            var percepciones = new OrquestadorPercepciones();
            // Creates the sales perception tables and their catalogue. Single() below requires
            // that this yields exactly one perception.
            percepciones.CrearTablasPercepcionesVentas(3);
            var iibb = percepciones.ObtenerPercepciones().Single();
            // Sale and purchase perceptions go through different overloads. The 50 on the sale is
            // keyed by the catalogue perception, and the 60 on the purchase is named "Ing.
            // Brutos".
            percepciones.GuardarPercepcionesFactura(factura, new FacturaVO { Cliente = cliente, Percepciones = new Dictionary<PercepcionVO, decimal> { { iibb, 50 } } });
            percepciones.GuardarPercepcionesFactura(new FacturaCompraVO { Id = compra.id, NumeroFactura = compra.numeroFactura, FechaCompra = compra.fecha, Proveedor = compra.Proveedor },
                new[] { new FacturaPercepcionVO { nombre = "Ing. Brutos", monto = 60 } });

            var orquestador = new OrquestadorFacturacion();
            IVAVenta venta = orquestador.ObtenerIVAVentas(DateTime.Today, DateTime.Today).Valores.Single();
            // The 21% and 10.5% bases are expected back from importeIva and importeIva105 (210 /
            // 0.21 = 1000, 10.5 / 0.105 = 100). The 0% base is what the subtotal of 1300 has left
            // over (200), and the perception is the 50 saved above.
            Assert.Equal(new[] { 1000m, 100m, 200m, 50m }, new[] { venta.Total21, venta.Total105, venta.Total0, venta.Percepciones });
            IVAComprasVO libroCompra = orquestador.ObtenerIVACompras(DateTime.Today, DateTime.Today).Valores.Single();
            Assert.Equal(1270m, libroCompra.Total);
            Assert.Equal(60m, libroCompra.PercepIIBB);
            // The export is expected to be one line: letter, number, perception id and amount with
            // two decimals. Trim drops the trailing line break.
            Assert.Equal(string.Format("A;0001-00000001;{0};50.00", iibb.id), orquestador.ExportarRegimenesBejerman(DateTime.Today, DateTime.Today, null).Trim());
        }

        [Fact]
        public void MigracionPaso3_AplicaStockPorTalleYPrecios()
        {
            var modelo = GlobalEntities.Modelo;
            var talle = new Talle { descripcion = "M" };
            var padre = new Producto { codigo = "R1", descripcion = "Remera", precio = 100, esProductoPadre = true, activo = true };
            modelo.AddToProducto(padre);
            modelo.SaveChanges();
            // The variant links to the parent by id, so the parent must be saved first to have
            // one. It starts with stock 2 and size "M".
            var variante = new Producto { codigo = "R1M", descripcion = "Remera M", activo = true, idProductoPadre = padre.id, Talle = talle, stock = 2 };
            modelo.AddToProducto(variante);
            modelo.SaveChanges();
            // The migration looks products and sizes up in the cache, so both are refreshed after
            // the inserts.
            Cache.RefrescarCacheProductos();
            Cache.RefrescarCacheTalles();

            var hoja = new SLDocument();
            hoja.SetCellValue("A1", "Codigo");
            hoja.SetCellValue("B1", "Precio venta");
            hoja.SetCellValue("C1", "Talle M");
            hoja.SetCellValue("A2", "R1");
            // The price uses a decimal comma and is expected to parse as 150.50.
            hoja.SetCellValue("B2", "150,50");
            hoja.SetCellValue("C2", "7");
            // Maps each sheet header to a migration field. "Talle M" becomes the stock column for
            // size M, which applies to the parent's variant of that size.
            var mapeo = new Dictionary<string, string> { { "Codigo", MigracionProductos.Codigo }, { "Precio venta", MigracionProductos.Precio },
                { "Talle M", MigracionProductos.StockTalle("M") } };
            // Row 1 holds the headers, so one data row is read.
            List<Dictionary<string, string>> filas = MigracionProductos.LeerFilas(hoja, 1, mapeo);

            // The second action applies only stock. It returns 1 for the one row, sets the
            // variant's stock to 7 and leaves the parent's price at 100.
            Assert.Equal(1, MigracionProductos.Aplicar(filas, MigrationStep.Accion2));
            Assert.Equal(7m, variante.stock);
            Assert.Equal(100m, padre.precio);
            // The third action applies the price to the parent product, not the variant.
            Assert.Equal(1, MigracionProductos.Aplicar(filas, MigrationStep.Accion3));
            Assert.Equal(150.50m, padre.precio);
        }

        /// <summary>The till's start saves "Version" and its general settings "version": one setting, as SQL Compact compares text.</summary>
        [Fact]
        public void Version_EsUnaSolaConfiguracionSinImportarMayusculas()
        {
            OrquestadorParametros.GuardarConfiguracion("version", "1.0");
            OrquestadorParametros.GuardarConfiguracion("Version", "2.0");

            // Single() fails if two rows differ only in case, so this proves the second save
            // updated the first row.
            Assert.Equal("2.0", GlobalEntities.Modelo.Parametro.Where(p => p.nombre.ToLower() == "version").Select(p => p.valor).Single());
        }

        /// <summary>Saving the settings (till's general settings, first receipt print) after a receipt leaves its counter where the receipt put it.</summary>
        [Fact]
        public void GuardarConfiguraciones_NoVuelveAtrasElContadorDeRecibos()
        {
            // Loads settings so that Cache.Configuraciones exists for the save below.
            Cache.CargarConfiguraciones(true, false);
            var recibos = new OrquestadorRecibos();
            // Takes receipt B number 1 and records it as used, so the counter's next number is
            // 00000002.
            recibos.GuardarUltimoNroRecibo(recibos.ObtenerNroRecibo("B"), "B");
            GlobalEntities.SaveChanges();

            // Changes an unrelated setting so the save writes the whole settings object, receipt
            // counter included.
            Cache.Configuraciones.reciboCopias = "1";
            Assert.False(new OrquestadorParametros().GuardarConfiguraciones(Cache.Configuraciones).HuboError);
            Assert.Equal("00000002", recibos.ObtenerNroRecibo("B"));
        }

        /// <summary>The till's first-start settings (ControlConfiguracionesGeneral) tick the documents shown as a new database holds them.</summary>
        [Fact]
        public void ConfiguracionInicialDeCaja_LeeLosComprobantesVisiblesDeUnaBaseNueva()
        {
            // ToLower accepts either "True" or "true" as stored by a new database.
            Assert.True(Cache.CargarConfiguraciones(true, false));
            Assert.Equal(new[] { "true", "true", "true" }, new[] { Cache.Configuraciones.verRemito, Cache.Configuraciones.verRecibo,
                Cache.Configuraciones.verPresupuesto }.Select(v => v.ToLower()));
        }

        /// <summary>The general settings' Agregar.Lp.Precios.Post.Ingreso puts each product missing from the price lists in each list once, a variant with its parent too.</summary>
        [Fact]
        public void ProductosALasListas_CadaVarianteUnaVezPorLista()
        {
            // Adding products to lists needs a logged-in user. It is cleared at the end because
            // Global is shared with later tests.
            Global.Usuario = new Usuario { id = 1, nombreUsuario = "admin" };
            Cache.CargarConfiguraciones(true, false);
            var padre = new Producto { codigo = "R", descripcion = "Remera", precio = 100, iva = 21, activo = true, esProductoPadre = true };
            GlobalEntities.Modelo.Producto.AddObject(padre);
            GlobalEntities.SaveChanges();
            // Two variants, RS and RM, each pointing to the parent R.
            foreach (string talle in new[] { "S", "M" })
                GlobalEntities.Modelo.Producto.AddObject(new Producto { codigo = "R" + talle, descripcion = "Remera", precio = 100, iva = 21, activo = true, idProductoPadre = padre.id });
            GlobalEntities.Modelo.ListaPrecios.AddObject(new ListaPrecios { nombre = "Revendedores" });
            GlobalEntities.SaveChanges();
            // AgregarProductosLP reads products from the cache, so it is refreshed after the
            // inserts.
            Cache.RefrescarItemsCache(false);

            OrquestadorDB.AgregarProductosLP();
            Global.Usuario = null;

            // One list and three products give three rows, sorted by code. A duplicate row for a
            // variant would add a fourth code and fail.
            Assert.Equal(new[] { "R", "RM", "RS" }, GlobalEntities.Modelo.Precios_ListaPrecios.Select(p => p.Producto.codigo).OrderBy(c => c).ToArray());
        }
    }
}
