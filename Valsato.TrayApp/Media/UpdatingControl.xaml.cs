namespace Valsato.TrayApp.Media
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for UpdatingControl.xaml
    /// </summary>
    public partial class UpdatingControl : UserControl
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdatingControl"/> class.
        /// </summary>
        public UpdatingControl()
        {
            // Loads UpdatingControl.xaml; the canvas and r7 fields stay null until this call
            // returns.
            this.InitializeComponent();
        }

        #endregion
    }
}
