/*
 * Shell window whose view model lives in its DataContext; once closed, it has that view model
 * clean up and removes itself from the application's window list.
 */
using System;
using Valsato.TrayApp.ViewModel;

namespace Valsato.TrayApp.Shell
{
    /// <summary>
    /// Interaction logic for RootShell.xaml
    /// </summary>
    internal partial class RootShell : IShellWindow
    {
        public RootShell()
        {
            InitializeComponent();
        }

        public IShellViewModel ViewModel
        {
            get
            {
                // The `as` cast yields null when DataContext is unset or of another type.
                return DataContext as IShellViewModel;
            }
            set
            {
                DataContext = value;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if ( ViewModel != null )
            {
                ViewModel.Cleanup();
            }
            // This also runs when there is no view model.
            Program.Application.RemoveFromWindowList(this);
        }
    }
}
