/*
 * Binding converter that builds a DataTemplate from a bool. It fetches text from
 * OrquestadorRegionalizacion.ObtenerValorDataTemplateHeaderByPais and places it in a template
 * whose visual tree is a single TextBlock. Convert, ConvertBack and ObtenerHeaderByPais each build
 * a fresh template on every call.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;

namespace Wpf.Library
{
    public class ValueDataTemplateHeaderConvert : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool esPersona = (bool)value;
            return GetDataTemplateHeaderByPais(esPersona);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The direct cast throws for a null or non-bool value, just as in Convert.
            return GetDataTemplateHeaderByPais((bool)value);
        }

        public DataTemplate ObtenerHeaderByPais(bool esPersona)
        {
            return GetDataTemplateHeaderByPais(esPersona);
        }

        #endregion

        private DataTemplate GetDataTemplateHeaderByPais(bool esPersona)
        {
            string textoCuitByPais = ElleVex.Modelo.OrquestadorRegionalizacion.ObtenerValorDataTemplateHeaderByPais(esPersona);
            return GetDataTemplateHeader(textoCuitByPais);
        }
        private DataTemplate GetDataTemplateHeader(string value)
        {
            DataTemplate enhancedDropDownTemplate = new DataTemplate();
            FrameworkElementFactory elementFactory = new FrameworkElementFactory(typeof(TextBlock));
            enhancedDropDownTemplate.VisualTree = elementFactory;
            // The text is set as a fixed value on the factory, so every TextBlock the template
            // creates shows the same string instead of binding to the item's data.
            enhancedDropDownTemplate.VisualTree.SetValue(TextBlock.TextProperty, value);
            return enhancedDropDownTemplate;
        }

       
    }
    }
