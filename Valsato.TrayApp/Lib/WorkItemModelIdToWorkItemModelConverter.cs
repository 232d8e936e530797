using System;
using System.Windows.Data;
using Valsato.TrayApp.Model;
using log4net;

namespace Valsato.TrayApp.Lib {
	/// <summary>
	/// Converter for a revision
	/// </summary>
	[ValueConversion(typeof(WorkItemModelId), typeof(WorkItemModel))]
	internal class WorkItemModelIdToWorkItemModelConverter
		: IValueConverter {

		/// <summary>
		/// Converts the revision value to a work item model
		/// </summary>
		/// <param name="value">Revision value</param>
		/// <param name="targetType">Target type</param>
		/// <param name="parameter">Optional parameter</param>
		/// <param name="culture">Culture</param>
		/// <returns>Work item model associated with the revision value</returns>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			// Anything other than a WorkItemModelId, including null, converts to null and is not
			// treated as an error.
			var workItemModelId = value as WorkItemModelId;
			if (workItemModelId == null) {
				return null;
			}
			return WorkItemModel.Get(workItemModelId);
		}

		/// <summary>
		/// Converts back a work item model to a revision value
		/// </summary>
		/// <param name="value">Revision value</param>
		/// <param name="targetType">Target type</param>
		/// <param name="parameter">Optional parameter</param>
		/// <param name="culture">Culture</param>
		/// <returns>Unsupported operation excpetion</returns>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			// The binding is one-way only; a model is never converted back to an id.
			throw new NotSupportedException();
		}
	}
}
