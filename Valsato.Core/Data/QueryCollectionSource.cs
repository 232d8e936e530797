/*
 * Presents a stored query as a collection source. Each GetResult call synchronizes the query, then
 * copies its items, columns and sort order into a new result.
 */
using System.Collections.Generic;
using Valsato.TeamSystem;
using Valsato.TeamSystem.Collections;

namespace Valsato.Core.Data
{
    /// <summary>
    /// The results of a stored query, run again on each refresh.
    /// </summary>
    public class QueryCollectionSource : WorkItemCollectionSource
    {
        public QueryCollectionSource(WorkItemQuery query)
        {
            Query = query;
        }

        public WorkItemQuery Query { get; private set; }

        protected override WorkItemCollectionResult GetResult()
        {
            // Synchronize runs before any of the three reads below, so all of them see the query
            // after the same synchronization.
            Query.Synchronize();
            return new WorkItemCollectionResult(new WorkItemCollection(Query.GetWorkItems()),
                                                new List<WorkItemFieldDefinition>(Query.Fields),
                                                new List<WorkItemSortField>(Query.SortFields));
        }
    }
}
