/*
 * Converter that ignores its value, target type, parameter and culture and returns the string from
 * OrquestadorRegionalizacion.GetFacturaTipoByPais in both directions. The parameterless Convert
 * overload gives the same string to code that works outside bindings.
 */
using System;
using System.Windows.Data;
using ElleVex.Modelo;

namespace Wpf.Library
{
    public class ValueFacturaTipoConverter : IValueConverter
    {
        #region Constructor
        public ValueFacturaTipoConverter()
        { }
        #endregion

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)

        {
            return OrquestadorRegionalizacion.GetFacturaTipoByPais();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack hands the same string back to the source, not the value it received.
            return OrquestadorRegionalizacion.GetFacturaTipoByPais();
        }

        #endregion

        public string Convert()
        {
            return OrquestadorRegionalizacion.GetFacturaTipoByPais();
        }
    }
}
