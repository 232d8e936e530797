using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Valsato.UI.Core.Collections;

namespace Valsato.UI.Core.HG
{
    /// <summary>
    /// Tree grid: a ListView with a GridView whose columns come from the data source's
    /// GetColumnInfoList and whose rows are its GetItems; a row with sub-items shows an expander in
    /// the hierarchical column, and opening it inserts the rows of GetSubItems below it, indented.
    /// Several rows can be selected; modified rows are shown in bold.
    /// </summary>
    public class HierarchicalGrid : UserControl
    {
        private ListView _listView;
        private GridView _gridView;

        /// <summary>
        /// The visible rows, in display order: the ListView's items.
        /// </summary>
        private ObservableCollection<HierarchicalGridRow> _rows;

        /// <summary>
        /// Every row made since the last reload, visible or inside a closed row; their items are
        /// released on the next reload.
        /// </summary>
        private List<HierarchicalGridRow> _allRows;

        private IHierarchicalGridDataSource _dataSource;
        private IList<ColumnInfo> _columns;
        private int _maxDepth;

        /// <summary>
        /// Initializes a new instance of the HierarchicalGrid class, empty until a data source is set.
        /// </summary>
        public HierarchicalGrid()
        {
            _rows = new ObservableCollection<HierarchicalGridRow>();
            _allRows = new List<HierarchicalGridRow>();
            _columns = new List<ColumnInfo>();

            _gridView = new GridView();
            _listView = new ListView();
            _listView.View = _gridView;
            _listView.SelectionMode = SelectionMode.Extended;
            _listView.ItemContainerStyle = CreateRowStyle();
            _listView.ItemsSource = _rows;
            _listView.SelectionChanged += new SelectionChangedEventHandler(_listView_SelectionChanged);

            Content = _listView;
        }

        #region Events

        /// <summary>
        /// Occurs when the selected rows change.
        /// </summary>
        public event EventHandler SelectedItemChanged;

        /// <summary>
        /// Occurs when a row is double-clicked (not its expander). It hides Control.MouseDoubleClick,
        /// which fires for any double click inside the control.
        /// </summary>
        public new event EventHandler MouseDoubleClick;

        /// <summary>
        /// Raises the event SelectedItemChanged.
        /// </summary>
        protected virtual void OnSelectedItemChanged()
        {
            if (SelectedItemChanged != null)
            {
                SelectedItemChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the event MouseDoubleClick.
        /// </summary>
        protected virtual void OnMouseDoubleClick()
        {
            if (MouseDoubleClick != null)
            {
                MouseDoubleClick(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the data source; setting it reloads the grid, null empties it.
        /// </summary>
        public IHierarchicalGridDataSource HierarchicalGridDataSource
        {
            get { return _dataSource; }
            set
            {
                if (_dataSource == value)
                    return;

                if (_dataSource != null)
                {
                    _dataSource.DataUpdated -= new EventHandler(_dataSource_DataUpdated);
                }

                _dataSource = value;

                if (_dataSource != null)
                {
                    _dataSource.DataUpdated += new EventHandler(_dataSource_DataUpdated);
                }

                Reload();
            }
        }

        /// <summary>
        /// Gets the data source item of the first selected row; null when nothing is selected.
        /// </summary>
        public object CurrentSelectedItem
        {
            get
            {
                HierarchicalGridRow row = _listView.SelectedItem as HierarchicalGridRow;
                if (row == null)
                {
                    return null;
                }
                return row.Item;
            }
        }

        /// <summary>
        /// Gets the data source items of the selected rows, in selection order; null when nothing
        /// is selected.
        /// </summary>
        public IEnumerable SelectedItems
        {
            get
            {
                if (_listView.SelectedItems.Count == 0)
                {
                    return null;
                }
                return _listView.SelectedItems.Cast<HierarchicalGridRow>().Select(r => r.Item).ToList();
            }
        }

        #endregion

        #region Loading

        /// <summary>
        /// Drops every row, then reads columns and top-level rows from the data source again.
        /// </summary>
        private void Reload()
        {
            ClearRows();

            _columns = null;
            _maxDepth = 0;
            if (_dataSource != null)
            {
                _columns = _dataSource.GetColumnInfoList();
                _maxDepth = _dataSource.MaxDepth;
            }
            if (_columns == null)
            {
                _columns = new List<ColumnInfo>();
            }

            BuildColumns();

            if (_dataSource != null)
            {
                IList<IHierarchicalGridDataSourceItem> items = _dataSource.GetItems();
                if (items != null)
                {
                    foreach (IHierarchicalGridDataSourceItem item in items)
                    {
                        _rows.Add(CreateRow(item, 0));
                    }
                }
            }
        }

        /// <summary>
        /// Empties the grid (the ListView then reports the lost selection) and releases the items
        /// of every row: unhooks DataChanged and disposes an IDisposable item.
        /// </summary>
        private void ClearRows()
        {
            _rows.Clear();

            foreach (HierarchicalGridRow row in _allRows)
            {
                row.Item.DataChanged -= new EventHandler(Item_DataChanged);
                IDisposable disposable = row.Item as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            _allRows.Clear();
        }

        private HierarchicalGridRow CreateRow(IHierarchicalGridDataSourceItem item, int level)
        {
            HierarchicalGridRow row = new HierarchicalGridRow(this, item, level, _columns, level < _maxDepth);
            item.DataChanged += new EventHandler(Item_DataChanged);
            _allRows.Add(row);
            return row;
        }

        /// <summary>
        /// One GridViewColumn per ColumnInfo. The first Hierarchical column (else the first column)
        /// carries indentation and expander; sorted columns show an arrow in the header.
        /// </summary>
        private void BuildColumns()
        {
            _gridView.Columns.Clear();

            int hierarchicalIndex = 0;
            for (int i = 0; i < _columns.Count; i++)
            {
                if (_columns[i].Type == ColumnType.Hierarchical)
                {
                    hierarchicalIndex = i;
                    break;
                }
            }

            for (int i = 0; i < _columns.Count; i++)
            {
                ColumnInfo info = _columns[i];
                GridViewColumn column = new GridViewColumn();
                column.Header = GetHeader(info);
                column.Width = info.Width > 0 ? info.Width : double.NaN;

                string valuePath = "Values[" + i + "]";
                if (i == hierarchicalIndex)
                {
                    column.CellTemplate = CreateHierarchicalCellTemplate(valuePath);
                }
                else
                {
                    column.DisplayMemberBinding = new Binding(valuePath);
                }

                _gridView.Columns.Add(column);
            }
        }

        private static object GetHeader(ColumnInfo info)
        {
            if (!info.SortDirection.HasValue)
            {
                return info.Header;
            }

            if (info.SortDirection.Value == ListSortDirection.Ascending)
            {
                return Convert.ToString(info.Header) + " \u25B2";
            }
            return Convert.ToString(info.Header) + " \u25BC";
        }

        /// <summary>
        /// Cell of the hierarchical column: indentation by level, expander bound to IsExpanded,
        /// then the value.
        /// </summary>
        private static DataTemplate CreateHierarchicalCellTemplate(string valuePath)
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);

            FrameworkElementFactory indent = new FrameworkElementFactory(typeof(Border));
            indent.SetBinding(FrameworkElement.WidthProperty, new Binding("Indent"));
            panel.AppendChild(indent);

            FrameworkElementFactory expander = new FrameworkElementFactory(typeof(ToggleButton));
            Binding expandedBinding = new Binding("IsExpanded");
            expandedBinding.Mode = BindingMode.TwoWay;
            expander.SetBinding(ToggleButton.IsCheckedProperty, expandedBinding);
            expander.SetBinding(UIElement.VisibilityProperty, new Binding("ExpanderVisibility"));
            expander.SetBinding(ContentControl.ContentProperty, new Binding("ExpanderText"));
            expander.SetValue(FrameworkElement.WidthProperty, 16.0);
            expander.SetValue(FrameworkElement.HeightProperty, 16.0);
            expander.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 4, 0));
            expander.SetValue(Control.PaddingProperty, new Thickness(0));
            expander.SetValue(UIElement.FocusableProperty, false);
            panel.AppendChild(expander);

            FrameworkElementFactory text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding(valuePath));
            panel.AppendChild(text);

            DataTemplate template = new DataTemplate();
            template.VisualTree = panel;
            return template;
        }

        /// <summary>
        /// Rows of modified items in bold; double clicks on a row reported as MouseDoubleClick.
        /// </summary>
        private Style CreateRowStyle()
        {
            Style style = new Style(typeof(ListViewItem));
            style.Setters.Add(new EventSetter(Control.MouseDoubleClickEvent, new MouseButtonEventHandler(Row_MouseDoubleClick)));

            DataTrigger modifiedTrigger = new DataTrigger();
            modifiedTrigger.Binding = new Binding("IsModified");
            modifiedTrigger.Value = true;
            modifiedTrigger.Setters.Add(new Setter(Control.FontWeightProperty, FontWeights.Bold));
            style.Triggers.Add(modifiedTrigger);

            return style;
        }

        #endregion

        #region Expanding

        /// <summary>
        /// Called by a visible row whose IsExpanded changed: opening reads the sub-items once and
        /// inserts them (with the open parts below them) after the row; closing removes every
        /// deeper row that follows it.
        /// </summary>
        internal void OnRowExpandedChanged(HierarchicalGridRow row)
        {
            int index = _rows.IndexOf(row);
            if (index < 0)
            {
                return;
            }

            if (row.IsExpanded)
            {
                if (row.Children == null)
                {
                    row.Children = new List<HierarchicalGridRow>();
                    IList<IHierarchicalGridDataSourceItem> subItems = row.Item.GetSubItems();
                    if (subItems != null)
                    {
                        foreach (IHierarchicalGridDataSourceItem subItem in subItems)
                        {
                            row.Children.Add(CreateRow(subItem, row.Level + 1));
                        }
                    }
                }

                List<HierarchicalGridRow> visibleRows = new List<HierarchicalGridRow>();
                AddVisibleDescendants(row, visibleRows);
                _rows.InsertItems(index + 1, visibleRows);
            }
            else
            {
                int count = 0;
                while (index + 1 + count < _rows.Count && _rows[index + 1 + count].Level > row.Level)
                {
                    count++;
                }
                _rows.RemoveItems(index + 1, count);
            }
        }

        private static void AddVisibleDescendants(HierarchicalGridRow row, List<HierarchicalGridRow> result)
        {
            foreach (HierarchicalGridRow child in row.Children)
            {
                result.Add(child);
                if (child.IsExpanded)
                {
                    AddVisibleDescendants(child, result);
                }
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// The data source may report from a worker thread: the reload runs on the UI thread.
        /// A report from a data source that has since been replaced is ignored.
        /// </summary>
        private void _dataSource_DataUpdated(object sender, EventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => ReloadFor(sender)));
                return;
            }
            ReloadFor(sender);
        }

        private void ReloadFor(object dataSource)
        {
            if (dataSource == _dataSource)
            {
                Reload();
            }
        }

        /// <summary>
        /// Re-reads the values of the rows showing the item, on the UI thread; rows dropped since
        /// are left alone.
        /// </summary>
        private void Item_DataChanged(object sender, EventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => RefreshRowsOf(sender)));
                return;
            }
            RefreshRowsOf(sender);
        }

        private void RefreshRowsOf(object item)
        {
            foreach (HierarchicalGridRow row in _allRows.Where(r => r.Item == item).ToList())
            {
                row.Refresh();
            }
        }

        private void _listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnSelectedItemChanged();
        }

        /// <summary>
        /// A double click with the left button on a row, outside its expander.
        /// </summary>
        private void Row_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            DependencyObject source = e.OriginalSource as DependencyObject;
            while (source is Visual && source != sender)
            {
                if (source is ToggleButton)
                {
                    return;
                }
                source = VisualTreeHelper.GetParent(source);
            }

            OnMouseDoubleClick();
        }

        #endregion
    }
}
