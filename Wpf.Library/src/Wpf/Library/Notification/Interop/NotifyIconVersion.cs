namespace Wpf.Library.Notification.Interop
{
    /// <summary>
    /// Specifies the desired version for shell notification behavior
    /// if the <see cref="NotifyCommand.SetVersion"/> message is specified
    /// when calling the shell notification function.
    /// </summary>
    public enum NotifyIconVersion
    {
        /// <summary>
        /// Use the Windows 95 notification feature
        /// (default for Shell32.dll earlier than version 5.0)
        /// </summary>
        Win95 = 0,
        /// <summary>
        /// Use the Windows 2000 notification feature
        /// (default for Shell32.dll version 5.0 and later)
        /// </summary>
        Win2000 = 3,
        /// <summary>
        /// Use the Windows Vista notification feature
        /// </summary>
        Vista = 4
    }
}
