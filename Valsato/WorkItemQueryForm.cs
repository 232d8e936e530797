/*
 * Shows the result of a work-item query as a read-only grid, with an editor below it for the
 * selected item, and keeps one window per query through a static list. The constructor builds one
 * table column per query field and loads each item into a dictionary keyed by id. Each entry holds
 * a state (how the item relates to the latest result) and a flag for unsaved local edits. Item
 * change events set that flag and refresh the row, and the save buttons clear it. When the query
 * reports an update, the handler compares the new result with the tracked items and rebuilds the
 * table. Each row's style is derived from the entry: a background colour per state, bold for
 * unsaved and italic for failing validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using Valsato.TeamSystem;
using WorkItemEventHandler = System.EventHandler<Valsato.TeamSystem.WorkItemEventArgs>;

namespace Valsato
{
    public partial class WorkItemQueryForm : Form
    {
        /// <summary>
        /// Registry of open windows: ShowQuery searches it by query equality so a query already on
        /// screen reuses its window, and form_FormClosed removes closed ones.
        /// </summary>
        private static List<WorkItemQueryForm> _openedForms = new List<WorkItemQueryForm>();

        /// <summary>
        /// Shared base styles; the three coloured ones copy the default and take their back colour
        /// from settings. GenerateStyleFromWorkItem clones them per row so font changes never touch
        /// these instances.
        /// </summary>
        private DataGridViewCellStyle _defaultStyle;
        private DataGridViewCellStyle _addedWIStyle;
        private DataGridViewCellStyle _removedWIStyle;
        private DataGridViewCellStyle _modifiedWIStyle;

        private WorkItemQuery _query;
        private DataTable _queryTable;
        /// <summary>
        /// Table column holding the work item id, used to map a grid row back to its dictionary
        /// entry: either the first query field named "id" in any case, or a generated hidden
        /// column.
        /// </summary>
        private DataColumn _idColumn;
        /// <summary>
        /// True when the hidden "ID" column was appended, so row loading must fill it separately
        /// because it is not among the query fields.
        /// </summary>
        private bool _generatedIdColumn;
        private string _title;
        /// <summary>
        /// Tracked items by id. A Removed item stays here, and so stays in the grid, until the next
        /// update, or longer while it has unsaved edits.
        /// </summary>
        private Dictionary<int, WorkItemStateInfo> _wiStateDictionary;
        /// <summary>
        /// Number of entries whose modified flag was set through workItemUpdated; Save All is
        /// enabled while it is above zero.
        /// </summary>
        private int _wiToSaveCount;

        /// <summary>
        /// State and the modified flag are independent: an item can be Added and also carry unsaved
        /// edits.
        /// </summary>
        private class WorkItemStateInfo
        {
            public WorkItem wi;
            public WIState state;
            public bool modified;
        }

        /// <summary>
        /// Default: in the result and unchanged; Added: new in the latest result; Removed: absent
        /// from it; Modified: Synchronize(true) returned true during the last update.
        /// </summary>
        private enum WIState { Default, Added, Removed, Modified }

        /// <summary>
        /// Registration happens only for a newly built window; an existing one is simply shown
        /// again.
        /// </summary>
        public static void ShowQuery(WorkItemQuery query)
        {
            var form = _openedForms.Find(item => (item._query.Equals(query)));
            if (form == null)
            {
                form = new WorkItemQueryForm(query);
                form.FormClosed += new FormClosedEventHandler(form_FormClosed);
                _openedForms.Add(form);
            }
            form.Show();
        }

        /// <summary>
        /// Dropping the closed window lets a later ShowQuery for the same query build a fresh one.
        /// </summary>
        private static void form_FormClosed(object sender, FormClosedEventArgs e)
        {
            var form = sender as WorkItemQueryForm;
            if (form != null)
            {
                _openedForms.Remove(form);
            }
        }

        /// <summary>
        /// Private, so windows are only created through ShowQuery.
        /// </summary>
        private WorkItemQueryForm(WorkItemQuery query)
        {
            InitializeComponent();
            _generatedIdColumn = false;

            _defaultStyle = new DataGridViewCellStyle();
            _defaultStyle.Font = SystemFonts.DefaultFont;

            _addedWIStyle = new DataGridViewCellStyle(_defaultStyle);
            _addedWIStyle.BackColor = Properties.Settings.Default.Query_WIAdded;

            _removedWIStyle = new DataGridViewCellStyle(_defaultStyle);
            _removedWIStyle.BackColor = Properties.Settings.Default.Query_WIRemoved;

            _modifiedWIStyle = new DataGridViewCellStyle(_defaultStyle);
            _modifiedWIStyle.BackColor = Properties.Settings.Default.Query_WIModified;

            _wiToSaveCount = 0;

            _query = query;
            _query.WorkItemQueryUpdated += new EventHandler<WorkItemQueryUpdatedEventArgs>(_query_WorkItemQueryUpdated);
            _idColumn = null;
            _queryTable = new DataTable();
            _wiStateDictionary = new Dictionary<int, WorkItemStateInfo>();

            workItemObjectUserControl.SyncOnOpen = false;

            Graphics g = Graphics.FromHwnd(dataGridView.Handle);
            TextRenderer.MeasureText("Fg", dataGridView.RowsDefaultCellStyle.Font);

            // Title has the form "<project name> - <query name>".
            _title = String.Format("{0} - {1}", _query.Project.Name, _query.Name);
            Text = _title;

            // Mise en place des colonnes
            try
            {
                _idColumn = null;
                // Each field gets a table column and a grid column with the same name;
                // DataPropertyName binds them.
                foreach (WorkItemFieldDefinition field in _query.Fields)
                {
                    Type colType = field.FieldType;
                    
                    DataColumn dataColumn = _queryTable.Columns.Add(field.Name);
                    if (field.Name.ToLower() == "id" && _idColumn == null)
                        _idColumn = dataColumn;
                    dataColumn.DataType = field.FieldType;
                    dataColumn.Caption = field.HelpText;
                    dataColumn.ReadOnly = false;
                    dataColumn.AllowDBNull = true;

                    DataGridViewTextBoxColumn dataGridColumn = new DataGridViewTextBoxColumn();
                    dataGridColumn.Name = field.Name;
                    dataGridColumn.HeaderText = field.Name;
                    dataGridColumn.DataPropertyName = field.Name;
                    dataGridColumn.ToolTipText = field.HelpText;
                    dataGridColumn.ValueType = field.FieldType;
                    dataGridColumn.DefaultCellStyle.WrapMode = DataGridViewTriState.False;
                    // Width is the header text width plus 14 pixels, e.g. a 30-pixel header gives
                    // 44 as both minimum and initial width.
                    Size s = TextRenderer.MeasureText(field.Name, dataGridColumn.HeaderCell.Style.Font);
                    dataGridColumn.MinimumWidth = s.Width + 14;
                    dataGridColumn.Width = s.Width + 14;
                    if (field.Name == "Title")
                        dataGridColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                    dataGridView.Columns.Add(dataGridColumn);
                }

                // Without an id field, rows could not be matched to items, so an int "ID" column
                // is appended after all query fields; the update handler relies on this order when
                // it adds values by position.
                if (_idColumn == null)
                {
                    // Add an invisible ID data colunm
                    DataColumn dataColumn = _queryTable.Columns.Add("ID");
                    _idColumn = dataColumn;
                    dataColumn.DataType = typeof(int);
                    dataColumn.Caption = "ID";
                    dataColumn.ReadOnly = false;
                    dataColumn.AllowDBNull = true;


                    DataGridViewTextBoxColumn dataGridColumn = new DataGridViewTextBoxColumn();
                    dataGridColumn.Name = "ID";
                    dataGridColumn.HeaderText = "ID";
                    dataGridColumn.Visible = false;
                    dataGridColumn.DataPropertyName = "ID";
                    dataGridColumn.ToolTipText = "ID";
                    dataGridColumn.ValueType = typeof(int);
                    dataGridColumn.DefaultCellStyle.WrapMode = DataGridViewTriState.False;
                    dataGridColumn.MinimumWidth = 5;
                    dataGridColumn.Width = 5;
                    dataGridView.Columns.Add(dataGridColumn);
                    _generatedIdColumn = true;
                }
            }
            finally
            {
                g.Dispose();
            }

	        // Each item starts in Default state with no unsaved edits. A duplicate id in the
	        // result makes Dictionary.Add throw.
	        foreach (WorkItem wi in _query.GetWorkItems())
	        {
                
                WorkItemStateInfo mc = new WorkItemStateInfo();
                mc.wi = wi;
                mc.modified = false;
                mc.state = WIState.Default;
                _wiStateDictionary.Add(wi.Id, mc);
                wi.PartialOpen();

                List<object> itemArray = new List<object>();
                var newRow = _queryTable.NewRow();
                foreach (WorkItemFieldDefinition field in _query.Fields)
                {
                    Object value = wi[field.Name];
                    // Null values are not written, leaving the cell DBNull, which the column
                    // allows.
                    if (value != null)
                        newRow[field.Name] = value;
                }
                if (_generatedIdColumn)
                {
                    newRow["ID"] = wi["ID"];
                }
                // These handlers are removed with equal delegates in the update handler and at
                // closing.
                wi.WorkItemSaved += new WorkItemEventHandler(workItem_WorkItemSaved);
                wi.WorkItemUpdated += new WorkItemEventHandler(workItem_WorkItemUpdated);
                wi.WorkItemValueChanged += new WorkItemEventHandler(workItem_WorkItemValueChanged);
                _queryTable.Rows.Add(newRow);
            }

            // BuildContextMenu returns null when no field qualifies, leaving the grid without a
            // context menu.
            dataGridView.DataSource = _queryTable;
            updateQueryCountLabel();

            RefreshAllWorkItemStyle();

            dataGridView.ContextMenuStrip = BuildContextMenu();
        }

        /// <summary>
        /// Counts table rows, which include Removed items still tracked.
        /// </summary>
        private void updateQueryCountLabel()
        {
            tsslQueryCount.Text = String.Format("{0} item(s)", _queryTable.Rows.Count);
        }

        /// <summary>
        /// Updates and value changes both go through workItemUpdated.
        /// </summary>
        private void workItem_WorkItemUpdated(object sender, WorkItemEventArgs args)
        {
            workItemUpdated(args.WorkItem.Id);
        }

        /// <summary>
        /// Adds a submenu for each non-computed string field with a non-empty list of allowed
        /// values; picking a value sets it on all selected rows.
        /// </summary>
        private ContextMenuStrip BuildContextMenu()
        {
            ContextMenuStrip result = new ContextMenuStrip();
            foreach (WorkItemFieldDefinition fieldDef in _query.Fields)
            {
                if (fieldDef.IsComputed || (fieldDef.FieldType != typeof(String)))
                    continue;

                List<String> values = fieldDef.GetAllowedValues<String>();
                if ((values == null) || (values.Count == 0))
                    continue;

                // Copied into locals inside the loop so each click handler captures its own field
                // and value.
                WorkItemFieldDefinition fieldParam = fieldDef;

                ToolStripMenuItem fieldMenu = new ToolStripMenuItem(fieldDef.Name);

                foreach (String value in values)
                {
                    ToolStripMenuItem valueMenu = new ToolStripMenuItem(value);
                    fieldMenu.DropDownItems.Add(valueMenu);
                    string valueParam = value;
                    
                    valueMenu.Click += delegate(object sender, EventArgs e)
                    {
                        SetValueForSelectedWorkItems(fieldParam, valueParam);
                    };
                }

                result.Items.Add(fieldMenu);
            }

            if (result.Items.Count == 0)
                return null;

            return result;
        }

        /// <summary>
        /// Rows without a bound DataRowView or with an untracked id are skipped. A setter exception
        /// is swallowed so one rejected item does not stop the rest.
        /// </summary>
        private void SetValueForSelectedWorkItems(WorkItemFieldDefinition fieldParam, string valueParam)
        {
            foreach (DataGridViewRow row in dataGridView.SelectedRows)
            {
                DataRowView dataRow = row.DataBoundItem as DataRowView;
                if (dataRow == null)
                    continue;
                int id = (int)dataRow.Row[_idColumn];
                WorkItemStateInfo wi = GetWorkItemInfoById(id);
                if (wi == null)
                    continue;

                try
                {
                    wi.wi[fieldParam.Name] = valueParam;
                }
                catch
                {
                }
            }
        }

       
        /// <summary>
        /// Clears the unsaved flag when the item reports a save, which may come from another window
        /// editing the same item, then refreshes the row and all styles.
        /// </summary>
        void workItem_WorkItemSaved(object sender, WorkItemEventArgs args)
        {
            WorkItemStateInfo info = GetWorkItemInfoById(args.WorkItem.Id);
            if (info == null)
                return;
            if (info.modified)
            {
                info.modified = false;
                updateWorkItemGridRow(info.wi.Id);
                this.RefreshAllWorkItemStyle();
            }
        }

        /// <summary>
        /// Example: tracked {1 Default, 2 Removed and not modified, 3 Added}, new result {1, 3, 4}.
        /// Item 1 stays Default, or becomes Modified if Synchronize(true) returns true. Item 2 is
        /// dropped and unsubscribed. Item 3 returns to Default and is then checked the same way.
        /// Item 4 is added as Added, and the table is rebuilt from the dictionary.
        /// </summary>
        void _query_WorkItemQueryUpdated(object sender, WorkItemQueryUpdatedEventArgs args)
        {
            // Snapshot of the entries, since the loop removes from the dictionary while iterating.
            List<WorkItemStateInfo> wiInfoList = new List<WorkItemStateInfo>(_wiStateDictionary.Values);
            List<WorkItem> wiList = new List<WorkItem>();
            // The query's new result. A tracked item of the last result (any state but Removed)
            // missing from it has been removed; an item of it not tracked yet has been inserted.
            WorkItem[] queryWiList = args.Query.GetWorkItems();

            foreach (WorkItemStateInfo wiInfo in wiInfoList)
            {
                if ((wiInfo.state != WIState.Removed) && !wiInfo.wi.IsIn(queryWiList))
                    wiInfo.state = WIState.Removed;
                else
                {
                    // A Removed item is dropped one update after it left the result, unless it has
                    // unsaved edits; if it reappears later, the loop below tracks it again as
                    // Added.
                    if (wiInfo.state == WIState.Removed)
                    {
                        if (!wiInfo.modified)
                        {
                            _wiStateDictionary.Remove(wiInfo.wi.Id);
                            wiInfo.wi.WorkItemSaved -= new WorkItemEventHandler(workItem_WorkItemSaved);
                            wiInfo.wi.WorkItemUpdated -= new WorkItemEventHandler(workItem_WorkItemUpdated);
                            wiInfo.wi.WorkItemValueChanged -= new WorkItemEventHandler(workItem_WorkItemValueChanged);
                        }
                    }
                    else if (wiInfo.state == WIState.Added)
                    {
                        wiInfo.state = WIState.Default;
                    }
                    else if (wiInfo.state == WIState.Modified)
                    {
                        wiInfo.state = WIState.Default;
                    }
                    // Only entries reset to Default are synchronized; Removed ones are not.
                    if ((wiInfo.state == WIState.Default) && (wiInfo.wi.Synchronize(true)))
                        wiInfo.state = WIState.Modified;
                }
                wiList.Add(wiInfo.wi);
            }

            // The filter runs lazily against the growing dictionary, so an id listed twice in the
            // result is added only once.
            foreach (WorkItem wiObj in queryWiList.Where(wi => !_wiStateDictionary.ContainsKey(wi.Id)))
            {
                WorkItemStateInfo wii = new WorkItemStateInfo();
                wii.wi = wiObj;
                wii.modified = false;
                wii.state = WIState.Added;
                wiObj.Open(false);
                wii.wi.WorkItemSaved += new WorkItemEventHandler(workItem_WorkItemSaved);
                wii.wi.WorkItemUpdated += new WorkItemEventHandler(workItem_WorkItemUpdated);
                wii.wi.WorkItemValueChanged += new WorkItemEventHandler(workItem_WorkItemValueChanged);
                // Ids already tracked were skipped above, so Add does not throw here.
                _wiStateDictionary.Add(wii.wi.Id, wii);
            }

            dataGridView.SuspendLayout();

            // Rows are rebuilt in dictionary order. Values are added by position: query fields
            // first, then the generated ID, matching the constructor's column order.
            _queryTable.Rows.Clear();
            foreach (WorkItemStateInfo wii in _wiStateDictionary.Values)
            {
                WorkItem wiObj = wii.wi;
                List<object> itemArray = new List<object>();

                foreach (WorkItemFieldDefinition field in _query.Fields)
                {
                   itemArray.Add(wiObj[field.Name]);
                }
                if (_generatedIdColumn)
                {
                    itemArray.Add(wiObj["ID"]);
                }

                _queryTable.Rows.Add(itemArray.ToArray());
            }

            dataGridView.DataSource = _queryTable;

            dataGridView.ResumeLayout();
            updateQueryCountLabel();

            RefreshAllWorkItemStyle();
        }

        void workItem_WorkItemValueChanged(object sender, WorkItemEventArgs args)
        {
            workItemUpdated(args.WorkItem.Id);
        }

        /// <summary>
        /// Returns null for an id that is not tracked.
        /// </summary>
        private WorkItemStateInfo GetWorkItemInfoById(int id)
        {
            WorkItemStateInfo wi = null;
            _wiStateDictionary.TryGetValue(id, out wi);
            return wi;
        }

        /// <summary>
        /// Shows the current row's item in the editor; rows without a tracked id change nothing.
        /// </summary>
        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            if (dataGridView.CurrentRow == null)
                return;
            if (_idColumn == null)
                return;

            DataRow dataRow = ((DataRowView)dataGridView.CurrentRow.DataBoundItem).Row;
            int id = (int)dataRow[_idColumn];

            WorkItemStateInfo info = GetWorkItemInfoById(id);
            if (info == null)
                return;

            workItemObjectUserControl.WorkItem = info.wi;
        }

        /// <summary>
        /// Scans the grid rows for the id, copies every field value from the item into the bound
        /// row (null becomes DBNull), then recomputes that row's style.
        /// </summary>
        private void updateWorkItemGridRow(int id)
        {
            WorkItemStateInfo info = GetWorkItemInfoById(id);
            if (info == null)
                return;

            DataRowView dataRow;

            foreach (DataGridViewRow gridRow in dataGridView.Rows)
            {
                dataRow = (gridRow.DataBoundItem as DataRowView);
                int val = (int)dataRow.Row[_idColumn];

                if (val == id)
                {
                    foreach (WorkItemFieldDefinition field in _query.Fields)
                    {
                        Object value = info.wi[field.Name];
                        dataRow.Row[field.Name] = value ?? DBNull.Value;
                    }
                    DataGridViewCellStyle currentRowCellStyle = this.GenerateStyleFromWorkItem(info);
                    gridRow.DefaultCellStyle = currentRowCellStyle;
                    break;
                }
            }
        }

        // Method called when a work item is updated
        private void workItemUpdated(int id)
        {
            // Only the first change after a save sets the flag and increments the counter; later
            // changes just refresh the row values at the end.
            WorkItemStateInfo info = GetWorkItemInfoById(id);
            if (info == null)
                return;
            if (!info.modified)
            {
                info.modified = true;
                _wiToSaveCount++;

                SaveAllWIToolStripButton.Enabled = true;

                if (dataGridView.CurrentRow != null)
                {
                    DataRow dataRow = ((DataRowView)dataGridView.CurrentRow.DataBoundItem).Row;
                    int dataRowId = (int)dataRow[_idColumn];
                    if (dataRowId == id)
                    {
                        // The style is cloned before bolding because a row's style object may be
                        // shared, such as _defaultStyle assigned after a save.
                        dataGridView.CurrentRow.DefaultCellStyle = dataGridView.CurrentRow.DefaultCellStyle.Clone();
                        SetFontBoldAttribute(dataGridView.CurrentRow.DefaultCellStyle);
                        saveCurrentWIToolStripButton.Enabled = true;
                    }
                }
                else
                {
                    RefreshAllWorkItemStyle();
                }
            }
            updateWorkItemGridRow(id);
        }

        /// <summary>
        /// new Font(font, style) replaces the whole style, so bold and italic never combine.
        /// </summary>
        private void SetFontBoldAttribute(DataGridViewCellStyle style)
        {
            Font oldFont;
            if (style.Font == null)
                oldFont = SystemFonts.DefaultFont;
            else
                oldFont = style.Font;
            style.Font = new Font(oldFont, FontStyle.Bold);
        }

        private void SetFontItalicAttribute(DataGridViewCellStyle style)
        {
            Font oldFont;
            if (style.Font == null)
                oldFont = SystemFonts.DefaultFont;
            else
                oldFont = style.Font;
            style.Font = new Font(oldFont, FontStyle.Italic);
        }

        /// <summary>
        /// Saves the item shown in the editor, only if it has unsaved edits and passes Validate. An
        /// exception from Save is swallowed, leaving the flag and counter unchanged.
        /// </summary>
        private void saveCurrentWIToolStripButton_Click(object sender, EventArgs e)
        {
            int id = workItemObjectUserControl.WorkItem.Id;
            WorkItemStateInfo info = this.GetWorkItemInfoById(id);
            if (info == null)
                return;

            if (info.modified && workItemObjectUserControl.WorkItem.Validate())
            {
                try
                {
                    if (workItemObjectUserControl.WorkItem.Save())
                    {
                        info.modified = false;
                        saveCurrentWIToolStripButton.Enabled = false;
                        _wiToSaveCount--;
                        if (_wiToSaveCount == 0)
                            this.SaveAllWIToolStripButton.Enabled = false;
                        dataGridView.CurrentRow.DefaultCellStyle = _defaultStyle;
                        updateWorkItemGridRow(info.wi.Id);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Recomputes each grid row's style from the entry matching its id.
        /// </summary>
        private void RefreshAllWorkItemStyle()
        {
            DataRowView dataRow;
            int id;
            WorkItemStateInfo info;

            foreach (DataGridViewRow gridRow in dataGridView.Rows)
            {
                dataRow = (gridRow.DataBoundItem as DataRowView);
                id = (int)dataRow.Row[_idColumn];
                info = this.GetWorkItemInfoById(id);
                if (info == null)
                    return;

                DataGridViewCellStyle currentRowCellStyle = this.GenerateStyleFromWorkItem(info);
                gridRow.DefaultCellStyle = currentRowCellStyle;
            }            
        }

        /// <summary>
        /// Clones the base style for the state, then adjusts the font. The italic font replaces the
        /// bold one, so an unsaved item that fails validation shows italic only.
        /// </summary>
        private DataGridViewCellStyle GenerateStyleFromWorkItem(WorkItemStateInfo info)
        {
            DataGridViewCellStyle result = null;

            switch (info.state)
            {
                case WIState.Default: result = _defaultStyle.Clone(); break;
                case WIState.Removed: result = _removedWIStyle.Clone(); break;
                case WIState.Added: result = _addedWIStyle.Clone(); break;
                case WIState.Modified: result = _modifiedWIStyle.Clone(); break;
            }

            if (info.modified)
            {
                SetFontBoldAttribute(result);
            }
            if (!info.wi.Validate())
            {
                SetFontItalicAttribute(result);
            }
            return result;
        }

        private void saveAllWI_Click(object sender, EventArgs e)
        {
            // A failure on one item is caught so that the others are still saved; an item that
            // was not saved stays modified and counted.
            foreach (WorkItemStateInfo info in _wiStateDictionary.Values)
            {
                if (info.modified && info.wi.Validate())
                {
                    try
                    {
                        if (info.wi.Save())
                        {
                            info.modified = false;
                            _wiToSaveCount--;
                            updateWorkItemGridRow(info.wi.Id);
                        }
                    }
                    catch { }
                }
            }
            // Example: three unsaved items, one failing Validate, leaves the counter at 1, so Save
            // All stays enabled.
            saveCurrentWIToolStripButton.Enabled = false;
            SaveAllWIToolStripButton.Enabled = _wiToSaveCount > 0;
            RefreshAllWorkItemStyle();
        }

        /// <summary>
        /// Opens the current row's tracked item in a separate work item window.
        /// </summary>
        private void dataGridView_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (dataGridView.CurrentRow == null)
                return;
            if (_idColumn == null)
                return;

            DataRow dataRow = ((DataRowView)dataGridView.CurrentRow.DataBoundItem).Row;
            int id = (int)dataRow[_idColumn];

            WorkItemStateInfo info = GetWorkItemInfoById(id);
            if (info == null)
                return;

            WorkItemForm.ShowWorkItem(info.wi, false);
        }

        /// <summary>
        /// The grid itself is rebuilt by _query_WorkItemQueryUpdated when the query raises its
        /// update event.
        /// </summary>
        private void refreshToolStripButton_Click(object sender, EventArgs e)
        {
            // Display hourglass cursor
            Cursor = Cursors.WaitCursor;

            // Refresh query data.
            _query.Synchronize();

            // Reset to default cursor
            Cursor = Cursors.Default;
            
        }

        /// <summary>
        /// Unsubscribes from every tracked item so that items outliving this window no longer call
        /// into it.
        /// </summary>
        private void WorkItemQueryForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            foreach (WorkItemStateInfo info in _wiStateDictionary.Values)
            {
                info.wi.WorkItemSaved -= new WorkItemEventHandler(workItem_WorkItemSaved);
                info.wi.WorkItemUpdated -= new WorkItemEventHandler(workItem_WorkItemUpdated);
                info.wi.WorkItemValueChanged -= new WorkItemEventHandler(workItem_WorkItemValueChanged);
            }
        }

        /// <summary>
        /// Sorting from a header click can reorder the bound rows, so styles are recomputed from
        /// each row's id.
        /// </summary>
        private void dataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            RefreshAllWorkItemStyle();
        }

        /// <summary>
        /// Keeps the window above others while the toggle button is checked.
        /// </summary>
        private void alwaysOnTopToolStripButton_CheckedChanged(object sender, EventArgs e)
        {
            TopMost = alwaysOnTopToolStripButton.Checked;
        }
    }
}
