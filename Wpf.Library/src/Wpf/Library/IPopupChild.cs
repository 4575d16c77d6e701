namespace Wpf.Library
{
    /// <summary>
    /// Marca los controles que se muestran dentro de un Popup.
    /// </summary>
    public interface IPopupChild
    {
    }
}
