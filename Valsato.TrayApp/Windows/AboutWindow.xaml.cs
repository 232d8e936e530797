using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Valsato.TrayApp.Windows
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            txtChangeLog.Text = Properties.Resources.ChangeLog;
            txtLicense.Text = Properties.Resources.License;
            var asm = Assembly.GetAssembly(typeof(App));
            txtVersion.Text = asm.GetName().Version.ToString();
        }

        // Handles the button click, just close window.
        private void Button_Click( object sender, RoutedEventArgs e )
        {
            Close();
        }

        // Handle when a hypelink is click.  Open browser and go to the link.
        private void Hyperlink_RequestNavigate( object sender, RequestNavigateEventArgs e )
        {
            // The shell opens the URL in the default browser.
            Process.Start( new ProcessStartInfo( e.Uri.AbsoluteUri ) );
            // Marks the navigation handled, since no navigation host exists to follow it.
            e.Handled = true;
        }

        /// <summary>
        /// With WindowStyle None there is no title bar, so the window is dragged by its body.
        /// </summary>
        private void Window_MouseDown( object sender, MouseButtonEventArgs e )
        {
            // DragMove only works while the left button is down.
            if ( e.ChangedButton == MouseButton.Left )
            {
                DragMove();
            }
        }
    }
}
