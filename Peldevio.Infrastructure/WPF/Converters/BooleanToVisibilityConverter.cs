/*
 * Maps a bound bool to element visibility, and back again, for WPF data binding.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Peldevio.Infrastructure.WPF.Converters
{
	/// <summary>
	/// Value converter that is used to convert a boolean to a visibility value.
	/// </summary>
	public sealed class BooleanToVisibilityConverter : IValueConverter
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
			// This is an unboxing cast: a null value throws NullReferenceException and any
			// non-bool value throws InvalidCastException.
			var visible = (bool)value;
			// false gives Hidden rather than Collapsed, so the element still takes up its layout
			// space.
			return visible ? Visibility.Visible : Visibility.Hidden;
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
			var visibility = (Visibility)value;
			// Only Visible maps back to true; Hidden and Collapsed both give false.
			return visibility == Visibility.Visible;
		}
	}
}
