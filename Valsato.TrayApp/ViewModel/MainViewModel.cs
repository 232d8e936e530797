/*
 * Builds the tray menu: favorite projects first, then a Servers submenu, an optional debug-window
 * entry, About and Quit. The constructor builds the favorites and static parts, merges them into
 * MenuItems, and passes Connect for each auto-connect server to ProcessAsync. It then registers
 * for project notifications, so a favorite-status change rebuilds only the favorites part and
 * re-merges it. WorkItemTypeMenuItem is a menu entry that, when clicked, creates a new work item
 * of its type and sends it for display. Window and browser actions are sent as messages through
 * the Messenger resolved from Unity.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Valsato.Core.Repository;
using Valsato.TrayApp.Messages;
using Valsato.TrayApp.Model;
using Valsato.UI.Core;
using Valsato.UI.Core.Menu;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Unity;
using log4net;

namespace Valsato.TrayApp.ViewModel
{
  /// <summary>
  /// Name and Description read straight through to the wrapped model, so they reflect its current
  /// values.
  /// </summary>
  public class WorkItemTypeMenuItem : MenuItemBase
  {
    private WorkItemTypeModel _model;


    internal WorkItemTypeMenuItem(WorkItemTypeModel model)
    {
      _model = model;
      Command = new RelayCommand(() => DoCreateWorkItem());
    }

    public string Name
    {
      get { return _model.Name; }
    }


    public string Description
    {
      get { return _model.Description; }
    }


    /// <summary>
    /// Each click creates a fresh work item model from the type; whoever is registered for
    /// ShowWorkItemMessage shows it.
    /// </summary>
    private void DoCreateWorkItem()
    {
      var workItemModel = WorkItemModel.Create(_model);

      var messenger = UnityRepository.Container.Resolve<Messenger>();
      messenger.Send<ShowWorkItemMessage>(new ShowWorkItemMessage(workItemModel));
    }


    private static readonly ILog _log =
      LogManager.GetLogger(typeof (WorkItemTypeMenuItem));
  }

  internal class MainViewModel : CoreViewModelBase
  {
    private List<IMenuItem> _menuItems;
    private List<IMenuItem> _favoriteMenuItems;
    private List<IMenuItem> _staticCommandsMenuItems;

    private ICommand _aboutValsatoCommand;
    private SimpleMenuItem _serversMenuItem;


    /// <summary>
    /// Favorites are sorted by name, and the separator is added only when at least one exists; with
    /// zero favorites the menu starts directly at Servers.
    /// </summary>
    private void BuildFavoriteMenuItems()
    {
      _favoriteMenuItems = new List<IMenuItem>();
      var list =
        ProjectModel.GetFavoriteProjects().OrderBy(p => p.Name).Select(
          p => new ProjectMenuItem(p, false)).ToList();

      if (list.Count > 0)
      {
        _favoriteMenuItems.AddRange(list);
        _favoriteMenuItems.Add(new SeparatorMenuItem());
      }
    }


    /// <summary>
    /// Within this class it runs only during construction, so the Servers submenu lists the TPC
    /// models present at that moment.
    /// </summary>
    private void BuildStaticCommands()
    {
      _staticCommandsMenuItems = new List<IMenuItem>();
      var tpcModels = TPCModel.GetTPCModels();

      var tpcMenuItemSource = tpcModels.Select(tpcModel => new TPCMenuItem(tpcModel, this));


      _serversMenuItem = new SimpleMenuItem { Header = "Servers", Icon = Program.Application.TFS16Image };
      // ToList runs the lazy Select once, so each TPCMenuItem is created a single time instead of
      // on every enumeration.
      _serversMenuItem.Items = tpcMenuItemSource.ToList();
      _staticCommandsMenuItems.Add(_serversMenuItem);

      _staticCommandsMenuItems.Add(new SeparatorMenuItem());

      var config = UnityRepository.Container.Resolve<RuntimeConfiguration>();
      // The debug-window entry appears only when the runtime configuration reports debug mode.
      if (config.IsInDebugMode)
      {
        _staticCommandsMenuItems.Add(new SimpleMenuItem
                                       {
                                         Header = "Debug window",
                                         Icon = Program.Application.Bug16Image,
                                         Command = new RelayCommand(DoShowDebugWindow)
                                       });
      }

      _staticCommandsMenuItems.Add(new SimpleMenuItem
                                     {
                                       Header = "About Valsato...",
                                       Icon = Program.Application.Info16Image,
                                       Command = new RelayCommand(DoShowAboutValsatoWindow)
                                     });

      _staticCommandsMenuItems.Add(new SimpleMenuItem
                                     {
                                       Header = "Quit",
                                       Command = new RelayCommand(DoQuitValsato)
                                     });
    }

    /// <summary>
    /// A new list is built each time, favorites before static commands, and the property change
    /// makes bindings re-read MenuItems.
    /// </summary>
    private void RebuildMenuItems()
    {
      _menuItems = new List<IMenuItem>();
      _menuItems.AddRange(_favoriteMenuItems);
      _menuItems.AddRange(_staticCommandsMenuItems);

      RaisePropertyChangedSafe(() => MenuItems);
    }


    private void InitializeViewModel()
    {
      _aboutValsatoCommand = new RelayCommand(DoShowAboutValsatoWindow);

      // Both parts must exist before RebuildMenuItems, which passes both lists to AddRange and
      // would throw on a null.
      BuildFavoriteMenuItems();
      BuildStaticCommands();
      RebuildMenuItems();

      var tpcModels = TPCModel.GetTPCModels();
      foreach (var tpcModel in tpcModels)
      {
        if (tpcModel.AutoConnect)
        {
          var modelToLoad = tpcModel;
          // Only servers marked AutoConnect are connected here, each through its own ProcessAsync
          // call.
          ProcessAsync(() => modelToLoad.Connect());
        }
      }
    }


    private void ProcessNotification(NotificationMessage notification)
    {
      // Other notifications sent with this token are ignored; the static part and its Servers
      // submenu are reused unchanged.
      if (notification.Notification == ProjectModel.FavoriteStatusChangedNotification)
      {
        ProcessOnUIThread(() =>
                                 {
                                   BuildFavoriteMenuItems();
                                   RebuildMenuItems();
                                 });
      }
    }


    private void InitializeEvents()
    {
      var messenger = UnityRepository.Container.Resolve<Messenger>();
      // Registered with a token, so only messages sent with ProjectModelMessageToken reach this
      // handler.
      messenger.Register<NotificationMessage>(this, ProjectModel.ProjectModelMessageToken,
                                              ProcessNotification);
    }


    /// <summary>
    /// Menu lists are built before registering, so a notification arriving right away finds
    /// _staticCommandsMenuItems ready for the merge.
    /// </summary>
    public MainViewModel()
    {
      InitializeViewModel();
      InitializeEvents();
    }


    private void DoShowDebugWindow()
    {
      var messenger = UnityRepository.Container.Resolve<Messenger>();
      messenger.Send<ShowDebugWindowMessage>(new ShowDebugWindowMessage());
    }


    private void DoShowAboutValsatoWindow()
    {
      var messenger = UnityRepository.Container.Resolve<Messenger>();
      messenger.Send<ShowAboutWindowMessage>(new ShowAboutWindowMessage());
    }


    private void DoQuitValsato()
    {
      // Quit shuts the application down directly rather than sending a message.
      Program.Application.Shutdown();
    }


    public ICommand LoadedCommand { get; private set; }


    /// <summary>
    /// Returns the list built by the last RebuildMenuItems; each rebuild replaces it instead of
    /// changing it in place.
    /// </summary>
    public IEnumerable<IMenuItem> MenuItems
    {
      get { return _menuItems; }
    }


    private static readonly ILog _log =
      LogManager.GetLogger(typeof(MainViewModel));
  }
}
