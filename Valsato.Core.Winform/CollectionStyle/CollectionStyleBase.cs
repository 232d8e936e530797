using Valsato.Core.Data;

namespace Valsato.Core.Winform.CollectionStyle
{
    /// <summary>
    /// A way to show a work item list: it may wrap the list's source and paint its rows.
    /// </summary>
    public abstract class CollectionStyleBase
    {
        protected CollectionStyleBase(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// The painter of the rows' backgrounds, or null for none.
        /// </summary>
        public abstract IWorkItemListBackgroundPainter GetBackgroundPainter();

        /// <summary>
        /// The source the list reads, built on the given source.
        /// </summary>
        public abstract WorkItemCollectionSource GetWorkItemCollectionSource(WorkItemCollectionSource source);
    }
}
