/*
 * Shows a work item collection source in a window with a master-detail list, a toolbar for saving,
 * refreshing and staying on top, and a status label with the visible item count. ShowHistory and
 * ShowQuery reuse a window kept in the static _openedForms list, and FormClosedHandler removes it
 * from that list when it closes, while ShowWorkItemCollection opens a new untracked window each
 * time. The constructor subscribes to the source's Refreshed event to cache the latest result,
 * which the right-click menu reads to offer field values shared by every selected item.
 * Value-change and save events from the list add items to the history and switch the save buttons
 * on or off. Moves and resizes write the window placement to the user preferences.
 */
using Valsato.Core.Data;
using Valsato.Core.Winform;
using Valsato.Lib;
using Valsato.TeamSystem;
using Valsato.TeamSystem.Collections;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
namespace Valsato
{


    /// <summary>
    /// Fenêtre pour afficher des listes de work items
    /// </summary>
    public class WorkItemSourceForm : Form
    {
        private IContainer components;
        private ToolStrip toolStrip;
        private StatusStrip statusStrip;
        private ToolStripButton saveCurrentWIToolStripButton;
        private ToolStripButton SaveAllWIToolStripButton;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton refreshToolStripButton;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton alwaysOnTopToolStripButton;
        /// <summary>
        /// Shows "n/a" until the list reports a visible count, then text such as "3 Work Item(s)".
        /// </summary>
        private ToolStripStatusLabel tsslQueryCount;
        protected override void Dispose(bool disposing)
        {
            // The source (History's) may outlive this window.
            if (disposing)
                _displayedSource.Refreshed -= new EventHandler<WorkItemCollectionSourceRefreshedEventArgs>(_displayedSource_Refreshed);
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base call comes last, after the source handler and the components have been
            // released.
            base.Dispose(disposing);
        }



        /// <summary>
        /// Fills the area between toolbar and status strip; its WorkItemCollectionList supplies the
        /// selection, all items and the visible count that the handlers below read.
        /// </summary>
        private WorkItemMasterDetailCollectionListControl workItemMasterDetailCollectionList;
        /// <summary>
        /// Added to the toolbar but hidden in OnLoad.
        /// </summary>
        private ToolStripComboBox styleToolStripComboBox;
        /// <summary>
        /// Both save buttons start disabled and are switched on only by the list's work item
        /// events. The list is added to Controls before the toolbar and the status strip, so
        /// WinForms docks the two strips first and the Fill-docked list takes the space between
        /// them. SizeChanged and LocationChanged share one handler, so any move or resize saves the
        /// placement.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkItemSourceForm));
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.saveCurrentWIToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.SaveAllWIToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.refreshToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.alwaysOnTopToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.tsslQueryCount = new System.Windows.Forms.ToolStripStatusLabel();
            this.workItemMasterDetailCollectionList = new Valsato.Core.Winform.WorkItemMasterDetailCollectionListControl();
            this.styleToolStripComboBox = new System.Windows.Forms.ToolStripComboBox();
            this.toolStrip.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveCurrentWIToolStripButton,
            this.SaveAllWIToolStripButton,
            this.toolStripSeparator1,
            this.refreshToolStripButton,
            this.toolStripSeparator2,
            this.alwaysOnTopToolStripButton,
            this.styleToolStripComboBox});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(813, 25);
            this.toolStrip.TabIndex = 0;
            this.toolStrip.Text = "toolStrip";
            // 
            // saveCurrentWIToolStripButton
            // 
            this.saveCurrentWIToolStripButton.CheckOnClick = true;
            this.saveCurrentWIToolStripButton.Enabled = false;
            this.saveCurrentWIToolStripButton.Image = ((System.Drawing.Image)(Valsato.GlobalRessources.save));
            this.saveCurrentWIToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveCurrentWIToolStripButton.Name = "saveCurrentWIToolStripButton";
            this.saveCurrentWIToolStripButton.Size = new System.Drawing.Size(152, 22);
            this.saveCurrentWIToolStripButton.Text = "Save Current Work Item";
            this.saveCurrentWIToolStripButton.ToolTipText = "Saves the current work item";
            this.saveCurrentWIToolStripButton.Click += new System.EventHandler(this.SaveCurrentWIToolStripButton_Click);
            // 
            // SaveAllWIToolStripButton
            // 
            this.SaveAllWIToolStripButton.Enabled = false;
            this.SaveAllWIToolStripButton.Image = ((System.Drawing.Image)(Valsato.GlobalRessources.save));
            this.SaveAllWIToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.SaveAllWIToolStripButton.Name = "SaveAllWIToolStripButton";
            this.SaveAllWIToolStripButton.Size = new System.Drawing.Size(131, 22);
            this.SaveAllWIToolStripButton.Text = "Save All Work Items";
            this.SaveAllWIToolStripButton.ToolTipText = "Saves All Work Items";
            this.SaveAllWIToolStripButton.Click += new System.EventHandler(this.SaveAllWI_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // refreshToolStripButton
            // 
            this.refreshToolStripButton.Image = ((System.Drawing.Image)(Valsato.GlobalRessources.SychronizeListHS));
            this.refreshToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.refreshToolStripButton.Name = "refreshToolStripButton";
            this.refreshToolStripButton.Size = new System.Drawing.Size(66, 22);
            this.refreshToolStripButton.Text = "Refresh";
            this.refreshToolStripButton.ToolTipText = "Refreshes the query";
            this.refreshToolStripButton.Click += new System.EventHandler(this.RefreshToolStripButton_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // alwaysOnTopToolStripButton
            // 
            this.alwaysOnTopToolStripButton.CheckOnClick = true;
            this.alwaysOnTopToolStripButton.Image = ((System.Drawing.Image)(Valsato.GlobalRessources.WindowsHS));
            this.alwaysOnTopToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.alwaysOnTopToolStripButton.Name = "alwaysOnTopToolStripButton";
            this.alwaysOnTopToolStripButton.Size = new System.Drawing.Size(102, 22);
            this.alwaysOnTopToolStripButton.Text = "Always on top";
            this.alwaysOnTopToolStripButton.CheckedChanged += new System.EventHandler(this.AlwaysOnTopToolStripButton_CheckedChanged);
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsslQueryCount});
            this.statusStrip.Location = new System.Drawing.Point(0, 669);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(813, 22);
            this.statusStrip.TabIndex = 2;
            this.statusStrip.Text = "statusStrip1";
            // 
            // tsslQueryCount
            // 
            this.tsslQueryCount.Name = "tsslQueryCount";
            this.tsslQueryCount.Size = new System.Drawing.Size(25, 17);
            this.tsslQueryCount.Text = "n/a";
            // 
            // workItemMasterDetailCollectionList
            // 
            this.workItemMasterDetailCollectionList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.workItemMasterDetailCollectionList.Location = new System.Drawing.Point(0, 25);
            this.workItemMasterDetailCollectionList.Name = "workItemMasterDetailCollectionList";
            this.workItemMasterDetailCollectionList.Size = new System.Drawing.Size(813, 644);
            this.workItemMasterDetailCollectionList.TabIndex = 3;
            this.workItemMasterDetailCollectionList.WorkItemDetailViewed += new System.EventHandler<Valsato.TeamSystem.WorkItemEventArgs>(this.WorkItemMasterDetailCollectionList_WorkItemDetailViewed);
            this.workItemMasterDetailCollectionList.WorkItemSaved += new System.EventHandler<Valsato.TeamSystem.WorkItemEventArgs>(this.WorkItemMasterDetailCollectionList_WorkItemSaved);
            this.workItemMasterDetailCollectionList.WorkItemValueChanged += new System.EventHandler<Valsato.TeamSystem.WorkItemEventArgs>(this.WorkItemMasterDetailCollectionList_WorkItemValueChanged);
            // 
            // styleToolStripComboBox
            // 
            this.styleToolStripComboBox.Name = "styleToolStripComboBox";
            this.styleToolStripComboBox.Size = new System.Drawing.Size(121, 25);
            // 
            // WorkItemSourceForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(813, 691);
            this.Controls.Add(this.workItemMasterDetailCollectionList);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.statusStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "WorkItemSourceForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "WorkItemQueryForm";
            this.SizeChanged += new System.EventHandler(this.WorkItemSourceForm_LocationSizeChanged);
            this.LocationChanged += new System.EventHandler(this.WorkItemSourceForm_LocationSizeChanged);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
                                                      
        }


        public static void ShowHistory()
        {
            // Opens the single history window, creating it only when no tracked form already uses
            // the history source.
            var form = _openedForms.Find(item => item.Source is Valsato.Lib.History.WorkItemHistoryCollectionSource);
            if (form == null)
            {
                // History.HistorySource is shared, so Dispose has to unsubscribe from it.
                form = new WorkItemSourceForm(History.HistorySource, "History");
                // Without this handler the closed form would stay in the list and be found again
                // by the next call.
                form.FormClosed += FormClosedHandler;
                _openedForms.Add(form);
            }
            form.Show();
        }

        /// <summary>
        /// Each call opens a new window that is not added to _openedForms, so repeated calls with
        /// the same items open separate windows.
        /// </summary>
        public static void ShowWorkItemCollection(WorkItemCollection collection, string title)
        {
            // An empty collection opens no window at all.
            if (collection.Count == 0)
                return;

            // Wraps the given collection in a new source, and this window never subscribes
            // FormClosedHandler.
            var source = new Valsato.Core.Data.GenericWorkItemCollectionSource(collection);
            var newForm = new WorkItemSourceForm(source, title);
            newForm.Show();

        }

        /// <summary>
        /// Reuses the open window whose query source matches by Equals, so each query gets one
        /// window.
        /// </summary>
        public static void ShowQuery(WorkItemQuery query)
        {
            // The as-cast makes history and generic sources fail the match, so only query windows
            // are compared.
            var form = _openedForms.Find(item =>{
                var source = item.Source as QueryCollectionSource;
                if (source == null) return false;
                return source.Query.Equals(query);
            });
            if (form == null)
            {
                // For project "Alpha" and query "Open Bugs" the title is "Alpha - Open Bugs".
                var title = string.Format("{0} - {1}", query.Project.Name,query.Name);
                form = new WorkItemSourceForm(new QueryCollectionSource(query), title);
                form.FormClosed += FormClosedHandler;
                _openedForms.Add(form);
            }
            form.Show();
        }



        /// <summary>
        /// Dropping the closed form from the list lets the next ShowQuery or ShowHistory call
        /// create a fresh window.
        /// </summary>
        private static void FormClosedHandler(object sender, FormClosedEventArgs e)
        {
            // The as-cast makes any sender that is not this form type a no-op.
            var form = sender as WorkItemSourceForm;
            if (form != null)
            {
                _openedForms.Remove(form);
            }
        }

        /// <summary>
        /// Private, so windows are created only through the static Show methods.
        /// </summary>
        private WorkItemSourceForm(WorkItemCollectionSource source, string title)
        {
            InitializeComponent();

            this.Text = title;
            _title = title;
            _source = source;
            // Both fields get the same reference here, and nothing shown reassigns either of them.
            _displayedSource = source;



            // Keeps _currentWorkItemCollection on the latest result, which BuildContextMenu needs
            // for the field list.
            _displayedSource.Refreshed += new EventHandler<WorkItemCollectionSourceRefreshedEventArgs>(_displayedSource_Refreshed);

            // Subscribed before CollectionSource is assigned, so any count change the assignment
            // raises already reaches the status label.
            workItemMasterDetailCollectionList.WorkItemCollectionList.VisibleWorkItemCountModified += new EventHandler(WorkItemCollectionList_VisibleWorkItemCountModified);
            workItemMasterDetailCollectionList.WorkItemCollectionList.CollectionSource = _displayedSource;
            
            // The click handlers read the list's current selection when they run, not at
            // subscription time.
            workItemMasterDetailCollectionList.WorkItemCollectionList.MouseClick += new MouseEventHandler(WorkItemCollectionList_MouseClick);
            workItemMasterDetailCollectionList.WorkItemCollectionList.MouseDoubleClick += new MouseEventHandler(WorkItemCollectionList_MouseDoubleClick);

            // Restores saved window placement after InitializeComponent has set the defaults.
            UserPreferences.Default.WindowsGetProperties(this);

        }

        /// <summary>
        /// With several items selected, a left double-click opens one WorkItemForm per item.
        /// </summary>
        void WorkItemCollectionList_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                foreach (var wi in workItemMasterDetailCollectionList.WorkItemCollectionList.SelectedWorkItems)
                {
                    WorkItemForm.ShowWorkItem(wi, false);
                }

            }
        }

        /// <summary>
        /// The menu is rebuilt on each right-click, so it always reflects the current selection and
        /// the latest refresh.
        /// </summary>
        void WorkItemCollectionList_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                var contextMenu = BuildContextMenu();
                if (contextMenu == null) return;
                // e.Location is relative to the list control, which is also the control the menu
                // is shown against.
                contextMenu.Show(workItemMasterDetailCollectionList.WorkItemCollectionList, e.Location);
            }
        }

        /// <summary>
        /// Driven only by the list's event, so the label can lag the source until the list raises
        /// it.
        /// </summary>
        void WorkItemCollectionList_VisibleWorkItemCountModified(object sender, EventArgs e)
        {
            this.tsslQueryCount.Text = string.Format("{0} Work Item(s)",
                workItemMasterDetailCollectionList.WorkItemCollectionList.VisibleWorkItemCount);
        }


        /// <summary>
        /// Each refresh replaces the cached result, and the menu fields then come from the new
        /// result.
        /// </summary>
        private void _displayedSource_Refreshed(object sender, WorkItemCollectionSourceRefreshedEventArgs e)
        {
            _currentWorkItemCollection = e.Result;
        }

        private WorkItemCollectionSource _source;
        private WorkItemCollectionSource _displayedSource;
        /// <summary>
        /// Null until the first Refreshed event, and BuildContextMenu returns null while it is
        /// null.
        /// </summary>
        private WorkItemCollectionResult _currentWorkItemCollection;
        private string _title;

        /// <summary>
        /// Hides the style combo box before the window is first shown.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            styleToolStripComboBox.Visible = false;
            var list = Core.Winform.CollectionStyle.CollectionStyleManager.RegisteredStyles;
        }
       
        #region ContextMenu
        /// <summary>
        /// Builds one submenu per editable string field, listing only the values allowed for every
        /// selected item; returns null when there is nothing to offer.
        /// </summary>
        private ContextMenuStrip BuildContextMenu()
        {
            // No menu until the source has reported at least one refresh.
            if (_currentWorkItemCollection == null) return null;

            var res = new ContextMenuStrip();
            
            // Fields come from the cached result, not from the selected items themselves.
            foreach (var field in _currentWorkItemCollection.FieldList)
            {
                // Computed fields, non-string fields and the work item type field are left out.
                if (!field.IsComputed && field.FieldType == typeof(string) && !field.ReferenceName.Equals("System.WorkItemType"))
                {
                    // Stays null until a selected item returns allowed values; items returning
                    // null or throwing are skipped and do not narrow the list.
                    List<string> commonValue = null; 
                    
                    foreach (var wi in workItemMasterDetailCollectionList.WorkItemCollectionList.SelectedWorkItems)
                    {
                        try
                        {
                            // Called once per field and selected item, so the work grows with
                            // fields times selection size.
                            var allowedValueForWi = wi.GetAllowedValues(field);
                            if (allowedValueForWi == null) continue;                            

                            if (commonValue == null)
                            { commonValue = new List<string>(allowedValueForWi); }
                            else
                            {
                                // Keeps only values allowed by every item seen so far, in the
                                // first item's order: {A, B, C} then {B, C, D} gives {B, C}.
                                commonValue = commonValue.Where(oldvalue => allowedValueForWi.Contains(oldvalue)).ToList();
                                // Once the intersection is empty no later item can add to it.
                                if (commonValue.Count == 0) break;
                            }
                        }
                        catch{}
                    }

                    // With no selection, or when no item returned values, commonValue stays null
                    // and the field gets no submenu.
                    if (commonValue != null && commonValue.Count != 0)
                    {                        
                        // Copies captured by the click handler so each menu item keeps its own
                        // field and value.
                        var fieldParam = field;
                        var fieldMenu = new ToolStripMenuItem(field.Name);
                        foreach (var value in commonValue)
                        {                            
                            var itemMenu = new ToolStripMenuItem(value);
                            fieldMenu.DropDownItems.Add(itemMenu);
                            var valueParam = value;
                            itemMenu.Click += (e,_)=>
                                {
                                    SetValueForSelectedWorkItems(fieldParam, valueParam);
                                };                            
                        }
                        // A field submenu is added only when it has at least one common value.
                        res.Items.Add(fieldMenu);
                    }
                }
            }

            // Returning null makes the right-click show nothing.
            if (res.Items.Count == 0) res = null;
                       

            return res;
        }

        /// <summary>
        /// Sets the field by name on every selected item; an item that rejects the value is skipped
        /// and the others keep the change.
        /// </summary>
        private void SetValueForSelectedWorkItems(WorkItemFieldDefinition fieldParam, string valueParam)
        {
            // Acts on the selection at click time, which can differ from the selection that built
            // the menu.
            foreach (var wi in workItemMasterDetailCollectionList.WorkItemCollectionList.SelectedWorkItems)
            {
                try
                {
                    // The value is set by field name, not through the definition object.
                    wi[fieldParam.Name] = valueParam;
                }
                catch
                {
                }
            }
        }


        #endregion ContextMenu

        #region events
        /// <summary>
        /// Does nothing when the detail view shows no item.
        /// </summary>
        private void SaveCurrentWIToolStripButton_Click(object sender, EventArgs e)
        {
            var wi = this.workItemMasterDetailCollectionList.DetailedWorkItem;
            if (wi == null) return;
            wi.Save();
        }

        /// <summary>
        /// Goes through AllWorkItems, so items that are filtered out or not selected are saved too.
        /// </summary>
        private void SaveAllWI_Click(object sender, EventArgs e)
        {
            // Only items that are both modified and valid are saved; invalid items stay modified.
            foreach (var wi in this.workItemMasterDetailCollectionList.WorkItemCollectionList.AllWorkItems)
            {
                if (wi.IsModified && wi.IsValid)
                {
                    wi.Save();
                }
            }
        }

        private void RefreshToolStripButton_Click(object sender, EventArgs e)
        {
            // The wait cursor stays on while Refresh runs, and the default cursor comes back once
            // it returns.
            Cursor = Cursors.WaitCursor;
            _displayedSource.Refresh();
            Cursor = Cursors.Default;
        }

        private void AlwaysOnTopToolStripButton_CheckedChanged(object sender, EventArgs e)
        {
            // The form's TopMost always follows the toggle's checked state.
            this.TopMost = alwaysOnTopToolStripButton.Checked;
        }


        /// <summary>
        /// Runs when the detail view changes item, so the save button reflects that item's state.
        /// </summary>
        private void WorkItemMasterDetailCollectionList_WorkItemDetailViewed(object sender, WorkItemEventArgs e)
        {
            if (e.WorkItem == null)
            {
                saveCurrentWIToolStripButton.Enabled = false;
            }
            else
            {
                // Save is enabled only when the shown item is modified and valid.
                saveCurrentWIToolStripButton.Enabled = e.WorkItem.IsModified && e.WorkItem.IsValid;
            }
        }

        private void WorkItemMasterDetailCollectionList_WorkItemSaved(object sender, WorkItemEventArgs e)
        {
            // Reference comparison with the item currently in the detail view.
            if (e.WorkItem == workItemMasterDetailCollectionList.DetailedWorkItem)
            {
                saveCurrentWIToolStripButton.Enabled = false;
            }
            // Save All stays enabled while any item is still modified, even if it is invalid.
            foreach (var wi in workItemMasterDetailCollectionList.WorkItemCollectionList.AllWorkItems)
            {
                // The scan stops at the first modified item found.
                if (wi.IsModified)
                {
                    SaveAllWIToolStripButton.Enabled = true;
                    return;
                }

            }
            SaveAllWIToolStripButton.Enabled = false;
        }

        private void WorkItemMasterDetailCollectionList_WorkItemValueChanged(object sender, WorkItemEventArgs e)
        {
            // A null item leaves the history and the buttons unchanged.
            if (e.WorkItem == null) return;
            // Every value change records the item in the history source.
            Valsato.Lib.History.Add(e.WorkItem);
            // Only the item in the detail view changes the Save Current button.
            if (e.WorkItem == workItemMasterDetailCollectionList.DetailedWorkItem)
            {
                saveCurrentWIToolStripButton.Enabled = e.WorkItem.IsModified && e.WorkItem.IsValid;
            }
            // Save All is enabled even if the changed item is invalid, and SaveAllWI_Click then
            // skips invalid items.
            SaveAllWIToolStripButton.Enabled = true;
        }

        #endregion events
        /// <summary>
        /// Holds only the windows opened by ShowHistory and ShowQuery, for reuse lookups.
        /// </summary>
        static  List<WorkItemSourceForm> _openedForms = new List<WorkItemSourceForm>();

        /// <summary>
        /// Set once in the constructor to the same reference as DisplayedSource.
        /// </summary>
        public WorkItemCollectionSource Source { get { return _source; } }
        /// <summary>
        /// The source bound to the list and the one that the Refresh button refreshes.
        /// </summary>
        public WorkItemCollectionSource DisplayedSource { get { return _displayedSource; } }
        /// <summary>
        /// Every move or resize writes the window properties back to the user preferences.
        /// </summary>
        private void WorkItemSourceForm_LocationSizeChanged(object sender, EventArgs e)
        {
            // Writes on every event, so a drag or resize writes many times.
            UserPreferences.Default.WindowsSetProperties(this);
        }
    }
}
