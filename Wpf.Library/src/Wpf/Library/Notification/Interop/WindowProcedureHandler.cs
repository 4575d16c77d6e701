using System;

namespace Wpf.Library.Notification.Interop
{
    /// <summary>
    /// Delegate used for the HwndSource hook and represents the managed version
    /// of the Win32 WNDPROC.
    /// </summary>
    /// <param name="hwnd">
    /// Handle to the window.
    /// </param>
    /// <param name="uMsg">
    /// The message.
    /// </param>
    /// <param name="wparam">
    /// Specifies additional message information.
    /// The contents of this parameter depend on the value of the Msg parameter.
    /// </param>
    /// <param name="lparam">
    /// Specifies additional message information.
    /// The contents of this parameter depend on the value of the Msg parameter.
    /// </param>
    /// <returns>
    /// The return value is the result of the message processing and depends on the message sent.
    /// </returns>
    public delegate long WindowProcedureHandler(IntPtr hwnd, uint uMsg,
        uint wparam, uint lparam);
}
