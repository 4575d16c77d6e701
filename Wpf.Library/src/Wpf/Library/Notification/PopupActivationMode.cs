namespace Wpf.Library.Notification
{
    /// <summary>
    /// Specifies the mouse clicks to be considered for the popup activation.
    /// </summary>
    public enum PopupActivationMode
    {
        /// <summary>
        /// The popup is activated by any left mouse click.
        /// </summary>
        LeftClick,

        /// <summary>
        /// The popup is activated by any right mouse click.
        /// </summary>
        RightClick,

        /// <summary>
        /// The popup is activated by any double mouse click.
        /// </summary>
        DoubleClick,

        /// <summary>
        /// The popup is activated by any left or right mouse click.
        /// </summary>
        LeftOrRightClick,

        /// <summary>
        /// The popup is activated either by a left mouse click or by a double click.
        /// </summary>
        LeftOrDoubleClick,

        /// <summary>
        /// The popup is activated by a middle mouse click.
        /// </summary>
        MiddleClick,

        /// <summary>
        /// The popup is activated by any mouse click.
        /// </summary>
        All
    };
}
