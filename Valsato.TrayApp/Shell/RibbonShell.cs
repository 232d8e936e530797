using Valsato.TrayApp.ViewModel;
using System.Windows.Controls.Ribbon;
using log4net;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Valsato.TrayApp.Shell {
	/// <summary>
	/// Window class for the ribbon shell
	/// </summary>
	internal partial class RibbonShell : RibbonWindow, IShellWindow {

		/// <summary>
		/// Initializes a new instance of the RibbonShell class
		/// </summary>
		public RibbonShell() {
			InitializeComponent();
		}
		
		/// <summary>
		/// After the window is closed
		/// </summary>
		/// <param name="e">EventArgs</param>
		protected override void OnClosed(EventArgs e) {
			// Cleanup runs after the window has closed, so the view model is not torn down while
			// QueryClose might still cancel the close.
			base.OnClosed(e);
			var viewModel = ViewModel;
			if (viewModel != null) {
				viewModel.Cleanup();
			}
			// A view model shown again (the debug log) must not close this closed window.
			UnregisterEvents();
			Program.Application.RemoveFromWindowList(this);
		}

		/// <summary>
		/// Before the window is closed
		/// </summary>
		/// <param name="e">CancelEventArgs</param>
		protected override void OnClosing(CancelEventArgs e) {
			base.OnClosing(e);
			var viewModel = ViewModel;
			if (viewModel != null) {
				// Any result other than Close cancels the close, which keeps the window open when
				// a save fails.
				e.Cancel = (viewModel.QueryClose() != CloseResult.Close);
			}
		}

		/// <summary>
		/// Unregister events
		/// </summary>
		private void UnregisterEvents() {
			if (ViewModel != null) {
				ViewModel.RequestClose -= ViewModel_RequestClose;
			}
		}

		/// <summary>
		/// Register events
		/// </summary>
		private void RegisterEvents() {
			ViewModel.RequestClose += ViewModel_RequestClose;
		}

		/// <summary>
		/// Request close event handler
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">EventArgs</param>
		private void ViewModel_RequestClose(object sender, EventArgs e) {
			Close();
		}

		/// <summary>
		/// Gets/sets the ViewModel associated with this view
		/// </summary>
		public IShellViewModel ViewModel {
			get { return DataContext as IShellViewModel; }
			set {
				// The handler is detached from the old view model before the DataContext changes,
				// so a replaced view model can no longer close this window.
				UnregisterEvents();
				DataContext = value;
				RegisterEvents();
			}
		}
	}
}
