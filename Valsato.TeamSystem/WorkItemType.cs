/*
 * Wraps a Team Foundation work item type together with the project it belongs to. It passes
 * through the type's name and description, creates new work items bound to that project, and
 * exposes the type's field definitions as wrapper objects.
 */
using System.Collections.Generic;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Valsato.TeamSystem
{
	public sealed class WorkItemType
	{
		private Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItemType _type;
		private Project _project;

		internal WorkItemType(Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItemType type, Project project)
		{
			_type = type;
			_project = project;
		}

		public WorkItem NewWorkItem()
		{
			Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItem wi = _type.NewWorkItem();
			return WorkItem.Create(wi, _project, true);
		}

		public string Name { get { return _type.Name; } }

		public string Description { get { return _type.Description; } }

		public IEnumerable<WorkItemFieldDefinition> Fields
		{
			get
			{
				// Each enumeration builds new wrapper objects, so two passes over Fields never
				// share instances.
				foreach (FieldDefinition fieldDef in _type.FieldDefinitions)
				{
					yield return new WorkItemFieldDefinition(fieldDef);
				}
			}
		}
	}
}
