/*
 * Shows the revision history of one work item in a WinForms window split into two lists. The
 * constructor fills the upper list with one row per revision and restores a window placement
 * shared by all history windows. On load the last revision is selected, and each selection change
 * refills the lower list with every field's value read from that revision. Moving or resizing the
 * window saves its placement.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Valsato.Lib;
using Valsato.TeamSystem;

namespace Valsato
{
    /// <summary>
    /// Revision history of a work item: the revisions on top, and below the field values of the
    /// selected revision.
    /// </summary>
    public class WorkItemHistoryForm : Form
    {
        private IContainer components;
        private SplitContainer splitContainer;
        private ListView revisionListView;
        private ColumnHeader revColumnHeader;
        private ColumnHeader dateColumnHeader;
        private ColumnHeader changedByColumnHeader;
        private ListView fieldListView;
        private ColumnHeader fieldColumnHeader;
        private ColumnHeader valueColumnHeader;

        private WorkItem _workItem;
        /// <summary>
        /// The revisions in the same order as the rows of revisionListView, because both are filled
        /// in one loop. A row's index is therefore its position here.
        /// </summary>
        private List<Revision> _revisions;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.revisionListView = new System.Windows.Forms.ListView();
            this.revColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.dateColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.changedByColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.fieldListView = new System.Windows.Forms.ListView();
            this.fieldColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.valueColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer.Panel1.Controls.Add(this.revisionListView);
            this.splitContainer.Panel2.Controls.Add(this.fieldListView);
            this.splitContainer.Size = new System.Drawing.Size(584, 561);
            this.splitContainer.SplitterDistance = 160;
            this.splitContainer.TabIndex = 0;
            // 
            // revisionListView
            // 
            this.revisionListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.revColumnHeader,
            this.dateColumnHeader,
            this.changedByColumnHeader});
            this.revisionListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.revisionListView.FullRowSelect = true;
            this.revisionListView.HideSelection = false;
            this.revisionListView.MultiSelect = false;
            this.revisionListView.Name = "revisionListView";
            this.revisionListView.TabIndex = 0;
            this.revisionListView.UseCompatibleStateImageBehavior = false;
            this.revisionListView.View = System.Windows.Forms.View.Details;
            this.revisionListView.SelectedIndexChanged += new System.EventHandler(this.RevisionListView_SelectedIndexChanged);
            // 
            // revColumnHeader
            // 
            this.revColumnHeader.Text = "Rev";
            this.revColumnHeader.Width = 50;
            // 
            // dateColumnHeader
            // 
            this.dateColumnHeader.Text = "Changed Date";
            this.dateColumnHeader.Width = 150;
            // 
            // changedByColumnHeader
            // 
            this.changedByColumnHeader.Text = "Changed By";
            this.changedByColumnHeader.Width = 200;
            // 
            // fieldListView
            // 
            this.fieldListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.fieldColumnHeader,
            this.valueColumnHeader});
            this.fieldListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fieldListView.FullRowSelect = true;
            this.fieldListView.Name = "fieldListView";
            this.fieldListView.TabIndex = 1;
            this.fieldListView.UseCompatibleStateImageBehavior = false;
            this.fieldListView.View = System.Windows.Forms.View.Details;
            // 
            // fieldColumnHeader
            // 
            this.fieldColumnHeader.Text = "Field";
            this.fieldColumnHeader.Width = 150;
            // 
            // valueColumnHeader
            // 
            this.valueColumnHeader.Text = "Value";
            this.valueColumnHeader.Width = 400;
            // 
            // WorkItemHistoryForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 561);
            this.Controls.Add(this.splitContainer);
            this.Name = "WorkItemHistoryForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "History";
            this.Load += new System.EventHandler(this.WorkItemHistoryForm_Load);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        public WorkItemHistoryForm(WorkItem workItem)
        {
            if (workItem == null)
                throw new ArgumentNullException("workItem");
            InitializeComponent();
            _workItem = workItem;
            this.Text = string.Format("History of {0} #{1}: {2}", workItem.WIType.Name, workItem.Id, workItem.Title);
            // One placement shared by every history window, whatever the item. The handlers that
            // write it back are attached once it is restored, so the designer size never replaces it.
            UserPreferences.Default.WindowsGetProperties(this, Name);
            this.SizeChanged += new EventHandler(this.WorkItemHistoryForm_LocationSizeChanged);
            this.LocationChanged += new EventHandler(this.WorkItemHistoryForm_LocationSizeChanged);

            // Each row shows the revision number, the changed date (blank when it has no value)
            // and the value of System.ChangedBy in that revision.
            _revisions = workItem.GetRevisionList();
            foreach (Revision revision in _revisions)
            {
                var item = new ListViewItem(revision.RevisionNumber.ToString());
                item.SubItems.Add(revision.ChangedDate.HasValue ? revision.ChangedDate.Value.ToString() : string.Empty);
                item.SubItems.Add(FormatValue(revision.GetField("System.ChangedBy").Value));
                // The revision is also stored in the row's Tag; selection handling uses the row
                // index instead.
                item.Tag = revision;
                revisionListView.Items.Add(item);
            }
        }

        /// <summary>
        /// Selecting the row raises SelectedIndexChanged, which fills the field list without a
        /// separate call.
        /// </summary>
        private void WorkItemHistoryForm_Load(object sender, EventArgs e)
        {
            // The latest revision is shown first.
            if (revisionListView.Items.Count > 0)
                revisionListView.Items[revisionListView.Items.Count - 1].Selected = true;
        }

        /// <summary>
        /// Fills the field list with the values of the revision at the given position in _revisions.
        /// The values are read from the revision itself: a copy made by GetCopyAtRevision keeps the
        /// latest values of the computed fields (Rev, Changed Date, ...).
        /// </summary>
        private void ShowRevision(int position)
        {
            // Position comes from the selected row index, which matches _revisions as long as the
            // list is never sorted or edited.
            Revision revision = _revisions[position];
            fieldListView.BeginUpdate();
            fieldListView.Items.Clear();
            // The field names come from the work item's current field definitions, while each
            // value is looked up in the revision by reference name.
            foreach (WorkItemFieldDefinition definition in _workItem.Fields)
            {
                object value = revision.GetField(definition.ReferenceName).Value;
                var item = new ListViewItem(definition.Name);
                item.SubItems.Add(FormatValue(value));
                fieldListView.Items.Add(item);
            }
            fieldListView.EndUpdate();
        }

        /// <summary>
        /// Null values show as empty text; all other values use their ToString.
        /// </summary>
        private static string FormatValue(object value)
        {
            if (value == null)
                return string.Empty;
            return value.ToString();
        }

        private void RevisionListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Changing the selection also raises this event with nothing selected. That case is
            // ignored, so the field list keeps showing the previous revision.
            if (revisionListView.SelectedIndices.Count == 0)
                return;
            ShowRevision(revisionListView.SelectedIndices[0]);
        }

        private void WorkItemHistoryForm_LocationSizeChanged(object sender, EventArgs e)
        {
            // Runs on every move and resize, saving the placement under the form's Name, which is
            // the same for every history window.
            UserPreferences.Default.WindowsSetProperties(this, Name);
        }
    }
}
