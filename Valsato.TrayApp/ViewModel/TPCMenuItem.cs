using Valsato.Core.Repository;
using Valsato.TrayApp.Lib;
using Valsato.TrayApp.Messages;
using Valsato.TrayApp.Model;
using Valsato.UI.Core.Menu;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valsato.TrayApp.ViewModel {
	/// <summary>
	/// Menu item implementation for a Team Project Collection
	/// </summary>
	internal class TPCMenuItem
		: MenuItemBase {
		private static readonly ILog _log
			= LogManager.GetLogger(typeof(TPCMenuItem));

		/// <summary>
		/// Main viewmodel reference
		/// </summary>
		private MainViewModel _mainViewModel;

		/// <summary>
		/// Menu item to handle a manual (re)connect
		/// </summary>
		private SimpleMenuItem _connectMenuItem;

		/// <summary>
		/// Menu item to turn on auto connect
		/// </summary>
		private SimpleMenuItem _connectAtStartupMenuItem;

		/// <summary>
		/// Menu item to turn off auto connect
		/// </summary>
		private SimpleMenuItem _doNotConnectAtStartupMenuItem;

		/// <summary>
		/// Menu item to force a full refresh of project list and queries
		/// </summary>
		private SimpleMenuItem _refreshMenuItem;

		/// <summary>
		/// Last known sync state for the TPCModel
		/// </summary>
		private TPCState _currentState;

		/// <summary>
		/// Initializes a new instance of the TPCMenuItem class
		/// </summary>
		/// <param name="tpcModel">TPCModel reference</param>
		/// <param name="mainViewModel">MainViewModel reference</param>
		public TPCMenuItem(TPCModel tpcModel, MainViewModel mainViewModel) {
			// Starts out disconnected with the disabled icon until the first state message
			// arrives.
			IsConnected = false;
			Icon = Program.Application.TFS16DisabledImage;
			_currentState = TPCState.Disconnected;
			TPCModel = tpcModel;
			_mainViewModel = mainViewModel;
			// The submenu must exist before any state message is handled, because
			// HandleStateMessage touches _connectMenuItem.
			FillSubmenu();
			var messenger = UnityRepository.Container.Resolve<Messenger>();
			// Registering with the collection Uri as token means only state messages for this
			// collection reach this item.
			messenger.Register<TPCStateMessage>(this, tpcModel.Uri, HandleStateMessage);
		}
		
		/// <summary>
		/// Clears the project menu
		/// </summary>
		private void ClearProjectMenu() {
			Items = new List<IMenuItem>();
			RaisePropertyChangedSafe(() => Items);
		}

		/// <summary>
		/// Refreshes the auto connect menu item visibility
		/// </summary>
		private void RefreshAutoConnectMenuItemVisibility() {
			// Exactly one of the two auto-connect items is visible at a time; both share one
			// toggle command.
			_doNotConnectAtStartupMenuItem.Visible = TPCModel.AutoConnect;
			_connectAtStartupMenuItem.Visible = !TPCModel.AutoConnect;
		}

		/// <summary>
		/// Fills the sub menu of this menu item
		/// </summary>
		private void FillSubmenu() {
			var menuItemList = new List<IMenuItem>();
			// Projects are listed only after authentication, sorted by name, and followed by a
			// separator before the connection items.
			if (TPCModel.HasAuthenticated) {
				menuItemList.AddRange(
					TPCModel.ProjectList
						.OrderBy(pm => pm.Name)
						.Select(pm => new ProjectMenuItem(pm, true))
				);
				menuItemList.Add(new SeparatorMenuItem());
			}
			var autoConnectCommand = new RelayCommand(
				() => DoSwitchAutoConnect()
			);
			_connectMenuItem = new SimpleMenuItem {
				Header = "Connect",
				IsEnabled = (IsConnected == false),
				Command = new RelayCommand(
					() => DoConnect()
				)
			};
			_connectAtStartupMenuItem = new SimpleMenuItem {
				Header = "Auto connect at startup",
				Command = autoConnectCommand
			};
			_doNotConnectAtStartupMenuItem = new SimpleMenuItem {
				Header = "Do not connect at startup",
				Command = autoConnectCommand
			};
			RefreshAutoConnectMenuItemVisibility();
			menuItemList.Add(_connectMenuItem);
			menuItemList.Add(_connectAtStartupMenuItem);
			menuItemList.Add(_doNotConnectAtStartupMenuItem);
			Items = menuItemList;
			RaisePropertyChangedSafe(() => Items);
		}

		/// <summary>
		/// Handle the state message
		/// </summary>
		/// <param name="message">State message</param>
		private void HandleStateMessage(TPCStateMessage message) {
			// Repeated messages with the same state are ignored, so the submenu is rebuilt only on
			// a real change.
			if (message.State == _currentState) {
				return;
			}
			_currentState = message.State;
			switch (_currentState) {
				case TPCState.Disconnected:
					IsConnected = false;
					IsUpdating = false;
					break;
				case TPCState.Connecting:
					IsConnected = false;
					IsUpdating = true;
					break;
				case TPCState.Updating:
					IsConnected = true;
					IsUpdating = true;
					break;
				case TPCState.UpToDate:
					IsConnected = true;
					IsUpdating = false;
					break;
				default:
					IsConnected = false;
					IsUpdating = false;
					break;
			}
			// The submenu is rebuilt only once updating has finished, so it never shows a
			// half-loaded project list.
			if (IsUpdating == false) {
				FillSubmenu();
			}
			RaisePropertyChangedSafe(() => IsConnected);
			RaisePropertyChangedSafe(() => IsUpdating);
			// The Connect item is offered only while disconnected.
			_connectMenuItem.Visible = (IsConnected == false);
			if (IsConnected) {
				Icon = Program.Application.TFS16Image;
			} else {
				Icon = Program.Application.TFS16DisabledImage;
			}
		}
		
		/// <summary>
		/// Do the actual connect
		/// </summary>
		private void DoConnect() {
			// The connect runs through ProcessAsync rather than directly in the menu command
			// handler.
			ProcessAsync(() => TPCModel.Connect());
		}

		/// <summary>
		/// Switches the auto connect functionality
		/// </summary>
		private void DoSwitchAutoConnect() {
			TPCModel.AutoConnect = !TPCModel.AutoConnect;
			RefreshAutoConnectMenuItemVisibility();
		}

		/// <summary>
		/// Gets the TPCModel instance
		/// </summary>
		public TPCModel TPCModel {get; private set;}

		/// <summary>
		/// Gets a flag indicating that the plugin is updating
		/// </summary>
		public bool IsUpdating {get; private set;}

		/// <summary>
		/// Gets a flag indicating the connection status
		/// </summary>
		public bool IsConnected {get; private set;}
	}
}
