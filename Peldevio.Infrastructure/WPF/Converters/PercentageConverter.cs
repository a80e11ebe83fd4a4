/*
 * One-way converter that scales a bound number by the converter parameter.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Peldevio.Infrastructure.WPF.Converters
{
	/// <summary>
	/// Value converter that is used to compute a percentage from a multiplicand
	/// </summary>
	public sealed class PercentageConverter : IValueConverter
	{
		/// <summary>
		/// Converts a value.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Example: value 400 with ConverterParameter "0.25" gives 100.0. A string parameter is
			// parsed with the thread's current culture, not the culture argument. A null value or
			// parameter counts as 0.
			return System.Convert.ToDouble(value) * System.Convert.ToDouble(parameter);
		}

		/// <summary>
		/// Converts a value.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException("PercentageConverter is a one-way converter.");
		}
	}
}
