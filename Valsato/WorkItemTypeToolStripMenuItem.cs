/*
 * Menu entry for a work item type. Every click asks the type for a new item through NewWorkItem
 * and opens that item in WorkItemForm, so each click gives a separate item.
 */
using System;
using System.Windows.Forms;
using Valsato.TeamSystem;

namespace Valsato
{
    /// <summary>
    /// Menu entry creating a new work item of a type.
    /// </summary>
    internal class WorkItemTypeToolStripMenuItem : ToolStripMenuItem
    {
        private WorkItemType _type;

        public WorkItemTypeToolStripMenuItem(WorkItemType type)
        {
            _type = type;
            // A type named Bug gives "New Bug ...".
            this.Text = string.Format("New {0} ...", type.Name);
            this.Image = Tool.GetIconFromType(type, true);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            WorkItemForm.ShowWorkItem(_type.NewWorkItem(), false);
        }
    }
}
