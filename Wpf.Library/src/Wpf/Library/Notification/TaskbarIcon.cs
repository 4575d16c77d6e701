/*
 * Wraps a Windows Forms NotifyIcon for WPF. The element itself stays collapsed, and the real
 * notification-area icon is created lazily the first time Icono is read, whether by ToolTipText or
 * by ShowBalloonTip. Dispose hides and releases the icon and also runs on Unloaded; any later
 * access creates a fresh icon.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;

namespace Wpf.Library.Notification
{
    /// <summary>
    /// Icono de la aplicación en el área de notificación, con su texto y sus avisos (globos).
    /// Se quita al descargarse el control o con Dispose.
    /// </summary>
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        private NotifyIcon _icono;

        public TaskbarIcon()
        {
            Visibility = Visibility.Collapsed;
            Unloaded += (s, e) => Dispose();
        }

        public string ToolTipText
        {
            get { return Icono.Text; }
            // The notification area cuts tool tips at 63 characters.
            set { Icono.Text = value != null && value.Length > 63 ? value.Substring(0, 63) : value; }
        }

        private NotifyIcon Icono
        {
            get
            {
                if (_icono == null)
                {
                    Assembly ejecutable = Assembly.GetEntryAssembly();
                    // When there is no entry assembly, or no icon can be extracted from it, the
                    // generic application icon is used instead.
                    Icon icono = ejecutable != null ? Icon.ExtractAssociatedIcon(ejecutable.Location) : null;
                    _icono = new NotifyIcon { Icon = icono ?? SystemIcons.Application, Visible = true };
                }
                return _icono;
            }
        }

        public void ShowBalloonTip(string titulo, string mensaje, BalloonIcon icono)
        {
            ToolTipIcon tipo = ToolTipIcon.None;
            // Any BalloonIcon value other than Info, Warning and Error leaves the tip without an
            // icon.
            switch (icono)
            {
                case BalloonIcon.Info: tipo = ToolTipIcon.Info; break;
                case BalloonIcon.Warning: tipo = ToolTipIcon.Warning; break;
                case BalloonIcon.Error: tipo = ToolTipIcon.Error; break;
            }
            Icono.ShowBalloonTip(5000, titulo, mensaje, tipo);
        }

        public void Dispose()
        {
            // Calling Dispose again, or before the icon exists, does nothing.
            if (_icono == null)
                return;
            _icono.Visible = false;
            _icono.Dispose();
            _icono = null;
        }
    }
}
