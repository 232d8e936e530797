/*
 * Menu item adding a text header that raises no change notification.
 */
namespace Valsato.UI.Core.Menu
{
    public class SimpleMenuItem : MenuItemBase
    {
        public SimpleMenuItem()
        {
        }

        public string Header { get; set; }
    }
}
