/*
 * Marker attribute, allowed only on properties, that holds no data of its own.
 */
using System;

namespace ElleVex.Modelo.Validation
{
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public class NotifyPropertyChanged : Attribute
    {
        public NotifyPropertyChanged() { }
    }
}
