/*
 * Contract for a window that exposes a settable IShellViewModel.
 */
using Valsato.TrayApp.ViewModel;

namespace Valsato.TrayApp.Shell
{
    interface IShellWindow
    {
        IShellViewModel ViewModel
        {
            get;
            set;
        }
    }
}
