using System.ComponentModel;

namespace Valsato.UI.Core.HG
{
    /// <summary>
    /// Description of one HierarchicalGrid column, given by IHierarchicalGridDataSource.GetColumnInfoList.
    /// </summary>
    public class ColumnInfo
    {
        /// <summary>
        /// Gets or sets the name passed to IHierarchicalGridDataSourceItem.GetPropertyValue for the
        /// cells of this column.
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        /// Gets or sets the column header.
        /// </summary>
        public object Header { get; set; }

        /// <summary>
        /// Gets or sets the column width in device-independent pixels; 0 or less sizes the column
        /// to its content.
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Gets or sets the direction the rows are sorted by this column; null when they are not
        /// sorted by it. The grid shows it in the header; the data source delivers the rows sorted.
        /// </summary>
        public ListSortDirection? SortDirection { get; set; }

        /// <summary>
        /// Gets or sets the kind of the column; Normal unless set.
        /// </summary>
        public ColumnType Type { get; set; }
    }
}
