namespace Wpf.Library.Notification
{
    /// <summary>
    /// Enumerates the predefined ballon icons
    /// supported by the NotifyIcon class.
    /// </summary>
    public enum BalloonIcon
    {
        /// <summary>
        /// No icon is used.
        /// </summary>
        None,
        /// <summary>
        /// An information icon is used.
        /// </summary>
        Info,
        /// <summary>
        /// A warning icon is used.
        /// </summary>
        Warning,
        /// <summary>
        /// An error icon is used.
        /// </summary>
        Error
    }
}
