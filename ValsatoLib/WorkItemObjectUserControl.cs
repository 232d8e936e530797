/*
 * Hosts a work item form control with an error banner docked above it, bound to one WorkItemObject
 * at a time. Setting WorkItem detaches handlers from the previous item, opens an existing item,
 * attaches handlers, hands the inner item to the form and validates. Each value change
 * revalidates, and both change and save notifications are raised again with this control as
 * sender. Disposing clears WorkItem, so the item's handler lists stop referring to this control.
 */
using System;
using System.Windows.Forms;
using ValsatoLib;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ValsatoLib
{
	public class WorkItemObjectUserControl : UserControl
	{
		private event EventHandler<WorkItemEventArgs> m_WorkItemValueChanged;
		private event EventHandler<WorkItemEventArgs> m_WorkItemSaved;

		private bool _showErrorPanel;
		private bool _syncOnOpen;
		private WorkItemObject _workItem;
		private System.Windows.Forms.Panel errorPanel;
		private System.Windows.Forms.Label errorLabel;
		private Microsoft.TeamFoundation.WorkItemTracking.Controls.WorkItemFormControl workItemFormControl;
		private System.ComponentModel.IContainer components;

		public event EventHandler<WorkItemEventArgs> WorkItemValueChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_WorkItemValueChanged += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_WorkItemValueChanged -= value;
			}
		}

		public event EventHandler<WorkItemEventArgs> WorkItemSaved
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_WorkItemSaved += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_WorkItemSaved -= value;
			}
		}

		/// <summary>
		/// DefaultValue only tells the designer what not to serialize. The constructor sets the
		/// actual default, so the two must agree.
		/// </summary>
		[Category("Workitem Behavior"),
		DefaultValue(true)]
		public bool ShowErrorPanel
		{
			get { return _showErrorPanel; }
			set
			{
				// A change takes effect at the next validation; the banner keeps its current
				// visibility until then.
				if (_showErrorPanel == value)
					return;

				_showErrorPanel = value;
			}
		}

		[Category("Workitem Behavior"),
		DefaultValue(true)]
		public bool SyncOnOpen
		{
			get { return _syncOnOpen; }
			set
			{
				// Read only when an item is assigned, and then passed to Open for items that are
				// not new.
				if (_syncOnOpen == value)
					return;

				_syncOnOpen = value;
			}
		}

		[Category("Workitem Behavior"),
		DefaultValue(false)]
		public bool ReadOnly
		{
			get { return workItemFormControl.ReadOnly; }
			set { workItemFormControl.ReadOnly = value; }
		}

		[Browsable(false)]
		public WorkItemObject WorkItem
		{
			get { return _workItem; }
			set
			{
				if (_workItem != null)
				{
					// Removing a new delegate for the same method detaches the one added earlier,
					// because delegates compare by target and method.
					_workItem.WorkItemValueChanged -= new WorkItemEventHandler(_workItem_WorkItemValueChanged);
					_workItem.WorkItemSaved -= new WorkItemEventHandler(_workItem_WorkItemSaved);
				}

				_workItem = value;
				// Assigning null (as Dispose does) only lets go of the previous item.
				if (value == null)
					return;
				// New items are not opened. Existing items are opened before handlers are
				// attached, so any events raised during Open are not forwarded.
				if (!_workItem.IsNew)
					_workItem.Open(_syncOnOpen);
				_workItem.WorkItemValueChanged += new WorkItemEventHandler(_workItem_WorkItemValueChanged);
				_workItem.WorkItemSaved += new WorkItemEventHandler(_workItem_WorkItemSaved);
				workItemFormControl.Item = _workItem.TFSWorkItem;

				ValidateWorkItem();
			}
		}

		private void ValidateWorkItem()
		{
			string errmsg;
			if (_workItem.Validate(out errmsg))
			{
				errorPanel.Visible = false;
			}
			else
			{
				errorLabel.Text = errmsg;
				// The label text is set in either case, but a failing item shows the banner only
				// when ShowErrorPanel is true.
				errorPanel.Visible = _showErrorPanel;
			}
		}

		private void _workItem_WorkItemSaved(WorkItemEventArgs args)
		{
			if (m_WorkItemSaved != null)
				m_WorkItemSaved(this, args);
		}

		private void _workItem_WorkItemValueChanged(WorkItemEventArgs args)
		{
			// Observers are notified first, and the banner is refreshed after they return.
			if (m_WorkItemValueChanged != null)
				m_WorkItemValueChanged(this, args);
			ValidateWorkItem();
		}

		public WorkItemObjectUserControl()
		{
			_syncOnOpen = true;
			_showErrorPanel = true;

			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				WorkItem = null;
			}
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
            this.workItemFormControl = new Microsoft.TeamFoundation.WorkItemTracking.Controls.WorkItemFormControl();
            this.errorPanel = new System.Windows.Forms.Panel();
            this.errorLabel = new System.Windows.Forms.Label();
            this.errorPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // workItemFormControl
            // 
            this.workItemFormControl.AutoSize = true;
			this.workItemFormControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.workItemFormControl.FormDefinition = null;
            this.workItemFormControl.Item = null;
            this.workItemFormControl.LayoutTargetName = "";
			this.workItemFormControl.Location = new System.Drawing.Point(0, 24);
			this.workItemFormControl.Name = "workItemFormControl";
            this.workItemFormControl.ReadOnly = false;
            this.workItemFormControl.ServiceProvider = null;
			this.workItemFormControl.Size = new System.Drawing.Size(475, 380);
			this.workItemFormControl.TabIndex = 0;
            this.workItemFormControl.UserActionRequiredBackColor = System.Drawing.SystemColors.Info;
            this.workItemFormControl.UserActionRequiredForeColor = System.Drawing.SystemColors.InfoText;
            // 
            // errorPanel
            // 
            this.errorPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.errorPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.errorPanel.Controls.Add(this.errorLabel);
            this.errorPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.errorPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.errorPanel.Location = new System.Drawing.Point(0, 0);
            this.errorPanel.Name = "errorPanel";
            this.errorPanel.Size = new System.Drawing.Size(475, 24);
            this.errorPanel.TabIndex = 1;
            this.errorPanel.Visible = false;
            // 
            // errorLabel
            // 
            this.errorLabel.BackColor = System.Drawing.SystemColors.Info;
            this.errorLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.errorLabel.Location = new System.Drawing.Point(0, 0);
            this.errorLabel.Name = "errorLabel";
            this.errorLabel.Size = new System.Drawing.Size(473, 22);
            this.errorLabel.TabIndex = 0;
            this.errorLabel.Text = "label1";
            this.errorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // WorkItemObjectUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.workItemFormControl);
            this.Controls.Add(this.errorPanel);
            this.Name = "WorkItemObjectUserControl";
            this.Size = new System.Drawing.Size(475, 404);
            this.errorPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
