using System;
using BaseLibrary;

namespace Wpf.Library
{
    // Usado para saber cuanto se reduce el popup.
    // El valor de ResizeFactor debe llenarse al crear el control y nunca debe cambiar.
    // Debe implementarse WindowWidth.
    public interface IResizeControl
    {
        event EventHandler<GenericEventArgs<double>> Resize;

        /// <summary>
        /// Has a setter, so code outside the control can set its width.
        /// </summary>
        double WindowWidth { get; set; }

        void VerMenos();
        void VerMas();
        double ResizeFactor { get; }
    }
}
