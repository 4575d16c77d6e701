/*
 * Runs ServicioNotificaciones as a Windows service through ServiceBase.Run.
 */
using System.ServiceProcess;

namespace ElleVex.Notificaciones
{
    static class Program
    {
        static void Main()
        {
            ServiceBase.Run(new ServicioNotificaciones());
        }
    }
}
