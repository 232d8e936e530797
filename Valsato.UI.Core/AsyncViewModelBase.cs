namespace Valsato.UI.Core
{
    /// <summary>
    /// Base of the view models that own an AsyncRelayCommand (and of the menu items): the command
    /// runs its work through the owner's ProcessAsync and reports back through its
    /// ProcessOnUIThread.
    /// </summary>
    public class AsyncViewModelBase : CoreViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the AsyncViewModelBase class.
        /// </summary>
        public AsyncViewModelBase()
        {
        }
    }
}
