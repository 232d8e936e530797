/*
 * Passes a value through to the target when it is a WorkItemModel and gives null for anything
 * else.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Valsato.TrayApp.Model;
using Valsato.UI.Core.HG;

namespace Valsato.TrayApp.Lib
{
    [ValueConversion(typeof(IHierarchicalGridDataSourceItem), typeof(WorkItemModel))]
    class HierarchicalGridDataSourceItemToWorkItemConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value as WorkItemModel;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returning UnsetValue means nothing is written back to the source.
            return DependencyProperty.UnsetValue;
        }
        #endregion
    }
}
