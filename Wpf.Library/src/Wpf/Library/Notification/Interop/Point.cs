using System.Runtime.InteropServices;
using System.Drawing;

namespace Wpf.Library.Notification.Interop
{
    /// <summary>
    /// Represents the Win32 POINT structure that is used
    /// internally by several Win32 functions.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Point
    {
        /// <summary>
        /// Specifies the x-coordinate of the point.
        /// </summary>
        public int X;
        /// <summary>
        /// Specifies the y-coordinate of the point.
        /// </summary>
        public int Y;
    }
}
