namespace Valsato.UI.Core.Menu
{
    /// <summary>
    /// Separator line between menu entries.
    /// </summary>
    public class SeparatorMenuItem : MenuItemBase
    {
        /// <summary>
        /// Initializes a new instance of the SeparatorMenuItem class; the base constructor has
        /// just set IsSeparator to false, so it is set here.
        /// </summary>
        public SeparatorMenuItem()
        {
            IsSeparator = true;
        }
    }
}
