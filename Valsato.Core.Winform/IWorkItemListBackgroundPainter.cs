/*
 * Painters are given a work item collection first, then return an optional background color for
 * each work item.
 */
using System.Drawing;
using Valsato.TeamSystem;
using Valsato.TeamSystem.Collections;

namespace Valsato.Core.Winform
{
    public interface IWorkItemListBackgroundPainter
    {
        void Initialize(WorkItemCollection collection);
        Color? GetBackground(WorkItem workItem);
    }
}
