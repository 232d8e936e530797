/*
 * Starts the tray application. It parses command-line options, builds a Unity container, installs
 * an MVVM Light messenger and configures log4net, then checks for Team Explorer and runs the WPF
 * App. Main fixes the order: the container must exist before anything is registered in it, and
 * logging reads the debug flag that parsing sets. Exceptions raised after logging starts are
 * logged as fatal and shown in a message box.
 */
using System;
using System.Windows;
using CommandLine;
using Valsato.Core;
using Valsato.Core.Repository;
using Valsato.TrayApp.Messages;
using Valsato.TrayApp.ViewModel;
using Valsato.TrayApp.ViewModel.Debug;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Unity;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Core;
using log4net.Repository.Hierarchy;
using System.IO;

namespace Valsato.TrayApp
{
	public static class Program
	{
		private static readonly ILog _log = LogManager.GetLogger(typeof(Program));
		private static RuntimeConfiguration _runtimeConfiguration;
		public static App Application { get; private set; }

		private static void InitializeTFSAPI()
		{
			TFSResolver.Init();

			// If the check fails, the process exits with code -10 before any WPF object is
			// created.
			if (TFSResolver.Instance.IsTeamExplorerInstalled == false)
			{
				MessageBox.Show("Team Explorer 2010 is not installed", "Error!", MessageBoxButton.OK);
				Environment.Exit(-10);
			}
		}

		private static void InitializeUnity()
		{
			UnityRepository.InitializeUnityContainter(new UnityContainer());
		}
		
		private static void InitializeMVVMLight()
		{
			var messenger = new Messenger();
			// MVVM Light's ViewModelBase.Cleanup unregisters from Messenger.Default; with this
			// messenger as the default, a closed window's view model leaves no handler behind.
			Messenger.OverrideDefault(messenger);
			DispatcherHelper.Initialize();

			UnityRepository.Container.RegisterInstance(messenger);
		}

		private static ApplicationParameters InitializeCommandLine(string[] args)
		{
			ApplicationParameters result = new ApplicationParameters();

			var parser = new Parser(settings => settings.CaseSensitive = false);
			// Any result other than Parsed ends the process with exit code 1.
			bool parsingResult = parser.ParseArguments(() => result, args).Tag == ParserResultType.Parsed;

			if (parsingResult == false)
			{
				// Failed parsing command line.
				Environment.Exit(1);
			}

			return result;
		}

		private static void InitializeLogging()
		{
			Logger root = ((Hierarchy)LogManager.GetRepository()).Root;
			// Warn by default. Debug mode lowers the level to All and also routes events to the
			// debug view model's appender.
			Level rootLogLevel = Level.Warn;

			if (_runtimeConfiguration.IsInDebugMode)
			{
				rootLogLevel = Level.All;
				DebugViewModel.Initialize(rootLogLevel);
				root.AddAppender(DebugViewModel.Current.AppenderInstance);
			}

			_runtimeConfiguration.LogPath = Path.Combine(Path.GetTempPath(), "Valsato");
			if (Directory.Exists(_runtimeConfiguration.LogPath) == false)
			{
				Directory.CreateDirectory(_runtimeConfiguration.LogPath);
			}

			string fullLogPath = Path.Combine(_runtimeConfiguration.LogPath, "fissumlog.txt");
			
			// The file rolls at 1MB and keeps up to five backups, so logs stay near six megabytes.
			// The threshold matches the root level.
			RollingFileAppender roller = new RollingFileAppender
			{
				ImmediateFlush = true,
				AppendToFile = true,
				RollingStyle = RollingFileAppender.RollingMode.Size,
				MaximumFileSize = "1MB",
				File = fullLogPath,
				MaxSizeRollBackups = 5,
				StaticLogFileName = true,
				Threshold = rootLogLevel,
				Layout = new PatternLayout("%date [%thread] %-5level %logger - %message%newline")
			};
			// log4net appenders need ActivateOptions after their properties are set and before
			// they are used.
			roller.ActivateOptions();

			root.AddAppender(roller);			

			root.Level = rootLogLevel;
			// Marks the repository as configured so loggers write through the appenders added
			// here.
			root.Repository.Configured = true;
		}

		[STAThread]
		public static void Main(string[] args)
		{
			_runtimeConfiguration = new RuntimeConfiguration();

			var appParams = InitializeCommandLine(args);
			_runtimeConfiguration.IsInDebugMode = appParams.IsDebug;

			// The container must exist before the RegisterInstance calls below and in
			// InitializeMVVMLight.
			InitializeUnity();

			UnityRepository.Container.RegisterInstance(_runtimeConfiguration);

			InitializeMVVMLight();
			InitializeLogging();

			_log.Info("Valsato is starting");
			// Only TFS setup and the app run are guarded. Failures in the earlier steps are not
			// caught here.
			try
			{
				InitializeTFSAPI();

				Application = new App(); // It seems it is required to instantiate APP object prior to create any wpf windows.
				Application.InitializeComponent();
				Application.InitializeApplication();
				Application.Run();

				_log.Info("Valsato is shutting down");
			}
			catch (Exception ex)
			{
				_log.Fatal("Unexpected exception", ex);
				// After this message Main returns, ending the process.
				MessageBox.Show("Unexpected error :(. Valsato is stopping", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}
	}
}
