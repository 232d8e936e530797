/*
 * Code-behind for the About view, which only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Valsato.TrayApp.View
{
    public partial class AboutView : UserControl
    {
        public AboutView()
        {
            this.InitializeComponent();
        }
    }
}
