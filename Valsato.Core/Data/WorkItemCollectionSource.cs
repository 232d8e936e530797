using System;
using System.ComponentModel;

namespace Valsato.Core.Data
{
    /// <summary>
    /// A source of work items for a list: each Refresh reads the items again and announces them
    /// with their display and sort fields.
    /// </summary>
    public abstract class WorkItemCollectionSource
    {
        /// <summary>
        /// Raised before the items are read; a handler may cancel the refresh.
        /// </summary>
        public event CancelEventHandler Refreshing;

        public event EventHandler<WorkItemCollectionSourceRefreshedEventArgs> Refreshed;

        public virtual void Refresh()
        {
            if (OnRefreshing())
                OnRefreshed(GetResult());
        }

        /// <summary>
        /// Reads the items.
        /// </summary>
        protected abstract WorkItemCollectionResult GetResult();

        /// <summary>
        /// Raises Refreshing and tells whether the refresh goes on.
        /// </summary>
        protected bool OnRefreshing()
        {
            CancelEventArgs args = new CancelEventArgs();
            if (Refreshing != null)
                Refreshing(this, args);
            return !args.Cancel;
        }

        protected void OnRefreshed(WorkItemCollectionResult result)
        {
            if (Refreshed != null)
                Refreshed(this, new WorkItemCollectionSourceRefreshedEventArgs(result));
        }
    }

    public class WorkItemCollectionSourceRefreshedEventArgs : EventArgs
    {
        public WorkItemCollectionSourceRefreshedEventArgs(WorkItemCollectionResult result)
        {
            Result = result;
        }

        public WorkItemCollectionResult Result { get; private set; }
    }
}
