/*
 * Converter that ignores everything it is passed and returns the string from
 * OrquestadorRegionalizacion.GetNombreProvinciaByPais in both directions. The parameterless
 * Convert overload exposes the same text to ordinary code.
 */
using System;
using System.Windows.Data;
using ElleVex.Modelo;

namespace Wpf.Library
{
    public class ValueProvinciaConverter : IValueConverter
    {
        #region Constructor
        public ValueProvinciaConverter()
        { }
        #endregion

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)

        {
            return OrquestadorRegionalizacion.GetNombreProvinciaByPais();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound source receives this name string whatever was entered in the target.
            return OrquestadorRegionalizacion.GetNombreProvinciaByPais();
        }

        #endregion

        public string Convert()
        {
            return OrquestadorRegionalizacion.GetNombreProvinciaByPais();
        }
    }
}
