/*
 * A modal WinForms dialog that asks for a name and saves chosen fields of an existing work item as
 * a reusable model for that item's project and type. OK stays disabled until the trimmed name is
 * non-empty. On OK the model is created, filled from the work item and saved. A failure shows an
 * error and keeps the dialog open; success closes it with DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Valsato.Core;
using Valsato.Lib;
using Valsato.TeamSystem;

namespace Valsato.ToolForms
{
    /// <summary>
    /// Asks a model name and saves the given fields of a work item as a model (template) of its
    /// project and type. Closes with DialogResult.OK once the model is saved.
    /// </summary>
    public class NewModelForm : Form
    {
        private IContainer components;
        private Label nameLabel;
        private TextBox nameTextBox;
        private Button okButton;
        private Button cancelButton;

        /// <summary>
        /// These three are set only by the constructor and read only when OK is clicked.
        /// </summary>
        private Project _project;
        private WorkItem _workItem;
        /// <summary>
        /// Reference names of the fields to copy into the model; the caller's list is kept as
        /// given, not copied.
        /// </summary>
        private List<string> _fieldNames;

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
            this.nameLabel = new System.Windows.Forms.Label();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new System.Drawing.Point(12, 15);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(68, 13);
            this.nameLabel.TabIndex = 0;
            this.nameLabel.Text = "Model name:";
            // 
            // nameTextBox
            // 
            this.nameTextBox.Location = new System.Drawing.Point(86, 12);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new System.Drawing.Size(226, 20);
            this.nameTextBox.TabIndex = 1;
            this.nameTextBox.TextChanged += new System.EventHandler(this.NameTextBox_TextChanged);
            // 
            // okButton
            // 
            this.okButton.Enabled = false;
            this.okButton.Location = new System.Drawing.Point(156, 44);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(237, 44);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // NewModelForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(324, 79);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.nameLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewModelForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Save as Model";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// All three arguments are required. The title is built from the work item's type name and
        /// the project name.
        /// </summary>
        public NewModelForm(Project project, WorkItem workItem, List<string> fieldNames)
        {
            if (project == null)
                throw new ArgumentNullException("project");
            if (workItem == null)
                throw new ArgumentNullException("workItem");
            if (fieldNames == null)
                throw new ArgumentNullException("fieldNames");
            InitializeComponent();
            _project = project;
            _workItem = workItem;
            _fieldNames = fieldNames;
            this.Text = string.Format("Save {0} as Model - {1}", workItem.WIType.Name, project.Name);
        }

        private void NameTextBox_TextChanged(object sender, EventArgs e)
        {
            // Whitespace-only names keep OK disabled, because the text is trimmed before its
            // length is checked.
            okButton.Enabled = nameTextBox.Text.Trim().Length > 0;
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            // The empty check is repeated here, so a blank name never reaches the model even if
            // the button is triggered.
            string name = nameTextBox.Text.Trim();
            if (name.Length == 0)
                return;
            try
            {
                // Creation, field copying and saving run in this order. An exception at any step
                // skips the rest and lands in the catch.
                WorkItemModel model = WorkItemModel.NewModel(ValsatoApplication.Context, _project, _workItem.WIType, name);
                model.PopulateFields(_workItem, _fieldNames);
                model.SaveModel();
            }
            catch (Exception exc)
            {
                MessageBox.Show(this, string.Format("The model could not be saved: {0}", exc.Message),
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Returning without setting DialogResult keeps the dialog open, so the user can
                // change the name or cancel.
                return;
            }
            // Setting the result closes the dialog.
            this.DialogResult = DialogResult.OK;
        }
    }
}
