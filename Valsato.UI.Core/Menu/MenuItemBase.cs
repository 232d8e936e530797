/*
 * Holds the bindable state of one menu entry: the constructor applies defaults, and the icon,
 * check, enabled and visibility setters store a new value and raise a change notification through
 * the base class only when it differs. Child items, the separator flag, tool tip, command and
 * command parameter are plain properties that notify nothing when replaced.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Input;

namespace Valsato.UI.Core.Menu
{
    public class MenuItemBase : AsyncViewModelBase, IMenuItem
    {
        private object _icon;
        private bool _isCheckable;
        private bool _isChecked;
        private bool _isEnabled;
        private bool _visible;

        /// <summary>
        /// Sets defaults through the setters, but only Visible differs from its field default, so
        /// only Visible raises a notification here; IsEnabled is not set and so starts false.
        /// </summary>
        private void InitializeMenu()
        {
            IsCheckable = false;
            IsChecked = false;
            Visible = true;
            IsSeparator = false;
        }

        public MenuItemBase()
        {
            InitializeMenu();
        }

        /// <summary>
        /// Child entries; assigning a new collection raises no notification.
        /// </summary>
        public IEnumerable<IMenuItem> Items { get; set; }

        public object Icon
        {
            get { return _icon; }
            set
            {
                // Object == compares references, so a boxed value equal to the current one still
                // counts as a change and notifies.
                if (_icon == value)
                    return;
                _icon = value;
                RaisePropertyChangedSafe(() => Icon);
            }
        }

        public bool IsCheckable
        {
            get { return _isCheckable; }
            set
            {
                if (_isCheckable == value)
                    return;
                _isCheckable = value;
                RaisePropertyChangedSafe(() => IsCheckable);
            }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked == value)
                    return;
                _isChecked = value;
                RaisePropertyChangedSafe(() => IsChecked);
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // An unchanged value returns before the store, so repeated assignments raise
                // nothing.
                if (_isEnabled == value)
                    return;
                _isEnabled = value;
                RaisePropertyChangedSafe(() => IsEnabled);
            }
        }

        /// <summary>
        ///     Whether this element is visible
        /// </summary>
        public virtual bool Visible
        {
            get { return _visible; }
            set
            {
                if (value == _visible)
                    return;
                _visible = value;
                RaisePropertyChangedSafe(() => Visible);
            }
        }

        /// <summary>
        ///     Whether the menu item is a separator.
        /// </summary>
        public bool IsSeparator { get; set; }

        /// <summary>
        ///     Tool tip.
        /// </summary>
        public object ToolTip { get; set; }

        /// <summary>
        ///     The command executed when the menu item is selected.
        /// </summary>
        public ICommand Command { get; set; }

        /// <summary>
        ///     An optional parameter passed into the command.
        /// </summary>
        public object CommandParameter { get; set; }
    }
}
