/*
 * Raises progress updates as a double array wrapped in GenericEventArgs.
 */
using System;
using BaseLibrary;

namespace Wpf.Library
{
    public interface IProgressControl
    {
        event EventHandler<GenericEventArgs<double[]>> ProgressPercentage;
    }
}
