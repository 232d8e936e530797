using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace Valsato.TrayApp.View
{
    public partial class TrayPopupShell : UserControl
    {
        /// <summary>
        /// The icon in the notification area; a click on it opens the tray menu.
        /// </summary>
        private System.Windows.Forms.NotifyIcon _notifyIcon;

        public TrayPopupShell()
        {
            // Builds the popup content from XAML; call before touching child controls.
            this.InitializeComponent();
            InitializeTrayIcon();
        }

        /// <summary>
        /// Shows the tray icon (Media/tfs16.png, the image of App.TFS16Image) and removes it when the
        /// application exits, so Quit leaves no stale icon behind.
        /// </summary>
        private void InitializeTrayIcon()
        {
            _notifyIcon = new System.Windows.Forms.NotifyIcon();
            _notifyIcon.Text = "Valsato";
            var resource = Application.GetResourceStream(new Uri(@"pack://application:,,,/Media/tfs16.png"));
            using (var bitmap = new System.Drawing.Bitmap(resource.Stream))
            {
                _notifyIcon.Icon = System.Drawing.Icon.FromHandle(bitmap.GetHicon());
            }
            _notifyIcon.MouseUp += NotifyIcon_MouseUp;
            _notifyIcon.Visible = true;

            Application.Current.Exit += Application_Exit;
        }

        /// <summary>
        /// Opens the tray menu (resource TrayMenu) at the mouse; its items come from the
        /// DataContext of this control, the MainViewModel.
        /// </summary>
        private void NotifyIcon_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            var menu = (ContextMenu)FindResource("TrayMenu");
            menu.PlacementTarget = this;
            menu.Placement = PlacementMode.MousePoint;
            menu.IsOpen = true;
            // The menu closes on a click elsewhere only while its window is the foreground window.
            var source = PresentationSource.FromVisual(menu) as HwndSource;
            if (source != null)
            {
                SetForegroundWindow(source.Handle);
            }
        }

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            _notifyIcon.Visible = false;
            _notifyIcon.Dispose();
        }
    }
}
