/*
 * Shows a project's area or iteration nodes as a tree on the left, and on the right the work items
 * of a chosen query that sit on the selected node; users can sort, group and drag items onto a
 * node to reassign them. The constructor builds the tree and binds the query list. Picking a query
 * rebuilds the columns, the sort and group choices and the rows, while picking a node only
 * rebuilds the rows. Every row refresh needs both _currentQuery and _currentNode to be set, and
 * ends by reapplying grouping. One shared comparer drives all sorting, and a drop writes the
 * target node's Id into each dragged item, saves it and refreshes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Collections;

using Valsato.TeamSystem;
using Valsato.Lib;
using Valsato;
using Valsato.Core;

namespace Valsato
{
    public partial class NodeManagementForm : Form
    {
        /// <summary>
        /// Decides which node set fills the tree and which work item field is read for filtering
        /// and written on a drop.
        /// </summary>
        public enum NodeType
        {
            Area, Iteration
        };

        /// <summary>
        /// Group-by entry meaning no grouping; UpdateGroups compares the selected text to this
        /// value.
        /// </summary>
        private const string NoneGroup = "[none]";

        /// <summary>
        /// _currentQuery stays null until a query is selected and _currentNode until the tree has a
        /// node; while either is null the list is not filled.
        /// </summary>
        private NodeType _nodeType;
        private Project _project;
        private WorkItemQuery _currentQuery;
        private Node _currentNode;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NodeManagementForm(Project project, NodeType nodeType)
        {
            // Stored before InitializeComponent so the project and node type are already set by
            // the time any control event can run.
            _project = project; _nodeType = nodeType;
            InitializeComponent();

            // Created before any query is chosen, because RefreshGridColumnNames and the sort
            // handlers write to it; the list's sorter wraps this same instance, so changing its
            // Field or CompareAscending and calling listView.Sort reorders rows without replacing
            // the sorter.
            _comparer = new Valsato.Core.WorkItemComparer();
            listView.ListViewItemSorter = new WorkItemListViewItemComparer(_comparer);

            Node[] nodes;
            // Sets the title and picks the node set; any other enum value throws before the tree
            // is built.
            switch (nodeType)
            {
                case NodeType.Area: this.Text = "Area Manager"; nodes = _project.AreaNodes; break;
                case NodeType.Iteration: this.Text = "Iteration Manager"; nodes = _project.IterationNodes; break;
                default: throw new ArgumentException("nodeType is invalid");
            }
            BuildTree(nodes);

            this.queryToolStripComboBox.ComboBox.DisplayMember = "Name";
            // Bound after BuildTree, so if binding selects a query and raises
            // SelectedIndexChanged, _currentNode already points at the first root node.
            this.queryToolStripComboBox.ComboBox.DataSource = _project.Queries;
        }

        /// <summary>
        /// TreeViewNodeを作成する
        /// </summary>
        private TreeNode CreateTreeNodeObjectFromTFSNode(Node node)
        {
            // The Node kept in Tag is what AfterSelect and DragDrop read back with "as Node".
            return new TreeNode(node.Name) { Tag = node };
        }

        /// <summary>
        /// TreeView上のノードの展開状態によってアイコンを切り替える
        /// </summary>
        private void RefreshNodeStyle(TreeNode node)
        {
            // Nodes with children show minus when expanded and plus when collapsed; leaves show
            // the white bullet. The three casts index treeViewImageList.
            if (node.Nodes.Count > 0)
            {
                int imageIndex = node.IsExpanded ? (int)NodeActionIcon.Minus : (int)NodeActionIcon.Plus;
                node.ImageIndex = imageIndex;
                node.SelectedImageIndex = imageIndex;
            }
            else
            {
                int imageIndex = (int)NodeActionIcon.White;
                node.ImageIndex = imageIndex;
                node.SelectedImageIndex = imageIndex;
            }
        }

        /// <summary>
        /// TreeViewを再帰的に構築する
        /// </summary>
        private void BuildChildTreeNodes(TreeNode treeNode, ICollection<Node> nodes)
        {
            // Depth-first: children are built before the node is added, so RefreshNodeStyle sees
            // the final child count; a new node is not expanded, so any node with children starts
            // with the plus icon. Top-level nodes are not passed here and keep the tree's default
            // image index 0 until expanded or collapsed.
            foreach (var node in nodes)
            {
                var childNode = CreateTreeNodeObjectFromTFSNode(node);
                BuildChildTreeNodes(childNode, node.ChildNodes);
                treeNode.Nodes.Add(childNode);

                RefreshNodeStyle(childNode);
            }
        }

        /// <summary>
        /// TreeViewを作成する
        /// </summary>
        private void BuildTree(ICollection<Node> nodes)
        {
            nodeTreeView.Nodes.Clear();

            nodeTreeView.SuspendLayout();
            foreach (var node in nodes)
            {
                var treeNode = CreateTreeNodeObjectFromTFSNode(node);
                BuildChildTreeNodes(treeNode, node.ChildNodes);

                nodeTreeView.Nodes.Add(treeNode);
            }
            nodeTreeView.ResumeLayout();

            // _currentNode is also set directly here; on an empty node set it keeps its previous
            // value, which is null when called from the constructor.
            if (nodeTreeView.Nodes.Count > 0)
            {
                nodeTreeView.SelectedNode = nodeTreeView.Nodes[0];
                _currentNode = nodeTreeView.SelectedNode.Tag as Node;
            }
        }

        /// <summary>
        /// 指定されたWorkItemが現在のノードに所属しているかどうかを返す
        /// </summary>
        private bool IsWorkItemVisible(WorkItem wi)
        {
            // Matches only the exact node, not its descendants: the item's area or iteration
            // field, unboxed to int, must equal the node Id (field 42 and node Id 42 shows the
            // item). Any exception, such as a missing field or a non-int value, hides the item
            // instead of aborting the refresh.
            if (_currentQuery == null || _currentNode == null) return false;

            try
            {
                int nodeId = -1;
                switch (_nodeType)
                {
                    case NodeType.Area:
                        nodeId = (int)wi[_project.AreaField.Name];
                        break;
                    case NodeType.Iteration:
                        nodeId = (int)wi[_project.IterationField.Name];
                        break;
                }

                return nodeId == _currentNode.Id;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 現在のノードに所属しているWorkItemのみを表示する
        /// </summary>
        private void RefreshQueryList()
        {
            // Returns before clearing, so the list is left untouched when no query or node is
            // selected.
            if (_currentQuery == null || _currentNode == null) return;

            listView.Items.Clear();
            // Each matching item becomes one row: the first field goes to Text and the rest to
            // SubItems, in _currentQuery.Fields order, the same order RefreshGridColumnNames adds
            // columns, so cells line up with headers. Null values become empty strings.
            foreach (WorkItem wi in _currentQuery.GetWorkItems())
            {
                if (IsWorkItemVisible(wi))
                {
                    var item = new ListViewItem();
                    bool firstFlg = true;
                    foreach (WorkItemFieldDefinition fieldDef in _currentQuery.Fields)
                    {
                        string text = (wi[fieldDef.Name] != null) ? wi[fieldDef.Name].ToString() : string.Empty;
                        if (firstFlg)
                        {
                            item.Text = text;
                            firstFlg = false;
                        }
                        else
                        {
                            item.SubItems.Add(text);
                        }
                    }
                    // Drag, double-click and grouping all recover the work item from this Tag.
                    item.Tag = wi;

                    listView.Items.Add(item);
                }
            }

            // New rows carry no group, so grouping by the current group-by choice is applied
            // again.
            UpdateGroups();
        }

        /// <summary>
        /// ツリーが選択されたときはクエリリストを更新する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NodeTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            _currentNode = nodeTreeView.SelectedNode.Tag as Node;
            try
            {
                listView.SuspendLayout();
                listView.Items.Clear();
                RefreshQueryList();
            }
            finally
            {
                listView.ResumeLayout();
            }

            // Expanding raises AfterExpand, which updates the node's icon.
            e.Node.Expand();
        }

        /// <summary>
        /// クエリを変更したときはListに登録されているものを差し替える
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void QueryToolStripComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A null selection clears the list and returns; the finally block still resumes
            // layout.
            _currentQuery = queryToolStripComboBox.ComboBox.SelectedItem as WorkItemQuery;
            if (_currentQuery != null)
                Text = _project.Name + " :: " + _currentQuery.Name;

            try
            {
                listView.SuspendLayout();
                listView.Items.Clear();
                if (_currentQuery == null)
                {
                    return;
                }
                // Columns, sort and group choices are rebuilt before the rows so the new rows line
                // up with the new columns and the comparer already has its field.
                RefreshGridColumnNames();
                RefreshQueryList();
            }
            finally
            {
                listView.ResumeLayout();
            }
        }

        private void RefreshGridColumnNames()
        {
            using (Graphics g = Graphics.FromHwnd(listView.Handle))
            {
                Size cellSize = TextRenderer.MeasureText("Fg", listView.Font);

                listView.Columns.Clear();
                _currentQuery.GetWorkItems(); // dummy to make sure that fields are initialized.

                // The combo is reset to only [none] plus this query's fields; selecting [none]
                // raises its change events, which run UpdateGroups on a list the caller has
                // already cleared.
                groupByToolStripComboBox.ComboBox.Items.Clear();
                int noneIndex = groupByToolStripComboBox.ComboBox.Items.Add(NoneGroup);
                groupByToolStripComboBox.ComboBox.SelectedIndex = noneIndex;
                listView.Groups.Clear();

                orderByToolStripComboBox.ComboBox.DataSource = null;
                orderByToolStripComboBox.ComboBox.DisplayMember = "Name";
                // With an empty ValueMember, SelectedValue returns the bound
                // WorkItemFieldDefinition itself, which the order-by handler relies on.
                orderByToolStripComboBox.ComboBox.ValueMember = string.Empty;

                List<WorkItemFieldDefinition> sortableItems = new List<WorkItemFieldDefinition>();
                WorkItemFieldDefinition defaultSortItem = null;
                Boolean defaultSortOrder = false;

                // Only sortable fields reach the order-by list. The default sort field is the one
                // named by the query's first sort field, ascending when its SortType is Ascending;
                // if none matches, the default stays null and descending.
                foreach (WorkItemFieldDefinition fieldDef in _currentQuery.Fields)
                {
                    if (fieldDef.CanSortBy)
                    {
                        sortableItems.Add(fieldDef);

                        if(_currentQuery.SortFields.Length > 0 && _currentQuery.SortFields[0].Name == fieldDef.Name)
                        {
                            defaultSortItem = fieldDef;
                            defaultSortOrder = _currentQuery.SortFields[0].SortType == SortFieldEnum.Ascending;
                        }
                    }

                    Type type = fieldDef.FieldType;

                    ColumnHeader header = new ColumnHeader();
                    header.Text = fieldDef.Name;
                    header.Name = fieldDef.ReferenceName;

                    // Id and Title are matched by reference name and left out of the group-by
                    // choices, but still get columns.
                    if (header.Name != "System.Id" && header.Name != "System.Title")
                    {
                        groupByToolStripComboBox.ComboBox.Items.Add(fieldDef.Name);
                    }

                    // 最低でもヘッダー文字列の長さくらいはある
                    Size s = TextRenderer.MeasureText(fieldDef.Name, listView.Font);
                    // Width is the header text width plus 14 pixels of padding; the Title column,
                    // matched by display name, is fixed at 200.
                    header.Width = s.Width + 14;
                    if (fieldDef.Name == "Title")
                    {
                        header.Width = 200;
                    }

                    listView.Columns.Add(header);
                }

                // Binding and selecting can raise the order-by handler, so the comparer is set
                // explicitly afterwards to hold the query's default field and direction.
                orderByToolStripComboBox.ComboBox.DataSource = sortableItems;
                orderByToolStripComboBox.ComboBox.SelectedItem = defaultSortItem;
                _comparer.Field = defaultSortItem;
                _comparer.CompareAscending = defaultSortOrder;
                UpdateSortButton();
            } //child scope
        }

        /// <summary>
        /// ListViewが検知したDragを引き受ける
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // The list raises ItemDrag once, when the pointer leaves the system drag box with a
            // button pressed on a row.
            var wiList = new List<WorkItem>();
            // Gathers the work items of every selected row and starts a Move drag carrying the
            // List<WorkItem>, which the tree reads back by that exact type.
            foreach (ListViewItem item in listView.SelectedItems)
            {
                WorkItem wi = item.Tag as WorkItem;
                if (wi != null)
                    wiList.Add(wi);
            }

            listView.DoDragDrop(wiList, DragDropEffects.Move);
        }


        /// <summary>
        /// ListViewからDragしてきたものを引き受ける。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NodeTreeView_DragOver(object sender, DragEventArgs e)
        {
            // Data of any other type yields null from GetData and refuses the drop, as does a
            // point not over any node.
            var wiList = (List<WorkItem>)e.Data.GetData(typeof(List<WorkItem>));
            if(wiList == null || wiList.Count == 0)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            var targetPoint = nodeTreeView.PointToClient(new Point(e.X, e.Y));
            var targetNode = nodeTreeView.GetNodeAt(targetPoint);
            if(targetNode == null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            // Hovering over a collapsed node expands it so that its children become drop targets.
            if(!targetNode.IsExpanded)
            {
                targetNode.Expand();
            }

            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// アイテムのドロップを処理する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NodeTreeView_DragDrop(object sender, DragEventArgs e)
        {
            // Data and target are checked again because the drop can land anywhere the drag was
            // accepted.
            var wiList = (List<WorkItem>)e.Data.GetData(typeof(List<WorkItem>));
            if(wiList == null || wiList.Count == 0)
            {
                return;
            }

            var targetPoint = nodeTreeView.PointToClient(new Point(e.X, e.Y));
            var targetNode = nodeTreeView.GetNodeAt(targetPoint);
            if(targetNode == null)
            {
                return;
            }

            var node = targetNode.Tag as Node;
            if(node == null)
            {
                return;
            }


            // One confirmation covers all dragged items together.
            DialogResult result =
                MessageBox.Show(string.Format("Move the selected work item to '{0}'?", targetNode.Text),
                                "Move confirmation",
                                MessageBoxButtons.YesNo);

            if (result != DialogResult.Yes)
            {
                return;
            }


            WorkItemFieldDefinition fieldDef;

            // The same field IsWorkItemVisible reads, so a moved item stops matching its old node.
            switch (_nodeType)
            {
                case NodeType.Area:
                    fieldDef = _project.AreaField;
                    break;
                case NodeType.Iteration:
                    fieldDef = _project.IterationField;
                    break;
                default:
                    return;
            }

            foreach (WorkItem wi in wiList)
            {
                // Each item is set and saved on its own. A failure on one is reported and the
                // rest still proceed.
                string error = null;
                try
                {
                    // If Save returns false, Validate supplies the error text for the message; an
                    // exception's message is used the same way.
                    wi[fieldDef.Name] = node.Id;
                    if (!wi.Save())
                        wi.Validate(out error);
                }
                catch (Exception exc)
                {
                    error = exc.Message;
                }
                if (error != null)
                    MessageBox.Show(string.Format("Work item {0} was not moved: {1}", wi.Id, error), "Move", MessageBoxButtons.OK);
            }

            // Reloads rows so items moved away from the current node drop out of the list.
            RefreshQueryList();
        }

        /// <summary>
        /// ツリー更新時はノードのステータスも更新
        /// </summary>
        private void NodeTreeView_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            // Wired to both AfterCollapse and AfterExpand, so the icon follows every state change.
            RefreshNodeStyle(e.Node);
        }

        #region リスト ソート関係
        /// <summary>
        /// Shared by the list's sorter and the sort controls; Field picks the compared field and
        /// CompareAscending the direction.
        /// </summary>
        WorkItemComparer _comparer;

        /// <summary>
        /// Builds one group per distinct value of the chosen field, in key order from the
        /// SortedDictionary: items with State Active, Closed, Active give groups "Active" and
        /// "Closed". Returning for [none] inside the try still resumes layout.
        /// </summary>
        private void UpdateGroups()
        {
            listView.SuspendLayout();
            try
            {
                listView.Groups.Clear();

                // The combo holds display names, the same names RefreshQueryList uses to index
                // work item fields.
                string fieldName = groupByToolStripComboBox.SelectedItem as String;
                if (fieldName == NoneGroup) return;

                var groupMap = new SortedDictionary<String, ListViewGroup>();

                foreach (ListViewItem item in listView.Items)
                {
                    WorkItem wi = item.Tag as WorkItem;

                    ListViewGroup group = null;

                    // An empty field groups under an empty header.
                    String fieldValue = Convert.ToString(wi[fieldName]);
                    groupMap.TryGetValue(fieldValue, out group);

                    if (group == null)
                    {
                        group = new ListViewGroup();
                        group.Header = fieldValue;
                        group.HeaderAlignment = HorizontalAlignment.Left;
                        groupMap.Add(fieldValue, group);
                    }

                    listView.Groups.Add(group);
                    item.Group = group;
                }
            }
            finally
            {
                listView.ResumeLayout();
            }
        }

        /// <summary>
        /// Wired to both SelectedIndexChanged and TextChanged, so a single change can regroup
        /// twice.
        /// </summary>
        private void GroupByToolStripComboBox_TextChanged(object sender, EventArgs e)
        {
            UpdateGroups();
        }

        private void OrderByToolStripComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedValue is the whole field definition because ValueMember is empty.
            _comparer.Field = orderByToolStripComboBox.ComboBox.SelectedValue as WorkItemFieldDefinition;

            UpdateSort();
        }

        /// <summary>
        /// Sorts through ListViewItemSorter, which wraps _comparer.
        /// </summary>
        private void UpdateSort()
        {
            listView.Sort();
        }

        private void SortOrderButton_Click(object sender, EventArgs e)
        {
            // Flips direction, updates the button image to match, then sorts again.
            _comparer.CompareAscending = !_comparer.CompareAscending;
            UpdateSortButton();
            UpdateSort();
        }

        private void UpdateSortButton()
        {
            // Ascending shows SortHS, descending SortUpHS.
            sortOrderButton.Image = _comparer.CompareAscending ? GlobalRessources.SortHS : GlobalRessources.SortUpHS;
        }

        private void ListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Guards against a click that reports no column.
            if (e.Column == -1) return;

            // Column Name holds the field's reference name, set in RefreshGridColumnNames.
            string fieldName = listView.Columns[e.Column].Name;

            var currentSortField = orderByToolStripComboBox.ComboBox.SelectedItem as WorkItemFieldDefinition;

            // Clicking the current sort column flips direction; any other column sorts ascending
            // by its field and moves the order-by selection to match.
            if (currentSortField != null && currentSortField.ReferenceName == fieldName)
            {
                _comparer.CompareAscending = !_comparer.CompareAscending;
                UpdateSortButton();
                UpdateSort();
            }
            else
            {
                foreach (WorkItemFieldDefinition fieldDef in _currentQuery.Fields)
                {
                    if (fieldDef.ReferenceName == fieldName)
                    {
                        _comparer.Field = fieldDef;
                        _comparer.CompareAscending = true;
                        orderByToolStripComboBox.ComboBox.SelectedItem = fieldDef;
                        UpdateSortButton();
                        UpdateSort();
                        break;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Opens every selected row's work item, one ShowWorkItem call per row.
        /// </summary>
        private void ListView_DoubleClick(object sender, EventArgs e)
        {
            foreach (ListViewItem item in listView.SelectedItems)
            {
                WorkItem wi = item.Tag as WorkItem;

                if (wi != null)
                {
                    WorkItemForm.ShowWorkItem(wi, true);
                }
            }
        }
    }
}
