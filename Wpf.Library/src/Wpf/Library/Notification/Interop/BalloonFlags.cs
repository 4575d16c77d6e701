#region Using directives

using Wpf.Library.Notification.Interop;

#endregion

namespace Wpf.Library.Notification.Interop
{
    /// <summary>
    /// Provides additional information about the icon
    /// to be shown in a balloon tooltip notification.
    /// </summary>
    public enum BalloonFlags
    {
        /// <summary>
        /// Suppresses the icon.
        /// </summary>
        None,
        /// <summary>
        /// Shows an information icon.
        /// </summary>
        Info,
        /// <summary>
        /// Shows a warning icon.
        /// </summary>
        Warning,
        /// <summary>
        /// Shows an error icon.
        /// </summary>
        Error,
        /// <summary>
        /// Shows a custom icon.
        /// </summary>
        User,

        /// <summary>
        /// Windows XP: Do not play the associated sound.
        /// Applies only to balloon tooltips.
        /// </summary>
        NoSound = 0x10,
        /// <summary>
        /// Windows Vista and later: Use the icon identified
        /// in the hBalloonIcon member of the structure
        /// as the notification icon. Applies only for
        /// balloon ToolTips.
        /// </summary>
        LargeIcon = 0x20,

        /// <summary>
        /// Windows 7 and later: Do not play sound when the balloon
        /// displays if the user is in quiet time. If the app is running on
        /// an earlier version, this value reverts to NoSound.
        /// </summary>
        RespectQuietTime = 0x80
    }
}
