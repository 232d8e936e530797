/*
 * Runs the WPF tray application: InitializeApplication loads the configuration file, the models
 * and the shared images, subscribes to messenger messages, and then creates the main shell with
 * its view model. Each Show message opens a RibbonShell for a query, work item or the debug view,
 * or brings back the window already showing it. That window is found by scanning _windows for a
 * shell whose view model has the wanted type and identity. Shells leave the list through
 * RemoveFromWindowList. The configuration is saved when the application exits.
 */
namespace Valsato.TrayApp {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media.Animation;
    using Valsato.Core.Repository;
    using Valsato.TrayApp.Lib;
    using Valsato.TrayApp.Messages;
    using Valsato.TrayApp.Model;
    using Valsato.TrayApp.Shell;
    using Valsato.TrayApp.ViewModel;
    using Valsato.TrayApp.ViewModel.Debug;
    using Valsato.UI.Core;
    using GalaSoft.MvvmLight.Messaging;
    using Unity;
    
    
    /// <summary>
    /// App
    /// </summary>
    public partial class App : System.Windows.Application {
        
        /// <summary>
        /// Shell windows opened by the message handlers and not yet removed. It is created in
        /// InitializeModels, so it is null until InitializeApplication has run, and every handler
        /// that reads it depends on that.
        /// </summary>
        private System.Collections.Generic.List<Shell.IShellWindow> _windows;

        /// <summary>
        /// The configuration is initialized first, before TPCModel.InitializeFromConfig in
        /// InitializeModels. The messenger handlers are registered after the window list exists, so
        /// no handler can run against a null list.
        /// </summary>
        public void InitializeApplication()
        {
            InitializeConfiguration();
            InitializeModels();
            InitializeMedia();
            InitializeMessageRegistration();
            // The main window is a RootShell with a fresh MainViewModel; it is not added to
            // _windows, so the Show handlers never find or reuse it.
            this.MainWindow = new RootShell();
            this.MainWindow.DataContext = new MainViewModel();
        }
        
        /// <summary>
        /// Each image is loaded once from the application's Media resources and shared through the
        /// read-only properties below. They stay null until InitializeApplication runs.
        /// </summary>
        private void InitializeMedia()
        {
            this.Favorite16Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Media/fav16.png"));
            this.NotFavorite16Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Media/notfav16.png"));
            this.TFS16Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Media/tfs16.png"));
            this.TFS16DisabledImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Media/tfs_disabled16.png"));
            this.Refresh16Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Media/Refresh16.png"));
            this.Refresh32Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Media/Refresh32.png"));
            this.QueryTypeList16Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Media/QueryType_List16.png"));
            this.QueryTypeOneHop16Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Media/QueryType_OneHop16.png"));
            this.QueryTypeTree16Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Media/QueryType_Tree16.png"));
            this.New16Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Media/New16.png"));
            this.Folder16Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Media/folder16.png"));
            this.Info16Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Media/Info16.png"));
            this.Bug16Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Media/bug16.png"));            
        }

        private void InitializeConfiguration()
        {
            // The file "valsato.config" sits directly in the user's local application data folder,
            // so each Windows user has their own configuration.
            string configPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "valsato.config");
            ConfigurationRepository.IntializeRepository(configPath);
        }

        private void SaveConfiguration()
        {
            ConfigurationRepository.Current.SaveConfiguration();
        }

        private void InitializeModels()
        {
            _windows = new List<Shell.IShellWindow>();
            TPCModel.InitializeFromConfig();
        }

        private void InitializeMessageRegistration()
        {
            // One Messenger instance is resolved from the Unity container, so senders must use the
            // same registered instance for these handlers to receive their messages.
            var messenger = UnityRepository.Container.Resolve<Messenger>();
            messenger.Register<OpenLinkInBrowserMessage>(this, message => HandleOpenLinkInBrowseMessage(message.Uri));
            // The handler writes its answer into the message object itself, so the sender reads
            // Response from the same instance after sending.
            messenger.Register<UserSimpleRequestMessage>(this, message => HandleSimpleRequestMessage(message));
            messenger.Register<ShowAboutWindowMessage>(this, message => HandleShowAboutWindowMessage(message));
            messenger.Register<ShowQueryMessage>(this, message => HandleShowQueryMessage(message));
            messenger.Register<ShowWorkItemMessage>(this, message => HandleShowWorkItemMessage(message));
            messenger.Register<ShowDebugWindowMessage>(this, message => HandleShowDebugMessage(message));
        }

        private void HandleShowWorkItemMessage(ShowWorkItemMessage message)
        {
            // A new work item has no saved identity to match against, so each request for one
            // always opens its own window.
            if (message.WorkItem.IsNew)
            {
                var newShell = new RibbonShell();
                newShell.ViewModel = new WorkItemViewModel(message.WorkItem);
                newShell.Show();
                _windows.Add(newShell);
                return;
            }

            // An open window is reused when its work item has the same Id. The static Equals
            // compares the two values even when they are boxed, and returns true when both are
            // null.
            var existing = GetShellWindows<WorkItemViewModel>()
                .FirstOrDefault(t => Equals(t.Item2.WorkItemModel.Id, message.WorkItem.Id));
            if (existing == null)
            {
                var shell = new RibbonShell();
                shell.ViewModel = new WorkItemViewModel(message.WorkItem);
                shell.Show();
                _windows.Add(shell);
                return;
            }

            // A minimized window is restored before activation, so that activating it brings it
            // back on screen.
            if (existing.Item1.WindowState == WindowState.Minimized)
            {
                existing.Item1.WindowState = WindowState.Normal;
            }
            existing.Item1.Activate();
        }

        private void HandleShowQueryMessage(ShowQueryMessage message)
        {
            // Queries are matched by Id, so at most one window per query is opened through this
            // handler.
            var existing = GetShellWindows<QueryViewModel>()
                .FirstOrDefault(t => t.Item2.Model.Id == message.Query.Id);
            if (existing == null)
            {
                var shell = new RibbonShell();
                shell.ViewModel = new QueryViewModel(message.Query);
                shell.Show();
                _windows.Add(shell);
                return;
            }

            if (existing.Item1.WindowState == WindowState.Minimized)
            {
                existing.Item1.WindowState = WindowState.Normal;
            }
            existing.Item1.Activate();
        }

        private void HandleSimpleRequestMessage(UserSimpleRequestMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message", "message is null.");
            }

            // With Yes/No buttons the result maps to true or false. Any other result leaves
            // Response null, meaning no answer.
            var result = MessageBox.Show(message.Message, message.Title, MessageBoxButton.YesNo);
            switch (result)
            {
                case MessageBoxResult.Yes:
                    message.Response = true;
                    break;
                case MessageBoxResult.No:
                    message.Response = false;
                    break;
                default:
                    message.Response = null;
                    break;
            }
        }

        private void HandleOpenLinkInBrowseMessage(Uri uri)
        {
            // The URI is handed to the shell with the Open verb, so it is opened by whatever
            // program is registered for its scheme, typically the default browser.
            var startInfo = new ProcessStartInfo(uri.ToString()) { Verb = "Open" };
            Process.Start(startInfo);
        }

        private void HandleShowAboutWindowMessage(ShowAboutWindowMessage message)
        {
            // ShowDialog blocks until the About window closes, and this window is not tracked in
            // _windows.
            var aboutWindow = new Windows.AboutWindow();
            aboutWindow.ShowDialog();
        }

        private void HandleShowDebugMessage(ShowDebugWindowMessage message)
        {
            // Only one debug window is kept: the first tracked shell with a DebugViewModel is
            // reused. A new shell always gets the shared DebugViewModel.Current instance.
            var existing = GetShellWindows<DebugViewModel>().FirstOrDefault();
            if (existing == null)
            {
                var shell = new RibbonShell();
                shell.ViewModel = DebugViewModel.Current;
                shell.Show();
                _windows.Add(shell);
                return;
            }

            if (existing.Item1.WindowState == WindowState.Minimized)
            {
                existing.Item1.WindowState = WindowState.Normal;
            }
            existing.Item1.Activate();
        }

        public System.Windows.Controls.Image CreateImage(string imageKey)
        {
            var uri = new Uri(string.Format("pack://application:,,,/Media/{0}.png", imageKey));
            var bitmap = new System.Windows.Media.Imaging.BitmapImage(uri);
            return new System.Windows.Controls.Image { Source = bitmap };
        }

        public System.Windows.Media.Imaging.BitmapSource Favorite16Image { get; private set; }

        public System.Windows.Media.Imaging.BitmapSource NotFavorite16Image { get; private set; }

        public System.Windows.Media.Imaging.BitmapSource TFS16Image { get; private set; }

        public System.Windows.Media.Imaging.BitmapSource TFS16DisabledImage { get; private set; }

        public System.Windows.Media.Imaging.BitmapSource Refresh16Image { get; private set; }

        public System.Windows.Media.Imaging.BitmapSource Refresh32Image { get; private set; }

        public System.Windows.Media.Imaging.BitmapSource QueryTypeList16Image { get; private set; }

        public System.Windows.Media.Imaging.BitmapSource QueryTypeOneHop16Image { get; private set; }

        public System.Windows.Media.Imaging.BitmapSource QueryTypeTree16Image { get; private set; }

        public System.Windows.Media.Imaging.BitmapSource New16Image { get; private set; }

        public System.Windows.Media.Imaging.BitmapSource Folder16Image { get; private set; }

        public System.Windows.Media.Imaging.BitmapSource Info16Image { get; private set; }

        public System.Windows.Media.Imaging.BitmapSource Bug16Image { get; private set; }

        /// <summary>
        /// The query is lazy and reads _windows each time it is enumerated. It yields only shells
        /// that are WPF Windows and whose ViewModel is of type VIEWMODEL, paired with that view
        /// model cast to the type.
        /// </summary>
        private IEnumerable<Tuple<Window, VIEWMODEL>> GetShellWindows<VIEWMODEL>() where VIEWMODEL : CoreViewModelBase
        {
            return from window in _windows
                   let typedViewModel = window.ViewModel as VIEWMODEL
                   let w = window as Window
                   where typedViewModel != null && w != null
                   select new Tuple<Window, VIEWMODEL>(w, typedViewModel);
        }

        /// <summary>
        /// Non-Window arguments are rejected with ArgumentException. Removing a shell that is not
        /// in the list does nothing.
        /// </summary>
        internal void RemoveFromWindowList(Shell.IShellWindow window)
        {
            var w = window as Window;
            if (w == null)
            {
                throw new ArgumentException("Must be of type Window", "window");
            }
            _windows.Remove(window);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // The configuration is saved after the base exit handling, on every normal application
            // exit.
            base.OnExit(e);
            SaveConfiguration();
        }
    }
}
