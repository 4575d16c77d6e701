using System;
using BaseLibrary;

namespace Wpf.Library
{
    // Interface requerida para que el popupParent se cierre si su popupChild se cierra.
    public interface IPopupChildClose
    {
        /// <summary>
        /// Its handler type matches IPopupParentClose.PopupCerrado, so a parent can subscribe that
        /// method directly.
        /// </summary>
        event EventHandler<GenericEventArgs<bool>> DebeCerrar;
    }
}
