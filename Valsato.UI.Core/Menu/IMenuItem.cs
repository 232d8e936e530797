using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace Valsato.UI.Core.Menu
{
    /// <summary>
    /// Entry of a bound menu (the tray menu): what a menu item view reads. The text of an entry is
    /// not part of it; each entry type has its own (SimpleMenuItem.Header, for one).
    /// </summary>
    public interface IMenuItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the sub-entries; null or empty for a leaf.
        /// </summary>
        IEnumerable<IMenuItem> Items { get; }

        /// <summary>
        /// Gets the icon (an image source).
        /// </summary>
        object Icon { get; }

        /// <summary>
        /// Gets whether the entry can be checked.
        /// </summary>
        bool IsCheckable { get; }

        /// <summary>
        /// Gets whether the entry is checked.
        /// </summary>
        bool IsChecked { get; }

        /// <summary>
        /// Gets whether the entry is enabled.
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// Gets whether the entry is visible.
        /// </summary>
        bool Visible { get; }

        /// <summary>
        /// Gets whether the entry is a separator.
        /// </summary>
        bool IsSeparator { get; }

        /// <summary>
        /// Gets the tool tip.
        /// </summary>
        object ToolTip { get; }

        /// <summary>
        /// Gets the command executed when the entry is selected.
        /// </summary>
        ICommand Command { get; }

        /// <summary>
        /// Gets the parameter passed into the command.
        /// </summary>
        object CommandParameter { get; }
    }
}
