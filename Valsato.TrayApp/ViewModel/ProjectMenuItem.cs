using System;
using System.Collections.Generic;
using System.Linq;
using Valsato.UI.Core;
using System.ComponentModel;
using Valsato.TrayApp.Model;
using Valsato.UI.Core.Menu;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.CommandWpf;
using Valsato.TrayApp.Messages;
using Unity;
using Valsato.Core.Repository;

namespace Valsato.TrayApp.ViewModel
{
    /// <summary>
    /// The ProjectMenuItem class.
    /// </summary>
    internal class ProjectMenuItem : MenuItemBase
    {
        /// <summary>
        /// The _log member.
        /// </summary>
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(ProjectMenuItem));

        /// <summary>
        /// The _setAsFavoriteMenuItem member.
        /// </summary>
        private SimpleMenuItem _setAsFavoriteMenuItem;

        /// <summary>
        /// The _removeAsFavoriteMenuItem member.
        /// </summary>
        private SimpleMenuItem _removeAsFavoriteMenuItem;

        /// <summary>
        /// The _showFavoriteIcon member.
        /// </summary>
        private bool _showFavoriteIcon;

        /// <summary>
        /// Gets the ProjectModel property.
        /// </summary>
        public ProjectModel ProjectModel { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectMenuItem" /> class.
        /// </summary>
        /// <param name="projectModel">
        /// The project model.
        /// </param>
        /// <param name="showFavoriteIcon">
        /// The show favorite icon.
        /// </param> 
        public ProjectMenuItem(ProjectModel projectModel, bool showFavoriteIcon)
        {
            this.ProjectModel = projectModel;
            this.IsUpdating = false;
            this._showFavoriteIcon = showFavoriteIcon;
            this.IsConnected = projectModel.IsConnected;
            Messenger m = UnityRepository.Container.Resolve<Messenger>();
            // Listens only for state messages tagged with this project's collection address.
            m.Register<TPCStateMessage>(this, projectModel.TFSUri, HandleStateMessage);
            // A favourite set or removed here or in the other menu of the same project.
            m.Register<NotificationMessage>(this, ProjectModel.ProjectModelMessageToken, message => RefreshFavorite());
            // Registration comes first so a state change is not missed while the submenu builds.
            this.FillSubmenu();
        }

        /// <summary>
        /// Gets the Name property.
        /// </summary>
        public string Name
        {
            get
            {
                return this.ProjectModel.Name;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the project is linked with a connected TPC.
        /// </summary>
        public bool IsConnected { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the connected project is updating.
        /// </summary>
        public bool IsUpdating { get; private set; }
        
        /// <summary>
        /// Gets a value indicating whether the projetc should be in favorite menu.
        /// </summary>
        public bool ShowFavorite
        {
            get
            {
                return ProjectModel.IsFavorite && _showFavoriteIcon;
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether the project is favorite.
        /// </summary>
        public bool IsFavorite
        {
            get
            {
                return ProjectModel.IsFavorite;
            }
        }

        /// <summary>
        /// A private method to recursively create a menu from a model folder
        /// </summary>
        /// <param name="folder">
        /// The folder.
        /// </param>
        /// <returns>
        /// The List of Valsato.UI.Core.Menu.IMenuItem .
        /// </returns>
        private List<IMenuItem> ProcessQueryFolder(QueryFolderModel folder)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder", "folder is null.");
            }

            List<IMenuItem> menuItemList = new List<IMenuItem>();

            // Subfolders are listed before queries at every level.
            foreach (QueryFolderModel subFolder in folder.SubFolderList)
            {
                menuItemList.Add(new SimpleMenuItem()
                {
                    Header = subFolder.Name,
                    Icon = Program.Application.Folder16Image,
                    Items = this.ProcessQueryFolder(subFolder)
                });
            }

            foreach (QueryModel query in folder.QueryList)
            {
                menuItemList.Add(new QueryMenuItem(query));
            }

            return menuItemList;
        }

        /// <summary>
        /// A private method to fill submenu
        /// </summary>
        private void FillSubmenu()
        {
            List<IMenuItem> itemList = new List<IMenuItem>();

            ProjectModel.FillQueryHierarchyIfNecessary();

            // While offline only the two favourite toggles are shown.
            if(IsConnected)
            {
                if (ProjectModel.QueryRootFolder != null)
                {
                    itemList.AddRange(this.ProcessQueryFolder(ProjectModel.QueryRootFolder));
                    itemList.Add(new SeparatorMenuItem());
                }

                SimpleMenuItem newWorkItemMenuItem = new SimpleMenuItem()
                {
                    Header = "New Work Items",
                    Icon = Program.Application.New16Image
                };

                newWorkItemMenuItem.Items = ProjectModel.WorkItemTypeModelList.Select<WorkItemTypeModel, WorkItemTypeMenuItem>(witm => new WorkItemTypeMenuItem(witm)).ToList<WorkItemTypeMenuItem>();
                itemList.Add(newWorkItemMenuItem);
                itemList.Add(new SeparatorMenuItem());
            }

            // Set as favorite
            if(this._setAsFavoriteMenuItem == null)
            { 
                // The toggles are built once and reused across rebuilds; Visible is set at
                // creation here and on each favourite change.
                this._setAsFavoriteMenuItem = new SimpleMenuItem()
                {
                    Header = "Set as favorite",
                    Visible = !IsFavorite,
                    Icon = Program.Application.Favorite16Image,
                    Command = new RelayCommand(() => DoSetAsFavorite())  
                };
            }

            itemList.Add(this._setAsFavoriteMenuItem);

            // Remove as favorite
            if (this._removeAsFavoriteMenuItem == null)
            {            
                this._removeAsFavoriteMenuItem = new SimpleMenuItem()
                {
                    Header = "Remove from favorite",
                    Visible = IsFavorite,
                    Icon = Program.Application.NotFavorite16Image,
                    Command = new RelayCommand(() => RemoveAsFavorite())
                };
            }

            itemList.Add(this._removeAsFavoriteMenuItem);

            this.Items = itemList;
            this.RaisePropertyChangedSafe(() => Items);
        }

        /// <summary>
        /// A private method to do set as favorite
        /// </summary>
        private void DoSetAsFavorite()
        {
            this.ProjectModel.IsFavorite = true;
            this.RaisePropertyChangedSafe(() => ShowFavorite);
        }

        /// <summary>
        /// The favourite toggles and the star follow the project's favourite status.
        /// </summary>
        private void RefreshFavorite()
        {
            this._setAsFavoriteMenuItem.Visible = !IsFavorite;
            this._removeAsFavoriteMenuItem.Visible = IsFavorite;
            this.RaisePropertyChangedSafe(() => ShowFavorite);
        }

        /// <summary>
        /// A private method to remove as favorite
        /// </summary>
        private void RemoveAsFavorite()
        {
            this.ProjectModel.IsFavorite = false;
            this.RaisePropertyChangedSafe(() => ShowFavorite);
        }

        /// <summary>
        /// A private method to handle state message
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        private void HandleStateMessage(TPCStateMessage message)
        {
            switch (message.State)
            {
                case TPCState.Disconnected:
                    this.IsConnected = false;
                    this.IsUpdating = false;
                    break;
                case TPCState.Connecting:
                    this.IsConnected = false;
                    this.IsUpdating = true;
                    break;
                case TPCState.Updating:
                    this.IsConnected = true;
                    this.IsUpdating = true;
                    break;
                case TPCState.UpToDate:
                    this.IsConnected = true;
                    this.IsUpdating = false;
                    break;                    
                case TPCState.Dirty:
                default:
                    this.IsConnected = false;
                    this.IsUpdating = false;
                    break;                    
            }

            this.RaisePropertyChangedSafe(() => IsConnected);
            this.RaisePropertyChangedSafe(() => IsUpdating);

            // Link only once fully up to date; success may change the shown name, so it is
            // announced.
            if (this.IsConnected && !this.IsUpdating && this.ProjectModel.TryLinkToTFS())
            {
                this.RaisePropertyChangedSafe(() => Name);
            }

            // Rebuilt on every state message, whatever the state.
            this.FillSubmenu();
        }
    }
}
