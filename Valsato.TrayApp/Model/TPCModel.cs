/*
 * Wraps one team project collection connection together with its configuration, and tracks its
 * connection state and the team projects the app shows for it. A static dictionary keyed by
 * collection Uri holds the models built by InitializeFromConfig, and Get and GetTPCModels read
 * from it. Connect authenticates, broadcasts the result over the messenger, then calls UpdateTPC,
 * which sets up services and refills the project list. State is written only through SetState,
 * which sends a state message tagged with the collection Uri. The web access hyperlink service may
 * end up null, in which case both URL helpers return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using log4net;
using Unity;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Microsoft.TeamFoundation.VersionControl.Client;
using System.Security.Policy;
using System.Windows.Threading;

namespace Valsato.TrayApp.Model
{
    internal class TPCModel : IEquatable<TPCModel>
    {
        #region fields

        /// <summary>
        /// One logger is shared by all instances.
        /// </summary>
        private static ILog _log = LogManager.GetLogger(typeof(TPCModel));
        private TfsTeamProjectCollection _tpc = null;
        private VersionControlServer _versionControlServer = null;
        private TswaClientHyperlinkService _tswaService = null;

        private Valsato.Core.Configuration.TPCConfiguration _configuration = null;

        /// <summary>
        /// InitializeFromConfig replaces this dictionary as a whole; until it runs, Get and
        /// GetTPCModels see an empty dictionary.
        /// </summary>
        private static Dictionary<Uri, TPCModel> _tpcModelDictionary = new Dictionary<Uri, TPCModel>();

        #endregion fields

        #region properties

        /// <summary>
        /// The constructor creates this list empty, and FillProjectList clears and refills it, so
        /// it stays empty until an update runs after authentication.
        /// </summary>
        public List<ProjectModel> ProjectList { get; private set; }

        /// <summary>
        /// This starts at the enum's default value and changes only through SetState.
        /// </summary>
        public TPCState State { get; private set; }

        #endregion properties

        #region ctor

        /// <summary>
        /// The constructor only stores its arguments; nothing contacts the server until Connect or
        /// UpdateTPC runs.
        /// </summary>
        public TPCModel(TfsTeamProjectCollection tpc, Valsato.Core.Configuration.TPCConfiguration config)
        {
            if (tpc == null)
            {
                throw new ArgumentNullException("tpc", "tpc is null.");
            }
            if (config == null)
            {
                throw new ArgumentNullException("config", "config is null.");
            }
            _tpc = tpc;
            _configuration = config;
            this.ProjectList = new List<ProjectModel>();
        }

        #endregion ctor

        #region methods

        /// <summary>
        /// Builds the list by looking up each version control team project by name in the work item
        /// store, keeping only names found in both.
        /// </summary>
        private void FillProjectList()
        {
            VersionControlServer service = _tpc.GetService(typeof(VersionControlServer)) as VersionControlServer;
            var teamProjects = service.GetAllTeamProjects(true);

            WorkItemStore workItemStore = new WorkItemStore(_tpc);
            // A null URI list means no filter, so every matched project is kept.
            var uris = Valsato.Core.TeamExplorerConfiguration.Instance.GetProjectUris(_tpc);

            // The list is cleared only after the service calls above return, so an exception
            // thrown by them leaves the previous list intact.
            this.ProjectList.Clear();
            foreach (var teamProject in teamProjects)
            {
                var project = workItemStore.Projects[teamProject.Name];
                if (project != null)
                {
                    // A project is kept only when it is found in the work item store and either no
                    // URI list exists or its URI appears in that list.
                    if (uris == null || uris.Contains(project.Uri))
                    {
                        // Each project gets its own configuration, looked up by project name from
                        // this collection's configuration, and gets this instance as its parent.
                        ProjectList.Add(ProjectModel.GetProjetModel(project, _configuration.GetProjectConfiguration(project.Name), this));
                    }
                }
            }
        }

        private void InitializeServices()
        {
            _versionControlServer = _tpc.GetService<VersionControlServer>();
            // A collection whose name contains "codeplex" in any letter case gets no web access
            // service at all.
            if (_tpc.Name.ToLowerInvariant().Contains("codeplex"))
            {
                _tswaService = null;
            }
            else
            {
                _tswaService = _tpc.GetService<TswaClientHyperlinkService>();
                // Reading the home URL serves as a probe; a null URL or an exception drops the
                // service, and the exception is logged instead of rethrown.
                try
                {
                    var url = _tswaService.GetHomeUrl();
                    if (url == null)
                    {
                        _tswaService = null;
                    }
                }
                catch (Exception x)
                {
                    _log.Warn(string.Format("TSWA Service for server '{0}' not available", _tpc.Uri), x);
                    _tswaService = null;
                }
            }
        }

        /// <summary>
        /// When not yet authenticated, this leaves services and projects untouched but still
        /// returns true and ends in UpToDate; any exception during the refresh is logged, sets
        /// Disconnected and returns false.
        /// </summary>
        public bool UpdateTPC()
        {
            try
            {
                if (this._tpc.HasAuthenticated)
                {
                    this.InitializeServices();
                    // Updating is set only after the services are initialized, so a failure there
                    // moves straight to Disconnected without an Updating message.
                    this.SetState(TPCState.Updating);
                    this.FillProjectList();
                }
                SetState(TPCState.UpToDate);
                return true;
            }
            catch (Exception x)
            {
                _log.Warn("Cannont update TPC", x);
                this.SetState(TPCState.Disconnected);
                return false;
            }
        }

        public string Identity
        {
            get
            {
                return _tpc.AuthorizedIdentity.DisplayName;
            }
        }

        /// <summary>
        /// When the collection is already authenticated, this returns true at once, with no
        /// messages and no refresh.
        /// </summary>
        public bool Connect()
        {
            if (_tpc.HasAuthenticated)
            {
                return true;
            }
            try
            {
                SetState(TPCState.Connecting);

                _log.DebugFormat("{0}: Connecting", Name);
                _tpc.Authenticate();
            }
            catch (Exception x)
            {
                _log.Error(string.Format("{0}: authentication failed: {1}", Name, x.Message), x);
                SetState(TPCState.Disconnected);
            }

            // The messenger is resolved from the Unity container at each send, and the collection
            // Uri is the token, so only recipients registered with that token receive the message.
            GalaSoft.MvvmLight.Messaging.Messenger messenger = Valsato.Core.Repository.UnityRepository.Container.Resolve<GalaSoft.MvvmLight.Messaging.Messenger>();
            messenger.Send<Messages.TPCAuthenticationMessage>(new Messages.TPCAuthenticationMessage(this, this._tpc.HasAuthenticated), Uri);

            // Only a successful authentication goes on to the refresh, and the refresh result
            // becomes the return value.
            if (!_tpc.HasAuthenticated)
            {
                return false;
            }
            _log.DebugFormat("{0}: Connected", Name);
            return this.UpdateTPC();
        }

        /// <summary>
        /// A message is sent only on an actual change, so a repeated call with the current state is
        /// silent.
        /// </summary>
        private void SetState(TPCState newState)
        {
            if (this.State != newState)
            {
                this.State = newState;
                GalaSoft.MvvmLight.Messaging.Messenger messenger = Valsato.Core.Repository.UnityRepository.Container.Resolve<GalaSoft.MvvmLight.Messaging.Messenger>();
                messenger.Send<Messages.TPCStateMessage>(new Messages.TPCStateMessage(this, newState), Uri);
            }
        }

        #endregion methods

        #region public properties

        /// <summary>
        /// Reads and writes go straight to the configuration object passed to the constructor, so a
        /// change here is a change to that object.
        /// </summary>
        public bool AutoConnect
        {
            get
            {
                return _configuration.AutoConnect;
            }
            set
            {
                _configuration.AutoConnect = value;
            }
        }

        public bool HasAuthenticated
        {
            get
            {
                return _tpc.HasAuthenticated;
            }
        }

        public string Name
        {
            get
            {
                return _tpc.Name;
            }
        }

        public Uri Uri
        {
            get
            {
                return _tpc.Uri;
            }
        }

        #endregion public properties

        #region IEquatable implementation
        /// <summary>
        /// Two models are equal when their collections' Uris are equal; a null argument gives
        /// false.
        /// </summary>
        public bool Equals(TPCModel other)
        {
            if (other == null)
            {
                return false;
            }
            return _tpc.Uri.Equals(other._tpc.Uri);
        }

        #endregion IEquatable implementation

        #region TSWA

        /// <summary>
        /// Returns null when no web access service is held; otherwise it builds the results link
        /// from the query's project Uri and its definition Id.
        /// </summary>
        public Uri GetTSWAUrl(QueryModel queryModel)
        {
            if (_tswaService == null)
            {
                return null;
            }
            return _tswaService.GetWorkItemQueryResultsUrl(queryModel.ProjectModel.Project.Uri, queryModel.Definition.Id);
        }

        /// <summary>
        /// Follows the same null rule as the query overload, and builds the editor link from the Id
        /// held in the work item model's Id.
        /// </summary>
        public Uri GetTSWAUrl(WorkItemModel workItemModel)
        {
            if (_tswaService == null)
            {
                return null;
            }
            return _tswaService.GetWorkItemEditorUrl(workItemModel.Id.Id);
        }

        #endregion TSWA

        #region internal methods

        /// <summary>
        /// internal property. Used to execute query with TPC selection.
        /// </summary>
        internal TfsTeamProjectCollection TPC
        {
            get
            {
                return _tpc;
            }
        }

        /// <summary>
        /// This only looks up models created by InitializeFromConfig and never creates one; a null
        /// Uri throws.
        /// </summary>
        internal static TPCModel Get(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException("uri", "uri is null.");
            }
            TPCModel tpcModel = null;
            // A Uri missing from the dictionary yields null when the configuration has no entry for
            // it; a configuration entry without a model is treated as an error.
            if (!_tpcModelDictionary.TryGetValue(uri, out tpcModel))
            {
                // if TPC model not found, maybe TPC is new, was successfully connected to VS, 
                // but not to this App. Have to check in ConfigFile. Otherwise throw exception.
                var tpcConfig = Valsato.TrayApp.Lib.ConfigurationRepository.Current.Configuration.GetTPC(uri);
                if (tpcConfig == null)
                {
                    // ok, unknown TPC. Do nothing. TPC is skipped from ProjectTree
                    tpcModel = null;
                }
                else
                {
                    // unknwon TPC. How come?
                    throw new InvalidOperationException("Unknown TPC");
                }
            }
            // A hit returns the stored model.
            return tpcModel;
        }

        /// <summary>
        /// This returns the dictionary's live Values view, so a caller enumerating it later sees
        /// later changes to that dictionary; after InitializeFromConfig replaces the dictionary, an
        /// earlier view still refers to the old one.
        /// </summary>
        internal static IEnumerable<TPCModel> GetTPCModels()
        {
            return _tpcModelDictionary.Values;
        }

        /// <summary>
        /// Pairs each configured collection with its connection from the TPC repository by Uri,
        /// drops configurations with no connection, and builds one model for each remaining pair.
        /// </summary>
        internal static IEnumerable<TPCModel> InitializeFromConfig()
        {
            var tpcModelList = (from c in
                                       (from tpcConfig in Valsato.TrayApp.Lib.ConfigurationRepository.Current.ActualTPCConfigList
                                        select new { tpcConfig, tpc = Valsato.Core.Repository.TPCRepository.Current[tpcConfig.Uri] }
                                         )
                                where c.tpc != null
                                select new TPCModel(c.tpc, c.tpcConfig)).ToList();
            // ToDictionary throws on duplicate keys, so two configurations whose connections
            // report the same Uri make this throw before the dictionary is replaced.
            _tpcModelDictionary = tpcModelList.ToDictionary(model => model.Uri);
            // The caller receives a separate copy of the list.
            return tpcModelList.ToList();
        }

        #endregion internal methods
    }
}
