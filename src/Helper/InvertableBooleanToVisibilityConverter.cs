/*
 * Converts a bound bool to a Visibility, where true shows the element and false collapses it; the
 * converter parameter "Inverted" swaps these two results.
 */
namespace ElleLix.Historian.CloudConfigurator.Helper
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class InvertableBooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool boolValue = (bool)value;
            // The ConverterParameter must be the exact text "Normal" or "Inverted", because the
            // parse is case-sensitive; a null or any other string makes Convert throw.
            Parameters direction = (Parameters)Enum.Parse(typeof(Parameters), (string)parameter);

            if (direction == Parameters.Inverted)
            {
                return !boolValue ? Visibility.Visible : Visibility.Collapsed;
            }

            return boolValue ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        private enum Parameters
        {
            Normal,

            Inverted
        }
    }
}
