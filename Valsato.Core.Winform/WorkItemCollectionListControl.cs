/*
 * A WinForms user control that lists the work items of a collection source in a details-mode
 * ListView, with one column per field definition in the source's latest result. Assigning a
 * source, or a style that derives a source from it, subscribes to the source's Refreshing and
 * Refreshed events and asks it to refresh. When Refreshed delivers a result, the control
 * subscribes to every work item's events, rebuilds the columns and then refills the rows. Rows are
 * filtered through QueryVisibilityFilter, sorted by a single-field comparer that column clicks
 * change, and styled by font and an optional background painter. Value-changed and saved events
 * from work items update the matching row in place and are raised again to the control's own
 * subscribers.
 */
using Valsato.Core.Winform.CollectionStyle;
using Valsato.Core.Data;
using Valsato.TeamSystem;
using Valsato.TeamSystem.Collections;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Valsato.Core.Winform
{
    public class WorkItemCollectionListControl : UserControl
    {
        /// <summary>
        /// Owns the ImageList created in InitializeComponent, so disposing this container also
        /// releases the image list.
        /// </summary>
        private IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The image list is loaded from the resource stream, and its indexes 0, 1 and 2 are what
        /// UpdateHeaderImages uses: 0 for an unsorted column, 1 for ascending and 2 for descending.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkItemCollectionListControl));
            this.workItemListView = new System.Windows.Forms.ListView();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // workItemListView
            // 
            this.workItemListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.workItemListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.workItemListView.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.workItemListView.FullRowSelect = true;
            this.workItemListView.HideSelection = false;
            this.workItemListView.Location = new System.Drawing.Point(0, 0);
            this.workItemListView.Name = "workItemListView";
            this.workItemListView.Size = new System.Drawing.Size(540, 417);
            this.workItemListView.SmallImageList = this.imageList;
            this.workItemListView.TabIndex = 0;
            this.workItemListView.UseCompatibleStateImageBehavior = false;
            this.workItemListView.View = System.Windows.Forms.View.Details;
            this.workItemListView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.WorkItemListView_MouseDoubleClick);
            this.workItemListView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.WorkItemListView_MouseClick);
            this.workItemListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.WorkItemListView_ColumnClick);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "Empty.png");
            this.imageList.Images.SetKeyName(1, "Down.png");
            this.imageList.Images.SetKeyName(2, "Up.png");
            // 
            // WorkItemCollectionListControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.workItemListView);
            this.DoubleBuffered = true;
            this.Name = "WorkItemCollectionListControl";
            this.Size = new System.Drawing.Size(540, 417);
            this.ResumeLayout(false);

        }

        #region Private Variables

        private ListView workItemListView;
        private ImageList imageList;
        /// <summary>
        /// The active sort; null means rows keep the order of the collection. RefreshColumns sets
        /// it from the result's first sort field, and a column click creates or changes it.
        /// </summary>
        private WorkItemComparer _comparer;
        /// <summary>
        /// When set, AssignCollectionSource takes both the background painter and the source that
        /// is actually used from this style.
        /// </summary>
        private CollectionStyleBase _style;
        /// <summary>
        /// Initialized with the whole collection before each fill and then asked for a color per
        /// row; null leaves row colors unchanged.
        /// </summary>
        private IWorkItemListBackgroundPainter _backgroundPainter;

        private int _visibleWorkItemCount;

        /// <summary>
        /// The value last given by the caller, kept separately so AssignStyle can derive a new
        /// _source from it and the CollectionSource setter can compare against it.
        /// </summary>
        private WorkItemCollectionSource _originalSource;
        /// <summary>
        /// The source whose events are subscribed; it is the same object as _originalSource only
        /// when no style is set.
        /// </summary>
        private WorkItemCollectionSource _source;

        /// <summary>
        /// The last result from Refreshed, or null before the first one. It supplies the field
        /// list, the sort fields and the collection that every fill reads.
        /// </summary>
        private WorkItemCollectionResult _sourceResult;
        #endregion

        #region Private Attributes

        /// <summary>
        /// Raised once per RefreshData call. Every handler receives the same args object, so the
        /// last handler that sets Filter decides, and a null Filter shows every item.
        /// </summary>
        [Category(ComponantConstantData.PropertyCategory)]
        [Browsable(true)]
        [Description("Used to filter worktitem result")]
        public event EventHandler<QueryVisibilityFilterEventArgs> QueryVisibilityFilter;

        /// <summary>
        /// List of selected WorkItems inside the control
        /// </summary>
        [Browsable(false)]
        public List<WorkItem> SelectedWorkItems
        {
            get
            {
                // Built fresh on each call from the Tag of each selected row; rows whose Tag is
                // not a WorkItem are skipped.
                return workItemListView.SelectedItems.Cast<ListViewItem>()
                    .Select(listViewItem => new { listViewItem, wi = listViewItem.Tag as WorkItem })
                    .Where(e => e.wi != null)
                    .Select(e => e.wi)
                    .ToList();
            }
        }

        /// <summary>
        /// List of all WorkItems from the main Collection.
        /// </summary>
        public WorkItemCollection AllWorkItems
        {
            get
            {
                // Returns the unfiltered collection, including items that the visibility filter
                // hides. It needs a Refreshed event to have set _sourceResult first.
                return _sourceResult.Collection;
            }
        }
                
        /// <summary>
        /// The ContextMenuStrip
        /// </summary>
        public override ContextMenuStrip ContextMenuStrip
        {
            get
            {
                // Menus are attached to the inner ListView, which fills the control, so they open
                // when the rows are right-clicked.
                return workItemListView.ContextMenuStrip;
            }
            set
            {
                workItemListView.ContextMenuStrip = value;
            }
        }

        /// <summary>
        /// Gets or sets the Collection Source
        /// </summary>
        public WorkItemCollectionSource CollectionSource
        {
            get
            {
                return _source;
            }
            // Compared with _originalSource rather than _source, because with a style _source is a
            // derived object that would never equal the value passed in; assigning the same
            // instance again does not reload.
            set
            {
                // we only want to reload the source if we have somewhere changed the collection
                if (_originalSource != value)
                    AssignCollectionSource(value);
            }
        }

        /// <summary>
        /// used to assign many collection sources
        /// </summary>
        /// <param name="value">WorkItemCollectionSource or NULL</param>
        private void AssignCollectionSource(WorkItemCollectionSource value)
        {
            // Detach from the old source and its work items first, so its later events do not
            // rewrite this list.
            if (_source != null)
            {
                _source.Refreshing -= ProcessSourceRefreshing;
                _source.Refreshed -= ProcessSourceRefreshed;
                UnregisterWorkItemEvents();
            }

            _originalSource = value;

            if (_style == null)
            {
                _source = _originalSource;
            }
            else
            {
                // A style's painter replaces any painter given through SetBackgroundPainter;
                // without a style, the current painter is kept.
                _backgroundPainter = _style.GetBackgroundPainter();
                _source = _style.GetWorkItemCollectionSource(_originalSource);
            }

            if (_source != null)
            {
                _source.Refreshing += ProcessSourceRefreshing;
                _source.Refreshed += ProcessSourceRefreshed;
                // Loading happens in the Refreshing and Refreshed handlers that were just
                // attached, not here.
                _source.Refresh();
            }
            else
            {
                // With no source, RefreshColumns clears the headers and rebuilds them only if an
                // earlier result is still held, and RefreshData returns at once because _source is
                // null.
                RefreshColumns();
                RefreshData();
            }
        }

        /// <summary>
        /// Gets or sets the context menu displayed in the control
        /// </summary>
        public override ContextMenu ContextMenu
        {
            get
            {
                return workItemListView.ContextMenu;
            }
            set
            {
                workItemListView.ContextMenu = value;
            }
        }
                
        /// <summary>
        /// VisibleWorkItemCount property
        /// </summary>
        [Browsable(false)]
        public int VisibleWorkItemCount
        {
            get
            {
                return _visibleWorkItemCount;
            }
            private set
            {
                // Raises the event on every assignment, even if the count is unchanged;
                // RefreshData assigns it once per fill.
                _visibleWorkItemCount = value;
                if (VisibleWorkItemCountModified != null)
                    VisibleWorkItemCountModified(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Indicates to caller that the number of visible items present in the control
        /// has changed
        /// </summary>
        [Browsable(true)]
        public event EventHandler VisibleWorkItemCountModified;

        /// <summary>
        /// Constructor
        /// </summary>
        public WorkItemCollectionListControl()
        {
            // Must run before the subscription below, because it creates workItemListView.
            InitializeComponent();
            this._comparer = null;
            this._backgroundPainter = null;

            workItemListView.SelectedIndexChanged += WorkItemListView_SelectedIndexChanged;
        }

        public event EventHandler SelectedWorkItemChanged;

        private void WorkItemListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Raised again with the control as sender, so subscribers never see the inner
            // ListView.
            if (SelectedWorkItemChanged != null)
                SelectedWorkItemChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// calculte and refresh the columns
        /// </summary>
        private void RefreshColumns()
        {
            using (Graphics g = Graphics.FromHwnd(this.workItemListView.Handle))
            {
                Size size = TextRenderer.MeasureText("Fg", this.workItemListView.Font);
                // Headers and groups are cleared before the null check, so a missing result leaves
                // an empty header row.
                this.workItemListView.Columns.Clear();
                this.workItemListView.Groups.Clear();
                // Before the first refresh there are no fields to show.
                if (_sourceResult == null)
                    return;
                foreach (var fieldDefinition in this._sourceResult.FieldList)
                {
                    var columnHeader = new ColumnHeader();
                    columnHeader.Text = fieldDefinition.Name;
                    columnHeader.Name = fieldDefinition.ReferenceName;
                    columnHeader.Tag = fieldDefinition;

                    // If the result has no sort field, the first sortable field in field order is
                    // added as ascending; after that the count is nonzero, so only one field is
                    // added. For fields ID (not sortable), Title and State, Title becomes the
                    // default. This changes the result's own SortFieldList.
                    if (_sourceResult.SortFieldList.Count == 0 && fieldDefinition.CanSortBy)
                    {
                        _sourceResult.SortFieldList.Add(new WorkItemSortField(fieldDefinition, SortFieldEnum.Ascending));
                    }

                    // Title gets a fixed 350 pixels. Every other column gets its measured header
                    // text width plus 30, so a header measuring 40 pixels starts at 70.
                    if (fieldDefinition.Name == "Title")
                    {
                        columnHeader.Width = 350;
                    }
                    else
                    {
                        size = TextRenderer.MeasureText(fieldDefinition.Name, this.workItemListView.Font);
                        columnHeader.Width = size.Width + 30;
                    }

                    this.workItemListView.Columns.Add(columnHeader);
                }

                // Only the first sort field drives the comparer. This replaces any sort picked by
                // a column click, so each refresh from the source resets the sort.
                if (_sourceResult.SortFieldList.Count > 0)
                {
                    _comparer = new WorkItemComparer();
                    _comparer.Field = _sourceResult.SortFieldList[0];
                    _comparer.CompareAscending = _sourceResult.SortFieldList[0].SortType == SortFieldEnum.Ascending;
                }
                else
                {
                    _comparer = null;
                }

                UpdateHeaderImages();
            }
        }

        /// <summary>
        /// Refreshes the workItems data.
        /// </summary>
        public void RefreshData()
        {
            // Past this check _sourceResult is dereferenced, so a fill relies on a Refreshed event
            // having delivered a result.
            if (_source == null)
            {
                return;
            }

            System.Func<WorkItem, bool> filter = null;

            if (this.QueryVisibilityFilter != null)
            {
                var args = new QueryVisibilityFilterEventArgs();
                this.QueryVisibilityFilter(this, args);
                filter = args.Filter;
            }

            if (filter == null)
                filter = (wi) => true;

            List<WorkItem> list;

            var wis = _sourceResult.Collection;

            if (_backgroundPainter != null)
            {
                // The painter sees the whole collection, not just the rows that pass the filter.
                _backgroundPainter.Initialize(wis);
            }

            if (wis != null)
            {
                list = wis.Where((wi) => filter(wi)).ToList();
            }
            else
                list = new List<WorkItem>();

            // get the count of visible workitems
            VisibleWorkItemCount = list.Count();

            if (_comparer != null)
            {
                // List.Sort is not stable, so items that compare equal may change their relative
                // order between fills.
                list.Sort(_comparer);
            }

            // Redrawing is suspended until EndUpdate while all rows are removed and rebuilt.
            workItemListView.BeginUpdate();
            workItemListView.Items.Clear();
            foreach (WorkItem wi in list)
            {
                wi.Open(false);
                ListViewItem listViewItem = new ListViewItem();
                bool FirstSubItem = true;
                // The first field's value becomes the row text and the rest become sub-items in
                // field order, matching the column order; a null field value shows as an empty
                // string.
                foreach (WorkItemFieldDefinition fieldDefinition in this._sourceResult.FieldList)
                {
                    string text;

                    if (wi[fieldDefinition.Name] != null)
                        text = wi[fieldDefinition.Name].ToString();
                    else
                        text = string.Empty;


                    if (FirstSubItem)
                    {
                        listViewItem.Text = text;
                        FirstSubItem = false;
                    }
                    else
                    {
                        listViewItem.SubItems.Add(text);
                    }
                }
                // The Tag links the row to its work item; SelectedWorkItems,
                // GetListViewItemFromWorkItem and UpdateListViewItem all rely on it.
                listViewItem.Tag = wi;

                // The text was just filled in, so only the font and background are applied here.
                UpdateListViewItem(listViewItem, false);

                workItemListView.Items.Add(listViewItem);
            }

            if (workItemListView.Items.Count > 0)
            {
                // The first row is selected after every fill, so any earlier selection is lost.
                workItemListView.Items[0].Selected = true;
            }

            // Autosize all the columns
            foreach (ColumnHeader col in workItemListView.Columns)
            {
                // Columns can only grow. A 350-pixel Title column whose content needs 200 stays at
                // 350, and one whose content needs 500 becomes 500.
                var tempWidth = col.Width;
                col.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                if (tempWidth > col.Width)
                    col.Width = tempWidth;
            }

            workItemListView.EndUpdate();
        }

        /// <summary>
        /// Replaces the painter and refills at once; a later source or style assignment with a
        /// style set replaces it again.
        /// </summary>
        public void SetBackgroundPainter(IWorkItemListBackgroundPainter painter)
        {
            this._backgroundPainter = painter;
            RefreshData();
        }
        #endregion

        #region WorkItem Utilities

        /// <summary>
        /// Registers all WorkItem events.
        /// </summary>
        private void RegisterWorkItemEvents()
        {
            // Paired with UnregisterWorkItemEvents, which runs on Refreshing and when the source
            // changes, so handlers are not attached twice to the same item.
            foreach (WorkItem wi in _sourceResult.Collection)
            {
                wi.WorkItemReseted += ProcessWorkItemReseted;
                wi.WorkItemSaved += ProcessWorkItemSaved;
                wi.WorkItemUpdated += ProcessWorkItemUpdated;
                wi.WorkItemValueChanged += ProcessWorkItemValueChanged;
                wi.FieldConflictResolving += ProcessWorkItemConflictResolving;
            }
        }

        /// <summary>
        /// Unregisters all WorkItem events.
        /// </summary>
        private void UnregisterWorkItemEvents()
        {
            // Nothing is subscribed before the first result, for example on the first Refreshing
            // event.
            if (_sourceResult == null)
                return;

            foreach (WorkItem wi in _sourceResult.Collection)
            {
                wi.WorkItemReseted -= ProcessWorkItemReseted;
                wi.WorkItemSaved -= ProcessWorkItemSaved;
                wi.WorkItemUpdated -= ProcessWorkItemUpdated;
                wi.WorkItemValueChanged -= ProcessWorkItemValueChanged;
                wi.FieldConflictResolving -= ProcessWorkItemConflictResolving;
            }
        }

        /// <summary>
        /// Gets a ListViewItem from a WorkItem
        /// </summary>
        /// <param name="wi">WorkItem</param>
        /// <returns>ListViewItem or NULL</returns>
        private ListViewItem GetListViewItemFromWorkItem(WorkItem wi)
        {
            if (wi == null)
                return null;

            // Scans all rows and matches with WorkItem.Equals. It returns null when the item has
            // no row, for example when the filter hides it.
            return workItemListView.Items.Cast<ListViewItem>()
                .Select(item => new { item, wiInList = item.Tag as WorkItem })
                .Where((e) => wi.Equals(e.wiInList))
                .Select(e => e.item)
                .FirstOrDefault();
        }

        /// <summary>
        /// Updates the according ListViewItem for the WorkItems.
        /// </summary>
        /// <param name="item">ListViewItem</param>
        private void UpdateListViewItem(ListViewItem item, bool updateData)
        {
            // A null item comes from a work item that has no row, and is ignored.
            if (item == null)
                return;

            WorkItem wi = item.Tag as WorkItem;

            if (wi == null)
                return;
            if (updateData)
            {
                // Sub-item 0 is the row's own text, so the other fields start at index 1. For
                // fields ID, Title and State, ID goes to Text, Title to SubItems[1] and State to
                // SubItems[2]. This assumes the row was built from the same FieldList.
                bool FirstEntry = true;
                int index = 1;
                foreach (WorkItemFieldDefinition fieldDefinition in this._sourceResult.FieldList)
                {
                    string value;

                    if (wi[fieldDefinition.Name] != null)
                        value = wi[fieldDefinition.Name].ToString();
                    else
                        value = string.Empty;

                    if (FirstEntry)
                    {
                        if (item.Text != value)
                            item.Text = value;

                        FirstEntry = false;
                    }
                    else
                    {
                        if (item.SubItems[index].Text != value)
                            item.SubItems[index].Text = value;

                        ++index;
                    }
                }
            }

            Font font = null;

            // Invalid takes priority over modified, so an item that is both invalid and modified
            // is shown in italic.
            if (!wi.IsValid)
                font = new Font(this.Font, FontStyle.Italic);
            else if (wi.IsModified)
                font = new Font(this.Font, FontStyle.Bold);
            else
                font = new Font(this.Font, FontStyle.Regular);

            // Only the style is compared; a new font with the same style as the current one is
            // disposed rather than assigned.
            if (font.Style != item.Font.Style)
                item.Font = font;
            else
                font.Dispose();

            if (this._backgroundPainter != null)
            {
                var newBackground = _backgroundPainter.GetBackground(wi);

                // A painter that returns no color keeps the row's current background.
                if (newBackground.HasValue)
                {
                    if (newBackground.Value != item.BackColor)
                        item.BackColor = newBackground.Value;
                }
            }
        }
        #endregion

        #region WorkItem Field Conflict Solver
        /// <summary>
        /// Resolves field conflicts of a WorkItem by keeping all local values.
        /// </summary>
        /// <param name="sender">WorkItem Sender</param>
        /// <param name="e">Event Arguments</param>
        private void ProcessWorkItemConflictResolving(object sender, FieldConflictResolvingEventArg e)
        {
            // Each conflict on a listed work item is settled by keeping all local values, without
            // asking the user.
            e.KeepAllLocal();
        }
        #endregion

        #region Source Event Processing 
        /// <summary>
        /// Process the event that indicates that the Collection Source has
        /// finished refreshing.
        /// </summary>
        /// <param name="sender">CollectionSource</param>
        /// <param name="e">Event Arguments</param>
        private void ProcessSourceRefreshed(object sender, WorkItemCollectionSourceRefreshedEventArgs e)
        {
            // Must be stored before the calls below, which all read it. Columns are rebuilt before
            // data because RefreshColumns sets the comparer that RefreshData sorts by.
            _sourceResult = e.Result;

            RegisterWorkItemEvents();

            RefreshColumns();
            RefreshData();
            // Ends the wait cursor set in ProcessSourceRefreshing.
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Process the event which indicates that the Collection Source is refreshing.
        /// </summary>
        /// <param name="sender">CollectionSource</param>
        /// <param name="e">Event Arguments</param>
        private void ProcessSourceRefreshing(object sender, CancelEventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            // Runs while _sourceResult still holds the old items; once Refreshed replaces it,
            // those items can no longer be reached to unsubscribe them.
            UnregisterWorkItemEvents();
        }
        #endregion

        #region WorkItem Event Processing
        /// <summary>
        /// Process the event that indicates that the WorkItem's data
        /// has changed.
        /// </summary>
        /// <param name="sender">WorkItem Sender</param>
        /// <param name="args">WorkItemEventArgs</param>
        private void ProcessWorkItemValueChanged(object sender, WorkItemEventArgs args)
        {
            ListViewItem item = GetListViewItemFromWorkItem(args.WorkItem);

            // Only the row's text, font and color change; the row is not filtered or sorted again
            // until the next RefreshData.
            UpdateListViewItem(item, true);

            if (WorkItemValueChanged != null)
                WorkItemValueChanged(this, args);
        }

        /// <summary>
        /// Process the event that indicates that the WorkItem has been updated
        /// </summary>
        /// <param name="sender">WorkItem Sender</param>
        /// <param name="args">WorkItemEventArgs</param>
        private void ProcessWorkItemUpdated(object sender, WorkItemEventArgs args)
        {
        }

        /// <summary>
        /// Process the event that indicates that the WorkItem has been saved
        /// </summary>
        /// <param name="sender">WorkItem Sender</param>
        /// <param name="args">WorkItemEventArgs</param>
        private void ProcessWorkItemSaved(object sender, WorkItemEventArgs args)
        {
            ListViewItem item = GetListViewItemFromWorkItem(args.WorkItem);

            // Updates the row the same way as a value change, then raises WorkItemSaved to this
            // control's subscribers with the same arguments.
            UpdateListViewItem(item, true);

            if (WorkItemSaved != null)
                WorkItemSaved(this, args);
        }

        /// <summary>
        /// Process the event that indicates that the WorkItem has reset.
        /// </summary>
        /// <param name="sender">WorkItem Sender</param>
        /// <param name="args">WorkItemEventArgs</param>
        private void ProcessWorkItemReseted(object sender, WorkItemEventArgs args)
        {
        }

        /// <summary>
        /// this event will fire when a workitem has been saved.
        /// </summary>
        [Category("Workitem")]
        public event EventHandler<WorkItemEventArgs> WorkItemSaved;

        /// <summary>
        /// this event will fire when value has beeen modified.
        /// </summary>
        [Category("Workitem")]
        public event EventHandler<WorkItemEventArgs> WorkItemValueChanged;

        #endregion

        #region UI Events
        /// <summary>
        /// this method will update the sort images of the header columns
        /// </summary>
        private void UpdateHeaderImages()
        {
            foreach (ColumnHeader header in this.workItemListView.Columns)
            {
                var wid = header.Tag as WorkItemFieldDefinition;

                // A header that has no field definition, or whose field is not the comparer's
                // field, gets the blank image.
                if (wid == null || _comparer == null || !_comparer.Field.Equals(wid))
                {
                    header.ImageIndex = 0;
                    continue;
                }

                header.ImageIndex = ((_comparer.CompareAscending) ? 1 : 2);
            }
        }

        private void WorkItemListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (e.Column < 0)
            {
                return;
            }

            ColumnHeader header = this.workItemListView.Columns[e.Column];

            var wid = header.Tag as WorkItemFieldDefinition;

            if (wid == null)
                return;

            // The first click on a column sorts it ascending, a second click on the same column
            // switches to descending, and a click on another column sorts that column ascending.
            if (_comparer == null)
            {
                _comparer = new WorkItemComparer();
                _comparer.Field = wid;
                _comparer.CompareAscending = true;
            }
            else if (_comparer.Field == wid)
            {
                _comparer.CompareAscending = (!_comparer.CompareAscending);
            }
            else
            {
                _comparer.Field = wid;
                _comparer.CompareAscending = true;
            }

            // Rows are refilled first so the new order is shown, and the header images then mark
            // the sorted column.
            RefreshData();

            UpdateHeaderImages();
        }



        public void AssignStyle(CollectionStyleBase style)
        {
            if (_style != style)
            {
                _style = style;
                // Assigning the kept original source again rebuilds _source and the painter
                // through the new style; with a null style, _source becomes the original source
                // again.
                AssignCollectionSource(_originalSource);
            }
        }

        #endregion

        private void WorkItemListView_MouseClick(object sender, MouseEventArgs e)
        {
            // The ListView fills the whole control, so its mouse events are raised as the
            // control's own for outside subscribers.
            this.OnMouseClick(e);
        }

        private void WorkItemListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            this.OnMouseDoubleClick(e);
        }
    }
}
