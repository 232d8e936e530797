using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Valsato.UI.Core;
using System.Reflection;
using log4net;

namespace Valsato.TrayApp.ViewModel {
	/// <summary>
	/// ViewModel implementation for the about shell
	/// </summary>
	internal class AboutViewModel
		:CoreViewModelBase, IShellViewModel {
		private static readonly ILog _log
			= LogManager.GetLogger(typeof(AboutViewModel));

		/// <summary>
		/// Initializes the view
		/// </summary>
		private void InitializeView() {
			// The version shown is the one carried in this assembly's full name.
			Version = new AssemblyName(GetType().Assembly.FullName).Version.ToString();
		}

		/// <summary>
		/// Initializes a new instance of the AboutViewModel class
		/// </summary>
		public AboutViewModel() {
			InitializeView();
		}

		/// <summary>
		/// Gets the version of this application
		/// </summary>
		public string Version {get; private set;}

		/// <summary>
		/// Gets the title for this shell
		/// </summary>
		public string ShellTitle {
			get {
				return "About Valsato";
			}
		}

		/// <summary>
		/// Gets the icon to use for this shell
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
			// The about window holds no editable state, so it can always close.
			return CloseResult.Close;
		}

		/// <summary>
		/// Event to request the closing of the shell
		/// </summary>
		public event EventHandler RequestClose;
	}
}
