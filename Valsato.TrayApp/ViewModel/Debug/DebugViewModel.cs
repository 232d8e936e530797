/*
 * Collects log4net events into an observable list that a debug shell window displays. Initialize
 * must run first: it creates the single Current instance and a nested appender bound to it with
 * the given threshold, then activates that appender. The appender forwards each event to
 * AppendLog, which wraps it and adds it to LogEvents on the UI thread. The commands clear the
 * list, raise RequestClose, or send open-link messages through the Messenger resolved from Unity.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Unity;
using Valsato.Core.Repository;
using Valsato.TrayApp.Messages;
using log4net.Appender;
using log4net.Core;
using Valsato.UI.Core;

namespace Valsato.TrayApp.ViewModel.Debug
{
  internal class DebugViewModel : CoreViewModelBase, IShellViewModel
  {
    #region Properties
    public ICommand OpenLogFolderCommand { get; private set; }
    public ICommand ClearLogCommand { get; private set; }
    public ICommand CloseCommand { get; private set; }
    public ICommand GoToIssueTracker { get; private set; }

    /// <summary>
    /// Null until Initialize assigns the appender created for this instance.
    /// </summary>
    internal IAppender AppenderInstance { get; private set; }


    public ObservableCollection<LoggingEventViewModel> LogEvents { get; private set; }


    /// <summary>
    /// Set only by Initialize; calling Initialize again replaces the instance, and the earlier
    /// instance keeps its own appender and list.
    /// </summary>
    public static DebugViewModel Current { get; private set; }


    #endregion Properties

    #region Constructors
    /// <summary>
    /// Private, so the only way to get an instance is Initialize.
    /// </summary>
    private DebugViewModel()
    {
      LogEvents = new ObservableCollection<LoggingEventViewModel>();

      OpenLogFolderCommand = new RelayCommand(() => DoOpenLogFolder());
      ClearLogCommand = new RelayCommand(() => DoClearLog());
      CloseCommand = new RelayCommand(() => DoClose());
      GoToIssueTracker = new RelayCommand(() => DoGoToIssueTracker());
    }

    #endregion Constructors

    #region Set-Up

    /// <summary>
    /// Instantiates a DebugViewModel class and adds
    /// an Appender attached to the new ViewModel instance.
    /// </summary>
    /// <param name="logLevel"></param>
    public static void Initialize(Level logLevel)
    {
      Current = new DebugViewModel();

      // AppenderSkeleton drops events below Threshold before Append is reached, so logLevel
      // decides what the window ever sees.
      Appender appender = new Appender(Current)
      {
        Threshold = logLevel
      };
      Current.AppenderInstance = appender;
      // ActivateOptions is called after Threshold is set, so the appender is activated with its
      // final settings.
      appender.ActivateOptions();
    }
    #endregion Set-Up


    #region Methods
    /// <summary>
    /// An Appender is supplied with log info through this method.
    /// </summary>
    /// <param name="loggingEvent"></param>
    public void AppendLog(LoggingEvent loggingEvent)
    {
      // The wrapping runs on whatever thread logged the event; only the collection change is moved
      // to the UI thread.
      LoggingEventViewModel lgEvent = new LoggingEventViewModel(loggingEvent);

      /* CheckBeginInvokeOnUI - The method checks whether it is running on 
       * the Ui thread already. If is so, it performs the action. If not, 
       * BeginInvoke is performed with the action given as a parameter. */
      DispatcherHelper.CheckBeginInvokeOnUI(() => AppendLogSync(lgEvent));
    }


    /// <summary>
    /// Runs on the UI thread, where views bound to LogEvents receive its CollectionChanged
    /// notifications.
    /// </summary>
    private void AppendLogSync(LoggingEventViewModel lgEvent)
    {
      LogEvents.Add(lgEvent);
    }


    private void DoClose()
    {
      // With no subscriber the event is null, so the check prevents a NullReferenceException.
      if (RequestClose != null)
        RequestClose(this, EventArgs.Empty);
    }


    private void DoGoToIssueTracker()
    {
      var messenger = UnityRepository.Container.Resolve<Messenger>();
      messenger.Send<OpenLinkInBrowserMessage>(new OpenLinkInBrowserMessage(new Uri("http://tracker.example/workitem/list/basic")));
    }


    private void DoOpenLogFolder()
    {
      var messenger = UnityRepository.Container.Resolve<Messenger>();
      var runtimeConfiguration = UnityRepository.Container.Resolve<RuntimeConfiguration>();

      var uri = new Uri("file://" + runtimeConfiguration.LogPath);
      messenger.Send<OpenLinkInBrowserMessage>(new OpenLinkInBrowserMessage(uri));
    }


    private void DoClearLog()
    {
      LogEvents.Clear();
      // Clear already raises CollectionChanged; the extra notice also refreshes bindings to the
      // LogEvents property itself.
      RaisePropertyChangedSafe(() => LogEvents);
    }
    #endregion Methods


    #region Nested Classes
    private class Appender : AppenderSkeleton
    {
      #region Fields
      DebugViewModel _viewModel;

      #endregion Fields
      #region Constructors
      public Appender(DebugViewModel viewModel)
      {
        if (viewModel == null)
          throw new ArgumentNullException("viewModel", "viewModel is null.");

        _viewModel = viewModel;
      }
      #endregion Constructors


      #region Methods
      /// <summary>
      /// AppenderSkeleton calls this only for events that passed its threshold and filters.
      /// </summary>
      protected override void Append(LoggingEvent loggingEvent)
      {
        _viewModel.AppendLog(loggingEvent);
      }
      #endregion Methods
    }
    #endregion Nested Classes


    #region IShellViewModel
    public string ShellTitle
    {
      get { return "Debug logs"; }
    }


    public object ShellIcon
    {
      get { return Program.Application.Bug16Image; }
    }


    public CloseResult QueryClose()
    {
      // The debug window never vetoes closing.
      return CloseResult.Close;
    }


    public event EventHandler RequestClose;
    #endregion IShellViewModel
  }
}
