using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Microsoft.TeamFoundation.Framework.Client;
using Unity;
using Valsato.Core.Configuration;
using Valsato.TrayApp.Lib;
using Valsato.Core.Repository;
using GalaSoft.MvvmLight.Messaging;

namespace Valsato.TrayApp.Model
{
    /// <summary>
    /// The ProjectModel class.
    /// </summary>
    internal class ProjectModel
    {
        /// <summary>
        /// The FavoriteStatusChangedNotification member.
        /// </summary>
        public const string FavoriteStatusChangedNotification = "FavoriteStatusChangedNotification";

        /// <summary>
        /// The ProjectModelMessageToken member.
        /// </summary>
        public const string ProjectModelMessageToken = "ProjectModelMessageToken";

        /// <summary>
        /// The _log member.
        /// </summary>
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(ProjectModel));

        /// <summary>
        /// The _configuration member.
        /// </summary>
        private ProjectConfiguration _configuration;

        /// <summary>
        /// The _project member.
        /// </summary>
        private Project _project;

        /// <summary>
        /// The _tpcModel member.
        /// </summary>
        private TPCModel _tpcModel;

        /// <summary>
        /// The _rootQueryFolder member.
        /// </summary>
        private QueryFolderModel _rootQueryFolder;

        /// <summary>
        /// The _workItemTypeModelList member.
        /// </summary>
        private List<WorkItemTypeModel> _workItemTypeModelList;

        /// <summary>
        /// The _projectModelDictionary member.
        /// </summary>
        private static Dictionary<string, ProjectModel> _projectModelDictionary = new Dictionary<string, ProjectModel>();

        /// <summary>
        /// Gets a value indicating whether the project is connected to TFS
        /// </summary>
        private bool IsLinkedToTFS
        {
            get
            {
                // Short-circuit order matters: the collection's authentication flag is read only
                // after both references are known non-null.
                return _project != null && _tpcModel != null && _project.Store.TeamProjectCollection.HasAuthenticated;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the project is linked to configuration
        /// </summary>
        private bool IsLinkedToConfiguration
        {
            get
            {
                return _configuration != null;
            }
        }
        
        /// <summary>
        /// Gets the Project member
        /// </summary>
        internal Project Project 
        {
            get
            {
                return _project;
            }
            set
            {
                // Only the reference is swapped; the query hierarchy and work item type lists
                // built for the old project are not rebuilt here.
                if(_project == value)
                {
                    return;
                }

                _project = value;
            }
        }

        /// <summary>
        /// A private method to fill query hierarchy
        /// </summary>
        private void FillQueryHierarchy()
        {
            if (IsLinkedToTFS)
            {
                // A fresh root with no server folder and no parent stands for the top of the tree;
                // any earlier tree is replaced, not merged.
                _rootQueryFolder = new QueryFolderModel(this, null, null);
                FillQueryHierarchyCore(_rootQueryFolder, _project.QueryHierarchy);
            }
        }

        /// <summary>
        /// A private method to fill query hierarchy core
        /// </summary>
        /// <param name="modelFolder">
        /// The model folder.
        /// </param>
        /// <param name="tfsFolder">
        /// The TFS folder.
        /// </param>
        private void FillQueryHierarchyCore(QueryFolderModel modelFolder, QueryFolder tfsFolder)
        {
            // Depth-first walk: each subfolder is added to its parent before its own children are
            // filled, so the model tree mirrors the server tree in server order.
            foreach (var item in tfsFolder)
            {
                QueryFolder itemAsQueryFolder = item as QueryFolder;
                if (itemAsQueryFolder != null)
                {
                    QueryFolderModel subFolder = new QueryFolderModel(this, itemAsQueryFolder, modelFolder);
                    modelFolder.SubFolderList.Add(subFolder);
                    FillQueryHierarchyCore(subFolder, itemAsQueryFolder);
                }
                else
                {
                    // Items that are neither a folder nor a query definition are skipped without
                    // notice.
                    QueryDefinition queryDefinition = item as QueryDefinition;
                    if (queryDefinition != null)
                    {
                        // Each query takes the full name of the folder it sits in, so its place in
                        // the tree is known without walking parents.
                        modelFolder.QueryList.Add(new QueryModel(queryDefinition, this, modelFolder.FullName));
                    }
                }
            }
        }

        /// <summary>
        /// A private method to link to configuration
        /// </summary>
        private void LinkToConfiguration()
        {
            // Needs both the collection model and the project to be set, so it is only reachable
            // for a project already linked to the server.
            _configuration = ConfigurationRepository.Current.Configuration.CreateProjectConfiguration(_tpcModel.Uri, _project.Name);
        }

        /// <summary>
        /// A public method to try link to TFS
        /// </summary>
        /// <returns>
        /// true if linked
        /// </returns>
        public bool TryLinkToTFS()
        {
            // Get revelevant tpc
            if (IsLinkedToConfiguration == false)
            {
                return false;
            }

            // A configuration-only project finds its server project by matching the saved server
            // name (not the display alias) against the collection's project list.
            TPCModel tpcModel = TPCModel.Get(_configuration.TFSUri);
            if (tpcModel == null)
            {
                return false;
            }

            ProjectModel projectModel = 
                tpcModel.ProjectList.Where<ProjectModel>(pm => pm.TFSName == _configuration.TFSName).FirstOrDefault();

            // Get relevant project
            if(projectModel != null)
            {
                _tpcModel = tpcModel;
                // Borrows the server project from the matching instance, then rebuilds queries and
                // types for this instance; both fills need the link set first.
                _project = projectModel._project;
                FillQueryHierarchy();
                FillWorkItemTypes();
                return true;
            }

            return false;
        }

        /// <summary>
        /// A private method to fill work item types
        /// </summary>
        private void FillWorkItemTypes()
        {
            if (IsLinkedToTFS)
            {
                // Types are sorted by name so the "New Work Items" submenu is alphabetical.
                _workItemTypeModelList =
                (
                    from WorkItemType wit in _project.WorkItemTypes
                    orderby wit.Name
                    select new WorkItemTypeModel(this, wit)
                ).ToList<WorkItemTypeModel>();
            }
            else
            {
                // Left empty rather than null, so callers can enumerate it while offline.
                _workItemTypeModelList = new List<WorkItemTypeModel>();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectModel" /> class.
        /// </summary> 
        private ProjectModel(Project project, ProjectConfiguration configuration, TPCModel tpcModel)
        {
            // Needs either a live server pair (collection and project) or a saved configuration;
            // with neither, no name or address could be given.
            if ((tpcModel == null || project == null)
                && (configuration == null))
            {
                throw new ArgumentException("Invalid project construction");
            }

            _tpcModel = tpcModel;
            _project = project;
            _configuration = configuration;

            FillQueryHierarchy();
            FillWorkItemTypes();
        }

        /// <summary>
        /// Gets a value indicating whether get authenticated status of associated tfs
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return _tpcModel != null && _tpcModel.HasAuthenticated;
            }
        }

        /// <summary>
        /// Gets the name of the project.
        /// </summary>
        public string Name
        {
            get
            {
                if (IsLinkedToConfiguration)
                {
                    return _configuration.Name;
                }

                // A configuration, when present, wins over the server's name.
                return _project.Name;
            }
        }

        /// <summary>
        /// Gets the TFS name of the project.
        /// </summary>
        public string TFSName
        {
            get
            {
                if (IsLinkedToConfiguration)
                {
                    return _configuration.TFSName;
                }
                return _project.Name;
            }
        }

        /// <summary>
        /// Gets a value indicating whether Is the project selected as favorite.
        /// </summary>
        public bool IsFavorite
        {
            get
            {
                return IsLinkedToConfiguration && _configuration.IsFavorite;
            }
            set
            {
                // A project made as a favourite for the first time gets a configuration entry
                // created on demand.
                if (!IsLinkedToConfiguration)
                {
                    LinkToConfiguration();
                }

                _configuration.IsFavorite = value;
                Messenger m = UnityRepository.Container.Resolve<Messenger>();
                // Sent on every set, even when the value does not change, so listeners must
                // tolerate repeats.
                m.Send(new NotificationMessage(FavoriteStatusChangedNotification), ProjectModel.ProjectModelMessageToken);
            }
        }

        /// <summary>
        /// Gets the TPCModel property.
        /// </summary>
        public TPCModel TPCModel
        {
            get
            {
                return _tpcModel;
            }
        }
        /// <summary>
        /// Gets the TFSUri property.
        /// </summary>
        public Uri TFSUri
        {
            get
            {
                if (IsLinkedToTFS)
                {
                    return _tpcModel.Uri;
                }

                // Offline fallback; reaching this needs a configuration, which the constructor
                // guarantees when the server pair is missing.
                return _configuration.TFSUri;
            }
        }

        /// <summary>
        /// A public method to get the favorite projects
        /// </summary>
        /// <returns>
        /// The list of favorite project models.
        /// </returns>
        public static List<ProjectModel> GetFavoriteProjects()
        {
            List<ProjectConfiguration> projectConfigList = ConfigurationRepository.Current.Configuration.GetFavoriteProjects();
            IEnumerable<ProjectModel> projectModelEnumerable =
                projectConfigList.Select<ProjectConfiguration, ProjectModel>(config =>
                {
                    // Every favourite starts offline from its saved entry and tries to link at
                    // once; a failed link leaves a usable offline model.
                    ProjectModel projectModel = new ProjectModel(null, config, null);
                    projectModel.TryLinkToTFS();
                    return projectModel;
                });
   
            // ToList forces the lazy Select, so the link attempts run here, once, not at each
            // enumeration.
            return projectModelEnumerable.ToList<ProjectModel>();
        }

        /// <summary>
        /// A public method to fill query hierarchy if nessecary
        /// </summary>
        public void FillQueryHierarchyIfNecessary()
        {
            // Only fills once; a tree already built is never refreshed by this call.
            if (_rootQueryFolder == null && IsLinkedToTFS && IsConnected)
            {
                FillQueryHierarchy();
            }
        }

        /// <summary>
        /// Gets the QueryRootFolder property.
        /// </summary>
        public QueryFolderModel QueryRootFolder
        {
            get
            {
                return _rootQueryFolder;
            }
        }

        /// <summary>
        /// Gets the WorkItemTypeModelList property.
        /// </summary>
        public List<WorkItemTypeModel> WorkItemTypeModelList
        {
            get
            {
                return _workItemTypeModelList;
            }
        }

        /// <summary>
        /// A public method to Projet model
        /// </summary>
        /// <param name="project">
        /// The project.
        /// </param>
        /// <param name="configuration">
        /// The configuration.
        /// </param>
        /// <param name="tpcModel">
        /// The TPC model.
        /// </param>
        /// <returns>
        /// The Valsato.TrayApp.Model.ProjectModel.
        /// </returns>
        public static ProjectModel GetProjetModel(Project project, ProjectConfiguration configuration, TPCModel tpcModel)
        {
            string projectId = null;

            if (configuration != null)
            {
                // Keys have the form "<collection uri>/<project name>", one shared instance per
                // project. The project name is read even with a configuration, so the project must
                // never be null here.
                projectId = configuration.TFSUri + "/" + project.Name;
            }
            else
            {
                projectId = tpcModel.Uri + "/" + project.Name;
            }

            ProjectModel projectModel = null;

            // The lock makes lookup and add one step, so two threads cannot create two models for
            // the same key.
            lock (_projectModelDictionary)
            {
                bool result = _projectModelDictionary.TryGetValue(projectId, out projectModel);
                if (!result)
                {
                    projectModel = new ProjectModel(project, configuration, tpcModel);
                    _projectModelDictionary.Add(projectId, projectModel);
                }
            }

            return projectModel;
        }
    }
}
