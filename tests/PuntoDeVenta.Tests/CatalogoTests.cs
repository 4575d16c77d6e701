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
            Assert.False(new OrquestadorListaPrecios().GuardarListaPrecios(lista, null).HuboError);

            var producto = new Producto { codigo = "B1", descripcion = "Buzo", precio = 100, activo = true };
            new OrquestadorProductos().GuardarProducto(producto);

            Assert.Equal(90, new OrquestadorFacturacion().GetPrecioFromLista(lista.id, producto.id, producto.precio.Value));

            var remeras = new Categoria { descripcion = "Remeras" }; // a category attaches the new product as Added
            GlobalEntities.Modelo.AddToCategoria(remeras);
            var remera = new Producto { codigo = "R1", descripcion = "Remera", precio = 250.50m, activo = true, Categoria = remeras };
            new OrquestadorProductos().GuardarProducto(remera);
            Assert.Equal(225.45m, new OrquestadorFacturacion().GetPrecioFromLista(lista.id, remera.id, remera.precio.Value));
        }

        [Fact]
        public void CuentaVisible_SeListaEnLaCajaDelVendedor()
        {
            db.Reiniciar();
            var orquestador = new OrquestadorCuentas();
            Assert.False(orquestador.GuardarCuenta(new Cuenta { Descripcion = "Fletes", EsIngreso = false, EsVisibleCajaVendedor = true }).HuboError);
            Assert.False(orquestador.GuardarCuenta(new Cuenta { Descripcion = "Retiros", EsIngreso = false, EsVisibleCajaVendedor = false }).HuboError);

            Assert.Equal(new[] { "Fletes" }, orquestador.ListarCuentasPorTipoCajaVendedor(false).Valores.Select(c => c.Descripcion));
        }

        [Fact]
        public void ActualizacionMasiva_CambiaSoloLaCategoriaElegida()
        {
            db.Reiniciar();
            var remeras = new Categoria { descripcion = "Remeras" };
            GlobalEntities.Modelo.AddToCategoria(remeras);
            var orquestador = new OrquestadorProductos();
            orquestador.GuardarProducto(new Producto { codigo = "R1", descripcion = "Remera", precio = 100, activo = true, Categoria = remeras });
            orquestador.GuardarProducto(new Producto { codigo = "P1", descripcion = "Pantalón", precio = 100, activo = true });

            Assert.Equal(1, orquestador.ActualizarMasivamente("Precio", 10, remeras.id, 0, null, 2)); // the screen's default choice
            Assert.Equal(110, orquestador.ObtenerProducto("R1").Valores.precio);
            Assert.Equal(100, orquestador.ObtenerProducto("P1").Valores.precio);
        }

        [Fact]
        public void Promocion_GuardaSuAccionDeListaDePrecios()
        {
            db.Reiniciar();
            Global.Usuario = new Usuario { id = 1 };
            var orquestador = new OrquestadorPromociones();
            orquestador.CrearTablas(); // as ControlPromociones does when they are missing
            orquestador.GuardarPromocion(new PromocionVO { nombre = "Invierno", fechaVigenciaDesde = DateTime.Today,
                Condiciones = new List<CondicionPromo> { new PromocionCategoriaVO { idCategoria = 3 } },
                Acciones = new List<AccionPromo> { new PromocionListaPreciosVO { idListaPrecios = 2 } } });

            PromocionVO guardada = orquestador.ObtenerPromociones().Single();
            Assert.Equal("Invierno", guardada.nombre);
            Assert.Equal(2, guardada.Acciones.OfType<PromocionListaPreciosVO>().Single().idListaPrecios);
        }

        /// <summary>
        /// ControlEditorCategorias and ControlTallesColoresMateriales: a category, size or colour
        /// deleted (marked void) leaves the editor's list once the screen reads the cache again.
        /// </summary>
        [Fact]
        public void CategoriaTalleYColorEliminados_SalenDeSusListas()
        {
            db.Reiniciar();
            Global.Usuario = new Usuario { id = 1 };
            Cache.Configuraciones = new ElleVex.Entities.ValueObjects.ConfiguracionesVO();
            Cache.RefrescarItemsCache(false);
            var categorias = new OrquestadorCategorias();
            var talles = new OrquestadorTalles();
            var colores = new OrquestadorColores();
            categorias.GuardarCategoria(categorias.CrearCategoria("Camperas"));
            talles.CrearTalle(talles.CrearTalle("XL"));
            colores.CrearColor(new Color { id = "AZ1", descripcion = "Azul" });
            Cache.RefrescarItemsCache();

            categorias.EliminarCategoria(Cache.GetCategorias().Single());
            talles.BorrarTalle(Cache.GetTalles().Single().id);
            colores.EliminarColor("AZ1");
            Cache.RefrescarItemsCache();

            Assert.Empty(categorias.ListarCategorias().Valores);
            Assert.Empty(talles.ObtenerTalles());
            Assert.Empty(colores.ObtenerColores());
        }
    }
}
