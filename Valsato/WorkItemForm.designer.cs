namespace Valsato
{
	partial class WorkItemForm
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkItemForm));
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.createToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.saveToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.createNewToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.saveCloseToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.saveNewToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.historyToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.showLockedFieldToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.recordToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.saveAsModel = new System.Windows.Forms.ToolStripButton();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.projectToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripDateStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripCreatorStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.lockedFieldToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripSplitButton1 = new System.Windows.Forms.ToolStripSplitButton();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.fieldDataGridView = new System.Windows.Forms.DataGridView();
            this.Selected = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.fieldNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.fieldBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.workItemObjectUserControl = new Valsato.Core.Winform.WorkItemObjectUserControl();
            this.toolStrip.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fieldDataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.fieldBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.createToolStripButton,
            this.saveToolStripButton,
            this.createNewToolStripButton,
            this.saveCloseToolStripButton,
            this.saveNewToolStripButton,
            this.toolStripSeparator2,
            this.historyToolStripButton,
            this.toolStripSeparator1,
            this.showLockedFieldToolStripButton,
            this.recordToolStripButton,
            this.saveAsModel});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(877, 25);
            this.toolStrip.TabIndex = 0;
            this.toolStrip.Text = "toolStrip1";
            // 
            // createToolStripButton
            // 
            this.createToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("createToolStripButton.Image")));
            this.createToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.createToolStripButton.Name = "createToolStripButton";
            this.createToolStripButton.Size = new System.Drawing.Size(61, 22);
            this.createToolStripButton.Text = "&Create";
            this.createToolStripButton.Visible = false;
            this.createToolStripButton.Click += new System.EventHandler(this.SaveToolStripButton_Click);
            // 
            // saveToolStripButton
            // 
            this.saveToolStripButton.Enabled = false;
            this.saveToolStripButton.Image = GlobalRessources.save;
            this.saveToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveToolStripButton.Name = "saveToolStripButton";
            this.saveToolStripButton.Size = new System.Drawing.Size(51, 22);
            this.saveToolStripButton.Text = "&Save";
            this.saveToolStripButton.Click += new System.EventHandler(this.SaveToolStripButton_Click);
            // 
            // createNewToolStripButton
            // 
            this.createNewToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("createNewToolStripButton.Image")));
            this.createNewToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.createNewToolStripButton.Name = "createNewToolStripButton";
            this.createNewToolStripButton.Size = new System.Drawing.Size(101, 22);
            this.createNewToolStripButton.Text = "Create && New";
            this.createNewToolStripButton.ToolTipText = "Create & New";
            this.createNewToolStripButton.Click += new System.EventHandler(this.SaveCreateToolStripButton_Click);
            // 
            // saveCloseToolStripButton
            // 
            this.saveCloseToolStripButton.Enabled = false;
            this.saveCloseToolStripButton.Image = GlobalRessources.save;
            this.saveCloseToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveCloseToolStripButton.Name = "saveCloseToolStripButton";
            this.saveCloseToolStripButton.Size = new System.Drawing.Size(96, 22);
            this.saveCloseToolStripButton.Text = "Save && Close";
            this.saveCloseToolStripButton.Click += new System.EventHandler(this.SaveCloseToolStripButton_Click);
            // 
            // saveNewToolStripButton
            // 
            this.saveNewToolStripButton.Enabled = false;
            this.saveNewToolStripButton.Image = GlobalRessources.save;
            this.saveNewToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveNewToolStripButton.Name = "saveNewToolStripButton";
            this.saveNewToolStripButton.Size = new System.Drawing.Size(91, 22);
            this.saveNewToolStripButton.Text = "Save && &New";
            this.saveNewToolStripButton.Click += new System.EventHandler(this.SaveCreateToolStripButton_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // historyToolStripButton
            // 
            this.historyToolStripButton.Image = GlobalRessources.compareversionsHS;
            this.historyToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.historyToolStripButton.Name = "historyToolStripButton";
            this.historyToolStripButton.Size = new System.Drawing.Size(74, 22);
            this.historyToolStripButton.Text = "&History...";
            this.historyToolStripButton.Click += new System.EventHandler(this.HistoryToolStripButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // showLockedFieldToolStripButton
            // 
            this.showLockedFieldToolStripButton.CheckOnClick = true;
            this.showLockedFieldToolStripButton.Image = GlobalRessources.ProtectFormHS;
            this.showLockedFieldToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.showLockedFieldToolStripButton.Name = "showLockedFieldToolStripButton";
            this.showLockedFieldToolStripButton.Size = new System.Drawing.Size(57, 22);
            this.showLockedFieldToolStripButton.Text = "&Fields";
            this.showLockedFieldToolStripButton.CheckedChanged += new System.EventHandler(this.ShowLockedFieldToolStripButton_CheckedChanged);
            // 
            // recordToolStripButton
            // 
            this.recordToolStripButton.CheckOnClick = true;
            this.recordToolStripButton.Image = GlobalRessources.RecordHS;
            this.recordToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.recordToolStripButton.Name = "recordToolStripButton";
            this.recordToolStripButton.Size = new System.Drawing.Size(64, 22);
            this.recordToolStripButton.Text = "&Record";
            this.recordToolStripButton.ToolTipText = "Record Changes as locked fields";
            this.recordToolStripButton.Visible = false;
            // 
            // saveAsModel
            // 
            this.saveAsModel.Image = GlobalRessources.SaveFormDesignHS;
            this.saveAsModel.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveAsModel.Name = "saveAsModel";
            this.saveAsModel.Size = new System.Drawing.Size(111, 22);
            this.saveAsModel.Text = "Save as &Model...";
            this.saveAsModel.Visible = false;
            this.saveAsModel.Click += new System.EventHandler(this.SaveAsModel_Click);
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.projectToolStripStatusLabel,
            this.toolStripDateStatusLabel,
            this.toolStripCreatorStatusLabel,
            this.lockedFieldToolStripStatusLabel});
            this.statusStrip.Location = new System.Drawing.Point(0, 667);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.ShowItemToolTips = true;
            this.statusStrip.Size = new System.Drawing.Size(877, 25);
            this.statusStrip.TabIndex = 2;
            this.statusStrip.Text = "statusStrip";
            // 
            // projectToolStripStatusLabel
            // 
            this.projectToolStripStatusLabel.Name = "projectToolStripStatusLabel";
            this.projectToolStripStatusLabel.Size = new System.Drawing.Size(25, 20);
            this.projectToolStripStatusLabel.Text = "n/a";
            this.projectToolStripStatusLabel.ToolTipText = "Related project";
            // 
            // toolStripDateStatusLabel
            // 
            this.toolStripDateStatusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.toolStripDateStatusLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripDateStatusLabel.Name = "toolStripDateStatusLabel";
            this.toolStripDateStatusLabel.Size = new System.Drawing.Size(29, 20);
            this.toolStripDateStatusLabel.Text = "n/a";
            this.toolStripDateStatusLabel.ToolTipText = "Workitem lifetime";
            // 
            // toolStripCreatorStatusLabel
            // 
            this.toolStripCreatorStatusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.toolStripCreatorStatusLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripCreatorStatusLabel.Name = "toolStripCreatorStatusLabel";
            this.toolStripCreatorStatusLabel.Size = new System.Drawing.Size(29, 20);
            this.toolStripCreatorStatusLabel.Text = "n/a";
            this.toolStripCreatorStatusLabel.ToolTipText = "Created by";
            // 
            // lockedFieldToolStripStatusLabel
            // 
            this.lockedFieldToolStripStatusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.lockedFieldToolStripStatusLabel.Image = GlobalRessources.ProtectFormHS;
            this.lockedFieldToolStripStatusLabel.Name = "lockedFieldToolStripStatusLabel";
            this.lockedFieldToolStripStatusLabel.Size = new System.Drawing.Size(62, 20);
            this.lockedFieldToolStripStatusLabel.Text = "(none)";
            this.lockedFieldToolStripStatusLabel.ToolTipText = "Locked fields";
            // 
            // toolStripSplitButton1
            // 
            this.toolStripSplitButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripSplitButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripSplitButton1.Image")));
            this.toolStripSplitButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripSplitButton1.Name = "toolStripSplitButton1";
            this.toolStripSplitButton1.Size = new System.Drawing.Size(32, 22);
            this.toolStripSplitButton1.Text = "createSideWorkItemToolStripSplitButton";
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer.Location = new System.Drawing.Point(0, 25);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.fieldDataGridView);
            this.splitContainer.Panel1Collapsed = true;
            this.splitContainer.Panel1MinSize = 50;
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.workItemObjectUserControl);
            this.splitContainer.Size = new System.Drawing.Size(877, 642);
            this.splitContainer.SplitterDistance = 167;
            this.splitContainer.TabIndex = 3;
            // 
            // fieldDataGridView
            // 
            this.fieldDataGridView.AllowUserToAddRows = false;
            this.fieldDataGridView.AllowUserToDeleteRows = false;
            this.fieldDataGridView.AllowUserToResizeRows = false;
            this.fieldDataGridView.AutoGenerateColumns = false;
            this.fieldDataGridView.CausesValidation = false;
            this.fieldDataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.SingleVertical;
            this.fieldDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.fieldDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Selected,
            this.fieldNameDataGridViewTextBoxColumn});
            this.fieldDataGridView.DataSource = this.fieldBindingSource;
            this.fieldDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fieldDataGridView.Location = new System.Drawing.Point(0, 0);
            this.fieldDataGridView.MultiSelect = false;
            this.fieldDataGridView.Name = "fieldDataGridView";
            this.fieldDataGridView.RowHeadersVisible = false;
            this.fieldDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.fieldDataGridView.ShowEditingIcon = false;
            this.fieldDataGridView.Size = new System.Drawing.Size(167, 100);
            this.fieldDataGridView.TabIndex = 0;
            this.fieldDataGridView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.FieldDataGridView_MouseUp);
            // 
            // Selected
            // 
            this.Selected.DataPropertyName = "Selected";
            this.Selected.HeaderText = "";
            this.Selected.Name = "Selected";
            this.Selected.Width = 20;
            // 
            // fieldNameDataGridViewTextBoxColumn
            // 
            this.fieldNameDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.fieldNameDataGridViewTextBoxColumn.DataPropertyName = "FieldName";
            this.fieldNameDataGridViewTextBoxColumn.HeaderText = "Field";
            this.fieldNameDataGridViewTextBoxColumn.Name = "fieldNameDataGridViewTextBoxColumn";
            this.fieldNameDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // fieldBindingSource
            // 
            this.fieldBindingSource.DataSource = typeof(Valsato.SelectableWorkItemQueryField);
            this.fieldBindingSource.CurrentItemChanged += new System.EventHandler(this.FieldBindingSource_CurrentItemChanged);
            // 
            // workItemObjectUserControl
            // 
            this.workItemObjectUserControl.AutoSize = true;
            this.workItemObjectUserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.workItemObjectUserControl.Location = new System.Drawing.Point(0, 0);
            this.workItemObjectUserControl.Name = "workItemObjectUserControl";
            this.workItemObjectUserControl.Size = new System.Drawing.Size(877, 642);
            this.workItemObjectUserControl.TabIndex = 0;
            this.workItemObjectUserControl.WorkItem = null;
            // 
            // WorkItemForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(877, 692);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.statusStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "WorkItemForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.SizeChanged += new System.EventHandler(this.WorkItemForm_SizeLocationChanged);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WorkItemForm_FormClosing);
            this.LocationChanged += new System.EventHandler(this.WorkItemForm_SizeLocationChanged);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.Panel2.PerformLayout();
            this.splitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.fieldDataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.fieldBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

		#endregion

		private Core.Winform.WorkItemObjectUserControl workItemObjectUserControl;
		private System.Windows.Forms.ToolStrip toolStrip;
		private System.Windows.Forms.ToolStripButton saveToolStripButton;
		private System.Windows.Forms.ToolStripButton saveCloseToolStripButton;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.StatusStrip statusStrip;
		private System.Windows.Forms.ToolStripStatusLabel toolStripDateStatusLabel;
		private System.Windows.Forms.ToolStripStatusLabel toolStripCreatorStatusLabel;
		private System.Windows.Forms.ToolStripSplitButton toolStripSplitButton1;
		private System.Windows.Forms.ToolStripStatusLabel projectToolStripStatusLabel;
		private System.Windows.Forms.ToolStripButton createToolStripButton;
		private System.Windows.Forms.ToolStripButton saveNewToolStripButton;
		private System.Windows.Forms.ToolStripButton createNewToolStripButton;
		private System.Windows.Forms.SplitContainer splitContainer;
		private System.Windows.Forms.BindingSource fieldBindingSource;
		private System.Windows.Forms.DataGridView fieldDataGridView;
		private System.Windows.Forms.ToolStripStatusLabel lockedFieldToolStripStatusLabel;
		private System.Windows.Forms.ToolStripButton showLockedFieldToolStripButton;
		private System.Windows.Forms.DataGridViewCheckBoxColumn Selected;
		private System.Windows.Forms.DataGridViewTextBoxColumn fieldNameDataGridViewTextBoxColumn;
		private System.Windows.Forms.ToolStripButton recordToolStripButton;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripButton historyToolStripButton;
		private System.Windows.Forms.ToolStripButton saveAsModel;
	}
}
