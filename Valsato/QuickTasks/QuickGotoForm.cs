/*
 * A floating bar that takes either a work item id or free text and opens the match on the server
 * held in Server. Pressing Return parses the trimmed text: an int is looked up with FindWorkItem
 * and shown in WorkItemForm, and other text goes to DoSearch, which lists title or description
 * matches in WorkItemSourceForm. Dragging the left grip moves the form, and the position is saved
 * on release. ShowQuickTask must set Server before Return is pressed, because both lookup paths
 * read _server.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Valsato.Core.Linq;
using Valsato.Properties;
using Valsato.TeamSystem;
using Valsato.TeamSystem.Collections;

namespace Valsato.QuickTasks
{
    /// <summary>
    /// Borderless, fixed 200x22, always-on-top bar. At most one instance is kept in _quickForm, and
    /// it is cleared on close so the next ShowQuickTask builds a fresh form.
    /// </summary>
    public class QuickGotoForm : Form
    {
        private IContainer components;
        private Panel gripPanel;
        private TextBox wiIdTextBox;

        /// <summary>
        /// Screen point of the mouse press and form location at that moment; both are taken on
        /// left-button press and read by each MouseMove while _moving is true.
        /// </summary>
        private Point _capturePos;
        private Point _initialCoord;
        private bool _moving;
        private TeamFoundationServer _server;
        
        /// <summary>
        /// components owns the tooltip, so disposing it here releases the tooltip together with the
        /// form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private PictureBox closePictureBox;
        private ToolTip toolTip;

        /// <summary>
        /// Location is both set from and bound to QuickGotoPosition, and StartPosition is Manual,
        /// so the bar reopens where it was last dragged. KeyPreview routes every key to
        /// QuickGotoForm_KeyDown first.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            this.gripPanel = new Panel();
            this.wiIdTextBox = new TextBox();
            this.closePictureBox = new PictureBox();
            this.toolTip = new ToolTip(components);
            ((System.ComponentModel.ISupportInitialize)(this.closePictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // gripPanel
            // 
            this.gripPanel.BackColor = SystemColors.HotTrack;
            this.gripPanel.BackgroundImage = GlobalRessources.blue_0_bis;
            this.gripPanel.Dock = DockStyle.Left;
            this.gripPanel.Location = new Point(0, 0);
            this.gripPanel.Name = "gripPanel";
            this.gripPanel.Size = new Size(12, 22);
            this.gripPanel.TabIndex = 0;
            this.gripPanel.MouseMove += new MouseEventHandler(this.GripPanel_MouseMove);
            this.gripPanel.MouseDown += new MouseEventHandler(this.GripPanel_MouseDown);
            this.gripPanel.MouseUp += new MouseEventHandler(this.GripPanel_MouseUp);
            // 
            // wiIdTextBox
            // 
            this.wiIdTextBox.Location = new Point(35, 1);
            this.wiIdTextBox.Name = "wiIdTextBox";
            this.wiIdTextBox.Size = new Size(164, 20);
            this.wiIdTextBox.TabIndex = 1;
            this.toolTip.SetToolTip(this.wiIdTextBox, "Enter a work item id (ex: 8791) or a text to search on the server");
            // 
            // closePictureBox
            // 
            this.closePictureBox.Image = GlobalRessources.DeleteHS;
            this.closePictureBox.Location = new Point(15, 3);
            this.closePictureBox.Name = "closePictureBox";
            this.closePictureBox.Size = new Size(16, 16);
            this.closePictureBox.TabIndex = 2;
            this.closePictureBox.TabStop = false;
            this.closePictureBox.Click += new EventHandler(this.ClosePictureBox_Click);
            // 
            // toolTip
            // 
            this.toolTip.IsBalloon = true;
            this.toolTip.ToolTipIcon = ToolTipIcon.Info;
            this.toolTip.ToolTipTitle = "Syntax";
            // 
            // QuickGotoForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(200, 22);
            this.ControlBox = false;
            this.Controls.Add(this.closePictureBox);
            this.Controls.Add(this.wiIdTextBox);
            this.Controls.Add(this.gripPanel);
            this.DataBindings.Add(new Binding("Location", Settings.Default, "QuickGotoPosition", true, DataSourceUpdateMode.OnPropertyChanged));
            this.FormBorderStyle = FormBorderStyle.None;
            this.KeyPreview = true;
            this.Location = Settings.Default.QuickGotoPosition;
            this.MaximizeBox = false;
            this.MaximumSize = new Size(200, 22);
            this.MinimizeBox = false;
            this.MinimumSize = new Size(200, 22);
            this.Name = "QuickGotoForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "QuickGoto";
            this.TopMost = true;
            this.Deactivate += new EventHandler(this.QuickGotoForm_Deactivate);
            this.Activated += new EventHandler(this.QuickGotoForm_Activated);
            this.FormClosed += new FormClosedEventHandler(this.QuickGotoForm_FormClosed);
            this.KeyDown += new KeyEventHandler(this.QuickGotoForm_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.closePictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public QuickGotoForm()
        {
            InitializeComponent();

        }

        private void GripPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;

            _moving = true;
            Cursor = Cursors.SizeAll;
            // Capture keeps mouse messages coming to the 12-pixel grip even when a quick drag
            // moves the pointer off it.
            gripPanel.Capture = true;
            // The start point is taken in screen coordinates because the panel moves with the
            // form, so its client coordinates would shift during the drag.
            _capturePos = ((Control)sender).PointToScreen(e.Location);
            _initialCoord = Location;
        }

        private void GripPanel_MouseUp(object sender, MouseEventArgs e)
        {
            if (!_moving) return;

            // Location is bound to QuickGotoPosition with OnPropertyChanged, so the setting tracks
            // every move. Saving once on release persists the final spot.
            Settings.Default.Save();
            _moving = false;
            gripPanel.Capture = false;
            Cursor = Cursors.Default;
        }

        private void GripPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_moving) return;
            var currentCoord = ((Control)sender).PointToScreen(e.Location);
            // New position is the start location plus the mouse offset. For example, form at
            // (100,50), press at (110,55) and mouse now at (130,60) put the form at (120,55).
            Left = _initialCoord.X - _capturePos.X + currentCoord.X;
            Top = _initialCoord.Y - _capturePos.Y + currentCoord.Y;
        }

        public TeamFoundationServer Server
        {
            get { return _server; }
            set { _server = value; }
        }
        private static QuickGotoForm _quickForm;
        public static void ShowQuickTask(TeamFoundationServer server)
        {
            // A form exists here only while it is open, because FormClosed resets the field.
            if (_quickForm == null) _quickForm = new QuickGotoForm();
            _quickForm.Server = server;
            _quickForm.wiIdTextBox.Focus();
            // Selecting the old text lets the next entry replace it when a kept instance is shown
            // again.
            _quickForm.wiIdTextBox.SelectAll();
            _quickForm.Show();
            _quickForm.Activate();
        }

        private void QuickGotoForm_Deactivate(object sender, EventArgs e)
        {
            // When another window takes focus, the bar fades to half opacity; Activated restores
            // it to full.
            Opacity = 0.5;
        }

        private void QuickGotoForm_Activated(object sender, EventArgs e)
        {
            Opacity = 1;
        }

        private void QuickGotoForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview makes the form see Return before the text box does. Other keys pass
            // through.
            if (e.KeyCode != Keys.Return) return;

            // Return is marked handled before the empty check, so an empty box still swallows the
            // key.
            e.Handled = true;
            int id;
            var text = wiIdTextBox.Text.Trim();
            if (text.Length == 0) return;
            // Any text that parses as an int is always treated as an id, so numbers are never
            // searched as text.
            if (!int.TryParse(text, out id))
            {
                DoSearch(text);
                return;
            }

            var wi = _server.FindWorkItem(id);
            // FindWorkItem returning null means the id has no work item, and the user gets a
            // message instead of a form.
            if (wi == null)
            {
                MessageBox.Show("Unknown Workitem");
                return;
            }

            WorkItemForm.ShowWorkItem(wi, false);
        }

        private void DoSearch(string searchText)
        {
            Program.MainForm.ShowMessage(Core.ContextMessageType.Info, Core.ContextMessageLevel.Normal,
                                         string.Format("Searching: '{0}' on server '{1}'", searchText, _server.Uri));
            // A row matches when the text appears in either its Title or its Description; the
            // Count of the built collection decides between the message box and the result window.
            var query = _server.WorkItemSet().Where(wi => wi.Title.Contains(searchText) ||
                                                          wi.Description.Contains(searchText));
            var result = new WorkItemCollection(query);
            if (result.Count == 0)
            {
                MessageBox.Show("No work item found");
                return;
            }

            WorkItemSourceForm.ShowWorkItemCollection(result, string.Format("Search result: '{0}'", searchText));
        }

        private void ClosePictureBox_Click(object sender, EventArgs e)
        {
            // Closing raises FormClosed, which clears _quickForm, so the next ShowQuickTask builds
            // a new bar.
            Close();
        }

        private void QuickGotoForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Reset so ShowQuickTask creates a new form instead of reusing the closed one.
            _quickForm = null;
        }

    }

}
