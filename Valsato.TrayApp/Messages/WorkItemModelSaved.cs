/*
 * Signals a saved work item model; rejects null and holds the model privately, with no public
 * accessor.
 */
using System;
using Valsato.TrayApp.Model;

namespace Valsato.TrayApp.Messages
{
	internal class WorkItemModelSaved
	{
		private WorkItemModel _model;

		public WorkItemModelSaved(WorkItemModel model)
		{
			if (model == null)
			{
				throw new ArgumentNullException("model", "model is null.");
			}

			_model = model;
		}
	}
}
