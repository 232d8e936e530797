/*
 * Shows the property list of one work item type in a grid bound directly to that list. Ticks and
 * new property names are written into the list's objects as they are made, so Close only dismisses
 * the dialog. The field and type columns are read-only; selection, property name and not-null can
 * be edited.
 */
using System;
using System.Windows.Forms;

namespace Valsato.Model.BuilderUI
{
    /// <summary>
    /// Edits the properties of one work item type in place: which fields are generated, under which
    /// property names, and whether they may be null.
    /// </summary>
    public class PropertySelectionForm : Form
    {
        private DataGridView dgvProperty;
        private DataGridViewCheckBoxColumn selectedColumn;
        private DataGridViewTextBoxColumn nameColumn;
        private DataGridViewTextBoxColumn propertyNameColumn;
        private DataGridViewTextBoxColumn typeNameColumn;
        private DataGridViewCheckBoxColumn isNotNullColumn;
        private Button btnClose;

        public PropertySelectionForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.dgvProperty = new System.Windows.Forms.DataGridView();
            this.selectedColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.propertyNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.typeNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.isNotNullColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.btnClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvProperty)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvProperty
            // 
            this.dgvProperty.AllowUserToAddRows = false;
            this.dgvProperty.AllowUserToDeleteRows = false;
            this.dgvProperty.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvProperty.AutoGenerateColumns = false;
            this.dgvProperty.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.selectedColumn,
            this.nameColumn,
            this.propertyNameColumn,
            this.typeNameColumn,
            this.isNotNullColumn});
            this.dgvProperty.Location = new System.Drawing.Point(12, 12);
            this.dgvProperty.Name = "dgvProperty";
            this.dgvProperty.RowHeadersVisible = false;
            this.dgvProperty.Size = new System.Drawing.Size(560, 309);
            this.dgvProperty.TabIndex = 0;
            // 
            // selectedColumn
            // 
            this.selectedColumn.DataPropertyName = "Selected";
            this.selectedColumn.HeaderText = "";
            this.selectedColumn.Name = "selectedColumn";
            this.selectedColumn.Width = 30;
            // 
            // nameColumn
            // 
            this.nameColumn.DataPropertyName = "Name";
            this.nameColumn.HeaderText = "Field";
            this.nameColumn.Name = "nameColumn";
            this.nameColumn.ReadOnly = true;
            // 
            // propertyNameColumn
            // 
            this.propertyNameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.propertyNameColumn.DataPropertyName = "PropertyName";
            this.propertyNameColumn.HeaderText = "Property Name (Click to edit)";
            this.propertyNameColumn.Name = "propertyNameColumn";
            // 
            // typeNameColumn
            // 
            this.typeNameColumn.DataPropertyName = "TypeName";
            this.typeNameColumn.HeaderText = "Type";
            this.typeNameColumn.Name = "typeNameColumn";
            this.typeNameColumn.ReadOnly = true;
            // 
            // isNotNullColumn
            // 
            this.isNotNullColumn.DataPropertyName = "IsNotNull";
            this.isNotNullColumn.HeaderText = "Not null";
            this.isNotNullColumn.Name = "isNotNullColumn";
            this.isNotNullColumn.Width = 60;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnClose.Location = new System.Drawing.Point(497, 327);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Close";
            // 
            // PropertySelectionForm
            // 
            this.AcceptButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(584, 362);
            this.Controls.Add(this.dgvProperty);
            this.Controls.Add(this.btnClose);
            this.Name = "PropertySelectionForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Properties";
            ((System.ComponentModel.ISupportInitialize)(this.dgvProperty)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The type whose properties are edited; the edits go straight into its list.
        /// </summary>
        public WorkItemInfo CurrentWIInfo
        {
            set
            {
                // The caption names both the class and the work item type being edited.
                this.Text = String.Format("Properties of {0} ({1})", value.ClassName, value.WITypeName);
                // The list itself becomes the data source, and columns bind to it through
                // DataPropertyName because AutoGenerateColumns is off.
                dgvProperty.DataSource = value.PropertyInfoList;
            }
        }
    }
}
