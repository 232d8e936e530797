/*
 * Wraps a hierarchical grid named hg and exposes its state as dependency properties. Setting
 * QueryModel hands the model to the grid as its data source through the change callback; coercion
 * passes the value through unchanged unless a subclass overrides it. When the grid's selection
 * changes, the current row and all selected rows are mapped to their work item models and stored
 * in CurrentSelectedWorkItem and SelectedWorkItems. A double click on the grid is raised again as
 * this control's MouseDoubleClick event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Valsato.TrayApp.Model;
using Valsato.UI.Core.HG;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Valsato.TrayApp.Control
{
    /// <summary>
    /// Interaction logic for QueryControl.xaml
    /// </summary>
    partial class QueryControl : UserControl
    {
        /// <summary>
        /// The default is null; the metadata sends changes to OnQueryModelChanged and coercion to
        /// OnCoerceQueryModel.
        /// </summary>
        public static readonly DependencyProperty QueryModelProperty =
        DependencyProperty.Register("QueryModel", typeof(QueryModel), typeof(QueryControl), new UIPropertyMetadata(null, OnQueryModelChanged, OnCoerceQueryModel));

        /// <summary>
        /// Forwards to the instance's virtual override; for any other object the value is returned
        /// unchanged.
        /// </summary>
        private static object OnCoerceQueryModel(DependencyObject o, object value)
        {
            QueryControl control = o as QueryControl;
            if (control != null)
                return control.OnCoerceQueryModel((QueryModel)value);
            else
                return value;
        }

        private static void OnQueryModelChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            QueryControl control = o as QueryControl;
            if (control != null)
                control.OnQueryModelChanged((QueryModel)e.OldValue, (QueryModel)e.NewValue);
        }

        protected virtual QueryModel OnCoerceQueryModel(QueryModel value)
        {
            return value;
        }

        protected virtual void OnQueryModelChanged(QueryModel oldValue, QueryModel newValue)
        {
            // The grid gets the new model as is, so a null model is passed on to it as well.
            this.hg.HierarchicalGridDataSource = newValue;
        }        
        
        public QueryModel QueryModel
        {
            get { return (QueryModel)GetValue(QueryModelProperty); }
            set { SetValue(QueryModelProperty, value); }
        }

        #region CurrentSelectedWorkItem

        public static readonly DependencyProperty CurrentSelectedWorkItemProperty =
            DependencyProperty.Register("CurrentSelectedWorkItem", typeof(WorkItemModel), typeof(QueryControl),
            new UIPropertyMetadata(null));

        public WorkItemModel CurrentSelectedWorkItem
        {
            get { return (WorkItemModel)GetValue(CurrentSelectedWorkItemProperty); }
            set { SetValue(CurrentSelectedWorkItemProperty, value); }
        }

        #endregion

        #region CurrentSelectedWorkItems
        public static readonly DependencyProperty SelectedWorkItemsProperty =
            DependencyProperty.Register("SelectedWorkItems", typeof(List<WorkItemModel>), typeof(QueryControl),
            new UIPropertyMetadata(null));

        public List<WorkItemModel> SelectedWorkItems
        {
            get { return (List<WorkItemModel>)GetValue(SelectedWorkItemsProperty); }
            set { SetValue(SelectedWorkItemsProperty, value); }
        }
        #endregion


        /// <summary>
        /// Raised whenever the grid reports a double click, with this control as sender and empty
        /// arguments.
        /// </summary>
        public event EventHandler MouseDoubleClick;

        public virtual void OnMouseDoubleClick()
        {
            if (this.MouseDoubleClick != null)
                this.MouseDoubleClick(this, EventArgs.Empty);
        }

        public QueryControl()
        {
            InitializeComponent();

            // Handlers are attached only after InitializeComponent, because hg does not exist
            // before it.
            this.hg.SelectedItemChanged += new EventHandler(hg_SelectedItemChanged);
            this.hg.MouseDoubleClick += new EventHandler(hg_MouseDoubleClick);
        }

        void hg_MouseDoubleClick(object sender, EventArgs e)
        {
            OnMouseDoubleClick();
        }

        void hg_SelectedItemChanged(object sender, EventArgs e)
        {
            QueryModel.QueryModelItem modelItem = this.hg.CurrentSelectedItem as QueryModel.QueryModelItem;

            // A selected row that is not a query row counts as no selection, so the property
            // becomes null.
            if (modelItem == null)
            { 
                CurrentSelectedWorkItem = null;
            }
            else
            {
                CurrentSelectedWorkItem = modelItem.WorkItemModel;
            }

            if (this.hg.SelectedItems != null)
            {
                // Selected items that are not query rows are left out.
                var qmi = this.hg.SelectedItems.OfType<QueryModel.QueryModelItem>();
                // A new list is assigned on every change, so bindings see a new reference. For
                // example, with three rows selected and one of them not a query row, the list
                // holds two models.
                this.SelectedWorkItems = qmi.Select(qi => qi.WorkItemModel).ToList();
            }
            else
            {
                this.SelectedWorkItems = null;
            }
        }
       
    }
}
