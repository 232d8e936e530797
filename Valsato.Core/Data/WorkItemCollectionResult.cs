using System.Collections.Generic;
using Valsato.TeamSystem;
using Valsato.TeamSystem.Collections;

namespace Valsato.Core.Data
{
    /// <summary>
    /// The work items of one refresh, with the fields to show and the fields to sort by.
    /// </summary>
    public class WorkItemCollectionResult
    {
        public WorkItemCollectionResult(WorkItemCollection collection, IList<WorkItemFieldDefinition> fieldList, IList<WorkItemSortField> sortFieldList)
        {
            Collection = collection;
            FieldList = fieldList;
            SortFieldList = sortFieldList;
        }

        public WorkItemCollection Collection { get; private set; }
        public IList<WorkItemFieldDefinition> FieldList { get; private set; }
        public IList<WorkItemSortField> SortFieldList { get; private set; }
    }
}
