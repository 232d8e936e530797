/*
 * Contract for a view that exposes a settable WPF Window.
 */
using System.Windows;
using Valsato.TrayApp.ViewModel;

namespace Valsato.TrayApp.View
{
    interface IShellView
    {
        Window Window
        {
            get;
            set;
        }
    }
}
