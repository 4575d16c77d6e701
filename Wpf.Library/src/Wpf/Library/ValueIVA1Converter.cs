/*
 * Returns a label such as "21 %:" built from the third entry of Cache.IVAs, ignoring the bound
 * value, in both binding directions; ObtenerIVA1ByPais exposes the same text to code.
 */
using ElleVex.Modelo;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Wpf.Library
{
  public class ValueIVA1Converter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return GetIVA1ByPais();
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return GetIVA1ByPais();
    }

    public string ObtenerIVA1ByPais()
    {
      return GetIVA1ByPais();
    }

    public int ObtenerIVAIndexByPais()
    {
      return OrquestadorRegionalizacion.ObtenerIvaIndexByPais();
    }

    private string GetIVA1ByPais()
    {
      // Dots become commas, so an entry that prints as 10.5 gives "10,5 %:"; ElementAt throws if
      // the cache holds fewer than three entries.
      var porcentaje = Cache.IVAs.ElementAt(2).ToString().Replace(".", ",");
      return string.Format("{0} %:", porcentaje);
    }
  }
}
