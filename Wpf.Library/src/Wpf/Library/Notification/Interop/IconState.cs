namespace Wpf.Library.Notification.Interop
{
    /// <summary>
    /// Defines the state of the icon.
    /// </summary>
    public enum IconState
    {
        /// <summary>
        /// The icon is visible.
        /// </summary>
        Visible = 0x00,
        /// <summary>
        /// Hides the icon.
        /// </summary>
        Hidden = 0x01,
    }
}
