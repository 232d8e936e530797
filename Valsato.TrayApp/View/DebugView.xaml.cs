/*
 * Code-behind for the Debug view, which only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Valsato.TrayApp.View
{
    public partial class DebugView : UserControl
    {
        public DebugView()
        {
            this.InitializeComponent();
        }
    }
}
