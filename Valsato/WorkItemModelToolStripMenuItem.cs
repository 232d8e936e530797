/*
 * A menu item that creates a new work item from a work item model when clicked, then shows it in
 * the work item form.
 */
using System;
using System.Windows.Forms;
using Valsato.Core;
using Valsato.TeamSystem;
using Valsato.Lib;

namespace Valsato {
    class WorkItemModelToolStripMenuItem : ToolStripMenuItem {
        private WorkItemModel _wiModel;

        public WorkItemModelToolStripMenuItem(WorkItemModel wiModel) : base() {
            _wiModel = wiModel;
            WorkItemType wiType = _wiModel.GetWorkItemType();
            Text = string.Format("New {0} '{1}' ...", wiType.Name, _wiModel.Name);
            Image = Tool.GetIconFromType(wiType, true);
        }

        protected override void OnClick(EventArgs e) {
            // The base click runs first, so Click subscribers fire before the work item is created
            // and shown.
            base.OnClick(e);
            WorkItem wi = _wiModel.CreateWorkItem();
            WorkItemForm.ShowWorkItem(wi, false);
        }
    }
}
