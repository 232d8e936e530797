/*
 * A master-detail view: the inner work item list feeds its selection into the inner work item
 * editor. When the selection changes, the first selected item goes into the editor and
 * WorkItemDetailViewed is raised; with no selection the event carries null and the editor is
 * disabled. The list's save and value-change events are raised again by this control with the same
 * arguments.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Valsato.TeamSystem;

namespace Valsato.Core.Winform
{
    public partial class WorkItemMasterDetailCollectionListControl : UserControl
    {
        public WorkItemMasterDetailCollectionListControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Exposes the inner list so callers can set it up directly, such as its CollectionSource.
        /// </summary>
        [Browsable(true)]
        [Category(ComponantConstantData.PropertyCategory)]
        public WorkItemCollectionListControl WorkItemCollectionList { get { return this.workItemCollectionList; } }

        [Browsable(true)]
        [Category(ComponantConstantData.PropertyCategory)]
        public WorkItemObjectUserControl WorkItemObjectUserControl { get { return this.workItemObjectUserControl; } }

        private void WorkItemCollectionList_SelectedWorkItemChanged(object sender, EventArgs e)
        {
            List<WorkItem> selectedItems = this.workItemCollectionList.SelectedWorkItems;
            if (selectedItems.Count > 0)
            {
                this.workItemObjectUserControl.Enabled = true;
                // With several items selected, only the first is shown.
                this.workItemObjectUserControl.WorkItem = selectedItems[0];
                if (this.WorkItemDetailViewed != null)
                {
                    WorkItemEventArgs args = new WorkItemEventArgs(this.workItemObjectUserControl.WorkItem);
                    WorkItemDetailViewed(this, args);
                }
            }
            else
            {
                // Handlers run before the editor is disabled and get null, while the editor keeps
                // its last item.
                if (this.WorkItemDetailViewed != null)
                {
                    WorkItemEventArgs args = new WorkItemEventArgs(null);
                    WorkItemDetailViewed(this, args);
                }
                this.workItemObjectUserControl.Enabled = false;
            }
        }

        /// <summary>
        /// Still returns the last shown item after the selection clears, because the else branch
        /// never resets the editor's WorkItem.
        /// </summary>
        public WorkItem DetailedWorkItem { get { return this.workItemObjectUserControl.WorkItem; } }

        [Category("Workitem")]
        public event EventHandler<WorkItemEventArgs> WorkItemDetailViewed;

        [Category("Workitem")]
        public event EventHandler<WorkItemEventArgs> WorkItemSaved;

        [Category("Workitem")]
        public event EventHandler<WorkItemEventArgs> WorkItemValueChanged;

        /// <summary>
        /// The arguments pass through unchanged, but the sender becomes this control rather than
        /// the inner list.
        /// </summary>
        private void WorkItemCollectionList_WorkItemSaved(object sender, WorkItemEventArgs e)
        {
            if (this.WorkItemSaved != null)
            {
                WorkItemSaved(this, e);
            }
        }

        private void WorkItemCollectionList_WorkItemValueChanged(object sender, WorkItemEventArgs e)
        {
            if (this.WorkItemValueChanged != null)
            {
                WorkItemValueChanged(this, e);
            }
        }
    }
}
