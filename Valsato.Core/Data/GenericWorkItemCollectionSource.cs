/*
 * Offers an already loaded work item collection as a collection source. GetResult picks display
 * columns from a fixed list of reference names, resolved against the first item, and returns no
 * sort fields.
 */
using System.Collections.Generic;
using System.Linq;
using Valsato.TeamSystem;
using Valsato.TeamSystem.Collections;

namespace Valsato.Core.Data
{
    /// <summary>
    /// A fixed collection of work items, shown with their id, type, title and state.
    /// </summary>
    public class GenericWorkItemCollectionSource : WorkItemCollectionSource
    {
        private static readonly string[] DisplayFields = { "System.Id", "System.WorkItemType", "System.Title", "System.State" };

        private WorkItemCollection _collection;

        public GenericWorkItemCollectionSource(WorkItemCollection collection)
        {
            _collection = collection;
        }

        protected override WorkItemCollectionResult GetResult()
        {
            var fields = new List<WorkItemFieldDefinition>();
            if (_collection.Count > 0)
            {
                // Fields are resolved against the first item only, so in a collection of mixed
                // types the columns follow item 0. Names that resolve to null are dropped, and an
                // empty collection gets no columns at all.
                fields.AddRange(DisplayFields.Select(name => WorkItemFieldDefinition.GetByReferenceName(_collection[0], name))
                                             .Where(field => field != null));
            }
            return new WorkItemCollectionResult(_collection, fields, new List<WorkItemSortField>());
        }
    }
}
