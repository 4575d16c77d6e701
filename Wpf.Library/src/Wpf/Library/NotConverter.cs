/*
 * Negates a bound bool in both directions, so a binding gets the opposite of a flag.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Wpf.Library
{
	public class NotConverter : IValueConverter
	{
		public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
		{
			// A null value or a value that is not a bool throws when it is unboxed.
			return !(bool)value;
		}
		public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
		{
			return !(bool)value;
		}
	}
}
