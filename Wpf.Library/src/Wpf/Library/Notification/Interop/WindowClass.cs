using System;
using System.Runtime.InteropServices;

namespace Wpf.Library.Notification.Interop
{
    /// <summary>
    /// Represents the Win32 WNDCLASSEX structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WindowClass
    {
        /// <summary>
        /// The class style(s). This member can be any combination of the Class Styles.
        /// </summary>
        public uint style;
        /// <summary>
        /// Pointer to the window procedure for the window class.
        /// </summary>
        public WindowProcedureHandler lpfnWndProc;
        /// <summary>
        /// The number of extra bytes to allocate following the window-class structure.
        /// The system initializes the bytes to zero.
        /// </summary>
        public int cbClsExtra;
        /// <summary>
        /// The number of extra bytes to allocate following the window instance.
        /// The system initializes the bytes to zero. If an application uses WNDCLASS
        /// to register a dialog box created by using the CLASS directive in the resource
        /// file, it must set this member to DLGWINDOWEXTRA.
        /// </summary>
        public int cbWndExtra;
        /// <summary>
        /// Handle to the instance that contains the window procedure for the class.
        /// </summary>
        public IntPtr hInstance;
        /// <summary>
        /// Handle to the class icon. This member must be a handle to an icon resource.
        /// If this member is NULL, the system provides a default icon.
        /// </summary>
        public IntPtr hIcon;
        /// <summary>
        /// Handle to the class cursor. This member must be a handle to a cursor resource.
        /// If this member is NULL, an application must explicitly set the cursor shape
        /// whenever the mouse moves into the application's window.
        /// </summary>
        public IntPtr hCursor;
        /// <summary>
        /// Handle to the class background brush. This member can be a handle to the
        /// physical brush to be used for painting the background, or it can be a
        /// color value. A color value must be one of the following standard system colors
        /// (the value 1 must be added to the chosen color): for black, WHITE_BRUSH for white.
        /// </summary>
        public IntPtr hbrBackground;
        /// <summary>
        /// Pointer to a null-terminated character string that specifies the resource name
        /// of the class menu, as the name appears in the resource file. If you use an
        /// integer to identify the menu, use the MAKEINTRESOURCE macro. If this member is
        /// NULL, windows belonging to this class have no default menu.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string lpszMenuName;
        /// <summary>
        /// A pointer to a null-terminated string or is an atom. If this parameter is an
        /// atom, it must be a global atom created by a previous call to the GlobalAddAtom
        /// function. The atom must be in the low-order word of lpszClassName; the high-order
        /// word must be zero. If lpszClassName is a string, it specifies the window class name.
        /// The class name can be any name registered with RegisterClass or RegisterClassEx,
        /// provided that the module that registers the class is also the module that creates
        /// the window. The class name can also be any of the predefined system class names.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string lpszClassName;
    }
}
