namespace Wpf.Library.Notification.Interop
{
    /// <summary>
    /// Defines what action should be performed
    /// if the Shell_NotifyIcon function is called.
    /// </summary>
    public enum NotifyCommand
    {
        /// <summary>
        /// Adds an icon to the status area.
        /// </summary>
        Add,
        /// <summary>
        /// Modifies an icon in the status area.
        /// </summary>
        Modify,
        /// <summary>
        /// Deletes an icon from the status area.
        /// </summary>
        Delete,
        /// <summary>
        /// Shell32.dll version 5.0 and later only.
        /// Returns focus to the taskbar notification area.
        /// Notification area icons should use this
        /// message when they have completed their UI operation.
        /// For example, if the icon displays a shortcut menu,
        /// but the user presses ESC to cancel it,
        /// use SetFocus to return focus to the status area.
        /// </summary>
        SetFocus,
        /// <summary>
        /// Shell32.dll version 5.0 and later only.
        /// Instructs the notification area to behave according to
        /// the version number specified by the uVersion
        /// member of the structure pointed to by lpdata.
        /// uVersion is ignored for NIM_ADD and NIM_MODIFY.
        /// </summary>
        SetVersion
    }
}
