/*
 * Builds the same label as ValueIVA1Converter but from the second entry of Cache.IVAs, so an entry
 * printing as 4.5 yields "4,5 %:"; the bound value is ignored, and ConvertBack returns the label
 * too.
 */
using ElleVex.Modelo;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Wpf.Library
{
  public class ValueIVA2Converter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return GetIVA2ByPais();
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return GetIVA2ByPais();
    }

    private string GetIVA2ByPais()
    {
      var porcentaje = Cache.IVAs.ElementAt(1).ToString().Replace(".", ",");
      return string.Format("{0} %:", porcentaje);
    }
  }
}
