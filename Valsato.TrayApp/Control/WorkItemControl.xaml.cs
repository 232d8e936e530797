/*
 * A WPF user control that shows a WorkItemModel: it hands the model's WorkItem to wifc and
 * stateControl, and shows or hides stateControl, a validation panel and a save-conflict panel from
 * the model's flags. Setting WorkItemModel runs OnWorkItemModelChanged, which moves the
 * FieldChanged subscription from the old model to the new one and then refreshes the panels. Each
 * FieldChanged event runs UpdateControl through the Dispatcher. Loaded and Unloaded add and remove
 * that subscription, so an unloaded control stops reacting to field edits. ReadOnly is passed
 * straight on to wifc.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TFSWorkflowControl.TeamExplorer.WPF;

namespace Valsato.TrayApp.Control
{
    /// <summary>
    /// Interaction logic for WorkItemControl.xaml
    /// </summary>
    internal partial class WorkItemControl : UserControl
    {
        /// <summary>
        /// The default is null; every set passes through the coerce callback before
        /// OnWorkItemModelChanged runs.
        /// </summary>
        public static readonly DependencyProperty WorkItemModelProperty =
            DependencyProperty.Register("WorkItemModel",
                typeof(Model.WorkItemModel),
                typeof(WorkItemControl),
                new UIPropertyMetadata(null,
                    new PropertyChangedCallback(OnWorkItemModelChanged),
                    new CoerceValueCallback(OnCoerceWorkItemModel)));

        /// <summary>
        /// Forwards to the virtual instance overload so a subclass can alter the value; any other
        /// DependencyObject gets the value back unchanged.
        /// </summary>
        private static object OnCoerceWorkItemModel(DependencyObject o, object value)
        {
            WorkItemControl c = o as WorkItemControl;
            if (c != null)
                return c.OnCoerceWorkItemModel((Model.WorkItemModel)value);

            return value;
        }

        private static void OnWorkItemModelChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            WorkItemControl c = o as WorkItemControl;
            if (c != null)
                c.OnWorkItemModelChanged((Model.WorkItemModel)e.OldValue, (Model.WorkItemModel)e.NewValue);
        }

        protected virtual Model.WorkItemModel OnCoerceWorkItemModel(Model.WorkItemModel value)
        {
            return value;
        }

        /// <summary>
        /// Unhooking the old model first stops it from calling UpdateControl on this control after
        /// it has been replaced.
        /// </summary>
        protected virtual void OnWorkItemModelChanged(Model.WorkItemModel oldValue, Model.WorkItemModel newValue)
        {
            if (oldValue != null)
                oldValue.FieldChanged -= wi_FieldChanged;
            if (newValue == null)
            {
                // With no model only wifc is cleared; stateControl keeps its previous WorkItem,
                // but UpdateControl below collapses it.
                wifc.Item = null;
            }
            else
            {
                wifc.Item = newValue.WorkItem;
                stateControl.WorkItem = newValue.WorkItem;
                // Refresh runs after WorkItem is assigned, so the states shown belong to the new
                // item.
                stateControl.Refresh();
                // If the model is set before the control loads, Loaded then removes and re-adds
                // the handler, which still leaves exactly one subscription.
                RegisterEvents();
            }
            UpdateControl();
        }

        public Model.WorkItemModel WorkItemModel
        {
            get { return (Model.WorkItemModel)GetValue(WorkItemModelProperty); }
            set { SetValue(WorkItemModelProperty, value); }
        }

        /// <summary>
        /// The default false never fires OnReadOnlyChanged, so wifc keeps its own setting until
        /// ReadOnly is first changed.
        /// </summary>
        public static readonly DependencyProperty ReadOnlyProperty =
            DependencyProperty.Register("ReadOnly", typeof(bool), typeof(WorkItemControl),
                new UIPropertyMetadata(false,
                    new PropertyChangedCallback(OnReadOnlyChanged),
                    new CoerceValueCallback(OnCoerceReadOnly)));

        private static object OnCoerceReadOnly(DependencyObject o, object value)
        {
            WorkItemControl c = o as WorkItemControl;
            if (c != null)
                return c.OnCoerceReadOnly((bool)value);

            return value;
        }

        private static void OnReadOnlyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            WorkItemControl c = o as WorkItemControl;
            if (c != null)
                c.OnReadOnlyChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        protected virtual bool OnCoerceReadOnly(bool value)
        {
            return value;
        }

        protected virtual void OnReadOnlyChanged(bool oldValue, bool newValue)
        {
            wifc.ReadOnly = newValue;
        }

        public bool ReadOnly
        {
            get { return (bool)GetValue(ReadOnlyProperty); }
            set { SetValue(ReadOnlyProperty, value); }
        }

        public WorkItemControl()
        {
            InitializeComponent();
            // stateControl gets a new Option here, before any model can be assigned.
            stateControl.OptionData = new TFSWorkflowControl.Common.Option();
            Loaded += WorkItemControl_Loaded;
            Unloaded += WorkItemControl_Unloaded;
        }

        void WorkItemControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loading again adds back the FieldChanged handler that Unloaded dropped, once: it is
            // removed first.
            UnregisterEvents();
            RegisterEvents();
        }

        void WorkItemControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unloading drops the FieldChanged handler; Loaded adds it back.
            UnregisterEvents();
        }

        private void RegisterEvents()
        {
            var wi = WorkItemModel;
            if (wi != null)
                wi.FieldChanged += wi_FieldChanged;
        }

        private void UnregisterEvents()
        {
            var wi = WorkItemModel;
            if (wi != null)
                wi.FieldChanged -= wi_FieldChanged;
        }

        /// <summary>
        /// Dispatcher.Invoke runs UpdateControl on the control's dispatcher thread and blocks
        /// whichever thread raised the event until it finishes.
        /// </summary>
        private void wi_FieldChanged(object sender, Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItemEventArgs e)
        {
            Dispatcher.Invoke(new Action(() => UpdateControl()));
        }

        /// <summary>
        /// Recomputes the visibility of all three panels from the current model; it is safe to call
        /// repeatedly.
        /// </summary>
        private void UpdateControl()
        {
            var wi = WorkItemModel;
            if (wi != null)
            {
                // A new item, or one that carries its own workflow control, gets no separate state
                // selector.
                if (wi.ContainsWorkflowControl || wi.IsNew)
                {
                    stateControl.Visibility = Visibility.Collapsed;
                }
                else
                {
                    stateControl.Visibility = Visibility.Visible;
                    // The refresh is skipped while the item has unsaved changes, so the offered
                    // states are only rebuilt for an unmodified item.
                    if (!WorkItemModel.IsModified)
                        stateControl.Refresh(); // Update avaliable states to respect fields
                }

                if (wi.IsValid)
                {
                    errorPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    errorPanel.Visibility = Visibility.Visible;
                    // The message text is only written when the item is invalid; once it is valid
                    // the stale text stays behind a collapsed panel.
                    validationText.Text = wi.GetValidationMessage();
                }

                if (wi.HasSaveError)
                {
                    conflictPanel.Visibility = Visibility.Visible;
                }
                else
                {
                    conflictPanel.Visibility = Visibility.Collapsed;
                }

            }
            else
            {
                // Without a model, all three panels are hidden.
                stateControl.Visibility = Visibility.Collapsed;
                errorPanel.Visibility = Visibility.Collapsed;
                conflictPanel.Visibility = Visibility.Collapsed;
            }
        }
    }
}
