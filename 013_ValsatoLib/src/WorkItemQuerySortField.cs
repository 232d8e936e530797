using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace ValsatoLib
{
	/// <summary>
	/// A field definition paired with the SortType it was created with.
	/// </summary>
	public sealed class WorkItemQuerySortField : WorkItemFieldDefinition
	{
		private SoftFieldEnum _sortType;

		internal WorkItemQuerySortField(FieldDefinition field, SoftFieldEnum sortType)
			: base(field)
		{
			_sortType = sortType;
		}

		public SoftFieldEnum SortType { get { return _sortType; } } 
	}
}
