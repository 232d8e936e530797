using System.Collections.Generic;
using System.Windows.Forms;
using Valsato.TeamSystem;

namespace Valsato
{
    /// <summary>
    /// A folder of the query tree: a query name split on the project's separator gives the folders,
    /// and its last part is the text of the query's menu.
    /// </summary>
    internal class QueryNodeMenuItem : ToolStripMenuItem
    {
        private List<QueryNodeMenuItem> _folders = new List<QueryNodeMenuItem>();
        private List<KeyValuePair<string, WorkItemQuery>> _queries = new List<KeyValuePair<string, WorkItemQuery>>();

        public QueryNodeMenuItem(string name)
            : base(name, GlobalRessources.folder)
        {
        }

        /// <summary>
        /// Files the query under the folders of all path parts but the last.
        /// </summary>
        public void AttachQuery(WorkItemQuery query, List<string> pathParts)
        {
            if (pathParts.Count == 1)
            {
                _queries.Add(new KeyValuePair<string, WorkItemQuery>(pathParts[0], query));
                return;
            }
            QueryNodeMenuItem folder = _folders.Find(item => item.Text == pathParts[0]);
            if (folder == null)
            {
                folder = new QueryNodeMenuItem(pathParts[0]);
                _folders.Add(folder);
            }
            folder.AttachQuery(query, pathParts.GetRange(1, pathParts.Count - 1));
        }

        /// <summary>
        /// Adds the folders, then the queries of this node, to the parent menu.
        /// </summary>
        public void BuildMenu(ToolStripMenuItem parent)
        {
            foreach (QueryNodeMenuItem folder in _folders)
            {
                folder.BuildMenu(folder);
                parent.DropDownItems.Add(folder);
            }
            foreach (KeyValuePair<string, WorkItemQuery> query in _queries)
            {
                parent.DropDownItems.Add(new WorkItemQueryToolStripMenuItem(query.Value, query.Key));
            }
        }
    }
}
