using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Valsato.UI.Core.HG
{
    /// <summary>
    /// One visible line of a HierarchicalGrid: a data source item at a depth, with its cell values
    /// and its open/closed state. The grid's ListView binds to it.
    /// </summary>
    internal class HierarchicalGridRow : INotifyPropertyChanged
    {
        /// <summary>
        /// Indentation per level, in device-independent pixels.
        /// </summary>
        private const double IndentPerLevel = 16;

        private HierarchicalGrid _grid;
        private IList<ColumnInfo> _columns;
        private object[] _values;
        private bool _isExpanded;

        /// <summary>
        /// Initializes a new instance of the HierarchicalGridRow class and reads its cell values.
        /// </summary>
        /// <param name="grid">Grid that opens and closes the row.</param>
        /// <param name="item">Data source item shown by the row.</param>
        /// <param name="level">Depth: 0 for a top-level row.</param>
        /// <param name="columns">Columns of the grid.</param>
        /// <param name="canExpand">Whether the depth allows opening the row, if it has sub-rows.</param>
        public HierarchicalGridRow(HierarchicalGrid grid, IHierarchicalGridDataSourceItem item, int level, IList<ColumnInfo> columns, bool canExpand)
        {
            _grid = grid;
            Item = item;
            Level = level;
            _columns = columns;
            CanExpand = canExpand && item.HasSubItems;
            ReadValues();
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the data source item shown by the row.
        /// </summary>
        public IHierarchicalGridDataSourceItem Item { get; private set; }

        /// <summary>
        /// Gets the depth: 0 for a top-level row.
        /// </summary>
        public int Level { get; private set; }

        /// <summary>
        /// Gets the sub-rows, null until the row is first opened.
        /// </summary>
        public List<HierarchicalGridRow> Children { get; set; }

        /// <summary>
        /// Gets whether the row shows an expander.
        /// </summary>
        public bool CanExpand { get; private set; }

        /// <summary>
        /// Gets the width of the indentation in the hierarchical column.
        /// </summary>
        public double Indent
        {
            get { return Level * IndentPerLevel; }
        }

        /// <summary>
        /// Gets the visibility of the expander; Hidden (not Collapsed) keeps the text of the rows
        /// without one aligned.
        /// </summary>
        public Visibility ExpanderVisibility
        {
            get { return CanExpand ? Visibility.Visible : Visibility.Hidden; }
        }

        /// <summary>
        /// Gets the text of the expander.
        /// </summary>
        public string ExpanderText
        {
            get { return _isExpanded ? "-" : "+"; }
        }

        /// <summary>
        /// Gets or sets whether the sub-rows are shown; the grid inserts or removes them.
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded == value || (value && !CanExpand))
                    return;
                _isExpanded = value;
                _grid.OnRowExpandedChanged(this);
                OnPropertyChanged("IsExpanded");
                OnPropertyChanged("ExpanderText");
            }
        }

        /// <summary>
        /// Gets the cell values, one per column in column order; a binding path is "Values[i]".
        /// </summary>
        public object[] Values
        {
            get { return _values; }
        }

        /// <summary>
        /// Gets whether the item's data is modified and not saved.
        /// </summary>
        public bool IsModified
        {
            get { return Item.DataModified; }
        }

        /// <summary>
        /// Reads the cell values again and tells the bindings.
        /// </summary>
        public void Refresh()
        {
            ReadValues();
            OnPropertyChanged("Values");
            OnPropertyChanged("IsModified");
        }

        private void ReadValues()
        {
            object[] values = new object[_columns.Count];
            for (int i = 0; i < _columns.Count; i++)
            {
                values[i] = Item.GetPropertyValue(_columns[i].PropertyName);
            }
            _values = values;
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
