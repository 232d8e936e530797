/*
 * Base view model holding a selection flag that signals a property change only when the flag
 * really changes; its protected constructor lets only derived classes create it.
 */
using System.Linq;
using Valsato.UI.Core;
using System.Windows.Controls;
using System.Windows;

namespace Valsato.TrayApp.ViewModel.Configuration
{
    internal class SelectableViewModel : AsyncViewModelBase
    {
        // hide public constructor for using from inherited classes only
        protected SelectableViewModel(){}

        private bool _selected = false;
        public bool Selected
        {
            get { return _selected; }
            set
            {
                // Returning on an equal value skips a needless notification, so setting the same
                // value again leaves bound controls untouched.
                if (_selected == value)
                    return;

                _selected = value;
                RaisePropertyChangedSafe(() => Selected);
            }
        }

    }
}
