namespace Valsato.TrayApp.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for WorkItemView.xaml
    /// </summary>
    public partial class WorkItemView : UserControl
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkItemView"/> class.
        /// </summary>
        public WorkItemView()
        {
            // Loads WorkItemView.xaml, whose root is an empty Grid, so no named fields are
            // assigned.
            this.InitializeComponent();
        }

        #endregion
    }
}
