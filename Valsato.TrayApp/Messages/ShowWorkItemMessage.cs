/*
 * Carries a non-null work item model to message receivers; construction with null throws
 * ArgumentNullException.
 */
using System;
using Valsato.TrayApp.Model;

namespace Valsato.TrayApp.Messages
{
	class ShowWorkItemMessage
	{
		public WorkItemModel WorkItem { get; private set; }

		public ShowWorkItemMessage(WorkItemModel workItem)
		{
			if (workItem == null)
			{
				throw new ArgumentNullException("workItem", "workItem is null.");
			}

			WorkItem = workItem;
		}
	}
}
