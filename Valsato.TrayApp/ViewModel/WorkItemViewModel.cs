using System;
using System.Windows.Input;
using Valsato.Core.Repository;
using Valsato.TrayApp.Messages;
using Valsato.TrayApp.Model;
using Valsato.UI.Core;
using log4net;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using GalaSoft.MvvmLight.Messaging;


namespace Valsato.TrayApp.ViewModel {
	/// <summary>
	/// ViewModel class for a work item
	/// </summary>
	internal class WorkItemViewModel
		: CoreViewModelBase, IShellViewModel {
		private static readonly ILog _log
			= LogManager.GetLogger(typeof(WorkItemViewModel));

		/// <summary>
		/// Defines the associated model for this ViewModel
		/// </summary>
		private WorkItemModel _workItemModel;

		/// <summary>
		/// Gets the work item model associated with this work item viewmodel
		/// </summary>
		public WorkItemModel WorkItemModel {
			get { return _workItemModel; }
		}

		/// <summary>
		/// Command to close the work item
		/// </summary>
		public ICommand CloseCommand {get; private set;}

		/// <summary>
		/// Command to refresh the work item
		/// </summary>
		public ICommand RefreshCommand {get; private set;}

		/// <summary>
		/// Command to reset the work item
		/// </summary>
		public ICommand ResetCommand {get; private set;}

		/// <summary>
		/// Command to save the work item
		/// </summary>
		public ICommand SaveCommand {get; private set;}

		/// <summary>
		/// Command to open the work item in TSWA
		/// </summary>
		public ICommand OpenWorkItemInTSWACommand {get; private set;}

		/// <summary>
		/// Initializes a new instance of the WorkItemViewModel class
		/// </summary>
		/// <param name="workItemModel">WorkItemModel associated with this view</param>
		/// <exception cref="ArgumentNullException">workItemModel is null</exception>
		public WorkItemViewModel(WorkItemModel workItemModel)
			: base() {
			// The model is dereferenced by every property and command predicate, so a null is
			// rejected here rather than failing later inside a binding.
			if (workItemModel == null) {
				throw new ArgumentNullException("workItemModel", "workItemModel is null.");
			}
			_workItemModel = workItemModel;
			// This subscription keeps the view model alive as long as the model; Cleanup removes
			// it, so the two must stay paired.
			_workItemModel.FieldChanged += _workItemModel_FieldChanged;

			// Refresh and Reset are mutually exclusive: refreshing is allowed only with no pending
			// edits, so edits are never silently overwritten.
			RefreshCommand = new RelayCommand(
				() => DoRefresh(),
				() => IsModified == false
			);
			ResetCommand = new RelayCommand(
				() => DoReset(),
				() => IsModified == true
			);
			SaveCommand = new RelayCommand(
				() => DoSave(),
				() => CanBeSaved == true
			);
			// A new work item has no server id yet, so there is nothing to open in the browser
			// until it has been saved.
			OpenWorkItemInTSWACommand = new RelayCommand(
				() => DoOpenWorkItemInTSWA(),
				() => WorkItemModel.IsNew == false
			);

			CloseCommand = new RelayCommand(() => DoClose());
		}

		/// <summary>
		/// Returns null when no recipient sets Response; callers compare with true, so null counts
		/// as a refusal.
		/// </summary>
		private bool? AskUser(string title, string message) {
			var request = new UserSimpleRequestMessage {
				Title = title,
				Message = message
			};
			var messenger = UnityRepository.Container.Resolve<Messenger>();
			messenger.Send(request);
			return request.Response;
		}

		private void DoRefresh() {
			WorkItemModel.Refresh();
		}

		private void DoClose() {
			var handler = RequestClose;
			if (handler != null) {
				handler(this, EventArgs.Empty);
			}
		}

		private void DoReset() {
			var response = AskUser("Confirmation", "Would you like to revert your changes?");
			if (response == true) {
				WorkItemModel.Reset();
			}
		}

		private void DoOpenWorkItemInTSWA() {
			var url = _workItemModel.GetTSWAUri();
			if (url != null) {
				var messenger = UnityRepository.Container.Resolve<Messenger>();
				messenger.Send(new OpenLinkInBrowserMessage(url));
			}
		}

		private void DoSave() {
            // Save takes a list of models; a single-element array saves just this one.
            WorkItemModel.Save(new WorkItemModel[] { WorkItemModel });
		}

		/// <summary>
		/// Each of these properties is read from the model, so every field change must re-raise all
		/// of them or the bindings show stale values.
		/// </summary>
		private void _workItemModel_FieldChanged(object sender, WorkItemEventArgs e) {
			RaisePropertyChangedSafe(() => IsModified);
			RaisePropertyChangedSafe(() => CanBeSaved);
			RaisePropertyChangedSafe(() => IsValid);
			RaisePropertyChangedSafe(() => ShellTitle);
			RaisePropertyChangedSafe(() => HasSaveError);
		}

		/// <summary>
		/// Gets a value indicating whether the model has been modified
		/// </summary>
		public bool IsModified {
			get { return _workItemModel.IsModified; }
		}

		/// <summary>
		/// Gets a value indicating whether the model can be saved
		/// </summary>
		public bool CanBeSaved {
			get { return _workItemModel.CanBeSaved; }
		}

		/// <summary>
		/// Gets a value indicating whether the model has a save error
		/// </summary>
		public bool HasSaveError {
			get { return _workItemModel.HasSaveError; }
		}

		/// <summary>
		/// Gets a value indicating whether the model is valid
		/// </summary>
		public bool IsValid {
			get { return _workItemModel.IsValid; }
		}

		/// <summary>
		/// Gets the name of the associated work item type
		/// </summary>
		public string WorkItemType {
			get { return _workItemModel.WorkItem.Type.Name; }
		}

		/// <summary>
		/// Editor cleanup
		/// </summary>
		public override void Cleanup() {
			base.Cleanup();
			// Without this the model would keep calling into a closed editor.
			_workItemModel.FieldChanged -= _workItemModel_FieldChanged;
		}

		/// <summary>
		/// Gets the title of the associated shell view
		/// </summary>
		public string ShellTitle {
			get {
				if (_workItemModel.IsNew) {
					return string.Format(
                        "{0} :: New {1}",
						_workItemModel.WorkItem.Project.Name,
						_workItemModel.WorkItem.Type.Name
					);
				} else {
					var title = string.Format(
						"{0} :: #{1} {2}",
                        _workItemModel.WorkItem.Project.Name,
                        _workItemModel.Id.Id,
                        _workItemModel.WorkItem.Title
					);
					// The marker is added only to saved items; a new item's title never shows it.
					if (IsModified) {
						title += " (modified)";
					}
					return title;
				}
			}
		}

		/// <summary>
		/// Gets the icon associated witht the shell view
		/// </summary>
		public object ShellIcon {
			get {
				return Program.Application.TFS16Image;
			}
		}

		/// <summary>
		/// Notifies the shell that it needs to close
		/// Determines if the shell can be closed
		/// </summary>
		/// <returns>Flag incidicating if the shell can be closed</returns>
		public CloseResult QueryClose() {
			// Declining the save reverts the edits, so closing never leaves unsaved changes behind
			// in the model.
			if (IsModified) {
				var response = AskUser("Confirmation", "Save result before closing?");
				if (response == true) {
					WorkItemModel.Save(new WorkItemModel[] { _workItemModel });
					// A failed save leaves the model modified, and the close is then cancelled so
					// the user can fix the error.
					if (_workItemModel.IsModified == false) {
						return CloseResult.Close;
					} else {
						return CloseResult.Cancel;
					}
				} else {
					_workItemModel.Reset();
					return CloseResult.Close;
				}
			} else {
				return CloseResult.Close;
			}
		}

		/// <summary>
		/// Event to request the closing of the shell
		/// </summary>
		public event EventHandler RequestClose;
	}
}
