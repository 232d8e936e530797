namespace Valsato.TrayApp.View
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Valsato.TrayApp.ViewModel;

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
            // QueryControl raises its own MouseDoubleClick (not the routed one) for double clicks on
            // the grid; it opens the selected work items.
            this.queryControl.MouseDoubleClick += this.QueryControl_MouseDoubleClick;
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

        /// <summary>
        /// Handles the MouseDoubleClick event of the QueryControl: runs the view model's
        /// OpenWorkItemCommand on the selected work items.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void QueryControl_MouseDoubleClick(object sender, EventArgs e)
        {
            var viewModel = this.DataContext as QueryViewModel;
            if (viewModel != null && viewModel.OpenWorkItemCommand.CanExecute(null))
            {
                viewModel.OpenWorkItemCommand.Execute(null);
            }
        }
        #endregion
    }
}
