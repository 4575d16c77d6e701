namespace Wpf.Library.Notification.Interop
{
    /// <summary>
    /// Specifies what mouse or keyboard event
    /// triggered a shell notification.
    /// </summary>
    /// <remarks>
    /// Although there are a number of mouse events described below,
    /// many messages do not represent these mouse events.
    /// It is not possible to guarantee this behavior. 
    /// An application should not attempt to interpret or
    /// depend on the contents of lParam.
    /// </remarks>
    public enum MouseEvent
    {
        /// <summary>
        /// The mouse moved over the icon.
        /// </summary>
        MouseMove,
        /// <summary>
        /// The right mouse button was pressed over the icon.
        /// </summary>
        IconRightMouseDown,
        /// <summary>
        /// The left mouse button was pressed over the icon.
        /// </summary>
        IconLeftMouseDown,
        /// <summary>
        /// The right mouse button was released over the icon.
        /// </summary>
        IconRightMouseUp,
        /// <summary>
        /// The left mouse button was released over the icon.
        /// </summary>
        IconLeftMouseUp,
        /// <summary>
        /// The middle mouse button was pressed over the icon.
        /// </summary>
        IconMiddleMouseDown,
        /// <summary>
        /// The middle mouse button was released over the icon.
        /// </summary>
        IconMiddleMouseUp,
        /// <summary>
        /// The icon was double clicked.
        /// </summary>
        IconDoubleClick,
        /// <summary>
        /// The balloon ToolTip was clicked. Only
        /// applies to Windows 2000 and above.
        /// </summary>
        BalloonToolTipClicked
    }
}
