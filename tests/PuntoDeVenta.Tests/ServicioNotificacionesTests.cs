using System.IO;
using System.Linq;
using System.Reflection;
using System.Timers;
using BaseLibrary;
using ElleVex.Modelo;
using ElleVex.Notificaciones;
using Xunit;

namespace PuntoDeVenta.Tests
{
    [Collection("BaseDeDatos")]
    public class ServicioNotificacionesTests
    {
        static readonly BindingFlags Privado = BindingFlags.NonPublic | BindingFlags.Instance;
        readonly BaseDeDatos db;

        static string Archivo(string campo) =>
            (string)typeof(ServicioNotificaciones).GetField(campo, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        public ServicioNotificacionesTests(BaseDeDatos db)
        {
            this.db = db;
        }

        /// <summary>
        /// On a database made from the schema, in the file the service names beside its folder,
        /// with a branch's settings and no products file yet, the start passes and starts its timers.
        /// </summary>
        [Fact]
        public void Start_OnTheSchemaDatabase_StartsItsTimers()
        {
            string carpeta = BaseUtil.GetBasePath().Parent.FullName;
            db.Reiniciar(Path.Combine(carpeta, Archivo("ArchivoSDF")));
            File.Delete(Path.Combine(carpeta, Archivo("ProductosSucursalFile")));
            OrquestadorParametros.GuardarConfiguracion("dropbox", Path.Combine(carpeta, "Dropbox"));
            OrquestadorParametros.GuardarConfiguracion("nroSucursal", "1");
            var servicio = new ServicioNotificaciones();

            typeof(ServicioNotificaciones).GetMethod("OnStart", Privado).Invoke(servicio, new object[] { new string[0] });
            var timers = typeof(ServicioNotificaciones).GetFields(Privado).Where(f => f.FieldType == typeof(Timer))
                .Select(f => (Timer)f.GetValue(servicio)).Where(t => t != null).ToList();
            typeof(ServicioNotificaciones).GetMethod("OnStop", Privado).Invoke(servicio, null);

            Assert.Equal(6, timers.Count);
        }
    }
}
