/*
 * Hosts the main window and starts its background work pool. Worker threads report through
 * ShowMessage, which moves each call onto the window's thread before touching the list. OnLoad
 * first adds one Quick Goto entry per connected server to the Valsato menu, then builds the
 * project menus. Building those menus may add configuration rows, and the configuration is saved
 * once at the end if any were added.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Valsato.Core;
using Valsato.Lib;
using Valsato.QuickTasks;
using Valsato.TeamSystem;

namespace Valsato
{
    /// <summary>
    /// The main window: one menu per team project, the History and Quick Goto commands, and the
    /// messages of the program.
    /// </summary>
    public class MainForm : Form
    {
        private MenuStrip mainMenuStrip;
        private ToolStripMenuItem valsatoToolStripMenuItem;
        private ToolStripMenuItem historyToolStripMenuItem;
        private ListBox messageListBox;

        private AsyncWorkPool _asyncWorkPool;

        public MainForm()
        {
            InitializeComponent();
            // The pool hands each finished task back to this form's thread through BeginInvoke,
            // and its worker stops once the form is disposed or has no handle.
            _asyncWorkPool = new AsyncWorkPool(this);
        }

        private void InitializeComponent()
        {
            this.mainMenuStrip = new System.Windows.Forms.MenuStrip();
            this.valsatoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.historyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.messageListBox = new System.Windows.Forms.ListBox();
            this.mainMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenuStrip
            // 
            this.mainMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.valsatoToolStripMenuItem});
            this.mainMenuStrip.Location = new System.Drawing.Point(0, 0);
            this.mainMenuStrip.Name = "mainMenuStrip";
            this.mainMenuStrip.Size = new System.Drawing.Size(640, 24);
            this.mainMenuStrip.TabIndex = 0;
            // 
            // valsatoToolStripMenuItem
            // 
            this.valsatoToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.historyToolStripMenuItem});
            this.valsatoToolStripMenuItem.Name = "valsatoToolStripMenuItem";
            this.valsatoToolStripMenuItem.Text = "&Valsato";
            // 
            // historyToolStripMenuItem
            // 
            this.historyToolStripMenuItem.Image = GlobalRessources.compareversionsHS;
            this.historyToolStripMenuItem.Name = "historyToolStripMenuItem";
            this.historyToolStripMenuItem.Text = "&History...";
            this.historyToolStripMenuItem.Click += new System.EventHandler(this.HistoryToolStripMenuItem_Click);
            // 
            // messageListBox
            // 
            this.messageListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.messageListBox.IntegralHeight = false;
            this.messageListBox.Name = "messageListBox";
            this.messageListBox.TabIndex = 1;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(640, 240);
            this.Controls.Add(this.messageListBox);
            this.Controls.Add(this.mainMenuStrip);
            this.Icon = GlobalRessources.TFS;
            this.MainMenuStrip = this.mainMenuStrip;
            this.Name = "MainForm";
            this.Text = "Valsato";
            this.mainMenuStrip.ResumeLayout(false);
            this.mainMenuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Runs the menus' loads off the user interface thread.
        /// </summary>
        internal AsyncWorkPool AsyncWorkPool
        {
            get { return _asyncWorkPool; }
        }

        public void ShowMessage(ContextMessageType type, ContextMessageLevel level, string text)
        {
            // Pool workers and other threads call this method; BeginInvoke queues the same call on
            // the window's thread without blocking the caller.
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate { ShowMessage(type, level, text); });
                return;
            }
            // The T format is the long time pattern, so a line reads like "14:05:09 Error: text".
            string message = string.Format("{0:T} {1}: {2}", DateTime.Now, type, text);
            messageListBox.Items.Add(message);
            // Scrolls the list so the newest message stays in view.
            messageListBox.TopIndex = messageListBox.Items.Count - 1;
        }

        /// <summary>
        /// The menus are built once the window exists, since their loads report to Program.MainForm.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            UserPreferences.Init();
            foreach (TeamFoundationServer server in ValsatoApplication.Context.Servers)
            {
                // Each click handler captures its own copy, so every entry opens Quick Goto on its
                // own server.
                TeamFoundationServer quickGotoServer = server;
                ToolStripMenuItem quickGotoItem = new ToolStripMenuItem(string.Format("&Quick Goto on {0}...", server.Uri), GlobalRessources.blue_0_bis);
                quickGotoItem.Click += delegate { QuickGotoForm.ShowQuickTask(quickGotoServer); };
                valsatoToolStripMenuItem.DropDownItems.Add(quickGotoItem);
            }
            BuildProjectMenus();
        }

        /// <summary>
        /// One menu per project of the connected servers that has its row in the configuration.
        /// Projects without a row get one (alias = name, no filter) in the Discovery mode, and in
        /// the Normal mode when the configuration has no project of that server yet, as on the first
        /// start.
        /// </summary>
        private void BuildProjectMenus()
        {
            Context context = ValsatoApplication.Context;
            ConfigurationDataSet.ProjectTableDataTable projectTable = context.Configuration.ProjectTable;
            bool rowAdded = false;
            foreach (TeamFoundationServer server in context.Servers)
            {
                string uri = server.Uri.ToString();
                // Evaluated once per server, before any row is added, so the row added for that
                // server's first project does not stop the rest of its projects from being
                // discovered.
                bool discover = context.Mode == ContextMode.Discovery || !projectTable.Any(row => row.TFSUri == uri);
                foreach (Project project in server.Projects)
                {
                    ConfigurationDataSet.ProjectTableRow projectRow = projectTable.FirstOrDefault(row => row.TFSUri == uri && row.TFSProjectName == project.Name);
                    if (projectRow == null && discover)
                    {
                        // The project name fills both the name and the alias columns.
                        projectRow = (ConfigurationDataSet.ProjectTableRow)projectTable.Rows.Add(uri, project.Name, project.Name);
                        rowAdded = true;
                        ShowMessage(ContextMessageType.Info, ContextMessageLevel.Normal, string.Format("Project '{0}' of {1} added to the configuration", project.Name, uri));
                    }
                    // In Normal mode, a project with no configuration row gets no menu.
                    if (projectRow != null)
                        mainMenuStrip.Items.Add(new ProjectToolStripMenuItem(project, projectRow));
                }
            }
            // The configuration is written once, after all servers have been scanned.
            if (rowAdded)
                context.SaveConfiguration();
        }

        private void HistoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            WorkItemSourceForm.ShowHistory();
        }
    }
}
