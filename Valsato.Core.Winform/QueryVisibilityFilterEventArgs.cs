using System;
using Valsato.TeamSystem;

namespace Valsato.Core.Winform
{
    /// <summary>
    /// Asks the handler for the filter that decides which work items the list shows.
    /// </summary>
    public class QueryVisibilityFilterEventArgs : EventArgs
    {
        /// <summary>
        /// True for the items to show; null shows them all.
        /// </summary>
        public Func<WorkItem, bool> Filter { get; set; }
    }
}
