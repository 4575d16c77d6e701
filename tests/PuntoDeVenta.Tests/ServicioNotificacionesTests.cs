using System.IO;
using System.Linq;
using System.Reflection;
using System.Timers;
using BaseLibrary;
using ElleVex.Notificaciones;
using Xunit;

namespace PuntoDeVenta.Tests
{
    [Collection("Impresoras")]
    public class ServicioNotificacionesTests
    {
        static readonly string Logs = Path.Combine(BaseUtil.GetBasePath().Parent.FullName, "Logs");

        static string LeerLogs() =>
            Directory.Exists(Logs) ? string.Concat(Directory.GetFiles(Logs).OrderBy(f => f).Select(File.ReadAllText)) : string.Empty;

        /// <summary>
        /// Here there is no database (the entity model has no mapping yet): the start must log the
        /// failure where the service keeps its log and stay up without running any timer.
        /// </summary>
        [Fact]
        public void Start_WithoutDatabase_LogsTheFailureAndRunsNoTimer()
        {
            var servicio = new ServicioNotificaciones();
            string antes = LeerLogs();

            typeof(ServicioNotificaciones).GetMethod("OnStart", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(servicio, new object[] { new string[0] });

            Assert.Contains("GlobalEntities.RefreshModel", LeerLogs().Substring(antes.Length));
            var timers = typeof(ServicioNotificaciones).GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(f => f.FieldType == typeof(Timer)).Select(f => (Timer)f.GetValue(servicio)).Where(t => t != null).ToList();
            Assert.Equal(5, timers.Count);
            Assert.DoesNotContain(timers, t => t.Enabled);
        }

        [Fact]
        public void Stop_WithoutTimers_LogsNoError()
        {
            string antes = LeerLogs();

            typeof(ServicioNotificaciones).GetMethod("OnStop", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new ServicioNotificaciones(), null);

            string log = LeerLogs().Substring(antes.Length);
            Assert.DoesNotContain("OnStop", log);
        }
    }
}
