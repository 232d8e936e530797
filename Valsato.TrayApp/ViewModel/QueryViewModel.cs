using System;
using System.Collections.Generic;
using System.Linq;
using Valsato.TrayApp.Model;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using GalaSoft.MvvmLight;
using Unity;
using Valsato.Core.Repository;
using GalaSoft.MvvmLight.Messaging;
using Valsato.TrayApp.Messages;
using Valsato.UI.Core;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows.Media.TextFormatting;
using log4net;

namespace Valsato.TrayApp.ViewModel
{
    /// <summary>
    /// Shows query results
    /// </summary>
    internal class QueryViewModel : CoreViewModelBase, IShellViewModel
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(QueryViewModel));

        #region Fields

        private QueryModel _model;
        private WorkItemModel _currentWorkItemModel;
        private List<WorkItemModel> _selectedWorkItems;

        #endregion Fields

        /// <summary>
        /// Query model is null in design mode
        /// </summary>
        /// <param name="model"></param>
        public QueryViewModel(QueryModel model)
        { 
            _model = model;

            // we don't want MVC for ViewModel, because window should be same all the time
            // it should disappear on xbutton/esc
            // it should not be blinking/loading between queries

            #region Messaging

            var messenger = UnityRepository.Container.Resolve<Messenger>();

            // listen to commands sent from TrayViewModel 
            // on close it is set to Null (because it didn't just close, but it was switched to another query)
            #region QueryExecutedMessage

            messenger.Register<QueryExecutedMessage>(this, _model.Id, (msg) =>
            {
                ProcessNewQueryResult(msg);
            });

            #endregion QueryExecutedMessage

            #region QueryResultModifiedMessage

            messenger.Register<QueryResultModifiedMessage>(this, _model.Id, (msg) =>
                {
                    ProcessQueryResultModified(msg);
                });

            #endregion QueryResultModifiedMessage

            #region NotificationMessage

            messenger.Register<NotificationMessage>(this, _model.Id, (msg) =>
                {
                    ProcessNotification(msg);
                });
            #endregion NotificationMessage

            #endregion Messaging

            // Only the first view of a query starts a load; a query that is already loaded keeps
            // its results when it is shown again.
            if (!_model.IsLoaded)
                _model.Refresh();

            // The icon comes from the definition's query type; an unknown type leaves the shell
            // without an icon.
            switch (model.Definition.QueryType)
            {
                case QueryType.List:
                    ShellIcon = Program.Application.QueryTypeList16Image;
                    break;
                case QueryType.OneHop:
                    ShellIcon = Program.Application.QueryTypeOneHop16Image;
                    break;
                case QueryType.Tree:
                    ShellIcon = Program.Application.QueryTypeTree16Image;
                    break;
                default:
                    ShellIcon = null;
                    break;
            }

            #region Command bindings

            // Refresh is blocked while there are unsaved edits, so reloading cannot drop them
            // without asking.
            RefreshCommand = new RelayCommand(() => DoRefresh(), () => !IsModified);
            SaveSelectedCommand = new RelayCommand(() => DoSaveSelected(), 
                () => IsSelectionCanBeSaved);
            ResetSelectedCommand = new RelayCommand(() => DoResetSelected(), () => IsSelectionModified);
            SaveAllCommand = new RelayCommand(() => DoSaveAll(), () => CanBeSaved);
            OpenInTSWACommand = new RelayCommand(() => DoOpenInTSWA(), () => HasSelection);
            OpenWorkItemCommand = new RelayCommand(() => DoOpenWorkItem(), () => HasSelection);
            OpenWorkItemInTSWACommand = new RelayCommand(() => DoOpenWorkItemInTSWA(), 
                () => HasSelection);
            CloseCommand = new RelayCommand(() => DoClose());

            #endregion Command bindings

        }

        #region Public (bindable/exported) properties

        /// <summary>
        /// Model for model-view-controller pattern
        /// </summary>
        public QueryModel Model
        {
            get { return _model; }
        }

        private bool HasSelection
        {
            // Null and an empty list both count as no selection.
            get { return SelectedWorkItems != null && SelectedWorkItems.Count > 0; }
        }

        private bool IsSelectionCanBeSaved
        {
            get 
            {
                // An empty selection passes TrueForAll, so Save Selected is enabled with nothing
                // selected and saves nothing.
                return SelectedWorkItems != null && 
                    SelectedWorkItems.TrueForAll(wim => wim.CanBeSaved);
            }
        }

        private bool IsSelectionModified
        {
            get
            {
                // Every selected item must be modified; one unchanged item disables Reset for the
                // whole selection.
                return SelectedWorkItems != null &&
                    SelectedWorkItems.TrueForAll(wim => wim.IsModified);
            }
        }

        /// <summary>
        /// Opens full item in teamexplorer
        /// </summary>
        public ICommand OpenWorkItemCommand { get; private set; }

        private void DoOpenWorkItem()
        {
            // Sends one message per selected item, so each one opens on its own.
            foreach (var wim in SelectedWorkItems)
            {
                var messenger = UnityRepository.Container.Resolve<Messenger>();

                messenger.Send(new ShowWorkItemMessage(wim));
            }
        }

        
        /// <summary>
        /// Opens selected item in tswa
        /// </summary>
        public ICommand OpenWorkItemInTSWACommand { get; private set; }

        private void DoOpenWorkItemInTSWA()
        {
            foreach (var wim in SelectedWorkItems)
            {
                var uri = wim.GetTSWAUri();
                // Items without a web access address are skipped without any notice.
                if (uri != null)
                {
                    var messenger = UnityRepository.Container.Resolve<Messenger>();

                    messenger.Send(new OpenLinkInBrowserMessage(uri));
                }
            }
        }

        #endregion Public (bindable/exported) properties

        #region Public (bindable/exported) commands

        #region CloseCommand
        public ICommand CloseCommand { get; private set; }

        /// <summary>
        /// closing without save
        /// </summary>
        private void DoClose()
        {
            // Copying the handler first means a subscriber removed between the check and the call
            // cannot cause a null call.
            EventHandler handler = RequestClose;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Asks user for sending request
        /// </summary>
        private bool? AskUser(string title, string message)
        {
            var messenger = UnityRepository.Container.Resolve<Messenger>();

            UserSimpleRequestMessage request = 
                new UserSimpleRequestMessage
                {
                    Title = title,
                    Message = message
                };

            messenger.Send(request);

            // Stays null if no receiver is registered, and callers then act as if the user said
            // no.
            return request.Response;
        }
        #endregion CloseCommand

        #region RefreshCommand
        /// <summary>
        /// Refreshes current result
        /// </summary>
        public ICommand RefreshCommand { get; private set; }

        private void DoRefresh()
        {
            _model.Refresh();
        }
        #endregion RefreshCommand

        #region SaveSelectedCommand

        public ICommand SaveSelectedCommand { get; private set; }

        private void DoSaveSelected()
        {
            // Only modified items in the selection are sent to be saved.
            WorkItemModel.Save(SelectedWorkItems.Where(wim => wim.IsModified));
        }
        #endregion SaveSelectedCommand

        #region ResetSelectedCommand

        public ICommand ResetSelectedCommand { get; private set; }

        private void DoResetSelected()
        {
            bool? confirmed = AskUser("Confirmation", "Would you like to revert your changes?");

            // Both "no" and "cancel" leave the changes as they are.
            if (confirmed ?? false)
            {
                foreach (var wim in SelectedWorkItems)
                {
                    wim.Reset();
                }
            }

        }

        #endregion ResetSelectedCommand

        #region SaveAllCommand

        /// <summary>
        /// Save all modified items (not only selected)
        /// </summary>
        public ICommand SaveAllCommand { get; private set; }

        private void DoSaveAll()
        {
            // Saves modified items across the whole result, not only the selected ones.
            WorkItemModel.Save(_model.ModifiedWorkItems);
        }
        #endregion SaveAllCommand

        #region OpenInTSWACommand

        /// <summary>
        /// Opens selected item in tswa
        /// </summary>
        public ICommand OpenInTSWACommand { get; private set; }

        private void DoOpenInTSWA()
        {
            // Opens the query itself, not its items; nothing is sent when it has no address.
            var uri = _model.GetTSWAUri();
            if (uri != null)
            {
                var messenger = UnityRepository.Container.Resolve<Messenger>();

                messenger.Send(new OpenLinkInBrowserMessage(uri));
            }
        }
        #endregion OpenInTSWACommand

        #endregion Public (bindable/exported) commands

        #region Public (bindable/exported) properties

        #region Link to low level model properties

        /// <summary>
        /// True if selected model has changes
        /// </summary>
        public bool IsModified { get { return _model.IsModified; } }

        /// <summary>
        /// True if can be saved (all items are valid)
        /// </summary>
        public bool CanBeSaved { get { return _model.CanBeSaved; } }

        /// <summary>
        /// Date of last update
        /// </summary>
        public DateTime? UpdateDate { get { return _model.UpdateDate; } }

        /// <summary>
        /// True if in process of update from server
        /// </summary>
        public bool IsLoading { get { return _model.IsLoading; } }

        /// <summary>
        /// True if is loaded at least once
        /// </summary>
        public bool IsLoaded { get { return _model.IsLoaded; } }

        #endregion Link to low level model properties

        /// <summary>
        /// Unlike SelectedWorkItems, this always raises a change notice, even when the value is
        /// unchanged.
        /// </summary>
        public WorkItemModel CurrentWorkItemModel
        {
            get { return _currentWorkItemModel; }
            set
            {
                _currentWorkItemModel = value;
                this.RaisePropertyChangedSafe(() => CurrentWorkItemModel);
            }
        }

        public List<WorkItemModel> SelectedWorkItems
        {
            get { return _selectedWorkItems; }
            set
            {
                // Compares references, so only a new list counts as a change; editing the current
                // list raises no notice.
                if (_selectedWorkItems == value)
                    return;
                _selectedWorkItems = value;
                this.RaisePropertyChangedSafe(() => SelectedWorkItems);
            }
        }

        #endregion Public (bindable/exported) properties

        #region Disposing

        public override void Cleanup()
        {
            // The query model is not disposed: it belongs to the project's query tree, and the next
            // window of this query shows it again and needs its change messages.
            base.Cleanup();
        }

        #endregion Disposing

        #region IShellViewModel implementation

        /// <summary>
        /// Closes shell. Returns true if we can close
        /// </summary>
        public CloseResult QueryClose()
        {
            if (IsModified)
            {
                // Yes saves and then closes; no or cancel both close and drop the changes.
                bool? saveAndClose = AskUser("Confirmation", "Save result before closing?");

                if (saveAndClose ?? false)
                {
                    // Closing is allowed only if nothing is left modified after saving; otherwise
                    // the user's edits are kept and the close is cancelled.
                    _model.SaveAll();
                    // try to save, and close if succeed
                    if (!_model.IsModified)
                        return CloseResult.Close;
                    else 
                        return CloseResult.Cancel; // if save failed, then don't lose user data, cancel exit
                }
                else
                {
                    // just close without saving
                    // but first revert changes so we won't be bugging user
                    foreach (var wim in _model.ModifiedWorkItems)
                    {
                        wim.Reset();
                    }
                    return CloseResult.Close;
                }

            }
            else
                return CloseResult.Close;
        }

        public event EventHandler RequestClose;

        public string ShellTitle
        {
            get
            {
                // Path and name are joined with nothing between them, for example project "Main",
                // path "Shared/" and name "Bugs" give "Main :: Shared/Bugs".
                string title = string.Format("{0} :: {1}{2}", _model.ProjectModel.Name,
                    _model.Path, _model.Definition.Name);

                if (IsModified)
                    title += " (modified)";

                return title;
            }
        }

        public object ShellIcon { get; private set; }

        #endregion IShellViewModel implementation

        #region Messaging Handlers
        private void ProcessNewQueryResult(QueryExecutedMessage msg)
        {
            // Message handlers can run off the UI thread, so bindings are refreshed on the UI
            // thread.
            ProcessOnUIThread(() => UpdateViewModel());
        }

        private void ProcessQueryResultModified(QueryResultModifiedMessage msg)
        {
            // it is highly unlikely, that result was changed
            // since modification is done on the same UI thread, unhandled modification can
            // only mean, that another instance of TFS opened and modify it
            ProcessOnUIThread(() => UpdateViewModel());
        }

        private void ProcessNotification(NotificationMessage msg)
        {
            switch (msg.Notification)
            {
                // Only the loading flags change at the start of an update; the other values are
                // refreshed when the result message arrives.
                case QueryModel.WorkItemCollectionUpdatingNotification:
                    RaisePropertyChangedSafe(() => IsLoading);
                    RaisePropertyChangedSafe(() => IsLoaded);
                    break;
            }
        }

        private void UpdateViewModel()
        {
            // Every value that depends on the query model is announced again, because the model
            // does not raise change notices through this view model.
            RaisePropertyChangedSafe(() => UpdateDate);
            RaisePropertyChangedSafe(() => IsLoading);
            RaisePropertyChangedSafe(() => IsLoaded);
            RaisePropertyChangedSafe(() => IsModified);
            RaisePropertyChangedSafe(() => CanBeSaved);
            // The title changes with IsModified, so it is refreshed as well.
            RaisePropertyChangedSafe(() => ShellTitle);
        }

        #endregion Messaging Handlers

    }
}
