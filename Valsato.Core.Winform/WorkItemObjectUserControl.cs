/*
 * Shows a work item's form below a status strip docked at the top and keeps the strip in step with
 * the bound item. Assigning WorkItem unhooks the previous item's events, opens an existing item,
 * hooks the new item's events, loads its form into the form control and validates it. Each
 * validation paints the strip either white with an OK icon and a date or "New" text, or in the
 * info color with an error icon and the message. Item events are raised again with this control as
 * sender, and disposing lets go of the item by assigning null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Valsato.TeamSystem;

namespace Valsato.Core.Winform
{
    public class WorkItemObjectUserControl : UserControl
    {
        /// <summary>
        /// Same system color as the form control's UserActionRequiredBackColor, so the error strip
        /// matches the highlighted fields.
        /// </summary>
        private readonly Color ErrorColor = SystemColors.Info;
        private readonly Color InfoColor = Color.White;

        public WorkItemObjectUserControl()
        {
            // Overrides the field initializer's false so the default agrees with the
            // DefaultValue(true) attribute on SyncOnOpen.
            _syncOnOpen = true;
            InitializeComponent();

            statusPanel.Visible = true;
        }

        private void InitializeComponent()
        {
            statusPanel = new Panel();
            statusPictureBox = new PictureBox();
            statusLabel = new Label();
            workItemFormControl = new Microsoft.TeamFoundation.WorkItemTracking.Controls.WorkItemFormControl();
            statusPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(statusPictureBox)).BeginInit();
            SuspendLayout();
            // 
            // statusPanel
            // 
            statusPanel.BackColor = Color.White;
            statusPanel.BorderStyle = BorderStyle.FixedSingle;
            statusPanel.Controls.Add(statusPictureBox);
            statusPanel.Controls.Add(statusLabel);
            statusPanel.Dock = DockStyle.Top;
            statusPanel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            statusPanel.Location = new Point(0, 0);
            statusPanel.Name = "statusPanel";
            statusPanel.Size = new Size(475, 24);
            statusPanel.TabIndex = 1;
            // 
            // statusPictureBox
            // 
            statusPictureBox.Location = new Point(3, 3);
            statusPictureBox.Name = "statusPictureBox";
            statusPictureBox.Size = new Size(16, 16);
            statusPictureBox.TabIndex = 1;
            statusPictureBox.TabStop = false;
            // 
            // statusLabel
            // 
            statusLabel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                                                | AnchorStyles.Left)
                                               | AnchorStyles.Right));
            statusLabel.BackColor = Color.Transparent;
            statusLabel.Location = new Point(27, 0);
            statusLabel.Name = "statusLabel";
            statusLabel.Size = new Size(446, 22);
            statusLabel.TabIndex = 0;
            statusLabel.Text = "label1";
            statusLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // workItemFormControl
            // 
            workItemFormControl.Dock = DockStyle.Fill;
            workItemFormControl.FormDefinition = null;
            workItemFormControl.Item = null;
            workItemFormControl.LayoutTargetName = "";
            workItemFormControl.Location = new Point(0, 24);
            workItemFormControl.Name = "workItemFormControl";
            workItemFormControl.ReadOnly = false;
            workItemFormControl.ServiceProvider = null;
            workItemFormControl.Size = new Size(475, 380);
            workItemFormControl.TabIndex = 2;
            workItemFormControl.UserActionRequiredBackColor = SystemColors.Info;
            workItemFormControl.UserActionRequiredForeColor = SystemColors.InfoText;
            // 
            // WorkItemObjectUserControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            Controls.Add(workItemFormControl);
            Controls.Add(statusPanel);
            Name = "WorkItemObjectUserControl";
            Size = new Size(475, 404);
            statusPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(statusPictureBox)).EndInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// Raised with this control as sender, after the bound item's own event.
        /// </summary>
        public event EventHandler<WorkItemEventArgs> WorkItemValueChanged;
        public event EventHandler<WorkItemEventArgs> WorkItemSaved;
        public event EventHandler<FieldConflictResolvingEventArg> WorkItemFieldConflictResolving;

        [System.ComponentModel.Category("Workitem")]
        [System.ComponentModel.DefaultValue(true)]
        public bool StatusPanelVisible
        {
            get { return statusPanel.Visible; }

            set
            {
                if (statusPanel.Visible == value)
                    return;

                statusPanel.Visible = value;
            }
        }

        /// <summary>
        /// Read only while WorkItem is being assigned, so changing it does not reopen an item that
        /// is already bound.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Category("Workitem")]
        public bool SyncOnOpen
        {
            get { return _syncOnOpen; }
            set
            {
                if (_syncOnOpen == value)
                    return;

                _syncOnOpen = value;
            }
        }

        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Category("Workitem")]
        public bool ReadOnly
        {
            get { return workItemFormControl.ReadOnly; }
            set { workItemFormControl.ReadOnly = value; }
        }

        /// <summary>
        /// Setting null only releases the previous item; a non-null value must come with a
        /// TFSWorkItem, since its DisplayForm is read.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public WorkItem WorkItem
        {
            get { return _workItem; }
            set
            {
                // Unhooking first keeps a replaced item from still driving this control's events
                // and status strip.
                if (_workItem != null)
                {
                    _workItem.WorkItemValueChanged -= _workItem_WorkItemValueChanged;
                    _workItem.WorkItemSaved -= _workItem_WorkItemSaved;
                    _workItem.FieldConflictResolving -= _workItem_FieldConflictResolving;
                }

                _workItem = value;
                // Null only lets go of the previous item (as Dispose does); nothing is bound.
                if (value == null) return;

                // Open is skipped for new items; an existing item is opened with the current
                // SyncOnOpen value.
                if (!_workItem.IsNew)
                    _workItem.Open(_syncOnOpen);

                _workItem.WorkItemValueChanged += _workItem_WorkItemValueChanged;
                _workItem.WorkItemSaved += _workItem_WorkItemSaved;
                _workItem.FieldConflictResolving += _workItem_FieldConflictResolving;
                // The item is bound before the form definition, so the layout from DisplayForm is
                // applied to this item.
                workItemFormControl.Item = _workItem.TFSWorkItem;
                // The trailing comment holds a fresh GUID, so the definition string differs on
                // every assignment, even for the same display form.
                string def = _workItem.TFSWorkItem.DisplayForm +
                             string.Format("<!-- {0} -->", Guid.NewGuid());
                workItemFormControl.FormDefinition = def;

                // Sets the status strip for the newly bound item.
                ValidateWorkItem();
            }
        }

        /// <summary>
        /// True from Validate gives the normal strip; false shows the message it sets. Uses
        /// _workItem without a null check, so it runs only while an item is bound.
        /// </summary>
        private void ValidateWorkItem()
        {
            string message;
            if (_workItem.Validate(out message))
            {
                SwitchToStatusPanel();
            }
            else
            {
                SwitchToErrorPanel(message);
            }
        }

        /// <summary>
        /// A save brings back the normal strip, so its last-update text shows the item's
        /// ChangedDate.
        /// </summary>
        private void _workItem_WorkItemSaved(object sender, WorkItemEventArgs args)
        {
            if (WorkItemSaved != null)
                WorkItemSaved(this, args);
            SwitchToStatusPanel();
        }

        /// <summary>
        /// Revalidates after each value change, so the strip swaps between error and normal as
        /// fields are edited.
        /// </summary>
        private void _workItem_WorkItemValueChanged(object sender, WorkItemEventArgs args)
        {
            if (WorkItemValueChanged != null)
                WorkItemValueChanged(this, args);
            ValidateWorkItem();
        }

        private void _workItem_FieldConflictResolving(object sender, FieldConflictResolvingEventArg args)
        {
            if (WorkItemFieldConflictResolving != null)
                WorkItemFieldConflictResolving(this, args);
        }

        /// <summary>
        /// Assigning null runs the WorkItem setter, which unhooks the item's three event handlers.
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

        private Microsoft.TeamFoundation.WorkItemTracking.Controls.WorkItemFormControl workItemFormControl;

        private Panel statusPanel;
        private Label statusLabel;
        private PictureBox statusPictureBox;
        private System.ComponentModel.IContainer components;
        private bool _syncOnOpen = false;
        private WorkItem _workItem;

        /// <summary>
        /// A new item whose type is named Bug shows "New Bug"; an existing item shows its
        /// ChangedDate as a short date and a short time.
        /// </summary>
        private void SwitchToStatusPanel()
        {
            statusPanel.BackColor = InfoColor;
            if (_workItem.IsNew)
                statusLabel.Text = string.Format("New {0}", _workItem.WIType.Name);
            else
                statusLabel.Text =
                    string.Format("Last server update: {0} {1}",
                                  _workItem.ChangedDate.ToShortDateString(),
                                  _workItem.ChangedDate.ToShortTimeString());
            statusPictureBox.Image = Resources.Ok1616;
        }

        private void SwitchToErrorPanel(string message)
        {
            statusPanel.BackColor = ErrorColor;
            statusLabel.Text = message;
            statusPictureBox.Image = Resources.Error1616;
        }
    }
}
