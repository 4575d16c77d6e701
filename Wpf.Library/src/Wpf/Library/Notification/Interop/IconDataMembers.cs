using System;

namespace Wpf.Library.Notification.Interop
{
    /// <summary>
    /// Controls the valid data members of the NotifyIconData structure.
    /// </summary>
    [Flags]
    public enum IconDataMembers
    {
        /// <summary>
        /// The uCallbackMessage member is valid.
        /// </summary>
        Message = 0x01,
        /// <summary>
        /// The hIcon member is valid.
        /// </summary>
        Icon = 0x02,
        /// <summary>
        /// The szTip member is valid.
        /// </summary>
        Tip = 0x04,
        /// <summary>
        /// The dwState and dwStateMask members are valid.
        /// </summary>
        State = 0x08,
        /// <summary>
        /// A balloon ToolTip is displayed. This applies
        /// to Windows 2000 and later.
        /// 
        /// The combination of the szInfo, szUserInfoTitle,
        /// and dwInfoFlags members are valid.
        /// </summary>
        Info = 0x10,
        /// <summary>
        /// Windows Vista: Preserve the tooltip.
        /// </summary>
        Realtime = 0x40,
        /// <summary>
        /// Windows Vista: Use the standard tooltip.
        /// Normally, when uVersion is set to
        /// NOTIFYICON_VERSION_4, the standard tooltip
        /// is suppressed and 
        /// szTip is displayed as a verbose status label. 
        /// Add this value to explicitly request the
        /// standard tooltip. The application
        /// must be manifested for Microsoft(R) Windows(R) XP.
        /// 
        /// NOTE: Shell32.dll version 6.0.6 and later only.
        /// </summary>
        UseLegacyToolTips = 0x80
    }
}
