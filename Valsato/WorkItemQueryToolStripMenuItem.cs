using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Valsato.TeamSystem;

namespace Valsato
{
    /// <summary>
    /// Class wich represents a WIQ menu. It's builded asynchronously
    /// </summary>
    internal class WorkItemQueryToolStripMenuItem : ToolStripMenuItem
    {
        #region ASync operation classes

        /// <summary>
        /// ASync task to load the work item query menu.
        /// </summary>
        private class QueryMenuLoadAsyncTask : IAsyncWorkTask
        {
            #region Private members

            /// <summary>
            /// Filled by Run and read by Completed. A null result is shown as a retrieval error.
            /// </summary>
            private WorkItem[] _wiList;
            private WorkItemQueryToolStripMenuItem _queryMenuItem;

            #endregion

            #region Constructors

            /// <summary>
            /// Creates an instance of QueryMenuLoadAsyncTask
            /// </summary>
            /// <param name="queryMenuItem">Query menu item</param>
            public QueryMenuLoadAsyncTask(WorkItemQueryToolStripMenuItem queryMenuItem)
            {
                _queryMenuItem = queryMenuItem;
            }

            #endregion

            #region IAsyncWorkTask Members
        
            /// <summary>
            /// Runs the task (doing the long operation).
            /// </summary>
            /// <param name="pool">Async work pool</param>
            public void Run(AsyncWorkPool pool)
            {
                // Run only stores the result; the menu is rebuilt in Completed.
                _wiList = _queryMenuItem._query.GetWorkItems();
            }

            /// <summary>
            /// Completes the task and updates the user interface
            /// </summary>
            /// <param name="pool">Async work pool</param>
            public void Completed(AsyncWorkPool pool)
            {
                // Private queries get a suffix, so "Bugs" becomes "Bugs (Private)". Either way the
                // "(Loading)" text is replaced.
                if (_queryMenuItem._query.IsTeamQuery)
                {
                    _queryMenuItem.Text = _queryMenuItem._queryName;
                }
                else
                {
                    _queryMenuItem.Text = string.Format("{0} (Private)", _queryMenuItem._queryName);
                }
                _queryMenuItem.Enabled = true;
                _queryMenuItem.RebuildMenuFromWIList(_wiList);
            }
            #endregion
        }

        #endregion

        #region Private members

        private WorkItemQuery _query;
        private string _queryName;
        
        #endregion

        #region Constructors

        /// <summary>
        /// Creates an instance of WorkItemQueryToolStripMenuItem
        /// </summary>
        /// <param name="query">WQThe work query</param>
        /// <param name="queryName">The text to appear into the menu</param>
        public WorkItemQueryToolStripMenuItem(WorkItemQuery query, string queryName)
        {
            _query = query;
            _queryName = queryName;
            // Disabled until the background load completes and re-enables it.
            this.Text = _queryName + " (Loading)";
            this.Enabled = false;
            this.Image = GlobalRessources.WI1616IMG;

            // Removed again in Dispose. Otherwise the query would keep referencing this item and
            // could rebuild it after disposal.
            _query.WorkItemQueryUpdated += OnWorkItemQueryUpdated;            

            // Pushed last, because the task reads _query and _queryName, which must already be
            // set.
            Program.MainForm.AsyncWorkPool.Push(new QueryMenuLoadAsyncTask(this));
        }

        /// <summary>
        /// Creates an instance of WorkItemQueryToolStripMenuItem. 
        /// The text of the item will be name of the work item query
        /// </summary>
        /// <param name="query">The current wq</param>
        public WorkItemQueryToolStripMenuItem(WorkItemQuery query)
            : this(query, query.Name)
        { }

        /// <summary>
        /// Event handler. Triggered when the queried has been modified by a third party.
        /// </summary>
        /// <param name="sender">Source trigger</param>
        /// <param name="args">Arguments</param>
        private void OnWorkItemQueryUpdated(object sender, WorkItemQueryUpdatedEventArgs args)
        {
            RebuildMenu();
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Queries new WI and rebuilds the menu
        /// </summary>
        public void RebuildMenu()
        {            
            // Runs the query on the calling thread, not through the pool, so the caller waits for
            // it.
            WorkItem[] wiList = _query.GetWorkItems();
            RebuildMenuFromWIList(wiList);
        }

        /// <summary>
        /// Rebuild menu from wi list
        /// </summary>
        /// <param name="wiList">WI List</param>
        private void RebuildMenuFromWIList(WorkItem[] wiList)
        {
            this.DropDownItems.Clear();
            ToolStripMenuItem rootItem = this;
            // With Query_MaxWIOnMenu at 20, the top level holds 19 work items plus "More work
            // items", and each nested level holds 20 plus its own "More work items".
            int currentItemCount = 1;
            if (wiList != null)
            {
                foreach (TeamSystem.WorkItem workItem in wiList)
                {
                    //Avoid too much workitem (Limited in available screen space)
                    if (currentItemCount >= Properties.Settings.Default.Query_MaxWIOnMenu)
                    {
                        ToolStripMenuItem extendItem = new ToolStripMenuItem("More work items");
                        rootItem.DropDownItems.Add(extendItem);
                        // Later work items go into the new submenu, so each page nests inside the
                        // previous one.
                        rootItem = extendItem;
                        currentItemCount = 0;
                    }

                    WorkItemObjectToolScriptMenuItem menu = new WorkItemObjectToolScriptMenuItem(workItem);
                    rootItem.DropDownItems.Add(menu);
                    currentItemCount++;
                }

                if (wiList.Length > 0)
                {
                    // Added to this item, not to rootItem, so the separator and the commands stay
                    // at the top level. An empty array adds neither items nor separator.
                    this.DropDownItems.Add("-");
                }
            }
            else
            {
                // A null list is treated as a failed retrieval. Open and Refresh are still added
                // so the user can retry.
                ToolStripMenuItem errorMenu = new ToolStripMenuItem("Error while retrieving the query");
                errorMenu.Image = GlobalRessources.Warning;
                this.DropDownItems.Add(errorMenu);
            }
            ToolStripMenuItem openQueryMenu = new ToolStripMenuItem("Open Query...");
            openQueryMenu.Click += new EventHandler(OpenQuery);
            openQueryMenu.Image = GlobalRessources.WI1616IMG;
            this.DropDownItems.Add(openQueryMenu);

            openQueryMenu = new ToolStripMenuItem("Refresh Query");
            openQueryMenu.Click += new EventHandler(RebuildQueryMenuEvent);
            openQueryMenu.Image = GlobalRessources.SychronizeListHS;
            this.DropDownItems.Add(openQueryMenu);           
        }

        /// <summary>
        /// Opens the work item query in TFS
        /// </summary>
        /// <param name="sender">Trigger</param>
        /// <param name="e">Ignored args</param>
        private void OpenQuery(object sender, EventArgs e)
        {
            Program.MainForm.ShowMessage(Core.ContextMessageType.Info, Core.ContextMessageLevel.Normal, string.Format("Opening query '{0}'", _query.Name));
            WorkItemSourceForm.ShowQuery(_query);
        }

        /// <summary>
        /// Executed when the user clicks on the refresh query menu
        /// </summary>
        /// <param name="sender">Trigger</param>
        /// <param name="e">Ignored args</param>
        private void RebuildQueryMenuEvent(object sender, EventArgs e)
        {
            // Synchronize runs the query again and raises WorkItemQueryUpdated, which rebuilds the menu.
            _query.Synchronize();
        }

        #endregion

        #region Ovveride ToolStripMenu methods

        protected override void Dispose(bool disposing)
        {
            // Unsubscribed before the base dispose so an update raised later cannot reach this
            // item.
            _query.WorkItemQueryUpdated -= OnWorkItemQueryUpdated;
            base.Dispose(disposing);
        }

        #endregion
    }
}
