/*
 * Plain helper, not a binding converter, that turns the regional contracting image name into an
 * ImageSource and the regional contracting address into an absolute Uri.
 */
using ElleVex.Modelo;
using System;
using System.Windows.Media;

namespace Wpf.Library
{
  public class ValueNavigationConverter
  {
    public ImageSource GetContratacionSourceByPais()
    {
      return Util.GetImage(OrquestadorRegionalizacion.ObtenerImagenContratacionByPais());
    }

    public Uri GetNavigateUriByPais()
    {
      return new Uri(OrquestadorRegionalizacion.ObtenerUrlContratacionByPais());
    }
  }
}
