/*
 * Pairs a field definition with the sort direction a work item query applies to it, and otherwise
 * behaves as its base wrapper.
 */
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace ValsatoLib
{
	public sealed class WorkItemQuerySortField : WorkItemFieldDefinition
	{
		private SortFieldEnum _sortType;

		internal WorkItemQuerySortField(FieldDefinition field, SortFieldEnum sortType)
			: base(field)
		{
			_sortType = sortType;
		}

		public SortFieldEnum SortType { get { return _sortType; } } 
	}
}
