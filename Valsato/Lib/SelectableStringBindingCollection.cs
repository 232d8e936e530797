/*
 * A binding list of SelectableString items, usable for data binding.
 */
using System.ComponentModel;

namespace Valsato.Lib
{
    internal class SelectableStringBindingCollection : BindingList<SelectableString>
    {
        public SelectableStringBindingCollection()
            : base() { }
    }
}
