using System;
using System.Collections.Generic;

namespace Valsato.UI.Core.HG
{
    /// <summary>
    /// What a HierarchicalGrid shows: its columns and its top-level rows.
    /// </summary>
    public interface IHierarchicalGridDataSource
    {
        /// <summary>
        /// Occurs when columns or rows have changed; the grid then reads them again. May be raised
        /// on any thread.
        /// </summary>
        event EventHandler DataUpdated;

        /// <summary>
        /// Gets the columns, in display order.
        /// </summary>
        IList<ColumnInfo> GetColumnInfoList();

        /// <summary>
        /// Gets the top-level rows.
        /// </summary>
        IList<IHierarchicalGridDataSourceItem> GetItems();

        /// <summary>
        /// Gets how many levels of sub-rows can be opened below the top-level rows; 0 shows a flat list.
        /// </summary>
        int MaxDepth { get; }
    }
}
