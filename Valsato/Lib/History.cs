using Valsato.Core.Data;
using Valsato.TeamSystem;
using Valsato.TeamSystem.Collections;

namespace Valsato.Lib
{
    /// <summary>
    /// The work items recently opened, saved or changed, the latest first, each once.
    /// </summary>
    static class History
    {
        private static WorkItemCollection _workItems = new WorkItemCollection();
        private static WorkItemHistoryCollectionSource _historySource = new WorkItemHistoryCollectionSource();

        public static void Add(WorkItem wi)
        {
            _workItems.Remove(wi);
            _workItems.Insert(0, wi);
        }

        public static WorkItemCollectionSource HistorySource
        {
            get { return _historySource; }
        }

        /// <summary>
        /// The history as a list source: each refresh shows the items as they are now.
        /// </summary>
        public class WorkItemHistoryCollectionSource : GenericWorkItemCollectionSource
        {
            public WorkItemHistoryCollectionSource()
                : base(_workItems)
            {
            }
        }
    }
}
