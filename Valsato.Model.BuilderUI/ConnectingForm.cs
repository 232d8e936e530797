/*
 * Dialog that returns a ModelInfo together with DialogResult.OK. On load it fills the server list
 * from the context. If a .wimd name was given, it tries to rebuild that model and closes at once
 * when this succeeds. Otherwise the user picks a server, whose projects fill the list, and OK
 * builds a new model from the selected project. Finish is the only place that sets ModelInfo and
 * the OK result.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Valsato.Core;
using Valsato.Model.Generator;
using Valsato.TeamSystem;

namespace Valsato.Model.BuilderUI
{
    /// <summary>
    /// Connects to the servers of the context and gives the model to work on: the one of the .wimd
    /// named by ModelToOpenName, or a new model of the team project the user picks.
    /// </summary>
    public class ConnectingForm : Form
    {
        /// <summary>
        /// Supplies the server list on load and is passed on when a saved model is rebuilt.
        /// </summary>
        private Context _context;
        private ComboBox cbServer;
        private ListBox lbProject;
        private Label label1;
        private Label label2;
        private Button btnOk;
        private Button btnCancel;

        public ConnectingForm(Context context)
        {
            _context = context;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.cbServer = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lbProject = new System.Windows.Forms.ListBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Text = "Server :";
            // 
            // cbServer
            // 
            this.cbServer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbServer.Location = new System.Drawing.Point(80, 12);
            this.cbServer.Name = "cbServer";
            this.cbServer.Size = new System.Drawing.Size(292, 21);
            this.cbServer.TabIndex = 0;
            this.cbServer.SelectedIndexChanged += new System.EventHandler(this.CbServer_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 42);
            this.label2.Name = "label2";
            this.label2.Text = "Project :";
            // 
            // lbProject
            // 
            this.lbProject.DisplayMember = "Name";
            this.lbProject.Location = new System.Drawing.Point(80, 42);
            this.lbProject.Name = "lbProject";
            this.lbProject.Size = new System.Drawing.Size(292, 134);
            this.lbProject.TabIndex = 1;
            this.lbProject.SelectedIndexChanged += new System.EventHandler(this.LbProject_SelectedIndexChanged);
            // 
            // btnOk
            // 
            this.btnOk.Enabled = false;
            this.btnOk.Location = new System.Drawing.Point(216, 186);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new System.EventHandler(this.BtnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(297, 186);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            // 
            // ConnectingForm
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(384, 221);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbServer);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lbProject);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConnectingForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Model Builder - Connect";
            this.Load += new System.EventHandler(this.ConnectingForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// The .wimd to open, or null for a new model.
        /// </summary>
        public string ModelToOpenName { get; set; }

        /// <summary>
        /// The model, once the dialog returns OK.
        /// </summary>
        internal ModelInfo ModelInfo { get; private set; }

        private void ConnectingForm_Load(object sender, EventArgs e)
        {
            // Servers are added before any file is read, so the list is already filled if the form
            // falls back to a new model.
            cbServer.Items.AddRange(_context.Servers.ToArray());
            cbServer.DisplayMember = "Uri";
            // ModelToOpenName is read only here in Load, so it must be set before the form is
            // shown.
            if (!String.IsNullOrEmpty(ModelToOpenName))
            {
                ModelDefinition definition;
                // The stream is closed before the model is rebuilt from the definition.
                using (Stream s = File.OpenRead(ModelToOpenName))
                    definition = ModelDefinition.LoadFromStream(s);
                // A null definition and a null result from BuildFromModelDefinition both fall
                // through to the message below.
                ModelInfo model = definition == null ? null : ModelInfo.BuildFromModelDefinition(_context, definition);
                if (model != null)
                {
                    // The model keeps the name of the file it was loaded from.
                    model.FileName = ModelToOpenName;
                    Finish(model);
                    return;
                }
                MessageBox.Show(String.Format("The server or the project of '{0}' cannot be found: choose a project for a new model.", ModelToOpenName));
            }
            // Selecting the first server raises SelectedIndexChanged, which fills the project
            // list. With no servers both lists stay empty and OK stays disabled.
            if (cbServer.Items.Count > 0)
                cbServer.SelectedIndex = 0;
        }

        private void Finish(ModelInfo model)
        {
            ModelInfo = model;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void CbServer_SelectedIndexChanged(object sender, EventArgs e)
        {
            var server = cbServer.SelectedItem as TeamFoundationServer;
            // The list is cleared first so that no projects from the previously chosen server
            // remain.
            lbProject.Items.Clear();
            if (server != null)
                lbProject.Items.AddRange(server.Projects.Cast<object>().ToArray());
        }

        private void LbProject_SelectedIndexChanged(object sender, EventArgs e)
        {
            // OK is enabled only while a project is selected, which matches the check in
            // BtnOk_Click.
            btnOk.Enabled = lbProject.SelectedItem != null;
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            var project = lbProject.SelectedItem as Project;
            if (project != null)
                Finish(ModelInfo.BuildFromProject(project));
        }
    }
}
