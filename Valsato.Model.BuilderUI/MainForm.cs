/*
 * Lets a user pick work item types from a team project and save them as a XAML model file. On load
 * the form opens a ConnectingForm and takes its ModelInfo into bsModel. bsWorkItemType follows
 * that model's WIList, so the grid, the text boxes and the window title all bind to the same
 * object. The save button checks the namespace, asks for a file path the first time, requires
 * every type to be valid, then writes CurrentModel.GenerateModelDefinition through XamlWriter.
 * Double-clicking a row opens PropertySelectionForm on that row's WorkItemInfo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Valsato.Core;
using System.IO;
using System.Windows.Markup;
using Valsato.TeamSystem;
using Valsato.Model.Generator;

namespace Valsato.Model.BuilderUI
{
    public class MainForm : Form
    {
        /// <summary>
        /// Created in MainForm_Load and handed to the connection dialog; nothing else in this form
        /// reads it.
        /// </summary>
        private Context _context;

        /// <summary>
        /// The binding sources and the image list were created with components as their container,
        /// so disposing it disposes them too.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Control creation

        private System.ComponentModel.IContainer components;
        private DataGridView dgvWorkItem;
        private TextBox tbNamespace;
        private DataGridViewTextBoxColumn valueDataGridViewTextBoxColumn;
        private Label label1;
        private Label label2;
        private Label label3;
        private Button btnSaveModelFile;
        private ImageList imageList1;
        private Label label6;
        private DataGridViewTextBoxColumn WITypeName;
        private DataGridViewTextBoxColumn ClassName;
        private TextBox tbServer;
        private TextBox tbProject;
        private DataGridViewCheckBoxColumn selectedDataGridViewCheckBoxColumn;
        /// <summary>
        /// bsWorkItemType draws from bsModel's WIList member, so replacing bsModel.DataSource
        /// changes the rows the grid shows.
        /// </summary>
        private BindingSource bsWorkItemType;
        private BindingSource bsModel;
        private SaveFileDialog sfdModel;

        /// <summary>
        /// Grid columns bind by DataPropertyName to WorkItemInfo's Selected, WITypeName and
        /// ClassName; with AutoGenerateColumns off, no other property gets a column. Server and
        /// Project are read-only, while Namespace writes back to the model.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.dgvWorkItem = new System.Windows.Forms.DataGridView();
            this.selectedDataGridViewCheckBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.WITypeName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ClassName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.bsWorkItemType = new System.Windows.Forms.BindingSource(this.components);
            this.bsModel = new System.Windows.Forms.BindingSource(this.components);
            this.tbNamespace = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.btnSaveModelFile = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.label6 = new System.Windows.Forms.Label();
            this.tbServer = new System.Windows.Forms.TextBox();
            this.tbProject = new System.Windows.Forms.TextBox();
            this.sfdModel = new System.Windows.Forms.SaveFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.dgvWorkItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsWorkItemType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsModel)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvWorkItem
            // 
            this.dgvWorkItem.AllowUserToAddRows = false;
            this.dgvWorkItem.AllowUserToDeleteRows = false;
            this.dgvWorkItem.AllowUserToResizeColumns = false;
            this.dgvWorkItem.AllowUserToResizeRows = false;
            this.dgvWorkItem.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvWorkItem.AutoGenerateColumns = false;
            this.dgvWorkItem.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvWorkItem.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.selectedDataGridViewCheckBoxColumn,
            this.WITypeName,
            this.ClassName});
            this.dgvWorkItem.DataSource = this.bsWorkItemType;
            this.dgvWorkItem.Location = new System.Drawing.Point(32, 117);
            this.dgvWorkItem.MultiSelect = false;
            this.dgvWorkItem.Name = "dgvWorkItem";
            this.dgvWorkItem.RowHeadersVisible = false;
            this.dgvWorkItem.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvWorkItem.Size = new System.Drawing.Size(536, 215);
            this.dgvWorkItem.TabIndex = 2;
            this.dgvWorkItem.DoubleClick += new System.EventHandler(this.DgvWorkItem_DoubleClick);
            // 
            // selectedDataGridViewCheckBoxColumn
            // 
            this.selectedDataGridViewCheckBoxColumn.DataPropertyName = "Selected";
            this.selectedDataGridViewCheckBoxColumn.HeaderText = "";
            this.selectedDataGridViewCheckBoxColumn.Name = "selectedDataGridViewCheckBoxColumn";
            this.selectedDataGridViewCheckBoxColumn.Width = 30;
            // 
            // WITypeName
            // 
            this.WITypeName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.WITypeName.DataPropertyName = "WITypeName";
            this.WITypeName.HeaderText = "Type";
            this.WITypeName.Name = "WITypeName";
            this.WITypeName.ReadOnly = true;
            this.WITypeName.Width = 56;
            // 
            // ClassName
            // 
            this.ClassName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ClassName.DataPropertyName = "ClassName";
            this.ClassName.HeaderText = "Class Name (Click to edit)";
            this.ClassName.Name = "ClassName";
            // 
            // bsWorkItemType
            // 
            this.bsWorkItemType.DataMember = "WIList";
            this.bsWorkItemType.DataSource = this.bsModel;
            // 
            // bsModel
            // 
            this.bsModel.DataSource = typeof(ModelInfo);
            // 
            // tbNamespace
            // 
            this.tbNamespace.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsModel, "Namespace", true));
            this.tbNamespace.Location = new System.Drawing.Point(105, 66);
            this.tbNamespace.Name = "tbNamespace";
            this.tbNamespace.Size = new System.Drawing.Size(250, 20);
            this.tbNamespace.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(29, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(44, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Server :";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(29, 42);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(46, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Project :";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(29, 69);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(70, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Namespace :";
            // 
            // btnSaveModelFile
            // 
            this.btnSaveModelFile.ImageIndex = 0;
            this.btnSaveModelFile.ImageList = this.imageList1;
            this.btnSaveModelFile.Location = new System.Drawing.Point(443, 15);
            this.btnSaveModelFile.Name = "btnSaveModelFile";
            this.btnSaveModelFile.Size = new System.Drawing.Size(125, 73);
            this.btnSaveModelFile.TabIndex = 13;
            this.btnSaveModelFile.Text = "Save Model File";
            this.btnSaveModelFile.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnSaveModelFile.UseVisualStyleBackColor = true;
            this.btnSaveModelFile.Click += new System.EventHandler(this.BtnGenerate_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Black;
            this.imageList1.Images.SetKeyName(0, "SaveHH.bmp");
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(29, 101);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(362, 13);
            this.label6.TabIndex = 14;
            this.label6.Text = "Select the types to generate (double click on a line to edit property names) :";
            // 
            // tbServer
            // 
            this.tbServer.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsModel, "Server", true));
            this.tbServer.Location = new System.Drawing.Point(105, 12);
            this.tbServer.Name = "tbServer";
            this.tbServer.ReadOnly = true;
            this.tbServer.Size = new System.Drawing.Size(250, 20);
            this.tbServer.TabIndex = 15;
            // 
            // tbProject
            // 
            this.tbProject.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsModel, "Project", true));
            this.tbProject.Location = new System.Drawing.Point(105, 39);
            this.tbProject.Name = "tbProject";
            this.tbProject.ReadOnly = true;
            this.tbProject.Size = new System.Drawing.Size(250, 20);
            this.tbProject.TabIndex = 16;
            // 
            // sfdModel
            // 
            this.sfdModel.DefaultExt = "wimd";
            this.sfdModel.Filter = "Model Files|*.wimd|XAML files|*.xaml|XML files|*.xml|All files|*.*";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(599, 353);
            this.Controls.Add(this.tbProject);
            this.Controls.Add(this.tbServer);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.btnSaveModelFile);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tbNamespace);
            this.Controls.Add(this.dgvWorkItem);
            this.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsModel, "DisplayString", true));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Model Builder";
            this.Load += new System.EventHandler(this.MainForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvWorkItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsWorkItemType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsModel)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public MainForm()
        {
            InitializeComponent();
            // The form stays disabled until the connection dialog returns OK and MainForm_Load
            // binds a model and re-enables it.
            this.Enabled = false;
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            _context = new Context(true);

            var cf = new ConnectingForm(_context);
            // Read here, so it must be set before the form loads, as Program's object initializer
            // does; null means no path was given.
            cf.ModelToOpenName = this.ModelPathCmdArgument;
            using (cf)
            {
                // Cancelling closes the application; the return keeps a null model from being
                // bound while the exit is pending.
                if (cf.ShowDialog() != DialogResult.OK)
                {
                    //Exit the application if the connection form has been cancelled.
                    Application.Exit();
                    return;
                }

                // Get the model
                this.bsModel.DataSource = cf.ModelInfo;
                // Mono's BindingSource ignores the DataMember set before its DataSource in
                // InitializeComponent: it is set again once the model is there, and the grid bound
                // again to the types.
                this.bsWorkItemType.DataMember = null;
                this.bsWorkItemType.DataMember = "WIList";
                this.dgvWorkItem.DataSource = null;
                this.dgvWorkItem.DataSource = this.bsWorkItemType;

                //Enable the main form
                this.Enabled = true;
            }
        }

        public string ModelPathCmdArgument { get; set; }

        /// <summary>
        /// This is null until MainForm_Load replaces the design-time type with a model, so handlers
        /// must check it.
        /// </summary>
        private ModelInfo CurrentModel
        {
            // Before the model is bound, DataSource is the Type object typeof(ModelInfo), so the
            // cast gives null.
            get { return bsModel.DataSource as ModelInfo; }
        }

        #region Controls Actions

        /// <summary>
        /// Generates the model definition and saves it to the model file
        /// </summary>
        private void BtnGenerate_Click(object sender, EventArgs e)
        {
            if (CurrentModel == null) return;

            // Only the trimmed text is checked; the model keeps the bound Namespace value as
            // typed.
            var ns = this.tbNamespace.Text.Trim();
            // "  " trims to an empty string and fails, while "Acme.Work" passes, since only
            // emptiness is tested.
            if (!this.ValidateNamespace(ns))
            {
                MessageBox.Show("Invalid namespace");
                return;
            }

            // Verify file path
            if (String.IsNullOrEmpty(CurrentModel.FileName))
            {
                // The project name is offered as the default file name, and the dialog appends the
                // .wimd extension.
                this.sfdModel.FileName = CurrentModel.Project; 
                // A cancel leaves FileName empty, so the next click asks again.
                if (this.sfdModel.ShowDialog() != DialogResult.OK)
                    return;
                
                CurrentModel.FileName = this.sfdModel.FileName;
                // The form title is bound to DisplayString, which depends on FileName, so bindings
                // are refreshed to show the new path.
                bsModel.ResetBindings(false);
            }

            // Verify that all class names are ok before generation
            foreach (var wii in CurrentModel.WIList)
            {
                // Every listed type is checked, selected or not, so one invalid unselected entry
                // still blocks the save.
                if (!wii.IsValid)
                {
                    MessageBox.Show(String.Format("Informations for '{0}' are not valid", wii.WITypeName));
                    return;
                }
            }

            // Generate model
            var modelDef = CurrentModel.GenerateModelDefinition();
            var content = System.Windows.Markup.XamlWriter.Save(modelDef);
            // Once FileName is set, later saves overwrite the same file without asking again.
            try
            {
                System.IO.File.WriteAllText(CurrentModel.FileName, content);
            }
            catch (Exception ex)
            {
                // On failure the model and its FileName stay as they are, so the user can remove
                // the cause and click again.
                MessageBox.Show(String.Format("The model file could not be saved: {0}", ex.Message));
            }
        }

        private bool ValidateNamespace(string modelNameSpace)
        {
            return !String.IsNullOrEmpty(modelNameSpace);
        }

        private void DgvWorkItem_DoubleClick(object sender, EventArgs e)
        {
            // Current is the grid's current row through the binding source; it is null when the
            // list is empty.
            var wIInfo = bsWorkItemType.Current as WorkItemInfo;
            if (wIInfo == null) return;

            using (var pForm = new PropertySelectionForm())
            {
                pForm.CurrentWIInfo = wIInfo;
                // The dialog is modal, and the using disposes it once it closes, whatever its
                // result.
                pForm.ShowDialog();
            }
        }

        #endregion
    }

    internal enum BuilderStartupStatus
    {
        NewModel, OpenModel
    }
}
