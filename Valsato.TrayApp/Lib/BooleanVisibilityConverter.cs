using System;
using System.Windows.Data;

namespace Valsato.TrayApp.Lib
{
    /// <summary>
    /// The BooleanVisibilityConverter class.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(System.Windows.Visibility), ParameterType = typeof(string))]
    class BooleanVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// A public method to convert
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        /// <param name="culture">
        /// The culture.
        /// </param>
        /// <returns>
        /// The System.Object.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Fails on a null or non-bool value, since the cast unboxes directly.
            bool convert = (bool)value;
            if (String.Compare(parameter as String, "not", true) == 0)
            {
                convert = !convert;
            }
            return convert ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// A public method to convert back
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        /// <param name="culture">
        /// The culture.
        /// </param>
        /// <returns>
        /// The System.Object.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way binding only.
            throw new NotImplementedException();
        }
    }
}
