using BaseLibrary;

namespace Wpf.Library
{
    // Interface requerida para que el popupChild le avise a su popupParent que debe cerrarse.
    public interface IPopupParentClose
    {
        /// <summary>
        /// Signature matches EventHandler&lt;GenericEventArgs&lt;bool&gt;&gt;, so it can be added
        /// to DebeCerrar directly.
        /// </summary>
        void PopupCerrado(object sender, GenericEventArgs<bool> e);
    }
}
