namespace Valsato.TrayApp.View
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for QueryView.xaml
    /// </summary>
    public partial class QueryView : UserControl, IShellView
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryView"/> class.
        /// </summary>
        public QueryView()
        {
            // Loads QueryView.xaml and assigns the queryControl field, which is null before this
            // call. Window is not set here, so it stays null until the code that shows the view
            // assigns it.
            this.InitializeComponent();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The window that presents the view.
        /// </summary>
        public Window Window { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Handles the Click event of the RibbonApplicationMenuItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void RibbonApplicationMenuItem_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion
    }
}
