/*
 * Code-behind for a control that shows a work item's state history, grouped by a field the user
 * picks in a combo box. Setting WorkItem stores the item and calls Refresh, which hides the
 * control when there is no item. Otherwise Refresh rebuilds the combo's choices and keeps the
 * previous grouping field if the new item still offers it, falling back to the iteration path if
 * not. It then refills the StateInfoCollection held by the stateCollection resource. Changing the
 * combo selection refills that same collection using the newly chosen field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.TextFormatting;
using Valsato.TeamSystem;

namespace Valsato.Core.WPF
{
	/// <summary>
	///   Interaction logic for WIStateControl.xaml
	/// </summary>
	public partial class WIStateControl
	{
		public static readonly DependencyProperty WorkItemProperty = DependencyProperty.Register("WorkItem", typeof(WorkItem), typeof(WIStateControl), new UIPropertyMetadata(WorkItemChanged));
		private WorkItem _currentWorkItem;
		private String _currentReferenceName;

		public WorkItem WorkItem
		{
			get { return (WorkItem)GetValue(WorkItemProperty); }
			set { SetValue(WorkItemProperty, value); }
		}

		private static void WorkItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			WIStateControl control = d as WIStateControl;
			WorkItem oldWorkItem = e.OldValue as WorkItem;
			WorkItem newWorkItem = e.NewValue as WorkItem;

			// The method returns early only when both values are null or the two items compare
			// equal. Any other change, including a change to null, triggers Refresh, which hides
			// the control in the null case.
			if (oldWorkItem == null)
			{
				if (newWorkItem == null)
					return;
			}
			else if (newWorkItem != null && newWorkItem == oldWorkItem)
				return;

			control._currentWorkItem = newWorkItem;
			control.Refresh();
		}

		public WIStateControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Entry in the grouping combo box: a field the history can be grouped by.
		/// </summary>
		public class GroupingField {
			public String Name { get; set; }
			public String Reference { get; set; }

		}
		IList<GroupingField> GetAvailableGroupsFromWorkItem(WorkItem wi)
		{
			if (wi == null) throw new ArgumentNullException("wi");
			List<GroupingField> result = new List<GroupingField>();

			// The iteration path is added first when the item has it, because Refresh uses it as
			// the default grouping.
			WorkItemFieldDefinition iterationField = wi.Fields.Where(field => String.Compare(field.ReferenceName, "System.IterationPath", false) == 0).FirstOrDefault();
			if (iterationField != null)
				result.Add(new GroupingField { Name = iterationField.Name, Reference = iterationField.ReferenceName });

			// The remaining candidates are editable, non-computed fields that have allowed values,
			// sorted by display name. State and reason are excluded because they appear inside
			// each entry, and the iteration path is excluded because it was already added.
			IEnumerable<GroupingField> table = from field in wi.Fields where field.HasAllowedValues && 
				String.Compare(field.ReferenceName, "System.IterationPath", false) != 0 &&
				field.IsEditable &&
				String.Compare(field.ReferenceName, "System.State", false) != 0 &&
				String.Compare(field.ReferenceName, "System.Reason", false) != 0 && !(field.IsComputed)  orderby field.Name select new GroupingField { Name = field.Name, Reference = field.ReferenceName };

			result.AddRange(table);
			return result;
		}

		internal StateInfoCollection States
		{
			get
			{
				// The collection instance belongs to the XAML ObjectDataProvider, so filling it
				// updates whatever is bound to that resource.
				var provider = Resources["stateCollection"] as ObjectDataProvider;
				return provider.ObjectInstance as StateInfoCollection;
			}
		}

		public void Refresh()
		{
			if (_currentWorkItem == null)
			{
				Visibility = Visibility.Hidden;
				return;
			}

			Visibility = Visibility.Visible;
			var groupingFields = GetAvailableGroupsFromWorkItem(_currentWorkItem);
			cbGroup.ItemsSource = groupingFields;
			// This fallback also applies on first use, while _currentReferenceName is still null.
			if (!groupingFields.Any(item => item.Reference == _currentReferenceName))
			{
				_currentReferenceName = "System.IterationPath";
			}
			// If this selection change reaches cbGroup_SelectionChanged, the handler's check
			// against _currentReferenceName returns early, so the fill below runs only once.
			cbGroup.SelectedValue = groupingFields.First(item => item.Reference == _currentReferenceName);
			States.FillFromWorkItem(_currentWorkItem, _currentReferenceName);
		}

		private void cbGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Deselection, non-GroupingField items and reselecting the field already in use are
			// ignored, so no redundant rebuild happens.
			if (e.AddedItems.Count == 0)
				return;
			GroupingField item = e.AddedItems[0] as GroupingField;
			if( item == null )
				return;
			if (item.Reference == _currentReferenceName) 
				return;
			_currentReferenceName = item.Reference;
			States.FillFromWorkItem(_currentWorkItem, _currentReferenceName);
		}
	}
}
