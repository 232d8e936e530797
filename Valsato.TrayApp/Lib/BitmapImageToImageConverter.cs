/*
 * Wraps a bound bitmap value in a new Image control so XAML can show it as element content;
 * conversion works in one direction only.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Valsato.TrayApp.Lib
{
  /// <summary>
  /// Converts BitmapSource to Image control.
  /// </summary>
  [ValueConversion(typeof(BitmapImage), typeof(Image))]
  class BitmapImageToImageConverter : IValueConverter
  {
    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter,
                          System.Globalization.CultureInfo culture)
    {
      if (value == null)
      {
        return null;
      }

      // The as cast gives null for any value that is not a BitmapImage, so such input yields an
      // Image with no Source instead of an exception; every call builds a new Image.
      return new Image { Source = (value as BitmapImage) };
    }

    public object ConvertBack(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
    {
      // Any two-way binding that writes back through this converter will throw here.
      throw new NotSupportedException();
    }

    #endregion // IValueConverter Members
  }
}
