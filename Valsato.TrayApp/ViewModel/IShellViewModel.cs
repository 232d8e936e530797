/*
 * Contract for the shell view model: a title and an icon to show, a RequestClose event, and
 * QueryClose, which answers Close or Cancel, plus Cleanup from ICleanup.
 */
using System;
using GalaSoft.MvvmLight;

namespace Valsato.TrayApp.ViewModel
{
    public enum CloseResult
    {
        Close,
        Cancel
    }

    /// <summary>
    /// Interface für ShellViewModel für den TaskTrayIcon
    /// </summary>
    internal interface IShellViewModel : ICleanup
    {
        string ShellTitle
        {
            get;
        }
        object ShellIcon
        {
            get;
        }

        event EventHandler RequestClose;

        CloseResult QueryClose();
    }
}
