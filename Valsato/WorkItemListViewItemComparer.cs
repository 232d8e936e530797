using System.Collections;
using System.Windows.Forms;
using Valsato.Core;
using Valsato.TeamSystem;

namespace Valsato
{
    /// <summary>
    /// Sorts list view rows by the work items in their Tag, through a work item comparer whose
    /// field and direction may change between sorts.
    /// </summary>
    class WorkItemListViewItemComparer : IComparer
    {
        private WorkItemComparer _comparer;

        public WorkItemListViewItemComparer(WorkItemComparer comparer)
        {
            _comparer = comparer;
        }

        public int Compare(object x, object y)
        {
            return _comparer.Compare(((ListViewItem)x).Tag as WorkItem, ((ListViewItem)y).Tag as WorkItem);
        }
    }

    /// <summary>
    /// The images of the area and iteration tree, by their index in its image list.
    /// </summary>
    enum NodeActionIcon
    {
        Minus = 0,
        Plus = 1,
        White = 2
    }
}
