using System.ComponentModel;
using Valsato.TeamSystem.Collections;

namespace Valsato.Core.Data
{
    /// <summary>
    /// Wraps a source: from the second refresh on, each collection carries the statuses of
    /// WorkItemCollection.Diff against the collection of the refresh before.
    /// </summary>
    public class WorkItemCollectionDiffSource : WorkItemCollectionSource
    {
        private WorkItemCollectionSource _source;
        private WorkItemCollectionResult _latest;
        private WorkItemCollection _previous;

        public WorkItemCollectionDiffSource(WorkItemCollectionSource source)
        {
            _source = source;
            // The wrapped source may also be refreshed by its own users: each of its refreshes
            // comes through here.
            _source.Refreshing += (sender, e) => e.Cancel = !OnRefreshing();
            _source.Refreshed += (sender, e) =>
            {
                _latest = e.Result;
                OnRefreshed(GetResult());
            };
        }

        public override void Refresh()
        {
            _source.Refresh();
        }

        protected override WorkItemCollectionResult GetResult()
        {
            WorkItemCollection collection = _latest.Collection;
            if (_previous != null)
                collection = WorkItemCollection.Diff(_previous, collection);
            _previous = _latest.Collection;
            return new WorkItemCollectionResult(collection, _latest.FieldList, _latest.SortFieldList);
        }
    }
}
