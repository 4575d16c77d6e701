using Wpf.Library.Notification;

namespace Wpf.Library
{
    /// <summary>
    /// Avisos de la aplicación en el icono del área de notificación que la ventana principal
    /// registra en NotifyIcon.
    /// </summary>
    public static class Notify
    {
        public static TaskbarIcon NotifyIcon { get; set; }

        public static void ShowInfo(string titulo, string mensaje)
        {
            if (NotifyIcon != null)
                NotifyIcon.ShowBalloonTip(titulo, mensaje, BalloonIcon.Info);
        }

        public static void RemoveIcon()
        {
            if (NotifyIcon != null)
                NotifyIcon.Dispose();
            NotifyIcon = null;
        }
    }
}
