/*
 * Each test drives the catalogue orchestrators against the shared database fixture and starts with
 * Reiniciar, so rows from earlier tests never leak in. Static state shared across tests
 * (GlobalEntities.Modelo, Global.Usuario, Cache) is set up inside the tests that need it. Keys
 * created by a save are read back from the saved entity and passed to later calls. The combos'
 * first entry (Valores[0]) stands for their "all" choice and is passed to the reports as the
 * screens pass it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVex.Entities;
using ElleVex.Modelo;
using ElleVex.Modelo.Entities.ValueObjects;
using Xunit;

namespace PuntoDeVenta.Tests
{
    /// <summary>
    /// The back office's catalogue jobs on the test database, through the orchestrators that the
    /// screens call: products, accounts, the mass price update and promotions.
    /// </summary>
    [Collection("BaseDeDatos")]
    public class CatalogoTests
    {
        /// <summary>
        /// xUnit injects the single BaseDeDatos instance shared by every class in the "BaseDeDatos"
        /// collection, so each test's state depends on its own Reiniciar call.
        /// </summary>
        readonly BaseDeDatos db;

        public CatalogoTests(BaseDeDatos db)
        {
            this.db = db;
        }

        [Fact]
        public void ProductoGuardado_SeEncuentraPorDescripcion()
        {
            db.Reiniciar();
            var orquestador = new OrquestadorProductos();
            orquestador.GuardarProducto(new Producto { codigo = "CAM-01", descripcion = "Campera impermeable", precio = 100, activo = true });

            // Single() also asserts that the search on a word inside the description finds exactly
            // the one saved product.
            Producto encontrado = orquestador.ObtenerProductos("impermeable").Valores.Single();
            Assert.Equal("CAM-01", encontrado.codigo);
        }

        [Fact]
        public void ProductoNuevo_LaCajaLoCobraConElDescuentoDeLaLista()
        {
            db.Reiniciar();
            Global.Usuario = new Usuario { id = 1 };
            Cache.CargarConfiguraciones(true, false); // as MainWindow's start
            Cache.RefrescarCachePreciosListas(); // the prices cached from the other tests' databases
            var lista = new ListaPrecios { nombre = "Mayorista", idTipoLista = 1, porcentaje = 10 };
            // GetPrecioFromLista below uses lista.id, so this save must leave the new list with
            // its key.
            Assert.False(new OrquestadorListaPrecios().GuardarListaPrecios(lista, null).HuboError);

            var producto = new Producto { codigo = "B1", descripcion = "Buzo", precio = 100, activo = true };
            new OrquestadorProductos().GuardarProducto(producto);

            // The list's 10 percent discount is applied to the price: 100 less 10 percent gives
            // 90.
            Assert.Equal(90, new OrquestadorFacturacion().GetPrecioFromLista(lista.id, producto.id, producto.precio.Value));

            var remeras = new Categoria { descripcion = "Remeras" }; // a category attaches the new product as Added
            GlobalEntities.Modelo.AddToCategoria(remeras);
            var remera = new Producto { codigo = "R1", descripcion = "Remera", precio = 250.50m, activo = true, Categoria = remeras };
            new OrquestadorProductos().GuardarProducto(remera);
            // The same 10 percent on a product saved through a new category: 250.50 less 25.05
            // gives 225.45, with the cents kept exact by decimal.
            Assert.Equal(225.45m, new OrquestadorFacturacion().GetPrecioFromLista(lista.id, remera.id, remera.precio.Value));
        }

        [Fact]
        public void CuentaVisible_SeListaEnLaCajaDelVendedor()
        {
            db.Reiniciar();
            var orquestador = new OrquestadorCuentas();
            // Both accounts are expenses (EsIngreso false) and differ only in
            // EsVisibleCajaVendedor.
            Assert.False(orquestador.GuardarCuenta(new Cuenta { Descripcion = "Fletes", EsIngreso = false, EsVisibleCajaVendedor = true }).HuboError);
            Assert.False(orquestador.GuardarCuenta(new Cuenta { Descripcion = "Retiros", EsIngreso = false, EsVisibleCajaVendedor = false }).HuboError);

            // With argument false only "Fletes" comes back, so the listing drops the account
            // hidden from the seller's till.
            Assert.Equal(new[] { "Fletes" }, orquestador.ListarCuentasPorTipoCajaVendedor(false).Valores.Select(c => c.Descripcion));
        }

        [Fact]
        public void ActualizacionMasiva_CambiaSoloLaCategoriaYLaTemporadaElegidas()
        {
            db.Reiniciar();
            // The category is added to the model first, so saving R1 stores it along with the
            // product and remeras.id is filled.
            var remeras = new Categoria { descripcion = "Remeras" };
            GlobalEntities.Modelo.AddToCategoria(remeras);
            var orquestador = new OrquestadorProductos();
            orquestador.GuardarProducto(new Producto { codigo = "R1", descripcion = "Remera", precio = 100, activo = true, Categoria = remeras });
            orquestador.GuardarProducto(new Producto { codigo = "P1", descripcion = "Pantalón", precio = 100, activo = true, temporada = 1 });

            // One product changes: R1 in Remeras goes from 100 to 110, ten percent up. P1 has no
            // category, so it stays at 100.
            Assert.Equal(1, orquestador.ActualizarMasivamente("Precio", 10, remeras.id, 0, null, 2)); // the screen's default choice
            Assert.Equal(110, orquestador.ObtenerProducto("R1").Valores.precio);
            Assert.Equal(100, orquestador.ObtenerProducto("P1").Valores.precio);

            // the seasons combo's "Sin temporada definida" (id 0): only the product without a season
            Assert.Equal(1, orquestador.ActualizarMasivamente("Precio", 10, 0, 0, 0, 2));
            // Ten percent of 110 takes R1 to 121. P1 keeps 100 because its temporada is 1, outside
            // season id 0.
            Assert.Equal(121, orquestador.ObtenerProducto("R1").Valores.precio);
            Assert.Equal(100, orquestador.ObtenerProducto("P1").Valores.precio);
        }

        [Fact]
        public void Promocion_GuardaSuAccionDeListaDePrecios()
        {
            db.Reiniciar();
            Global.Usuario = new Usuario { id = 1 };
            var orquestador = new OrquestadorPromociones();
            orquestador.CrearTablas(); // as ControlPromociones does when they are missing
            // The condition and action point to category 3 and list 2, which this test never
            // creates. The check is only that the promotion and its action are stored and read
            // back.
            orquestador.GuardarPromocion(new PromocionVO { nombre = "Invierno", fechaVigenciaDesde = DateTime.Today,
                Condiciones = new List<CondicionPromo> { new PromocionCategoriaVO { idCategoria = 3 } },
                Acciones = new List<AccionPromo> { new PromocionListaPreciosVO { idListaPrecios = 2 } } });

            // The database was just reset, so exactly one promotion must exist.
            PromocionVO guardada = orquestador.ObtenerPromociones().Single();
            Assert.Equal("Invierno", guardada.nombre);
            // The action comes back as PromocionListaPreciosVO with its idListaPrecios, so the
            // subtype survives the round trip through storage.
            Assert.Equal(2, guardada.Acciones.OfType<PromocionListaPreciosVO>().Single().idListaPrecios);
        }

        /// <summary>
        /// The product finder's export to Excel (Acciones) with its combos on their "all" entries
        /// lists every product.
        /// </summary>
        [Fact]
        public void ExportarProductos_ConTodasLasCategoriasYProveedores_ListaTodos()
        {
            db.Reiniciar();
            var orquestador = new OrquestadorProductos();
            orquestador.GuardarProducto(new Producto { codigo = "A1", descripcion = "Abrigo", precio = 100, activo = true });
            // Valores[0] is the combo's "all" entry, as the product finder sets it by default.
            Categoria todas = new OrquestadorCategorias().ListarCategoriasCombo().Valores[0];
            Proveedor todos = new OrquestadorProveedores().ListarProveedoresCombo().Valores[0];

            // A1 has neither category nor supplier and is still listed, so the "all" ids must not
            // filter.
            Assert.Equal(new[] { "A1" }, orquestador.GetProductosExportar(todas.id, todos.id).Select(p => p.codigo));
        }

        /// <summary>The stock reports by category (ControlReportes) on the filter's "(Todas las categorías)" list every product.</summary>
        [Fact]
        public void StockPorCategoria_ConTodasLasCategorias_ListaTodos()
        {
            db.Reiniciar();
            var orquestador = new OrquestadorProductos();
            orquestador.GuardarProducto(new Producto { codigo = "S1", descripcion = "Saco", precio = 100, stock = 3, activo = true });

            Categoria todas = new OrquestadorCategorias().ListarCategoriasCombo().Valores[0];
            // The stock of 3 saved on the product is read back as the decimal 3.
            Assert.Equal(3m, orquestador.ListarStockPorProducto(todas).Valores.Single().stock);
        }

        /// <summary>The RFID stock report by category on "(Todas las categorías)" lists the tagged products.</summary>
        [Fact]
        public void StockRFID_ConTodasLasCategorias_ListaLosEtiquetados()
        {
            db.Reiniciar();
            var remeras = new Categoria { descripcion = "Remeras" };
            GlobalEntities.Modelo.AddToCategoria(remeras);
            var orquestador = new OrquestadorProductos();
            var producto = new Producto { codigo = "R1", descripcion = "Remera", precio = 100, stock = 2, activo = true, Categoria = remeras };
            orquestador.GuardarProducto(producto);
            // The RFID row links the tag to the product through the id that GuardarProducto left
            // on producto. It is saved by hand, since no orchestrator is used here.
            GlobalEntities.Modelo.AddToRFID(new RFID { tag = "T1", idProducto = producto.id, codigo = "R1", fechaCreacion = DateTime.Now, idUsuario = 1 });
            GlobalEntities.SaveChanges();

            Categoria todas = new OrquestadorCategorias().ListarCategoriasCombo().Valores[0];
            // CantidadTags counts the RFID rows of the product, one here.
            Assert.Equal(1, orquestador.ListarStockPorProductoRFID(todas).Single().CantidadTags);
        }

        /// <summary>The stock by supplier report on "(Todos los proveedores)" lists every product.</summary>
        [Fact]
        public void StockPorProveedor_ConTodosLosProveedores_ListaTodos()
        {
            db.Reiniciar();
            var orquestador = new OrquestadorProductos();
            orquestador.GuardarProducto(new Producto { codigo = "S1", descripcion = "Saco", precio = 100, stock = 3, activo = true });

            // The report's own supplier combo, ordered by business name, is used here, not the
            // finder's ListarProveedoresCombo.
            Proveedor todos = new OrquestadorProveedores().ListarProveedoresComboOrderRazonSocial().Valores[0];
            Assert.Equal(new[] { "S1" }, orquestador.ListarStockPorProveedor(todos.id).Valores.Select(p => p.codigo));
        }

        /// <summary>The price and stock lists (ControlReportes) on their default filters (list "Principal", every category and supplier) list every product.</summary>
        [Fact]
        public void ListaDePreciosPrincipal_ConTodosLosFiltros_ListaTodos()
        {
            db.Reiniciar();
            var orquestador = new OrquestadorProductos();
            orquestador.GuardarProducto(new Producto { codigo = "S1", descripcion = "Saco", precio = 100, activo = true });

            // Valores[0] of the reports' price-list combo is taken as the list "Principal".
            ListaPrecios principal = new OrquestadorListaPrecios().ObtenerListasPreciosComboReportes().Valores[0];
            Categoria todas = new OrquestadorCategorias().ListarCategoriasCombo().Valores[0];
            Proveedor todos = new OrquestadorProveedores().ListarProveedoresComboOrderRazonSocial().Valores[0];
            // With the default list and both "all" filters, the one product without category or
            // supplier is returned.
            Assert.Equal(new[] { "S1" }, orquestador.ObtenerProductosConCategoria(principal, todas.id, todos.id).Select(p => p.codigo));
        }
    }
}
