using System;
using System.Drawing;
using System.Windows.Forms;
using Valsato.TeamSystem;
using System.Diagnostics;

namespace Valsato
{
    /// <summary>
    /// Class wich represents a WSS site. It's builded asynchronously
    /// </summary>
    internal class ProjectWssSiteToolStripMenuItem : ToolStripMenuItem
    {
        #region Private members

        /// <summary>
        /// The parent project
        /// </summary>
        private Project _project;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an instance of ProjectWssSiteToolStripMenuItem
        /// </summary>
        /// <param name="project">Parent project</param>      
        public ProjectWssSiteToolStripMenuItem(Project project)
        {
            _project = project;
            // Loading starts as soon as the item is built, so it stays disabled and reads
            // "Loading..." until the task's Completed runs.
            RefreshSite();
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Refreshes the current wss site
        /// </summary>
        public void RefreshSite()
        {
            //Clean up all sub items
            this.DropDownItems.Clear();
            // Clearing first keeps a refresh from appending a second copy of the tree; the item
            // stays disabled until Completed rebuilds it.
            this.Text = "Loading...";
            this.Enabled = false;
            // Run does the slow load and Completed touches the controls, so the pool has to call
            // Completed on the thread that owns this menu.
            Program.MainForm.AsyncWorkPool.Push(new LoadWssSiteTask(this));
        }

        #endregion

        #region Inner classes

        /// <summary>
        /// ASync task to load the team site menu.
        /// </summary>
        private class LoadWssSiteTask : IAsyncWorkTask
        {
            #region Private members

            private ProjectWssSiteToolStripMenuItem _toolStrip;

            #endregion

            #region Constructors

            /// <summary>
            /// Creates an instance of LoadWssSiteTask
            /// </summary>
            /// <param name="toolStrip">Team site menu item</param>
            public LoadWssSiteTask(ProjectWssSiteToolStripMenuItem toolStrip)
            {
                _toolStrip = toolStrip;
            }

            #endregion

            #region IAsyncWorkTask Members

            /// <summary>
            /// Runs the task (doing the long operation).
            /// </summary>
            /// <param name="pool">Async work pool</param>
            public void Run(AsyncWorkPool pool)
            {
                // Only data is loaded here and no control is touched; menu changes belong in
                // Completed.
                _toolStrip._project.LoadProjectDocuments();
            }

            /// <summary>
            /// Completes the task and updates the user interface
            /// </summary>
            /// <param name="pool">Async work pool</param>
            public void Completed(AsyncWorkPool pool)
            {
                //If no wss site is found stop here
                if (!_toolStrip._project.WssSiteOnline)
                {
                    // In this state the item stays disabled with no sub items, so no Refresh entry
                    // is offered.
                    _toolStrip.Text = "No Team Site Found";
                    return;
                }

                //Show the wss site and populate it's content
                _toolStrip.Visible = true;
                _toolStrip.Text = "Team Site";
                _toolStrip.Enabled = true;

                //Add open site functionality
                ToolStripMenuItem siteOpenMenu = new ToolStripMenuItem("Open Team Site");
                siteOpenMenu.Tag = _toolStrip._project;
                siteOpenMenu.ToolTipText = _toolStrip._project.ProjectSiteUrl;
                siteOpenMenu.Click += new EventHandler(SiteMenuItem_Click);
                siteOpenMenu.Image = GlobalRessources.Web;
                _toolStrip.DropDownItems.Add(siteOpenMenu);

                // The separator appears only when document lists follow it, so a site without
                // lists shows just "Open Team Site".
                if (_toolStrip._project.DocumentList.Count > 0)
                {
                    _toolStrip.DropDownItems.Add(new ToolStripSeparator());
                }

                //Buil the document list tree
                foreach (DocumentList documentList in _toolStrip._project.DocumentList)
                {
                    ToolStripMenuItem documentListMenu = new ToolStripMenuItem(documentList.Title);
                    documentListMenu.Image = GlobalRessources.doclist;
                    FillDocFolder(documentList.RootFolder, documentListMenu);
                    _toolStrip.DropDownItems.Add(documentListMenu);
                }

                //Allow wss site refresh
                if (_toolStrip._project.DocumentList.Count > 0)
                {
                    // Refresh is added only when at least one document list exists.
                    _toolStrip.DropDownItems.Add(new ToolStripSeparator());
                    ToolStripMenuItem refreshMenu = new ToolStripMenuItem("Refresh");
                    // The tag carries the owning site item so the click handler knows which menu
                    // to reload.
                    refreshMenu.Tag = _toolStrip;
                    refreshMenu.Click += RefreshSite_Click;
                    refreshMenu.Image = GlobalRessources.SychronizeListHS;
                    _toolStrip.DropDownItems.Add(refreshMenu);
                }
            }

            /// <summary>
            /// One of the refresh click handler
            /// </summary>
            /// <param name="sender">Trigger</param>
            /// <param name="e">Arguments</param>
            private void RefreshSite_Click(object sender, EventArgs e)
            {
                ToolStripMenuItem source = sender as ToolStripMenuItem;
                if (source == null)
                {
                    return;
                }
                // Only the Refresh item is wired to this handler, and its tag is always set to the
                // site item when it is built.
                ProjectWssSiteToolStripMenuItem site = source.Tag as ProjectWssSiteToolStripMenuItem;
                site.RefreshSite();
            }

            /// <summary>
            /// Builds the document menu
            /// </summary>
            /// <param name="docFolder">Doc folder from tfs</param>
            /// <param name="docFolderMenuItem">Sub items</param>
            private void FillDocFolder(DocumentFolder docFolder, ToolStripMenuItem docFolderMenuItem)
            {
                // The disabled "Empty" entry gives an empty folder a submenu instead of a bare
                // item.
                if (docFolder.IsEmpty)
                {
                    ToolStripMenuItem emptyMenuItem = new ToolStripMenuItem("Empty");
                    emptyMenuItem.Enabled = false;
                    docFolderMenuItem.DropDownItems.Add(emptyMenuItem);
                }

                //Load all subfolders
                foreach (DocumentFolder df in docFolder.FolderList)
                {
                    ToolStripMenuItem subDocFolderMenuItem = new ToolStripMenuItem(df.Name);
                    subDocFolderMenuItem.Image = GlobalRessources.folder;
                    // Recursion follows the folder depth, and each folder lists its subfolders
                    // before its documents.
                    FillDocFolder(df, subDocFolderMenuItem);
                    docFolderMenuItem.DropDownItems.Add(subDocFolderMenuItem);
                }

                //Load all documents from this folder
                foreach (Document document in docFolder.DocumentList)
                {
                    ToolStripMenuItem documentMenuItem = new ToolStripMenuItem(document.Name);
                    int extensionSep = document.Name.LastIndexOf('.');
                    // Greater than zero skips names with no dot (-1) and names that start with one
                    // (0). "plan.docx" gives 4 and the extension ".docx", dot included.
                    if (extensionSep > 0)
                    {
                        string extension = document.Name.Substring(extensionSep);
                        // A null icon leaves the item without an image and does not stop the
                        // listing.
                        Icon documentIcon = Lib.IconHandler.GetIcon(extension, Lib.IconSize.Small);
                        if (documentIcon != null)
                        {
                            documentMenuItem.Image = documentIcon.ToBitmap();
                        }
                    }
                    // The click handler reads the document back from this tag.
                    documentMenuItem.Tag = document;
                    documentMenuItem.Click += new EventHandler(DocumentMenuItem_Click);
                    docFolderMenuItem.DropDownItems.Add(documentMenuItem);
                }
            }

            /// <summary>
            /// Executed when the user clicks on a team server document
            /// </summary>
            /// <param name="sender">Document menu</param>
            /// <param name="e">Ignored args</param>
            private void DocumentMenuItem_Click(object sender, EventArgs e)
            {
                ToolStripMenuItem oldClickMenu = sender as ToolStripMenuItem;
                if (oldClickMenu == null)
                {
                    return;
                }
                Document clickedDocument = oldClickMenu.Tag as Document;
                if (clickedDocument == null)
                {
                    return;
                }
                clickedDocument.Open();
            }

            /// <summary>
            /// Executed when the user clicks on a team server site
            /// </summary>
            /// <param name="sender">Site menu</param>
            /// <param name="e">IGnored args</param>
            private void SiteMenuItem_Click(object sender, EventArgs e)
            {                
                // The site URL is handed to the shell, which opens it with the default handler for
                // that address.
                ProcessStartInfo siteInfo = new ProcessStartInfo(_toolStrip._project.ProjectSiteUrl);
                siteInfo.Verb = "Open";
                Process.Start(siteInfo);
            }

            #endregion
        }

        #endregion
    }
}
