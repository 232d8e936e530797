using System;
using System.Collections.Generic;

namespace Valsato.TeamSystem
{
	/// <summary>
	/// Represent a field conflict
	/// </summary>
	public class FieldConflictItem
	{
		/// <summary>
		/// Gets or sets the field definition
		/// </summary>
		public WorkItemFieldDefinition Definition { get; set; }
		/// <summary>
		/// Gets or sets the local value
		/// </summary>
        public object LocalValue { get; set; }
		/// <summary>
		/// Gets or sets the server value
		/// </summary>
        public object ServerValue { get; set; }
		/// <summary>
		/// Gets or sets the merged value
		/// </summary>
        public object MergedValue { get; set; }
		/// <summary>
		/// Gets or sets the list of allowed values
		/// </summary>
		public List<object> AllowedValues { get; set; }
		/// <summary>
		/// Gets or sets the action to apply to the conflict
		/// </summary>
		public FieldConflictResolutionAction Action { get; set; }

		/// <summary>
		/// Default constructor
		/// </summary>
		public FieldConflictItem()
		{
			// New items start unresolved, so SelectedValue is null until an action is chosen.
			Action = FieldConflictResolutionAction.None;
		}
		/// <summary>
		/// Gets the localized text to be shown to user
		/// </summary>
		public string DefinitionDisplayText
		{
            // Throws if Definition has not been set.
            get { return Definition.Name; }
		}

		/// <summary>
		/// Gets the selected value
		/// </summary>
		public object SelectedValue
		{
			get
			{
				// Maps the chosen action to one of the three stored values. None and any other
				// value give null, the same as a stored null.
				switch (Action)
				{
					case FieldConflictResolutionAction.None:
						return null;
					case FieldConflictResolutionAction.CopyFromServer:
						return ServerValue;
					case FieldConflictResolutionAction.KeepLocal:
						return LocalValue;
					case FieldConflictResolutionAction.MergedValue:
						return MergedValue;
					default:
						return null;
				}
			}
		}
	}

	/// <summary>
	/// How a field conflict is resolved; None is an unresolved conflict.
	/// </summary>
	public enum FieldConflictResolutionAction
	{
		None,
		KeepLocal,
		CopyFromServer,
		MergedValue
	}
}
