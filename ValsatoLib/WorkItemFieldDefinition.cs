/*
 * Wraps a work item tracking field definition, passing its properties through read-only and
 * returning its allowed values as a typed list; the sort-field class extends this wrapper.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace ValsatoLib
{
	/// <summary>
	/// The escaped braces show literally, so the debugger displays, for example, {Work Item Query
	/// Field Title}.
	/// </summary>
	[DebuggerDisplay(@"\{Work Item Query Field {Name}\}")]
	public class WorkItemFieldDefinition
	{
		public const string ReferenceNameArea = "System.AreaId";
		public const string ReferenceNameIteration = "System.IterationId";

		/// <summary>
		/// Every member reads through this definition when called, so nothing is cached here.
		/// </summary>
		private FieldDefinition _field;

		internal WorkItemFieldDefinition(FieldDefinition field)
		{
			_field = field;
		}

		public string Name { get { return _field.Name; } }

		public bool CanSortBy { get { return _field.CanSortBy; } }

		public Type FieldType { get { return _field.SystemType; } }

		public string ReferenceName { get { return _field.ReferenceName; } }

		public bool IsEditable { get { return _field.IsEditable; } }

		public bool IsComputed { get { return _field.IsComputed; } }

		public bool IsQueryable { get { return _field.IsQueryable; } }

		/// <summary>
		/// Returns null unless T is exactly the field's system type, so even object is rejected;
		/// values that fail the cast are skipped.
		/// </summary>
		public List<T> GetAllowedValues<T>()
		{
			if (typeof(T) != _field.SystemType)
				return null;

			// A matching type with no allowed values gives an empty list rather than null, so
			// callers can tell the two cases apart.
			List<T> retList = new List<T>();
			AllowedValuesCollection collection = _field.AllowedValues;

			foreach (object o in collection)
			{
				try
				{
					retList.Add((T)o);
				}
				catch
				{
					continue;
				}
			}

			return retList;
		}

		public string HelpText
		{
			get { return _field.HelpText; }
		}
	}
}
