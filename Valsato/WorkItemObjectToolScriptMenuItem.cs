/*
 * Menu entry for one existing work item: clicking it opens that stored item through WorkItemForm,
 * and its image is the icon Tool gives for the item's type.
 */
using System;
using System.Windows.Forms;
using Valsato.TeamSystem;

namespace Valsato
{
    /// <summary>
    /// Menu entry opening a work item of a query.
    /// </summary>
    internal class WorkItemObjectToolScriptMenuItem : ToolStripMenuItem
    {
        private WorkItem _workItem;

        public WorkItemObjectToolScriptMenuItem(WorkItem workItem)
        {
            _workItem = workItem;
            // For Id 42 titled Login fails, the text reads "#42 Login fails".
            this.Text = string.Format("#{0} {1}", workItem.Id, workItem.Title);
            this.Image = Tool.GetIconFromType(workItem.WIType, false);
        }

        protected override void OnClick(EventArgs e)
        {
            // Click handlers attached to the entry run before the form is shown.
            base.OnClick(e);
            WorkItemForm.ShowWorkItem(_workItem, false);
        }
    }
}
