using System.Collections.Generic;

namespace Valsato.TrayApp.Model
{
    /// <summary>
    /// The WorkItemModelIdCollection class.
    /// </summary>
    class WorkItemModelIdCollection : List<WorkItemModelId>
    {
        /// <summary>
        /// Gets the Empty property.
        /// </summary>
        public static WorkItemModelIdCollection Empty
        {
            get
            {
                // A new list on every call, so callers may fill the result without touching anyone
                // else's.
                return new WorkItemModelIdCollection();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkItemModelIdCollection" /> class.
        /// </summary>
        public WorkItemModelIdCollection()
        {
        }
    }
}
