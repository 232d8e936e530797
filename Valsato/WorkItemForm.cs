/*
 * Opens work items in editor windows. A saved item reuses a window that is already open, and every
 * unsaved item gets a window of its own. The embedded work item control raises value-changed and
 * saved events, and the handlers here switch the Save, Save & Close and Save & New buttons and the
 * title's modified mark in step with those events. A side grid lists the type's editable fields,
 * and the checked ones count as locked. Save & New copies the locked values into a fresh item of
 * the same type, and Save as Model passes the locked field names to its dialog.
 */
using Valsato.Core;
using Valsato.Lib;
using Valsato.TeamSystem;
using Valsato.ToolForms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Valsato
{
    public partial class WorkItemForm : Form
    {
        /// <summary>
        /// Shared by every instance. A form joins this list when ShowWorkItem creates it and leaves
        /// it on FormClosed, so the list holds the windows still open.
        /// </summary>
        private static List<WorkItemForm> _openedForms = new List<WorkItemForm>();

        private WorkItem _workItem = null;
        /// <summary>
        /// Title text without the modified mark. UpdateTitle rebuilds it, and a value change reuses
        /// it when it marks the window as modified.
        /// </summary>
        private string _originalTitle = null;

        /// <summary>
        /// Holds one entry per editable, queryable, non-computed field of the type and is bound to
        /// the side grid. Its Selected flags mark the locked fields.
        /// </summary>
        private List<SelectableWorkItemQueryField> _selectableList = null;

        public WorkItem WorkItem
        {
            get { return _workItem; }
        }

        /// <summary>
        /// A saved item is looked up by Equals, so a second request reuses its open window instead
        /// of building another. New items skip the lookup, so each call gets a separate window.
        /// History records a saved item only when a window is created for it.
        /// </summary>
        public static void ShowWorkItem(WorkItem workItem, bool syncOnOpen)
        {
            WorkItemForm wf = null;
            if (!workItem.IsNew)
                wf = _openedForms.Find(item => item.WorkItem.Equals(workItem));
            if (wf == null)
            {
                if (!workItem.IsNew)
                    History.Add(workItem);
                wf = new WorkItemForm(workItem, syncOnOpen);
                wf.FormClosed += new FormClosedEventHandler(FormClosedHandler);
                _openedForms.Add(wf);
            }
            wf.Show();
        }
        /// <summary>
        /// Dropping the closed form lets a later ShowWorkItem for the same item build a fresh
        /// window.
        /// </summary>
        private static void FormClosedHandler(object sender, FormClosedEventArgs e)
        {
            WorkItemForm form = sender as WorkItemForm;
            if (form != null)
                _openedForms.Remove(form);
        }

        private void UpdateTitle()
        {
            // For a type named Bug, id 42 and title "Crash on load", this gives "Bug #42: Crash on
            // load".
            _originalTitle = string.Format("{0} #{1}: {2}", _workItem.WIType.Name, _workItem.Id, _workItem.Title);
            if (saveCloseToolStripButton.Enabled)
                this.Text = string.Format("{0}(modified)", _originalTitle);
            else
                this.Text = _originalTitle;
            // Passes the window to the same user preferences object that
            // WorkItemForm_SizeLocationChanged updates on every move or resize.
            UserPreferences.Default.WindowsGetProperties(this);
        }
        private WorkItemForm(WorkItem workItem, bool syncOnOpen)
        {
            InitializeComponent();
            // Each of the three captions gets a space and the work item type name appended.
            createToolStripButton.Text = createToolStripButton.Text + " " + workItem.WIType.Name;
            createNewToolStripButton.Text = createNewToolStripButton.Text + " " + workItem.WIType.Name;
            saveNewToolStripButton.Text = saveNewToolStripButton.Text + " " + workItem.WIType.Name;

            // Set before AssignWorkItem hands the item to the control.
            workItemObjectUserControl.SyncOnOpen = syncOnOpen;
            AssignWorkItem(workItem);

            workItemObjectUserControl.WorkItemValueChanged += new EventHandler<WorkItemEventArgs>(WorkItemObjectUserControl_WorkItemValueChanged);
            workItemObjectUserControl.WorkItemSaved += new EventHandler<WorkItemEventArgs>(WorkItemObjectUserControl_WorkItemSaved);
            workItemObjectUserControl.WorkItemFieldConflictResolving += new EventHandler<FieldConflictResolvingEventArg>(workItemObjectUserControl_WorkItemFieldConflictResolving);

            // Only fields that are editable, queryable and not computed can be locked. They are
            // sorted by Name, so the grid and GetSelectedFieldList follow that order.
            IEnumerable<SelectableWorkItemQueryField> items = workItem.WIType.Fields.Where(field => field.IsEditable && field.IsQueryable && !field.IsComputed).OrderBy(field => field.Name).Select(field => new SelectableWorkItemQueryField(field));
            _selectableList = new List<SelectableWorkItemQueryField>(items);
            fieldBindingSource.DataSource = _selectableList;
        }

        void workItemObjectUserControl_WorkItemFieldConflictResolving(object sender, FieldConflictResolvingEventArg e)
        {
            // Every field conflict is settled by keeping all local values.
            e.KeepAllLocal();
        }

        /// <summary>
        /// Saved items get the Save buttons and the item title, while new ones get the Create
        /// buttons and a "New &lt;type&gt;" caption. UpdateWorkItemInfo at the end sets the final
        /// state of the history button and the status labels.
        /// </summary>
        private void AssignWorkItem(WorkItem workItem)
        {
            _workItem = workItem;
            workItemObjectUserControl.WorkItem = _workItem;

            if (_workItem.IsNew == false)
            {
                createToolStripButton.Visible = false;
                createNewToolStripButton.Visible = false;
                saveToolStripButton.Visible = true;
                saveCloseToolStripButton.Visible = true;
                saveNewToolStripButton.Visible = true;
                createToolStripButton.Image = Tool.GetIconFromType(_workItem.WIType, true);
                createNewToolStripButton.Image = Tool.GetIconFromType(_workItem.WIType, true);
                historyToolStripButton.Enabled = false;
                UpdateTitle();
            }
            else
            {
                createToolStripButton.Visible = true;
                createNewToolStripButton.Visible = true;
                this.Text = string.Format("New {0}", _workItem.WIType.Name);
                saveToolStripButton.Visible = false;
                saveCloseToolStripButton.Visible = false;
                saveNewToolStripButton.Visible = false;
                historyToolStripButton.Enabled = true;
            }
            UpdateWorkItemInfo();
        }

        private void WorkItemObjectUserControl_WorkItemSaved(object sender, WorkItemEventArgs e)
        {
            // Acts only while the Save button is enabled, that is, while changes are pending. Save
            // & New is enabled either way.
            if (saveToolStripButton.Enabled == true)
            {
                saveToolStripButton.Enabled = false;
                saveCloseToolStripButton.Enabled = false;
                UpdateWorkItemInfo();
                // Update title changed !!
                UpdateTitle();
            }
            saveNewToolStripButton.Enabled = true;
        }

        private void WorkItemObjectUserControl_WorkItemValueChanged(object sender, WorkItemEventArgs e)
        {
            // Only the first change since opening or saving switches the buttons and the title.
            // Later changes find Save already enabled.
            if (saveToolStripButton.Enabled == false)
            {
                saveToolStripButton.Enabled = true;
                saveCloseToolStripButton.Enabled = true;
                saveNewToolStripButton.Enabled = true;
                // New items keep their "New <type>" caption.
                if (_workItem.IsNew == false)
                    this.Text = _originalTitle + " (modified)";
            }
            // We record the new locked fields
            if (recordToolStripButton.Checked && e.Field != null)
            {
                // index moves with the loop so that ResetItem refreshes only the matching grid
                // row. The first field with the same reference name ends the search.
                int index = 0;
                foreach (var item in _selectableList)
                {
                    if (item.Field.ReferenceName == e.Field.ReferenceName)
                    {
                        if (item.Selected == false)
                        {
                            item.Selected = true; // Become selected
                            // Notify changes in the DataSource array
                            fieldBindingSource.ResetItem(index);
                            UpdateLockedFieldInfo(); // We're don't reset all items so we have to force the update of status label (Changed events is not throwned in the ResetItem)
                        }
                        break;// Exit loop we have found one ...
                    }
                    index++;
                }
            }
        }

        private void UpdateWorkItemInfo()
        {
            if (_workItem.IsNew == false)
            {
                historyToolStripButton.Enabled = true;
                // Shows the item's lifetime as the created date and the changed date, both in the
                // current culture's short date format.
                toolStripDateStatusLabel.Text = string.Format("{0} - {1}", _workItem.CreatedDate.ToShortDateString(), _workItem.ChangedDate.ToShortDateString());
            }
            else
            {
                toolStripDateStatusLabel.Text = "n/a";
                historyToolStripButton.Enabled = false;
            }
            toolStripCreatorStatusLabel.Text = string.Format("Created by {0}", _workItem.CreatedBy);
            projectToolStripStatusLabel.Text = _workItem.Project.Name;
        }

        /// <summary>
        /// Also handles the Create button's Click. All three save buttons are disabled before
        /// saving, and only a successful save switches the toolbar to the saved-item layout and
        /// refreshes the title and status.
        /// </summary>
        private void SaveToolStripButton_Click(object sender, EventArgs e)
        {
            if (ValidateChildren() == false)
                return; // Focused control is not valid for this control !
            saveToolStripButton.Enabled = false;
            saveCloseToolStripButton.Enabled = false;
            saveNewToolStripButton.Enabled = false;
            // Read before Save, so the history check below sees whether the item started out new.
            bool wasNew = _workItem.IsNew;
            bool resCheckin = false;
            resCheckin = _workItem.Save();
            if (resCheckin == true)
            {
                createNewToolStripButton.Visible = false;
                createToolStripButton.Visible = false;
                saveCloseToolStripButton.Visible = true;
                saveToolStripButton.Visible = true;
                saveNewToolStripButton.Visible = true;
                UpdateTitle();
                UpdateWorkItemInfo();
            }
            // Saved items already entered History when opened, so only a first save that went
            // through adds here.
            if (wasNew && resCheckin)
                History.Add(_workItem);
        }

        private void SaveCloseToolStripButton_Click(object sender, EventArgs e)
        {
            if (ValidateChildren() == false) return; // Focused control is not valid for this control !
            // A save that fails keeps the window, and its changes, open.
            if (!_workItem.Save()) return;
            // Added to History after every successful save from this button, whether or not the
            // item was new.
            History.Add(_workItem);
            Close();
        }

        private void WorkItemForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Asks only for a new item with changes pending, because Save & Close becomes enabled
            // on the first change. Any answer other than Yes cancels the close. Saved items close
            // without a prompt.
            if (_workItem.IsNew && saveCloseToolStripButton.Enabled)
            {
                e.Cancel = (MessageBox.Show("Do you want to close without saving?", "New " + _workItem.WIType.Name, MessageBoxButtons.YesNo) == DialogResult.Yes) == false;
            }
            else
                e.Cancel = false;
        }

        /// <summary>
        /// Handles both the Create &amp; New and the Save &amp; New buttons.
        /// </summary>
        private void SaveCreateToolStripButton_Click(object sender, EventArgs e)
        {
            if (ValidateChildren() == false) return; // Focused control is not valid for this control !
            // With recording off, later value changes stop marking fields as locked until the user
            // checks Record again.
            recordToolStripButton.Checked = false;
            // A save that fails keeps the item, and its changes, in the window.
            if (!_workItem.Save()) return;
            History.Add(_workItem);
            // Save locked field
            WorkItem oldWorkItem = _workItem;
            // The old item is kept so its locked values can be copied after AssignWorkItem swaps
            // in a fresh item of the same type.
            WorkItem newWorkItem = _workItem.WIType.NewWorkItem();
            AssignWorkItem(newWorkItem);
            // I the useer has selected one item we restore his value
            foreach (var item in _selectableList)
            {
                if (item.Selected == true)
                {
                    object value = oldWorkItem[item.Field];
                    // Null values are skipped, so a locked field that was empty keeps the new
                    // item's default. If Priority was 2 and locked, for example, the new item
                    // starts with Priority 2.
                    if (value != null)
                    {
                        _workItem[item.Field] = value;
                    }
                }
            }
            // Repeats, for these four buttons, the new-item layout that AssignWorkItem already
            // applied.
            createNewToolStripButton.Visible = true;
            createToolStripButton.Visible = true;
            saveCloseToolStripButton.Visible = false;
            saveNewToolStripButton.Visible = false;
        }


        private void FieldBindingSource_CurrentItemChanged(object sender, EventArgs e)
        {
            UpdateLockedFieldInfo();
        }

        private List<string> GetSelectedFieldList()
        {
            // Names come in list order, which is sorted by field name.
            return _selectableList.Where(field => field.Selected).Select(field => field.FieldName).ToList();
        }

        private void UpdateLockedFieldInfo()
        {
            List<string> fieldList = GetSelectedFieldList();
            // With nothing locked, the label shows "(none)" and Save as Model is disabled.
            // Otherwise the names are joined, for example "Area Path, Priority".
            if ((fieldList == null) || (fieldList.Count == 0))
            {
                lockedFieldToolStripStatusLabel.Text = "(none)";
                saveAsModel.Enabled = false;
            }
            else
            {
                lockedFieldToolStripStatusLabel.Text = string.Join(", ", fieldList.ToArray());
                saveAsModel.Enabled = true;
            }
        }

        private void ShowLockedFieldToolStripButton_CheckedChanged(object sender, EventArgs e)
        {
            // Widens or narrows the window by the side panel's width. Expanding a 167-pixel panel
            // leaves delta at 0 and then sets it to 167, so the window widens by 167. Collapsing
            // sets delta to -167 first and skips the second check, so the window narrows by 167.
            int delta = 0;
            if (!splitContainer.Panel1Collapsed)
                delta = -splitContainer.Panel1.Width;
            splitContainer.Panel1Collapsed = !showLockedFieldToolStripButton.Checked;
            recordToolStripButton.Visible = showLockedFieldToolStripButton.Checked;
            saveAsModel.Visible = showLockedFieldToolStripButton.Checked;
            if (!splitContainer.Panel1Collapsed)
                delta = splitContainer.Panel1.Width;
            this.Width = this.Width + delta;
        }

        private void HistoryToolStripButton_Click(object sender, EventArgs e)
        {
            // Opened modeless and owned by this window.
            WorkItemHistoryForm hf = new WorkItemHistoryForm(_workItem);
            hf.Show(this);
        }

        private void FieldDataGridView_MouseUp(object sender, MouseEventArgs e)
        {
            // Ending the edit on mouse-up commits a checkbox click to the bound item at once,
            // instead of when the cell loses focus.
            fieldDataGridView.EndEdit(); // dans le cas ou on a pas deplaé nous même la selection
        }

        private void SaveAsModel_Click(object sender, EventArgs e)
        {
            // Stops with a message when AllowCreateModel rejects the item for the current
            // application context.
            if (!WorkItemModel.AllowCreateModel(ValsatoApplication.Context, _workItem))
            {
                MessageBox.Show("The model cannot be created because the work item is not associated to a configured project");
                return;
            }
            // The dialog gets the project, the item and the locked field names, and the using
            // block disposes it once it closes.
            List<string> fieldList = GetSelectedFieldList();
            using (var form = new NewModelForm(_workItem.Project, _workItem, fieldList))
                form.ShowDialog();
        }

        private void WorkItemForm_SizeLocationChanged(object sender, EventArgs e)
        {
            // Runs on every resize and move and writes the window's state to the same preferences
            // object that UpdateTitle passes the window to.
            UserPreferences.Default.WindowsSetProperties(this);
        }
    }
}
