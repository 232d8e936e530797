/*
 * Builds the drop-down menu for one configured project alias. The constructor tries to load the
 * project and then calls RebuildMenu, which clears and refills the items in order: queries, work
 * item types, work item models, the area and iteration managers, and finally the team site entry.
 * When the configuration's FilterQueries or FilterWorkItems flag is set, queries and types are
 * kept only if they appear in the configuration's rows. Application.DoEvents runs after each
 * query, type and model item so the window stays responsive while a large menu is built.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Valsato.Core;
using Valsato.TeamSystem;
using Valsato.Lib;

namespace Valsato
{
    /// <summary>
    /// Represents a generic project menu item.
    /// </summary>
    internal class ProjectToolStripMenuItem : ToolStripMenuItem
    {
        #region Private Members

        /// <summary>
        /// The project
        /// </summary>
        private Project _project;
        /// <summary>
        /// The alias configuration
        /// </summary>
        private ConfigurationDataSet.ProjectTableRow _configuration;        

        #endregion

        #region Methods

        /// <summary>
        /// Clean up the menu and rebuild all again
        /// </summary>
        public void RebuildMenu()
        {
            //Create all the query menu items
            this.DropDownItems.Clear();

            //If there is no connection to TFS
            if (Project == null)
            {
                // _project is null only when Load threw in the constructor; the menu is left with
                // no children and only the image shows the failure.
                this.Image = GlobalRessources.Warning;
                return;
            }

            // A loaded project whose server is not connected also gets an empty menu, marked by a
            // different image.
            if (!_project.Server.Connected)
            {                
                this.Image = GlobalRessources.DeleteHS;
                return;
            }

            //Get the authorized names if needed
            ConfigurationDataSet.QueryTableRow[] queryRows = null;
            // Both arrays stay null unless their filter flag is set; every loop below reads them
            // only under that same flag.
            ConfigurationDataSet.WITypeTableRow[] workItemTypesRows = null;
            if (_configuration.FilterQueries)
            {               
                queryRows = _configuration.GetQueryTableRows();
            }
            if (_configuration.FilterWorkItems)
            {
                workItemTypesRows = _configuration.GetWITypeTableRows();
            }

            // Only the flat branch below increments this counter; a null or empty separator
            // selects the flat list. In the tree branch it stays 0, so no separator is placed
            // before the work item types.
            int numberOfQueries = 0;
            //If we need to build a tree
            if (_configuration.IsQueryTreeSeparatorNull() || string.IsNullOrEmpty(_configuration.QueryTreeSeparator))
            {
                //Create all the query menu items
                foreach (WorkItemQuery query in _project.Queries)
                {
                    //Filter authorized queries
                    if (_configuration.FilterQueries)
                    {
                        // A query passes only when some row matches both its name and its
                        // team/private flag, so a private query sharing a name with an authorized
                        // team query is still skipped.
                        bool isAuthorized = false;
                        foreach (ConfigurationDataSet.QueryTableRow queryRow in queryRows)
                        {
                            if (queryRow.QueryName == query.Name && queryRow.IsTeamQuery == query.IsTeamQuery)
                            {
                                isAuthorized = true;
                                break;
                            }
                        }

                        //Skip traitement if the WI is not in the list                    
                        if (!isAuthorized)
                        {
                            continue;
                        }
                    }
                    numberOfQueries++;
                    WorkItemQueryToolStripMenuItem workItemQueryItem = new WorkItemQueryToolStripMenuItem(query);
                    this.DropDownItems.Add(workItemQueryItem);
                    // Lets pending messages run between items while the menu is still being
                    // filled.
                    Application.DoEvents();

                }
            }
            else
            {
                // Tree branch: each name is split on the first character of the separator,
                // dropping empty pieces. With separator "/", "Bugs/Open/Mine" becomes
                // ["Bugs","Open","Mine"], and "/Bugs//Open" becomes ["Bugs","Open"]; the root node
                // has an empty name.
                QueryNodeMenuItem root = new QueryNodeMenuItem(string.Empty);
                foreach (WorkItemQuery query in _project.Queries)
                {
                    //Filter authorized queries, by the same rule as the flat list
                    if (_configuration.FilterQueries && !Array.Exists(queryRows, queryRow => queryRow.QueryName == query.Name && queryRow.IsTeamQuery == query.IsTeamQuery))
                        continue;

                    //Treat name and tree
                    string[] queryNameTree = query.Name.Split(new char[] { _configuration.QueryTreeSeparator[0] }, StringSplitOptions.RemoveEmptyEntries);
                    // A name made only of separator characters splits into no pieces and is left
                    // out of the tree.
                    if (queryNameTree == null || queryNameTree.Length == 0)
                    {
                        continue;
                    }

                    root.AttachQuery(query, new List<string>(queryNameTree));                    
                }
                // BuildMenu hands the collected tree to this item so its nodes are added to the
                // drop-down.
                root.BuildMenu(this);
            }

            //Show all workitems
            int numberOfWorkItems = 0;
            foreach (WorkItemType type in _project.Types)
            {
                //Only type authorized()
                if (_configuration.FilterWorkItems)
                {
                    // Types are matched on name alone, unlike queries, which also compare the team
                    // flag.
                    bool isAuthorized = false;
                    foreach (ConfigurationDataSet.WITypeTableRow typeRow in workItemTypesRows)
                    {
                        if (typeRow.WITypeName == type.Name)
                        {
                            isAuthorized = true;
                            break;
                        }
                    }

                    //Skip traitement if the WI is not in the list
                    if (!isAuthorized)
                    {
                        continue;
                    }
                }

                //Add a small separator                
                if (numberOfWorkItems == 0 && numberOfQueries > 0)
                {
                    // Added once, before the first authorized type, and only when the flat list
                    // produced at least one query.
                    this.DropDownItems.Add(new ToolStripSeparator());
                }

                numberOfWorkItems ++;
                WorkItemTypeToolStripMenuItem workItemTypeItem = new WorkItemTypeToolStripMenuItem(type);
                this.DropDownItems.Add(workItemTypeItem);
                Application.DoEvents();
            }

            //Add work item model
            List<WorkItemModel> itemModels = WorkItemModel.GetModels(ValsatoApplication.Context, _project);           
            // Models come from the shared application context and are added without any filtering
            // or separator.
            foreach (WorkItemModel itemModel in itemModels)
            {
                WorkItemModelToolStripMenuItem workItemModelItem = new WorkItemModelToolStripMenuItem(itemModel);
                this.DropDownItems.Add(workItemModelItem);
                Application.DoEvents();
            }

            //Custom areas and iterations
            if (_project.AreaNodes.Length > 0 || _project.IterationNodes.Length > 0)
            {
                // One separator is shared by the area and iteration entries, shown when either
                // node list is non-empty.
                this.DropDownItems.Add(new ToolStripSeparator());
            }
            if (_project.AreaNodes.Length > 0)
            {
                ToolStripMenuItem areaManagerItem = new ToolStripMenuItem("Area Manager...");
                // The handler reads _project when clicked and opens a new, non-modal form on each
                // click.
                areaManagerItem.Click += delegate(object sender, EventArgs e)
                {
                    NodeManagementForm nodeForm = new NodeManagementForm(_project, NodeManagementForm.NodeType.Area);
                    nodeForm.Show();
                };
                this.DropDownItems.Add(areaManagerItem);
            }
            if (_project.IterationNodes.Length > 0)
            {
                ToolStripMenuItem iterationManagerItem = new ToolStripMenuItem("Iteration Manager...");
                iterationManagerItem.Click += delegate(object sender, EventArgs e)
                {
                    NodeManagementForm nodeForm = new NodeManagementForm(_project, NodeManagementForm.NodeType.Iteration);
                    nodeForm.Show();
                };
                this.DropDownItems.Add(iterationManagerItem);
            }
            
            //WSS sites list
            this.DropDownItems.Add(new ToolStripSeparator());
            // The team site item starts its own asynchronous load; a connected project always gets
            // it as the last entry, after a separator.
            ProjectWssSiteToolStripMenuItem wssSite = new ProjectWssSiteToolStripMenuItem(_project);
            this.DropDownItems.Add(wssSite);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an instance of ProjectToolStripMenuItem
        /// </summary>
        /// <param name="project">The project related to the menu</param>
        /// <param name="configuration">The configuration for filtering</param>
        public ProjectToolStripMenuItem(Project project, ConfigurationDataSet.ProjectTableRow configuration)
        {
            _project = project;
            _configuration = configuration;
            // The menu text is the alias name from the configuration row, not the project's own
            // name.
            this.Text = _configuration.Name;

            // Any exception from Load is swallowed and _project is set to null, which RebuildMenu
            // then reports with the warning image.
            try
            {
                _project.Load();
            }
            catch
            {
                _project = null;
            }

            //Refresh the menu
            RebuildMenu();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The current project
        /// </summary>
        public Project Project
        {
            get { return _project; }
        }

        /// <summary>
        /// Alias of the project
        /// </summary> 
        public string Alias
        {
            get
            {
                return _configuration.Name;
            }
        }

        #endregion
    }
}
