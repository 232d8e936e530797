using System;
using System.Collections.Generic;

namespace Valsato.UI.Core.HG
{
    /// <summary>
    /// One row of a HierarchicalGrid. The grid disposes an item that is IDisposable when it drops
    /// the row (on reload or when the data source is replaced).
    /// </summary>
    public interface IHierarchicalGridDataSourceItem
    {
        /// <summary>
        /// Occurs when the values of the row have changed; the grid then reads them again. May be
        /// raised on any thread.
        /// </summary>
        event EventHandler DataChanged;

        /// <summary>
        /// Gets the value of a cell.
        /// </summary>
        /// <param name="propertyName">ColumnInfo.PropertyName of the column.</param>
        object GetPropertyValue(string propertyName);

        /// <summary>
        /// Gets the sub-rows, read when the row is first opened.
        /// </summary>
        IList<IHierarchicalGridDataSourceItem> GetSubItems();

        /// <summary>
        /// Gets whether the row has sub-rows, so shows an expander.
        /// </summary>
        bool HasSubItems { get; }

        /// <summary>
        /// Gets whether the data of the row is modified and not saved; such rows are shown in bold.
        /// </summary>
        bool DataModified { get; }
    }
}
