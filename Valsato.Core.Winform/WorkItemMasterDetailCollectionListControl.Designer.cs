namespace Valsato.Core.Winform
{
    partial class WorkItemMasterDetailCollectionListControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.workItemCollectionList = new Valsato.Core.Winform.WorkItemCollectionListControl();
            this.workItemObjectUserControl = new Valsato.Core.Winform.WorkItemObjectUserControl();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.workItemCollectionList);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.workItemObjectUserControl);
            this.splitContainer1.Size = new System.Drawing.Size(590, 663);
            this.splitContainer1.SplitterDistance = 205;
            this.splitContainer1.TabIndex = 0;
            // 
            // workItemCollectionList
            // 
            this.workItemCollectionList.CollectionSource = null;
            this.workItemCollectionList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.workItemCollectionList.Location = new System.Drawing.Point(0, 0);
            this.workItemCollectionList.Name = "workItemCollectionList";
            this.workItemCollectionList.Size = new System.Drawing.Size(590, 205);
            this.workItemCollectionList.TabIndex = 0;
            this.workItemCollectionList.SelectedWorkItemChanged += new System.EventHandler(this.WorkItemCollectionList_SelectedWorkItemChanged);
            this.workItemCollectionList.WorkItemSaved += new System.EventHandler<Valsato.TeamSystem.WorkItemEventArgs>(this.WorkItemCollectionList_WorkItemSaved);
            this.workItemCollectionList.WorkItemValueChanged += new System.EventHandler<Valsato.TeamSystem.WorkItemEventArgs>(this.WorkItemCollectionList_WorkItemValueChanged);
            // 
            // workItemObjectUserControl
            // 
            this.workItemObjectUserControl.AutoSize = true;
            this.workItemObjectUserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.workItemObjectUserControl.Location = new System.Drawing.Point(0, 0);
            this.workItemObjectUserControl.Name = "workItemObjectUserControl";
            this.workItemObjectUserControl.Size = new System.Drawing.Size(590, 454);
            this.workItemObjectUserControl.SyncOnOpen = false;
            this.workItemObjectUserControl.TabIndex = 0;
            this.workItemObjectUserControl.WorkItem = null;
            // 
            // WorkItemMasterDetailCollectionListControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "WorkItemMasterDetailCollectionListControl";
            this.Size = new System.Drawing.Size(590, 663);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private WorkItemCollectionListControl workItemCollectionList;
        private WorkItemObjectUserControl workItemObjectUserControl;
    }
}
