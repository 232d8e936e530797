using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

namespace Valsato.TeamSystem
{
	/// <summary>
	/// Manage field conflict resolving to be send to event <see cref="WorkItem.FieldConflictResolving"/>
	/// </summary>
	public class FieldConflictResolvingEventArg : EventArgs
    {

        private ICollection< FieldConflictItem> _items;
        private OperationWithConflit _operation;
        
        /// <summary>
        /// Gets the list of conflict
        /// </summary>
        public ICollection<FieldConflictItem> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// Items must be non-null and non-empty. The collection is kept by reference, so actions
        /// set through this object change the caller's items.
        /// </summary>
        public FieldConflictResolvingEventArg(ICollection<FieldConflictItem> items, OperationWithConflit operation)
        {
            if (items == null) throw new ArgumentNullException("items");
            if( items.Count == 0) throw new ArgumentException("items list must contain data");
            _items = items;
            _operation = operation;
        }
        /// <summary>
        /// Set the conflict resolution for all <see cref="FieldConflictItem"/> members of the <see cref="Items"/> collection
        /// </summary>
        /// <param name="action">Action to apply</param>
		public void SetAllResolutionAction(FieldConflictResolutionAction action)
		{
			// Overwrites every item, including items that were already resolved.
			foreach (FieldConflictItem item in _items)
			{
				item.Action = action;
			}
		}
        /// <summary>
        /// Set the action to apply to all <see cref="FieldConflictItem"/> unresolved
        /// </summary>
        /// <param name="action"></param>
		public void SetActionForNotResolvedConflits(FieldConflictResolutionAction action)
		{
			// Only items still at None are changed; earlier choices are kept.
			foreach (FieldConflictItem item in _items)
			{
				if (item.Action == FieldConflictResolutionAction.None)
				{
					item.Action = action;
				}
			}
		}
        /// <summary>
        /// Keep local conflict for all solvable conflicts
        /// </summary>
		public void KeepAllLocal()
		{
            // Applies to every item, not just to some subset of them.
            SetAllResolutionAction(FieldConflictResolutionAction.KeepLocal);
		}
        /// <summary>
        /// Keep server conflict for all solvable conflicts
        /// </summary>
        public void KeepAllServer()
		{
            SetAllResolutionAction(FieldConflictResolutionAction.CopyFromServer);
		}

		/// <summary>
		/// Gets TRUE if all conflicts are resolved
		/// </summary>
		public bool AllConflictsResolved
		{
			get
			{
				// True when no item is left at None.
				return !(from conflict in _items where conflict.Action == FieldConflictResolutionAction.None select conflict).Any();
			}
		}
	}

	/// <summary>
	/// The operation that met a conflict.
	/// </summary>
	public enum OperationWithConflit
	{
		Save
	}
}
