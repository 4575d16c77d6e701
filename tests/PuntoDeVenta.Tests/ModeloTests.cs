/*
 * Exercises the data layer against the BaseDeDatos fixture: the connection string, saving and
 * reloading related entities, querying every ObjectSet, creating SQL CE indexes and saving a
 * campaign. The fixture comes in through the constructor, which calls Reiniciar, so each test
 * starts after a reset.
 */
using System.Collections;
using System.Data.Objects;
using System.IO;
using System.Linq;
using BaseLibrary;
using Dapper;
using ElleVex.Entities;
using ElleVex.Modelo;
using Xunit;

namespace PuntoDeVenta.Tests
{
    /// <summary>
    /// xUnit doesn't run tests of one collection in parallel, which matters because they share
    /// GlobalEntities and BaseUtil's static settings.
    /// </summary>
    [Collection("BaseDeDatos")]
    public class ModeloTests
    {
        readonly BaseDeDatos db;

        public ModeloTests(BaseDeDatos db)
        {
            this.db = db;
            db.Reiniciar();
        }

        /// <summary>
        /// The programs' start and the training mode name the database file itself; a branch's
        /// selection names its folder, which holds Datos_v2.sdf.
        /// </summary>
        [Fact]
        public void Conexion_LlegaAlArchivoQueNombraCadaLlamador()
        {
            // Before DataDirectory is set, the string names the fixture's own file; after it is
            // set, it names Datos_v2.sdf inside that folder.
            Assert.Contains("Data Source=" + db.Archivo + ";", BaseUtil.ConnectionString);
            string carpeta = Path.GetDirectoryName(db.Archivo);
            BaseUtil.DataDirectory = carpeta;
            Assert.Contains("Data Source=" + Path.Combine(carpeta, "Datos_v2.sdf") + ";", BaseUtil.ConnectionString);
        }

        [Fact]
        public void Producto_ConCategoriaTalleYColor_SeGuardaYSeLeeEnOtroModelo()
        {
            var modelo = GlobalEntities.Modelo;
            var talle = new Talle { descripcion = "M" };
            var color = new Color { id = "AZ", descripcion = "Azul" };
            modelo.AddToTalle(talle);
            modelo.AddToColor(color);
            // The Categoria is new and reaches the context only through the product, while Talle
            // and Color were added directly; SaveChanges must store all four.
            modelo.AddToProducto(new Producto { codigo = "P1", descripcion = "Remera", precio = 1500.50m, activo = true,
                Categoria = new Categoria { descripcion = "Remeras" }, Talle = talle, Color = color });
            modelo.SaveChanges();

            // Refreshing makes the reads below come from the database rather than from objects
            // still tracked since the save.
            GlobalEntities.RefreshModel();
            var leido = GlobalEntities.Modelo.Producto.Single(p => p.codigo == "P1");
            Assert.Equal(1500.50m, leido.precio);
            Assert.Equal("Remeras", leido.Categoria.descripcion);
            Assert.Equal("M", leido.Talle.descripcion);
            Assert.Equal("Azul", leido.Color.descripcion);
        }

        [Fact]
        public void CadaConjuntoDelModelo_SeAbre()
        {
            var modelo = GlobalEntities.Modelo;
            // Each ObjectSet property is enumerated with ToList to force a real query, so a set
            // whose table or mapping doesn't match throws here.
            foreach (var conjunto in typeof(PuntoDeVentaEntities).GetProperties().Where(p => p.PropertyType.IsGenericType
                && p.PropertyType.GetGenericTypeDefinition() == typeof(ObjectSet<>)))
                ((IEnumerable)conjunto.GetValue(modelo)).Cast<object>().ToList();
            // The seeded TipoFactura with id 1 is expected to be letter A.
            Assert.Equal("A", modelo.TipoFactura.Single(t => t.id == 1).codigo);
        }

        /// <summary>The back office's start checks and creates its indexes on every start.</summary>
        [Fact]
        public void IndicesSDF_SeCreanUnaVezYSeReconocenAlVolverAEntrar()
        {
            OrquestadorDB.CrearIndicesSDF();
            // The second call checks that a later start finds the indexes and runs through without
            // failing.
            OrquestadorDB.CrearIndicesSDF();

            Assert.True(OrquestadorDB.ExisteIndiceSDF("IX_FD"));
            Assert.True(OrquestadorDB.ExisteIndiceSDF("idxFacturaDescuento"));
        }

        /// <summary>What ControlCampanias saves before sending.</summary>
        [Fact]
        public void Campania_SeGuarda()
        {
            new OrquestadorCampania().CrearCampania(new Campania { Descripcion = "Liquidacion", Asunto = "Invierno", PathLogo = "logo.jpg" });

            // The row is read with Dapper over its own connection, so the check covers the stored
            // data and not the context's cache.
            using (var conexion = GlobalEntities.Connection)
                Assert.Equal("Invierno", conexion.QuerySingle<string>("SELECT Asunto FROM Campania WHERE Descripcion = 'Liquidacion'"));
        }
    }
}
