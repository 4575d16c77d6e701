/*
 * Binding converter that turns a bool into a label string from
 * OrquestadorRegionalizacion.GetNombreCuitByPais. Convert, ConvertBack and ObtenerCuitNombreByPais
 * all go through the same private call, so ConvertBack also returns that string rather than a
 * bool.
 */
using System;
using System.Windows.Data;
using ElleVex.Modelo;

namespace Wpf.Library
{
    public class ValueCuitConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-bool value throws InvalidCastException here.
            bool esPersona = (bool)value;
            return GetNombreCuitByPais(esPersona);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool esPersona = (bool)value;
            return GetNombreCuitByPais(esPersona);
        }

        public string ObtenerCuitNombreByPais(bool esPersona)
        {
            return this.GetNombreCuitByPais(esPersona);
        }

        #endregion

        private string GetNombreCuitByPais(bool esPersona)
        {
            return OrquestadorRegionalizacion.GetNombreCuitByPais(esPersona);
        }
    }
}
