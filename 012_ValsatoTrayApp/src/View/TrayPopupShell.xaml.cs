using System.Windows.Controls;

namespace Valsato.TrayApp.View
{
    public partial class TrayPopupShell : UserControl
    {
        public TrayPopupShell()
        {
            // Builds the popup content from XAML; call before touching child controls.
            this.InitializeComponent();
        }
    }
}
