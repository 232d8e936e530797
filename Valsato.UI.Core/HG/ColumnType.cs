namespace Valsato.UI.Core.HG
{
    /// <summary>
    /// Kind of a HierarchicalGrid column.
    /// </summary>
    public enum ColumnType
    {
        /// <summary>
        /// A plain value column (the default).
        /// </summary>
        Normal,

        /// <summary>
        /// The column that carries the tree: indentation and the expander of the row.
        /// </summary>
        Hierarchical
    }
}
