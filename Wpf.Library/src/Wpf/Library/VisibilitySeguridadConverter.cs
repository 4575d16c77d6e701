/*
 * Binding converter that shows or hides an element by role. The converter parameter names an entry
 * in Cache.FuncionalidadesSeguridad, and the element is visible when the current user's main role
 * id is at least that entry's IdRolMinimo. A missing cache, an unknown name or any exception
 * leaves the element visible.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows;
using ElleVex.Modelo;

namespace Wpf.Library
{
    public class VisibilitySeguridadConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (Cache.FuncionalidadesSeguridad == null)
                {
                    return Visibility.Visible;
                }
                    
                // A null parameter throws here and falls into the catch, giving Visible; if names
                // repeat, the first match wins.
                FuncionalidadSeguridad funcionalidad = Cache.FuncionalidadesSeguridad.Where(c => c.Nombre == parameter.ToString()).FirstOrDefault();

                if (funcionalidad == null)
                    return Visibility.Visible;
                // Example: a role id of 3 against an IdRolMinimo of 2 gives Visible, while a role
                // id of 1 gives Hidden.
                return VisibilitySeguridadConverter.GetVisibility(Global.Usuario.RolPrincipal.id >= funcionalidad.IdRolMinimo);

            }
            catch
            {
                return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Visibility.Hidden;
        }

        #endregion

        #region STATIC METHOD

        public static Visibility GetVisibility(bool hasPermissions)
        {
            // Hidden keeps the element's layout space, unlike Collapsed.
            return hasPermissions == true ? Visibility.Visible : Visibility.Hidden;
        }

        #endregion

    }
}
